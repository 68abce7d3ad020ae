using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tesneha.Tests
{
    /// <summary>
    /// Richtet das Spiel einmal ein, wie der Start es tut, nur ohne Fenster. Alle Tests teilen den
    /// statischen Zustand des Spiels und laufen darum in einer Sammlung nacheinander.
    /// </summary>
    public class Spielstart : IDisposable
    {
        public Spielstart()
        {
            Spiel.Einrichten(null);
        }

        public void Dispose()
        {
            DataRepository.views.DisactivateAll();
        }

        /// <summary>
        /// Ein Bild mit gedrückter Taste, dann eines ohne.
        /// </summary>
        public static void Taste(Keys taste)
        {
            Spiel.Eingeben(new KeyboardState(taste), new MouseState());
            Spiel.Eingeben(new KeyboardState(), new MouseState());
        }

        /// <summary>
        /// Ein Linksklick auf das Feld (x, y) der Karte, die um den Spieler gezeichnet wird.
        /// </summary>
        public static void KlickAufFeld(int x, int y)
        {
            int pixelX = (x - DataRepository.player.X / 32 + 5) * 32 + 16, pixelY = (y - DataRepository.player.Y / 32 + 5) * 32 + 16;
            Spiel.Eingeben(new KeyboardState(), new MouseState(pixelX, pixelY, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Spiel.Eingeben(new KeyboardState(), new MouseState(pixelX, pixelY, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        /// <summary>
        /// Setzt den Spieler auf ein Feld; eine Taste lässt die Karte dorthin schauen.
        /// </summary>
        public static void Stelle(int x, int y)
        {
            DataRepository.player.X = x * 32;
            DataRepository.player.Y = y * 32;
            Taste(Keys.F12);
        }

        /// <summary>
        /// Shows a view as a screen of the game asks for it, from another view: a test may end on
        /// the view that the next one asks for, which the game itself never does.
        /// </summary>
        public static void Zeige(string viewID)
        {
            DataRepository.views.DisactivateAll();
            Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs(viewID));
        }

        /// <summary>
        /// "Neues Spiel" im Hauptmenü, dann der Name und Enter.
        /// </summary>
        public static void NeuesSpiel(string name)
        {
            Zeige("Main");
            Taste(Keys.Enter);
            foreach (char c in name.ToUpper())
                Taste((Keys)c);
            Taste(Keys.Enter);
        }

        public static void SpielständeLöschen()
        {
            foreach (string datei in Directory.GetFiles(DataRepository.Directories.SaveDir))
                File.Delete(datei);
        }

        public static string AktiveAnsicht
        {
            get { return DataRepository.views.ActiveView.ID; }
        }

        public static T Feld<T>(object objekt, string name)
        {
            return (T)objekt.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objekt);
        }

        /// <summary>
        /// The game menu keeps its highlight between games, as it does in the game.
        /// </summary>
        public static Menü Spielmenü
        {
            get { return Feld<Menü>(DataRepository.views["GameMenu"], "menü"); }
        }

        /// <summary>
        /// Die Zeile, die die Karte unter sich für NPCs und Texte zeigt.
        /// </summary>
        public static string NpcText
        {
            get { return Feld<Textbox>(Feld<MapViewObject>(DataRepository.views["Map"], "map"), "npcText").Texte[0]; }
        }
    }

    [CollectionDefinition("Spiel")]
    public class SpielSammlung : ICollectionFixture<Spielstart> { }
}
