/*
 * Hides its object each time it is enabled; Crash forces a Crashlytics crash.
 */
using Fabric.Crashlytics;
using UnityEngine;

public class DebugButtons : MonoBehaviour
{

    private void OnEnable()
    {
        gameObject.SetActive(false);
    }

    public void Crash()
    {
        Crashlytics.Crash();
    }
}
