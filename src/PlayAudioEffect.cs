/*
 * Forwards a clip to the shared AudioManager so it plays as a one-shot effect.
 */
using UnityEngine;
using UnityEngine.UI;
using AdvancedInspector;

public class PlayAudioEffect : MonoBehaviour
{
    public void PlayEffect(AudioClip clip)
    {
        AudioManager.Instance.PlayEffect(clip);
    }
}
