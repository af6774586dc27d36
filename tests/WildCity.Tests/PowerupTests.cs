/*
 * Runs game-scene levels and checks each powerup's effect on the run through the powerup manager,
 * the player, the map and the scene's markers and UI. Most tests either load the saved inventory
 * with StartApp and then raise a powerup's level, or start a level directly and use the default
 * levels. Collect places a powerup on the tile the animal faces and hops onto it, the way the game
 * spawns one. Frame-capped RunUntil waits and RunFor waits let an effect start or expire. The
 * helpers read the current scene, map and player on every call, so they follow each new
 * StartLevel.
 */
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using _WildCity.Enemies;
using _WildCity.Map;
using _WildCity.Menu;
using _WildCity.PowerUp;
using _WildCity.Procedual.Sections;
using CloudOnce;
using CloudOnce.Internal.Utils;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // The nine powerups of a run: the level's powerup plan puts them on the way (or the game's SpawnPowerup, as for the
    // tutorial), hopping onto one launches it through PowerupManager, and it changes the run until its time (by its
    // level) runs out. Level 5 seed 13 starts with a car lane (row 4) and a river (rows 7-8, a stone at (0, 7)).
    public class PowerupTests : GameSceneTest
    {
        /// <summary>
        /// One row ahead. For example, stone - Forward - Forward is the tile two rows before the
        /// stone.
        /// </summary>
        static readonly Point Forward = new Point(0, 1);

        /// <summary>
        /// Read on every use, so after a new StartLevel it returns that scene's manager.
        /// </summary>
        static PowerupManager Powerups { get { return Scene.PowerupManager; } }

        [Fact]
        public void APowerupOnTheWayIsCollectedAndShieldsTheAnimalUntilItsBarRunsOut()
        {
            StartApp(); // the saved inventory is loaded, then added to
            CloudVariables.LevelReached = 9;
            PlayerInventory.AddPowerup(PowerupType.Shield);
            // Refreshes the animal's stamina so the level places its powerups. The last test shows
            // that zero stamina places none.
            PlayerInventory.SelectedAnimalInfo.CheckResetStamina();
            // Marks a powerup tutorial as already shown. The JSON is stored encoded with the
            // library's base64 helper.
            CloudVariables.TutorialsDone = CloudOnceUtils.ToBase64String("{\"PowerupTutorialsShown\":[2]}");
            StartLevel(10, 3, empty: true);
            // The first powerup met along the free path is the one walked to.
            var tile = FreePath().First(t => Map.GetMapElementAt(t).TopMost is MapElementPowerup);
            var bar = (Image)Get(Scene.PowerupUI, "_progressBar");

            Assert.True(WalkTo(tile));
            // A few frames let the launch finish before its effects are checked.
            EngineLoop.Run(5);

            Assert.IsType<ShieldPowerup>(Powerups.ActivePowerup);
            Assert.IsNotType<MapElementPowerup>(Map.GetMapElementAt(tile).TopMost);
            Assert.True(ShieldShown);
            Assert.Equal(1f, Scene.PowerupUI.GetComponent<CanvasGroup>().alpha);
            // Already below full, because the bar counts down from the moment of launch.
            Assert.InRange(bar.fillAmount, 0.8f, 0.99f);
            Assert.Equal(1, Powerups.PowerupsUsedThisSession);
            // At the level this inventory gives, the shield is over within three seconds and the
            // bar and panel are reset.
            EngineLoop.RunFor(3f);
            Assert.Null(Powerups.ActivePowerup);
            Assert.False(ShieldShown);
            Assert.Equal(0f, bar.fillAmount);
            Assert.Equal(0f, Scene.PowerupUI.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void TheShieldTakesTheCarsHitsButNotTheWater()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.Shield);
            // Level 3 keeps the shield up long enough to meet a car in the lane.
            PlayerInventory.GetPowerupInfo(PowerupType.Shield).Level = 3;
            StartOnCarLevel();
            Collect(PowerupType.Shield);
            Tap();
            int coins = Tiles<MapElementCoin>().Count;

            // RunUntil stops at the first frame where the condition holds and fails after 300
            // frames. Either a blocked hit or a death ends the wait.
            Assert.True(EngineLoop.RunUntil(() => Scene.ShieldMarker.HitParticles.isPlaying || Player.IsDead, 300));
            Assert.False(Player.IsDead);
            Assert.IsType<ShieldPowerup>(Powerups.ActivePowerup);
            // More coins lie on the map after the blocked hit than before it.
            Assert.True(Tiles<MapElementCoin>().Count > coins);

            var stone = Stone();
            Assert.True(WalkTo(stone));
            Assert.IsType<ShieldPowerup>(Powerups.ActivePowerup);
            // The tile beside the stone is water. The shield does not stop that death, and the
            // death ends the powerup.
            Hop(stone + new Point(1, 0));
            Assert.True(Player.IsDead);
            Assert.Null(Powerups.ActivePowerup);
            Assert.False(ShieldShown);
        }

        [Fact]
        public void TheRescueRingFloatsTheAnimalOnWaterAndBurstsInItsPlaceWhenACarHits()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.RescueRing);
            PlayerInventory.GetPowerupInfo(PowerupType.RescueRing).Level = 3;
            StartOnCarLevel();
            var ring = Scene.RescueRingMarker;
            Collect(PowerupType.RescueRing);
            Assert.True(ring.Renderer.enabled);
            float start = Time.time;
            Tap();

            // A car hit bursts the ring. It ends the powerup early, within five seconds, instead
            // of killing the animal.
            Assert.True(EngineLoop.RunUntil(() => Powerups.ActivePowerup == null || Player.IsDead, 300));
            Assert.False(Player.IsDead);
            Assert.True(Time.time - start < 5f);
            Assert.True(ring.DestroyParticles.isPlaying);
            Assert.False(ring.Renderer.enabled);

            var stone = Stone();
            // Collect then hops one row, leaving the animal just before the stone. The next hops
            // go onto the stone, sideways into the water and forward, still on water.
            Assert.True(WalkTo(stone - Forward - Forward));
            Collect(PowerupType.RescueRing);
            Hop(stone);
            Hop(stone + new Point(1, 0));
            Hop(stone + new Point(1, 1));
            Assert.False(Player.IsDead);
            Assert.IsType<MapElementWater>(Map.GetMapElementAt(PlayerTile).TopMost);
            // Expiry alone does not drown an animal already floating. Only the next hop onto water
            // at (2, 1) kills it.
            EngineLoop.RunFor(6f);
            Assert.Null(Powerups.ActivePowerup);
            Assert.False(Player.IsDead);
            Hop(stone + new Point(2, 1));
            Assert.True(Player.IsDead);
        }

        [Fact]
        public void InvincibilityTurnsTheAnimalIntoAMammothThatWalksThroughBlockersAndCars()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.Invincibility);
            StartOnCarLevel();
            // This is the animal's own model, which is hidden while the mammoth is shown.
            var animal = (Transform)Get(Player, "_animal");
            Collect(PowerupType.Invincibility);

            Assert.IsType<InvincibilityPowerup>(Powerups.ActivePowerup);
            var here = PlayerTile;
            // The first tap after collecting does not move the animal while it changes shape.
            Tap();
            Assert.Equal(here, PlayerTile);
            EngineLoop.RunFor(0.5f);
            Assert.False(animal.gameObject.activeSelf);
            Assert.Contains(Player.GetComponentsInChildren<Animator>(), a => a.name.StartsWith("Mammoth"));

            Tap();
            // Waits up to 150 frames for a car to share the animal's tile. The mammoth survives
            // the hit.
            Assert.True(EngineLoop.RunUntil(() => CarAt(PlayerTile), 150));
            Assert.False(Player.IsDead);
            Hop(PlayerTile + Forward);
            Hop(PlayerTile + new Point(1, 0));
            var blocker = PlayerTile + new Point(1, 0);
            Assert.IsType<MapElementBlocker>(Map.GetMapElementAt(blocker).TopMost);
            Hop(blocker);
            Assert.Equal(blocker, PlayerTile);
            // After the mammoth walks into it, the blocker tile becomes walkable.
            Assert.True(Map.GetMapElementAt(blocker).TopMost.IsWalkable); // broken

            EngineLoop.RunFor(3f);
            Assert.Null(Powerups.ActivePowerup);
            Assert.True(animal.gameObject.activeSelf);
            Assert.DoesNotContain(Player.GetComponentsInChildren<Animator>(), a => a.name.StartsWith("Mammoth"));
            // Once the animal is back, the blocker beside this row stops it, so it stays on
            // blocker + Forward.
            Hop(blocker + Forward);
            Assert.IsType<MapElementBlocker>(Map.GetMapElementAt(blocker + Forward + new Point(1, 0)).TopMost);
            Hop(blocker + Forward + new Point(1, 0));
            Assert.Equal(blocker + Forward, PlayerTile);
        }

        [Fact]
        public void DashJumpsAheadByItsLevelAndAPowerupWhereItLandsRunsAfterIt()
        {
            // Without StartApp the dash has its default level, which jumps five rows.
            StartLevel(10, 1, empty: true);
            Tap();
            Collect(PowerupType.Dash);
            var from = PlayerTile;

            Assert.True(EngineLoop.RunUntil(() => Powerups.ActivePowerup == null, 150));
            Assert.Equal(from + new Point(0, 5), PlayerTile);
            // The score level follows the row reached, one past the logical position.
            Assert.Equal(Player.LogicalPosition + 1, Scene.ScoreManager.ScoreLevel);

            PlayerInventory.AddPowerup(PowerupType.Dash);
            PlayerInventory.GetPowerupInfo(PowerupType.Dash).Level = 3;
            // Collect hops one row before the dash starts, so the jump is measured from the next
            // row.
            from = PlayerTile + Forward;
            // The shield waits where a level 3 dash lands, ten rows on, and becomes active as the
            // dash ends.
            Powerups.SpawnPowerup(from + new Point(0, 10), PowerupType.Shield, true);
            Collect(PowerupType.Dash);
            Assert.True(EngineLoop.RunUntil(() => !(Powerups.ActivePowerup is DashPowerup), 150));
            Assert.Equal(from + new Point(0, 10), PlayerTile);
            Assert.IsType<ShieldPowerup>(Powerups.ActivePowerup);

            // The one curve after the start that changes direction. The dash begins two rows
            // before it.
            var curve = Map.CurveMap.Curves.Single(c => c.LogicalStartPosition > 0 && c.IsChangingDirection);
            Assert.True(WalkTo(FreePath().First(t => Map.CurveMap.GetLogicalPositionForStreetWorlPos(t) == curve.LogicalStartPosition - 2)));
            Collect(PowerupType.Dash);
            Assert.True(EngineLoop.RunUntil(() => !(Powerups.ActivePowerup is DashPowerup), 150));
            // The dash ends on the curve's last row rather than running its full length. For
            // example, a curve starting at 40 with width 3 stops it at Y 42.
            Assert.Equal(curve.LogicalStartPosition + curve.Width - 1, PlayerTile.Y);
        }

        [Fact]
        public void BirdCallCarriesTheAnimalToAFreeRowAheadUnlessATapSetsItDownEarlier()
        {
            StartLevel(10, 1, empty: true);
            Tap();
            int row = Player.LogicalPosition + 1;
            // The landing target is the first blocker-fill section that starts at least ten rows
            // past the next row.
            var target = Map.SectionMap.Sections.First(s => s is BlockerFillSection && s.LogicalStartPosition >= row + 10);
            Collect(PowerupType.BirdCall);

            // Within 60 frames the animal is lifted above y 1 and the bird is within half a unit
            // of it.
            Assert.True(EngineLoop.RunUntil(() => Player.transform.position.y > 1f, 60));
            Assert.True((Scene.Bird.transform.position - Player.transform.position).magnitude < 0.5f);
            Assert.True(EngineLoop.RunUntil(() => Powerups.ActivePowerup == null, 600));
            // The animal is set down on that section's last free path point and is still
            // invincible right after landing. Ten frames later the bird has flown more than three
            // units away.
            Assert.Equal(target.GetWorldPosition(target.LastFreePlayerPathPoint), PlayerTile);
            Assert.True(Player.IsInvincible);
            EngineLoop.Run(10);
            Assert.True((Scene.Bird.transform.position - Player.transform.position).magnitude > 3f);

            PlayerInventory.AddPowerup(PowerupType.BirdCall);
            PlayerInventory.GetPowerupInfo(PowerupType.BirdCall).Level = 5;
            Collect(PowerupType.BirdCall);
            Assert.True(EngineLoop.RunUntil(() => Player.transform.position.y > 2.5f, 120));
            int tappedAt = Player.LogicalPosition;
            // A tap while the animal is in the air sets it down early. The animal still lands at
            // the end of a blocker-fill section, at most twelve rows past where the tap was made.
            Tap();
            Assert.True(EngineLoop.RunUntil(() => Powerups.ActivePowerup == null, 600));
            var stop = Map.SectionMap.GetSectionForLogicalPosition(Player.LogicalPosition);
            Assert.IsType<BlockerFillSection>(stop);
            Assert.Equal(stop.GetWorldPosition(stop.LastFreePlayerPathPoint), PlayerTile);
            Assert.InRange(Player.LogicalPosition, tappedAt, tappedAt + 12);
        }

        [Fact]
        public void HordeCallAndPowerShotSendFriendlyRhinosThatRunOverTheCars()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.HordeCall);
            PlayerInventory.GetPowerupInfo(PowerupType.HordeCall).Level = 5;
            StartOnCarLevel();
            var lane = PlayerTile + Forward + Forward;
            // Waits for a car two tiles to the side in the lane two rows ahead. That car is the
            // one the rhinos must remove.
            Assert.True(EngineLoop.RunUntil(() => CarAt(lane + new Point(2, 0)), 300));
            var car = Cars().Single(c => MapManager.GetMapPos(c.transform) == lane + new Point(2, 0));
            var row = PlayerTile + Forward;
            // Placed directly on the row ahead, so the tap that hops onto it launches the powerup.
            Powerups.SpawnPowerup(row, PowerupType.HordeCall, true);
            Tap();
            Assert.True(EngineLoop.RunUntil(() => Powerups.ActivePowerup is HordeCallPowerup, 30));

            var tiles = Rhinos().Select(r => MapManager.GetMapPos(r.transform)).ToList();
            // Six rhinos, each in its own column, all on the powerup's row, one of them on the
            // animal's tile.
            Assert.Equal(6, tiles.Count);
            Assert.Equal(6, tiles.Select(t => t.X).Distinct().Count());
            Assert.All(tiles, t => Assert.Equal(row.Y, t.Y));
            Assert.Contains(row, tiles);
            Assert.True(EngineLoop.RunUntil(() => !car.gameObject.activeSelf, 30));
            Assert.False(Player.IsDead);
            EngineLoop.RunFor(3f);
            // Three seconds later no rhino is left.
            Assert.Empty(Rhinos());

            StartLevel(10, 1, empty: true);
            var shotAt = PlayerTile + Forward + Forward;
            Powerups.SpawnPowerup(PlayerTile + Forward, PowerupType.PowerShot, true);
            Tap();
            int shots = 0;
            bool ahead = false;
            // Counts the frames where a rhino first appears on the tile two rows ahead. A rhino
            // that stays there is counted once, so six waves give six shots within 200 frames.
            for (int frame = 0; frame < 200; frame++)
            {
                bool now = Rhinos().Any(r => MapManager.GetMapPos(r.transform) == shotAt);
                if (now && !ahead) shots++;
                ahead = now;
                EngineLoop.Step();
            }
            Assert.Null(Powerups.ActivePowerup);
            Assert.Equal(6, shots);
            Assert.False(Player.IsDead);
        }

        [Fact]
        public void TheCoinMagnetPullsInTheCoinsWithinThreeTilesOfTheAnimal()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.CoinMagnet);
            StartOnCarLevel();
            var stone = Stone();
            Assert.True(WalkTo(stone - Forward - Forward));
            // coin is the nearest coin past the stone, three rows beyond it. far lies at least two
            // rows beyond coin.
            var coin = Tiles<MapElementCoin>().Where(t => t.Y > stone.Y).OrderBy(t => t.Y).First();
            var far = Tiles<MapElementCoin>().Where(t => t.Y > coin.Y + 1).OrderBy(t => t.Y).First();
            Assert.Equal(stone.Y + 3, coin.Y);
            Collect(PowerupType.CoinMagnet);
            EngineLoop.Run(30);
            // After Collect the animal is one row before the stone, four rows from coin, which is
            // still out of reach.
            Assert.IsType<MapElementCoin>(Map.GetMapElementAt(coin).TopMost);
            int count = Scene.ScoreManager.CoinCount;

            // The hop onto the stone brings coin within three rows, so it is pulled in and
            // counted. far, five or more rows away, stays.
            Tap();
            EngineLoop.RunFor(1f);

            Assert.Equal(count + 1, Scene.ScoreManager.CoinCount);
            Assert.Equal(stone, PlayerTile);
            Assert.IsNotType<MapElementCoin>(Map.GetMapElementAt(coin).TopMost);
            Assert.IsType<MapElementCoin>(Map.GetMapElementAt(far).TopMost);
            Assert.True(Scene.MagnetMarker.Particles.isPlaying);
            // The magnet's particles stop once it runs out, within four more seconds.
            EngineLoop.RunFor(4f);
            Assert.False(Scene.MagnetMarker.Particles.isPlaying);
        }

        [Fact]
        public void SlowMotionSlowsTheGameAndGreysItWhileItsOwnClockRunsInRealTime()
        {
            StartLevel(10, 1, empty: true);
            // The shared environment material, whose _Saturation greys the scene while the powerup
            // runs.
            var environment = Resources.Load<Material>("Materials/Environment");
            Collect(PowerupType.SlowMotion);

            EngineLoop.RunFor(1f);
            Assert.InRange(Time.timeScale, 0.3f, 0.31f);
            // The fixed step is scaled with the time scale from its base of 0.03.
            Assert.Equal(0.03f * Time.timeScale, Time.fixedDeltaTime, 4);
            Assert.InRange(environment.GetFloat("_Saturation"), 0.2f, 0.22f);
            float gameTime = Time.time;
            EngineLoop.RunFor(2.5f);
            Assert.IsType<SlowMotionPowerup>(Powerups.ActivePowerup);
            // 2.5 s of waiting at a scale near 0.3 advances game time by about 0.75 s. The powerup
            // is still active, so it ends between 3.5 s and 4.1 s of that waiting.
            Assert.Equal(0.75f, Time.time - gameTime, 1);

            EngineLoop.RunFor(0.6f);
            Assert.Null(Powerups.ActivePowerup);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0.03f, Time.fixedDeltaTime, 3);
            // Time scale, fixed step and saturation all return to normal when it ends.
            Assert.Equal(1f, environment.GetFloat("_Saturation"));
        }

        [Fact]
        public void APowerupLastsAsLongAsItsLevelSaysStopsWhilePausedAndGivesWayToTheNextOne()
        {
            StartApp(); // the saved inventory is loaded, then added to
            PlayerInventory.AddPowerup(PowerupType.Shield);
            PlayerInventory.GetPowerupInfo(PowerupType.Shield).Level = 4;
            StartLevel(10, 1, empty: true);
            Collect(PowerupType.Shield);
            var shield = Powerups.ActivePowerup;
            float left = shield.TimeLeft;
            // Level 4 gives the shield about 7.2 to 7.5 seconds right after collecting.
            Assert.InRange(left, 7.2f, 7.5f);

            Assert.True(UnityEngine.EventSystems.EventSystem.Click("PauseButton"));
            EngineLoop.RunFor(5f);
            // While paused the shield's time does not move. After resuming, five seconds take
            // about five off it.
            Assert.Equal(left, shield.TimeLeft);
            Assert.True(UnityEngine.EventSystems.EventSystem.Click("ResumeButton"));
            EngineLoop.RunFor(5f);
            Assert.Equal(left - 5f, shield.TimeLeft, 1);

            // A new powerup replaces the running one. The shield's marker goes off and the session
            // count reaches two.
            Collect(PowerupType.CoinMagnet);
            Assert.IsType<CoinMagnetPowerup>(Powerups.ActivePowerup);
            Assert.False(ShieldShown);
            Assert.InRange(Powerups.ActivePowerup.TimeLeft, 3.7f, 4f);
            Assert.Equal(2, Powerups.PowerupsUsedThisSession);
            EngineLoop.RunFor(4.1f);
            Assert.Null(Powerups.ActivePowerup);
        }

        // The level puts the animal's powerups on its free path, in blocker rows from row 15 on, while it has stamina; a
        // powerup not yet explained waits at the start for its tutorial and counts as one of them.
        [Fact]
        public void PowerupsLieOnTheWayWhileTheAnimalHasStaminaAndATutorialsOneAtTheStart()
        {
            StartApp(); // the saved inventory is loaded, then added to
            CloudVariables.LevelReached = 9;
            PlayerInventory.AddPowerup(PowerupType.Shield);
            PlayerInventory.SelectedAnimalInfo.CheckResetStamina();
            StartLevel(10, 3);

            // The shield has not been explained yet, so its tutorial is active.
            Assert.Equal(PowerupType.Shield, Scene.TutorialManager.PowerupTutorialActive);
            var powerups = Tiles<MapElementPowerup>();
            // The tutorial's powerup counts toward the animal's powerup amount.
            Assert.Equal(PlayerInventory.SelectedAnimalInfo.PowerupAmount, powerups.Count);
            // Remove succeeds only if a powerup lies on the start tile, where the tutorial's one
            // waits. Only the path powerups remain in the list.
            Assert.True(powerups.Remove(new Point(0, 0)));
            var pathTiles = new HashSet<Point>(FreePath());
            foreach (var tile in powerups)
            {
                int row = Map.CurveMap.GetLogicalPositionForStreetWorlPos(tile);
                Assert.IsType<BlockerFillSection>(Map.SectionMap.GetSectionForLogicalPosition(row));
                Assert.Contains(tile, pathTiles);
                Assert.True(row >= 15);
            }

            PlayerInventory.SelectedAnimalInfo.Stamina = 0;
            StartLevel(10, 3);
            Assert.Empty(Tiles<MapElementPowerup>());
        }

        // --- helpers ---

        // Puts a powerup on the tile ahead (as the game's SpawnPowerup places one) and hops onto it.
        static void Collect(PowerupType type)
        {
            // Rounds the animal's facing axis to whole tiles, so the tile ahead is correct after a
            // curve turns it sideways.
            var ahead = PlayerTile + new Point(Mathf.RoundToInt(Player.DistanceAxis.x), Mathf.RoundToInt(Player.DistanceAxis.z));
            Powerups.SpawnPowerup(ahead, type, true);
            Hop(ahead);
        }

        // Level 5 seed 13, the animal two rows before the car lane.
        void StartOnCarLevel()
        {
            CloudVariables.LevelReached = 4;
            StartLevel(5, 13);
            // The first car section. The animal stops two rows before that section's first free
            // path tile.
            var lane = Map.SectionMap.Sections.OfType<HorizontalCarSection>().First();
            Assert.True(WalkTo(lane.GetWorldPosition(lane.GetFreePlayerPath()[0]) - Forward - Forward));
        }

        static Point Stone()
        {
            var river = Map.SectionMap.Sections.OfType<RiverSection>().First();
            // The river's first free path point is the stone (0, 7) named above.
            return river.GetWorldPosition(river.GetFreePlayerPath()[0]);
        }

        /// <summary>
        /// The shield marker counts as shown when its mesh renderer is enabled.
        /// </summary>
        static bool ShieldShown { get { return Scene.ShieldMarker.GetComponent<MeshRenderer>().enabled; } }

        static List<MovingEnemyBase> Cars()
        {
            // Only moving enemies that hurt the player and are not destroyed count as cars.
            return Object.FindObjectsOfType<MovingEnemyBase>().Where(e => e.HurtPlayer && !e.Destroyed).ToList();
        }

        static bool CarAt(Point tile)
        {
            return Cars().Any(c => MapManager.GetMapPos(c.transform) == tile);
        }

        static List<PowershopEnemyBase> Rhinos()
        {
            // The rhinos are the powerup's enemies that are not yet destroyed.
            return Object.FindObjectsOfType<PowershopEnemyBase>().Where(r => !r.Destroyed).ToList();
        }
    }
}
