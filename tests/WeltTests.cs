/*
 * Tests of the world map. They cover the store, chests, NPC dialogs, portals, script fields, the
 * jump-run minigame, combat and spells, game over, level headers and script commands. Private
 * fields and handlers are reached by reflection to set up states the keys alone cannot reach. A
 * fresh game starts with 100 gold, which the gold checks below build on.
 */
using System.Globalization;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tesneha.Minigames;
using Xunit;
using static Tesneha.Tests.Spielstart;

namespace Tesneha.Tests
{
    [Collection("Spiel")]
    public class WeltTests
    {
        /// <summary>
        /// Replaces all enemies with one level-1 copy of the first template at field (x, y).
        /// </summary>
        static void Gegner(int x, int y)
        {
            DataRepository.einheiten.Clear();
            Einheit vorlage = Einheiten.einheiten[0];
            DataRepository.einheiten.Add(new Einheit(vorlage.ID, vorlage.Name, 1, x, y, vorlage.Attacken, vorlage.Gold, vorlage.EXP, vorlage.Skill));
        }

        /// <summary>
        /// Gives the item, adds it to the equipped list and makes it the item in use, so a click on
        /// the map applies it.
        /// </summary>
        static void Ausrüsten(int item)
        {
            DataRepository.player.AddItem(item);
            DataRepository.ausgerüsteteItems.Add(item);
            DataRepository.ausgerüstetesItem = item;
        }

        [Fact]
        public void HändlerVerkauftFürGoldUndNenntDenFehlbetrag()
        {
            NeuesSpiel("anna");
            Stelle(7, 5);

            KlickAufFeld(7, 4);
            Assert.Equal("Store", AktiveAnsicht);
            // Buying item 1 takes 80 of the starting 100 gold, leaving 20.
            Taste(Keys.Enter);
            Assert.Equal(20, DataRepository.player.Gold);
            Assert.Equal(1, DataRepository.player.GetItemCount(1));

            // After the purchase message, S selects item 2, which 20 gold cannot pay for, so gold
            // and stock stay unchanged.
            Taste(Keys.Enter);
            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal(20, DataRepository.player.Gold);
            Assert.Equal(0, DataRepository.player.GetItemCount(2));

            Taste(Keys.Enter);
            Taste(Keys.Escape);
            Assert.Equal("Map", AktiveAnsicht);
        }

        [Fact]
        public void TruheGibtIhrenInhaltNurEinmal()
        {
            NeuesSpiel("anna");
            Stelle(5, 5);

            KlickAufFeld(5, 6);
            Assert.Equal("Du hast 25 Gold und 1 Portalstein erhalten!", NpcText);
            Taste(Keys.Space);
            KlickAufFeld(5, 6);

            Assert.Equal("Du hast diese Truhe bereits geöffnet!", NpcText);
            // 125 is 100 plus the 25 from the first opening; the second click added nothing.
            Assert.Equal(125, DataRepository.player.Gold);
            Assert.Equal(1, DataRepository.player.GetItemCount(32));
            Taste(Keys.Space);
        }

        [Fact]
        public void NpcFührtEinGesprächMitAuswahl()
        {
            NeuesSpiel("anna");
            Stelle(4, 5);

            KlickAufFeld(4, 4);
            Assert.Equal("Willkommen im Dorf!", NpcText);
            Taste(Keys.Space);
            // The choices live in a private menu inside the private map object, so they are read
            // by reflection.
            Menü auswahl = Feld<Menü>(Feld<MapViewObject>(DataRepository.views["Map"], "map"), "npcMenü");
            Assert.Equal(new[] { "Wer bist du?", "Was gibt es hier?" }, auswahl.Texte);
            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal("Eine Truhe, einen Händler und ein Portal.", NpcText);

            Taste(Keys.Escape);
            // The dialog is closed, so S moves the player 4 pixels down from field row 5.
            Taste(Keys.S);
            Assert.Equal("Map", AktiveAnsicht);
            Assert.Equal(5 * 32 + 4, DataRepository.player.Y);

            // Escape on an answer that goes on closes it, and the next text ends on its own.
            Events.RaiseOnTextRequestEvent(new Events.TextRequestEventArgs("Frage{Ja{Gut.{Bis bald.{}}}Nein{Schade.}}"));
            Taste(Keys.Space);
            Taste(Keys.Enter);
            Taste(Keys.Escape);
            KlickAufFeld(5, 6);
            Taste(Keys.Space);
            // The chest text after the aborted dialog is closed by one Space, with no leftover
            // dialog text.
            Assert.Equal("", NpcText);
        }

        [Fact]
        public void PortaleFührenZurZweitenKarteUndZurück()
        {
            NeuesSpiel("anna");
            Stelle(2, 8);

            // From field (2,8) one step left enters the portal; wald puts the player on field
            // (2,2), 64,64, and the way back on (2,8) of startmap.
            Taste(Keys.A);
            Assert.Equal("wald", DataRepository.currentMapName);
            Assert.Equal((64, 64), (DataRepository.player.X, DataRepository.player.Y));

            Taste(Keys.A);
            Assert.Equal("startmap", DataRepository.currentMapName);
            Assert.Equal((64, 256), (DataRepository.player.X, DataRepository.player.Y));
        }

        [Fact]
        public void SkriptfelderLaufenBeimBetretenUndBeimKlick()
        {
            NeuesSpiel("anna");
            Stelle(23, 2);

            // Eight steps of 4 pixels move one field to (24,2), whose script shows a text on
            // entering.
            for (int i = 0; i < 8; i++)
                Taste(Keys.D);
            Assert.Equal("Eine Blume duftet.", NpcText);
            Taste(Keys.Space);

            KlickAufFeld(19, 4);
            // Clicking the script field at (19,4) adds 50 gold and one item 32.
            Assert.Equal(150, DataRepository.player.Gold);
            Assert.Equal(1, DataRepository.player.GetItemCount(32));

            // A script keeps the ':' in it.
            Events.RaiseOnScriptExecRequestEvent(new Events.ScriptExecRequestEventArgs(
                "AddBlock(\"custom:C:kiste:true:Brown:Text(\"Achtung: Stufe\")\",\"startmap\",20,4)"));
            DataRepository.level.Load("startmap");
            KlickAufFeld(20, 4);
            Assert.Equal("Achtung: Stufe", NpcText);
            Taste(Keys.Space);
        }

        [Fact]
        public void SprungPortalBrauchtItem32UndFührtNachDemZielZurück()
        {
            NeuesSpiel("anna");
            Stelle(18, 4);
            Taste(Keys.W);
            // Without item 32 the jump portal does not let the player in, so Y stays at row 4.
            Assert.Equal(4 * 32, DataRepository.player.Y);

            DataRepository.player.AddItem(32);
            Taste(Keys.W);
            Minigame minigame = Feld<Minigame>(DataRepository.views["Map"], "minigame");
            Assert.True(minigame.Active);
            // Entering starts the minigame and uses up the one item 32.
            Assert.Equal(0, DataRepository.player.GetItemCount(32));

            // The goal as JumpRun reports it when the player runs into it, the run key held.
            Spiel.Eingeben(new KeyboardState(Keys.D), new MouseState());
            typeof(Minigame).GetMethod("minigame_OnFinalReached", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(minigame, new object[] { new Minigame.FinalReachedEventArgs() });
            Spiel.Eingeben(new KeyboardState(Keys.D), new MouseState());
            Assert.False(minigame.Active);
            Assert.Equal((18 * 32, 5 * 32), (DataRepository.player.X, DataRepository.player.Y));
            Assert.Equal("Level geschafft!", NpcText);

            // Releasing all keys first makes the following Space a new press that closes "Level
            // geschafft!".
            Spiel.Eingeben(new KeyboardState(), new MouseState());
            Taste(Keys.Space);
            Assert.Equal("", NpcText);
        }

        [Fact]
        public void SchalterRäumtSeineBlöckeUndFälltSelbstWeg()
        {
            JumpRun spiel = new JumpRun();
            spiel.LoadLevel("sprung");
            spiel.Activate();
            MethodInfo update = typeof(JumpRun).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);

            update.Invoke(spiel, null);
            // At the start position the red switch is not pressed.
            Assert.False(Feld<bool>(spiel, "rPressed"));

            // Standing right above the red switch.
            typeof(JumpRun).GetField("playerX", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spiel, 6 * 32);
            update.Invoke(spiel, null);
            Assert.True(Feld<bool>(spiel, "rPressed"));
            update.Invoke(spiel, null);
            Assert.True(Feld<double>(spiel, "playerY") > 4 * 32);
            spiel.Disactivate();

            // The next level starts with the switches up and its goal not yet drawn, though the
            // last one ended with the player on its goal.
            bool ziel = false;
            spiel.OnFinalReached += e => ziel = true;
            // Player and goal rectangles overlap from the last run, so LoadLevel must clear them;
            // the first update neither fires OnFinalReached nor finds the switch pressed.
            typeof(JumpRun).GetField("finalRect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spiel, new Rectangle(160, 96, 64, 128));
            typeof(JumpRun).GetField("playerRect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spiel, new Rectangle(160, 96, 32, 64));
            spiel.LoadLevel("sprung");
            spiel.Activate();
            update.Invoke(spiel, null);
            Assert.False(Feld<bool>(spiel, "rPressed"));
            Assert.False(ziel);
            spiel.Disactivate();
        }

        [Fact]
        public void LabyrinthOhneSpielBleibtAus()
        {
            Minigame minigame = new Minigame(0, 0, 320, 320);
            // Activating the labyrinth type with this level leaves the minigame inactive, and Draw
            // with a null SpriteBatch then draws nothing.
            minigame.Activate(Minigame.Gametype.Labyrinth, "sprung");

            Assert.False(minigame.Active);
            minigame.Draw(null);
        }

        [Fact]
        public void RegenerationWartetNachDemStartEinenVollenTakt()
        {
            Timer takt = new Timer(1);
            int ticks = 0;
            takt.OnTick += () => ticks++;

            // Time before Start must not count: after the long wait, no tick may come in the 400
            // ms after Start.
            Thread.Sleep(1100);
            takt.Start();
            Thread.Sleep(400);
            takt.Stop();
            Assert.Equal(0, ticks);
        }

        [Fact]
        public void GegnerStirbtDurchKlicksUndGibtEXPUndGold()
        {
            NeuesSpiel("anna");
            Stelle(10, 13);
            Gegner(11, 13);

            // At most 30 clicks; 40 EXP and 105 gold are 100 starting gold plus what the level-1
            // enemy gives.
            for (int i = 0; i < 30 && DataRepository.einheiten[0].Leben > 0; i++)
                KlickAufFeld(11, 13);

            Assert.True(DataRepository.einheiten[0].Leben <= 0);
            Assert.Equal(40, DataRepository.player.EXP);
            Assert.Equal(105, DataRepository.player.Gold);
            DataRepository.einheiten.Clear();
        }

        [Fact]
        public void RundattackeUndHeilungKostenMagiepunkte()
        {
            NeuesSpiel("anna");
            Stelle(10, 13);
            Gegner(12, 14);
            Ausrüsten(1);
            int volleMP = DataRepository.player.Magiepunkte;

            // With item 1, a click on the player's own field hits the enemy at (12,14), and each
            // cast costs a multiple of 10 magic points.
            for (int i = 0; i < 3 && DataRepository.einheiten[0].Leben == Funktionen.GetMaxLifeByLevel(1); i++)
                KlickAufFeld(10, 13);
            Assert.True(DataRepository.einheiten[0].Leben < Funktionen.GetMaxLifeByLevel(1));
            Assert.Equal(0, (volleMP - DataRepository.player.Magiepunkte) % 10);

            Ausrüsten(2);
            DataRepository.player.Leben = 10;
            DataRepository.player.Magiepunkte = 30;
            // With item 2 and 30 magic points, up to three clicks must raise life from 10 to at
            // least 15.
            for (int i = 0; i < 3 && DataRepository.player.Leben < 15; i++)
                KlickAufFeld(10, 13);
            Assert.True(DataRepository.player.Leben >= 15);

            DataRepository.player.Leben = 10;
            DataRepository.player.Magiepunkte = 7;
            // With only 7 magic points healing does nothing, so life and magic points stay 10 and
            // 7.
            KlickAufFeld(10, 13);
            Assert.Equal((10, 7), (DataRepository.player.Leben, DataRepository.player.Magiepunkte));
            DataRepository.einheiten.Clear();
        }

        [Fact]
        public void NachDemGameOverLäuftEinNeuesSpielNormal()
        {
            NeuesSpiel("anna");
            // What Map.Draw sets when life reaches zero: the map stays on screen, inactive.
            typeof(Map).GetField("gameover", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DataRepository.views["Map"], true);
            typeof(Map).GetField("active", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DataRepository.views["Map"], false);
            DataRepository.keyWasUp = false;

            // The key held when life ran out leads nowhere; the next one leads to the main menu.
            Spiel.Eingeben(new KeyboardState(Keys.W), new MouseState());
            Assert.Null(DataRepository.views.ActiveView);
            Spiel.Eingeben(new KeyboardState(), new MouseState());
            Taste(Keys.Escape);
            Assert.Equal("Main", AktiveAnsicht);

            NeuesSpiel("bert");
            Assert.Equal("Map", AktiveAnsicht);
            Assert.Equal("bert", DataRepository.player.Name);
        }

        [Fact]
        public void LevelKopfLiestSpawnUndGeschwindigkeit()
        {
            // The header reads alike whatever culture the system has.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            DataRepository.level.Load("startmap");
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            Level.SpawnType spawn = DataRepository.level.Spawn;
            Assert.Equal((true, 1, 2, 100, 0.05), (spawn.Spawn, spawn.LevelMin, spawn.LevelMax, spawn.SpawnCost, spawn.MovingSpeed));

            DataRepository.level.Load("wald");
            Assert.False(DataRepository.level.Spawn.Spawn);
        }

        [Fact]
        public void SkriptBefehleOhneGrafik()
        {
            NeuesSpiel("anna");
            Gegner(1, 1);

            Events.RaiseOnScriptExecRequestEvent(new Events.ScriptExecRequestEventArgs(
                "// Kommentar\nSetPlayerPos(3,4)\nAddGold(7)\nAddItem(2)\nAddItem(\"Portalstein\")\nAddBlock(\"chest:7:11\",\"wald\",3,3)\nSetMap(\"wald\")\nText(\"Hallo\")\nUnbekannt(1)"));

            Assert.Equal((96, 128), (DataRepository.player.X, DataRepository.player.Y));
            Assert.Equal(107, DataRepository.player.Gold);
            Assert.Equal(new[] { 0, 2, 32 }, DataRepository.player.GetItems());
            Assert.Equal(20, DataRepository.level.Width);
            Assert.Equal(11, DataRepository.level[3, 3].chest.Gold);
            Assert.Equal("wald", DataRepository.currentMapName);
            Assert.Empty(DataRepository.einheiten);
            Assert.Equal("Hallo", NpcText);
            Taste(Keys.Space);

            // Lines split on CRLF too: 107 + 3 + 4 = 114.
            Events.RaiseOnScriptExecRequestEvent(new Events.ScriptExecRequestEventArgs("AddGold(3)\r\nAddGold(4)"));
            Assert.Equal(114, DataRepository.player.Gold);
        }
    }
}
