/*
 * Draws a minimap. It asks the level for a width × height block of fields around the point given
 * by Funktionen.GetMiddleX and GetMiddleY, and fills one square per field in the color GetFarbe
 * picks for that field's type. It then draws a black square on the center cell. Every square is
 * the one white texture, tinted per draw call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    /// <summary>
    /// Zeichnet den geladenen Level um den Spieler als farbige Punkte, ein Feld je drei Pixel; der
    /// Spieler steht in der Mitte.
    /// </summary>
    public class Minimap : IViewObject
    {
        const int PUNKTGRÖSSE = 3;

        /// <summary>
        /// x and y are the pixel origin of the top-left square; width and height count fields, so
        /// the map covers width * 3 by height * 3 pixels.
        /// </summary>
        private int x, y, width, height;

        /// <param name="width">Breite in Feldern</param>
        /// <param name="height">Höhe in Feldern</param>
        public Minimap(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        private static Color GetFarbe(Level.Feld feld)
        {
            switch (feld.typ)
            {
                // Custom fields bring their own minimap color instead of a fixed one.
                case Level.Feld.Typ.Custom:
                    return feld.custom.MinimapColor;
                case Level.Feld.Typ.Boden:
                    return DataRepository.bodenfarbe;
                case Level.Feld.Typ.Gras:
                    return Color.LightGreen;
                case Level.Feld.Typ.Baum:
                    return Color.DarkGreen;
                case Level.Feld.Typ.Mauer:
                    return Color.DimGray;
                case Level.Feld.Typ.Haus:
                    return Color.Brown;
                case Level.Feld.Typ.NPC:
                    return Color.Blue;
                case Level.Feld.Typ.Chest:
                    return Color.Gold;
                case Level.Feld.Typ.JumpRunPortal:
                    return Color.Red;
                // Any type without its own case shows up purple.
                default:
                    return Color.Purple;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The loops below index felder[i, j] up to width - 1 and height - 1, so the returned
            // array must be at least that size.
            Level.Feld[,] felder = DataRepository.level.GetFieldsAround(Funktionen.GetMiddleX(), Funktionen.GetMiddleY(), width, height);

            // Cells are drawn first, so the black center square drawn after the loops covers its
            // cell. With width 31, width / 2 * 3 is 45, the left edge of cell 15; with an even
            // width such as 30 it also lands on cell 15, right of the true middle.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    spriteBatch.Draw(DataRepository.white, new Rectangle(x + i * PUNKTGRÖSSE, y + j * PUNKTGRÖSSE, PUNKTGRÖSSE, PUNKTGRÖSSE), GetFarbe(felder[i, j]));
                }
            }

            //Spieler
            spriteBatch.Draw(DataRepository.white, new Rectangle(x + width / 2 * PUNKTGRÖSSE, y + height / 2 * PUNKTGRÖSSE, PUNKTGRÖSSE, PUNKTGRÖSSE), Color.Black);
        }
    }
}
