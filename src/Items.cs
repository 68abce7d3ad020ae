/*
 * Keeps a registry of the game's items and defines the two kinds it knows, weapons and other
 * items, both behind the IItem interface. Items enter the registry through AddItem and are found
 * again by linear scans, by ID or by name; the player's inventory stores only IDs and resolves
 * them here. Every item reads its texture from DataRepository.itemTextures under its own ID.
 * Weapons compare by name and stats, not by ID or price.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tesneha
{
    public class Items
    {
        public enum Itemtyp { Waffe, Sonstige }

        public interface IItem
        {
            string Name { get; }
            Itemtyp Typ { get; }
            int Price { get; }
            int ID { get; }
            Texture2D Texture { get; }
        }

        public class Waffe : IItem
        {
            /// <summary>
            /// Another item type or null is never equal to a weapon.
            /// </summary>
            public override bool Equals(object obj)
            {
                // The cast hands the comparison to the == operator below, so two separately built
                // weapons with the same name and stats count as equal.
                if (obj is Items.Waffe && this == (Items.Waffe)obj)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Equal weapons have equal names, so they hash alike in dictionaries.
            /// </summary>
            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }
            
            public enum Waffentyp { OneUse, HiddenUse, MultipleUse }

            string _name;
            int _leben;
            int _level;
            Einheit.Attacke _attacke;
            Items.Waffe.Waffentyp _typ;
            int _gold;
            int _id;

            /// <summary>
            /// The first two constructors both begin with an int, and the compiler tells them apart
            /// by whether the weapon type or the name comes second. Swapping those two arguments
            /// therefore selects the other constructor, which stores the int as level instead of
            /// life or the reverse. Fields a constructor does not take start at zero, and the
            /// attack is a newly constructed Einheit.Attacke.
            /// </summary>
            public Waffe(int leben, Items.Waffe.Waffentyp typ, string name, int gold, int id)
            {
                _leben = leben;
                _level = 0;
                _attacke = new Einheit.Attacke();
                _typ = typ;
                _name = name;
                _gold = gold;
                _id = id;
            }

            public Waffe(int level, string name, Items.Waffe.Waffentyp typ, int gold, int id)
            {
                this._leben = 0;
                this._level = level;
                this._attacke = new Einheit.Attacke();
                this._typ = typ;
                this._name = name;
                _gold = gold;
                _id = id;
            }

            public Waffe(Einheit.Attacke attacke, Items.Waffe.Waffentyp typ, string name, int gold, int id)
            {
                this._leben = 0;
                this._level = 0;
                this._attacke = attacke;
                this._typ = typ;
                this._name = name;
                _gold = gold;
                _id = id;
            }

            public int Leben
            {
                get { return _leben; }
            }

            public int Level
            {
                get { return _level; }
            }

            public Items.Waffe.Waffentyp Angriffstyp
            {
                get { return _typ; }
            }

            public Items.Itemtyp Typ
            {
                get { return Itemtyp.Waffe; }
            }

            public Einheit.Attacke Attacke
            {
                get { return _attacke; }
            }

            public string Name
            {
                get { return _name; }
            }

            public int Price
            {
                get { return _gold; }
            }

            /// <summary>
            /// Compares values, not IDs or prices. Null equals only null.
            /// </summary>
            public static bool operator ==(Waffe a, Waffe b)
            {
                // Casting to object compares references, which avoids a recursive call into this
                // same operator.
                if ((object)a == null || (object)b == null)
                    return (object)a == (object)b;
                if (a.Name == b.Name
                    && a.Angriffstyp == b.Angriffstyp
                    && a.Level == b.Level
                    && a.Leben == b.Leben
                    && a.Attacke == b.Attacke)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public static bool operator !=(Waffe a, Waffe b)
            {
                // Defined as the negation of ==, so the two operators always agree.
                if (a == b)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public int ID
            {
                get { return _id; }
            }

            public Texture2D Texture
            {
                // The lookup runs on each read; an ID with no entry in itemTextures throws
                // KeyNotFoundException.
                get { return DataRepository.itemTextures[ID]; }
            }
        }

        public class Sonstige : IItem
        {
            string name;
            int price;
            int id;

            public Itemtyp Typ
            {
                get { return Itemtyp.Sonstige; }
            }

            public string Name
            {
                get { return name; }
            }

            public int Price
            {
                get { return price; }
            }

            public int ID
            {
                get { return id; }
            }

            public Texture2D Texture
            {
                get { return DataRepository.itemTextures[this.ID]; }
            }

            public Sonstige(string name, int price, int id)
            {
                this.name = name;
                this.price = price;
                this.id = id;
            }
        }

        /// <summary>
        /// All callers share this list, and only AddItem fills it. Nothing checks for duplicate IDs
        /// or names, so each lookup returns the first match.
        /// </summary>
        static IList<IItem> _items = new List<IItem>();
        public static IItem GetItemByID(int id)
        {
            // A negative ID throws ArgumentOutOfRangeException, while a non-negative ID with no
            // registered item throws ArgumentException, so callers can tell the two cases apart.
            if (id >= 0)
            {
                foreach (IItem item in _items)
                {
                    if (item.ID == id)
                        return item;
                }
                throw new ArgumentException();
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unlike GetItemByID, a miss returns null instead of throwing; names must match exactly,
        /// including case.
        /// </summary>
        public static IItem GetItemByName(string name)
        {
            foreach (IItem item in _items)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public static int GetIDOfItem(IItem item)
        {
            return item.ID;
        }

        /// <summary>
        /// Registration must happen before any ID is resolved, because the lookups see only
        /// registered items.
        /// </summary>
        public static void AddItem(IItem item)
        {
            _items.Add(item);
        }
    }
}
