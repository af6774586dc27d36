/*
 * Serializable inventory data that maps each animal type and each powerup type to its level info,
 * using two concrete dictionary subclasses.
 */
using System;
using AdvancedInspector;
using _WildCity.Data;

[Serializable]
public class Items {

	[Serializable]
	public class AnimalDict : UDictionary<AnimalType, PlayerInventory.AnimalLevelInfo> { }
	[Serializable]
	public class PowerupDict : UDictionary<PowerupType, PlayerInventory.ItemLevelInfo> { }

	public AnimalDict Animals = new AnimalDict();
	public PowerupDict Powerups = new PowerupDict();
}
