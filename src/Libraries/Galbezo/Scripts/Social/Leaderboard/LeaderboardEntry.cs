using System;

namespace Galbezo.Social.Leaderboard
{
    /// <summary>
    /// One player's score on a leaderboard, as a score system reported it.
    /// </summary>
    [Serializable]
    public class LeaderboardEntry
    {
        public string UserID;
        public string UserName;
        public int Score;
        public int Rank;
        public string ScoreSystemID;

        public LeaderboardEntry(string userID, string userName, int score, string scoreSystemID)
        {
            UserID = userID;
            UserName = userName;
            Score = score;
            ScoreSystemID = scoreSystemID;
        }
    }
}
