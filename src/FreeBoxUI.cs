/*
 * Drives the free chest button: a coroutine checks the saved FreeBoxAvailable time every second
 * and shows either a countdown or an open state. Once the cooldown has passed, a click opens the
 * "Free" box. During cooldown a click can instead show a rewarded ad, and the ad's success
 * callback opens a randomly chosen ad box. Opening either kind of box restarts the cooldown,
 * saves, and schedules a local notification for the new time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using THUtils;
using _WildCity;
using GameAnalyticsSDK;
using _WildCity.Rewards;
using Google2u;

/// <summary>
/// UI for the free chest button in the Level select menu
/// </summary>
public class FreeBoxUI : Singleton<FreeBoxUI>
{
	[SerializeField] private RectTransform _freeBoxText;
	[SerializeField] private Text _timeRemainingText;
	[SerializeField] private Text _openText;
	[SerializeField] private THButton _button;
	[SerializeField] private GameObject _highlight;
    [SerializeField] private GameObject _activateOnActive;
	[SerializeField] private RectTransform _tooltipPosition;

    [SerializeField] private Pulsating _pulsating;

	[SerializeField] private RectTransform _adPanel;

	public bool FreeBoxAvailable
	{
		// True only after the saved time has passed and the FreeBoxesUnlock tutorial step is done.
		get { return DateTime.Now > CloudOnce.CloudVariables.FreeBoxAvailable && TutorialManager.Instance.IsDone(TutorialManager.TutorialType.FreeBoxesUnlock); }
	}
	
	protected override void Awake()
	{
		base.Awake();
		_button.onClick.AddListener(OnButtonClick);
		_button.OnDisabledClick.AddListener(OnDisabledClick);
    }

    private void OnEnable()
    {
        // Unity stops an object's coroutines when it is disabled, so the update loop is restarted
        // on every enable.
        if (isActiveAndEnabled)
			StartCoroutine(DoUpdate());
	}

	public void CreateBox()
	{
		// Opens a "Free" box directly, without touching the cooldown or the notification.
		RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateGenericRewardBox("Free"));
        CloudManager.Instance.Save();
    }

	private void OnDisabledClick()
	{
		TooltipManager.Instance.Show("Tooltip.FreeBox", _tooltipPosition.position, new Vector2(0.5f, 1f));
	}

	private void OnButtonClick()
	{
		if (DateTime.Now >= CloudOnce.CloudVariables.FreeBoxAvailable)
		{
			ProcessFreeRewardBox("Free");
		}
		else
		{
			// During cooldown the click does nothing unless an ad is ready; GetAdBox runs as the
			// ad's reward callback.
			if (FreeLifeButton.IsAdReady())
			{
				AdManager.Instance.SetAdData(GetAdBox, null, null, "FreeAdBox");
				AdManager.Instance.ShowAd();
			}
		}
	}

	public void GetAdBox()
	{
		string[] boxes = {"FreeAd1", "FreeAd2" };
		// Random.Range with int bounds excludes the upper bound, so the index is 0 or 1.
		ProcessFreeRewardBox(boxes[UnityEngine.Random.Range(0, boxes.Length)]);
	}

	private void ProcessFreeRewardBox(string BoxID)
	{

		_highlight.SetActive(false);
		RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateGenericRewardBox(BoxID),true,-1,()=>{
			TutorialManager.Instance.CheckNotificationPopupFreeBox ();});

		// The cooldown length comes from the timing config in minutes; e.g. 240 sets the next free
		// box four hours from now.
		CloudOnce.CloudVariables.FreeBoxAvailable = DateTime.Now.AddMinutes(GSTimingConfig.Instance.GetRow(GSTimingConfig.rowIds.FreeBoxTime)._TimeInMinutes);
        CloudManager.Instance.Save();
        LocalNotificationsManager.Instance.FreeChest(CloudOnce.CloudVariables.FreeBoxAvailable);
    }

    private IEnumerator DoUpdate()
    {
		_button.interactable = true;
		yield return null;
        while (true)
        {
			// While waiting, the button stays clickable only when an ad is ready, and the ad panel
			// replaces the free box text.
			if (DateTime.Now <= CloudOnce.CloudVariables.FreeBoxAvailable)
			{
				_timeRemainingText.gameObject.SetActive(true);
				_openText.gameObject.SetActive(false);
				_button.interactable = FreeLifeButton.IsAdReady();
				_timeRemainingText.text = CloudOnce.CloudVariables.FreeBoxAvailable.Subtract(DateTime.Now).ToReadable(true, true);
                _activateOnActive.SetActive(false);
                _pulsating.enabled = false;
				_freeBoxText.gameObject.SetActive(!FreeLifeButton.IsAdReady());
				_adPanel.gameObject.SetActive (FreeLifeButton.IsAdReady ());

            }
            else
            {
				_timeRemainingText.gameObject.SetActive(false);
				_openText.gameObject.SetActive(true);
				_pulsating.enabled = true;
				_button.interactable = true;
                _activateOnActive.SetActive(true);
				_freeBoxText.gameObject.SetActive(true);
				_adPanel.gameObject.SetActive (false);
			}
            yield return new WaitForSeconds(1);
        }
    }
	
}
