using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Tesneha
{
     /// <summary>
    /// Interface für eine Ansicht (Im Spiel)
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// "Is the view on top?" -Gibt wieder ob die Ansicht Aktiv ist (Die "Hauptansicht")
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// Liste der Viewobjekte
        /// </summary>
        IList<IViewObject> ViewObjects { get; }

        /// <summary>
        /// Der Name der Ansicht
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Funktion die die Ansicht aktiviert
        /// </summary>
        void Activate();
        /// <summary>
        /// Funktion die die Ansicht deaktiviert
        /// </summary>
        void Disactivate();
        /// <summary>
        /// Callback für ein erneutes Zeichnen
        /// </summary>
        /// <param name="spriteBatch"></param>
        void Draw(SpriteBatch spriteBatch);

        
    }
}
