/*
 * Renders the tile map around the player and runs play on it: walking, portals, NPC dialogue,
 * chests, mouse attacks, enemy spawning and movement, and short-lived floating texts. Input
 * arrives through global Events callbacks registered in the constructor. Draw both paints the
 * frame and, while no dialogue is open, calls Update to move enemies and expire texts. Dialogue
 * markup is parsed into a tree of NPCText values; NPCInteract and OnMenuItemSelected walk that
 * tree and switch between the textbox and the choice menu through the npcTextActive and
 * npcMenuActive flags. Player, level, units and key state live in the shared DataRepository, which
 * most handlers read and write.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tesneha
{
    public class MapViewObject : IViewObject
    {
        #region Variablen
        /// <summary>
        /// A text drawn at a pixel position until its end time; Update prunes entries past their
        /// end. X and Y are settable so the scrolling map can shift the text, but because this is a
        /// struct the shifted copy must be written back into the list.
        /// </summary>
        private struct FloatingText
        {
            private double x;
            private double y;
            private String text;
            private Color color;
            private DateTime end;
            /// <summary>
            /// True only strictly after the end time, while Draw still paints at the exact end
            /// instant, so a text stays visible until it is pruned.
            /// </summary>
            public bool Ended { get { return DateTime.Now > end; } }
            public double X { get { return x; } set { x = value; } }
            public double Y { get { return y; } set { y = value; } }
            public String Text { get { return text; } }
            public FloatingText(int x, int y, String text, Color color, int secondsToShow) {
                this.x = x;
                this.y = y;
                this.text = text;
                this.color = color;
                end = DateTime.Now.AddSeconds(secondsToShow);
            }
            /// <summary>
            /// Without an explicit duration the text lasts two seconds.
            /// </summary>
            public FloatingText(int x, int y, String text, Color color) {
                this.x = x;
                this.y = y;
                this.text = text;
                this.color = color;
                end = DateTime.Now.AddSeconds(2);
            }
            /// <summary>
            /// Takes an absolute end time; MouseMoveHandler uses it for hover tooltips.
            /// </summary>
            public FloatingText(int x, int y, String text, Color color, DateTime end) {
                this.x = x;
                this.y = y;
                this.text = text;
                this.color = color;
                this.end = end;
            }
            public void Draw(SpriteBatch spriteBatch) {
                if (DateTime.Now <= end) spriteBatch.DrawString(DataRepository.font, text, new Vector2((float) x, (float) y), color);
            }
        }

        /// <summary>
        /// Parses dialogue markup into a tree. The part before the first '{' is the text shown now;
        /// the part between the first '{' and the last '}' holds the follow-ups. A single balanced
        /// group continues on the next key press, while several groups of the form label{text}
        /// become choices keyed by label, each parsed again as its own NPCText.
        /// </summary>
        private struct NPCText
        {
            /// <summary>
            /// PlainText ends the dialogue or returns to a pending choice, FollowingPlainText has
            /// one continuation stored under the empty key, and Decision offers its group labels in
            /// the menu.
            /// </summary>
            public enum Type { PlainText, FollowingPlainText, Decision }

            private String rawData;
            private String firstText;
            private IDictionary<String, NPCText> decisions;
            private Type type;

            public Type TextType { get { return type; } }

            /// <summary>
            /// Write-only: setting the markup does all the parsing at once and fills firstText,
            /// type and, for non-final texts, the decisions dictionary.
            /// </summary>
            public String RawData
            {
                set
                {
                    rawData = value;
                    // Without any '{' the whole string is one final page.
                    if (rawData.Contains('{')) {
                        firstText = rawData.Substring(0, rawData.IndexOf('{'));
                        // Keeps only the text inside the outermost braces: for
                        // "Hallo{Ja{Gut}Nein{Schade}}" firstText is "Hallo" and rawData becomes
                        // "Ja{Gut}Nein{Schade}".
                        rawData = rawData.Substring(rawData.IndexOf('{') + 1, rawData.LastIndexOf('}') - rawData.IndexOf('{') - 1);
                        // Empty braces, as in "Ende{}", make a final page just as having no braces
                        // does.
                        if (rawData.Length == 0) type = Type.PlainText;
                        else {
                            // Splitting on '}' removes every closing brace, so each piece gets one
                            // back and pieces are joined until opening and closing braces balance.
                            // For "Ja{Gut}Nein{Schade}" the pieces are "Ja{Gut", "Nein{Schade" and
                            // a trailing empty string, giving the groups "Ja{Gut}" and
                            // "Nein{Schade}".
                            String[] strings = rawData.Split('}');
                            IList<String> textStrings = new List<String>();
                            int i = 1;
                            String s = strings[0] + "}";
                            // The loop stops before the last piece, which is whatever follows the
                            // final '}' (empty in the example above) and is not used.
                            while (i < strings.Length - 1) {
                                int countOpen = s.Count(c => c == '{');
                                int countClose = s.Count(c => c == '}');
                                // Still unbalanced: the group runs on into the next piece with its
                                // '}' restored, which is what keeps nested groups such as "B{}" or
                                // "a{b{}}" whole.
                                if (countOpen != countClose) s += strings[i] + "}";
                                else {
                                    textStrings.Add(s);
                                    s = strings[i] + "}";
                                }
                                i++;
                            }
                            int countOpen_ = s.Count(c => c == '{');
                            int countClose_ = s.Count(c => c == '}');
                            // The final group must balance or an exception is thrown; for "A{B}"
                            // the inner "B" becomes "B}", one close and no open, so it throws,
                            // while "A{B{}}" parses.
                            if (countOpen_ == countClose_) textStrings.Add(s);
                            else throw new Exception("Text ungültig!");
                            decisions = new Dictionary<String, NPCText>();
                            NPCText temp;
                            // One group means a plain continuation: the whole group, prefix
                            // included, is parsed as the next text, so "A{B{}}" shows "A" and then
                            // "B".
                            if (textStrings.Count == 1) {
                                type = Type.FollowingPlainText;
                                temp = new NPCText();
                                temp.RawData = textStrings[0];
                                // The empty key is the one NPCInteract looks up to follow a
                                // FollowingPlainText.
                                decisions.Add("", temp);
                            }
                            else {
                                type = Type.Decision;
                                foreach (String newText in textStrings) {
                                    // The label is the text before the group's first '{'; the
                                    // inner text drops the label, that brace and the group's final
                                    // '}'. For "Ja{Gut}" (length 7) the label is "Ja" and the text
                                    // is the 3 characters from index 3, "Gut".
                                    String decision = newText.Substring(0, newText.IndexOf('{'));
                                    String text = newText.Substring(decision.Length + 1, newText.Length - decision.Length - 2);
                                    temp = new NPCText();
                                    temp.RawData = text;
                                    // Two groups with the same label make Add throw, so labels
                                    // must be distinct.
                                    decisions.Add(decision, temp);
                                }
                            }
                        }
                    }
                    else {
                        firstText = rawData;
                        type = Type.PlainText;
                    }
                }
            }
            public String FirstText { get { return firstText; } }
            /// <summary>
            /// Throws when the key is absent; for a PlainText the dictionary was never assigned.
            /// </summary>
            public NPCText Decision(String decision) {
                return decisions[decision];
            }
            /// <summary>
            /// The labels in the dictionary's enumeration order; NPCInteract shows them as menu
            /// items.
            /// </summary>
            public String[] Decisions() {
                return decisions.Keys.ToArray();
            }
        }

        /// <summary>
        /// Pixel origin of the map view; the player's sprite and the floating-text bounds are
        /// placed relative to it.
        /// </summary>
        private int x;
        private int y;
        /// <summary>
        /// View size in pixels; divided by FIELDSIZE it gives the tile counts used for the drawn
        /// grid and for mapping clicks to map tiles.
        /// </summary>
        private int height;
        private int width;
        /// <summary>
        /// Map tile the view is centred on, recomputed from the player's position after each
        /// walking key and whenever Active is set.
        /// </summary>
        private int middleX;
        private int middleY;
        /// <summary>
        /// Damage numbers and hover tooltips; the tooltips added here are the only entries
        /// containing a newline, which MouseMoveHandler uses to replace them.
        /// </summary>
        private IList<FloatingText> floatingTexts = new List<FloatingText>();

        /// <summary>
        /// While either dialogue flag is set, Draw skips Update, mouse clicks are ignored and key
        /// presses only advance or close the dialogue.
        /// </summary>
        private bool npcTextActive = false;
        private bool npcMenuActive = false;
        /// <summary>
        /// Set once a menu choice is made; when the chosen branch reaches its last page,
        /// NPCInteract goes back to decisionNPCText and reopens its menu instead of closing.
        /// </summary>
        private bool decision = false;
        /// <summary>
        /// Set when the player steps on a jump-run portal; the Active setter then finishes the trip
        /// to jrPort.
        /// </summary>
        private bool jr = false;
        private bool active;
        /// <summary>
        /// Node of the dialogue tree now on screen; replaced as the player advances.
        /// </summary>
        private NPCText currentNPCText;
        /// <summary>
        /// The Decision node whose menu led to the current branch.
        /// </summary>
        private NPCText decisionNPCText;
        private Textbox npcText;
        private Menü npcMenü;
        private Level.Feld.Portal jrPort;
        #endregion Variablen

        #region Eigenschaften
        public int MiddleX
        {
            get { return middleX; }
            set { middleX = value; }
        }

        public int MiddleY
        {
            get { return middleY; }
            set { middleY = value; }
        }

        /// <summary>
        /// Setting true after a jump-run portal completes the portal trip: it loads the target map,
        /// clears the old units, puts the player on the target tile and opens a message.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set {
                active = value;
                if (active && jr)
                {
                    jr = false;
                    DataRepository.currentMapName = jrPort.mapName;
                    DataRepository.level.Load(jrPort.mapName);
                    DataRepository.einheiten.Clear();
                    // Portal coordinates are tiles and the player position is in pixels, hence the
                    // multiplication.
                    DataRepository.player.X = jrPort.x * DataRepository.FIELDSIZE;
                    DataRepository.player.Y = jrPort.y * DataRepository.FIELDSIZE;
                    NPCInteract("Level geschafft!");
                    // The minigame reads the keyboard itself, so the run key may still be held: the
                    // text waits for its release, as every text does.
                    DataRepository.keyWasUp = false;
                }
                // The player's tile, as a key press sets it, so the first frame after a load or the
                // minigame shows the player's surroundings.
                middleX = Funktionen.GetMiddleX();
                middleY = Funktionen.GetMiddleY();
            }
        }

        /// <summary>
        /// Raised when the player steps on a jump-run portal, carrying the map to run; the return
        /// is handled in the Active setter once Active is set true again.
        /// </summary>
        public event OnInitMinigameEventHandler OnInitMinigame;
        public delegate void OnInitMinigameEventHandler(InitMinigameEventArgs e);
        public class InitMinigameEventArgs
        {
            private String mapName;
            public String MapName { get { return mapName; } }
            public InitMinigameEventArgs(String mapName)
            {
                this.mapName = mapName;
            }
        }
        #endregion Eigenschaften

        #region allgemeine Methoden
        /// <summary>
        /// Stores the view rectangle and starting tile, creates the dialogue widgets and subscribes
        /// to the global input events; the key-down and mouse handlers check Active themselves, so
        /// an inactive view ignores those inputs.
        /// </summary>
        public MapViewObject(int x, int y, int height, int width, int middleX, int middleY)
        {
            this.x = x;
            this.y = y;
            this.height = height;
            this.width = width;
            this.middleX = middleX;
            this.middleY = middleY;
            //pseudonpc
            npcText = new Textbox(0, 320, DataRepository.windowWidth, DataRepository.windowHeight - 320, new String[] { "" });
            npcMenü = new Menü(0, 320, DataRepository.windowHeight - 320, DataRepository.windowWidth, new String[] { "" }, 0, false);
            // Menu choices go to OnMenuItemSelected, which enters the chosen dialogue branch.
            npcMenü.OnMenuItemSelected += new Menü.MenuItemSelectedEventHandler(OnMenuItemSelected);

            Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
            Events.OnMouseClick += new Events.MouseEventHandler(OnMouseClick);
            Events.OnMouseMove += new Events.MouseEventHandler(OnMouseMove);
            Events.OnTextRequest += new Events.TextRequestEventHandler(OnTextRequest);
        }
        
        /// <summary>
        /// Paints back to front so tall objects overlap what stands behind them: ground tiles,
        /// lower halves of units and the player, then trees, walls, houses, NPCs and other tile
        /// objects, then upper halves of units and the player, any roof or battlement over the
        /// player, floating texts, and finally the dialogue strip.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!active) return;
            // Game state advances only inside Draw and only while no dialogue is open, so enemies
            // stand still and texts do not expire while the player reads.
            if (!npcTextActive && !npcMenuActive) Update();
            // Asks for three rows more than fit in the view; ground rows are drawn from one tile
            // above y, and tall objects are shifted up two or three rows.
            Level.Feld[,] closeFields = DataRepository.level.GetFieldsAround(middleX, middleY, width / DataRepository.FIELDSIZE, height / DataRepository.FIELDSIZE + 3);
            // Grass fills the whole view first, so each tile only draws over it.
            spriteBatch.Draw(Funktionen.GetTextureByName("gras"), new Rectangle(x, y, width, height), Color.White);
            for (int i = 0; i < closeFields.GetLength(0); i++)
            {
                for (int j = 0; j < closeFields.GetLength(1); j++)
                {
                    // Row j lands one tile above y + j * FIELDSIZE, so the grid's first row sits
                    // above the view.
                    Rectangle destination = new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE);
                    if (closeFields[i, j].typ == Level.Feld.Typ.Boden)
                    {
                        spriteBatch.Draw(Funktionen.GetTextureByName("holz"), destination, Color.White);
                    }
                    else if (closeFields[i, j].typ == Level.Feld.Typ.NPC)
                    {
                        // An NPC stands on wooden floor when any tile of its 3x3 block is Boden,
                        // otherwise on grass; neighbours outside the grid throw and are skipped by
                        // the empty catch.
                        bool around = false;
                        for (int k = -1; k <= 1; k++)
                        {
                            if (around) break;
                            for (int l = -1; l <= 1; l++)
                            {
                                try
                                {
                                    if (closeFields[i + k, j + l].typ == Level.Feld.Typ.Boden)
                                    {
                                        around = true;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        if (around) spriteBatch.Draw(Funktionen.GetTextureByName("holz"), destination, Color.White);
                        else spriteBatch.Draw(Funktionen.GetTextureByName("gras"), destination, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(Funktionen.GetTextureByName("gras"), destination, Color.White);
                    }
                }
            }

            // Units are placed relative to the player's tile minus 5, which puts the player at
            // relative tile (5, 5); units outside columns 0 to 9 or rows 0 to 10 are not drawn.
            int playerXOnMap = DataRepository.player.X / DataRepository.FIELDSIZE;
            int playerYOnMap = DataRepository.player.Y / DataRepository.FIELDSIZE;
            int xOnField = playerXOnMap - 5;
            int yOnField = playerYOnMap - 5;

            lock (DataRepository.einheiten)
            {
                foreach (Einheit einheit in DataRepository.einheiten)
                {
                    int relX = (int) einheit.X - xOnField;
                    int relY = (int) einheit.Y - yOnField;
                    if (relX >= 0 && relX <= 9 && relY >= 0 && relY <= 10)
                    {
                        Texture2D texture = Funktionen.GetTextureByName(einheit.Name);
                        // Lower half of the unit's texture on the unit's own tile; the upper half
                        // follows in a later pass, one tile up.
                        Rectangle origin = new Rectangle(0, texture.Height / 2, texture.Width, texture.Height / 2);

                        spriteBatch.Draw(texture, new Rectangle(relX * DataRepository.FIELDSIZE, relY * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), origin, Color.White);
                    }
                }
            }

            //Charakter

            Rectangle originChar = new Rectangle(Convert.ToInt32(Math.Truncate(DataRepository.playerGraphicXShift) * Funktionen.GetTextureByName("charakter").Width / 4), DataRepository.direction * Funktionen.GetTextureByName("charakter").Height / 4+ Funktionen.GetTextureByName("charakter").Height / 8, Funktionen.GetTextureByName("charakter").Width / 4, Funktionen.GetTextureByName("charakter").Height / 8);
            // The charakter sheet has four frame columns, picked by the truncated
            // playerGraphicXShift, and four direction rows, each split into an upper and a lower
            // half; this pass draws the lower half. For a 128x256 sheet, frame 2 facing direction
            // 1 takes x 64, y 96, size 32x32.
            spriteBatch.Draw(Funktionen.GetTextureByName("charakter"), new Rectangle(x + 160, y + 160, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), originChar, Color.White);

            //andere Felder
            for (int i = 0; i < closeFields.GetLength(0); i++)
            {
                for (int j = 0; j < closeFields.GetLength(1); j++)
                {
                    // Second pass over the same grid, drawn after the lower halves so these
                    // objects overlap them; trees, NPCs, walls and houses are 64 pixels tall and
                    // anchored two rows up, and walls and houses get a battlement or roof one row
                    // higher still.
                    switch (closeFields[i, j].typ)
                    {
                        case Level.Feld.Typ.Baum:
                            // textureID selects which tree texture of the "baum" set is used.
                            spriteBatch.Draw(Funktionen.GetTextureByName("baum", closeFields[i, j].textureID), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 2) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, 64), Color.White);
                            break;
                        case Level.Feld.Typ.NPC:
                            // The NPC's direction string is parsed into DataRepository.Directions
                            // and selects one of four rows of its sheet; the first column is
                            // always used.
                            int direction = (int) Enum.Parse(typeof (DataRepository.Directions), closeFields[i, j].npc.direction);
                            Texture2D npcPic = Funktionen.GetTextureByName(closeFields[i, j].npc.textureName);
                            Rectangle origin = new Rectangle(0, direction * npcPic.Height / 4, npcPic.Width / 4, npcPic.Height / 4);
                            spriteBatch.Draw(npcPic, new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 2) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, 64), origin, Color.White);
                            break;
                        case Level.Feld.Typ.Mauer:
                            spriteBatch.Draw(Funktionen.GetTextureByName("mauer"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 2) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, 64), Color.White);
                            spriteBatch.Draw(Funktionen.GetTextureByName("zinne"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 3) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
                            break;
                        case Level.Feld.Typ.Haus:
                            spriteBatch.Draw(Funktionen.GetTextureByName("mauer"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 2) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, 64), Color.White);
                            spriteBatch.Draw(Funktionen.GetTextureByName("dach"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 3) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
                            break;
                        case Level.Feld.Typ.Portal:
                            spriteBatch.Draw(Funktionen.GetTextureByName("portal"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
                            break;
                        case Level.Feld.Typ.JumpRunPortal:
                            // Jump-run portals reuse the portal texture tinted red.
                            spriteBatch.Draw(Funktionen.GetTextureByName("portal"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.Red);
                            break;
                        case Level.Feld.Typ.Chest:
                            spriteBatch.Draw(Funktionen.GetTextureByName("truhe"), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
                            break;
                        case Level.Feld.Typ.Custom:
                            Level.Feld.Custom custom = closeFields[i, j].custom;
                            spriteBatch.Draw(Funktionen.GetTextureByName(custom.Texture), new Rectangle(x + i * DataRepository.FIELDSIZE, y + (j - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
                            break;
                    }
                }
            }
            // Upper halves of units, one tile above their lower halves; skipped when the map tile
            // one row below the unit is a wall.
            lock (DataRepository.einheiten)
            {
                foreach (Einheit einheit in DataRepository.einheiten)
                {
                    int relX = (int)einheit.X - xOnField;
                    int relY = (int)einheit.Y - yOnField;
                    if (relX >= 0 && relX <= 9 && relY >= 0 && relY <= 10)
                    {
                        //Feld oberhalb

                        if (DataRepository.level[(int)einheit.X, (int)einheit.Y + 1].typ != Level.Feld.Typ.Mauer)
                        {
                            Texture2D texture = Funktionen.GetTextureByName(einheit.Name);
                            Rectangle origin = new Rectangle(0, 0, texture.Width, texture.Height / 2);

                            spriteBatch.Draw(texture, new Rectangle(relX * DataRepository.FIELDSIZE, (relY - 1) * DataRepository.FIELDSIZE, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), origin, Color.White);
                        }
                    }
                }
            }
            //Charakter
            originChar = new Rectangle(Convert.ToInt32(Math.Truncate(DataRepository.playerGraphicXShift) * Funktionen.GetTextureByName("charakter").Width / 4), DataRepository.direction * Funktionen.GetTextureByName("charakter").Height / 4, Funktionen.GetTextureByName("charakter").Width / 4, Funktionen.GetTextureByName("charakter").Height / 8);

            // Upper half of the player's frame, one tile above the lower half drawn earlier.
            spriteBatch.Draw(Funktionen.GetTextureByName("charakter"), new Rectangle(x + 160, y + 128, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), originChar, Color.White);
            
            //Zinne
            if (closeFields[5, 7].typ == Level.Feld.Typ.Mauer)
            {
                // When grid cell [5, 7] is a wall, its battlement is painted again at the player's
                // upper-half position so it hides that part of the sprite; a house gets its roof
                // the same way.
                spriteBatch.Draw(Funktionen.GetTextureByName("zinne"), new Rectangle(x + 160, y + 128, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
            }
            if (closeFields[5, 7].typ == Level.Feld.Typ.Haus)
            {
                spriteBatch.Draw(Funktionen.GetTextureByName("dach"), new Rectangle(x + 160, y + 128, DataRepository.FIELDSIZE, DataRepository.FIELDSIZE), Color.White);
            }

            foreach (FloatingText floatingText in floatingTexts)
            {
                // Texts are drawn only when strictly inside the view rectangle; ones moved off
                // screen by walking stay in the list until they expire.
                if (floatingText.X < x + width && floatingText.Y < y + height && floatingText.X > x && floatingText.Y > y)
                {
                    floatingText.Draw(spriteBatch);
                }
            }
            //"Text"box
            spriteBatch.Draw(DataRepository.white, new Rectangle(x, y + height, width, 64), DataRepository.background);
            // Exactly one widget is drawn: the menu only while a choice is open, otherwise the
            // textbox.
            if (npcTextActive || npcMenuActive)
            {
                if (npcTextActive) npcText.Draw(spriteBatch);
                else npcMenü.Draw(spriteBatch);
            }
            else
            {
                // With no dialogue the textbox still draws, showing the empty string left by the
                // last closed dialogue.
                npcText.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Does anything only on maps whose spawn setting is on, so on other maps enemies do not
        /// move and floating texts are not pruned.
        /// </summary>
        public void Update()
        {
            if (DataRepository.level.Spawn.Spawn)
            {
                UpdateEnemys();
                UpdateFloatingTexts();
                // About one call in a hundred spawns a unit, capped by map area divided by
                // SpawnCost: a 100 by 80 map with SpawnCost 400 allows 20 units.
                if (DataRepository.rand.NextDouble() >= .99 && DataRepository.einheiten.Count < DataRepository.level.Width * DataRepository.level.Height / DataRepository.level.Spawn.SpawnCost)
                    SpawnEnemy(RandomEnemy());
            }
        }
        
        /// <summary>
        /// Starts a dialogue from raw markup or, for text beginning with "-store-", raises a store
        /// request with the listed item IDs instead of showing text.
        /// </summary>
        private void NPCInteract(String text)
        {
            if (text.StartsWith("-store-"))
            {
                text = text.Substring(7);
                // "-store-3,7,,12" yields IDs 3, 7 and 12; empty entries are dropped, and a
                // non-numeric entry makes Convert.ToInt32 throw.
                String[] itemStrings = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                IList<int> items = new List<int>();
                foreach (String item in itemStrings) items.Add(Convert.ToInt32(item));
                Events.RaiseOnStoreRequestEvent(new Events.StoreRequestEventArgs(items));
            }
            else
            {
                // The first page shows at once; later pages come from NPCInteract() on later key
                // presses.
                currentNPCText = new NPCText();
                currentNPCText.RawData = text;
                npcTextActive = true;
                npcText.Texte[0] = currentNPCText.FirstText;
            }
        }

        /// <summary>
        /// Advances the dialogue one step according to the current node's type; called on a key
        /// press while the textbox is shown, and recursively when a finished choice branch returns
        /// to its menu.
        /// </summary>
        private void NPCInteract()
        {
            switch (currentNPCText.TextType)
            {
                case NPCText.Type.PlainText:
                    if (decision)
                    {
                        // After a chosen branch's last page, control returns to the Decision node
                        // and the recursive call reopens its menu; the player leaves such a
                        // dialogue with Escape.
                        currentNPCText = decisionNPCText;
                        decision = false;
                        NPCInteract();
                    }
                    else
                    {
                        // Last page with no pending choice: both widgets are hidden and the
                        // textbox is cleared.
                        npcTextActive = false;
                        npcMenuActive = false;
                        npcText.Texte = new String[] { "" };
                        break;
                    }
                    break;
                case NPCText.Type.FollowingPlainText:
                    npcTextActive = true;
                    npcMenuActive = false;
                    // Moves to the continuation the parser stored under the empty key.
                    currentNPCText = currentNPCText.Decision("");
                    npcText.Texte[0] = currentNPCText.FirstText;
                    break;
                case NPCText.Type.Decision:
                    npcMenuActive = true;
                    npcTextActive = false;
                    // Shows the labels as menu items with the first selected; key presses no
                    // longer advance the text, since npcTextActive is off.
                    npcMenü.Texte = currentNPCText.Decisions();
                    npcMenü.SelectedIndex = 0;
                    npcMenü.ScrollThrough = true;
                    break;
            }
        }

        /// <summary>
        /// Dialogue requested through the global event takes the same path as an NPC click.
        /// </summary>
        private void OnTextRequest(Events.TextRequestEventArgs e)
        {
            NPCInteract(e.Text);
        }

        /// <summary>
        /// Remembers the menu's node so NPCInteract can come back to it, then shows the first page
        /// of the chosen branch in the textbox; SelectedText must be one of the labels or Decision
        /// throws.
        /// </summary>
        private void OnMenuItemSelected(Menü.MenuItemSelectedEventArgs e)
        {
            decisionNPCText = currentNPCText;
            decision = true;
            currentNPCText = currentNPCText.Decision(e.SelectedText);
            npcText.Texte[0] = currentNPCText.FirstText;
            npcMenuActive = false;
            npcTextActive = true;
            npcMenü.ScrollThrough = false;

        }

        #endregion allgemeine Methoden
        #region Eventhandling
        /// <summary>
        /// Any key release re-arms dialogue advancing and resets the walk animation to its first
        /// frame, whether or not the view is active.
        /// </summary>
        private void OnKeyUp(Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
            DataRepository.playerGraphicXShift = 0;
        }
        
        private void OnKeyDown(Events.KeyEventArgs e)
        {
            if (!Active) return;
            if (npcTextActive || npcMenuActive)
            {
                // A page advances once per press: keyWasUp is cleared here and set again only by a
                // release, so holding a key does not skip pages.
                if (npcTextActive && DataRepository.keyWasUp)
                {
                    DataRepository.keyWasUp = false;
                    NPCInteract();
                }
                // Escape closes the dialogue and forgets its choice, so the next text does not
                // lead back into it.
                if (e.KeyState.IsKeyDown(Keys.Escape))
                {
                    npcMenuActive = false;
                    npcTextActive = false;
                    npcMenü.ScrollThrough = false;
                    decision = false;
                }
            }
            //walking
            else
            {
                // Tile types the player may enter; jump-run portals join them only while the
                // player holds item 32, which stepping on one removes.
                IList<Level.Feld.Typ> walkAbleFields = new List<Level.Feld.Typ>() {
                    Level.Feld.Typ.Boden,
                    Level.Feld.Typ.Gras,
                    Level.Feld.Typ.Portal,
                    Level.Feld.Typ.Custom
                };
                if (DataRepository.player.GetItemCount(Items.GetItemByID(32))>0) walkAbleFields.Add(Level.Feld.Typ.JumpRunPortal);
                // Set for any movement key even when the step is blocked, so the walk animation
                // runs while pushing against an obstacle.
                bool walked = false;
                //move up
                if (e.KeyState.IsKeyDown(Keys.W))
                {
                    // One direction per key event, checked in the order W, S, D, A; the facing
                    // changes even when the step is blocked.
                    DataRepository.direction = (int)DataRepository.Directions.UP;
                    walked = true;
                    // The check is on the whole tile next to the player's current tile (pixel
                    // position divided by FIELDSIZE); both the tile type and Funktionen.CanWalkOn
                    // must allow it before the 4-pixel step.
                    Level.Feld.Typ typ = DataRepository.level[DataRepository.player.X / DataRepository.FIELDSIZE, DataRepository.player.Y / DataRepository.FIELDSIZE - 1].typ;
                    if (walkAbleFields.Contains(typ) && Funktionen.CanWalkOn(DataRepository.player.X / DataRepository.FIELDSIZE, DataRepository.player.Y / DataRepository.FIELDSIZE - 1))
                    {
                        DataRepository.player.Y -= 4;
                        // Floating texts move opposite to the player so they keep their place on
                        // the scrolling map.
                        TranslateFloatingTexts(0, 4);
                    }
                }
                //move down
                else if (e.KeyState.IsKeyDown(Keys.S))
                {
                    DataRepository.direction = (int)DataRepository.Directions.DOWN;
                    walked = true;
                    Level.Feld.Typ typ = DataRepository.level[DataRepository.player.X / DataRepository.FIELDSIZE, DataRepository.player.Y / DataRepository.FIELDSIZE + 1].typ;
                    if (walkAbleFields.Contains(typ) && Funktionen.CanWalkOn(DataRepository.player.X / DataRepository.FIELDSIZE, DataRepository.player.Y / DataRepository.FIELDSIZE + 1))
                    {
                        DataRepository.player.Y += 4;
                        TranslateFloatingTexts(0, -4);
                    }
                }
                //move right
                else if (e.KeyState.IsKeyDown(Keys.D))
                {
                    DataRepository.direction = (int)DataRepository.Directions.RIGHT;
                    walked = true;
                    Level.Feld.Typ typ = DataRepository.level[DataRepository.player.X / DataRepository.FIELDSIZE + 1, DataRepository.player.Y / DataRepository.FIELDSIZE].typ;
                    if (walkAbleFields.Contains(typ) && Funktionen.CanWalkOn(DataRepository.player.X / DataRepository.FIELDSIZE + 1, DataRepository.player.Y / DataRepository.FIELDSIZE))
                    {
                        DataRepository.player.X += 4;
                        TranslateFloatingTexts(-4, 0);
                    }                                        
                }
                //move left
                else if (e.KeyState.IsKeyDown(Keys.A))
                {
                    DataRepository.direction = (int)DataRepository.Directions.LEFT;
                    walked = true;
                    Level.Feld.Typ typ = DataRepository.level[DataRepository.player.X / DataRepository.FIELDSIZE - 1, DataRepository.player.Y / DataRepository.FIELDSIZE].typ;
                    if (walkAbleFields.Contains(typ) && Funktionen.CanWalkOn(DataRepository.player.X / DataRepository.FIELDSIZE - 1, DataRepository.player.Y / DataRepository.FIELDSIZE))
                    {
                        DataRepository.player.X -= 4;
                        TranslateFloatingTexts(4, 0);
                    } 
                }
                // The tile under the view centre is the one tested for portals and walk-on
                // scripts.
                middleX = Funktionen.GetMiddleX();
                middleY = Funktionen.GetMiddleY();
                Level.Feld feld = DataRepository.level[middleX, middleY];
                // Portal: loads the target map, removes all units of the old map and places the
                // player on the target tile in pixels.
                if (feld.typ == Level.Feld.Typ.Portal)
                {
                    DataRepository.player.Y -= 40;
                    DataRepository.currentMapName = feld.portal.mapName;
                    DataRepository.level.Load(feld.portal.mapName);
                    DataRepository.einheiten.Clear();
                    DataRepository.player.X = feld.portal.x * DataRepository.FIELDSIZE;
                    DataRepository.player.Y = feld.portal.y * DataRepository.FIELDSIZE;
                }
                else if (feld.typ == Level.Feld.Typ.JumpRunPortal)
                {
                    // Jump-run portal: item 32 is removed, the final portal is remembered for the
                    // Active setter, and the minigame is started with the jump-run map.
                    DataRepository.player.RemoveItem(Items.GetItemByID(32));
                    jr = true;
                    jrPort = feld.jrPort.FinalPortal;
                    OnInitMinigame.Invoke(new InitMinigameEventArgs(feld.jrPort.JumpRunMap));
                }
                else if (feld.typ == Level.Feld.Typ.Custom)
                {
                    if (feld.custom.Execution == Level.Feld.Custom.ExecutionType.WalkOn)
                    {
                        Events.RaiseOnScriptExecRequestEvent(
                            new Events.ScriptExecRequestEventArgs(feld.custom.Script));
                    }
                }
                // The frame column advances by PlayerGraphicXShiftPerFrame per walking event and
                // wraps to 0 at 4, the sheet's column count; with a step of 0.25 each frame lasts
                // four events.
                if (walked) DataRepository.playerGraphicXShift += DataRepository.PlayerGraphicXShiftPerFrame;
                if (DataRepository.playerGraphicXShift >= 4)
                    DataRepository.playerGraphicXShift = 0;
            }
        }

        /// <summary>
        /// A left click on a view tile talks to an NPC, runs a click script, opens a chest or, once
        /// the attack cooldown has passed, attacks; hover tooltips are refreshed first.
        /// </summary>
        private void OnMouseClick(Events.MouseEventArgs e)
        {
            if (!Active) return;
            if (npcTextActive || npcMenuActive) return;
            MouseMoveHandler(e.MouseState);
            // Mouse pixels become view tiles; clicks beyond the view's tile width or height are
            // ignored.
            int x = e.MouseState.X / DataRepository.FIELDSIZE;
            int y = e.MouseState.Y / DataRepository.FIELDSIZE;
            int xOnMap = DataRepository.player.X / DataRepository.FIELDSIZE;
            int yOnMap = DataRepository.player.Y / DataRepository.FIELDSIZE;
            int xOnField = xOnMap - 5;
            int yOnField = yOnMap - 5;
            if (x >= width / DataRepository.FIELDSIZE || y >= height / DataRepository.FIELDSIZE)
            {
                //nicht auf dem feld genutzt
                return;
            }
            if (e.MouseState.LeftButton == ButtonState.Pressed)
            {
                //gehe auf den Pixel neben den man interagieren will - und falls man drauf steht "Spielerpixel"
                int neighbourX = x + middleX - width / DataRepository.FIELDSIZE / 2;
                // View tile to map tile: offset by the centre minus half the view's tile count.
                // With 11 tiles across and middleX 20, view column 7 becomes map column 7 + 20 - 5
                // = 22.
                int neighbourY = y + middleY - height / DataRepository.FIELDSIZE / 2;
                if (DataRepository.level[neighbourX, neighbourY].typ == Level.Feld.Typ.NPC)
                {
                    String text = DataRepository.level[neighbourX, neighbourY].npc.text;
                    NPCInteract(text);
                }
                else if (DataRepository.level[neighbourX, neighbourY].typ == Level.Feld.Typ.Custom) {
                    Level.Feld.Custom custom = DataRepository.level[neighbourX, neighbourY].custom;
                    if (custom.Execution == Level.Feld.Custom.ExecutionType.Click)
                    {
                        Events.RaiseOnScriptExecRequestEvent(new Events.ScriptExecRequestEventArgs(custom.Script));
                    }
                }
                else if (DataRepository.level[neighbourX, neighbourY].typ == Level.Feld.Typ.Chest)
                {
                    Level.Feld.Chest chest = DataRepository.level[neighbourX, neighbourY].chest;
                    // Each chest opens once per player: its ID is recorded before gold and items
                    // are granted.
                    if (!DataRepository.player.IsChestOpen(chest.ID))
                    {
                        DataRepository.player.OpenChest(chest.ID);
                        DataRepository.player.Gold += chest.Gold;
                        // Counts duplicates so the message lists each item once with its quantity.
                        IDictionary<int, int> itemCount = new Dictionary<int, int>();
                        IList<int> itemIDs = new List<int>();
                        foreach (int item in chest.Items) {
                            DataRepository.player.AddItem(item);
                            if (itemIDs.Contains(item)) itemCount[item]++;
                            else
                            {
                                itemCount.Add(item,1);
                                itemIDs.Add(item);
                            }
                        }
                        // Builds the message from gold, then items joined by ", " with " und "
                        // before the last. Gold 50 and items [3, 3, 5] give "Du hast 50 Gold, 2
                        // <item 3> und 1 <item 5> erhalten!"; with no gold a single item gets no "
                        // und ".
                        String text = "Du hast ";
                        if (chest.Gold != 0)
                        {
                            text += chest.Gold + " Gold";
                        }
                        if (itemIDs.Count != 0)
                        {
                            while (itemIDs.Count > 1)
                            {
                                if (text != "Du hast ") text += ", ";
                                text += itemCount[itemIDs[0]] + " " + Items.GetItemByID(itemIDs[0]).Name;
                                itemIDs.RemoveAt(0);
                            }
                            if (text != "Du hast ") text += " und ";
                            text += itemCount[itemIDs[0]] + " " + Items.GetItemByID(itemIDs[0]).Name;
                        }
                        // With neither gold nor items the message says nothing was received.
                        if (text == "Du hast ") text += "nichts ";
                        text += " erhalten!";
                        NPCInteract(text);
                    }
                    else
                    {
                        NPCInteract("Du hast diese Truhe bereits geöffnet!");
                    }
                }
                else if ((DateTime.Now - DataRepository.player.lastAttackingTime).TotalSeconds >=
                    DataRepository.player.AttackTimeout)
                {
                    // Clicking the player's own tile uses the equipped weapon's self-centred
                    // attack; any other tile aims at a unit.
                    if (neighbourX == DataRepository.player.X / DataRepository.FIELDSIZE && neighbourY == DataRepository.player.Y / DataRepository.FIELDSIZE)
                    {
                        //Rundattacke
                        Items.Waffe waffe = (Items.Waffe) Items.GetItemByID(DataRepository.ausgerüstetesItem);
                        // The equipped item is cast to a weapon; an area attack costs mana and
                        // hits every unit in relative columns and rows 0 to 10.
                        if (waffe.Attacke.Type == Einheit.Attacke.Typ.Rundattacke)
                        {
                            // Too little mana cancels the attack without starting the cooldown.
                            if (DataRepository.player.Magiepunkte < waffe.Attacke.Magiepunkte) return;
                            for (int i = 0; i < DataRepository.einheiten.Count; i++)
                            {
                                Einheit temp = DataRepository.einheiten[i];
                                int relX = (int) temp.X - xOnField;
                                int relY = (int) temp.Y - yOnField;
                                if (relX >= 0 && relX <= 10 && relY >= 0 && relY <= 10)
                                {
                                    int leben = Funktionen.GetDamage(waffe.Attacke.AttackCount, waffe.Attacke.Strength,
                                                                     DataRepository.player.Level, temp.Level);
                                    temp.Leben -= leben;
                                    if (temp.Leben <= 0)
                                    {
                                        DataRepository.player.EXP += temp.EXP;
                                        DataRepository.player.Gold += temp.Gold;
                                        DataRepository.player.SkillPoints += temp.Skill;
                                    }
                                    // Each hit shows its damage as red text above the unit for two
                                    // seconds.
                                    floatingTexts.Add(new FloatingText(relX*DataRepository.FIELDSIZE + this.x, relY*DataRepository.FIELDSIZE+this.y - 64, leben.ToString(), Color.Red));
                                    // The changed unit is written back to its list slot; dead
                                    // units stay until UpdateEnemys removes them.
                                    DataRepository.einheiten[i] = temp;
                                }
                            }
                            DataRepository.player.Magiepunkte -= waffe.Attacke.Magiepunkte;
                            DataRepository.player.lastAttackingTime = DateTime.Now;
                        }
                        else if (waffe.Attacke.Type == Einheit.Attacke.Typ.Zauber)
                        {
                            //Heilung
                            if (waffe.Attacke.Strength <= 0)
                            {
                                if (DataRepository.player.Magiepunkte < waffe.Attacke.Magiepunkte) return;
                                // A spell with non-positive strength is applied to the player's
                                // own life, computed with both levels fixed at 1; other spells on
                                // the own tile do nothing.
                                DataRepository.player.Leben -= Funktionen.GetDamage(waffe.Attacke.AttackCount,
                                                                                    waffe.Attacke.Strength, 1, 1);
                                DataRepository.player.Magiepunkte -= waffe.Attacke.Magiepunkte;
                                DataRepository.player.lastAttackingTime = DateTime.Now;
                            }
                        }
                    }
                    else
                    {
                        // Single-target attack: the first unit on the clicked tile, or one row
                        // above it, is hit if in range.
                        for (int i = 0; i < DataRepository.einheiten.Count; i++)
                        {
                            Einheit temp = DataRepository.einheiten[i];
                            int relX = (int) temp.X - xOnField;
                            int relY = (int) temp.Y - yOnField;
                            bool attack = false;
                            if (x == relX && y == relY) attack = true;
                            else if (x == relX && y - 1 == relY)
                            {
                                // The unit was matched from the row below it, so relY moves to the
                                // clicked row for the range check and the damage text.
                                relY++;
                                attack = true;
                            }
                            if (attack)
                            {
                                Items.Waffe waffe = (Items.Waffe) Items.GetItemByID(DataRepository.ausgerüstetesItem);
                                Einheit.Attacke attacke = waffe.Attacke;
                                // Area-attack weapons never hit single targets; the loop moves on.
                                if (attacke.Type == Einheit.Attacke.Typ.Rundattacke) continue;
                                // Range is the straight-line distance from the player at relative
                                // (5, 5): a target at (8, 9) is sqrt(9 + 16) = 5 tiles away and
                                // needs a Reichweite of at least 5.
                                if (Math.Sqrt(Math.Pow(relX - 5, 2) + Math.Pow(relY - 5, 2)) <= attacke.Reichweite)
                                {
                                    // Only non-spell attacks restart the cooldown.
                                    if (attacke.Type == Einheit.Attacke.Typ.Zauber)
                                    {
                                    }
                                    else DataRepository.player.lastAttackingTime = DateTime.Now;
                                    int leben = Funktionen.GetDamage(attacke.AttackCount, attacke.Strength,
                                                                     DataRepository.player.Level, temp.Level);
                                    temp.Leben -= leben;
                                    if (temp.Leben <= 0)
                                    {
                                        DataRepository.player.EXP += temp.EXP;
                                        DataRepository.player.Gold += temp.Gold;
                                        DataRepository.player.SkillPoints += temp.Skill;
                                    }
                                    DataRepository.einheiten[i] = temp;
                                    floatingTexts.Add(new FloatingText(relX * DataRepository.FIELDSIZE + this.x, relY * DataRepository.FIELDSIZE + this.y - 64, leben.ToString(), Color.Red));
                                    // At most one unit is hit per click.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        private void OnMouseMove(Events.MouseEventArgs e)
        {
            if(!Active) return;
            MouseMoveHandler(e.MouseState);
        }

        /// <summary>
        /// Rebuilds hover tooltips: old tooltips are collected, a two-second tooltip with name,
        /// life and level is added for each unit on the cursor's tile or one row below it, then the
        /// old ones are removed.
        /// </summary>
        private void MouseMoveHandler(MouseState mouseState)
        {
            int x = mouseState.X / DataRepository.FIELDSIZE;
            int y = mouseState.Y / DataRepository.FIELDSIZE;
            int xOnMap = DataRepository.player.X / DataRepository.FIELDSIZE;
            int yOnMap = DataRepository.player.Y / DataRepository.FIELDSIZE;
            int xOnField = xOnMap - 5;
            int yOnField = yOnMap - 5;
            IList<FloatingText> textsToExpire = new List<FloatingText>();
            foreach (FloatingText ft in floatingTexts)
            {
                // Collected before new tooltips are added, so the removal targets only the
                // previous ones; Remove on this struct list matches by field values.
                if (ft.Text.Contains("\n")) textsToExpire.Add(ft);
            }
            foreach (Einheit einheit in DataRepository.einheiten)
            {
                int relX = (int)einheit.X - xOnField;
                int relY = (int)einheit.Y - yOnField;
                if ((x == relX && y == relY) || (x == relX && y == relY - 1))
                {
                    // Placed 72 pixels above the cursor, showing current and maximum life for the
                    // unit's level.
                    floatingTexts.Add(new FloatingText(mouseState.X, mouseState.Y - 72, einheit.Name + ":\n  Leben: " + einheit.Leben + "/" + Funktionen.GetMaxLifeByLevel(einheit.Level) + "\n  Level: " + einheit.Level, Color.Black, DateTime.Now.AddSeconds(2)));
                }
            }
            foreach (FloatingText ft in textsToExpire) {
                floatingTexts.Remove(ft);
            }
        }
        #endregion Eventhandling
        #region Gleitender Text
        /// <summary>
        /// Expired texts are collected first and removed afterwards, so no removal shifts entries
        /// the scan has yet to reach.
        /// </summary>
        private void UpdateFloatingTexts()
        {
            IList<FloatingText> textsToDelete = new List<FloatingText>();
            for (int i = 0; i < floatingTexts.Count; i++)
            {
                if (floatingTexts[i].Ended) textsToDelete.Add(floatingTexts[i]);
            }
            foreach (FloatingText floatingText in textsToDelete)
            {
                floatingTexts.Remove(floatingText);
            }
        }

        /// <summary>
        /// Shifts every text by a pixel offset; FloatingText is a struct, so each is copied,
        /// changed and written back, and without the write-back the list would keep the old
        /// position.
        /// </summary>
        private void TranslateFloatingTexts(double x, double y)
        {
            for (int i = 0; i < floatingTexts.Count; i++)
            {
                FloatingText floatingText = floatingTexts[i];
                floatingText.X += x;
                floatingText.Y += y;
                floatingTexts[i] = floatingText;
            }
        }
        #endregion Gleitender Text
        #region Gegner

        /// <summary>
        /// Copies a random template from Einheiten.einheiten with a level from LevelMin to LevelMax
        /// inclusive (Next excludes its upper bound, hence + 1) and position 0, 0; SpawnAt sets
        /// position, life and attack clock.
        /// </summary>
        private Einheit RandomEnemy()
        {
            Einheit newEnemy=Einheiten.einheiten[DataRepository.rand.Next(0, Einheiten.einheiten.Count)];
            Einheit spawnedEnemy = new Einheit(newEnemy.ID, newEnemy.Name, DataRepository.rand.Next(DataRepository.level.Spawn.LevelMin, DataRepository.level.Spawn.LevelMax + 1), 0, 0, newEnemy.Attacken, newEnemy.Gold, newEnemy.EXP, newEnemy.Skill);
            return spawnedEnemy;
        }
        /// <summary>
        /// Tries up to three random tiles; when one is blocked, the 7x7 block around it is scanned
        /// column by column for the first clear tile. If all three attempts find nothing, no unit
        /// is added.
        /// </summary>
        private void SpawnEnemy(Einheit enemy)
        {
            for (int u = 0; u < 3; u++)
            {
                int xToSpawn = DataRepository.rand.Next(0, DataRepository.level.Width);
                int yToSpawn = DataRepository.rand.Next(0, DataRepository.level.Height);
                if (!Funktionen.IsFieldClear(xToSpawn, yToSpawn))
                {
                    for (int i = -3; i <= 3; i++)
                    {
                        for (int j = -3; j <= 3; j++)
                        {
                            if (Funktionen.IsFieldClear(xToSpawn + i, yToSpawn + j))
                            {
                                SpawnAt(enemy, xToSpawn + i, yToSpawn + j);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    SpawnAt(enemy, xToSpawn, yToSpawn);
                    return;
                }
            }
        }

        private void SpawnAt(Einheit enemy, int x, int y)
        {
            // Starting the attack clock now makes a new unit wait more than five seconds before
            // its first attack in UpdateEnemys.
            enemy.lastAttackTime = DateTime.Now;
            enemy.X = x;
            enemy.Y = y;
            // A new unit starts with the full life for its level.
            enemy.Leben = Funktionen.GetMaxLifeByLevel(enemy.Level);
            DataRepository.einheiten.Add(enemy);
        }

        /// <summary>
        /// Units within a Manhattan distance of 5 tiles of the player may attack and then step
        /// toward the player along one axis; dead units are removed afterwards.
        /// </summary>
        private void UpdateEnemys()
        {
            double enemyFieldsPerUpdate = DataRepository.level.Spawn.MovingSpeed;
            int posXOnMap = DataRepository.player.X / DataRepository.FIELDSIZE;
            int posYOnMap = DataRepository.player.Y / DataRepository.FIELDSIZE;
            for (int i = 0; i < DataRepository.einheiten.Count; i++)
            {
                // Each unit is read into a local, changed, and stored back into its slot at the
                // end of the iteration.
                Einheit einheit = DataRepository.einheiten[i];
                int xDif = (int)einheit.X - posXOnMap;
                int yDif = (int)einheit.Y - posYOnMap;
                if (Math.Abs(xDif) + Math.Abs(yDif) <= 5)
                {
                    foreach (Einheit.Attacke attacke in einheit.Attacken)
                    {
                        // The first attack whose range reaches the player is used; a unit attacks
                        // at most once every five seconds, and a hit shows red damage text near
                        // the player's sprite.
                        if (!(attacke.Reichweite >= Math.Abs(xDif) + Math.Abs(yDif))) continue;
                        if ((DateTime.Now - einheit.lastAttackTime).TotalSeconds > 5)
                        {
                            einheit.lastAttackTime = DateTime.Now;
                            int damageToDo = Funktionen.GetDamage(attacke.AttackCount, attacke.Strength, einheit.Level,
                                                                      DataRepository.player.Level);
                            DataRepository.player.Leben -= damageToDo;
                            floatingTexts.Add(new FloatingText(160 + x, 96 + y, damageToDo.ToString(), Color.Red));
                            break;
                        }
                    }
                    
                    //bewegen
                    if (Math.Abs(xDif) > Math.Abs(yDif))
                    {
                        // Moves along the axis with the larger distance, ties going vertical, by
                        // MovingSpeed tiles if the next whole tile that way is clear. A unit at
                        // (12, 10) with the player at (10, 10) has xDif 2 and steps left when (11,
                        // 10) is clear.
                        if (xDif > 0)
                        {
                            if (Funktionen.IsFieldClear((int)einheit.X - 1, (int)einheit.Y))
                                einheit.X -= enemyFieldsPerUpdate;
                        }
                        else
                        {
                            if (Funktionen.IsFieldClear((int)einheit.X + 1, (int)einheit.Y))
                                einheit.X += enemyFieldsPerUpdate;
                        }
                    }
                    else
                    {
                        if (yDif > 0)
                        {
                            if (Funktionen.IsFieldClear((int)einheit.X, (int)einheit.Y - 1))
                                einheit.Y -= enemyFieldsPerUpdate;
                        }
                        else
                        {
                            if (Funktionen.IsFieldClear((int)einheit.X, (int)einheit.Y + 1))
                                einheit.Y += enemyFieldsPerUpdate;
                        }
                    }
                }
                //einheit neu setzen
                DataRepository.einheiten[i] = einheit;
            }
            //Einheiten löschen
            IList<Einheit> toDelete = new List<Einheit>();
            // Dead units are collected first and removed after the enumeration, since a list
            // cannot change while foreach runs over it.
            foreach (Einheit einheit in DataRepository.einheiten)
            {
                if (einheit.Leben <= 0) toDelete.Add(einheit);
            }
            foreach (Einheit einheit in toDelete)
            {
                DataRepository.einheiten.Remove(einheit);
            }

        }

        #endregion Gegner
    }
}
