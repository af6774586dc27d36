/*
 * Shows a credits panel whose text scrolls upward endlessly under a DOTween tween. A coroutine
 * polls every 0.1 s. Once the text has passed this object's rect height plus its own height, the
 * coroutine kills the tween, resets the text and restarts through Show. Hide stops the poll and
 * the tween and resets the text position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using THUtils;

public class CreditsMenu : Singleton<CreditsMenu> {

    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _closeButton;

    [SerializeField] private RectTransform _creditsText;

    [SerializeField] private float _scrollSpeed = 10;

    private Tweener _tween;

    protected override void Awake() {
        base.Awake();

        _closeButton.onClick.AddListener(Hide);
    }

    public void Show() {
        _panel.SetActive(true);

        // A relative, incremental, linear loop moves the text up by _scrollSpeed units each second
        // without end.
        _tween = _creditsText.DOAnchorPosY(_scrollSpeed, 1, false).SetRelative().SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        StartCoroutine("Check");
    }

    private IEnumerator Check() {
        RectTransform rectTransform = GetComponent<RectTransform>();
        while (_creditsText.anchoredPosition.y < rectTransform.rect.height + _creditsText.sizeDelta.y) {
            yield return new WaitForSeconds(0.1f);
        }

        _tween.Kill(false);
        _creditsText.anchoredPosition = Vector2.zero;
        yield return null;
        Show();
    }

    public void Hide() {
        StopCoroutine("Check");
        _panel.SetActive(false);
        _tween.Kill(false);
        _creditsText.anchoredPosition = Vector2.zero;
    }
}
