/*
 * Spawns enemies one at a time in a moving column, in bursts of random size separated by random
 * pauses, driven by the per-frame update. CheckSpawn is the single step used both live and while
 * prespawning. It uses _amountRemaining as a slot counter, toggles _inPause when the counter runs
 * out, and returns how long to wait before the next slot. StartSpawn sets the first burst size and
 * then prespawns until the first enemy is close to despawning. StopSpawn removes both
 * subscriptions, and _active keeps a stopped instance idle.
 */
using System.Collections.Generic;
using AdvancedInspector;
using _WildCity.Map;
using _WildCity.Procedual;
using PathologicalGames;
using THUtils;
using THUtils.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies.Spawn {
	public class EnemySpawnerConvoy : MapElement, ISpawner {
		public event System.Action PreSpawn;
		public event System.Action<MovingEnemyBase> Spawned;
		
		protected float _spawnDirection;
		protected RangeInt _spawnAmount;
		protected RangeFloat _pauseTime;
		private float _initialSpawnDelay;
		protected bool _spawnOnlyOnce;
		protected float _speedMultiplier;
		private RangeInt _spawnDistance;
		/// <summary>
		/// When true, the current slot is an empty pause slot.
		/// </summary>
		private bool _inPause;
		/// <summary>
		/// Slots left in the current burst or pause; CheckSpawn lowers it by one on each call.
		/// </summary>
		private int _amountRemaining;

		protected SpawnPool _pool;
		protected string _spawnGroupName;
		protected float _spawnTimeRemaining;
		protected bool _active = true;
		private MovingSpawnGroup _spawnGroup;
		private float _gapLength;
		private int _enemyPathLenght;
		private bool _useTopEdgeForSpawnStop;
		private GameObject _lastItem;
		private float _preSpawnEventTime;
		private bool _preSpawnTriggered;
		protected SectionDirection _sectionDirection;

		public EnemySpawnerConvoy () {}

		public void StartSpawningFromCurve() {
			this.StartSpawn();
		}

		public MovingSpawnGroup Group
		{
			get { return this._spawnGroup; }
			set { this._spawnGroup = value; }
		}

		public void Init(float direction, SectionDirection sectionDirection, RangeInt spawnAmount, int enemyPathLenght, RangeFloat pauseTime, float gapLength, float initialSpawnDelay, bool onlyOnce, float speedMultiplier, RangeInt spawnDistance, bool useTopEdgeForSpawnStop = false, float preSpawnEventTime = 0f) {
			this._preSpawnEventTime = preSpawnEventTime;
			this._useTopEdgeForSpawnStop = useTopEdgeForSpawnStop;
			this._spawnDirection = direction;
			this._initialSpawnDelay = initialSpawnDelay;
			this._spawnOnlyOnce = onlyOnce;
			this._speedMultiplier = speedMultiplier;
			this._spawnDistance = spawnDistance;
			this._spawnAmount = spawnAmount;
			this._pauseTime = pauseTime;
			this._gapLength = gapLength;
			this._enemyPathLenght = enemyPathLenght;
			this._sectionDirection = sectionDirection;
		}

		public override bool IsWalkable {
			get { return true; }
		}

		/// <summary>
		/// Same distance registration as the timed spawners, but the min is not clamped to zero.
		/// </summary>
		public override void AddDistanceFunctionCalls(System.Action<int, System.Action, Edge> addFunction, bool addStartDistanceFunction, bool addStopDistanceFunction) {

			if (addStartDistanceFunction) {
				addFunction(this._spawnDistance.min + this._logicalPositionAbsolute, this.StartSpawn, Edge.Top);
			}

			if (addStopDistanceFunction) {
				addFunction(this._spawnDistance.max + this._logicalPositionAbsolute, this.StopSpawn, this._useTopEdgeForSpawnStop ? Edge.Top : Edge.Bottom);
			}

		}

		private void StartSpawn() {
			this._pool = PoolManager.Pools["Enemies"];
			this._spawnTimeRemaining = this._initialSpawnDelay;
			// The first burst gets one slot more than the drawn amount.
			this._amountRemaining = UnityUtils.RandomBetween(this._spawnAmount, true) + 1;
			this._spawnGroupName = Random.Range(1000000, 10000000).ToString();
			_active = true;
			SingletonAutoInstance<UnityUpdateHelper>.Instance.OnUpdate += Update;
			MapManager.Instance.Destroyed += InstanceOnDestroyed;
			// Prespawning runs right away, while the timer still holds the initial delay.
			this.DoPrespawn();
		}

		private void InstanceOnDestroyed() {
			this.StopSpawn();
		}

		private void StopSpawn() {
			_active = false;
			if (SingletonAutoInstance<UnityUpdateHelper>.Instance != null) {
				SingletonAutoInstance<UnityUpdateHelper>.Instance.OnUpdate -= Update;
			}
			if (MapManager.Instance != null) {
				MapManager.Instance.Destroyed -= InstanceOnDestroyed;
			}
		}
		
		private void Update() {
			if(!_active) {
				return;
			}

			this._spawnTimeRemaining -= Time.deltaTime;
			if (_preSpawnEventTime > 0f && !this._preSpawnTriggered && this._spawnTimeRemaining <= this._preSpawnEventTime) {
				this._preSpawnTriggered = true;
				this.OnPreSpawn();
			}
			// The out argument is the timer field itself, so CheckSpawn writes the next wait
			// straight into it.
			if (this._spawnTimeRemaining <= 0f) {
				this.CheckSpawn(out this._spawnTimeRemaining);
			}
		}

		private void DoPrespawn() {
			List<MovingEnemyBase> spawned = new List<MovingEnemyBase>();
			float nextTime;
			// Every enemy, including the one just spawned, is advanced by the interval that
			// follows. The loop ends once spawning stops or the oldest enemy has no more than one
			// interval left before it despawns.
			do {
				MovingEnemyBase spawnedEnemy = this.CheckSpawn(out nextTime);

				if (spawnedEnemy != null) {
					spawned.Add(spawnedEnemy);
				}

				foreach (MovingEnemyBase movingEnemyBase in spawned) {
					movingEnemyBase.SimulateTime(nextTime);
				}
			} while (_active && spawned[0].TimeToDespawnPoint > nextTime);
		}

		/// <summary>
		/// Returns the spawned enemy, or null for a pause slot or after stopping.
		/// </summary>
		private MovingEnemyBase CheckSpawn(out float timeTilNextSpawn) {
			MovingEnemyBase retVal = null;

			// A one-shot convoy stops when its first burst is used up.
			if (this._spawnOnlyOnce && this._amountRemaining == 0) {
				this.StopSpawn();
				timeTilNextSpawn = 0f;
				return null;
			}

			// The default gap between spawns is (1 + gap) divided by the speed. A gap of 0.5 at
			// speed 1.5 gives 1 second.
			timeTilNextSpawn = (1f + this._gapLength) / this._speedMultiplier;
			// Counter exhausted: the burst becomes a pause of one empty slot, or the pause becomes
			// a new burst. After a burst ends, one call pauses and the next starts spawning.
			if (this._amountRemaining == 0) {

				this._inPause = !this._inPause;

				// The pause length replaces the gap interval for this slot only.
				if (this._inPause) {
					this._amountRemaining = 1;
					timeTilNextSpawn = UnityUtils.RandomBetween(this._pauseTime);
				} else {
					this._amountRemaining = UnityUtils.RandomBetween(this._spawnAmount, true);
				}
			}

			if (!this._inPause) {
				// The enemy is offset along the spawn direction by the negated current timer
				// value.
				retVal = this.SpawnEnemy(this._spawnTimeRemaining *-1);
			}

			this._amountRemaining--;
			this._preSpawnTriggered = false;
			// Spawned is raised on every slot, with null for pause slots.
			this.OnSpawned(retVal);
			return retVal;
		}

		/// <summary>
		/// Spawns at the spawner's position shifted by timeOffset along the heading. Direction d
		/// gives (sin d, 0, cos d), which matches the yaw used for the rotation.
		/// </summary>
		private MovingEnemyBase SpawnEnemy(float timeOffset) {
			this._lastItem = this._spawnGroup.GetRandomItem(this._lastItem);
			Vector3 offset = new Vector3(Mathf.Sin(Mathf.Deg2Rad * this._spawnDirection), 0f, Mathf.Cos(Mathf.Deg2Rad * this._spawnDirection)) * timeOffset;

			Transform spawned = this._pool.Spawn(this._lastItem, this._worldPosition.AsVector3 + offset, Quaternion.Euler(0f, this._spawnDirection, 0f));
			MovingEnemyBase enemyScript = spawned.GetComponent<MovingEnemyBase>();
			enemyScript.SetStartTimeOffset(timeOffset);
			enemyScript.SetStartDirection(this._spawnDirection);
			enemyScript.SetSpeedMultiplier(this._speedMultiplier);
			enemyScript.SetSpawnGroupName(this._spawnGroupName);
			enemyScript.InitAndRun(_enemyPathLenght);
			return enemyScript;
		}

		protected virtual void OnPreSpawn() {
			if (PreSpawn != null)
				PreSpawn();
		}

		protected virtual void OnSpawned(MovingEnemyBase enemy) {
			if (Spawned != null)
				Spawned(enemy);
		}
	}
}
