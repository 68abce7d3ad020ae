/*
 * Shows the in-game menu with four entries, next to player information, the owned weapons and the
 * equipped weapons. Choosing an entry opens the equipping view, saves the game, goes back, or
 * returns to the main menu. Saving shows a confirmation and stops menu scrolling until Enter is
 * pressed after a key release.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class SpielMenü : IView
    {
        bool active;
        string id;
        IList<IViewObject> viewObjects = new List<IViewObject>();

        Menü menü;
        Textbox textbox;
        bool showTextbox = false;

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

        public SpielMenü(string id)
        {
            this.id = id;
            this.menü = new Menü(0, 0, 128, 128, new string[] { "Ausrüsten", "Speichern", "Zurück", "Hauptmenü" }, 0, true);
            this.textbox = new Textbox(128, 0, DataRepository.windowWidth - 128, 48, new string[] { "Gespeichert!" });

            viewObjects.Add(menü);
            viewObjects.Add(textbox);
            viewObjects.Add(new PlayerInformation(0, 128, 128, 128 + 16)); //ACHTUNG: Muss ggf. angepasst werden, wenn die Höhe anders gewählt wird!
            viewObjects.Add(new Textbox(128, 48, DataRepository.windowWidth - 128, 48, new string[] { "Besitz:" }));
            // With windowHeight 480, the owned list sits at y 96 with height (480-48)/2-48 = 168,
            // the Ausgerüstet: header at y 264, and the equipped list at y 312, filling the
            // remaining 168.
            viewObjects.Add(new Textbox(128, 96 + (DataRepository.windowHeight - 48) / 2 - 48, DataRepository.windowWidth - 128, 48, new string[] { "Ausgerüstet:" }));
            viewObjects.Add(new Besitz(128, 96, DataRepository.windowWidth - 128, (DataRepository.windowHeight - 48) / 2 - 48, 3, false, Items.Itemtyp.Waffe, false));
            viewObjects.Add(new Besitz(128, 96 + (DataRepository.windowHeight - 48) / 2, DataRepository.windowWidth - 128, DataRepository.windowHeight - (((DataRepository.windowHeight - 48) / 2) + 96), 3, true, Items.Itemtyp.Waffe, true));

            menü.OnMenuItemSelected += new Menü.MenuItemSelectedEventHandler(OnMenuItemSelected);
            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
        }

        /// <summary>
        /// The switch goes by the entry's text, so these case labels must match the strings given
        /// to the menu in the constructor.
        /// </summary>
        private void OnMenuItemSelected(Menü.MenuItemSelectedEventArgs e)
        {
            switch (e.SelectedText)
            {
                case "Ausrüsten":
                    //zur Ausrüstung
                    Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Ausrüsten"));
                    break;

                case "Speichern":
                    //Spieler speichern!
                    Events.RaiseOnFileSaveRequestEvent(new Events.FileRequestEventArgs(DataRepository.player.Name));
                    // The confirmation stays until OnKeyDown sees Enter, which also restores
                    // scrolling.
                    this.showTextbox = true;
                    menü.ScrollThrough = false;
                    break;

                case "Zurück":
                    //zurück ziehen in der History der ViewCollection
                    DataRepository.views.GoBackInHistory();
                    break;

                case "Hauptmenü":
                    //zurück zum Hauptmenü
                    Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Main"));
                    break;
            }
        }

        /// <summary>
        /// Only Enter is handled, and only while the save confirmation is showing. This view does
        /// not subscribe to key-up, so keyWasUp is set again by the OnKeyUp handlers of the other
        /// views, which do not check Active.
        /// </summary>
        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!Active)
                return;

            if (!DataRepository.keyWasUp)
                return;

            if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                if (showTextbox)
                {
                    DataRepository.keyWasUp = false;
                    showTextbox = false;
                    menü.ScrollThrough = true;
                }
            }
        }

        public void Activate()
        {
            this.active = true;
            menü.ScrollThrough = true;
        }

        public void Disactivate()
        {
            this.active = false;
            menü.ScrollThrough = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The textbox is drawn on every frame; it is emptied rather than hidden when no
            // confirmation is pending.
            if (showTextbox)
            {
                this.textbox.Texte[0] = "Gespeichert!";
            }
            else
            {
                this.textbox.Texte[0] = "";
            }

            foreach (IViewObject viewObject in viewObjects)
            {
                viewObject.Draw(spriteBatch);
            }
        }
    }
}
