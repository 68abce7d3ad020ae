/*
 * Draws framed item grids, a keyboard-driven item menu, a background tick timer and a scrolling
 * text box, all as IViewObject parts of a view. Besitz and BesitzMenü build their grids the same
 * way: they read either DataRepository.ausgerüsteteItems or the player's items, optionally keep
 * one item type, group duplicate IDs under one entry with a count, and cut the list into rows of
 * columnCount entries. BesitzMenü also listens to the static key events, moves a highlight, and
 * raises OnMenuItemSelected on Enter. It shares DataRepository.keyWasUp with OnKeyUp so that a
 * held key moves the highlight only one step. Timer fires OnTick from its own thread, and
 * ScrollingTextbox moves its lines up one pixel per Draw until none are left in its frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Ionic.Zip;

namespace Tesneha
{
    /// <summary>
    /// Read-only item grid: it rebuilds its rows from the current items on every Draw, so it always
    /// shows the present state.
    /// </summary>
    public class Besitz : IViewObject
    {
        /// <summary>
        /// When true, only the equipped items are listed, otherwise everything the player owns.
        /// </summary>
        private bool nurAusgerüstet;
        public bool NurAusgerüstet
        {
            get
            {
                return nurAusgerüstet;
            }
            set
            {
                nurAusgerüstet = value;
            }
        }


        private int x, y, width, height, columnCount;
        private Items.Itemtyp typ;

        /// <summary>
        /// When true, only items whose Typ equals typ are shown.
        /// </summary>
        private bool useType;

        public Besitz(int x, int y, int width, int height, int columnCount, bool nurAusgerüstet, Items.Itemtyp typ, bool useType)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;

            this.nurAusgerüstet = nurAusgerüstet;
            this.columnCount = columnCount;
            this.typ = typ;
            this.useType = useType;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            //zeichne Hintergrund
            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Rectangle(x + 3, y + 3, width - 6, height - 6), Color.White);

            //zeichne Rahmen
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, y, 16, 16), Color.White);
            // The right and bottom corners and edges reuse the same textures as the left and top
            // ones, with source rectangles of negative width or height.
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, y, 16, 16), new Rectangle(16, 0, -16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, height - 16 + y, 16, 16), new Rectangle(0, 16, 16, -16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Rectangle(16, 16, -16, -16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(x, y + 16, 16, height - 32), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(width - 16 + x, y + 16, 16, height - 32), new Rectangle(16, 0, -16, 16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y, width - 32, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y + height - 16, width - 32, 16), new Rectangle(0, 16, 16, -16), Color.White);

            //zeichne Items
            IList<int> playeritems;
            // Both lists are copied, so the type filter below never changes the player's items or
            // DataRepository.ausgerüsteteItems.
            if (nurAusgerüstet)
                playeritems = new List<int>(DataRepository.ausgerüsteteItems);
            else
                playeritems = new List<int>(DataRepository.player.GetItems());


            // Removing by value takes out one occurrence per toRemove entry, and toRemove holds
            // one entry per non-matching occurrence, so all of them go.
            if (useType)
            {
                IList<int> toRemove = new List<int>();

                foreach (int id in playeritems)
                {
                    if (Items.GetItemByID(id).Typ != typ)
                    {
                        toRemove.Add(id);
                    }
                }

                foreach (int rID in toRemove)
                {
                    playeritems.Remove(rID);
                }
            }



            //Verteilung auf Items-Array
            IList<Items.IItem[]> texte = new List<Items.IItem[]>();
            IList<Items.IItem> textBuffer = new List<Items.IItem>();
            IDictionary<Items.IItem, int> itemCount = new Dictionary<Items.IItem, int>();


            // Rows are cut every columnCount entries of the raw list, duplicates included, while a
            // duplicate only raises its count. For example, with columnCount 2 and IDs [1, 1, 2],
            // i = 0 adds item 1, i = 1 counts it to 2, and i = 2 closes the row. The rows are then
            // [item 1 (2)] and [item 2], so a row can hold fewer icons than columns. A duplicate
            // in a later row is still counted on its first entry.
            for (int i = 0; i < playeritems.Count; i++)
            {
                if ((i % columnCount == 0) && (i != 0))
                {
                    texte.Add(textBuffer.ToArray());
                    textBuffer.Clear();
                }

                // The item objects returned for one ID serve as dictionary keys, so grouping
                // relies on GetItemByID returning the same object for the same ID.
                Items.IItem item = Items.GetItemByID(playeritems[i]);
                if (itemCount.ContainsKey(item))
                    itemCount[item]++;
                else
                {
                    textBuffer.Add(item);
                    itemCount.Add(item, 1);
                }
            }
            //textbuffer in letzten Teil einfügen
            texte.Add(textBuffer.ToArray());

            //Liste zeichnen
            for (int i = 0; i < texte.Count; i++)
            {
                // Each column is (width - 32) / columnCount pixels wide, and each row is 32 pixels
                // high. With width 400 and 3 columns, the entry at row 1, column 2 has its icon at
                // (x + 260, y + 48) and its text 32 pixels to the right and 8 pixels lower.
                for (int j = 0; j < texte[i].Length; j++)
                {
                    //Icon
                    spriteBatch.Draw(texte[i][j].Texture, new Rectangle(x + 16 + ((width - 32) / columnCount) * j, y + 16 + i * 32, 32, 32), Color.White);

                    //Text
                    spriteBatch.DrawString(DataRepository.font, Funktionen.ReplaceVars(texte[i][j].Name + (itemCount[texte[i][j]] == 1 ? "" : " (" + itemCount[texte[i][j]].ToString() + ")")), new Vector2(x + 16 + ((width - 32) / columnCount) * j + 32, y + 24 + i * 32), Color.Black);
                }
            }


        }
    }

    /// <summary>
    /// Item grid that the player steers with W, A, S, D and confirms with Enter. Its rows are built
    /// once on first access and kept.
    /// </summary>
    public class BesitzMenü : IViewObject
    {
        private int x, y, width, height;
        private bool nurAusgerüstet;
        private bool scrollThrough;
        private int columnCount;
        /// <summary>
        /// Column and row of the highlighted entry, indexing Texte[selectedY][selectedX].
        /// </summary>
        private int selectedX, selectedY;
        private bool useType;
        private Items.Itemtyp typ;

        public delegate void MenuItemSelectedEventHandler(MenuItemSelectedEventArgs e);
        /// <summary>
        /// Raised on Enter with the highlighted position and the item's unreplaced Name.
        /// </summary>
        public event MenuItemSelectedEventHandler OnMenuItemSelected;

        private IList<Items.IItem[]> texte;


        public bool NurAusgerüstet
        {
            get
            {
                return nurAusgerüstet;
            }
            set
            {
                nurAusgerüstet = value;
            }
        }

        /// <summary>
        /// Counts per item for the "(n)" suffix. Texte fills it together with the rows.
        /// </summary>
        private IDictionary<Items.IItem, int> itemCount = new Dictionary<Items.IItem, int>();


        /// <summary>
        /// The key handlers do nothing while this is false, so a menu only reacts to keys once it
        /// is set.
        /// </summary>
        public bool ScrollThrough
        {
            get
            {
                return scrollThrough;
            }
            set
            {
                scrollThrough = value;
            }
        }

        public BesitzMenü(int x, int y, int width, int height, int columnCount, bool nurAusgerüstet, bool useType, Items.Itemtyp typ)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;

            this.nurAusgerüstet = nurAusgerüstet;
            this.columnCount = columnCount;

            selectedX = 0;
            selectedY = 0;

            this.typ = typ;

            this.useType = useType;



            // These handlers are attached to the static events for the lifetime of the program.
            // ScrollThrough is what keeps an inactive menu from responding.
            Tesneha.Events.OnKeyDown += new Events.KeyEventHandler(OnKeyDown);
            Tesneha.Events.OnKeyUp += new Events.KeyEventHandler(OnKeyUp);
        }

        /// <summary>
        /// Eingeben raises KeyDown in every frame a key is held. Clearing keyWasUp here and setting
        /// it back in OnKeyUp limits each press to one step.
        /// </summary>
        private void OnKeyDown(Tesneha.Events.KeyEventArgs e)
        {
            if (!ScrollThrough)
                return;

            if (!DataRepository.keyWasUp)
                return;


            if (e.KeyState.IsKeyDown(Keys.W))
            {
                DataRepository.keyWasUp = false;
                if (selectedY > 0)
                    selectedY--;
                else
                {
                    // W at the top wraps to the last row, but falls back to row 0 if that row is
                    // too short for the current column.
                    selectedY = this.Texte.Count - 1;
                    if (this.Texte[selectedY].Length <= selectedX)
                        selectedY = 0;
                }
            }
            else if (e.KeyState.IsKeyDown(Keys.S))
            {
                DataRepository.keyWasUp = false;
                // S at the bottom wraps to row 0. Moving down into a row too short for the column
                // steps back, so the highlight stays put.
                if (selectedY == this.Texte.Count - 1)
                    selectedY = 0;
                else
                {
                    selectedY++;
                    if (this.Texte[selectedY].Length <= selectedX)
                        selectedY--;
                }
            }
            else if (e.KeyState.IsKeyDown(Keys.A))
            {
                // A and D wrap around within the current row's length.
                DataRepository.keyWasUp = false;
                if (selectedX > 0)
                    selectedX--;
                else
                    selectedX = this.Texte[selectedY].Length - 1;
            }
            else if (e.KeyState.IsKeyDown(Keys.D))
            {
                DataRepository.keyWasUp = false;
                if (selectedX == this.Texte[selectedY].Length - 1)
                    selectedX = 0;
                else
                    selectedX++;
            }
            else if (e.KeyState.IsKeyDown(Keys.Enter))
            {
                DataRepository.keyWasUp = false;
                // An empty list, or an empty or shorter row, has no item under the highlight.
                if (scrollThrough && OnMenuItemSelected != null && 0 <= selectedX && selectedX < this.Texte[selectedY].Length)
                    OnMenuItemSelected(new MenuItemSelectedEventArgs(selectedX, selectedY, this.Texte[selectedY][selectedX].Name));
            }
        }

        /// <summary>
        /// Any released key re-arms keyWasUp. The flag is shared with everything else that reads
        /// DataRepository.keyWasUp.
        /// </summary>
        private void OnKeyUp(Tesneha.Events.KeyEventArgs e)
        {
            DataRepository.keyWasUp = true;
        }

        /// <summary>
        /// Built only while texte is null, and this class never sets it back to null, so items
        /// gained later do not appear in this instance. The grouping and row cutting match
        /// Besitz.Draw, including the uneven rows caused by duplicates. An empty item list gives
        /// one empty row, so Texte.Count is at least 1.
        /// </summary>
        private IList<Items.IItem[]> Texte
        {
            get
            {
                if (texte == null)
                {
                    itemCount = new Dictionary<Items.IItem, int>();
                    IList<int> playeritems;
                    if (nurAusgerüstet)
                        playeritems = new List<int>(DataRepository.ausgerüsteteItems);
                    else
                    {
                        playeritems = new List<int>(DataRepository.player.GetItems());
                    }


                    if (useType)
                    {
                        IList<int> toRemove = new List<int>();

                        foreach (int id in playeritems)
                        {
                            if (Items.GetItemByID(id).Typ != typ)
                            {
                                toRemove.Add(id);
                            }
                        }

                        foreach (int rID in toRemove)
                        {
                            playeritems.Remove(rID);
                        }
                    }



                    //Verteilung auf Items-Array
                    IList<Items.IItem[]> tempTexte = new List<Items.IItem[]>();
                    IList<Items.IItem> textBuffer = new List<Items.IItem>();


                    for (int i = 0; i < playeritems.Count; i++)
                    {
                        if ((i % columnCount == 0) && (i != 0))
                        {
                            tempTexte.Add(textBuffer.ToArray());
                            textBuffer.Clear();
                        }

                        Items.IItem item = Items.GetItemByID(playeritems[i]);
                        if (itemCount.ContainsKey(item))
                            itemCount[item]++;
                        else
                        {
                            textBuffer.Add(item);
                            itemCount.Add(item, 1);
                        }
                    }
                    //textbuffer in letzten Teil einfügen
                    tempTexte.Add(textBuffer.ToArray());

                    texte = tempTexte;
                }

                return texte;
            }
        }

        /// <summary>
        /// The first Draw builds Texte if no key has done so yet.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            #region Zeichne Hintergrund
            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Rectangle(x + 3, y + 3, width - 6, height - 6), Color.White);

            //zeichne Rahmen
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, y, 16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, y, 16, 16), new Rectangle(16, 0, -16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, height - 16 + y, 16, 16), new Rectangle(0, 16, 16, -16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Rectangle(16, 16, -16, -16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(x, y + 16, 16, height - 32), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(width - 16 + x, y + 16, 16, height - 32), new Rectangle(16, 0, -16, 16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y, width - 32, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y + height - 16, width - 32, 16), new Rectangle(0, 16, 16, -16), Color.White);
            #endregion

            #region Werte zeichnen

            for (int i = 0; i < Texte.Count; i++)
            {
                for (int j = 0; j < Texte[i].Length; j++)
                {
                    spriteBatch.Draw(Texte[i][j].Texture, new Rectangle(x + 16 + ((width - 32) / columnCount) * j, y + 16 + i * 32, 32, 32), Color.White);

                    string s = Texte[i][j].Name + (itemCount[Texte[i][j]] == 1 ? "" : " (" + itemCount[Texte[i][j]].ToString() + ")");
                    // The highlighted entry is drawn in DataRepository.menuSelected, and all
                    // others in black.
                    if ((i == selectedY) && (j == selectedX))
                        spriteBatch.DrawString(DataRepository.font, Funktionen.ReplaceVars(s), new Vector2(x + 16 + ((width - 32) / columnCount) * j + 32, y + 24 + i * 32), DataRepository.menuSelected);
                    else
                        spriteBatch.DrawString(DataRepository.font, Funktionen.ReplaceVars(s), new Vector2(x + 16 + ((width - 32) / columnCount) * j + 32, y + 24 + i * 32), Color.Black);
                }
            }
            #endregion
        }


        public class MenuItemSelectedEventArgs
        {
            private int x, y;
            private string text;


            #region Felder
            public string SelectedText
            {
                get
                {
                    return this.text;
                }
            }

            public int SelectedX
            {
                get
                {
                    return this.x;
                }
            }

            public int SelectedY
            {
                get
                {
                    return this.y;
                }
            }
            #endregion

            public MenuItemSelectedEventArgs(int selectedX, int selectedY, string selectedText)
            {
                x = selectedX;
                y = selectedY;
                text = selectedText;
            }



        }
    }

    /// <summary>
    /// Polling timer: after Start, a new thread checks every 100 ms and raises OnTick each time at
    /// least timeout seconds have passed since the last tick.
    /// </summary>
    public class Timer : IViewObject
    {
        private bool active;
        public bool Active
        {
            get
            {
                return this.active;
            }
        }


        private DateTime tickTime;
        /// <summary>
        /// Seconds between ticks, read by the thread on every check, so a change through Timeout
        /// takes effect on the next check.
        /// </summary>
        private double timeout;

        public double Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
            }
        }



        public event Events.EmptyEventHandler OnTick;


        public void Start(double timeout)
        {
            this.timeout = timeout;
            this.Start();
        }

        /// <summary>
        /// Each call starts a new thread running Time, and that thread runs until active turns
        /// false.
        /// </summary>
        public void Start()
        {
            this.active = true;
            this.tickTime = DateTime.Now;
            new System.Threading.Thread(Time).Start();
        }

        /// <summary>
        /// The thread notices this only after its current sleep, so it can end up to 100 ms later
        /// without another tick.
        /// </summary>
        public void Stop()
        {
            this.active = false;
        }

        public Timer(double timeout)
        {
            this.active = false;
            // Start sets tickTime again, so the first tick comes a full timeout after Start.
            this.tickTime = DateTime.Now;
            this.timeout = timeout;
        }


        /// <summary>
        /// Ticks land on the next 100 ms check after the timeout. With timeout 2.5, a tick comes
        /// between 2.5 and about 2.6 seconds after the previous one. OnTick runs on this thread,
        /// not the game's update thread.
        /// </summary>
        private void Time()
        {
            while (this.active)
            {
                System.Threading.Thread.Sleep(100);
                if ((DateTime.Now - tickTime).TotalSeconds >= timeout)
                {
                    tickTime = DateTime.Now;
                    if (this.OnTick != null)
                        this.OnTick();
                }
            }
        }

        /// <summary>
        /// A timer draws nothing. It is an IViewObject only so it can sit among a view's objects.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {

        }
    }

    /// <summary>
    /// Credits-style box whose text lines start low and move up one pixel with each Draw call.
    /// </summary>
    public class ScrollingTextbox : IViewObject
    {
        /// <summary>
        /// Starts at height and drops by one per Draw. ResetScrolling restores it.
        /// </summary>
        int yOffset;
        private int x, y, width, height;

        private string[] texte;

        /// <summary>
        /// Setting new lines does not reset the scroll position.
        /// </summary>
        public string[] Texte
        {
            get
            {
                return this.texte;
            }
            set
            {
                this.texte = value;
            }
        }

        /// <summary>
        /// Raised in every Draw in which no line lies in the visible band, and it keeps being
        /// raised until ResetScrolling. An empty texte array raises it on every Draw.
        /// </summary>
        public event Events.EmptyEventHandler OnScrollingFinished;

        public ScrollingTextbox(int x, int y, int width, int height, string[] texte)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;

            this.texte = texte;


            yOffset = height;
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            #region Zeichne Hintergrund
            spriteBatch.Draw(Funktionen.GetTextureByName("menuback"), new Rectangle(x + 3, y + 3, width - 6, height - 6), Color.White);

            //zeichne Rahmen
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, y, 16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, y, 16, 16), new Rectangle(16, 0, -16, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(x, height - 16 + y, 16, 16), new Rectangle(0, 16, 16, -16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menucorner"), new Rectangle(width - 16 + x, height - 16 + y, 16, 16), new Rectangle(16, 16, -16, -16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(x, y + 16, 16, height - 32), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutilelr"), new Rectangle(width - 16 + x, y + 16, 16, height - 32), new Rectangle(16, 0, -16, 16), Color.White);

            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y, width - 32, 16), Color.White);
            spriteBatch.Draw(Funktionen.GetTextureByName("menutileud"), new Rectangle(x + 16, y + height - 16, width - 32, 16), new Rectangle(0, 16, 16, -16), Color.White);
            #endregion



            bool lineDrawn = false;

            for (int i = 0; i < this.texte.Length; i++)
            {
                // Line i sits 16 pixels below line i - 1.
                int yPos = y + 16 + i * 16 + yOffset - 64;
                if ((yPos >= y + 16) && (yPos <= y + height - 32))
                {
                    lineDrawn = true;
                    string s = Funktionen.ReplaceVars(texte[i]);

                    // Centres the line within the inner width, that is, the width minus the two
                    // 16-pixel borders.
                    int xPos = x + 16 + ((this.width - 32) - (int)DataRepository.font.MeasureString(s).X) / 2;


                    spriteBatch.DrawString(DataRepository.font, s, new Vector2(xPos, yPos), Color.Black);
                }
            }
            if (!lineDrawn)
                if (OnScrollingFinished != null)
                    OnScrollingFinished();

            // Scrolling is tied to frames, not time, so its speed follows the frame rate.
            yOffset--;
        }

        public void ResetScrolling()
        {
            yOffset = height;
        }
    }
}
