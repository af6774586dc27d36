/*
 * Singleton that stores audio, shadow and notification settings and applies each change at once.
 * SFX, music and volume are saved to PlayerPrefs and pushed to the audio mixer or the listener.
 * The notification flag is saved to a cloud variable. Awake applies the stored values at startup
 * and turns shadows on when they were never set.
 */
using UnityEngine.Audio;
using THUtils;
using UnityEngine;
using UTNotifications;

public class GameSettings : Singleton<GameSettings>
{
	[SerializeField]
	private AudioMixer _mixer;

	protected override void Awake() {
		// If an instance is already registered, this one skips all setup.
		if(Instance != null)
			return;
		base.Awake();

		AudioListener.volume = Volume;

		if(!PlayerPrefs.HasKey("EnableShadow"))
		{
			ShadowEnabled = true;
		}

		// 0 leaves the mixer group unattenuated and -80 effectively mutes it.
		_mixer.SetFloat("VolumeSFX", SFXEnabled ? 0 : -80);
		_mixer.SetFloat("VolumeMusic", MusicEnabled ? 0 : -80);

		// Notification state is applied only after the inventory has loaded and a TutorialManager
		// exists.
		PlayerInventory.Loaded += () => this.DelayUntil(() => Singleton<TutorialManager>.Instance != null, 
			() => Manager.Instance.SetNotificationsEnabled(AllowNotifications));
	}

	public bool SFXEnabled
	{
		get { return PlayerPrefs.GetInt("SFX", 1) == 1; }
		set
		{
			var v = value ? 1 : 0;
			PlayerPrefs.SetInt("SFX", v);
			_mixer.SetFloat("VolumeSFX", value ? 0 : -80);
		}
	}

	public bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt("Music", 1) == 1; }
		set
		{
			var v = value ? 1 : 0;
			PlayerPrefs.SetInt("Music", v);
			_mixer.SetFloat("VolumeMusic", value ? 0 : -80);
		}
	}

	public float Volume
	{
		get { return PlayerPrefs.GetFloat("Volume", 1f); }
		set
		{
			var v = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat("Volume", v);
			AudioListener.volume = v;
		}
	}

	public bool AllowNotifications
	{
		get { return CloudOnce.CloudVariables.AllowNotifications; }
		set { CloudOnce.CloudVariables.AllowNotifications = value; 
			Singleton<CloudManager>.Instance.Save();
			Manager.Instance.SetNotificationsEnabled(value);}
	}

	public bool ShadowEnabled
	{
		get {
			// A missing key reads as 0 (off), which is why Awake writes true when the key is
			// absent.
			return PlayerPrefs.GetInt("EnableShadow") == 1;
		}

		set {
			PlayerPrefs.SetInt("EnableShadow", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
