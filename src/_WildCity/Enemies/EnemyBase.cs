/*
 * Base for pooled enemies that take part in tile-based collisions. The enemy counts how many of
 * its collision place helpers are on each tile. It tells the map it entered a tile when that count
 * rises from zero, and that it left when the count falls back to zero. So overlapping helpers
 * produce a single enter and a single leave. After Init it also tracks its direction of motion on
 * the ground plane and asks the map whether it has reached a tile centre. Subclasses receive that
 * through CenterReached.
 */
using System.Collections.Generic;
using AdvancedInspector;
using PathologicalGames;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Enemies
{
	public abstract class EnemyBase : MonoBehaviour, ICollisionObject, ICenterReachedNotify
	{
		#region Variables
		/// <summary>
		/// Pool that DestroyObject despawns this enemy into.
		/// </summary>
		private const string POOL_NAME = "Enemies";

		[Tab(InspectorTab.Generic)] [SerializeField] private KillReason _killReason = KillReason.Other;
		[Tab(InspectorTab.Generic)] [SerializeField] protected DeathAnims _playerDeathAnimTrigger;

		/// <summary>
		/// While set, collisions are swallowed, no tiles are occupied and centre checks stop; Init
		/// clears it.
		/// </summary>
		protected bool _destroyed;
		/// <summary>
		/// Spawn group name set through SetSpawnGroupName. Enemies with equal names never destroy
		/// each other.
		/// </summary>
		protected string _spawnerName;

		private readonly List<CollisionPlaceHelper> _placeHelpers = new List<CollisionPlaceHelper>();
		/// <summary>
		/// Tile to number of helpers currently on it; a key exists only while its count is at least
		/// 1.
		/// </summary>
		private readonly Dictionary<Point, int> _occupiedTiles = new Dictionary<Point, int>();
		/// <summary>
		/// Starts at -1 so the first fixed step is never mistaken for one already handled.
		/// </summary>
		private float _placesUpdateTime = -1f;

		/// <summary>
		/// Set by Init, so centre checks run only for an enemy that has been initialised.
		/// </summary>
		private bool _centerTracked;
		private Point _lastCenterPoint;
		private Vector3 _lastCenterCheckPosition;
		/// <summary>
		/// Last non-zero horizontal direction of motion; zero until the enemy first moves.
		/// </summary>
		private Vector3 _movementAxis;

		public virtual CollisionObjectType CollisionObjectType
		{
			get { return CollisionObjectType.MovingEnemy; }
		}

		public bool Destroyed
		{
			get { return _destroyed; }
		}

		/// <summary>
		/// Init resets this to true, so a pooled enemy reused after being made harmless hurts the
		/// player again.
		/// </summary>
		public bool HurtPlayer { get; set; } = true;

		public int SpawnerId { get; set; }

		protected virtual KillReason PlayerKillReason
		{
			get { return _killReason; }
		}
		#endregion

		#region ICollisionObject
		/// <summary>
		/// Returning true lets MapElement.CollisionObjectEnter call the other object's handler in
		/// turn; every path here returns true.
		/// </summary>
		public virtual bool CollisionObjectEntered(ICollisionObject other)
		{
			if (_destroyed)
			{
				return true;
			}

			if (other.CollisionObjectType == CollisionObjectType.Player)
			{
				// The player is found by casting; if the object reports itself as a player but is
				// not a Player, nothing happens.
				var player = other as Player;
				if (HurtPlayer && player != null)
				{
					// The kill reason is virtual, so subclasses such as Aperoller report a fixed
					// reason instead of the serialized one.
					player.Die(PlayerKillReason, _playerDeathAnimTrigger);
				}
				return true;
			}

			// A friendly enemy and one that hurts the player meet: the latter is run over. Enemies of one spawn group
			// (a horde and its harmless sound carrier) pass each other.
			var enemy = other as EnemyBase;
			if (enemy != null && enemy.HurtPlayer != HurtPlayer && enemy._spawnerName != _spawnerName)
			{
				// Example: this enemy hurts the player and the other does not, so this enemy is
				// the victim; reversed roles make the other one the victim.
				var victim = HurtPlayer ? this : enemy;
				if (!victim._destroyed)
				{
					victim.SetDestroyed();
				}
			}

			return true;
		}

		public virtual void CollisionObjectLeft(ICollisionObject other)
		{
		}

		public void CollisionObjectReachedCenter(ICollisionObject other)
		{
		}

		public void CollisionObjectTryLeft(ICollisionObject other)
		{
		}

		public void FrontEnteredNewTile(Point point)
		{
		}
		#endregion

		#region ICenterReachedNotify
		public void ObjectCenterReached(Point point)
		{
			if (!_destroyed)
			{
				// A destroyed enemy ignores centre notifications.
				CenterReached(point);
			}
		}
		#endregion

		#region Public
		public virtual void SetDestroyed()
		{
			_destroyed = true;
			// Releasing every tile tells the map the enemy has left each one.
			ReleaseAllTiles();
		}

		public void DestroyObject()
		{
			// Tiles are released before the active check, so an inactive enemy still gives up its
			// tiles.
			ReleaseAllTiles();

			if (!gameObject.activeSelf)
			{
				return;
			}

			// Only an active object is despawned into the pool.
			PoolManager.Pools[POOL_NAME].Despawn(transform);
		}

		public void SetSpawnGroupName(string spawnGroupName)
		{
			_spawnerName = spawnGroupName;
		}
		#endregion

		#region Collision places
		internal void AddCollisionPlaceHelper(CollisionPlaceHelper helper)
		{
			// A helper registered twice is kept only once.
			if (!_placeHelpers.Contains(helper))
			{
				_placeHelpers.Add(helper);
			}
		}

		internal void UpdateCollisionPlaces()
		{
			// Each helper calls this once per fixed step; only the first call at a given fixedTime
			// does any work.
			if (_placesUpdateTime == Time.fixedTime)
			{
				return;
			}
			_placesUpdateTime = Time.fixedTime;

			if (_destroyed || MapManager.Instance == null)
			{
				return;
			}

			// all helpers enter before any leaves, so a tile one leaves as another arrives is never given up in between
			for (int i = 0; i < _placeHelpers.Count && !_destroyed; i++)
			{
				// Helpers that have been destroyed or disabled are skipped.
				if (_placeHelpers[i] != null && _placeHelpers[i].isActiveAndEnabled)
				{
					_placeHelpers[i].EnterCurrentTile();
				}
			}

			for (int i = 0; i < _placeHelpers.Count && !_destroyed; i++)
			{
				if (_placeHelpers[i] != null && _placeHelpers[i].isActiveAndEnabled)
				{
					_placeHelpers[i].LeavePreviousTile();
				}
			}

			if (!_destroyed && _centerTracked)
			{
				CheckCenterReached();
			}
		}

		internal void OccupyTile(Point point)
		{
			if (_destroyed)
			{
				return;
			}

			int count;
			// A missing key leaves count at 0. The first helper on a tile raises it to 1 and
			// notifies the map; a second helper raises it to 2 without notifying.
			_occupiedTiles.TryGetValue(point, out count);
			_occupiedTiles[point] = count + 1;

			if (count == 0 && MapManager.Instance != null)
			{
				MapManager.Instance.CollisionManualEnter(this, point);
			}
		}

		internal void ReleaseTile(Point point)
		{
			int count;
			if (!_occupiedTiles.TryGetValue(point, out count))
			{
				return;
			}

			// Example: with two helpers on a tile, one leaving drops the count to 1 and the map is
			// not told.
			if (count > 1)
			{
				_occupiedTiles[point] = count - 1;
				return;
			}

			// The last holder leaving removes the key and tells the map.
			_occupiedTiles.Remove(point);
			if (MapManager.Instance != null)
			{
				MapManager.Instance.CollisionManualLeave(this, point);
			}
		}
		#endregion

		#region Protected
		protected virtual void Init(int distanceToMove)
		{
			// A pooled enemy may still hold tiles from its previous use, so those are cleared
			// first.
			ReleaseAllTiles();
			for (int i = 0; i < _placeHelpers.Count; i++)
			{
				if (_placeHelpers[i] != null)
				{
					// The helpers' own release calls find nothing after ReleaseAllTiles, so this
					// only clears the tiles they remember.
					_placeHelpers[i].OnDisable();
				}
			}

			_destroyed = false;
			HurtPlayer = true;

			_centerTracked = true;
			// Centre tracking starts from the tile the enemy is on now.
			_lastCenterPoint = MapManager.GetMapPos(transform);
			_lastCenterCheckPosition = transform.position;
			_movementAxis = Vector3.zero;
		}

		protected virtual void CenterReached(Point point)
		{
		}
		#endregion

		#region Private
		private void CheckCenterReached()
		{
			Vector3 position = transform.position;
			Vector3 motion = position - _lastCenterCheckPosition;
			// Height is ignored, so only ground-plane motion sets the direction.
			motion.y = 0f;
			// Moves shorter than 0.001 units keep the previous axis, so a standing enemy keeps its
			// last direction.
			if (motion.sqrMagnitude > 0.000001f)
			{
				_movementAxis = motion.normalized;
			}
			_lastCenterCheckPosition = position;

			// The map's result becomes the last centre point for the next check.
			_lastCenterPoint = MapManager.Instance.CheckReachedCenter(position, _lastCenterPoint, _movementAxis, this);
		}

		private void ReleaseAllTiles()
		{
			if (_occupiedTiles.Count == 0)
			{
				return;
			}

			// The keys are copied and the dictionary cleared before the map is told, so calls back
			// into this enemy during the leaves see no occupied tiles.
			var tiles = new List<Point>(_occupiedTiles.Keys);
			_occupiedTiles.Clear();

			// Without a map the counts are still cleared, but no leave is sent.
			if (MapManager.Instance == null)
			{
				return;
			}

			for (int i = 0; i < tiles.Count; i++)
			{
				MapManager.Instance.CollisionManualLeave(this, tiles[i]);
			}
		}
		#endregion
	}
}
