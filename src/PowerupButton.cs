/*
 * Holds the powerup button's UI pieces and exposes them read-only, so other code can set the icon,
 * countdown fill, level label and button state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupButton : THUtils.Singleton<PowerupButton>
{
    [SerializeField] private Image _icon;
    [SerializeField] private Image _countdownImage;
    [SerializeField] private Button _button;
    [SerializeField] private Text _levelText;
    [SerializeField] private GameObject _levelParent;

    public Image Icon { get { return _icon; } }
    public Image CountdownImage { get { return _countdownImage; } }
    public Button Button { get { return _button; } }
    public Text LevelText { get { return _levelText; } }
    public GameObject LevelParent { get { return _levelParent; } }

    public void Start()
    {
        // The countdown overlay starts empty until other code fills it.
        _countdownImage.fillAmount = 0;
    }
}
