using CloudOnce;
using _WildCity.Map;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    // Pause: the pause button (or the back key) stops the run; from the pause menu the player goes on or back to the menu.
    public class PauseTests : RunEndTest
    {
        [Fact]
        public void PausingStopsTimeAndTheMenuButtonGoesBackToTheMenu()
        {
            CloudVariables.LevelReached = 4;
            StartLevel(5, 1, empty: true);
            // The first tap starts the run; ten frames let it get moving before the pause.
            Tap();
            EngineLoop.Run(10);

            Assert.True(Click("PauseButton"));
            EngineLoop.Run(2);
            Assert.True(Scene.PauseMenu.IsPause);
            Assert.True(Shown("PauseMenu"));
            // Time scale 0 freezes Time.time and the camera, as asserted below.
            Assert.Equal(0f, Time.timeScale);
            float time = Time.time;
            var camera = Scene.Camera.transform.position;
            EngineLoop.RunFor(2f);
            Assert.Equal(time, Time.time);
            Assert.Equal(camera, Scene.Camera.transform.position);

            Assert.True(Click("MenuButton"));
            EngineLoop.Run(3);
            Assert.Equal(MapManager.MenuSceneName, ActiveScene);
            // Leaving for the menu puts the time scale back to 1, so the menu does not open
            // frozen.
            Assert.Equal(1f, Time.timeScale);
        }

        // The resume button goes on; the back key pauses, and pressed again when paused goes back to the menu. The first
        // level, before any level was won, offers no way back to the menu.
        [Fact]
        public void ResumeGoesOnTheBackKeyPausesThenLeavesAndTheFirstLevelHasNoMenuButton()
        {
            CloudVariables.LevelReached = 4;
            StartLevel(5, 1, empty: true);
            Tap();
            Assert.True(Click("PauseButton"));
            EngineLoop.Run(2);
            Assert.True(Click("ResumeButton"));
            EngineLoop.Run(2);
            Assert.False(Scene.PauseMenu.IsPause);
            Assert.False(Shown("PauseMenu"));
            Assert.Equal(1f, Time.timeScale);
            var camera = Scene.Camera.transform.position;
            EngineLoop.RunFor(1f);
            Assert.NotEqual(camera, Scene.Camera.transform.position);

            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(2);
            Assert.True(Scene.PauseMenu.IsPause);
            Assert.Equal(MapManager.GameSceneName, ActiveScene);
            // A second back key while paused leaves for the menu instead of resuming.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(2);
            Assert.Equal(MapManager.MenuSceneName, ActiveScene);

            // -1 means no level won yet; level 0 then offers no menu button in the pause menu.
            CloudVariables.LevelReached = -1;
            StartLevel(0, 1, empty: true);
            Assert.True(Click("PauseButton"));
            EngineLoop.Run(2);
            Assert.True(Scene.PauseMenu.IsPause);
            Assert.False(Shown("MenuButton"));
        }
    }
}
