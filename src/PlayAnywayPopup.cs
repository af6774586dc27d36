/*
 * Popup that warns before a game starts, offering to play anyway, to take an optional alternative
 * action, or to close. Every exit goes through Hide, which runs the onClosed callback given to
 * Show once, and only if the panel was actually showing.
 */
using System;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class PlayAnywayPopup : Singleton<PlayAnywayPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Text _text;
    [SerializeField] private GameObject _warningIcon;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _alternativeButton;
    [SerializeField] private Text _alternativeText;
    [SerializeField] private Button _closeButton;

    private Action _alternative;
    private Action _onClosed;

    protected override void Awake()
    {
        base.Awake();

        _playButton.onClick.AddListener(PlayAnyway);
        _alternativeButton.onClick.AddListener(DoAlternative);
        _closeButton.onClick.AddListener(Hide);
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(string text, Action alternative, string alternativeLabel, bool isWarning = false, Action onClosed = null)
    {
        _alternative = alternative;
        _onClosed = onClosed;

        _text.text = text;
        _warningIcon.SetActive(isWarning);
        // The alternative button appears only when an alternative action was supplied.
        _alternativeButton.gameObject.SetActive(alternative != null);
        _alternativeText.text = alternativeLabel;

        _panel.SetActive(true);
        _bg.raycastTarget = true;
        var anim = _panel.GetComponentInChildren<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("show");
        }
    }

    public void Hide()
    {
        bool wasShown = IsShown();
        _panel.SetActive(false);
        _bg.raycastTarget = false;

        // The callback is cleared before it runs, so a second Hide, or a Show made inside the
        // callback, is not affected by this call.
        Action onClosed = _onClosed;
        _onClosed = null;
        if (wasShown && onClosed != null)
        {
            onClosed();
        }
    }

    private void PlayAnyway()
    {
        Hide();
        StartGameButton.Instance.StartGame(true);
    }

    private void DoAlternative()
    {
        // Hide leaves _alternative untouched, but it is copied first so that a Show triggered by
        // onClosed can't swap in a different action.
        Action alternative = _alternative;
        Hide();
        if (alternative != null)
        {
            alternative();
        }
    }
}
