/*
 * Round-trip tests for save games. They save through OnFileSaveRequest, scramble player, map and
 * enemies, then load through OnFileLoadRequest and compare. The second argument of Laden decides
 * whether the map is restored or only the player is read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Tesneha.Tests.Spielstart;

namespace Tesneha.Tests
{
    [Collection("Spiel")]
    public class SpielstandTests
    {
        /// <summary>
        /// The name passed in is also the save name; NeuesSpiel writes "&lt;name&gt;.sav" in
        /// SaveDir.
        /// </summary>
        static void Speichern(string name)
        {
            Events.RaiseOnFileSaveRequestEvent(new Events.FileRequestEventArgs(name));
        }

        static void Laden(string name, bool mitKarte)
        {
            // mitKarte true restores map, blocks and position; false only reads the player, as in
            // the preview test.
            Events.RaiseOnFileLoadRequestEvent(new Events.FileRequestEventArgs(name, mitKarte));
        }

        [Fact]
        public void SpeichernUndLadenStellenDasSpielWiederHer()
        {
            NeuesSpiel("rundreise");
            DataRepository.player.X = 100;
            DataRepository.player.Y = 68;
            DataRepository.player.EXP = 450;
            DataRepository.player.Leben = 12;
            DataRepository.player.Magiepunkte = 7;
            DataRepository.player.Gold = 321;
            DataRepository.player.SkillPoints = 3;
            DataRepository.player.AddItem(2);
            DataRepository.player.OpenChest(1);
            DataRepository.ausgerüsteteItems.Add(2);
            DataRepository.level.AddBlock("startmap", "chest:9:5", 0, 1);
            Speichern("rundreise");

            // Every value below is overwritten before loading: a new player, no equipment, no
            // added blocks, the other map and one enemy.
            DataRepository.player = Funktionen.NewPlayer;
            DataRepository.ausgerüsteteItems = new List<int>();
            DataRepository.newBlocks.Clear();
            DataRepository.currentMapName = "wald";
            DataRepository.level.Load("wald");
            DataRepository.einheiten.Add(Einheiten.einheiten[0]);
            Laden("rundreise", true);

            DataRepository.Player p = DataRepository.player;
            // Level is never assigned; 3 is what the loaded player reports with EXP 450, and
            // AttackTimeout must match the three skill points.
            Assert.Equal(new object[] { 100, 68, 12, 7, 3, 321, "rundreise", 450, 3, Funktionen.GetAttackTimeoutBySkill(3) },
                new object[] { p.X, p.Y, p.Leben, p.Magiepunkte, p.Level, p.Gold, p.Name, p.EXP, p.SkillPoints, p.AttackTimeout });
            Assert.Equal(new[] { 0, 2 }, p.GetItems());
            Assert.True(p.IsChestOpen(1));
            Assert.Equal(new[] { 0, 2 }, DataRepository.ausgerüsteteItems);
            Assert.Equal("startmap", DataRepository.currentMapName);
            // 30 is the width of startmap; wald is 20 wide, so this proves the map was switched
            // back.
            Assert.Equal(30, DataRepository.level.Width);
            // The chest added at field (0,1) before saving is placed again after loading.
            Assert.Equal(Level.Feld.Typ.Chest, DataRepository.level[0, 1].typ);
            // Loading clears the enemy added above.
            Assert.Empty(DataRepository.einheiten);
        }

        [Fact]
        public void VorschauLädtNurDenSpieler()
        {
            NeuesSpiel("vorschau");
            DataRepository.player.Gold = 5;
            Speichern("vorschau");
            DataRepository.player.Gold = 0;
            DataRepository.currentMapName = "wald";
            DataRepository.level.Load("wald");

            Laden("vorschau", false);

            // Gold comes from the save, while map name and width stay those of wald.
            Assert.Equal(5, DataRepository.player.Gold);
            Assert.Equal("wald", DataRepository.currentMapName);
            Assert.Equal(20, DataRepository.level.Width);
        }

        [Fact]
        public void LademenüListetDieSpielständeUndLädtDenGewählten()
        {
            // With all saves deleted, bert is the only entry in the load list, so Enter picks it
            // without moving.
            SpielständeLöschen();
            NeuesSpiel("bert");
            DataRepository.player.Gold = 77;
            // X = 9 * 32 puts the player on field 9, which the map view must report as MiddleX
            // right after loading.
            DataRepository.player.X = 9 * 32;
            Speichern("bert");
            DataRepository.player.Gold = 0;

            Zeige("Main");
            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal("LoadGame", AktiveAnsicht);
            Taste(Keys.Enter);

            Assert.Equal("Map", AktiveAnsicht);
            Assert.Equal("bert", DataRepository.player.Name);
            Assert.Equal(77, DataRepository.player.Gold);
            // The map looks at the loaded place from the first frame on.
            Assert.Equal(9, Feld<MapViewObject>(DataRepository.views["Map"], "map").MiddleX);
        }

        [Fact]
        public void SpielmenüSpeichertUnterDemNamenDesSpielers()
        {
            NeuesSpiel("carla");
            DataRepository.player.Gold = 99;
            // Selection reset so one S reaches the save entry; the two Enter presses choose it and
            // confirm.
            Spielmenü.SelectedIndex = 0;

            Taste(Keys.Escape);
            Taste(Keys.S);
            Taste(Keys.Enter);
            Taste(Keys.Enter);
            DataRepository.player.Gold = 0;
            // Gold 99 comes back only if the save was written under the player's name carla.
            Laden("carla", false);

            Assert.Equal(99, DataRepository.player.Gold);
        }
    }
}
