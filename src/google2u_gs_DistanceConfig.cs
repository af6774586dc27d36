namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    /// <summary>
    /// Reward boxes by distance, after the tutorial boxes: a box of BoxType after
    /// UnlockAfterDistance steps; OverrideUnlockTime (seconds, 0 = the box's own time)
    /// applies on the first pass through the list
    /// </summary>
    [Serializable]
    public class GSDistanceConfigRow : IGoogle2uRow
    {
        public int _UnlockAfterDistance;
        public string _BoxType;
        public int _OverrideUnlockTime;
        public GSDistanceConfigRow(string __ID,string __UnlockAfterDistance,string __BoxType,string __OverrideUnlockTime)
        {
            //__UnlockAfterDistance check
            {
                int result;
                if (int.TryParse(__UnlockAfterDistance, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _UnlockAfterDistance = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _UnlockAfterDistance string: " + __UnlockAfterDistance + " to int");
                }
            }
            //__BoxType
            _BoxType = __BoxType.Trim();
            //__OverrideUnlockTime check
            {
                int result;
                if (int.TryParse(__OverrideUnlockTime, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _OverrideUnlockTime = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _OverrideUnlockTime string: " + __OverrideUnlockTime + " to int");
                }
            }
        }

        public int Length {
            get { 
                return 3;
            }
        }


        public string this [int i] {
            get {
                return GetStringDataByIndex(i);
            }
        }

        public string GetStringDataByIndex(int index) {
            string l_string = string.Empty;
            switch (index) {
                case 0:
                    l_string = _UnlockAfterDistance.ToString();
                    break;
                case 1:
                    l_string = _BoxType.ToString();
                    break;
                case 2:
                    l_string = _OverrideUnlockTime.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "UnlockAfterDistance":
                    l_string = _UnlockAfterDistance.ToString();
                    break;
                case "BoxType":
                    l_string = _BoxType.ToString();
                    break;
                case "OverrideUnlockTime":
                    l_string = _OverrideUnlockTime.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{UnlockAfterDistance : " + _UnlockAfterDistance.ToString() + "} ";
            l_theString += "{BoxType : " + _BoxType.ToString() + "} ";
            l_theString += "{OverrideUnlockTime : " + _OverrideUnlockTime.ToString() + "} ";
            return l_theString;
        }
    }
    /// <summary>
    /// Reward boxes by distance, after the tutorial boxes: a box of BoxType after
    /// UnlockAfterDistance steps; OverrideUnlockTime (seconds, 0 = the box's own time)
    /// applies on the first pass through the list
    /// </summary>
    public sealed class GSDistanceConfig : IGoogle2uDB
    {
        public string[] rowNames = new string[] {
            "Box0",
            "Box1",
            "Box2",
            "Box3",
            "Box4",
            "Box5",
            "Box6",
            "Box7",
            "Box8",
            "Box9"};
        public enum rowIds
        {
            Box0,
            Box1,
            Box2,
            Box3,
            Box4,
            Box5,
            Box6,
            Box7,
            Box8,
            Box9
        }
        public List<Google2u.GSDistanceConfigRow> Rows = new List<Google2u.GSDistanceConfigRow>();
        GSDistanceConfig()
        {
            Rows.Add(new GSDistanceConfigRow("Box0","60","Small","300"));
            Rows.Add(new GSDistanceConfigRow("Box1","80","Small","900"));
            Rows.Add(new GSDistanceConfigRow("Box2","100","Normal","1800"));
            Rows.Add(new GSDistanceConfigRow("Box3","120","Small","3600"));
            Rows.Add(new GSDistanceConfigRow("Box4","150","Normal","0"));
            Rows.Add(new GSDistanceConfigRow("Box5","150","Small","0"));
            Rows.Add(new GSDistanceConfigRow("Box6","200","Big","0"));
            Rows.Add(new GSDistanceConfigRow("Box7","150","Normal","0"));
            Rows.Add(new GSDistanceConfigRow("Box8","150","Small","0"));
            Rows.Add(new GSDistanceConfigRow("Box9","250","Giant","0"));
        }
        public static GSDistanceConfig Instance{
            get {
                return NestedGSDistanceConfig.instance;
            }
        }
        class NestedGSDistanceConfig
        {
            internal static readonly Google2u.GSDistanceConfig instance = new Google2u.GSDistanceConfig();
        }
        public IGoogle2uRow GetGenRow(string in_RowString)
        {
            IGoogle2uRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSDistanceConfig.rowIds),in_RowString)];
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
        public IGoogle2uRow GetGenRow(GSDistanceConfig.rowIds in_RowID)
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
        public Google2u.GSDistanceConfigRow GetRow(rowIds in_RowID)
        {
            Google2u.GSDistanceConfigRow l_theRow = null;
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
        public Google2u.GSDistanceConfigRow GetRow(string in_RowString)
        {
            Google2u.GSDistanceConfigRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSDistanceConfig.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
    }
}
