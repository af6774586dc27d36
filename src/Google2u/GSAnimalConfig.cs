/*
 * Keeps a fixed table of 23 animal rows, each built from a name and two more string values, and
 * serves them from one lazily created instance. Lookups go from a rowIds value or a name string to
 * an integer position in Rows. The enum, rowNames and the constructor's Add calls must therefore
 * keep the same order. A name that fails to parse is logged with Debug.LogError and yields null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Google2u
{
    // Enumeration for GSAnimalConfig
    public sealed class GSAnimalConfig : IGoogle2uDB {

        /// <summary>
        /// Mirrors rowIds entry for entry, and its order must match both the enum and the
        /// constructor.
        /// </summary>
        public string[] rowNames = { "Tiger", "Panda", "Penguin", "Beatbuddy", "Dino", "Giraffe", "Gazelle", "Kangaroo", "Parrot", "Elephant", "Koala", "Chameleon", "Lion", "Icebear", "Turtle", "Hippo", "Flamingo", "AntEater", "Seal", "Toucan", "Peacock", "Rhino", "Reindeer" };
        /// <summary>
        /// Values run from 0 to 22 in declaration order and are used as list indexes, so Giraffe
        /// (5) selects the row created with "Giraffe","Epic","4". A new member needs an Add at the
        /// same position in the constructor.
        /// </summary>
        public enum rowIds {
            Tiger,
            Panda,
            Penguin,
            Beatbuddy,
            Dino,
            Giraffe,
            Gazelle,
            Kangaroo,
            Parrot,
            Elephant,
            Koala,
            Chameleon,
            Lion,
            Icebear,
            Turtle,
            Hippo,
            Flamingo,
            AntEater,
            Seal,
            Toucan,
            Peacock,
            Rhino,
            Reindeer
        };
        /// <summary>
        /// Public and mutable. Any change to its order or length breaks the enum-to-index mapping
        /// that every lookup relies on.
        /// </summary>
        public List<GSAnimalConfigRow> Rows = new List<GSAnimalConfigRow>();
        /// <summary>
        /// Runs once through the holder class. The third argument is not in increasing order across
        /// rows (Peacock has "19" after Toucan's "69"), so nothing should assume the table is
        /// sorted by it.
        /// </summary>
        private GSAnimalConfig() {
            Rows.Add(new GSAnimalConfigRow("Tiger","Normal","0"));
            Rows.Add(new GSAnimalConfigRow("Panda","Normal","0"));
            Rows.Add(new GSAnimalConfigRow("Penguin","Rare","0"));
            Rows.Add(new GSAnimalConfigRow("Beatbuddy","Legendary","0"));
            Rows.Add(new GSAnimalConfigRow("Dino","Legendary","0"));
            Rows.Add(new GSAnimalConfigRow("Giraffe","Epic","4"));
            Rows.Add(new GSAnimalConfigRow("Gazelle","Normal","6"));
            Rows.Add(new GSAnimalConfigRow("Kangaroo","Rare","9"));
            Rows.Add(new GSAnimalConfigRow("Parrot","Epic","14"));
            Rows.Add(new GSAnimalConfigRow("Elephant","Exclusive","0"));
            Rows.Add(new GSAnimalConfigRow("Koala","Rare","24"));
            Rows.Add(new GSAnimalConfigRow("Chameleon","Epic","29"));
            Rows.Add(new GSAnimalConfigRow("Lion","Normal","34"));
            Rows.Add(new GSAnimalConfigRow("Icebear","Rare","39"));
            Rows.Add(new GSAnimalConfigRow("Turtle","Epic","44"));
            Rows.Add(new GSAnimalConfigRow("Hippo","Normal","49"));
            Rows.Add(new GSAnimalConfigRow("Flamingo","Rare","54"));
            Rows.Add(new GSAnimalConfigRow("AntEater","Epic","59"));
            Rows.Add(new GSAnimalConfigRow("Seal","Rare","64"));
            Rows.Add(new GSAnimalConfigRow("Toucan","Epic","69"));
            Rows.Add(new GSAnimalConfigRow("Peacock","Normal","19"));
            Rows.Add(new GSAnimalConfigRow("Rhino","Rare","74"));
            Rows.Add(new GSAnimalConfigRow("Reindeer","Exclusive","0"));
        }

        /// <summary>
        /// Lazy holder. The explicit static constructor delays creating the instance until Instance
        /// is first read, and type initialisation runs only once.
        /// </summary>
        class NestedGSAnimalConfig {
            static NestedGSAnimalConfig() { }
            internal static readonly GSAnimalConfig instance = new GSAnimalConfig();
        }
        public static GSAnimalConfig Instance {
            get {
                return NestedGSAnimalConfig.instance;
            }
        }

        /// <summary>
        /// Name lookup is exact and case-sensitive: "Lion" parses to 12 and returns Rows[12]. Any
        /// ArgumentException is logged and turned into a null result. That includes the ones raised
        /// for null, an empty string, or a numeric string past the end of the list.
        /// </summary>
        public IGoogle2uRow GetGenRow(string in_RowString) {
            IGoogle2uRow row = null;
            try {
                row = Rows[(int)Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (ArgumentException) {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
                return row;
            }
            return row;
        }
        /// <summary>
        /// Direct index lookup with no parsing, so it cannot fail on spelling.
        /// </summary>
        public IGoogle2uRow GetGenRow(rowIds in_RowID) {
            IGoogle2uRow row = null;
            try {
                row = Rows[(int)in_RowID];
            }
            catch (KeyNotFoundException e) {
                Debug.LogError(in_RowID + " not found: " + e.Message);
                return row;
            }
            return row;
        }
        /// <summary>
        /// Typed variant of the enum lookup above, returning GSAnimalConfigRow.
        /// </summary>
        public GSAnimalConfigRow GetRow(rowIds in_RowID) {
            GSAnimalConfigRow row = null;
            try {
                row = Rows[(int)in_RowID];
            }
            catch (KeyNotFoundException e) {
                Debug.LogError(in_RowID + " not found: " + e.Message);
                return row;
            }
            return row;
        }
        /// <summary>
        /// Typed variant of the string lookup, returning null for names that are not rowIds
        /// members.
        /// </summary>
        public GSAnimalConfigRow GetRow(string in_RowString) {
            GSAnimalConfigRow row = null;
            try {
                row = Rows[(int)Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (ArgumentException) {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
                return row;
            }
            return row;
        }
    }
}
