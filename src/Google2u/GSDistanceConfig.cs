/*
 * Distance-based box config: each row parses an unlock distance and an override unlock time as
 * invariant-culture integers and trims its box type, logging and leaving 0 on failure.
 * GSDistanceConfig is a lazily created singleton whose constructor fills Rows with a fixed table
 * of ten rows.
 */
namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSDistanceConfigRow
    {
        public int _UnlockAfterDistance;
        public string _BoxType;
        public int _OverrideUnlockTime;
        public GSDistanceConfigRow(string __ID, string __UnlockAfterDistance, string __BoxType, string __OverrideUnlockTime)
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
            _BoxType = __BoxType.Trim();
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
    public sealed class GSDistanceConfig
    {
        /// <summary>
        /// Public and mutable, so any change made through Instance is seen by every caller.
        /// </summary>
        public List<Google2u.GSDistanceConfigRow> Rows = new List<Google2u.GSDistanceConfigRow>();
        /// <summary>
        /// Implicitly private, so the only instance is the one built through Instance.
        /// </summary>
        GSDistanceConfig()
        {
            // Rows keep insertion order rather than distance order: Box6 at 200 comes before Box7
            // at 150.
            Rows.Add(new GSDistanceConfigRow("Box0","60","Small","300"));
            Rows.Add(new GSDistanceConfigRow("Box1","80","Small","900"));
            Rows.Add(new GSDistanceConfigRow("Box2","100","Normal","1800"));
            Rows.Add(new GSDistanceConfigRow("Box3","120","Small","3600"));
            // An override of "0" parses to 0, the same value a failed parse would leave.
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
        /// <summary>
        /// The runtime initializes this nested class's static field on first access to Instance,
        /// giving one shared instance that is created lazily and thread-safely.
        /// </summary>
        class NestedGSDistanceConfig
        {
            internal static readonly Google2u.GSDistanceConfig instance = new Google2u.GSDistanceConfig();
        }
    }
}
