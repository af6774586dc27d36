/*
 * Plays a click sound and a scale bounce when this object's Button is clicked or its Toggle turns
 * on. The scale follows _scaleCurve over _animTime through a DOTween float tween, then returns to
 * the scale read in Start. The audio source and the toggle-sound counter are static, so every
 * instance shares them.
 */
using DG.Tweening;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class OnClickFeedback : MonoBehaviour
{
    [SerializeField] private AnimationCurve _scaleCurve;
    [SerializeField] private float _animTime = 0.3f;
    [SerializeField] private AudioClip _audioEffect;

    private Vector3 _originalScale;
    /// <summary>
    /// Shared, so a new click sound starts only when the last one has finished playing.
    /// </summary>
    private static AudioSource _audioSource;
    /// <summary>
    /// Shared count of toggle-on events to swallow, starting at 1: the first toggle turned on by
    /// any instance gives no feedback, and all later ones do.
    /// </summary>
    private static int _blockToggleSounds = 1;

    private void Start()
    {
        _originalScale = transform.localScale;

        // A Button takes priority; the Toggle is looked up only when there is no Button.
        Button b = GetComponent<Button>();
        if (b != null)
        {
            b.onClick.AddListener(OnClick);
        }
        else
        {
            Toggle t = GetComponent<Toggle>();
            if (t != null)
            {
                t.onValueChanged.AddListener((o) =>
                {
                    // Only switching on triggers feedback; switching off is ignored.
                    if (o)
                    {
                        if (_blockToggleSounds > 0)
                        {
                            _blockToggleSounds--;
                        }
                        else
                        {
                            OnClick();
                        }
                    }
                });
            }
        }
    }

    private void OnClick()
    {
        if (_audioSource == null || !_audioSource.isPlaying)
            _audioSource = Singleton<AudioManager>.Instance.PlayEffect(_audioEffect);

        float t = 0;
        // Tweens t from 0 to 1, and each step sets the scale from the curve value converted with
        // ToVector3.
        DOTween.To(() => t, (x) =>
        {
            t = x;
            transform.localScale = _scaleCurve.Evaluate(t).ToVector3();
        }, 1, _animTime).OnComplete(() => transform.localScale = _originalScale);
    }
}
