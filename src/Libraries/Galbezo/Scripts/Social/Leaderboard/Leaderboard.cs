using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galbezo.Social.Leaderboard
{
    /// <summary>
    /// The scores of one or more score systems (e.g. Facebook friends) in one ranking. Each system's scores are kept
    /// for its TimeValidityMinutes; Refresh asks the systems whose scores are older again.
    /// </summary>
    public class Leaderboard
    {
        private readonly List<LeaderboardScoreSystem> _scoreSystems;
        private readonly Dictionary<string, List<LeaderboardEntry>> _entries = new Dictionary<string, List<LeaderboardEntry>>();
        private readonly Dictionary<string, DateTime> _updateTimes = new Dictionary<string, DateTime>();

        public Leaderboard(params LeaderboardScoreSystem[] scoreSystems)
        {
            _scoreSystems = new List<LeaderboardScoreSystem>(scoreSystems);
        }

        /// <summary>
        /// All systems' entries, best score first, ranked from 1.
        /// </summary>
        public List<LeaderboardEntry> Entries
        {
            get
            {
                List<LeaderboardEntry> entries = _entries.Values.SelectMany(e => e).OrderByDescending(e => e.Score).ToList();
                for (int i = 0; i < entries.Count; i++)
                {
                    entries[i].Rank = i + 1;
                }
                return entries;
            }
        }

        public IEnumerator Refresh()
        {
            foreach (LeaderboardScoreSystem scoreSystem in _scoreSystems)
            {
                if (!IsValid(scoreSystem))
                {
                    yield return scoreSystem.StartCoroutine(scoreSystem.RequestUpdate(this));
                }
            }
        }

        /// <summary>
        /// A score system's answer to RequestUpdate: its entries replace those it gave before.
        /// </summary>
        public void SetEntries(LeaderboardScoreSystem scoreSystem, List<LeaderboardEntry> entries)
        {
            _entries[scoreSystem.ScoreSystemID] = entries;
            _updateTimes[scoreSystem.ScoreSystemID] = DateTime.Now;
        }

        public void ReportNewLocalUserScore(int newLocalUserScore)
        {
            foreach (LeaderboardScoreSystem scoreSystem in _scoreSystems)
            {
                scoreSystem.ReportNewLocalUserScore(newLocalUserScore);
                _updateTimes.Remove(scoreSystem.ScoreSystemID);
            }
        }

        private bool IsValid(LeaderboardScoreSystem scoreSystem)
        {
            DateTime updateTime;
            return _updateTimes.TryGetValue(scoreSystem.ScoreSystemID, out updateTime) &&
                   (DateTime.Now - updateTime).TotalMinutes < scoreSystem.TimeValidityMinutes;
        }
    }
}
