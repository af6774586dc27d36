/*
 * Each test starts a level in the game scene, moves the animal with taps, swipes or direct hops
 * through the shared test helpers, and runs engine frames until the outcome can be checked. The
 * checks go through the player, the map's sections and curves, the score manager and the camera
 * controller. The tests cover scoring and coin pickup, death on a car lane, in water and by
 * standing still, and turning at a curve.
 */
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using CloudOnce;
using UnityEngine;
using EventSystems = UnityEngine.EventSystems;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // A run: the player's taps and swipes hop the animal over the tiles of the generated level.
    public class RunTests : GameSceneTest
    {
        [Fact]
        public void TapsHopTheAnimalForwardScoringTheRowsAndCollectingTheCoinOnTheWay()
        {
            StartLevel(5, 1, empty: true);
            // PlayerTile is a grid Point; a tap moves it one step along y while the way forward is
            // straight.
            var start = PlayerTile;

            Tap();
            EngineLoop.Run(10);

            Assert.Equal(start + new Point(0, 1), PlayerTile);
            // The level score is the animal's row plus one, so a single hop from row 0 gives 2.
            Assert.Equal(2, Scene.ScoreManager.ScoreLevel);

            // FreePath lists reachable tiles in order, and this finds the first of them that holds
            // a coin.
            var coin = FreePath().First(tile => Map.GetMapElementAt(tile).TopMost is MapElementCoin);
            Assert.True(WalkTo(coin));

            Assert.Equal(Player.LogicalPosition + 1, Scene.ScoreManager.ScoreLevel);
            Assert.Equal(1, Scene.ScoreManager.CoinCount);
            Assert.Equal("1", Scene.CoinText.text);
            Assert.IsNotType<MapElementCoin>(Map.GetMapElementAt(coin).TopMost);
        }

        [Fact]
        public void ACarOnItsLaneAndOpenWaterKillTheAnimal()
        {
            CloudVariables.LevelReached = 4;
            StartLevel(5, 13);
            int deaths = 0;
            // Counts Died events to show that a death is reported exactly once.
            Player.Died += () => deaths++;
            var sections = Map.SectionMap.Sections;
            var cars = sections.First(s => s is HorizontalCarSection);
            Assert.Equal(1, cars.Length);
            var beforeLane = sections[sections.IndexOf(cars) - 1];
            // Stops on the last free tile of the section just before the one-row car lane, so the
            // next tap lands on the lane.
            Assert.True(WalkTo(beforeLane.GetWorldPosition(beforeLane.GetFreePlayerPath().Last())));

            Tap();
            // Waits up to 300 frames for a car to pass.
            Assert.True(EngineLoop.RunUntil(() => Player.IsDead, 300));

            Assert.Equal(cars.LogicalStartPosition, Player.LogicalPosition);
            Assert.Equal(1, deaths);
            // Only a death in water plays the splash.
            Assert.False(Scene.RescueRingMarker.WaterSplashParticles.isPlaying);
            EngineLoop.RunFor(2f);
            Assert.True(Scene.ResultsMenu.gameObject.activeSelf);
            Assert.True(Scene.DeathMenu.gameObject.activeSelf);
            // The death menu shows the rows still left: the level length minus the score.
            Assert.Equal((DifficultyManager.LevelLength - Scene.ScoreManager.ScoreLevel).ToString(),
                ((UnityEngine.UI.Text)Get(Scene.DeathMenu, "_stepsLeftText")).text);

            StartLevel(5, 13);
            var river = Map.SectionMap.Sections.First(s => s is RiverSection);
            var stone = river.GetWorldPosition(river.GetFreePlayerPath()[0]);
            Assert.True(WalkTo(stone));
            // Thirty frames on a stone prove that the stone is safe before the sideways hop.
            EngineLoop.Run(30);
            Assert.False(Player.IsDead);

            // A sideways hop off the stone lands in open water.
            Hop(stone + new Point(1, 0));

            Assert.True(Player.IsDead);
            Assert.True(Scene.RescueRingMarker.WaterSplashParticles.isPlaying);
        }

        [Fact]
        public void TheCameraPassingAnAnimalThatStandsStillEndsTheRunWithAHint()
        {
            CloudVariables.LevelReached = 4;
            StartLevel(5, 13);
            var helicopter = (Animator)Get(Player, "_camDeathHeli");
            // Five seconds without moving right after the start do not kill the animal.
            EngineLoop.RunFor(5f);
            Assert.False(Player.IsDead);

            Tap();
            // Allows up to 1500 frames for the camera to catch up with the still animal.
            Assert.True(EngineLoop.RunUntil(() => Player.IsDead, 1500));

            Assert.True(helicopter.gameObject.activeSelf);
            Assert.False(Scene.RescueRingMarker.WaterSplashParticles.isPlaying);
            EngineLoop.RunFor(2f);
            Assert.True(Scene.PopupManager.IsShown());
            // The hint popup pauses the game until its OK button is pressed.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(EventSystems.EventSystem.Click("PopupOkButton"));
            EngineLoop.RunFor(2f);
            Assert.True(Scene.ResultsMenu.gameObject.activeSelf);
            Assert.True(Scene.DeathMenu.gameObject.activeSelf);
        }

        [Fact]
        public void SwipingIntoTheNewStreetAtACurveTurnsTheCameraAndTheWayForward()
        {
            StartLevel(10, 1, empty: true);
            // The only curve past the start that changes direction turns right, so the street
            // continues along +x.
            var curve = Map.CurveMap.Curves.Single(c => c.LogicalStartPosition > 0 && c.IsChangingDirection);
            Assert.Equal(SectionDirection.Right, curve.Direction);
            var corner = Map.SectionMap.Sections.OfType<CurveSpaceSection>().Single();
            var entry = corner.GetWorldPosition(corner.GetFreePlayerPath()[0]);
            Assert.True(WalkTo(entry));
            Assert.NotSame(curve, Scene.CameraController.CurrentCurve);
            int score = Scene.ScoreManager.ScoreLevel;

            // A sideways hop into the new street makes the camera switch to that curve and start
            // turning.
            Hop(entry + new Point(1, 0));

            Assert.Same(curve, Scene.CameraController.CurrentCurve);
            Assert.True(Scene.CameraController.IsTurning);
            Tap();
            EngineLoop.Run(10);
            Assert.Equal(entry + new Point(2, 0), PlayerTile);
            // After the turn a plain tap moves along x, and the animal faces 90°.
            Assert.Equal(90f, Player.transform.eulerAngles.y, 1);
            Assert.True(Scene.ScoreManager.ScoreLevel > score);
            EngineLoop.RunFor(1.5f);
            Assert.False(Scene.CameraController.IsTurning);
            Assert.Equal(80f, Scene.Camera.transform.eulerAngles.y, 1);
        }
    }
}
