using System;
using CloudOnce;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class AppRatePopup : Singleton<AppRatePopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Button _rateButton;
    [SerializeField] private Button _laterButton;
    [SerializeField] private Button _neverButton;
    [SerializeField] private int _minLevelReached = 5;
    [SerializeField] private float _daysBetweenQuestions = 3f;

    public bool WonLastLevel { get; set; }

    public bool MayAppear
    {
        get
        {
            return WonLastLevel &&
                   CloudManager.Instance.appRatingResponse == AppRatingResponse.DidntAsk &&
                   CloudVariables.LevelReached >= _minLevelReached &&
                   (DateTime.Now - CloudVariables.LastAppRatingQuestion).TotalDays >= _daysBetweenQuestions;
        }
    }

    protected override void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);

        _rateButton.onClick.AddListener(Rate);
        _laterButton.onClick.AddListener(Hide);
        _neverButton.onClick.AddListener(Never);
    }

    public void Show()
    {
        WonLastLevel = false;
        CloudVariables.LastAppRatingQuestion = DateTime.Now;
        CloudManager.Instance.Save();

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
        _panel.SetActive(false);
        _bg.raycastTarget = false;
    }

    private void Rate()
    {
        Answer(AppRatingResponse.AlreadyRated);
        Application.OpenURL("market://details?id=" + CloudManager.Instance.appIdAndroid);
    }

    private void Never()
    {
        Answer(AppRatingResponse.NoThanks);
    }

    private void Answer(AppRatingResponse response)
    {
        CloudManager.Instance.appRatingResponse = response;
        CloudManager.Instance.Save();
        Hide();
    }
}
