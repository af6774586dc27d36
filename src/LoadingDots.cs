/*
 * Animates a loading indicator that steps one dot every half second, bouncing the count between 0
 * and 3 dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingDots : MonoBehaviour
{
    [SerializeField]
    private Text _dots;
    private float _nextUpdateTime = 0;
    private int _count = 0;
    private bool _up = true;


    /// <summary>
    /// Re-enabling restarts at zero dots going up. The timer is not reset, so the first step can
    /// come straight away.
    /// </summary>
    private void OnEnable()
    {
        _count = 0;
        _up = true;
    }

    private void FixedUpdate()
    {
        float currentTime = Time.time;
        if (currentTime >= _nextUpdateTime)
        {
            _nextUpdateTime = currentTime + 0.5f;
            if (_up)
            {
                _count++;
            }
            else
            {
                _count--;
            }

            string ret = string.Empty;
            for (int i = 0; i < _count; i++)
            {
                ret += ".";
            }
            _dots.text = ret;
            
            // At 3 the direction flips and at 0 it flips back, so the shown counts run 1, 2, 3, 2,
            // 1, 0, 1 and so on.
            if (_count >= 3)
            {
                _up = false;
            }

            if (_count <= 0)
            {
                _up = true;
            }
        }
    }

}
