/*
 * Binds a Slider both ways to GameSettings.Instance.Volume.
 */
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class VolumeSlider : MonoBehaviour
{
    private void Awake()
    {
        Slider s = GetComponent<Slider>();
        // Set before the listener is added, so the initial value isn't written back.
        s.value = GameSettings.Instance.Volume;
        s.onValueChanged.AddListener(VolumeChanged);
    }

    private void VolumeChanged(float volume)
    {
        GameSettings.Instance.Volume = volume;
    }
}
