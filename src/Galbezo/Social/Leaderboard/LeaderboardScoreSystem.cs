/*
 * Abstract base for components that refresh scores for a requesting Leaderboard and accept the
 * local user's new score.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Galbezo.Social.Leaderboard
{
    [Serializable]
    public abstract class LeaderboardScoreSystem : MonoBehaviour
    {
        /// <summary>
        /// Each instance draws a fresh random number; a serialized value replaces it.
        /// </summary>
        public string ScoreSystemID = "ScoreSystem_" + new System.Random().Next();
        public int TimeValidityMinutes = 5;

        public abstract IEnumerator RequestUpdate(Leaderboard RequestingLeaderboard);
        public abstract void ReportNewLocalUserScore(int newLocalUserScore);
    }
}
