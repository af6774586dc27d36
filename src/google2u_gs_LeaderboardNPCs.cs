namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    /// <summary>
    /// Leaderboard NPCs: name and score (a distance, as the players' highscores);
    /// one avatar each in FacebookHandler's _npcSprites, by row index
    /// </summary>
    [Serializable]
    public class GSLeaderboardNPCsRow : IGoogle2uRow
    {
        public string _Name;
        public int _Score;
        public GSLeaderboardNPCsRow(string __ID,string __Name,string __Score)
        {
            //__Name
            _Name = __Name.Trim();
            //__Score check
            {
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

        public int Length {
            get { 
                return 2;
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
                    l_string = _Name.ToString();
                    break;
                case 1:
                    l_string = _Score.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Name":
                    l_string = _Name.ToString();
                    break;
                case "Score":
                    l_string = _Score.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Name : " + _Name.ToString() + "} ";
            l_theString += "{Score : " + _Score.ToString() + "} ";
            return l_theString;
        }
    }
    /// <summary>
    /// Leaderboard NPCs: name and score (a distance, as the players' highscores);
    /// one avatar each in FacebookHandler's _npcSprites, by row index
    /// </summary>
    public sealed class GSLeaderboardNPCs : IGoogle2uDB
    {
        public string[] rowNames = new string[] {
            "NPC1",
            "NPC2",
            "NPC3",
            "NPC4",
            "NPC5"};
        public enum rowIds
        {
            NPC1,
            NPC2,
            NPC3,
            NPC4,
            NPC5
        }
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
        class NestedGSLeaderboardNPCs
        {
            internal static readonly Google2u.GSLeaderboardNPCs instance = new Google2u.GSLeaderboardNPCs();
        }
        public IGoogle2uRow GetGenRow(string in_RowString)
        {
            IGoogle2uRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSLeaderboardNPCs.rowIds),in_RowString)];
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
        public IGoogle2uRow GetGenRow(GSLeaderboardNPCs.rowIds in_RowID)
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
        public Google2u.GSLeaderboardNPCsRow GetRow(rowIds in_RowID)
        {
            Google2u.GSLeaderboardNPCsRow l_theRow = null;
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
        public Google2u.GSLeaderboardNPCsRow GetRow(string in_RowString)
        {
            Google2u.GSLeaderboardNPCsRow l_theRow = null;
            try
            {
                l_theRow = this.Rows[(int)System.Enum.Parse(typeof(GSLeaderboardNPCs.rowIds),in_RowString)];
            }
            catch (System.ArgumentException)
            {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            
            return l_theRow;
        }
    }
}
