/*
 * Drives the start-up loading bar. Awake shows the loading view and hides the splash. Then, at
 * most once every 0.05 seconds, the bar fill steps 0.05 toward the progress reported by
 * AppStartManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppStartLoadingBar : MonoBehaviour
{
    [SerializeField] GameObject overlay;
    [SerializeField] GameObject loading;
    [SerializeField] GameObject splash;

    [SerializeField] Image barFiller;
    
    float _nextUpdateTime = 0;
    float _targetProgress;
    float _currentProgress = 0;

    protected void Awake()
    {
        Debug.Log("Awake->Loading Active");
        
        loading.SetActive(true);
        splash.SetActive(false);
    }

    void FixedUpdate()
    {
        if (Time.time >= _nextUpdateTime)
        {
            _nextUpdateTime = Time.time + 0.05f;

            _targetProgress = AppStartManager.LoadingProgress;

            // A single step can overshoot the target. For example, 0.45 rises to 0.50 against a
            // target of 0.47.
            if (_currentProgress < _targetProgress)
            {
                _currentProgress += 0.05f;
                barFiller.fillAmount = _currentProgress;
            }
            else if(_targetProgress >= 1.0f)
            {
                overlay.SetActive(false);
                gameObject.SetActive(false);
            }
        }
    }

}
