/*
 * xUnit tests that drive the menus and map through simulated key presses from Spielstart and then
 * check the active view and the shared DataRepository state. Each test starts from Zeige or
 * NeuesSpiel, because the game state is static and outlives every test.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Tesneha.Tests.Spielstart;

namespace Tesneha.Tests
{
    /// <summary>
    /// The shared "Spiel" collection keeps these tests from running in parallel with the other
    /// classes that touch the same static state.
    /// </summary>
    [Collection("Spiel")]
    public class MenüTests
    {
        [Fact]
        public void HauptmenüÜberspringtSpielLadenOhneSpielstandUndZeigtCredits()
        {
            // With no save game left, the load entry is skipped, so one S moves from the first
            // entry straight to Credits.
            SpielständeLöschen();
            Zeige("Main");

            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal("Credits", AktiveAnsicht);

            Taste(Keys.Escape);
            Assert.Equal("Main", AktiveAnsicht);
        }

        [Fact]
        public void BeendenFragtNachDemEnde()
        {
            bool beendet = false;
            // The handler is removed again before the assertion so that later tests do not keep
            // setting this local flag through the static event.
            Events.EmptyEventHandler handler = () => beendet = true;
            Events.OnExitGameRequest += handler;
            Zeige("Main");

            // From the entry Zeige leaves selected, one W reaches the entry whose Enter raises
            // OnExitGameRequest.
            Taste(Keys.W);
            Taste(Keys.Enter);

            Events.OnExitGameRequest -= handler;
            Assert.True(beendet);
        }

        [Fact]
        public void NeuesSpielZeigtDieKarteMitDemGetipptenNamen()
        {
            // A game before it leaves an added block and an enemy behind.
            NeuesSpiel("dora");
            // The block (a chest at field 1,0) and the enemy stay in static state unless the
            // second NeuesSpiel clears them, which the last three assertions check.
            DataRepository.level.AddBlock("startmap", "chest:8:40:1", 1, 0);
            DataRepository.einheiten.Add(Einheiten.einheiten[0]);
            NeuesSpiel("anna");

            Assert.Equal("Map", AktiveAnsicht);
            Assert.Equal("anna", DataRepository.player.Name);
            Assert.Equal("startmap", DataRepository.currentMapName);
            // A fresh game equips only item 0 and writes a save file named after the typed name.
            Assert.Equal(new[] { 0 }, DataRepository.ausgerüsteteItems);
            Assert.True(File.Exists(DataRepository.Directories.SaveDir + "anna.sav"));
            Assert.Empty(DataRepository.newBlocks);
            Assert.Empty(DataRepository.einheiten);
            Assert.NotEqual(Level.Feld.Typ.Chest, DataRepository.level[1, 0].typ);
        }

        [Fact]
        public void LaufenBewegtVierPixelJeBildUndBäumeUndMauernHalten()
        {
            NeuesSpiel("anna");

            // Eight presses at 4 pixels each make 32 pixels, exactly one field.
            for (int i = 0; i < 8; i++)
                Taste(Keys.D);
            Assert.Equal(32, DataRepository.player.X);

            // The field right of (5,1) blocks the move, so X stays 5 * 32 = 160; the same holds at
            // (13,7) with 416.
            Stelle(5, 1);
            Taste(Keys.D);
            Assert.Equal(5 * 32, DataRepository.player.X);

            Stelle(13, 7);
            Taste(Keys.D);
            Assert.Equal(13 * 32, DataRepository.player.X);
        }

        [Fact]
        public void SpielmenüFührtZurückZurKarteUndZumHauptmenü()
        {
            NeuesSpiel("anna");
            // The game menu keeps its selection between tests, so it is reset to the first entry
            // before Escape opens it.
            Spielmenü.SelectedIndex = 0;

            Taste(Keys.Escape);
            Assert.Equal("GameMenu", AktiveAnsicht);
            // Two S presses reach the entry that returns to the map; on the reopened menu one S
            // reaches the entry leading to the main menu.
            Taste(Keys.S);
            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal("Map", AktiveAnsicht);

            Taste(Keys.Escape);
            Taste(Keys.S);
            Taste(Keys.Enter);
            Assert.Equal("Main", AktiveAnsicht);
        }

        [Fact]
        public void AusrüstenWechseltWaffenUndBehältDieLetzte()
        {
            NeuesSpiel("anna");
            DataRepository.player.AddItem(1);
            Spielmenü.SelectedIndex = 0;
            Taste(Keys.Escape);
            Taste(Keys.Enter);
            Assert.Equal("Ausrüsten", AktiveAnsicht);

            // Holzschwert is the only equipped weapon.
            Taste(Keys.Enter);
            Assert.Equal(new[] { 0 }, DataRepository.ausgerüsteteItems);
            Taste(Keys.Enter);

            // D moves to item 1 and Enter adds it; A back to item 0 and Enter removes that one,
            // leaving [1].
            Taste(Keys.D);
            Taste(Keys.Enter);
            Assert.Equal(new[] { 0, 1 }, DataRepository.ausgerüsteteItems);
            Taste(Keys.Enter);

            Taste(Keys.A);
            Taste(Keys.Enter);
            Assert.Equal(new[] { 1 }, DataRepository.ausgerüsteteItems);
            Taste(Keys.Enter);

            Taste(Keys.Escape);
            Assert.Equal("GameMenu", AktiveAnsicht);

            // Without a weapon the list has no item to choose.
            DataRepository.player.RemoveItem(0);
            DataRepository.player.RemoveItem(1);
            DataRepository.player.AddItem(32);
            Taste(Keys.Enter);
            Taste(Keys.Enter);
            Assert.Equal(new[] { 1 }, DataRepository.ausgerüsteteItems);

            // The type filter of a list of the equipped items leaves the equipment as it is.
            DataRepository.views.DisactivateAll();
            DataRepository.ausgerüsteteItems = new List<int> { 32, 1 };
            // This list shows the equipped items filtered to weapons; pressing D must not drop
            // item 32, which is equipped but not a weapon.
            BesitzMenü ausgerüstet = new BesitzMenü(0, 0, 800, 168, 3, true, true, Items.Itemtyp.Waffe) { ScrollThrough = true };
            Taste(Keys.D);
            ausgerüstet.ScrollThrough = false;
            Assert.Equal(new[] { 32, 1 }, DataRepository.ausgerüsteteItems);
        }

        [Fact]
        public void WaffenGleichenNurWaffen()
        {
            Items.Waffe schwert = (Items.Waffe)Items.GetItemByID(0);

            // Equals against a non-weapon and against null is false, and == and != with null are
            // checked separately from Equals.
            Assert.False(schwert.Equals(Items.GetItemByID(32)));
            Assert.False(schwert.Equals(null));
            Assert.False(schwert == null);
            Assert.True(null != schwert);
        }
    }
}
