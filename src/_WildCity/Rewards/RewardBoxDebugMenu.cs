/*
 * Provides inspector-only controls for testing reward boxes, grouped into two tabs by
 * AdvancedInspector attributes. One tab edits the inventory slots; the other replays the
 * post-level reward check with chosen values.
 */
using System.Collections.Generic;
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Rewards
{
	public class RewardBoxDebugMenu : SingletonAutoInstance<RewardBoxDebugMenu>
	{
		enum TabEnum
		{
			Slots,
			SimulateLevelFinished,
		}

		[Inspect, Tab(TabEnum.Slots)]
		public void AddBox()
		{
			RewardBoxesInventory.Instance.AddBoxToInventory(CreateRandomBox());
		}

		[Inspect, Tab(TabEnum.Slots)]
		void AddTutorialBox()
		{
			RewardBoxesInventory.Instance.AddBoxToInventory(CreateTutorialBox());
		}

		private RewardBox CreateTutorialBox()
		{
			return RewardBoxFactory.CreateTutorialBox("Box1");
		}

		private static RewardBox CreateRandomBox()
		{
			return RewardBoxFactory.CreateGenericRewardBox(string.Format("Normal"), 0);
		}

		[Inspect, Tab(TabEnum.Slots)]
		static void ClearInventory()
		{
			RewardBoxesInventory.Instance.RewardBoxes.Clear();
			// The inventory is rebuilt as four empty slots, and nothing is saved until Safe is
			// used.
			for (int i = 0; i < 4; i++)
			{
				RewardBoxesInventory.Instance.RewardBoxes.Add(RewardBox.Empty);
			}
		}

		[Inspect, Tab(TabEnum.Slots)]
		private List<RewardBox> Boxes
		{
			// This exposes the live inventory list, so inspector edits change real slots.
			get { return RewardBoxesInventory.Instance.RewardBoxes; }
		}

		[Inspect, Tab(TabEnum.Slots)]
		void Safe()
		{
			RewardBoxesInventory.Instance.Save();
		}

		[Inspect]
		[Tab(TabEnum.SimulateLevelFinished)]
		private int _levelIndex;

		[Inspect]
		[Tab(TabEnum.SimulateLevelFinished)]
		private int _distanceTraveled = 100;

		[Inspect, Tab(TabEnum.SimulateLevelFinished)]
		public void EmulateLevelFinished()
		{
			// This runs the real reward path, so it changes the cloud progress counters and saves
			// them.
			PerDistanceBoxes.CheckRewardBox(_levelIndex, _distanceTraveled, true);
		}
	}
}
