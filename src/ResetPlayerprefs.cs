/*
 * Resets the save data, both local prefs and cloud storage, then zeroes coins and lifes, clears
 * animals and powerups, and gives and selects a level 1 Tiger.
 */
using _WildCity.Data;
using CloudOnce;
using SIS;
using UnityEngine;

public class ResetPlayerprefs : MonoBehaviour {
    public void ResetPrefs() {
        PlayerPrefs.DeleteAll();
        Cloud.Storage.DeleteAll();
        Cloud.Storage.Save();

        DBManager.SetFunds("coins", 0);
        DBManager.SetFunds("lifes", 0);

        PlayerInventory.DebugClearAnimals();
        PlayerInventory.DebugClearPowerups();
        PlayerInventory.AddAnimal(AnimalType.Tiger, 1, true);
        PlayerInventory.SelectedAnimalType = AnimalType.Tiger;
    }
}
