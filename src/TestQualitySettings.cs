/*
 * Measures quality levels from the first in the list downward and keeps the first whose average
 * frame time is under 25 ms, falling back to Low. The result is applied, sent to analytics and
 * tracking, and then the Menu scene starts loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using _WildCity;

public class TestQualitySettings : MonoBehaviour
{
    [SerializeField]
    private float _testDuration;

    private IEnumerator Start()
    {
        // Raising the frame-rate cap lets the measured frame time reflect rendering cost rather
        // than the cap.
        Application.targetFrameRate = 200;
        yield return new WaitForSecondsRealtime(0.3f);

        QualityManager.QualityLevel[] qualityLevels = QualityManager.GetPossibleQualityLevelsInDecreasingOrder();

        QualityManager.QualityLevel result = QualityManager.QualityLevel.Low;
        
        // The last entry in the list is never measured; when no measured level passes, the result
        // stays Low.
        for (int i = 0; i < qualityLevels.Length - 1; i++)
        {
            QualityManager.CurrentQualityLevel = qualityLevels[i];
            // One frame is skipped after switching so the new level is in effect before counting
            // starts.
            yield return null;

            var startFrame = Time.frameCount;
            yield return new WaitForSeconds(_testDuration);

            var frameCountDelta = Time.frameCount - startFrame;
            // For example, a 2 s test that renders 100 frames averages 0.02 s (20 ms), which is
            // under 25 ms, so that level is chosen.
            var averageFrameTime = _testDuration / frameCountDelta;

            Debug.Log("Performance Test result " + qualityLevels[i] + ": " + averageFrameTime * 1000 + "ms");

            if (averageFrameTime < 25 / 1000f)
            {
                result = qualityLevels[i];
                break;
            }
        }

        QualityManager.CurrentQualityLevel = result;
        Debug.Log("Performance test done, result: " + result);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("qualitySettings:" + result);
        TrackingHandler.TrackEvent("settings", "quality", result.ToString());

        AppStartManager.LoadingProgress = 0.4f;
        Debug.Log("AppStartManager.Load, progress: " + AppStartManager.LoadingProgress);
        SceneManager.LoadSceneAsync("Menu");
    }
}
