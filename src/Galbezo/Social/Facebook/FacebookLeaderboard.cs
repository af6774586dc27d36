using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Galbezo.Social.Leaderboard;
using UnityEngine;

namespace Galbezo.Social.Facebook
{
    public class FacebookLeaderboard : LeaderboardScoreSystem
    {
        [SerializeField]
        private int _entryLimit = 100;

        private Leaderboard.Leaderboard _leaderboard;

        public void SubmitScore(int score, Action<bool> onDone)
        {
            // Without an initialized, logged-in session, failure is reported at once and no
            // request is sent.
            if (!FB.IsInitialized || !FB.IsLoggedIn)
            {
                if (onDone != null)
                {
                    onDone(false);
                }
                return;
            }

            FB.API("/me/scores?score=" + score, HttpMethod.POST, result =>
            {
                // A result counts as success only with no error text and no cancellation.
                bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
                if (!success)
                {
                    Debug.LogWarning("FacebookLeaderboard: score not submitted: " + result.Error);
                }
                if (onDone != null)
                {
                    onDone(success);
                }
            });
        }

        public void RequestLeaderboard(Action<List<LeaderboardEntry>> onReceived)
        {
            // The leaderboard is created once and reused by later requests.
            if (_leaderboard == null)
            {
                _leaderboard = new Leaderboard.Leaderboard(this);
            }
            StartCoroutine(RunRequestLeaderboard(_leaderboard, onReceived));
        }

        private IEnumerator RunRequestLeaderboard(Leaderboard.Leaderboard leaderboard, Action<List<LeaderboardEntry>> onReceived)
        {
            // Waits for the refresh so the callback receives the updated entries.
            yield return StartCoroutine(leaderboard.Refresh());
            if (onReceived != null)
            {
                onReceived(leaderboard.Entries);
            }
        }

        public override IEnumerator RequestUpdate(Leaderboard.Leaderboard RequestingLeaderboard)
        {
            var entries = new List<LeaderboardEntry>();
            // When not logged in, an empty list is still passed to the requesting leaderboard.
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                bool waiting = true;
                FB.API("/app/scores?fields=score,user&limit=" + _entryLimit, HttpMethod.GET, result =>
                {
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        ReadScores(result.ResultDictionary, entries);
                    }
                    else
                    {
                        Debug.LogWarning("FacebookLeaderboard: no scores: " + result.Error);
                    }
                    waiting = false;
                });

                // Yields each frame until the callback clears the flag. The callback clears it on
                // both success and error.
                while (waiting)
                {
                    yield return null;
                }
            }

            RequestingLeaderboard.SetEntries(this, entries);
        }

        public override void ReportNewLocalUserScore(int newLocalUserScore)
        {
            SubmitScore(newLocalUserScore, null);
        }

        private void ReadScores(IDictionary<string, object> answer, List<LeaderboardEntry> entries)
        {
            object data;
            // Expects a "data" list. Anything else leaves entries empty, and items that are not
            // dictionaries are skipped.
            if (answer == null || !answer.TryGetValue("data", out data) || !(data is List<object>))
            {
                return;
            }

            foreach (object item in (List<object>)data)
            {
                var score = item as Dictionary<string, object>;
                if (score != null)
                {
                    // Only the score value is kept for each entry.
                    entries.Add(new LeaderboardEntry(Convert.ToInt32(score["score"])));
                }
            }
        }
    }
}
