/*
 * Plays one-shot and looping sound effects by adding an AudioSource to this object per call. Each
 * source is configured from AudioClipSettings, and the object's rotation follows the camera so the
 * listener faces the same way.
 */
using UnityEngine;
using UnityEngine.Audio;

using THUtils;

using _WildCity;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual;
using _WildCity.Map;
using AdvancedInspector;

public class AudioManager : Singleton<AudioManager>
{
    private AudioClipSettings _audioClipSettings;
    private AudioListener _audioListener;

    protected override void Awake()
    {
        _audioClipSettings = AudioClipSettings.Instance;
        _audioListener = GetComponent<AudioListener>();
    }
    
    public void OnEnable()
    {
        // Re-registers this component as the shared instance each time it is enabled.
        _instance = this;
    }

    public AudioSource PlayEffect(AudioClip clip, float pitch = -1, bool loop = false)
    {
        if(clip == null)
        {
            return null;
        }

        // Every call adds its own component, so overlapping effects never cut each other off.
        AudioSource source = gameObject.AddComponent<AudioSource>();

        source.clip = clip;
        // The -1 default means normal pitch. Any value above -1 is used as given.
        source.pitch = pitch > -1 ? pitch : 1;
        source.loop = loop;
        
        AudioClipSettings.AudioClipSettingsHolder holder;
        if (_audioClipSettings.Settings.TryGetValue(clip, out holder))
        {
            source.volume = holder.Volume;
            source.outputAudioMixerGroup = holder.MixerGroup;
        }
        else
        {
            // An unlisted clip still plays, at the source's default volume and output.
            Debug.LogWarning("Playing sound that has no Mixer! " + clip, clip);
        }

        source.Play();
        if (!loop)
        {
            // Removal waits for the clip's playback length plus a 0.1 second margin. For example,
            // a 2 second clip at pitch 2 is removed after 1.1 seconds. Looping sources stay until
            // removed through the returned component.
            Destroy(source, clip.length / Mathf.Abs(source.pitch) + 0.1f);
        }

        return source;
    }

    void Update()
    {
        if(CameraController.Instance != null)
        {
            // Keeps the listener's orientation matched to the camera so stereo panning follows the
            // view.
            transform.rotation = CameraController.Instance.transform.rotation;
        }
    }

    public void SetListenerActive(bool active)
    {
        _audioListener.enabled = active;
    }
}
