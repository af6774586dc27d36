using THUtils;
using UnityEngine;

/// <summary>
/// The menu's loading screen: it covers the menu while it is built after a run (the first time the app start's
/// loading bar does that) until the level map is ready.
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{
    [SerializeField] private GameObject _panel;

    protected override void Awake()
    {
        base.Awake();

        if (AppStartManager.LoadingProgress >= 1f)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show()
    {
        _panel.SetActive(true);
    }

    public void Hide()
    {
        _panel.SetActive(false);
    }
}
