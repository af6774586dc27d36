/*
 * A configurable list of enemy prefabs with probability weights. GetRandomItem picks one by
 * cumulative weight and can exclude a repeat of the previous pick.
 */
using AdvancedInspector;
using _WildCity.Enemies;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Enemies.Spawn {
	public class SpawnGroup : ScriptableObject {

		[SerializeField]
		private SpawnProbabilityHolder[] _possibleEnemies;

		public GameObject GetRandomItem(GameObject lastItem)
		{
			// Calculate probability sum
			float pSum = 0f;
			for (int i = 0; i < this._possibleEnemies.Length; i++) {
				SpawnProbabilityHolder h = this._possibleEnemies[i];
				// A NoDoubleSpawn entry matching the last pick is left out of both passes, unless
				// it is the only entry. With weights A 1 and B 3, last A and A marked, the sum is
				// 3 and B is always picked.
				if(h.NoDoubleSpawn && this._possibleEnemies.Length > 1 && h.EnemyPrefab.gameObject == lastItem) {
					continue;
				}
				pSum += h.Probability;
			}
			// Pick random enemy
			float rand = Random.Range(0f, pSum);
			float probUpTo = 0f;
			for (int i = 0; i < this._possibleEnemies.Length; i++) {
				SpawnProbabilityHolder h = this._possibleEnemies[i];
				if(h.NoDoubleSpawn && this._possibleEnemies.Length > 1 && h.EnemyPrefab.gameObject == lastItem) {
					continue;
				}
				probUpTo += h.Probability;
				// Returns the first entry whose running weight reaches the roll.
				if (rand <= probUpTo && h.EnemyPrefab != null) {
					return h.EnemyPrefab.gameObject;
				}
			}
			// Reached with an empty list or when no entry qualifies.
			return null;
		}
	}
}
