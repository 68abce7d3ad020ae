/*
 * Holds the game's static helper functions, which all work on the shared state in DataRepository.
 * They cover level formulas for life, mana, level and attack cooldown, a damage roll, placeholder
 * substitution for display text, tile queries for walking and occupancy, texture loading and
 * lookup, and a small line-based script interpreter. Script lines pass through ExecScriptLine. It
 * fills the name-keyed texture lists that GetTextureByName later reads, moves the player, swaps
 * maps, grants gold and items, and can run further script files recursively. Script commands
 * register texture keys lower-cased and lookups lower-case the name, so texture names in scripts
 * match regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Tesneha
{
    public static class Funktionen
    {
        /// <summary>
        /// Gibt das Maximale Leben zu einem bestimmten Level wieder
        /// </summary>
        /// <param name="level">Level</param>
        /// <returns>Maximales Leben</returns>
        public static int GetMaxLifeByLevel(int level)
        {
            // Grows with the square of the level: level 0 gives 30, level 3 gives 3*3*5+30 = 75.
            return level * level * 5 + 30;
        }

        /// <summary>
        /// Gibt das Level zu einer bestimmten Erfahrung wieder.
        /// </summary>
        /// <param name="exp">gesamte Erfahrung</param>
        /// <returns>Level</returns>
        public static int GetLevelByExp(int exp)
        {
            // exp / 100 is integer division before the square root, so the level rises at 100,
            // 400, 900 and so on. For example, 250 gives 2, sqrt 1.41, truncated to 1, plus 1 =
            // level 2. Anything below 100 gives level 1.
            return Convert.ToInt32(Math.Truncate(Math.Sqrt(exp / 100))) + 1;
        }

        /// <summary>
        /// Gibt die maximale Magiepunkte zu einem Level wieder
        /// </summary>
        /// <param name="level">Level</param>
        /// <returns>Maximale Magiepunkte</returns>
        public static int GetMaxMPByLevel(int level)
        {
            // Same shape as the life formula with a factor of 1: level 0 gives 30, level 3 gives
            // 39.
            return level * level + 30;
        }

        /// <summary>
        /// Gibt die Angriffszeit zu einem bestimmten Skill wieder.
        /// </summary>
        /// <param name="skill">Anzahl der verteilten Skillpunkte</param>
        /// <returns>Abklingzeit der Attacke</returns>
        public static double GetAttackTimeoutBySkill(int skill)
        {
            // Falls as skill rises: 0 points give 2.0, 100 give 1.0, 300 give 0.5. ReplaceVars
            // compares this value against elapsed seconds.
            return 200.0 / (skill + 100.0);
        }

        /// <summary>
        /// Rolls each of the attackCount hits separately, adds strength for every hit that lands,
        /// then scales the sum by the level gap. For example, 3 landed hits of strength 5 give 15.
        /// Attacker level 4 against level 2 multiplies this by 2 to 30, attacker 2 against 5
        /// divides it by 3 to 5, and equal levels leave 15. An attackCount of 0 or less gives 0.
        /// </summary>
        public static int GetDamage(int attackCount, int strength, int attackerLevel, int defenserLevel)
        {
            int damage = 0;
            for (int i = 0; i < attackCount; i++)
            {
                // Next(0, 101) returns 0 to 100, so 90 of the 101 possible values land a hit and 0
                // to 10 miss.
                if (DataRepository.rand.Next(0, 101) > 10)
                    damage += strength;
            }

            if (attackerLevel > defenserLevel)
            {
                damage *= attackerLevel - defenserLevel;
            }
            else if (attackerLevel < defenserLevel)
            {
                // Integer division, so a large gap can reduce small damage to 0. The gap is never
                // zero here because equal levels skip both branches.
                damage /= Math.Abs(attackerLevel - defenserLevel);
            }
            return damage;
        }

        /// <summary>
        /// Ersetzt Variablen in einem String zu einem String
        /// </summary>
        /// <param name="input">Eingabe mit den zu ersetzenden Variablen</param>
        /// <returns>Ausgabe mit ersetzten Variablen</returns>
        public static string ReplaceVars(string input)
        {
            // Longer names such as %maxmp% survive the earlier %mp% pass because the percent sign
            // must directly precede the short name. %name% is inserted as is, the other values
            // through ToString.
            input = input.Replace("%mp%", DataRepository.player.Magiepunkte.ToString())
                .Replace("%maxmp%", GetMaxMPByLevel(DataRepository.player.Level).ToString())
                .Replace("%leben%", DataRepository.player.Leben.ToString())
                .Replace("%maxleben%", GetMaxLifeByLevel(DataRepository.player.Level).ToString())
                .Replace("%gold%", DataRepository.player.Gold.ToString())
                .Replace("%exp%", DataRepository.player.EXP.ToString())
                .Replace("%level%", DataRepository.player.Level.ToString())
                .Replace("%name%", DataRepository.player.Name)
                .Replace("%skill%", DataRepository.player.SkillPoints.ToString());

            // Built only when the placeholder is present, since it walks the equipped items.
            if (input.Contains("%waffen%"))
            {
                string waffen = "";
                // Any exception while building the list, for example from an item lookup, falls
                // back to the same text as an empty list.
                try
                {
                    if (DataRepository.ausgerüsteteItems.Count == 0)
                    {
                        waffen = "Keine Waffen ausgerüstet!";
                    }
                    else
                    {
                        // Each equipped ID is looked up in Items and its name is followed by a
                        // newline. The last newline is cut below, so two items give "A\nB".
                        foreach (int item in DataRepository.ausgerüsteteItems)
                        {
                            waffen += Items.GetItemByID(item).Name;
                            waffen += '\n';
                        }
                        waffen = waffen.Substring(0, waffen.Length - 1);
                    }
                }
                catch { waffen = "Keine Waffen ausgerüstet!"; }
                input = input.Replace("%waffen%", waffen);
            }
            if (input.Contains("%atktime%"))
            {
                // Remaining cooldown in seconds: the timeout minus the time since the last attack.
                // With a 2.0 timeout and 0.7 seconds elapsed this is 1.3.
                double time = DataRepository.player.AttackTimeout - (DateTime.Now - DataRepository.player.lastAttackingTime).TotalSeconds;
                time = Math.Round(time, 1);
                // Negative remainders show as 0, exactly 1 uses the singular, and other values are
                // concatenated as formatted by the current culture.
                input = input.Replace("%atktime%", time < 0 ? "0 Sekunden" : time == 1 ? "1 Sekunde" : time + " Sekunden");
            }
            return input;
        }

        
        /// <summary>
        /// Gibt die X-Koordinate wieder, auf der der Spieler steht
        /// </summary>
        /// <returns>X-Koordinate</returns>
        public static int GetMiddleX()
        {
            // Converts the player's pixel position to a tile column by integer division, so any X
            // from 0 up to FIELDSIZE-1 maps to 0.
            return DataRepository.player.X/DataRepository.FIELDSIZE;
        }
        /// <summary>
        /// Gibt die Y-Koordinate wieder, auf dem der Spieler steht
        /// </summary>
        /// <returns>Y-Koordinate</returns>
        public static int GetMiddleY()
        {
            // Same pixel-to-tile conversion for the row.
            return DataRepository.player.Y/DataRepository.FIELDSIZE;
        }

        /// <summary>
        /// Gibt einen neuen Spielstand wieder
        /// </summary>
        public static DataRepository.Player NewPlayer
        {
            // Each read builds a fresh player object, so callers never share one through this
            // property.
            get {
                DataRepository.Player p = new DataRepository.Player();
                p.Gold = 100;
                // Starts at level 0 with life and mana at their level-0 maximum of 30 each, 100
                // gold, and item 0 added after the item list is initialised.
                p.Level = 0;
                p.Leben = GetMaxLifeByLevel(0);
                p.Magiepunkte = GetMaxMPByLevel(0);
                p.X = 0;
                p.Y = 0;
                p.EXP = 0;
                p.InitializeItems();
                p.AddItem(0);
                p.InitializeOpenChests();
                return p;
            }

        }

        public static bool IsButtonClicked(this MouseState m)
        {
            // True while any of the five mouse buttons is held, not only on the frame it goes
            // down.
            return m.LeftButton == ButtonState.Pressed || m.MiddleButton == ButtonState.Pressed || m.RightButton == ButtonState.Pressed || m.XButton1 == ButtonState.Pressed || m.XButton2 == ButtonState.Pressed;
        }
        public static bool HasMoved(this MouseState m, MouseState b)
        {
            // Compares positions only, so a change in button state alone counts as no movement.
            return m.X != b.X || m.Y != b.Y;
        }
        /// <summary>
        /// Uses object.Equals, so boxed values such as ints match by value. Returns -1 when no
        /// element matches, including for an empty array.
        /// </summary>
        public static int IndexOf(this Array array, object value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (object.Equals(array.GetValue(i), value))
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool IsEntityAt(int x, int y)
        {
            // The player is stored in pixels and converted to tiles, while entity positions are
            // cast to int and compared as tile coordinates directly.
            if (x == DataRepository.player.X / DataRepository.FIELDSIZE && y == DataRepository.player.Y / DataRepository.FIELDSIZE)
                return true;

            foreach (Einheit e in DataRepository.einheiten)
            {
                if ((int)e.X == x && (int)e.Y == y)
                    return true;
            }
            return false;
        }

        public static bool CanWalkOn(int x, int y)
        {
            // Only custom fields can block by being solid. Every other field type is walkable when
            // no player or entity stands on it.
            if(DataRepository.level[x,y].typ == Level.Feld.Typ.Custom)
            {
                Level.Feld.Custom custom = DataRepository.level[x, y].custom;

                if (custom.Solid)
                {
                    return false;
                }
            }
            return !IsEntityAt(x, y);
        }

        public static bool IsFieldClear(int x, int y)
        {
            // Stricter than CanWalkOn: only grass and floor fields count, and they must also be
            // unoccupied.
            if (DataRepository.level[x, y].typ != Level.Feld.Typ.Gras && DataRepository.level[x, y].typ != Level.Feld.Typ.Boden)
                return false;
            return !IsEntityAt(x, y);
        }

        public static Texture2D GetTextureByName(string textureName)
        {
            // Defaults to the first texture registered under the name.
            return GetTextureByName(textureName, 0);
        }
        public static Texture2D GetTextureByName(string textureName, int textureID)
        {
            // Looked up lower-cased, matching the lower-cased keys the script commands register.
            // An unknown name yields the white texture instead of failing.
            if (DataRepository.textures.ContainsKey(textureName.ToLower()))
            {
                IList<Texture2D> t = DataRepository.textures[textureName.ToLower()];
                return t[textureID];
            }
            else
            {
                return DataRepository.white;
            }
        }

        /// <summary>
        /// 0 for an unknown name, otherwise how many textures were added under it.
        /// </summary>
        public static int GetTextureCountByName(string textureName)
        {
            if (DataRepository.textures.ContainsKey(textureName.ToLower()))
            {
                return DataRepository.textures[textureName.ToLower()].Count;
            }
            else
            {
                return 0;
            }
        }

        public static Texture2D LoadTextureFromFile(string file, GraphicsDevice device)
        {
            // The path is BaseDir + "Content/" + name + ".png", so "player" reads
            // Content/player.png under the base directory.
            if (File.Exists(DataRepository.Directories.BaseDir + "Content/" + file + ".png"))
            {
                // The stream is not disposed here. A missing file falls back to Content/white.png,
                // and if that is missing too the recursion never ends.
                return Texture2D.FromStream(device, new FileStream(DataRepository.Directories.BaseDir + "Content/" + file + ".png", FileMode.Open, FileAccess.Read));
            }
            else
            {
                return LoadTextureFromFile("white", device);
            }
        }

        public static void AddTexture(Texture2D texture, string key)
        {
            // Repeated keys append, so one name can hold several textures addressed by index in
            // GetTextureByName. The key is stored exactly as given.
            if (DataRepository.textures.ContainsKey(key))
            {
                DataRepository.textures[key].Add(texture);
            }
            else
            {
                DataRepository.textures.Add(key, new List<Texture2D> { texture });
            }
        }
        public static void AddItemTexture(Texture2D texture, int itemId)
        {
            // Unlike AddTexture, an item keeps only one texture, and a later one replaces the
            // earlier.
            if (DataRepository.itemTextures.ContainsKey(itemId))
            {
                DataRepository.itemTextures[itemId] = texture;
            }
            else
            {
                DataRepository.itemTextures.Add(itemId, texture);
            }
        }

        /// <summary>
        /// Interprets one script command by its prefix, cutting fixed-length heads and tails
        /// instead of parsing. A line that matches no prefix, including an empty one, does nothing.
        /// Arguments must use the exact spacing of the examples below, because the cut lengths
        /// assume it.
        /// </summary>
        public static void ExecScriptLine(string line, GraphicsDevice device)
        {
            // Comment lines are skipped before any prefix check.
            if (line.StartsWith("//"))
            { }
            else if (line.StartsWith("LoadTex"))
            {
                // Cuts the 9-character head LoadTex(" and the closing "), so LoadTex("player")
                // leaves player, used as both file and key. LoadTex("hero","player") leaves
                // hero","player. The key is the text before the first quote, hero, and the file is
                // the part after the comma with its quote dropped, player.
                line = line.Substring(9);
                line = line.Substring(0, line.Length - 2);
                if (line.Contains(","))
                    AddTexture(LoadTextureFromFile(line.Split(',')[1].Substring(1), device), line.Substring(0, line.IndexOf("\"")).ToLower());
                else
                    AddTexture(LoadTextureFromFile(line, device), line.ToLower());
            }
            else if (line.StartsWith("ItemTex"))
            {
                // Cuts ItemTex( and the closing "), so ItemTex(3,"sword") leaves 3,"sword. The ID
                // comes before the comma, and the file name starts two characters after it, past
                // the quote.
                line = line.Substring(8);
                line = line.Substring(0, line.Length - 2);
                int itemId = int.Parse(line.Substring(0, line.IndexOf(',')));
                AddItemTexture(LoadTextureFromFile(line.Substring(line.IndexOf(',') + 2), device), itemId);
            }
            else if (line.StartsWith("Exec"))
            {
                // Exec("intro") runs ScriptDir + intro.txt line by line through this same method,
                // so scripts can nest.
                line = line.Substring(6);
                line = line.Substring(0, line.Length - 2);
                ExecScriptFile(DataRepository.Directories.ScriptDir + line + ".txt", device);
            }
            else if (line.StartsWith("SetPlayerPos"))
            {
                // Takes no quotes: SetPlayerPos(3,4) leaves 3,4, given in tiles and stored in
                // pixels as 3*FIELDSIZE and 4*FIELDSIZE.
                line = line.Substring(13);
                line = line.Substring(0, line.Length - 1);
                string[] xy = line.Split(',');
                DataRepository.player.X = int.Parse(xy[0]) * DataRepository.FIELDSIZE;
                DataRepository.player.Y = int.Parse(xy[1]) * DataRepository.FIELDSIZE;
            }
            else if (line.StartsWith("SetMap"))
            {
                // SetMap("startmap") records the map name, loads it into the level and clears all
                // entities of the previous map.
                line = line.Substring(8);
                line = line.Substring(0, line.Length - 2);
                DataRepository.currentMapName = line;
                DataRepository.level.Load(line);
                DataRepository.einheiten.Clear();
            }
            else if (line.StartsWith("AddGold"))
            {
                line = line.Substring(8);
                line = line.Substring(0, line.Length - 1);
                // AddGold(50) adds 50, and a non-number throws from int.Parse.
                DataRepository.player.Gold += int.Parse(line);
            }
            else if (line.StartsWith("AddItem"))
            {
                line =line.Substring(8);
                line = line.Substring(0, line.Length - 1);
                // A quoted argument such as AddItem("Name") is resolved by item name, while a bare
                // one such as AddItem(2) is taken as the item ID.
                if (line[0] == '"' && line[line.Length - 1] == '"')
                {
                    DataRepository.player.AddItem(Items.GetItemByName(line.Substring(1,line.Length - 2)));
                }
                else
                {
                    DataRepository.player.AddItem(int.Parse(line));
                }
            }
            else if (line.StartsWith("AddBlock"))
            {
                line = line.Substring(9);
                line = line.Substring(0, line.Length - 1);
                // AddBlock("a","b",5,7) splits on commas into four parts. Both quoted parts lose
                // their quotes and are passed in swapped order, second before first, followed by
                // the two numbers.
                string[] block = line.Split(',');
                DataRepository.level.AddBlock(block[1].Substring(1,block[1].Length -2), block[0].Substring(1,block[0].Length - 2), int.Parse(block[2]), int.Parse(block[3]));
            }
            else if(line.StartsWith("Text"))
            {
                // Text("Hallo") raises a text request carrying Hallo, and the text is passed on
                // without placeholder replacement.
                line = line.Substring(6);
                line = line.Substring(0, line.Length - 2);
                Events.RaiseOnTextRequestEvent(new Events.TextRequestEventArgs(line));
            }
        }

        public static void ExecScript(string script, GraphicsDevice device)
        {
            // Splits on CRLF and on newline, so no line keeps a carriage return that would break
            // the fixed end cuts.
            string[] lines = script.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (string line in lines)
            {
                ExecScriptLine(line, device);
            }
        }

        public static void ExecScriptFile(string scriptFilePath, GraphicsDevice device)
        {
            // Reads with the system's default encoding. ReadLine drops line ends, so each command
            // arrives without them, and the reader is disposed at end of file or when a command
            // throws.
            using (StreamReader sr = new StreamReader(scriptFilePath, Encoding.Default))
            {
                while(!sr.EndOfStream)
                {
                    ExecScriptLine(sr.ReadLine(), device);
                }
            }
        }
    }
}
