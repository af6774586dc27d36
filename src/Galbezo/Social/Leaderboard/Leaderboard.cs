using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galbezo.Social.Leaderboard
{
    /// <summary>
    /// Merges entries from several score systems, each cached for its own validity window and keyed
    /// by ScoreSystemID.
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

        public List<LeaderboardEntry> Entries
        {
            get
            {
                // This builds a new list on every read, highest score first, so callers can change
                // it without touching the cache.
                return _entries.Values.SelectMany(e => e).OrderByDescending(e => e.Score).ToList();
            }
        }

        /// <summary>
        /// Only systems with stale or missing entries are asked to update. Each coroutine finishes
        /// before the next system is checked.
        /// </summary>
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

        public void SetEntries(LeaderboardScoreSystem scoreSystem, List<LeaderboardEntry> entries)
        {
            // This replaces rather than merges, so a system's previous entries are dropped on each
            // update.
            _entries[scoreSystem.ScoreSystemID] = entries;
            _updateTimes[scoreSystem.ScoreSystemID] = DateTime.Now;
        }

        private bool IsValid(LeaderboardScoreSystem scoreSystem)
        {
            DateTime updateTime;
            // A system that was never updated counts as stale. For example, entries set 10 minutes
            // ago with TimeValidityMinutes 10 are stale.
            return _updateTimes.TryGetValue(scoreSystem.ScoreSystemID, out updateTime) &&
                   (DateTime.Now - updateTime).TotalMinutes < scoreSystem.TimeValidityMinutes;
        }
    }
}
