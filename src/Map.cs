/*
 * Runs the main play screen: a 320x320 area shared by the map and a minigame, with a minimap,
 * player information, next-attack text and a weapon menu to its right. Entering a minigame turns
 * off the map and starts a JumpRun minigame, and reaching its end brings the map back. While the
 * view is active, a timer regenerates life and magic points, and Escape opens the game menu unless
 * a minigame is running. Draw also detects death, puts the view into a game-over state and fades
 * in a game-over picture; the next key after a release then leads to the main menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class Map : IView
    {
        string id;
        bool active;
        IList<IViewObject> viewObjects = new List<IViewObject>();

        Waffenmenü waffen;
        PlayerInformation playerInfo;
        Textbox angriffDaten;
        MapViewObject map;
        Minimap minimap;
        Timer timer;

        DateTime gameOverTime;
        Minigame minigame;
        bool gameover;

        #region Properties
        public string ID
        {
            get { return this.id; }
        }

        public bool Active
        {
            get { return this.active; }
        }
        public IList<IViewObject> ViewObjects
        {
            get { return this.viewObjects; }
        }
        #endregion

        #region Constructor
        public Map(string id)
        {
            this.id = id;
            this.minigame = new Minigame(0, 0, 320, 320);
            // Right-hand layout: the minimap sits at (320,0) with size 320/6 = 53, player info
            // starts at x 479, the attack text starts at y 159 with height 64, and the weapon menu
            // starts at y 223.
            angriffDaten = new Textbox(320, 0 + 159, DataRepository.windowWidth - 320, 64, new string[] { "Nächster Angriff möglich", "in %atktime%" });
            playerInfo = new PlayerInformation(320 + 159, 0, DataRepository.windowWidth - 320 - 159, 159);
            waffen = new Waffenmenü(320, 0 + 159 + 64, 97, DataRepository.windowWidth - 320, 0, false);
            // The map starts at the player's stored position.
            map = new MapViewObject(0, 0, 320, 320, DataRepository.player.X, DataRepository.player.Y);
            minimap = new Minimap(320, 0, 320 / 6, 320 / 6);
            timer = new Timer(2d);
            // Objects are drawn in list order, so later ones paint over earlier ones; the minigame
            // and the map share the same 320x320 area.
            viewObjects.Add(minigame);
            viewObjects.Add(angriffDaten);
            viewObjects.Add(playerInfo);
            viewObjects.Add(waffen);
            viewObjects.Add(map);
            viewObjects.Add(minimap);

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
            map.OnInitMinigame += new MapViewObject.OnInitMinigameEventHandler(OnInitMinigame);
            minigame.OnFinalReached += new Minigame.OnFinalReachedEventHandler(OnFinalReached);
            timer.OnTick += new Events.EmptyEventHandler(OnTick);
        }

        /// <summary>
        /// Runs when the minigame's end is reached: the minigame stops and the map takes input
        /// again.
        /// </summary>
        private void OnFinalReached(Minigame.FinalReachedEventArgs e)
        {
            //gewonnen!
            minigame.Disactivate();
            map.Active = true;
        }

        private void OnInitMinigame(MapViewObject.InitMinigameEventArgs e)
        {
            map.Active = false;
            minigame.Activate(Minigame.Gametype.JumpRun, e.MapName);
        }

        /// <summary>
        /// Each tick adds one life point and one magic point, each only while it is below the
        /// maximum for the player's level.
        /// </summary>
        private void OnTick()
        {
            //Life-Regeneration pro Zeittick
            if (DataRepository.player.Leben < Funktionen.GetMaxLifeByLevel(DataRepository.player.Level))
                DataRepository.player.Leben += 1;

            //MagiePunkte-Regeneration pro Zeittick
            if (DataRepository.player.Magiepunkte < Funktionen.GetMaxMPByLevel(DataRepository.player.Level))
                DataRepository.player.Magiepunkte += 1;
        }
        #endregion

        #region Eventhandling
        private void OnKeyDown(Events.KeyEventArgs e)
        {
            //Wenn nicht am Laufen
            if (!Active)
            {
                //Wenn noch nicht gameover, oder die Taste vom Ende des Spiels noch gehalten wird
                if (!gameover || !DataRepository.keyWasUp)
                    return;

                //andernfalls zum Hauptmenü; die Taste wirkt dort erst nach dem Loslassen
                DataRepository.keyWasUp = false;
                Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("Main"));
                return;
            }

            if (DataRepository.keyWasUp)
            {
                if (e.KeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
                {
                    if (!minigame.Active)
                        Events.RaiseOnViewChangeRequestEvent(new Events.ViewChangeRequestEventArgs("GameMenu"));
                }
            }
        }

        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }
        #endregion

        #region Activate/Disactivate
        /// <summary>
        /// Activating also starts regeneration and shows the mouse; Disactivate undoes each of
        /// these steps.
        /// </summary>
        public void Activate()
        {
            this.active = true;
            map.Active = true;
            waffen.ScrollThrough = true;
            timer.Start();
            Events.RaiseOnMouseVisibilityChangeRequestEvent(new Events.MouseVisibilityChangeRequestEventArgs(true));
        }

        public void Disactivate()
        {
            this.active = false;
            map.Active = false;
            waffen.ScrollThrough = false;
            timer.Stop();
            Events.RaiseOnMouseVisibilityChangeRequestEvent(new Events.MouseVisibilityChangeRequestEventArgs(false));
        }

        /// <summary>
        /// Clears the game-over flag so that a later death can start a new game-over sequence.
        /// </summary>
        public void DisactivateGameover()
        {
            gameover = false;
        }
        #endregion

        #region Draw
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (IViewObject viewObject in viewObjects)
            {
                viewObject.Draw(spriteBatch);
            }

            // Death is checked after the view objects are drawn, so the fading picture lands on
            // top of them.
            if (DataRepository.player.Leben <= 0)
            {
                if (map.Active && !this.gameover)
                {
                    gameOverTime = DateTime.Now;
                    gameover = true;
                    // The view goes inactive as Disactivate does, but stays on screen, so the next
                    // key press after a release leads to the main menu.
                    this.active = false;
                    DataRepository.keyWasUp = false;
                    map.Active = false;
                    timer.Stop();
                    waffen.ScrollThrough = false;
                    Events.RaiseOnMouseVisibilityChangeRequestEvent(new Events.MouseVisibilityChangeRequestEventArgs(false));
                }

                // While the minigame runs, game over and its picture wait for the map.
                if (!this.gameover)
                    return;

                // Alpha grows by 85 for each second since death: it is 85 after 1 s, 170 after 2 s
                // and 255 at 3 s, so the picture fades in over about three seconds.
                double sek = (DateTime.Now - gameOverTime).TotalSeconds;
                int a = (int)(85 * sek);
                
                spriteBatch.Draw(Funktionen.GetTextureByName("gameover"), DataRepository.clientRect, new Color(255, 255, 255, a));
            }
        }
        #endregion
    }
}
