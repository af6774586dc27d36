/*
 * Runs the app's startup sequence. It restores a saved language, loads the player inventory, and
 * then takes one of two paths. If no quality level has been stored, it loads a performance test
 * scene. Otherwise it re-applies the stored level and moves from the initial loading scene to the
 * menu. Awake keeps a single instance alive across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using THUtils;

public class AppStartManager : Singleton<AppStartManager> {

    public static float LoadingProgress { get; set; }

    public static void Load() {
        if (PlayerPrefs.HasKey("lang")) SmartLocalization.LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString("lang"));
        Debug.Log("AppStartManager.Load, progress: " + LoadingProgress);
        // Progress advances in fixed steps of 0.1, 0.2 and 0.4 for a loading display to read.
        LoadingProgress = 0.1f;
        PlayerInventory.Load();
        LoadingProgress = 0.2f;
        Debug.Log("AppStartManager.Load, progress: " + LoadingProgress);
        if (!_WildCity.QualityManager.IsQualityDefined()) {
            SceneManager.LoadSceneAsync("PerformanceTest");
        }
        else {
            _WildCity.QualityManager.CurrentQualityLevel = _WildCity.QualityManager.CurrentQualityLevel;
            LoadingProgress = 0.4f;
            Debug.Log("AppStartManager.Load, progress: " + LoadingProgress);
            switch (SceneManager.GetActiveScene().name) {
                case "LoadingInitial":
                    SceneManager.LoadSceneAsync("Menu");
                    break;
            }
        }
    }

    protected override void Awake() {
        // A duplicate created when a scene loads again destroys its whole root object, so only the
        // first instance survives.
        if (_instance != null) {
            Destroy(transform.root.gameObject);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(transform.root.gameObject);
        LoadingProgress = 0;
    }
}
