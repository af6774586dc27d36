/*
 * Debug actions that push save data forward: raising every animal or powerup level by one, or
 * advancing the map progress. Each action edits shared player state and then saves through
 * CloudManager so the change persists.
 */
using UnityEngine;

public class DebugLevelupAll : MonoBehaviour
{
	public void ForceAnimalLevelUp()
	{
		foreach (var animalType in PlayerInventory.AllAnimalTypes)
		{
			var animalInfo = PlayerInventory.GetAnimalInfo (animalType);
			// Negative levels are left untouched, and anything already at the max level stays
			// there.
			if (animalInfo.Level >= 0 && animalInfo.Level < PlayerInventory.AnimalsMaxLevel) 
				animalInfo.Level += 1;
		}

        CloudManager.Instance.Save();
	}

	public void ForcePowerupLevelUp()
	{

		foreach (var powerupType in PlayerInventory.AllPowerupTypes)
		{
			var powerupInfo = PlayerInventory.GetPowerupInfo (powerupType);
			if (powerupInfo.Level >= 0 && powerupInfo.Level < PlayerInventory.PowerupsMaxLevel) 
				powerupInfo.Level += 1;
		}

        CloudManager.Instance.Save();
	}

	public void MapAdvance(int levels)
	{
		CloudOnce.CloudVariables.LevelReached += levels;
		// The selected level is set to the first one past the reached level; e.g. reached 10
		// selects 11.
		LevelSelectionMenu.LevelNumber = CloudOnce.CloudVariables.LevelReached + 1;
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.ShopUnlock, true);
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.AnimalsUnlockStarted, true);
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.AnimalsUnlockComplete, true);

        CloudManager.Instance.Save();
    }
}
