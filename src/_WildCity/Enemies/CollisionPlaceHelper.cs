/*
 * Marks a point on a moving enemy and keeps track of the map tile that point is on. Body points
 * both claim and release tiles, front points only claim them, and back points only release them.
 * The helper finds its enemy among its parents and registers with it. Each fixed step asks the
 * enemy to update, which runs EnterCurrentTile on all helpers before LeavePreviousTile.
 * FrontEntered and BackLeft pass the tile just claimed or released, unless the enemy is destroyed.
 */
using System;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Enemies
{
	public class CollisionPlaceHelper : MonoBehaviour
	{
		public enum CollisionPlaceType
		{
			Body,

			Front,

			Back
		}

		[SerializeField]
		private CollisionPlaceType _placeType = CollisionPlaceType.Body;

		public event Action<Point> FrontEntered;

		public event Action<Point> BackLeft;

		private MovingEnemyBase _enemy;
		private bool _hasTile;
		private Point _tile;
		private bool _hasPreviousTile;
		private Point _previousTile;

		public CollisionPlaceType PlaceType
		{
			get { return _placeType; }
		}

		private void Awake()
		{
			FindEnemy();
		}

		private void FixedUpdate()
		{
			// Every helper makes this call, but the enemy does the work only once per fixed step.
			if (FindEnemy())
			{
				_enemy.UpdateCollisionPlaces();
			}
		}

		public void OnDisable()
		{
			// A body helper gives up its current tile. The flags are cleared so the next
			// EnterCurrentTile starts with no previous tile; Init also calls this to reset
			// helpers.
			if (_enemy != null && _hasTile && _placeType == CollisionPlaceType.Body)
			{
				_enemy.ReleaseTile(_tile);
			}

			_hasTile = false;
			_hasPreviousTile = false;
		}

		internal void EnterCurrentTile()
		{
			Point point = MapManager.GetMapPos(transform);
			// Staying on the same tile changes nothing, and any pending previous tile stays
			// pending.
			if (_hasTile && point == _tile)
			{
				return;
			}

			_hasPreviousTile = _hasTile;
			_previousTile = _tile;
			_tile = point;
			_hasTile = true;

			// Back helpers still record the tile, so they can release it once they move on.
			if (_placeType == CollisionPlaceType.Back)
			{
				return;
			}

			_enemy.OccupyTile(point);
			if (!_enemy.Destroyed && FrontEntered != null)
			{
				FrontEntered(point);
			}
		}

		internal void LeavePreviousTile()
		{
			if (!_hasPreviousTile)
			{
				return;
			}
			// The pending flag is cleared before the type check, so a front helper drops its
			// previous tile without releasing it.
			_hasPreviousTile = false;

			if (_placeType == CollisionPlaceType.Front)
			{
				return;
			}

			_enemy.ReleaseTile(_previousTile);
			if (!_enemy.Destroyed && BackLeft != null)
			{
				BackLeft(_previousTile);
			}
		}

		private bool FindEnemy()
		{
			if (_enemy == null)
			{
				// The search repeats each fixed step until an enemy is found among the parents.
				_enemy = GetComponentInParent<MovingEnemyBase>();
				if (_enemy != null)
				{
					_enemy.RegisterCollisionHelper(this);
					_enemy.AddCollisionPlaceHelper(this);
				}
			}
			return _enemy != null;
		}
	}
}
