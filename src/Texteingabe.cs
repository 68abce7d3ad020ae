/*
 * Collects typed text from the static key events while Active and shows the start text plus the
 * input in an inner Textbox. Lines wider than the box are wrapped. Letter keys append one
 * character per press, lowercase unless a Shift key is held; Backspace removes the last character;
 * Enter raises OnInputEnded with the input. Like the menus, it uses DataRepository.keyWasUp so one
 * press counts once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Tesneha
{
    public class Texteingabe : IViewObject
    {
        #region Events
        public event OnInputEndedEventHandler OnInputEnded;

        public delegate void OnInputEndedEventHandler(OnInputEndedEventArgs e);

        public class OnInputEndedEventArgs
        {
            private String input;

            public String Input
            {
                get { return input; }
            }

            public OnInputEndedEventArgs(String input)
            {
                this.input = input;
            }
        }

        #endregion

        #region Properties

        public String Eingabe
        {
            get { return eingabe; }
        }

        public bool Active
        {
            get { return active; }
            set { this.active = value; }
        }
        #endregion

        private int x, y, width, height;
        private String eingabe;
        private String startText;
        private Textbox textanzeige;
        private bool active;
        private int maxLength;

        public Texteingabe(int x, int y, int width, int height, String startText, bool active, int maxLength)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.startText = startText;
            this.active = active;
            this.maxLength = maxLength;

            eingabe = "";
            textanzeige = new Textbox(x, y, width, height, new String[] { "" });

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!Active)
            {
                return;
            }
            if (!DataRepository.keyWasUp)
            {
                return;
            }
            foreach (Keys k in e.KeyState.GetPressedKeys())
            {
                // Only keys whose enum name is a single character, the letters A to Z, are
                // appended. Names such as D1 or Space are longer and are ignored.
                String key = Enum.GetName(typeof(Keys), k);
                // Backspace does not clear the key-up flag, so holding it repeats it on every
                // key-down event; Enter ends the input once until the key is released.
                if (k == Keys.Back)
                {
                    // Backspace on empty input does nothing. It does not clear the flag, so
                    // holding it keeps deleting.
                    if (eingabe.Length > 0)
                    {
                        eingabe = eingabe.Substring(0, eingabe.Length - 1);
                    }
                }
                else if (k == Keys.Enter)
                {
                    DataRepository.keyWasUp = false;
                    if (OnInputEnded != null)
                    {
                        OnInputEnded(new OnInputEndedEventArgs(eingabe));
                    }
                }
                else if (key.Length <= 1)
                {
                    // Input grows by one character at a time, so it stops at exactly maxLength. A
                    // negative maxLength never matches, which leaves input unbounded.
                    if (eingabe.Length != maxLength)
                    {
                        // The enum name is uppercase, so it is kept with Shift and lowered
                        // otherwise.
                        if (e.KeyState.IsKeyDown(Keys.LeftShift) || e.KeyState.IsKeyDown(Keys.RightShift))
                        {
                            eingabe = eingabe + key[0];
                            // Every key pressed within this same event is still handled by the
                            // loop; the cleared flag only blocks later events.
                            DataRepository.keyWasUp = false;
                        }
                        else
                        {
                            eingabe += key[0].ToString().ToLower();
                            DataRepository.keyWasUp = false;
                        }
                    }
                }
            }
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Each frame rebuilds the display from one string, start text plus input, and splits
            // it at '\n' into box lines.
            textanzeige.Texte[0] = startText + eingabe;
            textanzeige.Texte = textanzeige.Texte[0].Split('\n');
            foreach (String txt in textanzeige.Texte)
            {
                // Leaves 16 pixels of padding on each side. For example, width 200 allows 168
                // pixels; the first prefix wider than that puts a break before its last character.
                if (DataRepository.font.MeasureString(txt).X > width - 32)
                {
                    for(int i = 1; i <= txt.Length; i++)
                    {
                        if (DataRepository.font.MeasureString(txt.Substring(0, i)).X > width - 32)
                        {
                            // IndexOf finds the first element equal to txt, which is this one
                            // unless an earlier line has the same text.
                            textanzeige.Texte[textanzeige.Texte.ToList().IndexOf(txt)] = txt.Substring(0, i-1) + "\n" + txt.Substring(i-1);
                            break;
                        }
                    }
                }
            }
            textanzeige.Draw(spriteBatch);
        }
    }
}
