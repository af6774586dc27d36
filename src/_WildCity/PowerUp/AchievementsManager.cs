/*
 * Tracks tiered achievements through CloudOnce. Callers report a counter with Update, which queues
 * it together with its tier table. A coroutine started in Start waits one second and counts a new
 * play day. After that it sends at most one queued update per second, and only while the player is
 * signed in. Sending walks the tiers in order, revealing and incrementing them, and stops at the
 * first tier the score has not reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CloudOnce;
using CloudOnce.Internal;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class AchievementsManager : MonoBehaviour
    {
        /// <summary>
        /// One step of an achievement ladder: the cloud achievement and the score that completes
        /// it.
        /// </summary>
        public class AchievementTier
        {
            public readonly UnifiedAchievement Achievement;
            public readonly int RequiredScore;
            public AchievementTier(UnifiedAchievement Achievement, int RequiredScore)
            {
                this.Achievement = Achievement;
                this.RequiredScore = RequiredScore;
            }
        }

        /// <summary>
        /// A queued request: a tier table and the score to apply to it.
        /// </summary>
        private class AchievementUpdate
        {
            public readonly AchievementTier[] Achievements;
            public readonly int Score;
            public AchievementUpdate(AchievementTier[] Achievements, int Score)
            {
                this.Achievements = Achievements;
                this.Score = Score;
            }
        }

        /// <summary>
        /// Each table lists its tiers in ascending RequiredScore. RunUpdate depends on that order
        /// to stop at the first unmet tier.
        /// </summary>
        public static AchievementTier[] PowerupsUsed = new[]
        {
            new AchievementTier(Achievements.PowerupUseT1, 1), 
            new AchievementTier(Achievements.PowerupUseT2, 10),
            new AchievementTier(Achievements.PowerupUseT3, 100),
            new AchievementTier(Achievements.PowerupUseT4, 1000),
            new AchievementTier(Achievements.PowerupUseT5, 5000)
        };
        
        public static AchievementTier[] LevelBeaten = new[]
        {
            new AchievementTier(Achievements.LevelBeatenT1, 1), 
            new AchievementTier(Achievements.LevelBeatenT2, 10),
            new AchievementTier(Achievements.LevelBeatenT3, 25),
            new AchievementTier(Achievements.LevelBeatenT4, 100),
            new AchievementTier(Achievements.LevelBeatenT5, 200)
        };
        
        public static AchievementTier[] AnimalCollector = new[]
        {
            new AchievementTier(Achievements.AnimalCollectorT1, 2), 
            new AchievementTier(Achievements.AnimalCollectorT2, 5),
            new AchievementTier(Achievements.AnimalCollectorT3, 10),
            new AchievementTier(Achievements.AnimalCollectorT4, 15),
            new AchievementTier(Achievements.AnimalCollectorT5, 20)
        };
        
        public static AchievementTier[] PowerupCollector = new[]
        {
            new AchievementTier(Achievements.PowerupCollectorT1, 1), 
            new AchievementTier(Achievements.PowerupCollectorT2, 3),
            new AchievementTier(Achievements.PowerupCollectorT3, 5),
            new AchievementTier(Achievements.PowerupCollectorT4, 7),
            new AchievementTier(Achievements.PowerupCollectorT5, 10)
        };
        
        public static AchievementTier[] AnimalUpgrader = new[]
        {
            new AchievementTier(Achievements.AnimalUpgraderT1, 1), 
            new AchievementTier(Achievements.AnimalUpgraderT2, 5),
            new AchievementTier(Achievements.AnimalUpgraderT3, 10),
            new AchievementTier(Achievements.AnimalUpgraderT4, 50),
            new AchievementTier(Achievements.AnimalUpgraderT5, 100)
        };
        
        public static AchievementTier[] PowerupUpgrader = new[]
        {
            new AchievementTier(Achievements.PowerupUpgraderT1, 1), 
            new AchievementTier(Achievements.PowerupUpgraderT2, 5),
            new AchievementTier(Achievements.PowerupUpgraderT3, 10),
            new AchievementTier(Achievements.PowerupUpgraderT4, 15),
            new AchievementTier(Achievements.PowerupUpgraderT5, 25)
        };
        
        public static AchievementTier[] LifesUsed = new[]
        {
            new AchievementTier(Achievements.LifesUsedT1, 1), 
            new AchievementTier(Achievements.LifesUsedT2, 5),
            new AchievementTier(Achievements.LifesUsedT3, 25),
            new AchievementTier(Achievements.LifesUsedT4, 50),
            new AchievementTier(Achievements.LifesUsedT5, 250)
        };
        
        public static AchievementTier[] DaysPlayed = new[]
        {
            new AchievementTier(Achievements.DaysPlayedT1, 1), 
            new AchievementTier(Achievements.DaysPlayedT2, 2),
            new AchievementTier(Achievements.DaysPlayedT3, 5),
            new AchievementTier(Achievements.DaysPlayedT4, 25),
            new AchievementTier(Achievements.DaysPlayedT5, 75)
        };
        
        public static AchievementTier[] FriendsBeaten = new[]
        {
            new AchievementTier(Achievements.FriendsBeatenT1, 1), 
            new AchievementTier(Achievements.FriendsBeatenT2, 3),
            new AchievementTier(Achievements.FriendsBeatenT3, 9),
            new AchievementTier(Achievements.FriendsBeatenT4, 15),
            new AchievementTier(Achievements.FriendsBeatenT5, 25)
        };
        
        public static AchievementTier[] RunsStarted = new[]
        {
            new AchievementTier(Achievements.RunsStartedT1, 10), 
            new AchievementTier(Achievements.RunsStartedT2, 25),
            new AchievementTier(Achievements.RunsStartedT3, 100),
            new AchievementTier(Achievements.RunsStartedT4, 250),
            new AchievementTier(Achievements.RunsStartedT5, 1000)
        };
        
        /// <summary>
        /// This ladder has three tiers instead of five. RunUpdate reads each array's own length, so
        /// tier counts may differ.
        /// </summary>
        public static AchievementTier[] LegendaryCollector = new[]
        {
            new AchievementTier(Achievements.LegendaryCollectorT1, 1), 
            new AchievementTier(Achievements.LegendaryCollectorT2, 2),
            new AchievementTier(Achievements.LegendaryCollectorT3, 3)
        };

        /// <summary>
        /// Static, so reports made before this component starts, or while signed out, wait here
        /// until the coroutine sends them.
        /// </summary>
        private static List<AchievementUpdate> UpdateQueue = new List<AchievementUpdate>();

        public static void Update(AchievementTier[] Tiers, int Score)
        {
            // Zero and negative scores are dropped without being queued.
            if (Score <= 0)
                return;

            UpdateQueue.Add(new AchievementUpdate(Tiers, Score));
        }

        public void Start()
        {
            StartCoroutine(RunStart());
        }

        private IEnumerator RunStart()
        {
            yield return new WaitForSeconds(1f);

            int DayOfYear = DateTime.Now.DayOfYear;
            // A day counts as new when today's day-of-year differs from the stored one. Several
            // sessions on one day therefore add a single DaysPlayed step.
            if (CloudVariables.LastPlayDay != DayOfYear)
            {
                CloudVariables.DaysPlayed++;
                Update(DaysPlayed, CloudVariables.DaysPlayed);
            }
            // Stored every session, so later sessions on the same day are not counted again.
            CloudVariables.LastPlayDay = DayOfYear;

            while (true)
            {
                // Sends at most one update per second. The queue is left untouched while signed
                // out, and an update is removed only after RunUpdate returns.
                if (Cloud.IsSignedIn && UpdateQueue.Count > 0)
                {
                    RunUpdate(UpdateQueue[0]);
                    UpdateQueue.RemoveAt(0);
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Tiers must hold at least one entry, since the loop reads index 0 before it tests the
        /// length. Example with LevelBeaten and a score of 12: tier 1 (needs 1) and tier 2 (needs
        /// 10) are incremented without a reveal. Tier 3 (needs 25) is revealed and incremented with
        /// 12 of 25, then the loop stops, so tiers 4 and 5 are not touched.
        /// </summary>
        private void RunUpdate(AchievementUpdate Update)
        {
            int i = 0;
            do
            {
                // Reveals only the tier the score is working toward. Tiers already reached are
                // just incremented.
                if (Update.Score > 0 && Update.Score < Update.Achievements[i].RequiredScore)
                {
                    Update.Achievements[i].Achievement.Reveal();
                }
                // Increment receives the score as the current value and the tier's requirement as
                // the target.
                Update.Achievements[i].Achievement.Increment(Update.Score, Update.Achievements[i].RequiredScore);
                // Once the score falls short of a tier, later tiers need even more, so the walk
                // ends here.
                if (Update.Score < Update.Achievements[i].RequiredScore)
                    break;
            } while (++i < Update.Achievements.Length);
        }
    }
}
