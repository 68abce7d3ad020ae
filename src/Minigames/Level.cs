/*
 * Loads minigame levels from zip archives and exposes each as a grid of typed fields. Load
 * extracts the archive named after the level, parses the extracted text file into the grid and
 * then deletes that file; Unload only clears the loaded flag. The grid is stored as felder[x, y].
 * Both the indexer and the windowed Felder view refuse access until a level is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ionic.Zip;

namespace Tesneha.Minigames
{
    class Level
    {
        string levelName;
        string levelDir;
        int levelHeight;
        int levelWidth;
        Feld[,] felder;

        int xStart;
        int yStart;

        bool loaded;

        public string LevelName
        {
            get { return levelName; }
        }

        public struct Feld
        {
            Feldtyp typ;
            /// <summary>
            /// IsNull is set only on the stone padding that Felder returns outside the level; a
            /// default Feld is Air with IsNull false.
            /// </summary>
            bool isNull;

            public Feldtyp Typ
            {
                get { return typ; }
            }

            public bool IsNull
            {
                get { return isNull; }
            }

            public Feld(Feldtyp typ, bool isNull)
            {
                this.typ = typ;
                this.isNull = isNull;
            }
        }

        public Feld this[int x, int y]
        {
            get
            {
                if (!loaded)
                    throw new Exception();

                // Coordinates outside the grid throw ArgumentOutOfRangeException. Any access
                // before Load or after Unload also throws, even though the array itself is kept.
                if (x < felder.GetLength(0)
                    && y < felder.GetLength(1)
                    && x >= 0
                    && y >= 0)
                {
                    return felder[x, y];
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int StartX
        {
            get { return xStart; }
        }

        public int StartY
        {
            get { return yStart; }
        }

        public bool Loaded
        {
            get { return loaded; }
        }

        public int LevelHeight
        {
            get { return levelHeight; }
        }

        public enum Feldtyp
        {
            Air = 0, Dirt = 1, Stone = 2, Final = 3,
            RBlock = 4, BBlock = 5, GBlock = 6,
            RSwitch = 7, BSwitch = 8, GSwitch = 9
        }

        public Feld[,] Felder(int playerFieldX, int width, int playerFieldY, int height)
        {
            Feld[,] felds = new Feld[width, height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // The window's top-left corner lies width/2 columns left of and height/2 rows
                    // above the given field, using integer division. Field (10, 8) with a 12 by 15
                    // window covers columns 4 to 15 and rows 1 to 15.
                    int locX = playerFieldX - width / 2 + x;
                    int locY = playerFieldY - height / 2 + y;

                    // Cells beyond the level come back as stone marked IsNull, so the window is
                    // always full size.
                    if (locX < 0 || locY < 0 || locX >= levelWidth || locY >= this.levelHeight)
                        felds[x, y] = new Feld(Feldtyp.Stone, true);
                    else
                        felds[x, y] = this[locX, locY];
                }
            }

            return felds;
        }

        public Feld[,] Felder()
        {
            // Returns the grid array itself, with no loaded check.
            return felder;
        }

        public Level(string levelDir)
        {
            this.levelDir = levelDir;

            this.loaded = false;
        }

        public void Load(string levelName)
        {
            this.levelName = levelName;

            // The archive sits in this level set's folder under LevelDir, named after the level
            // with a .lvl extension, and must hold the level's .txt file, which is extracted
            // beside it.
            string path = DataRepository.Directories.LevelDir + levelDir + levelName;

            using (ZipFile zfile = new ZipFile(path + ".lvl"))
                zfile.ExtractAll(DataRepository.Directories.LevelDir + levelDir);

            StreamReader reader = new StreamReader(path + ".txt");

            string firstLine = reader.ReadLine();

            // The first line gives width and height separated by a semicolon, so "40;12" means 40
            // columns and 12 rows.
            this.levelWidth = int.Parse(firstLine.Substring(0, firstLine.IndexOf(';')));
            this.levelHeight = int.Parse(firstLine.Substring(firstLine.IndexOf(';') + 1));

            felder = new Level.Feld[levelWidth, levelHeight];

            IList<IList<Feld>> zfelder = new List<IList<Feld>>();

            for (int y = 0; y < levelHeight; y++)
            {
                IList<Feld> yfelder = new List<Feld>();

                string line = reader.ReadLine();
                // Short rows are padded with spaces, which become air, and characters beyond the
                // width are parsed but dropped by the copy below. For width 5, the row "SS" yields
                // stone, stone and three air fields.
                line = line.PadRight(levelWidth, ' ');

                foreach (char c in line)
                {
                    switch (c)
                    {
                        case 'R':
                            yfelder.Add(new Feld(Feldtyp.RBlock, false));
                            break;
                        case 'B':
                            yfelder.Add(new Feld(Feldtyp.BBlock, false));
                            break;
                        case 'G':
                            yfelder.Add(new Feld(Feldtyp.GBlock, false));
                            break;
                        case 'r':
                            yfelder.Add(new Feld(Feldtyp.RSwitch, false));
                            break;
                        case 'b':
                            yfelder.Add(new Feld(Feldtyp.BSwitch, false));
                            break;
                        case 'g':
                            yfelder.Add(new Feld(Feldtyp.GSwitch, false));
                            break;
                        case 'E':
                            yfelder.Add(new Feld(Feldtyp.Dirt, false));
                            break;
                        case 'S':
                            yfelder.Add(new Feld(Feldtyp.Stone, false));
                            break;
                        case '*':
                            // The start marker records its column and the row above it, so a
                            // marker at column 4 of row 10 gives start (4, 9). The marker's own
                            // field is air, and a later marker overrides an earlier one.
                            xStart = yfelder.Count;
                            yStart = y - 1;
                            yfelder.Add(new Feld(Feldtyp.Air, false));
                            break;
                        case 'F':
                            yfelder.Add(new Feld(Feldtyp.Final, false));
                            break;
                        default:
                            yfelder.Add(new Feld(Feldtyp.Air, false));
                            break;
                    }
                }

                zfelder.Add(yfelder);
            }

            reader.Close();
            reader.Dispose();
            // Only the archive remains after this, so each Load parses a freshly extracted copy.
            File.Delete(path + ".txt");

            for (int x = 0; x < this.levelWidth; x++)
            {
                for (int y = 0; y < this.levelHeight; y++)
                {
                    // Rows were read as lists of columns; this loop transposes them into the
                    // x-first array.
                    felder[x, y] = zfelder[y][x];
                }
            }

            this.loaded = true;
        }

        public void Unload()
        {
            // The grid and start position are kept, but the indexer and the windowed view stop
            // working until the next Load.
            this.loaded = false;
        }
    }
}
