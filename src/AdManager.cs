/*
 * Plays a Unity Ads video on request and routes its outcome to callbacks set beforehand. SetAdData
 * stores the finished and failed callbacks and can wire a button to open the ad panel. ShowAd then
 * disables the scene's EventSystem to block UI input and starts the ad. If no ad is ready, it
 * records a failure at once. HandleShowResult queues each outcome, and Update handles one per
 * frame: it restores input, runs the matching callback and clears both callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityQuery;

public class AdManager : THUtils.Singleton<AdManager>
{
    [SerializeField]
    private GameObject _panel;
    private Button _button;

    private string _zoneID;

    private GameObject _eventSystem;

    [SerializeField]
    private Text _text;

    private Action _onFinishedAd;
    private Action _onFailedAd;
    private string _analyticsCategory;

    /// <summary>
    /// Pending outcomes in arrival order. Update consumes one per frame from the front.
    /// </summary>
    private List<ShowResult> AdShowResults = new List<ShowResult>();


    public void OnEnable()
    {
        _instance = this;
    }

    /// <summary>
    /// OnEnable registers this component on every enable. OnDisable clears the instance only while
    /// it still points here, so a newer instance is not unset.
    /// </summary>
    public void OnDisable()
    {
        if (_instance == this)
            _instance = null;
    }

    private void Start()
    {
        // ShowAd and Update rely on this reference, so neither may run before Start.
        _eventSystem = EventSystem.current.gameObject;
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            // The second argument turns on Unity Ads test mode.
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", true);
            Debug.Log("Using Unity Ads Version " + Advertisement.version);
        }
    }

    public void Update()
    {
        if (AdShowResults.Count > 0)
        {
            ShowResult result = AdShowResults[0];

            _eventSystem.SetActive(true);

            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    if (_onFinishedAd != null)
                    {
                        _onFinishedAd();
                    }
                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    if (_onFailedAd != null)
                    {
                        _onFailedAd();
                    }
                    break;
            }

            // Callbacks are single-use. If two outcomes are queued for one SetAdData call, the
            // second one runs no callback.
            _onFinishedAd = null;
            _onFailedAd = null;

            AdShowResults.RemoveAt(0);

        }
    }

    public void ShowAdPopup()
    {
        _panel.SetActive(true);

        if (_button)
        {
            // The listener removes itself on the first click, so the button opens the panel only
            // once per SetAdData call.
            _button.onClick.RemoveListener(ShowAdPopup);
        }
    }

    public void ShowAd()
    {
        // Empty and null zone IDs are treated alike: both reach Advertisement.Show as null.
        if (_zoneID.IsNullOrEmpty())
        {
            _zoneID = null;
        }
        if (Advertisement.IsReady())
        {
            _eventSystem.SetActive(false);
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(_zoneID, options);
        }
        else
        {
            // With no ad ready, the failure still goes through the queue. _onFailedAd therefore
            // runs on the next Update, and the EventSystem, which was never disabled on this path,
            // is just set active again.
            HandleShowResult(ShowResult.Failed);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        AdShowResults.Add(result);
    }


    public void SetAdData(Action onFinishedAd, Action onFailedAd, string adText, string analyticsCategory = "Undefined", Button button = null)
    {
        _onFinishedAd = onFinishedAd;
        _onFailedAd = onFailedAd;

        if (_text != null)
        {
            _text.text = adText;
        }

        _analyticsCategory = analyticsCategory;

        if (button)
        {
            _button = button;
            _button.onClick.AddListener(ShowAdPopup);
        }
    }
}
