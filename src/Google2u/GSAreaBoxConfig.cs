/*
 * Serves a fixed table of 20 box rows, Box0 to Box19, from one lazily created instance. Each row
 * is built from its name, a numeric string and a size label. A rowIds value or a parsed name gives
 * the integer position in Rows, so the enum, rowNames and Add order must stay aligned. Failed name
 * parsing is logged and returns null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Google2u
{
    // Enumeration for GSAreaBoxConfig
    public sealed class GSAreaBoxConfig : IGoogle2uDB {

        /// <summary>
        /// Names follow the pattern Box plus index, matching rowIds and Rows position by position.
        /// </summary>
        public string[] rowNames = { "Box0", "Box1", "Box2", "Box3", "Box4", "Box5", "Box6", "Box7", "Box8", "Box9", "Box10", "Box11", "Box12", "Box13", "Box14", "Box15", "Box16", "Box17", "Box18", "Box19" };
        /// <summary>
        /// Each member's number equals the digit suffix in its name, which is also its index in
        /// Rows. For example, Box7 is 7.
        /// </summary>
        public enum rowIds {
            Box0,
            Box1,
            Box2,
            Box3,
            Box4,
            Box5,
            Box6,
            Box7,
            Box8,
            Box9,
            Box10,
            Box11,
            Box12,
            Box13,
            Box14,
            Box15,
            Box16,
            Box17,
            Box18,
            Box19
        };
        /// <summary>
        /// Holds exactly 20 rows after construction. Changing the list from outside shifts indexes
        /// for every lookup.
        /// </summary>
        public List<GSAreaBoxConfigRow> Rows = new List<GSAreaBoxConfigRow>();
        /// <summary>
        /// The second value grows by 5 from Box1 on (9, 14, ... 99), while Box0 has 6. The third
        /// value is Normal except Big on Box3, Box7, Box11 and Box15, and Giant on Box19.
        /// </summary>
        private GSAreaBoxConfig() {
            Rows.Add(new GSAreaBoxConfigRow("Box0","6","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box1","9","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box2","14","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box3","19","Big"));
            Rows.Add(new GSAreaBoxConfigRow("Box4","24","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box5","29","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box6","34","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box7","39","Big"));
            Rows.Add(new GSAreaBoxConfigRow("Box8","44","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box9","49","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box10","54","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box11","59","Big"));
            Rows.Add(new GSAreaBoxConfigRow("Box12","64","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box13","69","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box14","74","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box15","79","Big"));
            Rows.Add(new GSAreaBoxConfigRow("Box16","84","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box17","89","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box18","94","Normal"));
            Rows.Add(new GSAreaBoxConfigRow("Box19","99","Giant"));
        }

        /// <summary>
        /// Holder class whose static constructor makes creation lazy, on first access of Instance,
        /// and single.
        /// </summary>
        class NestedGSAreaBoxConfig {
            static NestedGSAreaBoxConfig() { }
            internal static readonly GSAreaBoxConfig instance = new GSAreaBoxConfig();
        }
        public static GSAreaBoxConfig Instance {
            get {
                return NestedGSAreaBoxConfig.instance;
            }
        }

        /// <summary>
        /// Parses the name case-sensitively, so "Box12" gives Rows[12]. "box12", an empty string or
        /// null raise ArgumentException-derived errors that are logged and return null.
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
        /// Uses the enum value directly as the index, so Box19 returns the "Giant" row at position
        /// 19.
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
        /// Same index lookup, returning the concrete row type.
        /// </summary>
        public GSAreaBoxConfigRow GetRow(rowIds in_RowID) {
            GSAreaBoxConfigRow row = null;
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
        /// String lookup returning the concrete row type, or null on a bad name.
        /// </summary>
        public GSAreaBoxConfigRow GetRow(string in_RowString) {
            GSAreaBoxConfigRow row = null;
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
