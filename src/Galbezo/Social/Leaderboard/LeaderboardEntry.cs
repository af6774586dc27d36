/*
 * Serializable leaderboard entry holding one integer score, set by its constructor.
 */
using System;

namespace Galbezo.Social.Leaderboard
{
    [Serializable]
    public class LeaderboardEntry
    {
        public int Score;

        public LeaderboardEntry(int score)
        {
            Score = score;
        }
    }
}
