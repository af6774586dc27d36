/*
 * Once the inventory has loaded, sets the level selection to the level after LevelReached; each
 * enable applies menu lighting and a 40 fps target.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {

    void Awake()
    {
		if (PlayerInventory.HasLoaded)
		{
			Run();
		}
		else
		{
			PlayerInventory.Loaded += Run;
		}
		
    }

    void OnEnable()
    {
		_WildCity.MaterialSettings.Instance.SetupMenuLighting();
		Application.targetFrameRate = 40;
	}

	private void Run()
	{
		LevelSelectionMenu.LevelNumber = CloudOnce.CloudVariables.LevelReached + 1;
	}
}
