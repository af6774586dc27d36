/*
 * Moves the object up and down by adding a looping curve's value to its starting local height. The
 * loop length is the time of the curve's last key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityQuery;

public class AnimateY : MonoBehaviour
{
    [SerializeField] private AnimationCurve _curve;
    [SerializeField] private bool _startRandomTime;

    private float _maxTime;
    private float _time;

    private float _startY;
    
    // Use this for initialization
    void Start ()
    {
        _maxTime = _curve.keys[_curve.keys.Length - 1].time;

        _startY = transform.localPosition.y;
        if (_startRandomTime)
        {
            // A random start phase keeps several copies from moving in step.
            _time = UnityEngine.Random.Range(0.0f, _maxTime);
        }

    }
    
    // Update is called once per frame
    void Update () {

        _time += Time.deltaTime;

        if(_time > _maxTime)
        {
            // Subtracting keeps the overshoot instead of snapping to zero. For example, with a max
            // of 2, a time of 2.03 becomes 0.03.
            _time -= _maxTime;
        }

        transform.localPosition = transform.localPosition.WithY(_startY + _curve.Evaluate(_time));

    }
}
