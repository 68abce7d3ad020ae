using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tesneha
{
    public static class Program
    {
        static void Main()
        {
            using (Spiel spiel = new Spiel())
                spiel.Run();
        }
    }

    /// <summary>
    /// Verbindet das Spiel mit MonoGame: füllt das DataRepository, baut die Ansichten, macht aus
    /// Tastatur und Maus die Events und erledigt die Anfragen, die keine Ansicht erledigt.
    /// </summary>
    public class Spiel : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        static KeyboardState letzteTasten;
        static MouseState letzteMaus;

        public Spiel()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Ends the Map's regeneration timer thread, so that the process ends with the window.
            Exiting += (sender, e) => DataRepository.views.DisactivateAll();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            DataRepository.font = Content.Load<SpriteFont>("font");
            DataRepository.white = Funktionen.LoadTextureFromFile("white", GraphicsDevice);

            Einrichten(GraphicsDevice);
            Funktionen.ExecScriptFile(DataRepository.Directories.ScriptDir + "start.txt", GraphicsDevice);

            Events.OnExitGameRequest += Exit;
            Events.OnMouseVisibilityChangeRequest += e => IsMouseVisible = e.MouseVisible;

            DataRepository.views.SetViewAsActive("Main");
        }

        /// <summary>
        /// Alles außer dem Fenster: Zustand, Items, Gegner, Ansichten und die Anfragen, die keine
        /// Ansicht erledigt. The device is handed to the scripts, which load textures with it.
        /// </summary>
        public static void Einrichten(GraphicsDevice device)
        {
            // Zahlen wie die Zeit bis zum nächsten Angriff erscheinen in deutscher Schreibweise
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            DataRepository.windowWidth = GraphicsDeviceManager.DefaultBackBufferWidth;
            DataRepository.windowHeight = GraphicsDeviceManager.DefaultBackBufferHeight;
            DataRepository.clientRect = new Rectangle(0, 0, DataRepository.windowWidth, DataRepository.windowHeight);
            DataRepository.level = new Level();
            DataRepository.views = new ViewCollection();
            DataRepository.keyWasUp = true;
            Directory.CreateDirectory(DataRepository.Directories.SaveDir);

            //Items
            Items.AddItem(new Items.Waffe(new Einheit.Attacke(Einheit.Attacke.Typ.Normal, 5, 2, 0, 2), Items.Waffe.Waffentyp.MultipleUse, "Holzschwert", 10, 0));
            Items.AddItem(new Items.Waffe(new Einheit.Attacke(Einheit.Attacke.Typ.Rundattacke, 4, 2, 10, 0), Items.Waffe.Waffentyp.MultipleUse, "Feuerring", 80, 1));
            Items.AddItem(new Items.Waffe(new Einheit.Attacke(Einheit.Attacke.Typ.Zauber, -5, 2, 8, 0), Items.Waffe.Waffentyp.MultipleUse, "Heilzauber", 60, 2));
            Items.AddItem(new Items.Sonstige("Portalstein", 20, 32));

            //Gegner
            Einheiten.einheiten.Add(new Einheit(0, "schleim", 1, 0, 0, new List<Einheit.Attacke> { new Einheit.Attacke(Einheit.Attacke.Typ.Normal, 2, 2, 0, 1) }, 5, 40, 1));
            Einheiten.einheiten.Add(new Einheit(1, "wolf", 2, 0, 0, new List<Einheit.Attacke> { new Einheit.Attacke(Einheit.Attacke.Typ.Normal, 3, 2, 0, 1) }, 12, 90, 2));

            //Ansichten
            DataRepository.views.AddView(new Hauptmenü("Main"));
            DataRepository.views.AddView(new NeuesSpiel("NewGame"));
            DataRepository.views.AddView(new SpielLaden("LoadGame"));
            DataRepository.views.AddView(new Credits("Credits"));
            DataRepository.views.AddView(new Map("Map"));
            DataRepository.views.AddView(new SpielMenü("GameMenu"));
            DataRepository.views.AddView(new Ausrüsten("Ausrüsten"));
            DataRepository.views.AddView(new Store("Store"));

            Events.OnViewChangeRequest += OnViewChangeRequest;
            Events.OnStoreRequest += OnStoreRequest;
            Events.OnFileSaveRequest += OnFileSaveRequest;
            Events.OnFileLoadRequest += OnFileLoadRequest;
            Events.OnScriptExecRequest += e => Funktionen.ExecScript(e.Script, device);
        }

        private static void OnViewChangeRequest(Events.ViewChangeRequestEventArgs e)
        {
            // These views read what they show when they are built, or keep what was typed, so they
            // are built anew.
            switch (e.NewViewID)
            {
                case "Main":
                    ((Map)DataRepository.views["Map"]).DisactivateGameover();
                    DataRepository.views.SetView(new Hauptmenü(e.NewViewID));
                    break;
                case "NewGame":
                    DataRepository.views.SetView(new NeuesSpiel(e.NewViewID));
                    break;
                case "LoadGame":
                    DataRepository.views.SetView(new SpielLaden(e.NewViewID));
                    break;
                case "Ausrüsten":
                    DataRepository.views.SetView(new Ausrüsten(e.NewViewID));
                    break;
            }
            DataRepository.views.SetViewAsActive(e.NewViewID);
        }

        private static void OnStoreRequest(Events.StoreRequestEventArgs e)
        {
            ((Store)DataRepository.views["Store"]).Items = e.Items;
            DataRepository.views.SetViewAsActive("Store");
        }

        /// <summary>
        /// Ein Spielstand ist eine Textdatei mit einem Wert je Zeile; danach folgen die Blöcke, die
        /// Skripte hinzugefügt haben, je Zeile "x,y,map,data".
        /// </summary>
        private static void OnFileSaveRequest(Events.FileRequestEventArgs e)
        {
            DataRepository.Player p = DataRepository.player;
            IList<string> zeilen = new List<string> {
                p.X.ToString(), p.Y.ToString(), p.Leben.ToString(), p.Magiepunkte.ToString(), p.Level.ToString(), p.Gold.ToString(), p.Name,
                p.EXP.ToString(), p.SkillPoints.ToString(), p.AttackTimeout.ToString(CultureInfo.InvariantCulture),
                string.Join(",", p.GetItems()), string.Join(",", p.OpenChests), DataRepository.currentMapName, string.Join(",", DataRepository.ausgerüsteteItems) };

            foreach (DataRepository.NewBlock b in DataRepository.newBlocks)
                zeilen.Add(b.X + "," + b.Y + "," + b.MapName + "," + b.Data);

            File.WriteAllLines(DataRepository.Directories.SaveDir + e.FileName + ".sav", zeilen);
        }

        private static void OnFileLoadRequest(Events.FileRequestEventArgs e)
        {
            string[] z = File.ReadAllLines(DataRepository.Directories.SaveDir + e.FileName + ".sav");

            // The constructor sets level and EXP without the setters' side effects.
            DataRepository.Player p = new DataRepository.Player(int.Parse(z[0]), int.Parse(z[1]), int.Parse(z[4]), int.Parse(z[5]), z[6],
                int.Parse(z[7]), int.Parse(z[3]), double.Parse(z[9], CultureInfo.InvariantCulture), int.Parse(z[8]));
            p.Leben = int.Parse(z[2]);
            foreach (int item in Zahlen(z[10]))
                p.AddItem(item);
            foreach (int chest in Zahlen(z[11]))
                p.OpenChest(chest);
            DataRepository.player = p;

            if (!e.LoadMap)
                return;

            DataRepository.currentMapName = z[12];
            DataRepository.ausgerüsteteItems = Zahlen(z[13]);
            DataRepository.newBlocks = new List<DataRepository.NewBlock>();
            for (int i = 14; i < z.Length; i++)
            {
                string[] b = z[i].Split(new[] { ',' }, 4);
                DataRepository.newBlocks.Add(new DataRepository.NewBlock(b[2], b[3], int.Parse(b[0]), int.Parse(b[1])));
            }
            DataRepository.level.Load(DataRepository.currentMapName);
            DataRepository.einheiten.Clear();
        }

        private static IList<int> Zahlen(string zeile)
        {
            return zeile.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }

        protected override void Update(GameTime gameTime)
        {
            Eingeben(Keyboard.GetState(), Mouse.GetState());
            base.Update(gameTime);
        }

        /// <summary>
        /// Macht aus Tastatur und Maus eines Bildes die Events: KeyDown in jedem Bild, in dem eine
        /// Taste gehalten wird, KeyUp beim Loslassen, ein Klick beim Drücken einer Maustaste.
        /// </summary>
        public static void Eingeben(KeyboardState tasten, MouseState maus)
        {
            if (letzteTasten.GetPressedKeys().Any(tasten.IsKeyUp))
                Events.RaiseOnKeyUpEvent(new Events.KeyEventArgs(tasten));
            if (tasten.GetPressedKeys().Length > 0)
                Events.RaiseOnKeyDownEvent(new Events.KeyEventArgs(tasten));
            if (maus.IsButtonClicked() && !letzteMaus.IsButtonClicked())
                Events.RaiseOnMouseClickEvent(new Events.MouseEventArgs(maus));
            if (maus.HasMoved(letzteMaus))
                Events.RaiseOnMouseMoveEvent(new Events.MouseEventArgs(maus));

            letzteTasten = tasten;
            letzteMaus = maus;
        }

        /// <summary>
        /// Only the active view is drawn: SpielLaden requests a load while drawing. At game over no
        /// view is active, and the map fades in the game-over picture.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(DataRepository.background);
            spriteBatch.Begin();
            (DataRepository.views.ActiveView ?? DataRepository.views["Map"]).Draw(spriteBatch);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
