/*
 * Asset-backed singleton that maps audio clips to a volume and mixer group. AudioManager reads
 * this map when it plays a clip.
 */
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;
using AdvancedInspector;
using System;

public class AudioClipSettings : THUtils.ScriptableSingleton<AudioClipSettings>
{
    [Serializable]
    public class AudioClipSettingsHolder
    {
        public AudioMixerGroup MixerGroup;
        /// <summary>
        /// A clip added to the map plays at full volume until this is changed.
        /// </summary>
        public float Volume = 1;

        public override string ToString()
        {
            return string.Format("Volume: {0}, MixerGroup: {1}", Volume, MixerGroup);
        }
    }

    [Serializable]
    public class AudioClipSettingsDictionary : UDictionary<AudioClip, AudioClipSettings.AudioClipSettingsHolder>
    {
    }

    public AudioClipSettingsDictionary Settings = new AudioClipSettingsDictionary();
}
