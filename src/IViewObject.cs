using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Tesneha
{
    /// <summary>
    /// Ein Viewobjekt - Jedes einzelne Gamemenü etc. wird als Viewobjekt in der Datenspeicherung gehalten
    /// </summary>
    public interface IViewObject
    {
        /// <summary>
        /// Callback für ein erneutes Zeichnen
        /// </summary>
        /// <param name="spriteBatch"></param>
        void Draw(SpriteBatch spriteBatch);
    }
}
