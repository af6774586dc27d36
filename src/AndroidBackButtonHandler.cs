/*
 * Turns the Escape key, on Android devices and in the Windows editor, into a back action that
 * depends on which scene was active at startup. In the menu scene it closes the first open overlay
 * in a fixed priority order, then falls back to returning to the run tab, and finally asks to
 * quit. In any other scene the first press opens the pause menu, and a press while paused loads
 * the menu level. The scene is read once in Start, so the handler assumes it lives only as long as
 * its scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using THUtils;

public class AndroidBackButtonHandler : MonoBehaviour {

    /// <summary>
    /// Read from the active scene name in Start and not updated afterwards.
    /// </summary>
    private bool _isMenu;

    private void Start() {
        _isMenu = SceneManager.GetActiveScene().name == "Menu";
    }

    private void Update() {
        // Android's back button arrives as KeyCode.Escape, and the editor check lets the same path
        // be tested with a keyboard.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (_isMenu) {
                    // While the tutorial hand is active the press is ignored entirely, so nothing
                    // underneath it can be dismissed mid-tutorial.
                    if (Singleton<TutorialManager>.Instance.IsHandActive()) {
                        return;
                    }

                    // Each press closes only the first open overlay in this chain, so the order
                    // decides which popup counts as topmost. For example, with a reward box and
                    // the settings popup both open, one press hides the reward box and a second
                    // press closes settings.
                    if (Singleton<RewardBoxPopup>.Instance.IsShown()) {
                        Singleton<RewardBoxPopup>.Instance.Hide();
                    }
                    else if (Singleton<BuyItemPopup>.Instance.IsShown()) {
                        Singleton<BuyItemPopup>.Instance.Hide();
                    }
                    else if (Singleton<NoFundsPopup>.Instance.IsShown()) {
                        Singleton<NoFundsPopup>.Instance.Hide();
                    }
                    else if (Singleton<SlotMachine>.Instance != null && Singleton<SlotMachine>.Instance.gameObject.activeInHierarchy) {
                        Singleton<SlotMachine>.Instance.gameObject.SetActive(false);
                    }
                    else if (Singleton<PlayAnywayPopup>.Instance.IsShown()) {
                        Singleton<PlayAnywayPopup>.Instance.Hide();
                    }
                    else if (Singleton<GooglePlayGamesFeaturesPopup>.Instance.IsShown()) {
                        Singleton<GooglePlayGamesFeaturesPopup>.Instance.Close();
                    }
                    else if (Singleton<AnimalInfoPopup>.Instance.IsShown()) {
                        Singleton<AnimalInfoPopup>.Instance.Hide();
                    }
                    else if (Singleton<PowerupInfoPopup>.Instance.IsShown()) {
                        Singleton<PowerupInfoPopup>.Instance.Hide();
                    }
                    else if (Singleton<SettingsPopupscript>.Instance.IsShown()) {
                        Singleton<SettingsPopupscript>.Instance.Close();
                    }
                    else if (Singleton<AnimalSleepingPopup>.Instance.IsShown()) {
                        Singleton<AnimalSleepingPopup>.Instance.Close();
                    }
                    else if (Singleton<QuitAppPopup>.Instance.IsShown()) {
                        Singleton<QuitAppPopup>.Instance.Close();
                    }
                    else if (Singleton<MainMenuController>.Instance.CurrentTabIndex != MainMenuController.MENU_TAB_RUN) {
                        Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_RUN, false);
                    }
                    else if (_WildCity.UI.PopupManager.Instance.IsShown()) {
                        _WildCity.UI.PopupManager.Instance.Close();
                    }
                    else {
                        Singleton<QuitAppPopup>.Instance.Show();
                    }
                }
                else {
                    if (!Singleton<_WildCity.Menu.PauseMenu>.Instance.IsPause) {
                        Singleton<_WildCity.Menu.PauseMenu>.Instance.Show();
                    }
                    else {
                        _WildCity.Map.MapManager.LoadMenuLevel();
                    }
                }
            }
        }
    }
}
