/*
 * Drives a settings panel whose toggles mirror GameSettings flags. Show first copies the current
 * settings into the toggles with _updating set, so the toggle callbacks, which all go through
 * Apply, do not write the values straight back. It then opens the panel, makes the background
 * catch raycasts, plays the show animation and tells the main menu. Close hides the panel and lets
 * raycasts pass the background again.
 */
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupscript : Singleton<SettingsPopupscript>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Toggle _soundToggle;
    [SerializeField] private Toggle _musicToggle;
    [SerializeField] private Toggle _notificationsToggle;
    [SerializeField] private Toggle _shadowsToggle;
    [SerializeField] private Button _closeButton;

    private bool _updating;

    protected override void Awake()
    {
        base.Awake();

        // Each listener captures the new toggle state and writes one setting, but only through
        // Apply's guard.
        _soundToggle.onValueChanged.AddListener(isOn => Apply(() => GameSettings.Instance.SFXEnabled = isOn));
        _musicToggle.onValueChanged.AddListener(isOn => Apply(() => GameSettings.Instance.MusicEnabled = isOn));
        _notificationsToggle.onValueChanged.AddListener(isOn => Apply(() => GameSettings.Instance.AllowNotifications = isOn));
        _shadowsToggle.onValueChanged.AddListener(isOn => Apply(() => GameSettings.Instance.ShadowEnabled = isOn));
        _closeButton.onClick.AddListener(Close);
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show()
    {
        // Assigning isOn fires onValueChanged when the value differs, and the flag makes Apply
        // drop those calls during this sync.
        _updating = true;
        _soundToggle.isOn = GameSettings.Instance.SFXEnabled;
        _musicToggle.isOn = GameSettings.Instance.MusicEnabled;
        _notificationsToggle.isOn = GameSettings.Instance.AllowNotifications;
        _shadowsToggle.isOn = GameSettings.Instance.ShadowEnabled;
        _updating = false;

        _panel.SetActive(true);
        _bg.raycastTarget = true;
        // Passing true also finds an Animator on an inactive child.
        var anim = _panel.GetComponentInChildren<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("show");
        }

        // The main menu is notified only when an instance of it exists.
        if (Singleton<MainMenuController>.Instance != null)
        {
            Singleton<MainMenuController>.Instance.OnOpenSettings();
        }
    }

    public void Close()
    {
        _panel.SetActive(false);
        _bg.raycastTarget = false;
    }

    private void Apply(System.Action change)
    {
        if (!_updating)
        {
            change();
        }
    }
}
