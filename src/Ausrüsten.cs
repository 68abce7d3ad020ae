/*
 * Shows the weapon-equipping screen: a list of equipped weapons above a selectable menu of owned
 * weapons, with a message bar at the bottom. Picking an owned weapon toggles its ID in the shared
 * DataRepository.ausgerüsteteItems list, writes a result message and stops menu scrolling. Enter
 * then clears the message and restores scrolling, and Escape returns to the previous view. Key
 * presses count only after a release, tracked through the shared DataRepository.keyWasUp flag that
 * OnKeyUp sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class Ausrüsten : IView
    {
        bool active;
        string id;
        IList<IViewObject> viewObjects = new List<IViewObject>();

        BesitzMenü menü;
        Textbox textbox;
        string text;

        public bool Active
        {
            get { return this.active; }
        }

        public IList<IViewObject> ViewObjects
        {
            get { return this.viewObjects; }
        }

        public string ID
        {
            get { return this.id; }
        }

        public Ausrüsten(string id)
        {
            this.id = id;
            this.text = "";
            viewObjects.Add(new Textbox(0, 0, DataRepository.windowWidth, 48, new string[] { "Ausgerüstet:" }));
            // The two lists share what is left after three 48-pixel bars: with windowHeight 480
            // each gets (480-144)/2 = 168, which puts this list at y 48, the Besitz: header at
            // 216, the menu at 264 and the message bar at 432.
            viewObjects.Add(new Besitz(0, 48, DataRepository.windowWidth, (DataRepository.windowHeight - (48 + 48 + 48)) / 2, 3, true, Items.Itemtyp.Waffe, true));
            viewObjects.Add(new Textbox(0, 48 + (DataRepository.windowHeight - (48 + 48 + 48)) / 2, DataRepository.windowWidth, 48, new string[] { "Besitz:" }));
            menü = new BesitzMenü(0, 48 + 48 + ((DataRepository.windowHeight - (48 + 48 + 48)) / 2), DataRepository.windowWidth, (DataRepository.windowHeight - (48 + 48 + 48)) / 2, 3, false, true, Items.Itemtyp.Waffe);
            viewObjects.Add(menü);
            this.textbox = new Textbox(0, DataRepository.windowHeight - 48, DataRepository.windowWidth, 48, new string[] { "" });
            viewObjects.Add(textbox);

            // The key handlers are attached to the global Events; OnKeyDown ignores input while
            // this view is inactive, but OnKeyUp sets keyWasUp in every case.
            menü.OnMenuItemSelected += new BesitzMenü.MenuItemSelectedEventHandler(OnMenuItemSelected);
            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        /// <summary>
        /// Toggles the selected weapon. An equipped weapon is removed unless it is the last one,
        /// and an unequipped weapon is added only while fewer than DataRepository.WeaponLimit are
        /// equipped. Every branch sets a message and stops scrolling, so the menu waits until Enter
        /// is handled in OnKeyDown.
        /// </summary>
        private void OnMenuItemSelected(BesitzMenü.MenuItemSelectedEventArgs e)
        {
            Items.IItem item = Items.GetItemByName(e.SelectedText);
            if (DataRepository.ausgerüsteteItems.Contains(Items.GetIDOfItem(item)))
            {
                if (DataRepository.ausgerüsteteItems.Count > 1)
                {
                    DataRepository.ausgerüsteteItems.Remove(Tesneha.Items.GetIDOfItem(item));
                    this.text = e.SelectedText + " entfernt.";
                    menü.ScrollThrough = false; //wird erst wieder auf true gesetzt, wenn Enter gedrückt wird; siehe DataRepository.keyWasUp
                }
                else
                {
                    this.text = "Du kannst nicht ohne Waffen kämpfen!";
                    menü.ScrollThrough = false;
                }
            }
            else
            {
                if (DataRepository.ausgerüsteteItems.Count < DataRepository.WeaponLimit)
                {
                    DataRepository.ausgerüsteteItems.Add(Tesneha.Items.GetIDOfItem(item));
                    this.text = e.SelectedText + " ausgerüstet.";
                    menü.ScrollThrough = false;
                }
                else
                {
                    this.text = "Keine weiteren Waffen ausrüstbar.";
                    menü.ScrollThrough = false;
                }
            }
        }

        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!Active)
                return;

            // Presses count only after a key-up has set keyWasUp, and each handled key clears it
            // again.
            if (!DataRepository.keyWasUp)
                return;

            if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                DataRepository.keyWasUp = false;
                DataRepository.views.GoBackInHistory();
            }

            if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                DataRepository.keyWasUp = false;

                // Only a message that is showing gets dismissed; with an empty text the press just
                // clears keyWasUp.
                if (text != "")
                {
                    this.text = "";
                    menü.ScrollThrough = true;
                }
            }
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        public void Activate()
        {
            this.active = true;
            menü.ScrollThrough = true; //manuelles Setzen, da absichtlich über einen zeitlichen Abstand verzögert wird (DataRepository.keyWasUp)
        }

        public void Disactivate()
        {
            this.active = false;
            menü.ScrollThrough = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The message is copied into the bottom textbox on every frame, so setting text is
            // enough to change what is shown.
            textbox.Texte[0] = text;
            foreach (IViewObject viewObject in viewObjects)
            {
                viewObject.Draw(spriteBatch);
            }
        }
    }
}
