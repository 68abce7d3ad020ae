/*
 * Holds two start views. SpielLaden lists save names with a trailing "Zurück" entry beside a
 * player information panel and turns a choice into file-load and view-change requests. NeuesSpiel
 * asks for a name, resets the shared game state in DataRepository for a new player on the start
 * map, then requests a save and the map view. Both switch their input object on and off together
 * with themselves and draw all view objects in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Ionic.Zip;

namespace Tesneha
{
    public class SpielLaden : IView
    {
        Menü menü;

        public bool Active
        {
            get
            {
                return this.active;
            }
        }

        bool active;

        IList<IViewObject> viewObjects = new List<IViewObject>();
        public IList<IViewObject> ViewObjects
        {
            get
            {
                return this.viewObjects;
            }
        }

        private string id;
        public string ID
        {
            get
            {
                return this.id;
            }
        }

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


        /// <summary>
        /// Takes the names to show directly, without reading a directory.
        /// </summary>
        public SpielLaden(string id, string[] dateien)
        {
            InitWithFiles(id, dateien);
        }

        /// <summary>
        /// Shared by both constructors: the entries are the given names in order followed by
        /// "Zurück", which therefore always holds the last index.
        /// </summary>
        private void InitWithFiles(string id, string[] dateien)
        {
            this.id = id;
            string[] texte = new string[dateien.Length + 1];
            for (int i = 0; i < dateien.Length; i++)
            {
                texte[i] = dateien[i];
            }
            texte[dateien.Length] = "Zurück";


            int height = (texte.Length * 24) + 32; //32 ist die größe eines items, 24 der Platz zwischen den Items
            // With three saves there are four entries, 4*24+32 = 128, raised to the 160 minimum.
            // Seven saves give 8*24+32 = 224.
            height = height >= 160 ? height : 160;

            // Menü takes the height before the width: the menu is 100 wide, beside the player
            // information at x 100.
            menü = new Menü(0, 0, height, 100, texte, 0, true);

            this.viewObjects.Add(menü);
            // The information panel starts at x 100, directly right of the menu, with the same
            // height.
            this.viewObjects.Add(new PlayerInformation(100, 0, 128, height, false));

            this.menü.OnMenuItemSelected += new Menü.MenuItemSelectedEventHandler(menü_OnMenuItemSelected);
        }

        public SpielLaden(string id, string directory)
        {
            IList<string> filesList = new List<string>();

            // Every file in the directory is listed, whatever its extension.
            string[] filesArr = System.IO.Directory.GetFiles(directory);
            foreach (string file in filesArr)
            {
                // Keeps the file name after the last slash and drops its last four characters,
                // the ".sav" extension.
                string name = file.Substring(file.LastIndexOf('/') + 1);

                name = name.Substring(0, name.Length - 4); //für .sav

                filesList.Add(name);
            }

            InitWithFiles(id, filesList.ToArray());
        }

        /// <summary>
        /// Lists the save directory.
        /// </summary>
        public SpielLaden(string id)
            : this(id, DataRepository.Directories.SaveDir)
        {

        }

        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // On every frame, unless "Zurück" is highlighted, the highlighted save is requested
            // for loading with the second argument false.
            if (menü.SelectedIndex != menü.Texte.Length - 1)
                Events.RaiseOnFileLoadRequestEvent(new Events.FileRequestEventArgs(menü.Texte[menü.SelectedIndex], false));


            foreach (IViewObject viewObj in viewObjects)
                viewObj.Draw(spriteBatch);
        }

        private void menü_OnMenuItemSelected(Menü.MenuItemSelectedEventArgs e)
        {
            // "Zurück" returns to the previous view. Any other entry is requested for loading
            // first and the map view second.
            if (e.SelectedText == "Zurück")
                DataRepository.views.GoBackInHistory();
            else
            {
                Events.RaiseOnFileLoadRequestEvent(new Events.FileRequestEventArgs(e.SelectedText));
                Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Map"));
            }
        }

    }

    public class NeuesSpiel : IView
    {
        private Texteingabe texteingabe;

        private string id;
        public string ID { get { return id; } }

        private bool active;
        public bool Active { get { return active; } }


        IList<IViewObject> viewObjects = new List<IViewObject>();
        public IList<IViewObject> ViewObjects { get { return this.viewObjects; } }

        public NeuesSpiel(string id)
        {
            this.id = id;
            active = false;

            // The input box spans the full window width along the bottom 190 pixels, with the
            // prompt as its initial text.
            texteingabe = new Texteingabe(0, DataRepository.windowHeight - 190, DataRepository.windowWidth, 190, "Bitte Namen eingeben:\n", false, 10);

            texteingabe.OnInputEnded += new Texteingabe.OnInputEndedEventHandler(OnInputEnded);

            viewObjects.Add(texteingabe);
        }

        /// <summary>
        /// Resets the shared state before the new player exists: a new equipped list, no added
        /// blocks, no entities, and the start map loaded. The entered name then becomes both the
        /// player name and the save name, and the map view is requested last.
        /// </summary>
        void OnInputEnded(Texteingabe.OnInputEndedEventArgs e)
        {
            DataRepository.ausgerüsteteItems = new List<int>();
            DataRepository.newBlocks.Clear();
            DataRepository.einheiten.Clear();
            DataRepository.currentMapName = "startmap";
            DataRepository.level.Load(DataRepository.currentMapName);
            DataRepository.player = Funktionen.NewPlayer;
            // Equips the new player's first item into the list created above, so no equipment from
            // an earlier game carries over.
            DataRepository.ausgerüsteteItems.Add(DataRepository.player.GetItems()[0]);
            DataRepository.player.Name = e.Input;
            // The save request comes only after the player is fully set up and named.
            Events.RaiseOnFileSaveRequestEvent(new Events.FileRequestEventArgs(e.Input));
            Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Map"));
        }

        public void Activate()
        {
            this.active = true;
            this.texteingabe.Active = true;
        }

        public void Disactivate()
        {
            this.active = false;
            this.texteingabe.Active = false;
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (IViewObject viewObj in viewObjects)
                viewObj.Draw(spriteBatch);
        }
    }
}
