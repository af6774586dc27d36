/*
 * Keeps the game's save state in sync with CloudOnce cloud variables while the app runs. Awake
 * keeps one persistent instance and subscribes to cloud events, and Start runs Inititalize, which
 * prepares local data, loads the app start state and calls Cloud.Initialize. The initialize and
 * load handlers update counters, purchases and IDs. New cloud values start a coroutine that
 * reloads funds and inventories and then reopens the Menu scene. Save copies coins and lives into
 * cloud variables and limits storage writes with two timers that FixedUpdate counts down, while
 * OnApplicationPause sends any queued write.
 */
using System;
using System.Collections;
using SIS;
using _WildCity;
using _WildCity.Rewards;
using GameAnalyticsSDK;
using THUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Stored in the cloud as an int through casts, so member order is the stored value: DidntAsk 0,
/// NoThanks 1, AlreadyRated 2; reordering members changes what saved numbers mean.
/// </summary>
public enum AppRatingResponse
{
    DidntAsk,
    NoThanks,
    AlreadyRated
}

public class CloudManager : Singleton<CloudManager>
{
    #region Public

    public string appIdAndroid = "com.galbezo.wildcity";
    public string appIdIOS = "1135518490";

    public AppRatingResponse appRatingResponse
    {
        get { return (AppRatingResponse) CloudOnce.CloudVariables.AppRatingResponse; }
        set { CloudOnce.CloudVariables.AppRatingResponse = (int) value; }
    }

    #endregion

    #region Private
    
    /// <summary>
    /// Save throttle timers in seconds, counted down in FixedUpdate: _saveReqDelay delays the first
    /// write, and _saveBlockTime is the window in which further Save calls only set _saveRequested.
    /// </summary>
    private float _saveBlockTime = 0.0f;

    private float _saveReqDelay = 0.0f;

    private bool _saveRequested = false;

    /// <summary>
    /// True when PlayerPrefs had no CloudOnceDevString key, captured in Awake before initialization
    /// runs.
    /// </summary>
    private bool _freshInstall = false;

    #endregion

    protected override void Awake()
    {
        // A second instance removes its whole GameObject and skips subscribing, so the handlers
        // are attached by one instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        _freshInstall = !PlayerPrefs.HasKey("CloudOnceDevString");

        CloudOnce.Cloud.OnCloudLoadComplete += CloudOnOnCloudLoadComplete;
        CloudOnce.Cloud.OnNewCloudValues += CloudOnOnNewCloudValues;
        CloudOnce.Cloud.OnSignedInChanged += CloudOnSignedIn;
        CloudOnce.Cloud.OnSignInFailed += CloudOnOnSignInFailed;
        CloudOnce.Cloud.OnInitializeComplete += CloudOnOnInitializeComplete;

        base.Awake();
    }

    /// <summary>
    /// Loads the inventories, waits until AppStartManager reports full loading progress plus one
    /// more frame, then overwrites coins and lives with the cloud values, loads the inventories
    /// again so they match the new data, and reopens the Menu scene.
    /// </summary>
    private IEnumerator RunReloadAfterCloudChange()
    {
        PlayerInventory.Load();
        RewardBoxesInventory.Load();
        
        while (AppStartManager.LoadingProgress < 1f)
        {
            yield return null;
        }

        yield return null;
        
        DBManager.SetFunds("coins", CloudOnce.CloudVariables.Coins);
        DBManager.SetFunds("lifes", CloudOnce.CloudVariables.Lifes);

        PlayerInventory.Load();
        RewardBoxesInventory.Load();

        Log("CloudManager: CloudOnOnNewCloudValues: game state level: " + CloudOnce.CloudVariables.LevelReached + ", coins: " + CloudOnce.CloudVariables.Coins);
        
        yield return null;

        SceneManager.LoadSceneAsync("Menu");

        yield return null;
    }

	private void CloudOnOnNewCloudValues(string[] changedKeys)
    {
        Log("CloudManager:CloudOnOnNewCloudValues:keys changed:" + (changedKeys?.Length ?? 0));

        if (changedKeys != null && changedKeys.Length > 0)
        {
            Instance.StartCoroutine(RunReloadAfterCloudChange()); 
        }
    }

    private void CloudOnOnInitializeComplete()
    {
        Log("CloudManager:CloudOnOnInitializeComplete");

        // When cloud saving is off, the load-complete handler is run directly with success, so its
        // fresh-install disk save still happens.
        if (!CloudOnce.Cloud.CloudSaveEnabled)
        {
            CloudOnOnCloudLoadComplete(success: true);
        }

        CloudOnce.CloudVariables.GameStartCount++;

        // A starter pack flag from the cloud is moved into ShopPackages and then cleared, so each
        // setting of the flag is applied once.
        if (CloudOnce.CloudVariables.StarterPackageBought)
        {
            ShopPackages.SetPackBought(ShopPackages.Packages.starterPackage);
            CloudOnce.CloudVariables.StarterPackageBought = false;
        }

        if (string.IsNullOrEmpty(CloudOnce.CloudVariables.UniqueID))
        {
            CloudOnce.CloudVariables.UniqueID = Guid.NewGuid().ToString();
            GameAnalytics.SetCustomId(CloudOnce.CloudVariables.UniqueID);
            TrackingHandler.SetCustomId(CloudOnce.CloudVariables.UniqueID);
        }
            
        // Save runs through DelayExec with a delay of 1, copying funds and starting the write
        // throttle so the changes above reach storage.
        this.DelayExec(1f, () => Save());
    }

    private void CloudOnOnSignInFailed()
    {
        Log("XX Cloud XX SignedInFailed");
        SetCloudLoginStatus(false);
    }

    public void SetCloudLoginStatus(bool isLoggedIn)
    {
        Debug.Log("SetCloudLoginStatus:" + isLoggedIn);

        // Absence of the HasAbortedLogin key means sign-in is allowed; setting it turns off
        // automatic sign-in on the next start, because Inititalize reads it through
        // GetCloudLoginStatus.
        if (isLoggedIn)
        {
            PlayerPrefs.DeleteKey("HasAbortedLogin");
        }
        else
        {
            PlayerPrefs.SetInt("HasAbortedLogin", 1);
        }
    }

    public bool GetCloudLoginStatus()
    {
        return !PlayerPrefs.HasKey("HasAbortedLogin");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CloudOnce.Cloud.OnCloudLoadComplete -= CloudOnOnCloudLoadComplete;
        CloudOnce.Cloud.OnNewCloudValues -= CloudOnOnNewCloudValues;
        CloudOnce.Cloud.OnSignedInChanged -= CloudOnSignedIn;
        CloudOnce.Cloud.OnSignedInChanged -= CloudOnSignedInChanged;
        CloudOnce.Cloud.OnSignInFailed -= CloudOnOnSignInFailed;
        CloudOnce.Cloud.OnInitializeComplete -= CloudOnOnInitializeComplete;
    }

    private void CloudOnSignedInChanged(bool isSignedIn)
    {
        Log("XX Cloud XX SignInChanged: " + isSignedIn);
        SetCloudLoginStatus(isSignedIn);
    }

    private void CloudOnSignedIn(bool success)
    {
        Log("XX Cloud XX SignedIn: " + success);

        if (success)
        {
            GameAnalytics.NewDesignEvent("service:playgames:connected", 1f);
            TrackingHandler.TrackEvent("service", "success", "cloud");
            SetCloudLoginStatus(true);
        }
    }

    private void CloudOnOnCloudLoadComplete(bool success)
    {
        // On a fresh install with a non-negative LevelReached, the loaded values are written to
        // local disk at once.
        if (_freshInstall && CloudOnce.CloudVariables.LevelReached >= 0)
        {
            CloudOnce.Internal.DataManager.SaveToDisk();
        }
        Log("XX Cloud XX CloudLoadComplete: " + success);
    }

    #region Manager functions

    private static void Log(string logText)
    {
    }

    public void Save()
    {
        if (CloudOnce.CloudVariables.LevelReached >= 0)
        {
            CloudOnce.CloudVariables.Coins = DBManager.GetFunds("coins");
            CloudOnce.CloudVariables.Lifes = DBManager.GetFunds("lifes");
            // Example: the first Save writes about 1 second later and opens a 10 second window;
            // calls during that window only set _saveRequested, so together they produce one more
            // write when the window ends.
            if (_saveReqDelay <= 0.0f && _saveBlockTime <= 0.0f)
            {
                _saveReqDelay = 1f;
                _saveBlockTime = 10f;
            }
            else
            {
                if (_saveBlockTime >= 0.0f)
                {
                    _saveRequested = true;
                }
            }
        }
    }

    public void Start()
    {
        StartCoroutine(Inititalize());
    }

    IEnumerator Inititalize()
    {
        CloudOnce.Internal.DataManager.InitDataManager();
        yield return null;

        if (!string.IsNullOrEmpty(CloudOnce.CloudVariables.UniqueID))
        {
            GameAnalytics.SetCustomId(CloudOnce.CloudVariables.UniqueID);
            TrackingHandler.SetCustomId(CloudOnce.CloudVariables.UniqueID);
        }

        AppStartManager.Load();
        yield return null;

        bool autoSignIn = GetCloudLoginStatus();
        // Auto sign-in needs no recorded aborted login and, on Android only, available Google Play
        // Services.
        autoSignIn &= Application.platform != RuntimePlatform.Android || IsPlayServicesAvailable();
        CloudOnce.Cloud.Initialize(true, autoSignIn, true);

        yield return null;
    }

    #endregion
    #region Unity MonoBehaviour functions

    public void OnApplicationPause(bool pause)
    {
        // Going to the background sends a queued write at once instead of waiting for the block
        // window.
        if (pause && _saveRequested)
        {
            _saveRequested = false;
            CloudOnce.Cloud.Storage.Save();
        }

        if (!pause)
        {
            CloudOnce.CloudVariables.GameStartCount++;
        }
    }

    public void FixedUpdate()
    {
        if (_saveReqDelay > 0)
        {
            _saveReqDelay -= Time.unscaledDeltaTime;
            if (_saveReqDelay <= 0)
            {
                CloudOnce.Cloud.Storage.Save();
            }
        }

        if (_saveBlockTime > 0)
        {
            _saveBlockTime -= Time.unscaledDeltaTime;
        }

        if (_saveBlockTime <= 0 && _saveRequested)
        {
            _saveRequested = false;
            CloudOnce.Cloud.Storage.Save();
        }
    }

    #endregion

    private static bool IsPlayServicesAvailable()
    {
        AndroidJavaClass googleAPI =
            new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
        AndroidJavaObject googleAPIInstance = googleAPI.CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        // The JNI call asks GoogleApiAvailability about the current Unity activity; result code 0
        // means services are available.
        int available = googleAPIInstance.Call<int>("isGooglePlayServicesAvailable", playerActivity);
        return available == 0;
    }
}
