/*
 * Shows the number of available level-ups and hides itself when that number is zero or the
 * AnimalsUnlockComplete tutorial is not done. It recounts on every animal or powerup level-up and
 * item addition, and on inventory load if the inventory has not loaded yet; OnDestroy removes all
 * these handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Data;

public class LevelupAvailableDisplay : MonoBehaviour
{
	[SerializeField]
	private Text _text;

	private void Start()
	{
		_text = GetComponentInChildren<Text>();
		PlayerInventory.AnimalLevelUp += PlayerInventoryOnAnimalLevelUp;
		PlayerInventory.PowerupLevelUp += PlayerInventoryOnPowerupLevelUp;
		PlayerInventory.AnimalItemsAdded += DoUpdate;
		PlayerInventory.PowerupItemsAdded += DoUpdate;


		if (PlayerInventory.HasLoaded)
		{
			DoUpdate();
		}
		else
		{
			PlayerInventory.Loaded += DoUpdate;
		}
	}

	public void OnDestroy()
	{
		PlayerInventory.Loaded -= DoUpdate;
		PlayerInventory.AnimalLevelUp -= PlayerInventoryOnAnimalLevelUp;
		PlayerInventory.PowerupLevelUp -= PlayerInventoryOnPowerupLevelUp;
		PlayerInventory.AnimalItemsAdded -= DoUpdate;
		PlayerInventory.PowerupItemsAdded -= DoUpdate;
	}

	private void PlayerInventoryOnPowerupLevelUp(PowerupType powerupType, int level)
	{
		DoUpdate();
	}

	private void PlayerInventoryOnAnimalLevelUp(AnimalType animalType, int level)
	{
		DoUpdate();
	}

	private void DoUpdate()
	{
		var availableLevelUps = PlayerInventory.GetLevelupsAvailable();
		_text.text = availableLevelUps.ToString();

		// The static handlers stay subscribed while the object is inactive, so a later event can
		// run this again and reactivate it.
		gameObject.SetActive(availableLevelUps > 0 && TutorialManager.Instance.IsDone(TutorialManager.TutorialType.AnimalsUnlockComplete));
	}
}
