/*
 * Draws a framed box of sprites and lists its text items inside it, one every 24 pixels. The W and
 * S keys move a highlight through the items with wraparound, and Enter raises OnMenuItemSelected
 * with the chosen index and text. Key handling hooks the static Events key-down and key-up events
 * in the constructor and only acts while ScrollThrough is on. DataRepository.keyWasUp is set by
 * every key-up and cleared after each handled key-down, so one press counts once; the other input
 * views here read and write the same flag. One item can be marked inactive: navigation skips it,
 * Enter ignores it and Draw gives it its own colour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tesneha
{
    /// <summary>
    /// Zeichnet ein Menü mit vier Ecken, Zeilen und Spalten mit Texten der angegebenen Größe und an die angegebenen Koordinaten
    /// </summary>
    public class Menü : IViewObject
    {
        #region Properties

        /// <summary>
        /// Der aktuell ausgewählte Menüpunkt
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // Checks against the current Texte array only. The constructor and the
                // inactive-skip steps in OnKeyDown assign the field directly and bypass this
                // check.
                if (0 <= value && value < texte.Length)
                    selectedIndex = value;
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The constructor sets -1, which no index reaches, so by default no item is inactive. The
        /// setter does no range check.
        /// </summary>
        public int InactiveIndex
        {
            get { return inactiveIndex; }
            set { inactiveIndex = value; }
        }

        public String[] Texte
        {
            get { return texte; }
            set { texte = value; }
        }

        public bool ScrollThrough
        {
            get { return scrollThrough; }
            set { scrollThrough = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only from OnKeyDown on Enter, and never while the inactive item is selected.
        /// </summary>
        public event MenuItemSelectedEventHandler OnMenuItemSelected;

        public delegate void MenuItemSelectedEventHandler(MenuItemSelectedEventArgs e);

        public class MenuItemSelectedEventArgs
        {
            private int index;

            public int SelectedIndex
            {
                get { return index; }
            }

            private String text;

            public String SelectedText
            {
                get { return text; }
            }

            public MenuItemSelectedEventArgs(int selectedIndex, String selectedText)
            {
                index = selectedIndex;
                text = selectedText;
            }
        }
        #endregion

        #region Members

        private int x, y, width, height;
        /// <summary>
        /// Die Menu-Items
        /// </summary>
        private String[] texte;
        /// <summary>
        /// Der momentan ausgewählte Menüpunkt
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Das Menu-Item, das sich nicht auswählen lässt
        /// </summary>
        private int inactiveIndex;
        /// <summary>
        /// MEnü hat ein Bewegungsmenu
        /// </summary>
        private bool scrollThrough;

        #endregion

        /// <summary>
        /// Height comes before width in this parameter list. The selectedIndex argument is stored
        /// without the property's range check.
        /// </summary>
        public Menü(int x, int y, int height, int width, String[] texte, int selectedIndex, bool scrollThrough)
        {
            this.x = x;
            this.y = y;
            this.height = height;
            this.width = width;
            this.texte = texte;
            this.selectedIndex = selectedIndex;
            this.scrollThrough = scrollThrough;
            this.inactiveIndex = -1;

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!ScrollThrough)
            {
                return;
            }
            // Makes auto-repeat key-down events do nothing, because the flag stays false until
            // some key-up event arrives.
            if (!DataRepository.keyWasUp)
            {
                return;
            }
            if (e.KeyState.IsKeyDown(Keys.W))
            {
                if (SelectedIndex > 0)
                {
                    SelectedIndex -= 1;
                }
                else
                {
                    // Wraps from the first item to the last.
                    SelectedIndex = Texte.Length - 1;
                }
                // Skips the inactive item by stepping once more and wrapping below 0. For example,
                // with 4 items and inactive index 2, pressing W at 3 lands on 2 and then moves to
                // 1.
                if (selectedIndex == inactiveIndex)
                {
                    selectedIndex--;
                    if (selectedIndex < 0)
                        selectedIndex = texte.Length - 1;
                }
            }
            else if (e.KeyState.IsKeyDown(Keys.S))
            {
                // Wraps from the last item to the first.
                if (SelectedIndex != Texte.Length - 1)
                {
                    SelectedIndex += 1;
                }
                else
                {
                    SelectedIndex = 0;
                }
                // Skips the inactive item the same way in the other direction. For example, with 4
                // items and inactive index 3, pressing S at 2 lands on 3 and then wraps to 0.
                if (selectedIndex == inactiveIndex)
                {
                    selectedIndex++;
                    if (selectedIndex >= texte.Length)
                        selectedIndex = 0;
                }
            }
            else if (e.KeyState.IsKeyDown(Keys.Enter))
            {
                // Enter does nothing when no handler is attached or the inactive item is selected.
                if (scrollThrough && OnMenuItemSelected != null && selectedIndex != inactiveIndex)
                {

                    OnMenuItemSelected(new MenuItemSelectedEventArgs(SelectedIndex, Texte[SelectedIndex]));
                }
            }
            // Reached for any key once the checks above pass, not only W, S and Enter, so no
            // further key-down counts until a key is released.
            DataRepository.keyWasUp = false;
        }

        /// <summary>
        /// Any key release re-arms the flag, even while other keys are still held.
        /// </summary>
        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The background is inset 3 pixels under the 16-pixel frame. The three later corners
            // reuse one texture, mirrored by negative source widths or heights.
            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Rectangle(x + 3, y + 3, width - 6, height - 6), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, y, 16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, y, 16, 16), new Rectangle(16, 0, -16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, height - 16 + y, 16, 16), new Rectangle(0, 16, 16, -16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Rectangle(16, 16, -16, -16), Color.White);

            // The side strips fill the height between the corners (height - 32); the right strip
            // is mirrored.
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(x, y + 16, 16, height - 32), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(width - 16 + x, y + 16, 16, height - 32), new Rectangle(16, 0, -16, 16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y, width - 32, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y + height - 16, width - 32, 16), new Rectangle(0, 16, 16, -16), Color.White);

            // Items start 16 pixels in and sit 24 pixels apart, e.g. item 2 at y + 64, with no
            // clipping against height. The selected colour takes precedence over the inactive one.
            for (int i = 0; i < texte.Length; i++)
            {
                if (i == selectedIndex)
                    spriteBatch.DrawString(DataRepository.font, texte[i], new Vector2(x + 16, y + 16 + i * 24), DataRepository.menuSelected);
                else if (i == inactiveIndex)
                    spriteBatch.DrawString(DataRepository.font, texte[i], new Vector2(x + 16, y + 16 + i * 24), DataRepository.menuInactive);
                else
                    spriteBatch.DrawString(DataRepository.font, texte[i], new Vector2(x + 16, y + 16 + i * 24), Color.Black);
            }
        }
    }
}
