/*
 * Wraps a minigame object behind IViewObject. Activate builds and loads a game for the given type
 * and forwards its final-reached event, Draw hands drawing to it while active, and Disactivate
 * stops it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tesneha.Minigames;

namespace Tesneha
{
    /// <summary>
    /// Hosts one minigame at a time; only the JumpRun type creates a game, so activating with
    /// Labyrinth leaves the previous minigame in place, and without one the host stays inactive.
    /// </summary>
    public class Minigame : IViewObject
    {
        private bool active;
        private int x, y, height, width;
        private Gametype gametype;
        private String map;
        private IMinigame minigame;

        public bool Active
        {
            get { return active; }
        }

        public event OnFinalReachedEventHandler OnFinalReached;
        public delegate void OnFinalReachedEventHandler(FinalReachedEventArgs e);
        public class FinalReachedEventArgs
        {
        }
        public enum Gametype
        {
            Labyrinth, JumpRun
        }

        public void Activate(Gametype gametype, String mapName)
        {
            this.active = true;
            this.gametype = gametype;
            this.map = mapName;
            switch (gametype)
            {
                case Gametype.JumpRun:
                    minigame = new Tesneha.Minigames.JumpRun();
                    // Each JumpRun activation creates a fresh game, so the forwarding handler is
                    // attached to that new instance.
                    minigame.OnFinalReached += new OnFinalReachedEventHandler(minigame_OnFinalReached);
                    minigame.LoadLevel(mapName);
                    minigame.Activate();
                    break;
            }
            if (minigame == null)
                this.active = false;
        }

        /// <summary>
        /// Calls into minigame directly, so Activate must have created one before this is called.
        /// </summary>
        public void Disactivate()
        {
            this.active = false;
            minigame.Disactivate();
        }

        public Minigame(int x, int y, int height, int width)
        {
            this.x = x;
            this.y = y;
            this.height = height;
            this.width = width;
            this.active = false;
        }

        /// <summary>
        /// Passes the inner game's event arguments on unchanged to this host's subscribers.
        /// </summary>
        void minigame_OnFinalReached(FinalReachedEventArgs e)
        {
            OnFinalReached(e);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Also skips drawing when Activate found no game and reset active.
            if (!active)
                return;
            minigame.Draw(spriteBatch);
        }
    }
}
