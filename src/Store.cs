/*
 * Runs a shop screen: a menu of item names built from a list of item IDs, a gold display, a panel
 * with the highlighted item's price and attack values, and a message bar. Buying checks the
 * player's gold, adds the item's ID to the player, takes off the price and shows a message. While
 * the message shows, Enter dismisses it and restores menu scrolling. The item list must be set
 * through Items before activation, since Activate and Draw use the menu it creates. Escape returns
 * to the previous view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Tesneha
{
    public class Store : IView
    {
        bool active;
        string id;
        IList<int> items;
        IList<IViewObject> viewObjects = new List<IViewObject>();

        Menü store;
        Textbox itemInformation;
        Textbox additionalText;
        
        string text;
        bool showText;

        #region Properties
        public bool Active
        {
            get { return active; }
        }

        public IList<IViewObject> ViewObjects
        {
            get { return viewObjects; }
        }

        public string ID
        {
            get { return this.id; }
        }

        /// <summary>
        /// Setting the list turns each ID into its item name, builds a fresh menu from those names
        /// and appends it to the drawn objects; the previous menu, if there is one, only has its
        /// scrolling turned off.
        /// </summary>
        public IList<int> Items
        {
            get
            { return this.items; }
            set
            {
                if (Active)
                    throw new System.AccessViolationException(); //dadurch wird sichergestellt, dass es ausschließlich vor dem Aktivieren gesetzt werden kann

                this.items = value;
                IList<string> displayItems = new List<string>();
                foreach (int item in items)
                {
                    displayItems.Add(Tesneha.Items.GetItemByID(item).Name);
                }

                if (store != null)
                {
                    store.ScrollThrough = false;
                }

                store = new Menü(0, 48, 224, DataRepository.windowWidth - 160, displayItems.ToArray(), 0, true);
                viewObjects.Add(store);

                store.OnMenuItemSelected += new Menü.MenuItemSelectedEventHandler(OnMenuItemSelected);
            }
        }
        #endregion

        #region Constructor
        public Store(string id)
        {
            this.id = id;

            this.text = "";
            this.showText = false;

            viewObjects.Add(new Textbox(0, 0, 128, 48, new string[] { "Gold: %gold%" }));
            this.itemInformation = new Textbox(DataRepository.windowWidth - 160, 48, 160, DataRepository.windowHeight - 48, new string[] { "Preis", "Attacke:", "  MP", "  Stärke", "  Angriffe", "  Reichweite" });
            this.additionalText = new Textbox(0, DataRepository.windowHeight - 48, DataRepository.windowWidth - 160, 48, new string[] { "" });

            
            viewObjects.Add(this.itemInformation);
            viewObjects.Add(this.additionalText);
            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        /// <summary>
        /// Runs the basic setup first and then the Items setter, so the menu exists right after
        /// construction.
        /// </summary>
        public Store(string id, IList<int> items) : this(id)
        {
            this.Items = items;
        }
        #endregion

        #region Eventhandling
        /// <summary>
        /// Enter either dismisses the current message or buys the highlighted item, never both in
        /// one press.
        /// </summary>
        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!Active)
                return;

            if (!DataRepository.keyWasUp)
                return;

            Items.IItem item;
            if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
            {
                DataRepository.keyWasUp = false;

                if (showText)
                {
                    showText = false;
                    store.ScrollThrough = true;
                }
                else
                {
                    item = Tesneha.Items.GetItemByName(store.Texte[store.SelectedIndex]);
                    // A price equal to the player's gold still buys the item and leaves 0 gold.
                    if (item.Price <= DataRepository.player.Gold)
                    {
                        //Genug Kohle
                        DataRepository.player.AddItem(Tesneha.Items.GetIDOfItem(item));
                        DataRepository.player.Gold -= item.Price;
                        this.text = "Du hast \"" + item.Name + "\" gekauft!";
                    }
                    else
                    {
                        // The shortfall is price minus gold: a 120-gold item with 50 gold shows
                        // that 70 gold are missing.
                        this.text = "Dir fehlen " + (item.Price - DataRepository.player.Gold) + " Gold, um \"" + item.Name + "\" zu kaufen.";
                    }

                    showText = true;
                    store.ScrollThrough = false;
                }
            }
            
            if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                DataRepository.keyWasUp = false;
                DataRepository.views.GoBackInHistory();
            }
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        /// <summary>
        /// Buys the item chosen through the menu's own selection event, using the same gold check
        /// as OnKeyDown, but leaves scrolling on.
        /// </summary>
        private void OnMenuItemSelected(Menü.MenuItemSelectedEventArgs e)
        {
            Items.IItem item;
            item = Tesneha.Items.GetItemByName(e.SelectedText);
            if (item.Price <= DataRepository.player.Gold)
            {
                //Genug Kohle
                DataRepository.player.AddItem(Tesneha.Items.GetIDOfItem(item));
                DataRepository.player.Gold -= item.Price;
                this.text = "Du hast \"" + item.Name + "\" gekauft!";
                showText = true;
            }
            else
            {
                this.text = "Dir fehlen " + (item.Price - DataRepository.player.Gold) + " Gold, um \"" + item.Name + "\" zu kaufen.";
                showText = true;
            }
                
        }
        #endregion

        #region Activate/Disactivate
        public void Activate()
        {
            this.active = true;
            // store is created only by the Items setter, so Items must be assigned before
            // activation.
            store.ScrollThrough = true;
        }

        public void Disactivate()
        {
            this.active = false;
            if (store != null)
            {
                store.ScrollThrough = false;
            }
        }
        #endregion

        #region Draw
        public void Draw(SpriteBatch spriteBatch)
        {
            //itemInformation ändern
            Items.IItem item = Tesneha.Items.GetItemByName(store.Texte[store.SelectedIndex]);

            itemInformation.Texte[0] = "Preis: " + item.Price;
            // Weapons fill all six lines from their attack, and other types get a fixed three-line
            // notice; indices 0 to 5 match the six lines given to itemInformation in the
            // constructor.
            if (item.Typ == Tesneha.Items.Itemtyp.Waffe)
            {
                itemInformation.Texte[1] = "Attacke:";
                itemInformation.Texte[2] = "  Kosten: " + ((Items.Waffe)item).Attacke.Magiepunkte + " MP";
                itemInformation.Texte[3] = "  Stärke: " + ((Items.Waffe)item).Attacke.Strength;
                itemInformation.Texte[4] = "  Angriffe: " + ((Items.Waffe)item).Attacke.AttackCount;
                itemInformation.Texte[5] = "  Reichweite: " + ((Items.Waffe)item).Attacke.Reichweite;
            }
            else
            {
                itemInformation.Texte[1] = "keine weitere";
                itemInformation.Texte[2] = "Information";
                itemInformation.Texte[3] = "verfügbar";
                itemInformation.Texte[4] = "";
                itemInformation.Texte[5] = "";
            }

            foreach (IViewObject viewObject in viewObjects)
            {
                if (viewObject == this.additionalText)
                {
                    // The message is copied on every frame, but the bar is drawn only while
                    // showText is set.
                    this.additionalText.Texte[0] = this.text;
                    if (showText)
                        viewObject.Draw(spriteBatch);
                }
                else
                {
                    viewObject.Draw(spriteBatch);
                }
            }
        }
        #endregion
    }
}
