/*
 * Shows the main menu as a four-entry menu centred at the bottom of the window. Its selections are
 * turned into view-change or exit requests through Events. Activation and deactivation toggle the
 * menu's scrolling, and Draw also re-syncs scrolling with Active every frame before drawing the
 * view objects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Tesneha
{
    public class Hauptmenü : IView
    {
        private Menü menü;

        private bool active;
        public bool Active { get { return this.active; } }

        IList<IViewObject> viewObjects = new List<IViewObject>();
        public IList<IViewObject> ViewObjects { get { return this.viewObjects; } }

        private string id;
        public string ID { get { return this.id; } }

        public void Activate()
        {
            this.active = true;
            this.menü.ScrollThrough = true;
        }

        public void Disactivate()
        {
            this.active = false;
            this.menü.ScrollThrough = false;
        }

        public Hauptmenü(string id)
        {
            this.id = id;
            // A 128 by 128 menu centred horizontally, at half the width minus 64, and placed 128
            // pixels above the bottom edge.
            this.menü = new Menü(DataRepository.windowWidth / 2 - 64, DataRepository.windowHeight - 128, 128, 128, new string[] { "Neues Spiel", "Spiel laden", "Credits", "Beenden" }, 0, true);
            // With no files in the save directory, entry 1, "Spiel laden", is marked inactive.
            if (Directory.GetFiles(DataRepository.Directories.SaveDir).Length == 0)
                this.menü.InactiveIndex = 1;

            viewObjects.Add(menü);

            this.menü.OnMenuItemSelected += new Menü.MenuItemSelectedEventHandler(menü_OnMenuItemSelected);
        }




        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            menü.ScrollThrough = Active;

            foreach (IViewObject viewObj in viewObjects)
                viewObj.Draw(spriteBatch);
        }

        private void menü_OnMenuItemSelected(Menü.MenuItemSelectedEventArgs e)
        {
            // Dispatches on the displayed text, so these labels must stay identical to the entries
            // given to the menu, and unknown text does nothing. The requested view IDs are
            // NewGame, LoadGame and Credits.
            switch (e.SelectedText)
            {
                case "Neues Spiel":
                    Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("NewGame"));
                    break;
                case "Spiel laden":
                    Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("LoadGame"));
                    break;
                case "Beenden":
                    Events.RaiseOnExitGameRequestEvent();
                    break;
                case "Credits":
                    Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Credits"));
                    break;
                default:
                    break;
            }
        }
    }
}
