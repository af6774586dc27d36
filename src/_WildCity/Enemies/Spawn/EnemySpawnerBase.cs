/*
 * A timed spawner base for map elements. AddDistanceFunctionCalls registers StartSpawn and
 * StopSpawn at map distances relative to the spawner. StartSpawn picks the pool and group name,
 * hooks FixedUpdate, prespawns enemies as if the spawner had already been running, and listens for
 * map destruction. FixedUpdate counts down, raises PreSpawn shortly before a spawn, calls the
 * subclass Spawn and raises Spawned for each result. StopSpawn undoes both subscriptions. Init and
 * any prespawn settings must be set before StartSpawn runs.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using _WildCity.Map;
using _WildCity.Procedual;
using PathologicalGames;
using THUtils;
using THUtils.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies.Spawn {
	public abstract class EnemySpawnerBase : MapElement, ISpawner {
		public event System.Action PreSpawn;
		public event System.Action<MovingEnemyBase> Spawned;

		protected float _spawnDirection;
		protected RangeFloat _spawnTime;
		private float _initialSpawnDelay;
		protected bool _spawnOnlyOnce;
		protected float _speedMultiplier;
		protected float _speedMultiplierMax;
		protected bool _prespawnFixedDistance;
		private RangeInt _spawnDistance;
		protected float _distanceFromStreet;
		public int SpawnId;

		protected SpawnPool _pool;
		protected string _spawnGroupName;

		private float _spawnTimeRemaining;
		/// <summary>
		/// A value of zero or less turns fixed-distance prespawning off.
		/// </summary>
		protected float _prespawnDistance = -1f;
		private bool _useTopEdgeForSpawnStop;
		/// <summary>
		/// Guards FixedUpdate, because StopSpawn may run inside a callback while the event is still
		/// dispatching.
		/// </summary>
		private bool _active = true;
		protected int _enemyPathLenght;
		protected SectionDirection _sectionDirection;

		private float _preSpawnEventTime;
		/// <summary>
		/// Makes PreSpawn fire only once per countdown; it is cleared whenever a spawn happens.
		/// </summary>
		private bool _preSpawnTriggered;

		protected abstract List<MovingEnemyBase> Spawn();

		protected EnemySpawnerBase() {}

		public void Init(float direction, SectionDirection sectionDirection, RangeFloat spawnTime, int enemyPathLenght, float initialSpawnDelay, bool onlyOnce, float speedMultiplier, RangeInt spawnDistance, bool useTopEdgeForSpawnStop = false, float preSpawnEventTime = 0f) {
			this._preSpawnEventTime = preSpawnEventTime;
			this._useTopEdgeForSpawnStop = useTopEdgeForSpawnStop;
			this._spawnDirection = direction;
			this._sectionDirection = sectionDirection;
			this._spawnTime = spawnTime;
			this._initialSpawnDelay = initialSpawnDelay;
			this._spawnOnlyOnce = onlyOnce;
			this._speedMultiplier = speedMultiplier;
			this._spawnDistance = spawnDistance;
			this._enemyPathLenght = enemyPathLenght;
		}

		public override bool IsWalkable {
			get { return true; }
		}

		public override void AddDistanceFunctionCalls(System.Action<int, System.Action, Edge> addFunction, bool addStartFunc, bool addStopFunc) {
			if (addStartFunc) {
				// The start distance is clamped to at least the spawner's own position. A min of
				// -3 at logical position 40 starts at 40.
				addFunction(Mathf.Max(this._spawnDistance.min, 0) + this._logicalPositionAbsolute, this.StartSpawn, Edge.Top);
			}

			if (addStopFunc) {
				// The stop distance is max plus the position, checked at the top or bottom edge as
				// configured.
				addFunction(this._spawnDistance.max + this._logicalPositionAbsolute, this.StopSpawn, this._useTopEdgeForSpawnStop ? Edge.Top : Edge.Bottom);
			}

		}

		protected void StartSpawn() {
			this._pool = PoolManager.Pools["Enemies"];
			this._spawnTimeRemaining = 0f;
			// A random seven-digit name shared by every enemy from this start.
			this._spawnGroupName = Random.Range(1000000, 10000000).ToString();
			_active = true;
			SingletonAutoInstance<UnityUpdateHelper>.Instance.OnFixedUpdate += FixedUpdate;
			// Prespawning runs before the initial delay is applied and zeroes that delay, except
			// when fixed-distance prespawning is off. So the delay below only takes effect in that
			// case.
			this.PrespawnEmemies();
			MapManager.Instance.Destroyed += InstanceOnDestroyed;
			
			if (this._initialSpawnDelay > 0f) {
				this._spawnTimeRemaining = this._initialSpawnDelay;
			}
		}

		public void StartSpawningFromCurve() {
			StartSpawn();
		}

		protected virtual bool HurtPlayer {
			get {
				return true;
			}
		}

		private void InstanceOnDestroyed() {
			this.StopSpawn();
		}

		private void StopSpawn() {
			_active = false;
			if (SingletonAutoInstance<UnityUpdateHelper>.Instance != null) {
				SingletonAutoInstance<UnityUpdateHelper>.Instance.OnFixedUpdate -= FixedUpdate;
			}
			if (MapManager.Instance != null) {
				MapManager.Instance.Destroyed -= InstanceOnDestroyed;
			}
		}
		
		private void FixedUpdate() {
			if(!_active) {
				return;
			}
			// Only logs; the large step is still applied.
			if (Time.deltaTime > 0.2f) {
				Debug.Log("delta time too big");
			}
			this._spawnTimeRemaining -= Time.deltaTime;
			
			// A _preSpawnEventTime of 0 disables the event. With 0.5, PreSpawn fires on the first
			// tick at or below 0.5 seconds left.
			if (_preSpawnEventTime > 0f && !this._preSpawnTriggered && this._spawnTimeRemaining <= this._preSpawnEventTime) {
				this._preSpawnTriggered = true;
				this.OnPreSpawn();
			}

			if (this._spawnTimeRemaining <= 0f) {
				this._preSpawnTriggered = false;
				List<MovingEnemyBase> spawned = this.Spawn();
				
				// The next interval is drawn before StopSpawn and the Spawned events, so handlers
				// see the timer already reset.
				this._spawnTimeRemaining = this.CalculateNextSpawnTime();

				if (this._spawnOnlyOnce) {
					this.StopSpawn();
				}

				foreach (MovingEnemyBase movingEnemyBase in spawned) {
					this.OnSpawned(movingEnemyBase);
				}
			}
		}

		/// <summary>
		/// Spawns the enemies that would exist had spawning started earlier, and advances each by
		/// simulated time. For example, with a path of 10 at speed 2 the history is 5 seconds, and
		/// with intervals of 2 the enemies are simulated for 5, 3 and 1 seconds, leaving 1 second
		/// on the timer.
		/// </summary>
		private void PrespawnEmemies() {
			List<MovingEnemyBase> spawned = new List<MovingEnemyBase>();
			float timePassed;
			if(this._prespawnFixedDistance) {
				if (this._prespawnDistance <= 0f) {
					return;
				}
				// Fixed mode uses how long the fastest enemy needs to cover the prespawn distance.
				timePassed = this._prespawnDistance / this._speedMultiplierMax;
			} else {
				timePassed = this._enemyPathLenght / this._speedMultiplier;
			}

			// Time spent in the initial delay is removed from the history, so that delay is not
			// waited again afterward.
			timePassed -= this._initialSpawnDelay;
			this._initialSpawnDelay = 0f;
			
			timePassed += this._distanceFromStreet / _speedMultiplier;
			
			while (true) {
				// On the first pass the timer is 0 because StartSpawn reset it.
				timePassed -= this._spawnTimeRemaining;
				List<MovingEnemyBase> spawnedNow = this.Spawn();
				foreach (MovingEnemyBase movingEnemyBase in spawnedNow) {
					this.OnSpawned(movingEnemyBase);
				}

				spawned.AddRange(spawnedNow);
				if (this._spawnOnlyOnce) {
					this.StopSpawn();
					return;
				}

				this._spawnTimeRemaining = this.CalculateNextSpawnTime();

				// Stops at the first interval longer than the remaining history, or after more
				// than 100 enemies. The leftover history is taken from the timer and applied to
				// every enemy.
				if (spawned.Count > 100 || this._spawnTimeRemaining > timePassed) {
					this._spawnTimeRemaining -= timePassed;
					foreach (MovingEnemyBase movingEnemyBase in spawned) {
						movingEnemyBase.SimulateTime(timePassed);
					}
					break;
				}

				// A full interval passes for every enemy spawned so far before the next spawn.
				foreach (MovingEnemyBase movingEnemyBase in spawned) {
					movingEnemyBase.SimulateTime(this._spawnTimeRemaining);
				}
			}
		}

		/// <summary>
		/// A uniform random float between the range bounds.
		/// </summary>
		private float CalculateNextSpawnTime() {
			return Random.Range(this._spawnTime.min, this._spawnTime.max);
		}

		private bool CheckContinuePreSpawn(List<MovingEnemyBase> spawned, float nextSpawnTime) {
			if(this._prespawnDistance > 0f) {
				return spawned[0].DistanceTraveled < this._prespawnDistance;
			} else {
				return spawned[0].TimeToDespawnPoint > nextSpawnTime;
			}
		}
		
		protected virtual void OnPreSpawn() {
			if (PreSpawn != null)
				PreSpawn();
		}

		/// <summary>
		/// Called once per spawned enemy by both the live and the prespawn paths.
		/// </summary>
		protected virtual void OnSpawned(MovingEnemyBase spawned) {
			if (Spawned != null)
				Spawned(spawned);
		}
	}
}
