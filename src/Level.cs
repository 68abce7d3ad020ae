using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Ionic.Zip;
using System.IO;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Tesneha
{
    public class Level
    {
        #region Felder
        /// <summary>
        /// Typ, mit dem Felder außerhalb des Levels gefüllt werden
        /// </summary>
        private Feld.Typ fillType;

        /// <summary>
        /// Felder eines Levels - Mehrdimensionales Array das Größe des Levels hat
        /// </summary>
        private Feld[,] _felder;

        /// <summary>
        /// Ist (falls) der Level geladen?
        /// </summary>
        private bool _loaded = false;

        /// <summary>
        /// Gibt das Feld des gewünschten Koordinate zurück.
        /// </summary>
        /// <param name="x">X-Koordinate</param>
        /// <param name="y">Y-KOordinate</param>
        public Feld this[int x, int y]
        {
            get
            {
                // Coordinates outside the grid yield a Baum field with texture 0, instead of the
                // fill type that GetFieldsAround uses.
                try
                {
                    return _felder[x, y];
                }
                catch
                {
                    return new Feld(Feld.Typ.Baum, 0);
                }
            }
        }

        /// <summary>
        /// Ist der Level geladen worden?
        /// </summary>
        public bool Loaded
        {
            get
            {
                return _loaded;
            }
        }

        /// <summary>
        /// Breite des Levels
        /// </summary>
        public int Width
        {
            get
            {
                return _felder.GetLength(0);
            }
        }

        /// <summary>
        /// Längenangabe des Levels
        /// </summary>
        public int Height
        {
            get
            {
                return _felder.GetLength(1);
            }
        }

        #endregion

        #region Spawn

        /// <summary>
        /// Gespeicherter Spawntyp
        /// </summary>
        private SpawnType spawn;

        /// <summary>
        /// Struktur eines Spawntypes mit allen wichtigen Eigenschaften
        /// </summary>
        public struct SpawnType
        {
            private int levelMin;
            /// <summary>
            /// Minimale Stufe der zu spawnenden Monster
            /// </summary>
            public int LevelMin { get { return levelMin; } set { levelMin = value; } }

            private int levelMax;
            /// <summary>
            /// Maximale Stufe der zu spawnenden Monster
            /// </summary>
            public int LevelMax { get { return levelMax; } set { levelMax = value; } }

            private bool spawn;
            /// <summary>
            /// Does the level contain a monstertype?
            /// </summary>
            public bool Spawn { get { return spawn; } set { spawn = value; } }

            private int spawnCost;
            /// <summary>
            /// Angezeigte Kosten für einen Sieg eines Monsters
            /// </summary>
            public int SpawnCost { get { return spawnCost; } set { spawnCost = value; } }

            private double movingSpeed;
            /// <summary>
            /// Geschwindigkeit des Bewegens
            /// </summary>
            public double MovingSpeed { get { return movingSpeed; } set { movingSpeed = value; } }
        }

        /// <summary>
        /// Returns the gespawnten Typ des Levels
        /// </summary>
        public SpawnType Spawn
        {
            get
            {
                return spawn;
            }
        }

        #endregion

        #region Neue Dinge

        /// <summary>
        /// Fügt einen neuen Block der Liste der neuen Blöcke hinzu
        /// </summary>
        /// <param name="mapName">Name der Map (Für Level bearbeiten)</param>
        /// <param name="data">Die Blockdaten</param>
        /// <param name="x">Horizontale Position</param>
        /// <param name="y">Vertikale Position</param>
        public void AddBlock(string mapName, string data, int x, int y)
        {
            // The block is only stored in the shared list. It changes _felder only at the next
            // Load of the map with this name.
            DataRepository.newBlocks.Add(new DataRepository.NewBlock(mapName, data, x, y));
        }


        #endregion
        #region Laden

        /// <summary>
        /// Füllt die Felder anhand der eigebenen Variablen
        /// </summary>
        /// <param name="mapName">Name der Map ""</param>
        public void Load(string mapName)
        {
            ZipFile f = new ZipFile(DataRepository.Directories.LevelDir + mapName + ".lvl");

            foreach (ZipEntry entry in f)
            {
                // Archive entries whose resolved path would fall outside the level directory are
                // not extracted.
                if (IsInsideDirectory(DataRepository.Directories.LevelDir, entry.FileName))
                {
                    entry.Extract(DataRepository.Directories.LevelDir, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            f.Dispose();

            StreamReader reader = new StreamReader(DataRepository.Directories.LevelDir + mapName +".txt");

            string input = reader.ReadLine();

            // Map settings come first in the file, ending at a line that starts with a backslash;
            // everything before it is joined into one string. If no such line exists, Peek returns
            // -1 at the end and ReadLine returns null, so the loop never ends.
            while (reader.Peek() != '\\')
            {
                input += reader.ReadLine();
            }

            // This skips the backslash separator line, so that the loop below reads only tile
            // rows.
            reader.ReadLine();

            // Tabs are removed so that the header can be indented; the entries are separated by
            // ';' and their fields by ':'.
            input = input.Replace("\t", "");
            spawn = new SpawnType();

            IDictionary<char, MapData> others = new Dictionary<char, MapData>();
            string[] data = input.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);


            // The fill type defaults to Baum when the header has no "ftype" entry or has an
            // unknown code.
            fillType = Feld.Typ.Baum;
            foreach (string d in data)
            {
                string[] _lineData = d.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                // An entry with no ':' has only one element, so reading _lineData[1] in any branch
                // throws IndexOutOfRangeException.
                if (_lineData[0] == "ftype")
                {
                    switch (_lineData[1])
                    {
                        case "b":
                            fillType = Feld.Typ.Baum;
                            break;
                        case "g":
                            fillType = Feld.Typ.Gras;
                            break;
                    }
                }
                else if (_lineData[0] == "spawn")
                {
                    if (_lineData[1] == "-1")
                    {
                        spawn.Spawn = false;
                    }
                    else
                    {
                        spawn.Spawn = true;
                        spawn.LevelMin = Convert.ToInt32(_lineData[1]);
                        spawn.LevelMax = Convert.ToInt32(_lineData[2]);
                        spawn.SpawnCost = Convert.ToInt32(_lineData[3]);
                        // The dot is replaced by a comma, the decimal separator of the German
                        // culture it is read in, so "1.5" and "1,5" both give 1.5.
                        spawn.MovingSpeed = Convert.ToDouble(_lineData[4].Replace('.',','), CultureInfo.GetCultureInfo("de-DE"));
                    }
                }
                else
                {
                    switch (_lineData[1])
                    {
                        case "npc":
                        case "chest":
                        case "custom":
                            // Customs, Chests und NPCs können im Parameter noch ':' enthalten, die dann ein Teil sind.
                            string output = "";
                            for (int i = 2; i < _lineData.Length; i++ )
                            {
                                output += _lineData[i] + ":";
                            }
                            // The fields are joined again with ':'. For example, "a:npc:x:y:z"
                            // gives "x:y:z". The literal sequence backslash-n becomes a newline.
                            output = output.Substring(0, output.Length - 1).Replace("\\n", "\n");

                            // Only the first character of the key is used, so it must be unique. A
                            // second entry with the same character makes Dictionary.Add throw
                            // ArgumentException.
                            others.Add(_lineData[0][0], new MapData(_lineData[1], output));
                            continue;
                    }

                    // For other types, anything after the third field is dropped.
                    others.Add(_lineData[0][0], new MapData(_lineData[1], _lineData[2].Replace("\\n", "\n")));
                }
            }

            IList<Feld[]> felder = new List<Feld[]>();

            while (!(reader.EndOfStream))
            {
                string line = reader.ReadLine();

                Feld[] _feldList = new Feld[line.Length];

                for (int i = 0; i < line.Length; i++)
                {
                    switch (line[i].ToString())
                    {
                        case ".":
                            _feldList[i] = new Feld(Feld.Typ.Gras);
                            continue;
                        case "3":
                            _feldList[i] = new Feld(Feld.Typ.Boden);
                            continue;
                        case "1":
                            _feldList[i] = new Feld(Feld.Typ.Baum);
                            continue;
                        case "2":
                            _feldList[i] = new Feld(Feld.Typ.Mauer);
                            continue;
                        case "4":
                            _feldList[i] = new Feld(Feld.Typ.Haus);
                            continue;
                    }

                    // The built-in tile characters are handled first, so they can never be
                    // redefined by a header key.
                    if (others.ContainsKey(line[i]))
                    {
                        MapData di = others[line[i]];
                        _feldList[i] = ParseField(di);
                    }
                    else
                    {
                        // Characters that are neither built-in nor defined in the header become
                        // grass.
                        _feldList[i] = new Feld(Feld.Typ.Gras);
                    }
                }

                felder.Add(_feldList);
            }

            // The width comes from the first row only. A shorter row later on throws
            // IndexOutOfRangeException, and longer rows are cut off. If there are no rows at all,
            // felder[0] throws.
            _felder = new Feld[felder[0].Length, felder.Count];

            for (int x = 0; x < felder[0].Length; x++)
            {
                for (int y = 0; y < felder.Count; y++)
                {
                    // The rows are stored as [y][x] but the grid is indexed [x, y], so Width is
                    // the line length and Height is the line count.
                    _felder[x, y] = felder[y][x];
                }
            }

            // Blocks added at runtime for this map are applied over the loaded tiles on every
            // load. A block outside the grid throws.
            foreach (DataRepository.NewBlock nb in DataRepository.newBlocks)
            {
                if (nb.MapName == mapName)
                {
                    // The block data has the form "typ:param...". It is parsed the same way as a
                    // header entry without its key character.
                    _felder[nb.X, nb.Y] = ParseField(nb.Data);
                }
            }

            _loaded = true;

            reader.Close();
            reader.Dispose();
            // The extracted text file is deleted, so every Load extracts the archive again.
            File.Delete(DataRepository.Directories.LevelDir + mapName + ".txt");
        }

        /// <summary>
        /// Prüft, ob ein Archiveintrag innerhalb des Zielordners liegt
        /// </summary>
        /// <param name="baseDir">Zielordner</param>
        /// <param name="entryName">Name des Eintrags im Archiv</param>
        private static bool IsInsideDirectory(string baseDir, string entryName)
        {
            // An empty base directory means the current directory. A separator is added at the end
            // so that a sibling folder that shares the prefix does not count as inside.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gibt aus einem Parameter ein Feld zurück. Genutzt bei Mapeditor
        /// </summary>
        /// <param name="data">Blocktyp (z.B. por)</param>
        private Feld ParseField(string data)
        {
            string q = "";
            // The type is the part before the first ':' and the rest is joined again. Data without
            // any ':' leaves q empty, and Substring(0, -1) then throws.
            string[] parameters = data.Split(new[] { ':' });
            for (int i = 1; i < parameters.Length; i++)
            {
                // The fields after the type are joined again with ':', as for header entries.
                q += parameters[i] + ":";
            }

            q = q.Substring(0, q.Length - 1).Replace("\\n", "\n");
            MapData d = new MapData(parameters[0], q);

            return ParseField(d);
        }

        /// <summary>
        /// Gibt ein Feld anhand eines MapData-Objektes zurück
        /// </summary>
        /// <param name="data">MapData-Objekt</param>
        /// <returns>Gibt das Feld, das dem MapData entspricht aus</returns>
        private Feld ParseField(MapData data)
        {
            Feld f = new Feld();

            switch (data.typ)
            {
                case "npc":

                    string[] values = data.data.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    // NPC data has the form texture:direction:text. Underscores in the text become
                    // ':'. Because empty fields are removed, an empty direction would shift the
                    // text into the wrong slot.
                    f = new Feld(Feld.Typ.NPC, new Feld.Portal(), new Feld.NPC(values[0], values[1], values[2].Replace("_", ":")), new Feld.JumpRunPortal(), 0);

                    break;

                case "por":
                    // Portal data is separated by "..". For example, "5..7..'town'" gives x 5, y 7
                    // and map "town"; the first and last characters of the map name are removed as
                    // quote marks.
                    string[] portalData = data.data.Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries);

                    int nextX = Convert.ToInt32(portalData[0]);
                    int nextY = Convert.ToInt32(portalData[1]);
                    string mapName = portalData[2].Substring(1, portalData[2].Length - 2);

                    f = new Feld(Feld.Typ.Portal, new Feld.Portal(nextX, nextY, mapName), new Feld.NPC(), new Feld.JumpRunPortal(), 0);

                    break;
                case "jrp":
                    // Data has the form x..y..'final map'..'jump-run level', with the quote
                    // characters removed from the last two fields.
                    string[] jumpRunData = data.data.Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries);

                    int finalPortalX = Convert.ToInt32(jumpRunData[0]);
                    int finalPortalY = Convert.ToInt32(jumpRunData[1]);
                    string finalPortalMapName = jumpRunData[2].Substring(1, jumpRunData[2].Length - 2);
                    string jumpRunLevel = jumpRunData[3].Substring(1, jumpRunData[3].Length - 2);

                    f = new Feld(Feld.Typ.JumpRunPortal, new Feld.Portal(), new Feld.NPC(), new Feld.JumpRunPortal(new Feld.Portal(finalPortalX, finalPortalY, finalPortalMapName), jumpRunLevel), 0);

                    break;
                case "chest":
                    IList<int> itemList = new List<int>();
                    // Chest data has the form id:gold:item:item... Empty fields are kept here, so
                    // int.Parse throws on a trailing ':'.
                    string[] chestData = data.data.Split(new[] { ':' }, StringSplitOptions.None);
                    int gold = int.Parse(chestData[1]);

                    for (int i = 2; i < chestData.Length; i++)
                    {
                        itemList.Add(int.Parse(chestData[i]));
                    }

                    f = new Feld(Feld.Typ.Chest, new Feld.Chest(itemList, gold, int.Parse(chestData[0])), 0);

                    break;
                case "custom":
                    // Data has the form exec:texture:solid:color:script. The script sits last and
                    // keeps any ':' inside it.
                    string[] arguments = data.data.Split(new[] { ':' }, 5, StringSplitOptions.None);
                    Feld.Custom.ExecutionType execType;

                    // Unknown execution codes default to WalkOn.
                    switch (arguments[0])
                    {
                        case "W":
                        case "Walk":
                        case "WalkOn":
                            execType = Feld.Custom.ExecutionType.WalkOn;
                            break;
                        case "C":
                        case "Click":
                        case "ClickOn":
                            execType = Feld.Custom.ExecutionType.Click;
                            break;
                        default:
                            execType = Feld.Custom.ExecutionType.WalkOn;
                            break;
                    }
                    Color _color = new Color();
                    // FromName returns a color with all components zero for unknown names, so the
                    // minimap color becomes fully transparent black.
                    System.Drawing.Color _c = System.Drawing.Color.FromName(arguments[3]);
                    _color.A = _c.A;
                    _color.B = _c.B;
                    _color.G = _c.G;
                    _color.R = _c.R;

                    f = new Feld(
                        Feld.Typ.Custom,
                        new Feld.Custom(
                            arguments[1],
                            bool.Parse(arguments[2]),
                            arguments[4], execType, _color),
                        0
                    );

                    break;

                // Unknown block types become grass, not an error.
                default:
                    f = new Feld(Feld.Typ.Gras);
                    break;
            }

            return f;
        }

        /// <summary>
        /// Returns the fields around the specified x and y with a height of 10 and a width of 10
        /// </summary>
        /// <param name="x">X axis</param>
        /// <param name="y">Y axis</param>
        /// <returns>Returns the array of the specified Coordinations</returns>
        public Feld[,] GetFieldsAround(int x, int y)
        {
            return GetFieldsAround(x, y, 10, 10);
        }

        /// <summary>
        /// Returns the fields around the specified x and y with the specified width and height
        /// </summary>
        /// <param name="x">X axis</param>
        /// <param name="y">Y axis</param>
        /// <returns>Returns the array of the specified Coordinations</returns>
        /// <see cref="GetFieldsAround(int, int)"/>
        public Feld[,] GetFieldsAround(int x, int y, int width, int height)
        {
            // This method can only be called after Load has finished, because _felder is assigned
            // there.
            if (!(Loaded))
                throw new IOException("Der Level wurde nicht geladen!");

            Feld[,] output = new Feld[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int f = 0; f < height; f++)
                {
                    // The window is centered with integer division. With width 10 and x = 20, the
                    // columns run from 15 to 24, so the position falls right of center for even
                    // sizes.
                    int tmpX = (x + (i - width / 2));
                    int tmpY = (y + (f - height / 2));


                    if (_felder.GetLength(0) <= tmpX || tmpX < 0 || _felder.GetLength(1) <= tmpY || tmpY < 0)
                    {
                        // Cells outside the grid are filled with the header's fill type and
                        // texture 0.
                        output[i, f] = new Feld(fillType, 0);
                    }
                    else
                    {
                        output[i, f] = _felder[tmpX, tmpY];
                    }
                }
            }

            return output;
        }
        #endregion

        #region Structs
        /// <summary>
        /// Strukt eines Feldes
        /// </summary>
        public struct Feld
        {
            /// <summary>
            /// Typ des Feldes (Gras, Mauer, Tür, etc...)
            /// </summary>
            public Typ typ;

            /// <summary>
            /// Portal falls vorhanden (??)
            /// </summary>
            public Portal portal;

            /// <summary>
            /// NPC falls vorhanden (??)
            /// </summary>
            public NPC npc;

            /// <summary>
            /// JR-Portal falls vorhanden
            /// </summary>
            public JumpRunPortal jrPort;

            /// <summary>
            /// Truhe falls vorhanden
            /// </summary>
            public Chest chest;

            /// <summary>
            /// Spezialfelder (für Level benutzen)
            /// </summary>
            public Custom custom;

            /// <summary>
            /// Id der Textur
            /// </summary>
            public int textureID;

            /// <summary>
            /// Konstruktor eines Feldes. Übergibt die Daten
            /// </summary>
            /// <param name="typ">Typ des Feldes (z.B. Gras)</param>
            /// <param name="portal">Portal falls vorhanden (??)</param>
            /// <param name="npc">NPC falls vorhanden (??)</param>
            /// <param name="jumpRunPortal">JR-Portal falls vorhanden </param>
            /// <param name="textureID">Id der Textur</param>
            public Feld(Typ typ, Portal portal, NPC npc, JumpRunPortal jumpRunPortal, int textureID)
                : this(typ, portal, npc, jumpRunPortal, new Chest(), textureID) { }
            /// <summary>
            /// Konstruktor eines Feldes. Übergibt die Daten
            /// </summary>
            /// <param name="typ">Typ des Feldes (z.B. Gras)</param>
            /// <param name="portal">Portal falls vorhanden (??)</param>
            /// <param name="npc">NPC falls vorhanden (??)</param>
            /// <param name="jumpRunPortal">JR-Portal falls vorhanden </param>
            /// <param name="custom">Special-Feld !!Nur im Level laden (eine konventionelle Methode ist schon eingebaut)</param>
            /// <param name="textureID">Id der Textur</param>
            public Feld(Typ typ, Portal portal, NPC npc, JumpRunPortal jumpRunPortal, Chest chest, Custom custom, int textureID)
            {
                this.typ = typ;
                this.npc = npc;
                this.portal = portal;
                this.jrPort = jumpRunPortal;
                this.chest = chest;
                this.custom = custom;
                this.textureID = textureID;
            }
            /// <summary>
            /// Konstruktor eines Feldes. Übergibt die Daten
            /// </summary>
            /// <param name="typ">Typ des Feldes (z.B. Gras)</param>
            /// <param name="portal">Portal falls vorhanden (??)</param>
            /// <param name="npc">NPC falls vorhanden (??)</param>
            /// <param name="jumpRunPortal">JR-Portal falls vorhanden </param>
            /// <param name="chest">Truhe-Feld</param>
            /// <param name="textureID">Id der Textur</param>
            public Feld(Typ typ, Portal portal, NPC npc, JumpRunPortal jumpRunPortal, Chest chest, int textureID)
                : this(typ, portal, npc, jumpRunPortal, chest, new Custom(), textureID) { }
            public Feld(Typ typ, Chest chest, int textureID)
                : this(typ, new Portal(), new NPC(), new JumpRunPortal(), chest, textureID) { }
            public Feld(Typ typ, Custom custom, int textureID)
                : this(typ, new Portal(), new NPC(), new JumpRunPortal(), new Chest(), custom, textureID) { }
            public Feld(Typ typ, int textureID)
                : this(typ, new Portal(), new NPC(), new JumpRunPortal(), textureID) { }
            /// <summary>
            /// A random texture index is chosen from 0 up to the count for the type's name, so the
            /// same map looks different on each load.
            /// </summary>
            public Feld(Typ typ)
                : this(typ, DataRepository.rand.Next(0, Funktionen.GetTextureCountByName(typ.ToString()))) { }

            /// <summary>
            /// Struktur für ein Portal
            /// </summary>
            public struct Portal
            {
                /// <summary>
                /// Der Name der Map zu der das Portal geht
                /// </summary>
                public string mapName;

                /// <summary>
                /// Die X-Coordinate des Eintritts des Portals
                /// </summary>
                public int x;

                /// <summary>
                /// Die Y-Coordinate des Eintritts des Portals
                /// </summary>
                public int y;

                /// <summary>
                /// Konstruktor eines Blocks. Füllt den Block je nach Parameter
                /// </summary>
                /// <param name="x">X-Eintritt des Portals</param>
                /// <param name="y">Y-Eintritt des Portals</param>
                /// <param name="mapName">Map in der das Portal liegt</param>
                public Portal(int x, int y, string mapName)
                {
                    this.mapName = mapName;
                    this.x = x;
                    this.y = y;
                }
            }

            /// <summary>
            /// Daten eines NPCs
            /// </summary>
            public struct NPC
            {
                /// <summary>
                /// text
                /// </summary>
                public string textureName;

                /// <summary>
                /// Blickrichtung des NPCs (up <-> down etc..)
                /// </summary>
                public string direction;

                /// <summary>
                /// Text des NPCs
                /// </summary>
                public string text;

                public NPC(string textureName, string direction, string text)
                {
                    this.textureName = textureName;
                    this.direction = direction;
                    this.text = text;
                }
            }

            /// <summary>
            /// Struktur eines JumpRun-Portals
            /// </summary>
            public struct JumpRunPortal
            {
                /// <summary>
                /// Level des JumpRuns
                /// </summary>
                private string jumpRunMap;

                /// <summary>
                /// Endportal des JumpRuns
                /// </summary>
                private Portal finalPort;

                /// <summary>
                /// Konstruktor eines JumpRun-Portals
                /// </summary>
                /// <param name="finalPortal">Endportal des JumpRuns</param>
                /// <param name="jumpRunMap">Level des JumpRuns</param>
                public JumpRunPortal(Portal finalPortal, string jumpRunMap)
                {
                    this.finalPort = finalPortal;
                    this.jumpRunMap = jumpRunMap;
                }

                /// <summary>
                /// Returns level of the minigame
                /// </summary>
                public string JumpRunMap { get { return jumpRunMap; } }

                /// <summary>
                /// Returns final portal
                /// </summary>
                public Portal FinalPortal { get { return finalPort; } }
            }

            /// <summary>
            /// Struktur einer Schatztruhe
            /// </summary>
            public struct Chest
            {
                private IList<int> items;

                /// <summary>
                /// Gibt die Items in der Chest wieder
                /// </summary>
                public IList<int> Items { get { return items; } }


                private int gold;
                /// <summary>
                /// Konstruktor einer Truhe
                /// </summary>
                /// <param name="items">Items in der Chest</param>
                /// <param name="gold">Geld in der Chest</param>
                public Chest(IList<int> items, int gold, int id)
                {
                    this.items = items;
                    this.gold = gold;
                    this.id = id;
                }

                /// <summary>
                /// Gibt das Geld in der Chest wieder
                /// </summary>
                public int Gold { get { return gold; } }

                private int id;

                public int ID { get { return id; } }
            }

            /// <summary>
            /// Struktur eines Custom-Feldes
            /// </summary>
            public struct Custom
            {
                /// <summary>
                /// Enum für die Feld-Skript-Ausführung
                /// </summary>
                public enum ExecutionType
                {
                    /// <summary>
                    /// Das Skript wird ausgeführt wenn das Spielfeld angeklickt wird
                    /// </summary>
                    Click,

                    /// <summary>
                    /// Das Feld wird ausgeführt wenn der Char auf das Feld läuft
                    /// </summary>
                    WalkOn
                }

                /// <summary>
                /// Datei der Textur
                /// </summary>
                private string texName;

                /// <summary>
                /// Textur des Skripts
                /// </summary>
                public string Texture { get { return texName; } }

                /// <summary>
                /// Gibt an ob das Feld fest ist -> Nicht überlaufbar
                /// </summary>
                private bool solid;

                /// <summary>
                /// Gibt an ob das Feld solide ist - Man kann es nicht überlaufen
                /// </summary>
                public bool Solid { get { return solid; } }

                private string script;
                /// <summary>
                /// Skript des Custom-Feldes
                /// </summary>
                public string Script { get { return script; } }

                private ExecutionType exec;

                /// <summary>
                /// Gibt den Skript-Ausführungstyp wieder.
                /// </summary>
                public ExecutionType Execution { get { return exec; } }

                /// <summary>
                /// Konstruktor
                /// </summary>
                /// <param name="texture">Textur-Typ. Die verfügbaren Texturnamen lädt script/start.txt</param>
                /// <param name="solid">Fixiert das Feld</param>
                /// <param name="script">Skript</param>
                public Custom(string texture, bool solid, string script, ExecutionType execution, Color color)
                {
                    this.texName = texture;
                    this.script = script;
                    this.solid = solid;
                    this.exec = execution;
                    this.color = color;
                }

                private Color color;

                /// <summary>
                /// Liest die Color des Feldes für den Minimap aus
                /// </summary>
                public Color MinimapColor { get { return color; } }
            }

            /// <summary>
            /// Enum der Typen eines Feldes.
            /// </summary>
            public enum Typ
            {
                Haus,
                Baum,
                Gras,
                Boden,
                Mauer,
                NPC,
                Portal,
                JumpRunPortal,
                Chest,
                Custom
            }
        }

        private struct MapData
        {
            public string typ;
            public string data;

            public MapData(string typ, string data)
            {
                this.typ = typ;
                this.data = data;
            }
        }
        #endregion
    }
}
