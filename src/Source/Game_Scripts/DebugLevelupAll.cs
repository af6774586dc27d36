using UnityEngine;

public class DebugLevelupAll : MonoBehaviour
{
	public void ForceAnimalLevelUp()
	{
		var activePlayerLevelUpsPool = PlayerInventory.AllAnimalTypes;
		foreach (var animalType in activePlayerLevelUpsPool)
		{
			var animalInfo = PlayerInventory.GetAnimalInfo (animalType);
			if (animalInfo.Level >= 0 && animalInfo.Level < 10) 
				animalInfo.Level += 1;
		}

        CloudManager.Instance.Save();
	}

	public void ForcePowerupLevelUp()
	{

		var activePlayerLevelUpsPool = PlayerInventory.AllPowerupTypes;
		foreach (var powerupType in activePlayerLevelUpsPool)
		{
			var powerupInfo = PlayerInventory.GetPowerupInfo (powerupType);
			if (powerupInfo.Level >= 0 && powerupInfo.Level < 5) 
				powerupInfo.Level += 1;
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
