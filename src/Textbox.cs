/*
 * Draws a framed box of corner, edge and background sprites and writes each line of Texte 16
 * pixels apart. Each line's %...% placeholders are expanded through Funktionen.ReplaceVars at draw
 * time, so values stay current from frame to frame. With highlightLowLife on, a line containing
 * %leben% takes the highlight colour when the player's life is at or below an eighth of its
 * maximum.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    /// <summary>
    /// Zeichnet eine Box mit vier Ecken, Zeilen und Spalten mit Texten der angegebenen Größe und an die angegebenen Koordinaten
    /// </summary>
    public class Textbox : IViewObject
    {
        #region Properties

        /// <summary>
        /// The setter replaces the whole array; Texteingabe uses it to swap in freshly split lines
        /// each frame.
        /// </summary>
        public String[] Texte
        {
            get { return texte; }
            set { texte = value; }
        }

        #endregion

        #region Members

        private int x, y, width, height;
        /// <summary>
        /// Die Zelen der Box, welche ohne Umbruch gezeichnet werden
        /// </summary>
        private String[] texte;
        /// <summary>
        /// Hebt die Lebensanzeige hervor, wenn das Leben niedrig ist
        /// </summary>
        private bool highlightLowLife;

        #endregion

        public Textbox(int x, int y, int width, int height, String[] texte) : this(x, y, width, height, texte, false) { }

        /// <summary>
        /// texte must be non-null before Draw runs, because Draw reads its length.
        /// </summary>
        public Textbox(int x, int y, int width, int height, String[] texte, bool highlightLowLife)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.texte = texte;
            this.highlightLowLife = highlightLowLife;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The background is inset 3 pixels; the corner and edge textures are mirrored through
            // negative source widths or heights.
            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Microsoft.Xna.Framework.Rectangle(x + 3, y + 3, width - 6, height - 6), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Microsoft.Xna.Framework.Rectangle(x, y, 16, 16), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Microsoft.Xna.Framework.Rectangle(width - 16 + x, y, 16, 16), new Microsoft.Xna.Framework.Rectangle(16, 0, -16, 16), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Microsoft.Xna.Framework.Rectangle(x, height - 16 + y, 16, 16), new Microsoft.Xna.Framework.Rectangle(0, 16, 16, -16), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Microsoft.Xna.Framework.Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Microsoft.Xna.Framework.Rectangle(16, 16, -16, -16), Microsoft.Xna.Framework.Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Microsoft.Xna.Framework.Rectangle(x, y + 16, 16, height - 32), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Microsoft.Xna.Framework.Rectangle(width - 16 + x, y + 16, 16, height - 32), new Microsoft.Xna.Framework.Rectangle(16, 0, -16, 16), Microsoft.Xna.Framework.Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Microsoft.Xna.Framework.Rectangle(x + 16, y, width - 32, 16), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Microsoft.Xna.Framework.Rectangle(x + 16, y + height - 16, width - 32, 16), new Microsoft.Xna.Framework.Rectangle(0, 16, 16, -16), Microsoft.Xna.Framework.Color.White);

            // Lines are 16 pixels apart and are not clipped against the box height.
            for (int i = 0; i < texte.Length; i++)
            {
                // Integer division sets the threshold. For example, a maximum of 100 gives 12, so
                // life of 12 or less highlights; a maximum of 7 gives 0. Convert.ToInt32 throws if
                // %maxleben% does not expand to a number.
                if (highlightLowLife && texte[i].Contains("%leben%") && DataRepository.player.Leben <= Convert.ToInt32(Funktionen.ReplaceVars("%maxleben%")) / 8)
                {
                    spriteBatch.DrawString(DataRepository.font, Funktionen.ReplaceVars(texte[i]), new Microsoft.Xna.Framework.Vector2(x + 16, y + 16 + i * 16), DataRepository.highlightedText);
                }
                else
                {
                    spriteBatch.DrawString(DataRepository.font, Funktionen.ReplaceVars(texte[i]), new Microsoft.Xna.Framework.Vector2(x + 16, y + 16 + i * 16), Microsoft.Xna.Framework.Color.Black);
                }
            }
        }
    }
}
