/*
 * Each test drives the settings, language and popup sound through the menu's UI, then checks the
 * engine state behind them: mixer values read from GameSettings, toggle states, the listener
 * volume, the loaded language and the audio sources. Reopening the menu or restarting the app
 * shows which choices persist.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using CloudOnce;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Reads an exposed mixer parameter through GameSettings' private mixer; the assertion
        /// fails if the name is not exposed.
        /// </summary>
        static float Mixer(string name)
        {
            float value;
            Assert.True(((AudioMixer)Get(GameSettings.Instance, "_mixer")).GetFloat(name, out value));
            return value;
        }

        /// <summary>
        /// The order here fixes the order of the expected arrays below.
        /// </summary>
        static bool[] Toggles()
        {
            return new[] { "Sound", "Music", "Notifications", "Shadows" }
                .Select(n => GameObject.Find(n).GetComponent<Toggle>().isOn).ToArray();
        }

        [Fact]
        public void TheSettingsPopupSwitchesSoundMusicNotificationsShadowsAndVolumeForGood()
        {
            CloudVariables.LevelReached = 0;
            OpenMenu();
            OpenSettings();
            // By default everything is on except notifications, and both volumes sit at 0 dB.
            Assert.Equal(new[] { true, true, false, true }, Toggles());
            Assert.Equal(0f, Mixer("VolumeSFX"));
            Assert.Equal(0f, Mixer("VolumeMusic"));

            Assert.True(EventSystem.Click("Sound"));
            Assert.True(EventSystem.Click("Music"));
            Assert.True(EventSystem.Click("Notifications"));
            Assert.True(EventSystem.Click("Shadows"));
            Assert.True(EventSystem.Click("VolumeSlider")); // a tap in the middle of the slider
            // Turning sound or music off sets its mixer volume to -80 dB.
            Assert.Equal(-80f, Mixer("VolumeSFX"));
            Assert.Equal(-80f, Mixer("VolumeMusic"));
            Assert.True(UTNotifications.Manager.Instance.NotificationsEnabled());
            Assert.Equal(0.5f, AudioListener.volume, 3);

            // Reopening the menu shows that the mutes and the volume persisted.
            OpenMenu();
            Assert.Equal(-80f, Mixer("VolumeSFX"));
            Assert.Equal(-80f, Mixer("VolumeMusic"));
            Assert.Equal(0.5f, AudioListener.volume, 3);
            OpenSettings();
            Assert.Equal(new[] { false, false, true, false }, Toggles());
            Assert.Equal(0.5f, GameObject.Find("VolumeSlider").GetComponent<Slider>().value, 3);
            Assert.True(EventSystem.Click(Get<Button>(SettingsPopupscript.Instance, "_closeButton").gameObject));
            Assert.False(SettingsPopupscript.Instance.IsShown());
        }

        [Fact]
        public void TheLanguageChosenInTheSettingsIsUsedFromTheNextStartOn()
        {
            CloudVariables.LevelReached = 0;
            OpenMenu();
            OpenSettings();
            Assert.True(EventSystem.Click("LanguageButton"));
            EngineLoop.Step();
            // Keys each language toggle by its label text.
            var choices = Object.FindObjectOfType<LanguageSelectionMenu>().GetComponentsInChildren<Toggle>()
                .ToDictionary(t => t.GetComponentInChildren<Text>().text);
            Assert.Equal(new[] { "Deutsch", "English" }, choices.Keys.OrderBy(k => k));
            Assert.True(choices["English"].isOn);
            Assert.False(choices["Deutsch"].isOn);

            Assert.True(EventSystem.Click(choices["Deutsch"].gameObject));
            // Choosing a language loads its texts at once.
            Assert.Equal("Leben", LanguageManager.Instance.GetTextValue("Menu.Label.Lifes"));
            Assert.False(choices["English"].isOn); // one choice: a tap on English switches back
            Assert.False(GameObject.Find("LanguagePanel") != null);
            Assert.True(SettingsPopupscript.Instance.IsShown());

            // After a restart the saved choice is loaded again.
            StartApp();
            Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        }

        [Fact]
        public void APopupPlaysItsSoundOnceInItsMixerGroupAtItsVolume()
        {
            CloudVariables.LevelReached = 0;
            OpenMenu();
            Assert.True(EventSystem.Click("Ok")); // the free lives popup
            Assert.True(EventSystem.Click("NavShop")); // the shop's first opening is explained in a popup
            EngineLoop.RunFor(0.5f);
            // The popup sound gets its own AudioSource, the only one present.
            var source = AudioManager.Instance.GetComponents<AudioSource>().Single();
            // Mixer group and volume come from the per-clip settings, looked up by clip.
            var settings = AudioClipSettings.Instance.Settings[source.clip];
            Assert.Equal("Popup", source.clip.name);
            Assert.True(source.isPlaying);
            Assert.Equal("SFX", source.outputAudioMixerGroup.name);
            Assert.Same(settings.MixerGroup, source.outputAudioMixerGroup);
            Assert.Equal(settings.Volume, source.volume);
            EngineLoop.RunFor(source.clip.length); // the sound is over: its source is removed
            // Uses Unity's overloaded ==, which reports a destroyed component as null.
            Assert.True(source == null);
        }
    }
}
