/*
 * Shared base for powerups that drop friendly enemies onto the street around the player.
 * SpawnEnemies asks the subclass for offsets relative to the player's lane and row and turns each
 * into a map point on the camera's current curve. It then registers an instant spawner there and
 * fires it at once. The subclass also chooses how many lives each spawned enemy gets.
 */
using System;
using System.Collections.Generic;
using _WildCity.Data;
using _WildCity.Enemies;
using _WildCity.Enemies.Spawn;
using _WildCity.Map;
using _WildCity.Procedual;
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public abstract class EnemySpawningPowerup : PowerupBase
    {
        [SerializeField]
        private MovingSpawnGroup _spawnGroup;

        [SerializeField]
        [AdvancedInspector.RangeValue(0, 30)]
        private RangeFloat _speedMultiplier = new RangeFloat(7.5f, 8.5f);

        protected abstract List<Point> GetSpawnPositions(int horizontalPlayerPosition, int streetWidth, SectionDirection direction);
        protected abstract int GetEnemyLifes();
        protected void SpawnEnemies()
        {
            Curve currentCurve = CameraController.Instance.CurrentCurve;
            float horizontalOffset = currentCurve.GetHorizontalOffset(Player.Instance.transform.position);
            int width = CurveMap.Instance.GetCurveForLogicalPosition(Player.Instance.LogicalPosition, false).Width;
            // The player's sideways offset on the curve is rounded to a whole lane before the
            // subclass picks positions.
            var spawnPositions = this.GetSpawnPositions(Mathf.RoundToInt(horizontalOffset), width, currentCurve.Direction);

            for (int i = 0; i < spawnPositions.Count; i++)
            {
                var enemyGroup = new InstantEnemySpawnerSingle(GetEnemyLifes());

                enemyGroup.Group = _spawnGroup;

                var right = currentCurve.IsRightDirection;

                // Enemies face 90 degrees on right-running curves and 0 otherwise, and each one's
                // speed multiplier is drawn anew from _speedMultiplier.
                enemyGroup.Init(right ? 90 : 0, currentCurve.Direction, new RangeFloat(0.0f, 0.0f), 50, 0.0f, true, _speedMultiplier.RandomBetween(), new AdvancedInspector.RangeInt(20, 20), true, 0.0f);

                var offset = spawnPositions[i];
                var point = new Point(currentCurve.GetWorldPosition(Player.Instance.LogicalPosition));

                // On right-running curves the offset's components are swapped: offset (2, 1) adds
                // 2 to Y and 1 to X.
                if (right)
                {
                    point.Y += offset.X;
                    point.X += offset.Y;
                }
                else
                {
                    point.X += offset.X;
                    point.Y += offset.Y;
                }

                MapManager.Instance.AddElement(enemyGroup, point, Player.Instance.LogicalPosition);

                enemyGroup.DoSpawn();
            }

            Player.Instance.RotateToFront();
        }


        /// <summary>
        /// A spawner that never hurts the player and registers no distance-triggered start or stop,
        /// so it only spawns when DoSpawn is called.
        /// </summary>
        private class InstantEnemySpawnerSingle : EnemySpawnerSingle
        {
            private int _ennemyLifes;

            public InstantEnemySpawnerSingle(int ennemyLifes)
            {
                _ennemyLifes = ennemyLifes;
            }

            protected override bool HurtPlayer { get { return false; } }
            public void DoSpawn()
            {
                base.StartSpawn();
            }

            public override void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction, bool addStartFunc, bool addStopFunc)
            {
            }

            protected override List<MovingEnemyBase> Spawn()
            {
                var spawned = base.Spawn();

                // Only the first spawned enemy gets the life count, and only if it is a
                // PowershopEnemyBase.
                var enemy = spawned[0] as PowershopEnemyBase;
                if (enemy != null)
                {
                    enemy.Lifes = _ennemyLifes;
                }

                return spawned;
            }

        }
    }
}
