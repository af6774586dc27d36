using System.Collections.Generic;
using AdvancedInspector;
using PathologicalGames;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Enemies
{
	/// <summary>
	/// An enemy on the map: it occupies the tiles its CollisionPlaceHelpers are on, kills the player it meets (unless
	/// its spawner made it harmless) and is run over by the friendly enemies of the power-ups. It comes from and goes
	/// back to the "Enemies" pool.
	/// </summary>
	public abstract class EnemyBase : MonoBehaviour, ICollisionObject, ICenterReachedNotify
	{
		#region Variables
		private const string POOL_NAME = "Enemies";

		[Tab(InspectorTab.Generic)] [SerializeField] private KillReason _killReason = KillReason.Other;
		[Tab(InspectorTab.Generic)] [SerializeField] protected DeathAnims _playerDeathAnimTrigger;

		protected bool _destroyed;
		protected string _spawnerName;

		private readonly List<CollisionPlaceHelper> _placeHelpers = new List<CollisionPlaceHelper>();
		private readonly Dictionary<Point, int> _occupiedTiles = new Dictionary<Point, int>();
		private float _placesUpdateTime = -1f;

		private bool _centerTracked;
		private Point _lastCenterPoint;
		private Vector3 _lastCenterCheckPosition;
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
		/// False for the enemies the player's power-ups send out (and a horde's sound carrier): they do not kill the
		/// player and they run over the enemies that do.
		/// </summary>
		public bool HurtPlayer { get; set; } = true;

		/// <summary>
		/// Position hash of the spawner that spawned this instance last (pooled instances are reused).
		/// </summary>
		public int SpawnerId { get; set; }

		protected virtual KillReason PlayerKillReason
		{
			get { return _killReason; }
		}
		#endregion

		#region ICollisionObject
		public virtual bool CollisionObjectEntered(ICollisionObject other)
		{
			if (_destroyed)
			{
				return true;
			}

			if (other.CollisionObjectType == CollisionObjectType.Player)
			{
				var player = other as Player;
				if (HurtPlayer && player != null)
				{
					player.Die(PlayerKillReason, _playerDeathAnimTrigger);
				}
				return true;
			}

			// A friendly enemy and one that hurts the player meet: the latter is run over. Enemies of one spawn group
			// (a horde and its harmless sound carrier) pass each other.
			var enemy = other as EnemyBase;
			if (enemy != null && enemy.HurtPlayer != HurtPlayer && enemy._spawnerName != _spawnerName)
			{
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
			// Nothing stays behind when an object leaves a tile of an enemy; subclasses that carry the player react.
		}

		public void CollisionObjectReachedCenter(ICollisionObject other)
		{
			// The meeting was settled when the other object entered the tile.
		}

		public void CollisionObjectTryLeft(ICollisionObject other)
		{
			// The meeting was settled when the other object entered the tile.
		}

		public void FrontEnteredNewTile(Point point)
		{
			// An enemy's tiles are kept by its CollisionPlaceHelpers (OccupyTile / ReleaseTile).
		}
		#endregion

		#region ICenterReachedNotify
		public void ObjectCenterReached(Point point)
		{
			if (!_destroyed)
			{
				CenterReached(point);
			}
		}
		#endregion

		#region Public
		public virtual void SetDestroyed()
		{
			_destroyed = true;
			ReleaseAllTiles();
		}

		/// <summary>
		/// Puts the enemy back into the pool (no effect when it is there already).
		/// </summary>
		public void DestroyObject()
		{
			ReleaseAllTiles();

			if (!gameObject.activeSelf)
			{
				return;
			}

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
			if (!_placeHelpers.Contains(helper))
			{
				_placeHelpers.Add(helper);
			}
		}

		/// <summary>
		/// Called by every CollisionPlaceHelper each fixed step; the first call of a step moves all of them on to their
		/// current tiles (first every helper enters, then every helper leaves, so a tile that one helper leaves as
		/// another arrives is never given up in between) and reports when the enemy reached the middle of a tile.
		/// </summary>
		internal void UpdateCollisionPlaces()
		{
			if (_placesUpdateTime == Time.fixedTime)
			{
				return;
			}
			_placesUpdateTime = Time.fixedTime;

			if (_destroyed || MapManager.Instance == null)
			{
				return;
			}

			for (int i = 0; i < _placeHelpers.Count && !_destroyed; i++)
			{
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

		/// <summary>
		/// A helper of this enemy is now on the tile; the enemy meets what is there when it was not on it yet.
		/// </summary>
		internal void OccupyTile(Point point)
		{
			if (_destroyed)
			{
				return;
			}

			int count;
			_occupiedTiles.TryGetValue(point, out count);
			_occupiedTiles[point] = count + 1;

			if (count == 0 && MapManager.Instance != null)
			{
				MapManager.Instance.CollisionManualEnter(this, point);
			}
		}

		/// <summary>
		/// A helper of this enemy is off the tile; the enemy leaves it when no other helper holds it.
		/// </summary>
		internal void ReleaseTile(Point point)
		{
			int count;
			if (!_occupiedTiles.TryGetValue(point, out count))
			{
				return;
			}

			if (count > 1)
			{
				_occupiedTiles[point] = count - 1;
				return;
			}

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
			ReleaseAllTiles();
			for (int i = 0; i < _placeHelpers.Count; i++)
			{
				if (_placeHelpers[i] != null)
				{
					_placeHelpers[i].OnDisable();
				}
			}

			_destroyed = false;
			HurtPlayer = true;

			_centerTracked = true;
			_lastCenterPoint = MapManager.GetMapPos(transform);
			_lastCenterCheckPosition = transform.position;
			_movementAxis = Vector3.zero;
		}

		/// <summary>
		/// The enemy's origin reached the middle of the tile at point (from Init on; the tile it started on is not
		/// reported).
		/// </summary>
		protected virtual void CenterReached(Point point)
		{
			// Most enemies just run on; patroling ones turn here.
		}
		#endregion

		#region Private
		private void CheckCenterReached()
		{
			Vector3 position = transform.position;
			Vector3 motion = position - _lastCenterCheckPosition;
			motion.y = 0f;
			if (motion.sqrMagnitude > 0.000001f)
			{
				_movementAxis = motion.normalized;
			}
			_lastCenterCheckPosition = position;

			_lastCenterPoint = MapManager.Instance.CheckReachedCenter(position, _lastCenterPoint, _movementAxis, this);
		}

		private void ReleaseAllTiles()
		{
			if (_occupiedTiles.Count == 0)
			{
				return;
			}

			var tiles = new List<Point>(_occupiedTiles.Keys);
			_occupiedTiles.Clear();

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
