/*
 * Leaderboard NPC config: each row trims a name and parses a score as an invariant-culture
 * integer, logging and leaving 0 on failure. GSLeaderboardNPCs is a lazily created singleton whose
 * Rows list is filled with five fixed NPC rows in ascending score order.
 */
namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSLeaderboardNPCsRow
    {
        public string _Name;
        public int _Score;
        public GSLeaderboardNPCsRow(string __ID, string __Name, string __Score)
        {
            _Name = __Name.Trim();
            int result;
            if (int.TryParse(__Score, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                _Score = result;
            }
            else
            {
                Debug.LogError("Failed To Convert _Score string: " + __Score + " to int");
            }
        }
    }
    public sealed class GSLeaderboardNPCs
    {
        /// <summary>
        /// Public mutable list shared by every caller of Instance.
        /// </summary>
        public List<Google2u.GSLeaderboardNPCsRow> Rows = new List<Google2u.GSLeaderboardNPCsRow>();
        GSLeaderboardNPCs()
        {
            Rows.Add(new GSLeaderboardNPCsRow("NPC1","Tom","100"));
            Rows.Add(new GSLeaderboardNPCsRow("NPC2","Anna","300"));
            Rows.Add(new GSLeaderboardNPCsRow("NPC3","Max","700"));
            Rows.Add(new GSLeaderboardNPCsRow("NPC4","Lisa","1500"));
            Rows.Add(new GSLeaderboardNPCsRow("NPC5","Paul","3000"));
        }
        public static GSLeaderboardNPCs Instance{
            get {
                return NestedGSLeaderboardNPCs.instance;
            }
        }
        /// <summary>
        /// The runtime runs this nested class's static initializer on first use of Instance, so the
        /// table is built once and shared.
        /// </summary>
        class NestedGSLeaderboardNPCs
        {
            internal static readonly Google2u.GSLeaderboardNPCs instance = new Google2u.GSLeaderboardNPCs();
        }
    }
}
