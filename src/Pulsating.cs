/*
 * Loops the object's scale through _scaleMultiplier using unscaled time, so it keeps pulsing while
 * the game is paused. While an attached Button is not interactable, the object holds its original
 * scale.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Pulsating : MonoBehaviour
{
    [SerializeField] private AnimationCurve _scaleMultiplier;
    private float _time;
    private Vector3 _originalScale;
    private float _animLength;
    private Button _button;

    private void Awake()
    {
        _originalScale = transform.localScale;
        // The loop length is the time of the curve's last key, so the curve needs at least one
        // key.
        _animLength = _scaleMultiplier.keys.Last().time;
        _button = GetComponent<Button>();
    }

    private void Update()
    {
        if (_button != null && !_button.interactable)
        {
            if (transform.localScale != _originalScale)
            {
                transform.localScale = _originalScale;
            }
            return;
        }

        transform.localScale = _originalScale * _scaleMultiplier.Evaluate(_time);
        _time += Time.unscaledDeltaTime;

        if (_time >= _animLength)
        {
            // Subtracting instead of resetting to zero keeps the overshoot, so the phase doesn't
            // drift.
            _time -= _animLength;
        }
    }
}
