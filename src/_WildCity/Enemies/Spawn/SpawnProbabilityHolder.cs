/*
 * Serializable spawn entry that pairs an enemy prefab with an inspector weight limited to 0–1000
 * and a flag against back-to-back repeats.
 */
namespace _WildCity.Enemies.Spawn
{
    using AdvancedInspector;
    using System;
    using UnityEngine;

    [Serializable]
    public class SpawnProbabilityHolder
    {
        public MonoBehaviour EnemyPrefab;

        [Tooltip("This prevents the same Enemy spawning two times right behind each other")]
        public bool NoDoubleSpawn;

        [RangeValue(0, 1000)]
        public float Probability = 500;

        /// <summary>
        /// Builds a readable label such as "Name - 500 - No Double Spawn" and prints "EMPTY" when
        /// no prefab is assigned.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}{2}",
                                 EnemyPrefab == null ? "EMPTY" : (EnemyPrefab.name),
                                 Probability,
                                 NoDoubleSpawn ? " - No Double Spawn" : string.Empty);
        }
    }
}
