/*
 * Holds the powerup settings asset: the shared powerup prefab, plus a per-type table of menu
 * sprite and model prefab. GetPowerupList, GetSprite and GetPowerupPrefab all read that one table
 * by powerup type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using THUtils;
using _WildCity.Data;

public class PowerupSettings : ScriptableSingleton<PowerupSettings>
{
	[SerializeField]
	private GameObject _powerupPrefab;
	
	[SerializeField]
	private UIIconDictionary _settings = new UIIconDictionary();

	private List<PowerupType> _availablePowerupTypes;
	
	public GameObject PowerupPrefab
	{
		get
		{
			return _powerupPrefab;
		}
	}

	/// <summary>
	/// Caches the table's keys on first use. The list is rebuilt whenever the cache is null or
	/// empty, so an empty table is re-read on every call.
	/// </summary>
	public List<PowerupType> GetPowerupList()
	{
		if (_availablePowerupTypes == null || _availablePowerupTypes.Count == 0)
		{
			_availablePowerupTypes = _settings.Keys.ToList();
		}
		return _availablePowerupTypes;
	}
	
	public Sprite GetSprite(PowerupType type) {
		return _settings[type].Sprite;
	}
	
	public GameObject GetPowerupPrefab(PowerupType type) {
		return _settings[type].ModelPrefab.gameObject;
	}
}

[System.Serializable]
public class UIIconDictionary : UDictionary<PowerupType, PowerupSettingHolder> {}

[System.Serializable]
public class PowerupSettingHolder {
	public Transform ModelPrefab;
	public Sprite Sprite;
}
