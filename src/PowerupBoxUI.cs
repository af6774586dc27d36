/*
 * Diamond box button. It becomes available when its tutorial step is done, its cooldown has
 * passed, and enough powerups have been used for the current level. Once player data is loaded, a
 * coroutine refreshes the display every second. Opening the box resets the powerup counter, starts
 * a new cooldown and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CloudOnce;
using Google2u;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;
using SmartLocalization;
using _WildCity.Rewards;

/// <summary>
/// UI for the diamond box button
/// </summary>
public class PowerupBoxUI : Singleton<PowerupBoxUI>
{
	[SerializeField] private Text _diamondCountText;
	[SerializeField] private Button _button;
	[SerializeField] private Text _CountdownText;
	[SerializeField] private GameObject _diamondCountParent;
	[SerializeField] private GameObject _openTextGameobject;
		
	private bool _init;

	public bool PowerupBoxAvaiable
	{
		get
		{
			return TutorialManager.Instance.IsDone(TutorialManager.TutorialType.DiamondChestUnlocked) &&
			       DateTime.Now >= CloudVariables.PowerupBoxAvailable &&
			       CloudVariables.PowerupsUsed >= PowerupsRequired;
		}
	}

	private static int PowerupsRequired
	{
		get
		{
			// The config holds a per-level list; LevelReached is clamped into its index range, so
			// with 5 entries level 7 uses the last one.
			List<int> required = GSPowerupSystemConfig.Instance.GetRow(GSPowerupSystemConfig.rowIds.PowerupBoxRequires)._PerLevel;
			return required[Mathf.Clamp(CloudVariables.LevelReached, 0, required.Count - 1)];
		}
	}
		
	private void Start()
	{
		// Stays disabled until the first display refresh decides availability.
		_button.interactable = false;
		_button.onClick.AddListener(OnClick);
		// The refresh loop starts only after player data loads, since it reads saved values.
		if (PlayerInventory.HasLoaded)
			Init();
		else
			PlayerInventory.Loaded += Init;
	}
		
	private void OnClick()
	{
		RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateGenericRewardBox("Diamond"), true);
		_button.interactable = false;
		CloudVariables.PowerupsUsed = 0;
		CloudVariables.PowerupBoxAvailable = DateTime.Now.AddMinutes(GSTimingConfig.Instance.GetRow(GSTimingConfig.rowIds.PowerupBoxTime)._TimeInMinutes);
        CloudManager.Instance.Save();
    }

    private IEnumerator DoUpdate()
    {
        while (true)
        {
            UpdateDisplay();
            yield return new WaitForSeconds(1);
        }
    }

    private void UpdateDisplay()
    {
        bool waiting = DateTime.Now < CloudVariables.PowerupBoxAvailable;
        bool available = PowerupBoxAvaiable;
        _button.interactable = available;
        _openTextGameobject.SetActive(available);
        // The counter shows when the cooldown is over but the box is not yet available.
        _diamondCountParent.SetActive(!waiting && !available);
        // The used count is capped, e.g. 7 used of 5 required shows "5/5".
        _diamondCountText.text = Mathf.Min(CloudVariables.PowerupsUsed, PowerupsRequired) + "/" + PowerupsRequired;
        _CountdownText.gameObject.SetActive(waiting);
        if (waiting)
        {
            _CountdownText.text = CloudVariables.PowerupBoxAvailable.Subtract(DateTime.Now).ToReadable(true, true);
        }
    }

    private void Init()
	{
		_init = true;
		// Running the loop on TutorialManager keeps it going while this object is inactive, as
		// long as TutorialManager's object stays active.
		TutorialManager.Instance.StartCoroutine(DoUpdate());
	}
}
