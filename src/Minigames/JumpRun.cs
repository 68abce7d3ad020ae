/*
 * Runs a side-scrolling jump-and-run minigame on a tile grid read through Level from its jumprun
 * folder. LoadLevel must come first, since Activate throws unless the level is loaded; Activate
 * then resets switches, goal and animation, and Disactivate unloads the level. Each Draw call
 * first runs Update, which applies gravity, reads the keyboard (D and A run, W jumps), latches
 * colored switches and advances the running animation. Draw then renders a window of fields around
 * the player, the player at a fixed screen spot, and two background strips. Touching the goal
 * rectangle recorded while drawing raises OnFinalReached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Tesneha.Minigames
{
    public class JumpRun : IMinigame
    {
        Level lvl;
        /// <summary>
        /// Player position in level pixels. X moves in whole steps of 2, while Y is a double
        /// because fall speed changes in steps of 0.5. The player is one field wide and two fields
        /// tall.
        /// </summary>
        int playerX;
        double playerY;
        bool active;

        int playerGfxIndex;

        private Action action;

        public Minigame.Gametype Gametype
        {
            get { return Minigame.Gametype.JumpRun; }
        }

        public event Minigame.OnFinalReachedEventHandler OnFinalReached;

        enum Action { RunningLeft = 3, RunningRight = 2, IdleRight = 0, IdleLeft = 1 }

        public JumpRun()
        {
            lvl = new Level("jumprun/");
        }

        public void LoadLevel(string levelName)
        {
            lvl.Load(levelName);
            // Converts the start field to pixels, so a start of field (4, 9) puts the player at
            // (128, 288). Level sets the start row one above the marker, so the two-field-tall
            // player's lower half stands on the marker's row.
            playerX = this.lvl.StartX * DataRepository.FIELDSIZE;
            playerY = this.lvl.StartY * DataRepository.FIELDSIZE;
        }

        public void Activate()
        {
            // Activate does not move the player; only LoadLevel sets the position. Because
            // Disactivate unloads the level, reactivating needs another LoadLevel.
            if (!lvl.Loaded)
                throw new Exception();

            active = true;
            playerGfxIndex = 0;

            drawCount = 0;
            // A level starts with every switch up and no goal drawn yet.
            bPressed = gPressed = rPressed = false;
            finalRect = Rectangle.Empty;
        }

        public void Disactivate()
        {
            active = false;
            lvl.Unload();
        }

        bool bPressed;
        bool gPressed;
        bool rPressed;

        private void Update()
        {
            // When X is a whole multiple of the field size, the player stands in one column;
            // otherwise it straddles xField and xField + 1, and both columns are tested below. At
            // X = 64 the player is in column 2 alone; at X = 66 it spans columns 2 and 3.
            double playerXField = (double)playerX / DataRepository.FIELDSIZE;
            double playerYField = playerY / DataRepository.FIELDSIZE;

            int xField = (int)Math.Truncate(playerXField);
            int yField = (int)Math.Truncate(playerYField);

            //Boden
            bool schwebt = false;
            bool bleibt = false;
            if (xField == playerXField)
            {
                // Standing on a switch latches its color for the rest of the run, until Activate
                // starts the next one. Solid then treats that switch and its blocks as empty.
                Level.Feld feldvergleich = lvl[xField, yField + 2];
                if (feldvergleich.Typ == Level.Feldtyp.BSwitch)
                    bPressed = true;
                if (feldvergleich.Typ == Level.Feldtyp.GSwitch)
                    gPressed = true;
                if (feldvergleich.Typ == Level.Feldtyp.RSwitch)
                    rPressed = true;
                // Row yField + 2 lies under the player's feet, and when no field there is solid
                // the player falls. The player's top row, yField, is tested separately as a
                // ceiling.
                schwebt = !Solid(feldvergleich);
                bleibt = !Solid(lvl[xField, yField]);
            }
            else
            {
                Level.Feld feldvergleich = lvl[xField, yField + 2];
                Level.Feld feldvergleich2 = lvl[xField + 1, yField + 2];
                if (feldvergleich.Typ == Level.Feldtyp.BSwitch || feldvergleich2.Typ == Level.Feldtyp.BSwitch)
                    bPressed = true;
                if (feldvergleich.Typ == Level.Feldtyp.GSwitch || feldvergleich2.Typ == Level.Feldtyp.GSwitch)
                    gPressed = true;
                if (feldvergleich.Typ == Level.Feldtyp.RSwitch || feldvergleich2.Typ == Level.Feldtyp.RSwitch)
                    rPressed = true;
                schwebt = !Solid(feldvergleich) && !Solid(feldvergleich2);
                bleibt = !Solid(lvl[xField, yField]) && !Solid(lvl[xField + 1, yField]);
            }

            KeyboardState ks = Keyboard.GetState();

            // A solid field in the top row cancels upward speed. If the player is also in the air,
            // the gravity step below then starts it falling at 0.5.
            if (!bleibt)
                fallSpeed = 0;

            if (!schwebt)
            {
                fallSpeed = 0;
                //Jump
                if (ks.IsKeyDown(Keys.W))
                    fallSpeed = -maxFallSpeed;
            }
            else
            {
                fallSpeed += 0.5;
                if (fallSpeed > maxFallSpeed)
                    fallSpeed = maxFallSpeed;
            }

            int feldIndex = xField;

            bool platz = true;

            if (ks.IsKeyDown(Keys.D))
            {
                // Collision is tested only when the player is aligned to a column: the next
                // column's fields in the player's two rows must not be solid. Between columns the
                // player moves freely, so at 2 pixels per step the test runs once every 16 steps,
                // for example at X = 64 and again at X = 96.
                if (feldIndex == playerXField)
                {
                    feldIndex += 1;
                    if (yField == playerYField)
                    {
                        for (int i = yField; i <= yField + 1; i++)
                        {
                            platz = platz && !Solid(this.lvl[feldIndex, i]);
                        }
                    }
                    else
                    {
                        for (int i = yField; i <= yField + 1; i++)
                        {
                            platz = platz && !Solid(this.lvl[feldIndex, i]);
                        }
                    }
                }

                if (platz)
                    playerX += 2;

                action = Action.RunningRight;
                ++drawCount;
            }
            else if (ks.IsKeyDown(Keys.A))
            {
                if (feldIndex == playerXField)
                {
                    feldIndex -= 1;
                    if (yField == playerYField)
                    {
                        for (int i = yField; i <= yField + 1; i++)
                        {
                            platz = platz && !Solid(this.lvl[feldIndex, i]);
                        }
                    }
                    else
                    {
                        for (int i = yField; i <= yField + 1; i++)
                        {
                            platz = platz && !Solid(this.lvl[feldIndex, i]);
                        }
                    }
                }

                if (platz)
                    playerX -= 2;

                action = Action.RunningLeft;
                ++drawCount;
            }
            else//Stillstehen
            {
                if (action == Action.RunningLeft)
                    action = Action.IdleLeft;
                else
                    action = Action.IdleRight;
            }

            playerY += this.fallSpeed;

            // Only running updates count, and every third one advances the frame, wrapping after
            // 10. One loop of the animation therefore takes 30 running updates.
            if (drawCount >= 3)
            {
                drawCount = 0;

                playerGfxIndex++;

                if (playerGfxIndex >= 10)
                    playerGfxIndex = 0;
            }

            // Both rectangles are in screen pixels and were set by the previous Draw, because
            // Update runs before drawing. While finalRect is still empty it does not intersect the
            // player's rectangle.
            if (this.finalRect.Intersects(this.playerRect))
                OnFinalReached(new Minigame.FinalReachedEventArgs());
        }

        private const double maxFallSpeed = 10.0;
        double fallSpeed = 0;

        /// <summary>
        /// Dirt and stone are always solid. A colored block or switch is solid until its color is
        /// latched, and air and the goal never are.
        /// </summary>
        private bool Solid(Level.Feld feld)
        {
            if (feld.Typ == Level.Feldtyp.Dirt || feld.Typ == Level.Feldtyp.Stone)
                return true;
            else if (feld.Typ == Level.Feldtyp.BBlock || feld.Typ == Level.Feldtyp.BSwitch)
                return !bPressed;
            else if (feld.Typ == Level.Feldtyp.GBlock || feld.Typ == Level.Feldtyp.GSwitch)
                return !gPressed;
            else if (feld.Typ == Level.Feldtyp.RBlock || feld.Typ == Level.Feldtyp.RSwitch)
                return !rPressed;
            else
                return false;
        }

        Rectangle finalRect;
        Rectangle playerRect;

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!active)
                return;

            Update();

            // Update may raise OnFinalReached, and a handler can deactivate the game, in which
            // case drawing stops here.
            if (!active)
                return;
            double playerXField = (double)playerX / DataRepository.FIELDSIZE;
            double playerYField = playerY / DataRepository.FIELDSIZE;

            int xField = (int)Math.Truncate(playerXField);
            int yField = (int)Math.Truncate(playerYField);

            // Fetches 12 columns by 15 rows, starting 6 columns left of and 7 rows above the
            // player's field.
            Level.Feld[,] draw = lvl.Felder(xField, 12, yField, 15);

            // These offsets scroll the window by the player's position within its field. The
            // player's column, index 6, is drawn at 6*32 - 32 - X%32 = 160 - X%32, and its row,
            // index 7, at 96 - Y%32, which matches the player rectangle at (160, 96). For X = 70
            // the player's field starts at screen x 154.
            int xIterator = -(this.playerX % DataRepository.FIELDSIZE) - DataRepository.FIELDSIZE;
            int yIterator = -(int)Math.Truncate(playerY) % DataRepository.FIELDSIZE - 128;

            for (int x = 0; x < draw.GetLength(0); x++)
            {
                for (int y = 0; y < draw.GetLength(1); y++)
                {
                    Rectangle rect = new Rectangle(x * DataRepository.FIELDSIZE + xIterator, y * DataRepository.FIELDSIZE + yIterator, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE);

                    switch (draw[x, y].Typ)
                    {
                        case Level.Feldtyp.Dirt:
                            Texture2D tex;

                            // Dirt shows grass unless the field above it is dirt or stone. The
                            // window's top row has no field above it in view, so it always shows
                            // grass.
                            if (y == 0)
                                tex = Funktionen.GetTextureByName("jumprun\\gras");
                            else
                            {
                                Level.Feldtyp typ = draw[x, y - 1].Typ;
                                if (typ == Level.Feldtyp.Dirt || typ == Level.Feldtyp.Stone)
                                    tex = Funktionen.GetTextureByName("jumprun\\erde");
                                else
                                    tex = Funktionen.GetTextureByName("jumprun\\gras");
                            }
                            spriteBatch.Draw(tex, rect, Color.White);
                            break;
                        case Level.Feldtyp.Stone:
                            spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\stein"), rect, Color.White);
                            break;
                        case Level.Feldtyp.BBlock:
                            if (!bPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\bblock"), rect, Color.White);
                            break;
                        case Level.Feldtyp.BSwitch:
                            if (!bPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\bswitch"), rect, Color.White);
                            break;
                        case Level.Feldtyp.GBlock:
                            if (!gPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\gblock"), rect, Color.White);
                            break;
                        case Level.Feldtyp.GSwitch:
                            if (!gPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\gswitch"), rect, Color.White);
                            break;
                        case Level.Feldtyp.RBlock:
                            if (!rPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\rblock"), rect, Color.White);
                            break;
                        case Level.Feldtyp.RSwitch:
                            if (!rPressed)
                                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\rswitch"), rect, Color.White);
                            break;
                        case Level.Feldtyp.Final:
                            // The goal is drawn two fields wide and four tall, with its bottom row
                            // on the goal field and the rest rising three rows above it. This
                            // screen rectangle is kept for the hit test in Update, and with
                            // several goal fields in view the last one drawn is kept.
                            finalRect = new Rectangle(x * DataRepository.FIELDSIZE + xIterator, (y - 3) * DataRepository.FIELDSIZE + yIterator, 64, 128);
                            spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\final"), finalRect, Color.White);
                            break;
                        default:
                            break;
                    }
                }
            }

            Rectangle playerRect = new Rectangle(160, 96, DataRepository.FIELDSIZE, 64);

            Rectangle sourceRect;
            if (action == Action.RunningLeft || action == Action.RunningRight)
            {
                // The running sheet is a grid of 5 frames by 2 rows: frames 0 to 4 come from the
                // top row and 5 to 9 from the bottom, so frame 7 is column 2 of row 1.
                int x = (this.playerGfxIndex % 5) * (Funktionen.GetTextureByName("jumprun\\running").Width / 5),
                    y = playerGfxIndex < 5 ? 0 : 1;

                sourceRect = new Rectangle(x, y * (Funktionen.GetTextureByName("jumprun\\running").Height / 2), Funktionen.GetTextureByName("jumprun\\running").Width / 5, Funktionen.GetTextureByName("jumprun\\running").Height / 2);
                if (action == Action.RunningLeft)
                {
                    // For left-facing frames, the source rectangle starts at the frame's right
                    // edge and has a negative width.
                    sourceRect.X += Funktionen.GetTextureByName("jumprun\\running").Width / 5;
                    sourceRect.Width = -sourceRect.Width;
                }

                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\running"), playerRect, sourceRect, Color.White);
            }
            else
            {
                sourceRect = new Rectangle(0, 0, Funktionen.GetTextureByName("jumprun\\idle").Width, Funktionen.GetTextureByName("jumprun\\idle").Height);

                if (action == Action.IdleLeft)
                {
                    sourceRect.X = sourceRect.Width;
                    sourceRect.Width = -sourceRect.Width;
                }

                spriteBatch.Draw(Funktionen.GetTextureByName("jumprun\\idle"), playerRect, sourceRect, Color.White);
            }

            this.playerRect = playerRect;

            // Background-colored strips cover the fields drawn beyond 320 pixels on the right and
            // at the bottom, which limits the visible play area to 320 by 320.
            spriteBatch.Draw(DataRepository.white, new Rectangle(320, 0, 64, 384), DataRepository.background);
            spriteBatch.Draw(DataRepository.white, new Rectangle(0, 320, 384, 64), DataRepository.background);
        }

        int drawCount;
    }
}
