/*
 * Decides after each run whether the player earns a reward box, and reports how far it is to the
 * next one. CheckRewardBox banks the run's distance, then routes to the tutorial sequence until
 * every tutorial row with a non-negative _UnlockAfterLevel has been handed out, and to the normal
 * sequence after that. The normal path grants level-based area boxes straight into the inventory
 * and distance-based boxes through the return value. All progress lives in CloudVariables and is
 * persisted through CloudManager.Save after each change.
 */
using System.Linq;
using CloudOnce;
using GameAnalyticsSDK;
using Google2u;

namespace _WildCity.Rewards
{
	public static class PerDistanceBoxes
	{
		public static GSBoxConfig.rowIds? CheckRewardBox(int levelIndex, int newDistance, bool islevelFinished)
		{
			// Distance is banked only while a slot is free, so a full inventory does not build up
			// credit toward the next box.
			if (!RewardBoxesInventory.Instance.IsFull)
			{
				CloudVariables.DistanceSinceLastRewardBox += newDistance;
				THUtils.Singleton<CloudManager>.Instance.Save();
			}

			RewardBox box = null;
			// The gate counts only tutorial rows with a non-negative unlock level, so rows set to
			// a negative level never hold the player in the tutorial phase.
			if (CloudVariables.TutorialBoxIndex < GSTutorialBoxConfig.Instance.Rows.Count(r => r._UnlockAfterLevel >= 0))
			{
				if (islevelFinished)
				{
					box = CheckTutorialRewardBox(levelIndex);
					if (box != null)
					{
						// Tutorial boxes are marked unlocked at once, so TimeRemaining reports 0
						// and the box can be opened without waiting.
						box.IsUnlocked = true;
					}
				}
			}
			else
			{
				box = CheckNormalRewardBox(levelIndex, islevelFinished);
			}

			if (box == null)
			{
				return null;
			}
			// Only the box returned by the normal or tutorial path is added here; area boxes are
			// already added inside CheckNormalRewardBox.
			RewardBoxesInventory.Instance.AddBoxToInventory(box);

			GameAnalytics.NewDesignEvent("box:stored:" + box.BoxType, 1f);
			TrackingHandler.TrackEvent("box","add", box.BoxType.ToString());
			return box.BoxType;
		}

		private static RewardBox CheckNormalRewardBox(int levelIndex, bool islevelFinished)
		{
			//check new box
			if (islevelFinished)
			{
				for (int i = 0; i < GSAreaBoxConfig.Instance.Rows.Count; i++)
				{
					var areaBoxes = GSAreaBoxConfig.Instance.Rows;
					var areaRow = areaBoxes[i];
					// Level indices wrap over a cycle of one more than the last area row's unlock
					// level. Example: if the last row unlocks at 9, the cycle is 10 and level 24
					// reduces to 4, which matches a row whose _UnlockAfterLevel is 5.
					int reducedLevelIndex = levelIndex % (areaBoxes[areaBoxes.Count - 1]._UnlockAfterLevel + 1);
					// LastAreaRewadBoxLevel stops the same or an earlier level from granting the
					// area box a second time.
					if (reducedLevelIndex == areaRow._UnlockAfterLevel - 1 && CloudVariables.LastAreaRewadBoxLevel < levelIndex)
					{
						var box = RewardBoxFactory.CreateGenericRewardBox(areaRow._BoxType, 0);
						box.TotalOpenTime = 0;
						CloudVariables.LastAreaRewadBoxLevel = levelIndex;
						RewardBoxesInventory.Instance.AddBoxToInventory(box);
					
						GameAnalytics.NewDesignEvent("box:stored:" + box.BoxType, 1f);
						TrackingHandler.TrackEvent("box","add", box.BoxType.ToString());
						CloudVariables.AccountValue++;
						THUtils.Singleton<CloudManager>.Instance.Save();
					}
				}
			}
			// Area boxes above can fill the last free slot, so fullness is checked again before a
			// distance box is made.
			if (RewardBoxesInventory.Instance.IsFull)
			{
				return null;
			}
			var distanceBoxRow = GSDistanceConfig.Instance.Rows[CloudVariables.RewardBoxIndex];

			// The comparison is strict: with a threshold of 500, exactly 500 banked metres does
			// not yet grant the box.
			if (CloudVariables.DistanceSinceLastRewardBox > distanceBoxRow._UnlockAfterDistance)
			{
				// Once the distance list has been completed, every later box passes 0 in place of
				// the row's _OverrideUnlockTime.
				RewardBox box = RewardBoxFactory.CreateGenericRewardBox(distanceBoxRow._BoxType, CloudVariables.RewardBoxListFinished ? 0:  distanceBoxRow._OverrideUnlockTime);
				CloudVariables.RewardBoxIndex++;
				// After the last row the index wraps to 0 and the finished flag is set, so the
				// list repeats indefinitely.
				if (CloudVariables.RewardBoxIndex >= GSDistanceConfig.Instance.Rows.Count)
				{
					CloudVariables.RewardBoxIndex = 0;
					CloudVariables.RewardBoxListFinished = true;
				}
				CloudVariables.DistanceSinceLastRewardBox = 0;
				CloudVariables.AccountValue++;
				THUtils.Singleton<CloudManager>.Instance.Save();
				return box;
			}
			
			return null;
		}

		public static int DistanceToNextBox()
		{
			// int.MaxValue is returned during the tutorial phase because distance does not earn
			// boxes there.
			if (CloudVariables.TutorialBoxIndex < GSTutorialBoxConfig.Instance.Rows.Count(r => r._UnlockAfterLevel >= 0))
			{
				return int.MaxValue;
			}
			
			var distanceBoxRow = GSDistanceConfig.Instance.Rows[CloudVariables.RewardBoxIndex];
			// The result can be 0 or negative when the distance has reached the threshold but no
			// box has been granted yet.
			return distanceBoxRow._UnlockAfterDistance - CloudVariables.DistanceSinceLastRewardBox;
		}

		static RewardBox CheckTutorialRewardBox(int levelIndex)
		{
			int index = CloudVariables.TutorialBoxIndex;
			int levelUnlock = GSTutorialBoxConfig.Instance.Rows[index]._UnlockAfterLevel;
			// Only the current tutorial row is tested, so tutorial boxes are granted strictly in
			// row order, at most one per call.
			if (levelUnlock <= levelIndex && levelUnlock >= 0)
			{
				var tutorialBox = RewardBoxFactory.CreateTutorialBox(GSTutorialBoxConfig.Instance.rowNames[CloudVariables.TutorialBoxIndex]);
				CloudVariables.TutorialBoxIndex++;
				// The distance counter is reset so that distance banked during the tutorial does
				// not carry over into the first normal box.
				CloudVariables.DistanceSinceLastRewardBox = 0;
				THUtils.Singleton<CloudManager>.Instance.Save();
				return tutorialBox;
			}

			return null;
		}
	}
}
