using System;
using System.Collections.Generic;

namespace Tesneha
{
    /// <summary>
    /// Eine gegnerische Einheit auf der Map. A value type: callers copy it out of
    /// DataRepository.einheiten and write it back by index.
    /// </summary>
    public struct Einheit
    {
        /// <summary>
        /// Eine Attacke einer Einheit oder Waffe
        /// </summary>
        public struct Attacke
        {
            /// <summary>
            /// Normal hits one unit in range; Rundattacke hits every unit around the player; a
            /// Zauber with Strength 0 or less heals the player.
            /// </summary>
            public enum Typ { Normal, Rundattacke, Zauber }

            Typ _type;
            int _strength;
            int _attackCount;
            int _magiepunkte;
            int _reichweite;

            public Attacke(Typ type, int strength, int attackCount, int magiepunkte, int reichweite)
            {
                _type = type;
                _strength = strength;
                _attackCount = attackCount;
                _magiepunkte = magiepunkte;
                _reichweite = reichweite;
            }

            public Typ Type { get { return _type; } }

            /// <summary>
            /// Schaden pro Treffer
            /// </summary>
            public int Strength { get { return _strength; } }

            /// <summary>
            /// Anzahl der Treffer pro Angriff
            /// </summary>
            public int AttackCount { get { return _attackCount; } }

            /// <summary>
            /// Kosten an Magiepunkten
            /// </summary>
            public int Magiepunkte { get { return _magiepunkte; } }

            /// <summary>
            /// Reichweite in Feldern
            /// </summary>
            public int Reichweite { get { return _reichweite; } }

            public static bool operator ==(Attacke a, Attacke b)
            {
                return a._type == b._type && a._strength == b._strength && a._attackCount == b._attackCount
                    && a._magiepunkte == b._magiepunkte && a._reichweite == b._reichweite;
            }

            public static bool operator !=(Attacke a, Attacke b)
            {
                return !(a == b);
            }
        }

        int _id;
        string _name;
        int _level;
        double _x;
        double _y;
        int _leben;
        int _gold;
        int _exp;
        int _skill;
        IList<Attacke> _attacken;

        public DateTime lastAttackTime;

        /// <summary>
        /// Life starts at the level's maximum; the position is in fields.
        /// </summary>
        public Einheit(int id, string name, int level, double x, double y, IList<Attacke> attacken, int gold, int exp, int skill)
        {
            _id = id;
            _name = name;
            _level = level;
            _x = x;
            _y = y;
            _leben = Funktionen.GetMaxLifeByLevel(level);
            _attacken = attacken;
            _gold = gold;
            _exp = exp;
            _skill = skill;
            lastAttackTime = DateTime.Now;
        }

        public int ID { get { return _id; } }

        /// <summary>
        /// Name der Einheit und ihrer Textur
        /// </summary>
        public string Name { get { return _name; } }

        public int Level { get { return _level; } }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public int Leben
        {
            get { return _leben; }
            set { _leben = value; }
        }

        /// <summary>
        /// Gold, EXP and Skill go to the player who defeats the unit.
        /// </summary>
        public int Gold { get { return _gold; } }

        public int EXP { get { return _exp; } }

        public int Skill { get { return _skill; } }

        public IList<Attacke> Attacken { get { return _attacken; } }
    }

    /// <summary>
    /// Die Vorlagen der Gegner, von denen jeder Spawn kopiert wird
    /// </summary>
    public static class Einheiten
    {
        public static IList<Einheit> einheiten = new List<Einheit>();
    }
}
