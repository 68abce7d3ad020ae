using Microsoft.Xna.Framework.Graphics;
using System.Xml.XPath;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Tesneha.Minigames
{
    /// <summary>
    /// Interface des Minigame-Controllers. Ist für das Laden und Zeichnen eines Levels des Minigames verantwortlich.
    /// </summary>
    public interface IMinigame
    {
        /// <summary>
        /// Lädt den Level.
        /// </summary>
        /// <param name="levelName">Name der Level-Datei (ohne ".txt")</param>
        void LoadLevel(string levelName);

        void Draw(SpriteBatch spriteBatch);

        void Activate();
        void Disactivate();

        /// <summary>
        /// This event is raised when the player reaches the final point of a minigame level; its
        /// signature is set by Minigame.OnFinalReachedEventHandler.
        /// </summary>
        event Minigame.OnFinalReachedEventHandler OnFinalReached;
    }
}
