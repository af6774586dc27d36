using System.Collections.Generic;
using AdvancedInspector;
using _WildCity.Map;
using _WildCity.Procedual;
using THUtils;
using THUtils.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies.Spawn {
	/// <summary>
	/// Spawns one enemy from its group on each timed spawn, at the spawner's world position facing
	/// the spawn direction. SetFixedPrespawnDistance switches the base prespawn to distance mode.
	/// </summary>
	public class EnemySpawnerSingle : EnemySpawnerBase {
		protected MovingSpawnGroup _spawnGroup;
		protected GameObject _lastItem;
		private bool _didSpawn;

		public EnemySpawnerSingle () {
		}

		public MovingSpawnGroup Group
		{
			get { return this._spawnGroup; }
			set { this._spawnGroup = value; }
		}

		protected override List<MovingEnemyBase> Spawn() {
			this._lastItem = this._spawnGroup.GetRandomItem(this._lastItem);
			Transform spawned = this._pool.Spawn(this._lastItem, _worldPosition.AsVector3, Quaternion.Euler(0f, this._spawnDirection, 0f));
			MovingEnemyBase enemyScript = spawned.GetComponent<MovingEnemyBase>();
			enemyScript.SetStartDirection(this._spawnDirection);
			enemyScript.SetSectionDirection(this._sectionDirection);
			enemyScript.SetSpeedMultiplier(this._speedMultiplier);
			enemyScript.SetSpawnGroupName(this._spawnGroupName);
			enemyScript.InitAndRun(_enemyPathLenght);
			enemyScript.HurtPlayer = this.HurtPlayer;
			// The position hash lets later code tell whether an enemy still belongs to this
			// spawner.
			enemyScript.SpawnerId = this.GetPositionHash();
			return new List<MovingEnemyBase>{enemyScript};
		}

		/// <summary>
		/// Call before StartSpawn. A prespawnDistance of 0 or less makes the base skip prespawning
		/// entirely, and distanceFromStreet adds its travel time at base speed.
		/// </summary>
		public void SetFixedPrespawnDistance(int prespawnDistance, float maxSpeed, float distanceFromStreet) {
			this._prespawnFixedDistance = true;
			this._prespawnDistance = prespawnDistance;
			this._speedMultiplierMax = maxSpeed;
			this._distanceFromStreet = distanceFromStreet;
		}
	}
}
