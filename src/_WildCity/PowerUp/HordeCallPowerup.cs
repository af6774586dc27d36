/*
 * Calls a row of friendly enemies across the street, level with the player, with one life each.
 * The row holds the level value or the street width, whichever is smaller. It is centred on the
 * player's lane and shifted to stay on the street.
 */
using System;
using System.Collections.Generic;
using _WildCity.Data;
using _WildCity.Enemies;
using _WildCity.Map;
using _WildCity.Procedual;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class HordeCallPowerup : EnemySpawningPowerup
    {
        protected override List<Point> GetSpawnPositions(int horizontalPlayerPosition, int streetWidth, SectionDirection direction)
        {
            List<Point> spawnPositions = new List<Point>();
            int enemyCount = Mathf.Min(GetValueForPowerupLevel(), streetWidth);
            int leftPos = horizontalPlayerPosition - enemyCount / 2;
            if (direction == SectionDirection.Left)
            {
                // Example for width 6, 4 enemies and player lane 2: the start lane is 0. For other
                // directions it is capped at -1, giving lanes -1 to 2. For left-running streets
                // the floor gains 1 and the cap is 0, giving lanes 0 to 3.
                leftPos = Mathf.Max(leftPos, -streetWidth / 2) + 1;
                leftPos = Mathf.Min(leftPos, -(streetWidth / 2 - 1) + streetWidth - enemyCount);
            }
            else
            {
                leftPos = Mathf.Max(leftPos, -streetWidth / 2);
                leftPos = Mathf.Min(leftPos, -(streetWidth / 2) + streetWidth - enemyCount);
            }

            for (int i = leftPos; i < leftPos + enemyCount; i++)
            {
                spawnPositions.Add(new Point(i, 0));
            }
            return spawnPositions;
        }

        protected override void OnStart()
        {
            HapticFeedback();
            SpawnEnemies();
        }

        protected override int GetEnemyLifes()
        {
            return 1;
        }

        public override PowerupType Type
        {
            get { return PowerupType.HordeCall; }
        }
    }
}
