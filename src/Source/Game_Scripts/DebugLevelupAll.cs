using UnityEngine;

public class DebugLevelupAll : MonoBehaviour
{
	public void ForceAnimalLevelUp()
	{
		var activePlayerLevelUpsPool = PlayerInventory.AllAnimalTypes;
		foreach (var animalType in activePlayerLevelUpsPool)
		{
			var at = PlayerInventory.GetAnimalInfo (animalType);
			if (at.Level >= 0 && at.Level < 10) 
				at.Level += 1;
		}

        CloudManager.Instance.Save();
	}

	public void ForcePowerupLevelUp()
	{

		var activePlayerLevelUpsPool = PlayerInventory.AllPowerupTypes;
		foreach (var powerupType in activePlayerLevelUpsPool)
		{
			var it = PlayerInventory.GetPowerupInfo (powerupType);
			if (it.Level >= 0 && it.Level < 5) 
				it.Level += 1;
		}

        CloudManager.Instance.Save();
	}

	public void MapAdvance(int levels)
	{
		CloudOnce.CloudVariables.LevelReached += levels;
		LevelSelectionMenu.LevelNumber = CloudOnce.CloudVariables.LevelReached + 1;
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.ShopUnlock, true);
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.AnimalsUnlockStarted, true);
		TutorialManager.Instance.SetDone (TutorialManager.TutorialType.AnimalsUnlockComplete, true);

        CloudManager.Instance.Save();
    }
}
