/*
 * Lists the player's weapons, taken from the %waffen% placeholder split at newlines, in a framed
 * box. Q and E move the selection with wraparound when ScrollThrough is on. The list is re-read on
 * every Draw. Drawing the selected line writes that weapon's id to
 * DataRepository.ausgerüstetesItem, so the equipped item follows the selection once a frame is
 * drawn. Key presses use the DataRepository.keyWasUp flag shared with the other input views.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Tesneha
{
    public class Waffenmenü : IViewObject
    {
        #region Properties

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Range is checked against the current list; Draw moves the selection back onto a
                // list that shrank.
                if (0 <= value && value < texte.Length)
                    selectedIndex = value;
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool ScrollThrough
        {
            get { return scrollThrough; }
            set { scrollThrough = value; }
        }

        public String[] Texte
        {
            get { return texte; }
        }
        #endregion

        private int x, y, width, height;
        private int selectedIndex;
        private bool scrollThrough;
        private String[] texte;

        /// <summary>
        /// Height comes before width. The list is read once here so that SelectedIndex has a range
        /// to check before the first Draw; selectedIndex itself is stored unchecked.
        /// </summary>
        public Waffenmenü(int x, int y, int height, int width, int selectedIndex, bool scrollThrough)
        {
            this.x = x;
            this.y = y;
            this.height = height;
            this.width = width;
            this.selectedIndex = selectedIndex;
            this.scrollThrough = scrollThrough;
            this.texte = Funktionen.ReplaceVars("%waffen%").Split('\n');

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!ScrollThrough)
            {
                return;
            }
            // Ignores repeat key-down events until some key is released.
            if (!DataRepository.keyWasUp)
            {
                return;
            }
            // Q steps to the previous weapon and wraps from the first to the last.
            if (e.KeyState.IsKeyDown(Keys.Q))
            {
                if (SelectedIndex > 0)
                {
                    SelectedIndex -= 1;
                }
                else
                {
                    SelectedIndex = Texte.Length - 1;
                }
                // Only Q and E clear the flag here; other keys leave it for the other views.
                DataRepository.keyWasUp = false;
            }
            else if (e.KeyState.IsKeyDown(Keys.E))
            {
                // E steps to the next weapon and wraps from the last to the first.
                if (SelectedIndex < Texte.Length - 1)
                {
                    SelectedIndex += 1;
                }
                else
                {
                    SelectedIndex = 0;
                }
                DataRepository.keyWasUp = false;
            }
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The list can change between frames, so the selection is clamped. For example, a list
            // that shrank from 4 to 2 entries moves index 3 to 1. Split returns at least one
            // element, so the clamp never goes below 0.
            this.texte = Funktionen.ReplaceVars("%waffen%").Split('\n');
            if (selectedIndex >= texte.Length)
                selectedIndex = texte.Length - 1;

            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Rectangle(x + 3, y + 3, width - 6, height - 6), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, y, 16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, y, 16, 16), new Rectangle(16, 0, -16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, height - 16 + y, 16, 16), new Rectangle(0, 16, 16, -16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Rectangle(16, 16, -16, -16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(x, y + 16, 16, height - 32), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(width - 16 + x, y + 16, 16, height - 32), new Rectangle(16, 0, -16, 16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y, width - 32, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y + height - 16, width - 32, 16), new Rectangle(0, 16, 16, -16), Color.White);

            // Lines are 24 pixels apart, starting 16 pixels inside the frame.
            for (int i = 0; i < texte.Length; i++)
            {
                if (i == selectedIndex)
                {
                    // Re-equips by name lookup on every frame, whether or not the selection
                    // changed.
                    DataRepository.ausgerüstetesItem = Items.GetIDOfItem(Items.GetItemByName(Texte[i]));
                    spriteBatch.DrawString(DataRepository.font, texte[i], new Vector2(x + 16, y + 16 + i * 24), DataRepository.menuSelected);
                }
                else
                {
                    spriteBatch.DrawString(DataRepository.font, texte[i], new Vector2(x + 16, y + 16 + i * 24), Color.Black);
                }
            }

        }
    }
}
