/*
 * Single spawner for enemies that need a parameter object. Each spawned instance gets the stored
 * parameters before InitAndRun. The last instance is kept, and an extra distance call one step
 * past the spawner destroys it.
 */
using System.Collections.Generic;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Enemies.Spawn
{
	public class PatrolingEnemySpawner<T> : EnemySpawnerSingle where T : EnemyParameters {
		/// <summary>
		/// Only the most recently spawned enemy is tracked.
		/// </summary>
		private PatrolingEnemy<T> _enemy;
		private T _parameters;

		public PatrolingEnemySpawner (T parameters) {
			this._parameters = parameters;
		}

		protected override List<MovingEnemyBase> Spawn() {
			this._lastItem = this._spawnGroup.GetRandomItem(this._lastItem);
			Transform spawned = this._pool.Spawn(this._lastItem, this._worldPosition.AsVector3, Quaternion.Euler(0f, this._spawnDirection, 0f));

			this._enemy = spawned.GetComponent<PatrolingEnemy<T>>();
			_enemy.SetStartDirection(this._spawnDirection);
			_enemy.SetSectionDirection(this._sectionDirection);
			_enemy.SetSpeedMultiplier(this._speedMultiplier);
			_enemy.SetSpawnGroupName(this._spawnGroupName);
			// Parameters must be set before InitAndRun, since the enemy's Init reads them.
			_enemy.SetParameters(this._parameters);
			_enemy.InitAndRun(_enemyPathLenght);
			_enemy.SpawnerId = this.GetPositionHash();
			return new List<MovingEnemyBase>{_enemy};
		}

		public override void AddDistanceFunctionCalls(System.Action<int, System.Action, Edge> addFunction, bool addStartFunc, bool addStopFunc) {
			base.AddDistanceFunctionCalls(addFunction, addStartFunc, addStopFunc);
			
			// Registered whatever the start/stop flags are, at the bottom edge one step past the
			// spawner.
			addFunction(this._logicalPositionAbsolute + 1, this.DestroyEnemy, Edge.Bottom);
		}
		
		private void DestroyEnemy() {
			// Pooled instances can be respawned by another spawner, so the id check keeps this one
			// from destroying an enemy it no longer owns.
			if (_enemy != null && _enemy.SpawnerId == this.GetPositionHash()) {
				this._enemy.DestroyObject();
			}
		}
	}
}
