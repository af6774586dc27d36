using System.Collections.Generic;
using System.Linq;
using _WildCity;
using _WildCity.Enemies;
using _WildCity.Map;
using _WildCity.Procedual;
using UnityEngine;
using WildCity.Host;
using Math = System.Math;

namespace WildCity.Tests.Support
{
    // Base of the game scene's tests: the device has run the app before (quality chosen), the app is started as the
    // program starts it, and a level is started as the menu starts it. The helpers play as a player does: taps and
    // swipes, and a walk that plans its hops around blockers, open water and nearby enemies.
    public abstract class GameSceneTest : GameTest
    {
        /// <summary>
        /// Every tap and swipe starts from this screen point, so a swipe's direction comes only
        /// from its delta.
        /// </summary>
        protected static readonly Vector2 TouchPoint = new Vector2(540f, 400f);

        protected GameSceneTest()
        {
            // A quality level is already set, so StartApp does not go through the quality test.
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.Medium;
        }

        protected static GameScene Scene { get { return GameScene.Current; } }

        protected static Player Player { get { return GameScene.Current.Player; } }

        protected static MapManager Map { get { return GameScene.Current.MapManager; } }

        protected static Point PlayerTile { get { return MapManager.GetMapPos(Player.transform); } }

        // From the menu (the app is started first), loads the game scene for the level as the menu does and steps
        // until it is generated and the player can move.
        protected void StartLevel(int levelNumber, int seed, bool curves = true, bool empty = false)
        {
            // If the menu or game scene is already active, the level is loaded from there and the
            // app is not started again.
            if (ActiveScene != MapManager.MenuSceneName && ActiveScene != MapManager.GameSceneName) StartApp();
            MapManager.StartupParameters = new ProcedualLevelParametersOverride
            {
                LevelNumber = levelNumber, Seed = seed, LevelHasCurves = curves, EmptyLevel = empty
            };
            MapManager.LoadGameLevel();
            // This one step lets the load take effect before the condition below is first checked.
            EngineLoop.Step();
            // The wait is limited to 3000 frames.
            EngineLoop.RunUntil(() => Map != null && Map.LevelGenerationDone && Player.enabled && GameObject.Find("LoadingBar") == null, 3000);
            EngineLoop.Run(2);
        }

        // The level's free player path, tile by tile in world positions, section after section.
        protected static List<Point> FreePath()
        {
            var path = new List<Point>();
            foreach (var section in Map.SectionMap.Sections)
                foreach (var point in section.GetFreePlayerPath()) path.Add(section.GetWorldPosition(point));
            return path;
        }

        // The tiles whose topmost element is a T.
        protected static List<Point> Tiles<T>()
        {
            // Only the top element of a tile counts, so a T lying under another element is not
            // found.
            return Map.GameplayLayout.GetElements().Where(e => e.Value.TopMost is T).Select(e => e.Key).ToList();
        }

        protected static void Tap()
        {
            // The press and the release come in separate frames, so the input sees a touch start
            // and then end.
            Input.AddTouch(0, TouchPoint, TouchPhase.Began);
            EngineLoop.Step();
            Input.AddTouch(0, TouchPoint, TouchPhase.Ended);
            EngineLoop.Step();
        }

        protected static void Swipe(Vector2 delta)
        {
            Input.AddTouch(0, TouchPoint, TouchPhase.Began);
            EngineLoop.Step();
            // There is no Moved phase. The swipe is read only from where the touch began and where
            // it ended.
            Input.AddTouch(0, TouchPoint + delta, TouchPhase.Ended);
            EngineLoop.Step();
        }

        // One hop to the neighbouring tile as a player asks for it (a tap forward, a swipe to the side or back, as
        // seen from where the animal looks), then the frames until it has landed.
        protected static void Hop(Point to)
        {
            var from = PlayerTile;
            var forward = Player.DistanceAxis;
            // Rounding turns the float axis into steps of -1, 0 or 1. For example, facing (0, 1),
            // the tile (1, 0) away is to the right (fz, -fx) and the tile (-1, 0) away is to the
            // left (-fz, fx).
            int fx = Mathf.RoundToInt(forward.x), fz = Mathf.RoundToInt(forward.z);
            int dx = to.X - from.X, dz = to.Y - from.Y;
            if (dx == fx && dz == fz) Tap();
            else if (dx == fz && dz == -fx) Swipe(new Vector2(300f, 0f));
            else if (dx == -fz && dz == fx) Swipe(new Vector2(-300f, 0f));
            else Swipe(new Vector2(0f, -300f));
            // The landing gets up to 60 frames, then 2 more frames run.
            EngineLoop.RunUntil(() => !Player.IsJumping, 60);
            EngineLoop.Run(2);
        }

        // Hops tile by tile to target along the shortest way over walkable ground (not into open water), planned again
        // after each hop; false if the player died or got stuck on the way.
        protected static bool WalkTo(Point target, int maxHops = 200)
        {
            for (int i = 0; i < maxHops && PlayerTile != target; i++)
            {
                if (Player.IsDead) return false;
                var next = NextStep(PlayerTile, target);
                if (next == null) return false;
                // The hop waits up to 150 frames for any enemy within two steps of the next tile
                // to leave, then goes anyway.
                EngineLoop.RunUntil(() => !EnemyNear(next.Value) || Player.IsDead, 150);
                Hop(next.Value);
            }
            // This is also false when maxHops ran out before the target was reached.
            return PlayerTile == target && !Player.IsDead;
        }

        /// <summary>
        /// A breadth-first search from the current tile. It returns only the first hop of a
        /// shortest way, or null if the target cannot be reached.
        /// </summary>
        static Point? NextStep(Point from, Point target)
        {
            // "from" maps to itself so that the walk back along cameFrom stops at the tile right
            // after "from".
            var cameFrom = new Dictionary<Point, Point> { { from, from } };
            var queue = new Queue<Point>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                var tile = queue.Dequeue();
                if (tile == target)
                {
                    while (cameFrom[tile] != from) tile = cameFrom[tile];
                    return tile;
                }
                // This order decides which way is taken when two ways are equally short.
                foreach (var step in new[] { new Point(0, 1), new Point(1, 0), new Point(-1, 0), new Point(0, -1) })
                {
                    var next = tile + step;
                    // Open water is skipped even where the map calls it walkable. Tiles already
                    // seen are skipped, so each tile is queued only once.
                    if (cameFrom.ContainsKey(next) || !Map.IsWalkable(next.X, next.Y, false, tile) || IsOpenWater(next)) continue;
                    cameFrom[next] = tile;
                    queue.Enqueue(next);
                }
            }
            return null;
        }

        // An enemy that kills is on a tile within two steps of tile.
        static bool EnemyNear(Point tile)
        {
            for (int x = -2; x <= 2; x++)
                for (int y = -2; y <= 2; y++)
                {
                    // Only offsets within a Manhattan distance of 2 are checked: 13 of the 25
                    // tiles in the square. Corners such as (2, 2) are skipped.
                    var element = Math.Abs(x) + Math.Abs(y) > 2 ? null : Map.GetMapElementAt(tile + new Point(x, y));
                    if (element == null) continue;
                    foreach (var other in element.CollisionObjectsOnMe)
                    {
                        var enemy = other as EnemyBase;
                        // Enemies that do not hurt the player, and destroyed ones, do not block a
                        // hop.
                        if (enemy != null && enemy.HurtPlayer && !enemy.Destroyed) return true;
                    }
                }
            return false;
        }

        static bool IsOpenWater(Point tile)
        {
            var element = Map.GetMapElementAt(tile);
            return element != null && element.TopMost is MapElementWater;
        }
    }
}
