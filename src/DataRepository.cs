/*
 * Keeps the game's shared state in static fields of a struct: constants, loaded textures and font,
 * window size, the current level, player and map name, equipped items, units, and menu colors, all
 * read and written directly by other code. The nested Player struct holds position, stats, an
 * inventory of item IDs and the IDs of opened chests. Its Level, EXP and SkillPoints setters
 * recompute dependent stats through Funktionen. Inventory entries are plain IDs and become item
 * objects only through Items.GetItemByID. Directories derives folder paths from the application
 * base directory, and NewBlock is a read-only record of a map name, a data string and a position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Tesneha
{
    public struct DataRepository
    {
        #region Konstanten

        public const string VERSION = "beta 1.3";
        /// <summary>
        /// Side length of one field in pixels; the jump-and-run minigame converts between field and
        /// pixel coordinates by multiplying and dividing by it.
        /// </summary>
        public const int FIELDSIZE = 32;
        public const double PlayerGraphicXShiftPerFrame = 0.125;
        public const int WeaponLimit = 3;
        public const int SpawnConst = 125;
        public const double AttackTimeout = 1.5;

        #endregion

        #region Datenrepository

        /// <summary>
        /// JumpRun draws this texture with a tint color to fill plain rectangles, such as the
        /// background strips at the edges of its view.
        /// </summary>
        public static Texture2D white;
        public static SpriteFont font;
        public static Rectangle clientRect;
        public static Level level;
        /// <summary>
        /// Player is a struct, so members called on this field change the stored player. A copy
        /// held in a local keeps its own position and stats but still shares the item and chest
        /// lists with the stored player.
        /// </summary>
        public static DataRepository.Player player;
        public static string currentMapName;
        public static int ausgerüstetesItem;
        public static ViewCollection views;
        
        public static IList<NewBlock> newBlocks = new List<NewBlock>();
        public static IDictionary<string, IList<Texture2D>> textures = new Dictionary<string, IList<Texture2D>>();
        /// <summary>
        /// Waffe.Texture and Sonstige.Texture index this by item ID directly, so reading the
        /// texture of an item whose ID has no entry throws KeyNotFoundException.
        /// </summary>
        public static IDictionary<int, Texture2D> itemTextures = new Dictionary<int, Texture2D>();
        public static bool keyWasUp;

        public static int windowWidth;
        public static int windowHeight;

        public static int direction;

        public static IList<int> ausgerüsteteItems = new List<int>();
        public static IList<Einheit> einheiten = new List<Einheit>();

        #endregion

        #region Farben
        public static Color bodenfarbe = new Color(244, 164, 96);
        /// <summary>
        /// JumpRun also uses this as the fill color for the strips it draws over fields past the
        /// right and bottom edges of its view.
        /// </summary>
        public static Color background = Color.White;
        public static Color menuSelected = Color.Orange; 
        public static Color menuInactive = Color.Gray;
        public static Color highlightedText = Color.Orange;
        #endregion

        #region Spielerklasse
        /// <summary>
        /// A default Player, made without the constructor, has null item and chest lists. AddItem
        /// copes with that; the other list members need InitializeItems or InitializeOpenChests
        /// first.
        /// </summary>
        public struct Player
        {
            int _x;
            int _y;

            int _lifes;
            int _level;
            int _gold;
            int _mp;
            
            /// <summary>
            /// Holds one entry per copy held, in insertion order; duplicates are how counts are
            /// stored.
            /// </summary>
            IList<int> _items;
            IList<int> _openedChests;
            string _name;
            int _exp;
            double _attackTimeout;
            int _skillPoints;

            public DateTime lastAttackingTime;

            public void ResetLifes()
            {
                // Refills life to the maximum for the current level and leaves magic points as
                // they are.
                this._lifes = Funktionen.GetMaxLifeByLevel(this._level);
            }

            /// <summary>
            /// Life starts full for the given level, while magic points are taken as passed rather
            /// than derived from the level; both lists start empty.
            /// </summary>
            public Player(int x, int y, int level, int gold, string name, int exp, int magiePunkte, double attackTimeout, int skillPoints)
            {
                this._x = x;
                this._y = y;
                this._level = level;
                this._mp = magiePunkte;
                this._lifes = Funktionen.GetMaxLifeByLevel(level);
                this._gold = gold;

                _items = new List<int>();
                _openedChests = new List<int>();

                this._name = name;
                _exp = exp;

                lastAttackingTime = DateTime.Now;
                _attackTimeout = attackTimeout;
                _skillPoints = skillPoints;
            }

            public int X
            {
                get { return _x; }
                set { _x = value; }
            }

            public int Y
            {
                get { return _y; }
                set { _y = value; }
            }

            public int Leben
            {
                get { return _lifes; }
                set { _lifes = value; }
            }

            public int Magiepunkte
            {
                get { return _mp; }
                set { _mp = value; }
            }

            public int Level
            {
                get { return _level; }
                // A level change shifts current life and MP by the difference between the two
                // levels' maxima instead of refilling them. If the old maximum were 100 and the
                // new 120, a player at 80 life would end at 100; dropping a level subtracts the
                // same way. Setting the same level changes nothing.
                set
                {
                    if (_level != value)
                    {

                        this._lifes += Funktionen.GetMaxLifeByLevel(value) - Funktionen.GetMaxLifeByLevel(_level);
                        this._mp += Funktionen.GetMaxMPByLevel(value) - Funktionen.GetMaxMPByLevel(_level);
                    }

                    _level = value;
                }
            }

            public int Gold
            {
                get { return _gold; }
                set { _gold = value; }
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public int EXP
            {
                get { return _exp; }
                set
                {
                    // The level follows from experience, but the new value is written to _level
                    // directly, not through Level, so life and MP are not shifted when experience
                    // changes the level.
                    _exp = value;

                    if (Funktionen.GetLevelByExp(_exp) != _level)
                        _level = Funktionen.GetLevelByExp(_exp);
                }
            }

            public double AttackTimeout
            {
                get { return _attackTimeout; }
                set { _attackTimeout = value; }
            }

            public int SkillPoints
            {
                get { return _skillPoints; }
                set
                {
                    // The attack timeout is recomputed from the skill points on every change, so a
                    // value set earlier through AttackTimeout is replaced here.
                    _skillPoints = value;
                    _attackTimeout = Funktionen.GetAttackTimeoutBySkill(_skillPoints);
                }
            }

            public void InitializeItems()
            {
                // Replaces the inventory with a new empty list; a copy of this struct made earlier
                // keeps the old list.
                _items = new List<int>();
            }

            public void AddItem(int itemId)
            {
                if (_items == null)
                {
                    _items = new List<int>();
                }

                _items.Add(itemId);
            }

            public void AddItem(Items.IItem item, int count)
            {
                // Adds the item's ID count times; a count of zero or less adds nothing.
                for (int i = 0; i < count; i++)
                {
                    AddItem(Items.GetIDOfItem(item));
                }
            }

            public void AddItem(Items.IItem item)
            {
                AddItem(item, 1);
            }

            public void RemoveItem(int itemId)
            {
                // Removes the first matching occurrence of the ID; an ID that is not held throws
                // ArgumentOutOfRangeException.
                if (_items.Contains(itemId))
                    _items.Remove(itemId);
                else
                    throw new ArgumentOutOfRangeException();
            }

            public void RemoveItem(Items.IItem item, int count)
            {
                // Each pass removes one copy, so asking for more than are held removes all of them
                // and then throws, and the earlier removals stay. Holding 2 and removing 3: two
                // removals succeed and the third throws.
                for (int i = 0; i < count; i++)
                {
                    RemoveItem(Items.GetIDOfItem(item));
                }
            }

            public void RemoveItem(Items.IItem item)
            {
                RemoveItem(item, 1);
            }

            public IList<int> GetItems()
            {
                // Returns the live inventory list, so changes made through it change the player's
                // items.
                return _items;
            }

            public IList<Items.IItem> GetItemsAsItems()
            {
                IList<Items.IItem> writeBack = new List<Items.IItem>();

                // Resolves each ID through the item registry in inventory order; an ID that is not
                // registered makes Items.GetItemByID throw.
                foreach (int i in _items)
                {
                    writeBack.Add(Items.GetItemByID(i));
                }

                return writeBack;
            }

            public int GetItemCount(int id)
            {
                int zaehler = 0;

                // Counts matching entries with a linear scan. For inventory [4, 7, 4],
                // GetItemCount(4) gives 2 and GetItemCount(9) gives 0.
                foreach (int i in _items)
                {
                    if (id == i)
                        zaehler++;
                }

                return zaehler;
            }

            public int GetItemCount(Items.IItem item)
            {
                return GetItemCount(Items.GetIDOfItem(item));
            }

            public bool IsChestOpen(int id)
            {
                return _openedChests.Contains(id);
            }

            public void OpenChest(int id)
            {
                // Adds without checking for duplicates. IsChestOpen only tests membership, so a
                // repeated ID still reports the chest as open but appears twice in OpenChests.
                _openedChests.Add(id);
            }

            public void InitializeOpenChests()
            {
                _openedChests = new List<int>();
            }

            public IList<int> OpenChests
            {
                get { return _openedChests; }
            }
        }
        #endregion

        #region Directories

        /// <summary>
        /// Static initializers run in textual order, so BaseDir is set before the three subfolder
        /// paths are built from it. All four paths are fixed once the type is initialized.
        /// </summary>
        public struct Directories
        {
            /// <summary>
            /// Paths end with a slash so file names can be appended directly.
            /// </summary>
            public static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory,
                SaveDir = BaseDir + "save/",
                LevelDir = BaseDir + "levels/",
                ScriptDir = BaseDir + "script/";
        }

        #endregion

        #region Directions

        public enum Directions
        {
            /// <summary>
            /// DOWN and STANDGFX share the value 0, so they compare equal and cannot be told apart
            /// once stored.
            /// </summary>
            UP = 3, DOWN = 0, LEFT = 1, RIGHT = 2, STANDGFX = 0
        }

        #endregion

        #region NewBlock struct

        /// <summary>
        /// The fields are set only in the constructor and exposed only through getters, so a
        /// NewBlock cannot change after it is built.
        /// </summary>
        public struct NewBlock
        {
            string map, d;
            int x, y;

            public int X { get { return x; } }
            public int Y { get { return y; } }
            public string MapName { get { return map; } }
            public string Data { get { return d; } }

            public NewBlock(string mapName, string data, int x, int y)
            {
                this.map = mapName;
                this.d = data;
                this.x = x;
                this.y = y;
            }
        }
        
        #endregion

        /// <summary>
        /// Every caller shares this one generator, which is seeded once when the type is
        /// initialized.
        /// </summary>
        public static readonly Random rand = new Random();
        public static double playerGraphicXShift = 0;
    }
}
