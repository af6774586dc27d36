using System.Linq;
using _WildCity.Map;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // The first level (level 0, the zoo): the intro cutscene plays before the animal can move and can be skipped; the
    // level ends at the zoo gate.
    public class IntroTests : RunEndTest
    {
        [Fact]
        public void TheFirstLevelPlaysTheIntroAndSkippingItHandsTheAnimalToThePlayer()
        {
            StartLevel(0, 1);
            // The start tile is kept to show that a tap during the intro does not move the animal.
            var start = PlayerTile;

            Assert.True(Shown("IntroScene(Clone)"));
            Assert.True(Shown("SkipCutscenePanel"));
            // The game camera is off while the cutscene plays and comes back on after the skip.
            Assert.False(Scene.Camera.enabled);
            Tap();
            EngineLoop.Run(10);
            Assert.Equal(start, PlayerTile);

            Assert.True(Click("SkipCutsceneButton"));
            EngineLoop.RunFor(2f);

            Assert.False(Shown("IntroScene(Clone)"));
            Assert.False(Shown("SkipCutscenePanel"));
            Assert.True(Scene.Camera.enabled);
            // Skipping restores the full listener volume.
            Assert.Equal(1f, AudioListener.volume);
            Assert.True(Click("PopupOkButton"));
            EngineLoop.Run(10);
            Assert.Equal(start + new Point(0, 1), PlayerTile);
            // the blocker tutorial stands on the way at row 3: the animal goes round it
            Assert.IsType<MapElementBlocker>(Map.GetMapElementAt(FreePath().First(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == 3)).TopMost);
            Assert.True(WalkTo(FreePath().First(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == 4)));
            Assert.Equal(5, Scene.ScoreManager.ScoreLevel);
        }

        // Dying in the first level before it was ever won starts it again at once, and the intro is not played again.
        [Fact]
        public void RetryingTheFirstLevelAfterDyingSkipsTheResultsAndTheIntro()
        {
            StartLevel(0, 1, empty: true);
            Click("SkipCutsceneButton");
            EngineLoop.RunFor(2f);
            Click("PopupOkButton");
            var firstScene = Scene;

            DieAtRow(2);
            // Comparing with the scene from before the death is how the reload is told apart; 600
            // bounds the wait.
            Assert.True(EngineLoop.RunUntil(() => Scene != firstScene && Map.LevelGenerationDone && Player.enabled, 600));
            EngineLoop.Run(5);

            Assert.False(Scene.ResultsMenu.gameObject.activeSelf);
            Assert.False(Shown("IntroScene(Clone)"));
            Assert.False(Shown("SkipCutscenePanel"));
            Assert.False(Player.IsDead);
            Assert.True(Scene.Camera.enabled);
            Assert.Equal(MapManager.GameSceneName, ActiveScene);
        }

        // The skip button belongs to the intro: later levels have none.
        [Fact]
        public void LaterLevelsHaveNoSkipButton()
        {
            StartLevel(1, 1, empty: true);
            Assert.False(Shown("SkipCutscenePanel"));
        }

        // Near the end the tutorial stops the animal, closes the gate in front of it and puts a dash where its next hop
        // lands, to break through.
        [Fact]
        public void AtTheEndOfTheFirstLevelTheZooGateClosesAndADashCarriesTheAnimalOut()
        {
            StartLevel(0, 1, empty: true);
            Click("SkipCutsceneButton");
            EngineLoop.RunFor(2f);
            Click("PopupOkButton");
            int length = Map.LevelLength;
            // Walks to the last free tile five rows before the end, where the gate tutorial
            // starts.
            Assert.True(WalkTo(FreePath().Last(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == length - 5)));
            Assert.True(Get<bool>(ZooGateMesh.Instance, "_isOpen"));

            Tap();
            EngineLoop.RunFor(1f);

            Assert.True(Player.IsDead);
            Assert.False(Get<bool>(ZooGateMesh.Instance, "_isOpen"));
            Assert.True(Scene.PopupManager.IsShown());
            // The Dash lies on the tile just ahead of the animal, where its next hop lands.
            Assert.IsType<MapElementPowerup>(Map.GetMapElementAt(PlayerTile + new Point(0, 1)).TopMost);

            // the popup sends the animal onto the Dash, which carries it out of the zoo: the first level is won
            for (int i = 0; i < 3 && Scene.PopupManager.IsShown(); i++)
            {
                Click("PopupOkButton");
                EngineLoop.RunFor(2f);
            }
            EngineLoop.RunFor(3f);
            // Winning the first level leaves LevelReached at 0.
            Assert.Equal(0, CloudOnce.CloudVariables.LevelReached);
            Assert.True(Shown("WonTextHolder"));
        }
    }
}
