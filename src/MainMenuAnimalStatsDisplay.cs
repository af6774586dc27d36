/*
 * For the selected animal, shows either a countdown while its stamina cooldown has not finished,
 * or the powerup button with its powerup amount. A coroutine runs the check once a second while
 * the object is active, and each selected-animal change runs it too; every check first waits for
 * the inventory to load. The button opens a tooltip at a set position.
 */
using System;
using System.Collections;
using _WildCity.Data;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAnimalStatsDisplay : MonoBehaviour
{
	[SerializeField]
	private GameObject _countdown;
	[SerializeField]
	private Text _powerupAmount;
	[SerializeField] private Button _powerupParent;
	[SerializeField]
	private Transform _powerupTooltipPosition;


	private void Awake()
	{
		_powerupParent.onClick.AddListener(() => { TooltipManager.Instance.Show("Tooltip.PowerupInfoMain", _powerupTooltipPosition.position, new Vector2(0.5f, 1)); });
	}

	private void OnEnable()
	{
		StartCoroutine(RunCheckStats());
		PlayerInventory.SelectedanimalChanged += CheckStats;
	}

	private void OnDisable()
	{
		PlayerInventory.SelectedanimalChanged -= CheckStats;
	}

	private void CheckStats()
	{
		this.DelayUntil(() => PlayerInventory.HasLoaded, () =>
		{
			if (PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime > DateTime.Now)
			{
				_powerupParent.gameObject.SetActive(false);
				_countdown.SetActive(true);
			}
			else
			{	
				_countdown.SetActive(false);
			_powerupParent.gameObject.SetActive(true);
			_powerupAmount.text = PlayerInventory.SelectedAnimalInfo.PowerupAmount.ToString();
			}

			});

		}

	private IEnumerator RunCheckStats()
	{
		while (gameObject.activeInHierarchy)
		{
			CheckStats();
			yield return new WaitForSeconds(1.0f);
		}
	}
}
