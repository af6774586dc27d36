/*
 * Holds a fixed table of named achievement rows, built once in a private constructor and served
 * through a single lazily created Instance. A caller can address a row by a rowIds value or by its
 * name as a string. Both routes become an integer position in Rows, so the enum, the rowNames
 * array and the constructor's Add order must list entries identically. A name that fails to parse
 * is logged through Debug.LogError and answered with null instead of an exception. GetGenRow
 * returns rows as IGoogle2uRow, and GetRow returns the concrete GSAchievementConfigRow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Google2u
{
    // Enumeration for GSAchievementConfig
    public sealed class GSAchievementConfig : IGoogle2uDB {

        /// <summary>
        /// Lists the same names in the same order as rowIds, so position i here names the row at
        /// Rows[i] only while all three stay aligned.
        /// </summary>
        public string[] rowNames = { "BankRobbery", "Longs", "Jackpot", "SafariTour", "Superman", "WildCityPlatinum", "ShoppingQueen", "SuperPower", "LionKing", "LifeGuard", "ChampagneShower", "RoyalChests", "NewBeginning", "BatteringRam", "RescueVessel", "Tank", "IBeliveICanFly", "TreasureMap", "SlipperyBanana", "CrocodileDundy", "Precious", "Bargain", "Professional", "Apebook", "PrimitivesPower" };
        /// <summary>
        /// Each member's integer value is its declaration position, starting at zero, and is used
        /// directly as the index into Rows. For example, Jackpot is 2 and selects the third Add in
        /// the constructor.
        /// </summary>
        public enum rowIds {
            BankRobbery,
            Longs,
            Jackpot,
            SafariTour,
            Superman,
            WildCityPlatinum,
            ShoppingQueen,
            SuperPower,
            LionKing,
            LifeGuard,
            ChampagneShower,
            RoyalChests,
            NewBeginning,
            BatteringRam,
            RescueVessel,
            Tank,
            IBeliveICanFly,
            TreasureMap,
            SlipperyBanana,
            CrocodileDundy,
            Precious,
            Bargain,
            Professional,
            Apebook,
            PrimitivesPower
        };
        /// <summary>
        /// Filled once by the constructor with 25 rows. The list is public and writable, so
        /// inserting, removing or reordering entries would shift every index and make enum lookups
        /// return the wrong row.
        /// </summary>
        public List<GSAchievementConfigRow> Rows = new List<GSAchievementConfigRow>();
        /// <summary>
        /// Private, so the only instance is the one built by the nested holder class. Each row gets
        /// its name and one further value as a string, and the Add order fixes each row's index.
        /// </summary>
        private GSAchievementConfig() {
            Rows.Add(new GSAchievementConfigRow("BankRobbery","500"));
            Rows.Add(new GSAchievementConfigRow("Longs","2000"));
            Rows.Add(new GSAchievementConfigRow("Jackpot","1000"));
            Rows.Add(new GSAchievementConfigRow("SafariTour","500"));
            Rows.Add(new GSAchievementConfigRow("Superman","500"));
            Rows.Add(new GSAchievementConfigRow("WildCityPlatinum","10000"));
            Rows.Add(new GSAchievementConfigRow("ShoppingQueen","200"));
            Rows.Add(new GSAchievementConfigRow("SuperPower","1000"));
            Rows.Add(new GSAchievementConfigRow("LionKing","1000"));
            Rows.Add(new GSAchievementConfigRow("LifeGuard","500"));
            Rows.Add(new GSAchievementConfigRow("ChampagneShower","500"));
            Rows.Add(new GSAchievementConfigRow("RoyalChests","500"));
            Rows.Add(new GSAchievementConfigRow("NewBeginning","200"));
            Rows.Add(new GSAchievementConfigRow("BatteringRam","1000"));
            Rows.Add(new GSAchievementConfigRow("RescueVessel","1000"));
            Rows.Add(new GSAchievementConfigRow("Tank","1000"));
            Rows.Add(new GSAchievementConfigRow("IBeliveICanFly","500"));
            Rows.Add(new GSAchievementConfigRow("TreasureMap","500"));
            Rows.Add(new GSAchievementConfigRow("SlipperyBanana","200"));
            Rows.Add(new GSAchievementConfigRow("CrocodileDundy","200"));
            Rows.Add(new GSAchievementConfigRow("Precious","200"));
            Rows.Add(new GSAchievementConfigRow("Bargain","200"));
            Rows.Add(new GSAchievementConfigRow("Professional","500"));
            Rows.Add(new GSAchievementConfigRow("Apebook","200"));
            Rows.Add(new GSAchievementConfigRow("PrimitivesPower","200"));
        }

        /// <summary>
        /// Holder for the singleton. The empty static constructor stops the runtime from
        /// initialising the field early, so the table is built on the first read of Instance, and
        /// type initialisation runs it only once even with several threads.
        /// </summary>
        class NestedGSAchievementConfig {
            static NestedGSAchievementConfig() { }
            internal static readonly GSAchievementConfig instance = new GSAchievementConfig();
        }
        public static GSAchievementConfig Instance {
            get {
                return NestedGSAchievementConfig.instance;
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here, so "jackpot" fails while "Jackpot" yields index 2.
        /// Unknown names, an empty string and null all raise exceptions derived from
        /// ArgumentException, so each is logged and answered with null. A numeric string such as
        /// "3" also parses and selects Rows[3]. A number beyond the list makes the indexer throw
        /// ArgumentOutOfRangeException, which ends in the same log and null.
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
        /// Casts the enum straight to a list index with no name matching. For example, Superman is
        /// 4 and returns the row built with "Superman","500".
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
        /// Same index lookup as the enum GetGenRow, but typed as GSAchievementConfigRow so callers
        /// need no cast.
        /// </summary>
        public GSAchievementConfigRow GetRow(rowIds in_RowID) {
            GSAchievementConfigRow row = null;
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
        /// Same parsing and failure handling as the string GetGenRow, returning the concrete row
        /// type. Callers must check for null when the name may not match.
        /// </summary>
        public GSAchievementConfigRow GetRow(string in_RowString) {
            GSAchievementConfigRow row = null;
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
