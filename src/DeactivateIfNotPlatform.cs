/*
 * Turns its GameObject off in Awake unless the app runs on the platform chosen in the inspector.
 */
using UnityEngine;

public class DeactivateIfNotPlatform : MonoBehaviour
{
    [SerializeField] private RuntimePlatform _platform;

    private void Awake()
    {
        if (Application.platform != _platform)
        {
            gameObject.SetActive(false);
        }
    }
}
