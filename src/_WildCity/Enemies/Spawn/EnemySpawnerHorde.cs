/*
 * Spawns a rectangular block of enemies on each timed spawn: _lanes across the section and a
 * random number of rows along it. With more than two lanes, the outer lanes leave out the first
 * row. Row offsets point along +z or -x depending on the section direction and _spawnFromLeft.
 * SetPositions precomputes a point offset by half the lane count. The optional audio prefab and
 * SpawnMiddle place a harmless enemy there.
 */
using System.Collections.Generic;
using AdvancedInspector;
using _WildCity.Map;
using _WildCity.Procedual;
using THUtils;
using THUtils.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies.Spawn {
	public class EnemySpawnerHorde : EnemySpawnerBase {
		protected MovingSpawnGroup _spawnGroup;
		protected GameObject _lastItem;
		private bool _didSpawn;
		private int _lanes;
		/// <summary>
		/// Row count range, drawn again on every Spawn call.
		/// </summary>
		private RangeInt _hordeLength;
		private bool _spawnFromLeft;
		/// <summary>
		/// Spawner position offset by half the lane count across the lanes.
		/// </summary>
		private Vector3 _prespawnPosition;
		private MovingEnemyBase _audioPrefab;

		public EnemySpawnerHorde () {
		}

		public MovingSpawnGroup Group
		{
			get { return this._spawnGroup; }
			set { this._spawnGroup = value; }
		}

		/// <summary>
		/// The horde fields are stored before the base Init, and the audio prefab after it.
		/// </summary>
		public void Init(float direction, SectionDirection sectionDirection, RangeFloat spawnTime, int enemyPathLenght, float initialSpawnDelay, bool onlyOnce, float speedMultiplier, RangeInt spawnDistance, int lanes, RangeInt hordeLength, bool spawnFromLeft, bool useTopEdgeForSpawnStop = false, float preSpawnEventTime = 0f, MovingEnemyBase audioEnemyPrefab = null) {
			this._spawnFromLeft = spawnFromLeft;
			this._hordeLength = hordeLength;
			this._lanes = lanes;
			base.Init(direction, sectionDirection, spawnTime, enemyPathLenght, initialSpawnDelay, onlyOnce, speedMultiplier, spawnDistance, useTopEdgeForSpawnStop, preSpawnEventTime);
			this._audioPrefab = audioEnemyPrefab;
		}

		public override void SetPositions(Point worldPos, int logicalPos) {
			base.SetPositions(worldPos, logicalPos);
			
			// Four lanes give an offset of 2 on the lane axis.
			float offset = this._lanes / 2f;
			
			Vector3 postSpawnOffset = Vector3.zero;

			if (this._sectionDirection == SectionDirection.Horizontal) {
				postSpawnOffset.x = offset;
			} else {
				postSpawnOffset.z = offset;
			}

			this._prespawnPosition = (Vector3)_worldPosition + postSpawnOffset;
		}

		/// <summary>
		/// Builds one horde and returns every enemy in it for timing and prespawn simulation.
		/// </summary>
		protected override List<MovingEnemyBase> Spawn() {
			List<MovingEnemyBase> spawned = new List<MovingEnemyBase>();

			Vector3 trans = _worldPosition;
			
			int length = UnityUtils.RandomBetween(this._hordeLength, false);
			for (int i = 0; i < this._lanes; i++) {
				for (int j = 0; j < length; j++) {
					// Raising j to 1 skips row 0 in the outer lanes. With 3 lanes and 4 rows,
					// lanes 0 and 2 get rows 1 to 3 and lane 1 gets rows 0 to 3, 10 enemies in
					// all.
					if (this._lanes > 2) {
					
						if (i == 0 || i == this._lanes - 1) {
							if (j == 0) {
								j++;
							}
						}
					}
					
					// The starting values are overwritten by both branches below.
					Vector3 postSpawnOffset = new Vector3(i, 0f, j);

					// Horizontal sections put lanes on x and rows on z (positive from the left).
					// Vertical sections put lanes on z and rows on x (negative from the left).
					if (this._sectionDirection == SectionDirection.Horizontal) {
						postSpawnOffset.x = i;
						if (this._spawnFromLeft) {
							postSpawnOffset.z = j;
						} else {
							postSpawnOffset.z = -j;
						}
					} else {
						postSpawnOffset.z = i;
						if (this._spawnFromLeft) {
							postSpawnOffset.x = -j;
						} else {
							postSpawnOffset.x = j;
						}
					}
					

					// Passing the last item lets the group avoid spawning the same prefab twice in
					// a row.
					this._lastItem = this._spawnGroup.GetRandomItem(this._lastItem);
					Transform spawnedObj = this._pool.Spawn(this._lastItem, trans + postSpawnOffset, Quaternion.Euler(0f, this._spawnDirection, 0f));
					MovingEnemyBase enemyScript = spawnedObj.GetComponent<MovingEnemyBase>();

					enemyScript.SetStartDirection(this._spawnDirection);
					enemyScript.SetSectionDirection(this._sectionDirection);
					enemyScript.SetSpeedMultiplier(_speedMultiplier);
					enemyScript.SetSpawnGroupName(this._spawnGroupName);
					enemyScript.InitAndRun(_enemyPathLenght);
					enemyScript.HurtPlayer = this.HurtPlayer;

					// The random offset lies in the XZ plane with a length of at most 0.15, and
					// only shifts the graphic.
					Vector3 randomOffset = Random.insideUnitSphere * 0.15f;
					randomOffset.y = 0f;
					enemyScript.SetGraphicOffset(randomOffset);
					spawned.Add(enemyScript);
					// Ties the enemy to this spawner's position hash.
					enemyScript.SpawnerId = this.GetPositionHash();

				}
			}
			// One audio enemy per horde, placed at the precomputed center.
			if (this._audioPrefab != null) {
				SpawnAudio(this._audioPrefab);
			}
			return spawned;
		}

		/// <summary>
		/// Spawns the given prefab at the horde center; it does not hurt the player and gets no
		/// SpawnerId.
		/// </summary>
		public void SpawnMiddle (MovingEnemyBase preSpawningPrefab) {
		    Transform spawnedObj = this._pool.Spawn(preSpawningPrefab.transform, this._prespawnPosition, Quaternion.Euler(0f,this._spawnDirection,0f));
		    MovingEnemyBase enemyScript = spawnedObj.GetComponent<MovingEnemyBase>();

		    enemyScript.SetStartDirection(this._spawnDirection);
		    enemyScript.SetSectionDirection(this._sectionDirection);
		    enemyScript.SetSpeedMultiplier(_speedMultiplier);
		    enemyScript.SetSpawnGroupName(this._spawnGroupName);
		    enemyScript.InitAndRun(_enemyPathLenght);
		    enemyScript.HurtPlayer = false;
		}

		private void SpawnAudio(MovingEnemyBase preSpawningPrefab) {
			Transform spawnedObj = this._pool.Spawn(preSpawningPrefab.transform, this._prespawnPosition, Quaternion.Euler(0f,this._spawnDirection,0f));
			MovingEnemyBase enemyScript = spawnedObj.GetComponent<MovingEnemyBase>();

			enemyScript.SetStartDirection(this._spawnDirection);
			enemyScript.SetSectionDirection(this._sectionDirection);
			enemyScript.SetSpeedMultiplier(_speedMultiplier);
			enemyScript.SetSpawnGroupName(this._spawnGroupName);
			enemyScript.InitAndRun(_enemyPathLenght);
			enemyScript.HurtPlayer = false;
		}
	}
}
