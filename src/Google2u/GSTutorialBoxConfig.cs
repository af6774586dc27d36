/*
 * Defines a row type that holds one reward box's settings, and a fixed table of six such rows
 * shared through a single instance. Each row constructor takes every column as a string. It parses
 * the four numeric columns with the invariant culture and splits the two list columns on the pipe
 * character. A row can be read back as strings by column index or by column name, with lists
 * always rejoined with pipes. The table looks rows up by rowIds value or by name, the same way
 * GSTimingConfig does.
 */
namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    /// <summary>
    /// Config box, available after a certain level, contains
    /// guaranteed Animal upgrade and guaranteed Powerups
    /// </summary>
    [Serializable]
    public class GSTutorialBoxConfigRow : IGoogle2uRow
    {
        /// <summary>
        /// Numeric columns stay 0 when their string fails to parse. The failure is only logged.
        /// </summary>
        public int _UnlockAfterLevel;
        public int _OpenTimeSeconds;
        public int _Coins;
        public int _Lifes;
        public List<string> _Powerups;
        public List<string> _Animals;
        /// <summary>
        /// __ID is accepted but not stored, so a row does not know its own name. Its position in
        /// Rows identifies it.
        /// </summary>
        public GSTutorialBoxConfigRow(string __ID,string __UnlockAfterLevel,string __OpenTimeSeconds,string __Coins,string __Lifes,string __Powerups,string __Animals)
        {
            _Powerups = new List<string>();
            _Animals = new List<string>();
            //__UnlockAfterLevel check
            {
                int result;
                // NumberStyles.Any accepts signs, surrounding spaces and thousands separators, so
                // "-1" parses to -1 and "1,000" to 1000 under the invariant culture.
                if (int.TryParse(__UnlockAfterLevel, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _UnlockAfterLevel = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _UnlockAfterLevel string: " + __UnlockAfterLevel + " to int");
                }
            }
            //__OpenTimeSeconds check
            {
                int result;
                if (int.TryParse(__OpenTimeSeconds, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _OpenTimeSeconds = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _OpenTimeSeconds string: " + __OpenTimeSeconds + " to int");
                }
            }
            //__Coins check
            {
                int result;
                if (int.TryParse(__Coins, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Coins = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Coins string: " + __Coins + " to int");
                }
            }
            //__Lifes check
            {
                int result;
                if (int.TryParse(__Lifes, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Lifes = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Lifes string: " + __Lifes + " to int");
                }
            }
            //__Powerups
            {
                // RemoveEmptyEntries drops empty pieces but keeps duplicates, so "Dash||Dash"
                // gives two entries and an empty string gives an empty list. A null string would
                // throw here.
                string[] result = __Powerups.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < result.Length; ++i)
                {
                    // Each piece is trimmed, so "Panda | Tiger" yields Panda and Tiger without
                    // spaces.
                    _Powerups.Add(result[i].Trim());
                }
            }
            //__Animals
            {
                string[] result = __Animals.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < result.Length; ++i)
                {
                    _Animals.Add(result[i].Trim());
                }
            }
        }

        /// <summary>
        /// Six readable columns, matching indices 0 to 5 in GetStringDataByIndex. The ID is not
        /// among them.
        /// </summary>
        public int Length {
            get { 
                return 6;
            }
        }


        public string this [int i] {
            get {
                return GetStringDataByIndex(i);
            }
        }

        public string GetStringDataByIndex(int index) {
            string l_string = string.Empty;
            // An index outside 0 to 5 matches no case and returns an empty string instead of
            // throwing.
            switch (index) {
                case 0:
                    l_string = _UnlockAfterLevel.ToString();
                    break;
                case 1:
                    l_string = _OpenTimeSeconds.ToString();
                    break;
                case 2:
                    l_string = _Coins.ToString();
                    break;
                case 3:
                    l_string = _Lifes.ToString();
                    break;
                case 4:
                    // Lists are rejoined with pipes, so Box1's powerups come back as
                    // "Dash|Dash|Dash|Dash". The result matches the input only if the input had no
                    // blank pieces or surrounding spaces.
                    l_string = string.Join("|", _Powerups.ToArray());
                    break;
                case 5:
                    l_string = string.Join("|", _Animals.ToArray());
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            // Column names are matched exactly and case-sensitively. Any other name yields an
            // empty string.
            switch (colID) {
                case "UnlockAfterLevel":
                    l_string = _UnlockAfterLevel.ToString();
                    break;
                case "OpenTimeSeconds":
                    l_string = _OpenTimeSeconds.ToString();
                    break;
                case "Coins":
                    l_string = _Coins.ToString();
                    break;
                case "Lifes":
                    l_string = _Lifes.ToString();
                    break;
                case "Powerups":
                    l_string = string.Join("|", _Powerups.ToArray());
                    break;
                case "Animals":
                    l_string = string.Join("|", _Animals.ToArray());
                    break;
            }
            return l_string;
        }

        /// <summary>
        /// Builds one brace-wrapped "name : value" group per column, each followed by a space. For
        /// Box1 it starts "{UnlockAfterLevel : 0} ".
        /// </summary>
        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{UnlockAfterLevel : " + _UnlockAfterLevel.ToString() + "} ";
            l_theString += "{OpenTimeSeconds : " + _OpenTimeSeconds.ToString() + "} ";
            l_theString += "{Coins : " + _Coins.ToString() + "} ";
            l_theString += "{Lifes : " + _Lifes.ToString() + "} ";
            l_theString += "{Powerups : " + string.Join("|", _Powerups.ToArray()) + "} ";
            l_theString += "{Animals : " + string.Join("|", _Animals.ToArray()) + "} ";
            return l_theString;
        }
    }
    /// <summary>
    /// Config box, available after a certain level, contains
    /// guaranteed Animal upgrade and guaranteed Powerups
    /// </summary>
    public sealed class GSTutorialBoxConfig : IGoogle2uDB
    {
        /// <summary>
        /// This order, the rowIds order and the order of the constructor's Rows.Add calls must
        /// match, because a rowIds value is cast straight to a list index. WinterPackBox is 5 and
        /// reads Rows[5].
        /// </summary>
        public string[] rowNames = new string[] {
            "Box1",
            "Box2",
            "Box3",
            "Box4",
            "StarterPackBox",
            "WinterPackBox"};
        public enum rowIds
        {
            Box1,
            Box2,
            Box3,
            Box4,
            StarterPackBox,
            WinterPackBox
        }
        public List<Google2u.GSTutorialBoxConfigRow> Rows = new List<Google2u.GSTutorialBoxConfigRow>();
        /// <summary>
        /// Private by default, so Instance is the only way to reach the table.
        /// </summary>
        GSTutorialBoxConfig()
        {
            // Traced for Box1: unlock level 0, open time 5, coins 100, lifes 2, four Dash powerups
            // and one Tiger animal.
            Rows.Add(new GSTutorialBoxConfigRow("Box1","0","5","100","2","Dash|Dash|Dash|Dash","Tiger"));
            Rows.Add(new GSTutorialBoxConfigRow("Box2","1","5","20","1","RescueRing","Panda|Tiger"));
            Rows.Add(new GSTutorialBoxConfigRow("Box3","2","5","500","2","Shield","Tiger|Tiger|Tiger"));
            Rows.Add(new GSTutorialBoxConfigRow("Box4","3","5","1000","1","Dash|Dash|Dash|Dash|Dash|Dash","Penguin"));
            // The pack boxes pass string.Empty for powerups, which gives empty lists. Their unlock
            // level "-1" parses to -1.
            Rows.Add(new GSTutorialBoxConfigRow("StarterPackBox","-1","0","15000","15",string.Empty,"Elephant"));
            Rows.Add(new GSTutorialBoxConfigRow("WinterPackBox","-1","0","35000","35",string.Empty,"Reindeer"));
        }
        public static GSTutorialBoxConfig Instance{
            get {
                return NestedGSTutorialBoxConfig.instance;
            }
        }
        class NestedGSTutorialBoxConfig
        {
            /// <summary>
            /// One shared instance, created once by the nested class's type initializer.
            /// </summary>
            internal static readonly Google2u.GSTutorialBoxConfig instance = new Google2u.GSTutorialBoxConfig();
        }
        public IGoogle2uRow GetGenRow(string in_RowString)
        {
            IGoogle2uRow l_theRow = null;
            try
            {
                // An unknown name makes Enum.Parse throw ArgumentException. It is caught, logged,
                // and the method returns null.
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSTutorialBoxConfig.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
        /// <summary>
        /// Think this is the preferred version to use as an enumeration member saves
        /// the users from typing the name wrong
        /// </summary>
        public IGoogle2uRow GetGenRow(GSTutorialBoxConfig.rowIds in_RowID)
        {
            IGoogle2uRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)in_RowID];
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogError(in_RowID + " not found: " + e.Message);
            }
            
            return l_theRow;
        }
        public Google2u.GSTutorialBoxConfigRow GetRow(rowIds in_RowID)
        {
            Google2u.GSTutorialBoxConfigRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)in_RowID];
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogError(in_RowID + " not found: " + e.Message);
            }
            
            return l_theRow;
        }
        public Google2u.GSTutorialBoxConfigRow GetRow(string in_RowString)
        {
            Google2u.GSTutorialBoxConfigRow l_theRow = null;
            try
            {
                // Same name-to-index path as GetGenRow, but typed as the concrete row class.
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSTutorialBoxConfig.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
    }
}
