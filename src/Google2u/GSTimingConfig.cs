/*
 * Fixed table of four named timing rows, built by a private constructor and shared through one
 * static instance. Lookups go either by rowIds value, which is cast straight to an index into
 * Rows, or by name, which is first parsed into rowIds. The name-based lookups log an error and
 * return null for a name that does not parse.
 */
namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    public sealed class GSTimingConfig : IGoogle2uDB
    {
        /// <summary>
        /// rowNames, rowIds and the order of the Rows.Add calls must stay aligned, because a rowIds
        /// value is used directly as a list index. FreeLifesTime, for example, is 3 and reads
        /// Rows[3].
        /// </summary>
        public string[] rowNames = new string[] {
            "FreeBoxTime",
            "PowerupBoxTime",
            "SlotmachineAdTime",
            "FreeLifesTime"};
        public enum rowIds
        {
            FreeBoxTime,
            PowerupBoxTime,
            SlotmachineAdTime,
            FreeLifesTime
        }
        public List<Google2u.GSTimingConfigRow> Rows = new List<Google2u.GSTimingConfigRow>();
        /// <summary>
        /// With no access modifier the constructor is private, so Instance is the only way to
        /// obtain the table.
        /// </summary>
        GSTimingConfig()
        {
            Rows.Add(new GSTimingConfigRow("FreeBoxTime","300"));
            Rows.Add(new GSTimingConfigRow("PowerupBoxTime", "0"));
            Rows.Add(new GSTimingConfigRow("SlotmachineAdTime", "0"));
            Rows.Add(new GSTimingConfigRow("FreeLifesTime","480"));
        }
        public static GSTimingConfig Instance{
            get {
                return NestedGSTimingConfig.instance;
            }
        }
        class NestedGSTimingConfig
        {
            /// <summary>
            /// The nested class's static readonly field holds the single shared instance, created
            /// once by the runtime's type initializer.
            /// </summary>
            internal static readonly Google2u.GSTimingConfig instance = new Google2u.GSTimingConfig();
        }
        public IGoogle2uRow GetGenRow(string in_RowString)
        {
            IGoogle2uRow l_theRow = null;
            try
            {
                // Enum.Parse here is case-sensitive and throws ArgumentException for an unknown
                // name. That exception is caught below, leaving the result null.
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSTimingConfig.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                // After logging, the method falls through and returns the still-null row.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
        /// <summary>
        /// Think this is the preferred version to use as an enumeration member saves
        /// the users from typing the name wrong
        /// </summary>
        public IGoogle2uRow GetGenRow(GSTimingConfig.rowIds in_RowID)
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
        public Google2u.GSTimingConfigRow GetRow(rowIds in_RowID)
        {
            Google2u.GSTimingConfigRow l_theRow = null;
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
        public Google2u.GSTimingConfigRow GetRow(string in_RowString)
        {
            Google2u.GSTimingConfigRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSTimingConfig.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
    }
}
