// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio's mixer types (Unity cannot be had here): nothing sounds, but a source plays for its clip's length in unscaled time and the mixer keeps its values.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float _length = 1f;

        public float length { get { return _length; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;
        bool _playing;
        float _startTime;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return _outputAudioMixerGroup; } set { _outputAudioMixerGroup = value; } }

        // Audio is not slowed by Time.timeScale: the clip lasts length / |pitch| seconds of unscaled time.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null) return false;
                if (_loop || _pitch == 0f) return true;
                return Time.unscaledTime - _startTime < _clip.length / Mathf.Abs(_pitch);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop() { _playing = false; }

        void OnDisable() { _playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixerSnapshot : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned, unlike Unity, which returns false for a
            // name the mixer does not expose.
            _values[name] = value;
            return true;
        }

        /// <summary>
        /// Only names set here are found, whereas Unity also reports an exposed parameter's value
        /// from the mixer asset.
        /// </summary>
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
    }
}
