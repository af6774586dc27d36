/*
 * Shows the free lives button in one of three states, rechecked once per second: cooldown with a
 * countdown, ready to watch an ad, or hidden when no ad can be shown. Clicking shows a rewarded
 * ad. Its success callback grants lives, starts a new cooldown, saves, schedules a notification
 * and reports analytics, while the failure callback only reports. IsAdReady is static and is also
 * used by the free box button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using THUtils;
using _WildCity;
using GameAnalyticsSDK;
using SmartLocalization;
using Google2u;

public class FreeLifeButton : MonoBehaviour
{
    [SerializeField] private Text _timeRemainingText;
    [SerializeField] private THButton _button;
    
    [SerializeField] private GameObject _activeParent;
    [SerializeField] private GameObject _cooldownParent;
	[SerializeField] private RectTransform _tooltipPosition;

	/// <summary>
	/// Time.time value at which Update next refreshes the display; interval is in seconds.
	/// </summary>
	private float nextTime;
    private int interval = 1;
    private int numLives = 2; 

	private void Awake()
	{
		_button.OnDisabledClick.AddListener(() => TooltipManager.Instance.Show("Tooltip.FreeLives", _tooltipPosition.position, new Vector2(1f, 0.5f)));
	}

	private void Update()
    {
        // Throttles the refresh to once per interval instead of every frame.
        if (Time.time >= nextTime)
        {
            if (DateTime.Now < CloudOnce.CloudVariables.FreeLifesAvailable)
            {   
                _cooldownParent.SetActive(true);
                _activeParent.SetActive(false);
                _button.interactable = false;
				_timeRemainingText.text = (CloudOnce.CloudVariables.FreeLifesAvailable.Subtract(DateTime.Now)).ToReadable(true, true);
            }
            else
            {
				if (IsAdReady())
				{
                    _cooldownParent.SetActive(false);
                    _activeParent.SetActive(true);
                    _button.interactable = true;
				}
				else
				{
                    // With the cooldown over but no ad available, both parents are hidden and the
                    // button is disabled.
                    _cooldownParent.SetActive(false);
                    _activeParent.SetActive(false);
                    _button.interactable = false;
				}
            }
            nextTime = Time.time + interval;
        }
    }

	public static bool IsAdReady()
	{
		// An ad counts as ready only when the ads SDK is initialized, the default placement
		// reports Ready, and the device has some network reachability.
		return UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.GetPlacementState ()== UnityEngine.Advertisements.PlacementState.Ready && Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void OnButtonClick()
	{
		// The first use of the button marks the Lives tutorial step as done.
		if (!TutorialManager.Instance.IsDone(TutorialManager.TutorialType.Lives))
			TutorialManager.Instance.SetDone(TutorialManager.TutorialType.Lives, true);
		AdManager.Instance.SetAdData(GetLifes, Failed, LanguageManager.Instance.GetTextValue("Ad.FreeLifes"), "FreeLifes");
		AdManager.Instance.ShowAd ();
	}

    //callbacks for rewarded video ad
	public void GetLifes()
	{
		LifeDisplay.Delay = 2f;
		PlayerInventory.AddLifes(numLives, "Menu Free Life");
        // The next free lives time is now plus the configured minutes, and the notification is
        // scheduled for that same time.
        CloudOnce.CloudVariables.FreeLifesAvailable = DateTime.Now.AddMinutes(GSTimingConfig.Instance.GetRow(GSTimingConfig.rowIds.FreeLifesTime)._TimeInMinutes);
        CloudManager.Instance.Save();
		LocalNotificationsManager.Instance.FreeLives(CloudOnce.CloudVariables.FreeLifesAvailable);

		GameAnalytics.NewDesignEvent("adwatched:freelife:success",1);
		TrackingHandler.TrackEvent("ads", "success", "freelives");

		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Lifes", numLives, "Ad", "MenuFreeLifeAd");
		var data = new Dictionary<string,string>();
		data.Add("currency","lives");
		data.Add("amount",numLives.ToString());
		data.Add("source","ad");
		data.Add("id","freeLives");
		TrackingHandler.TrackEvent("currency",data);

		SIS.IAPListener.Instance.PlayLifesGainAnimFree();
	}

	public void Failed()
	{
		GameAnalytics.NewDesignEvent("adwatched:freelife:failed",0);
		TrackingHandler.TrackEvent("ads", "fail", "freelives");
	}
}
