using System;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Enemies
{
	/// <summary>
	/// One tile-sized part of an enemy (MovingEnemyBase generates them under "CollisionObjects"). It registers with
	/// the enemy above it and keeps the enemy in MapManager's collisions on the tile it is on as the enemy moves.
	/// </summary>
	public class CollisionPlaceHelper : MonoBehaviour
	{
		public enum CollisionPlaceType
		{
			/// <summary>
			/// Holds the tile it is on: enters each new tile and leaves the one behind.
			/// </summary>
			Body,

			/// <summary>
			/// The head of a long enemy: enters each new tile and leaves none (the Back helper does).
			/// </summary>
			Front,

			/// <summary>
			/// The tail of a long enemy: leaves the tiles it moves off and enters none.
			/// </summary>
			Back
		}

		[SerializeField]
		private CollisionPlaceType _placeType = CollisionPlaceType.Body;

		/// <summary>
		/// Raised when this helper has taken the enemy onto a new tile (Body and Front helpers).
		/// </summary>
		public event Action<Point> FrontEntered;

		/// <summary>
		/// Raised when this helper has moved off a tile and released it (Body and Back helpers).
		/// </summary>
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
			if (FindEnemy())
			{
				_enemy.UpdateCollisionPlaces();
			}
		}

		/// <summary>
		/// Gives up the tile this helper holds and forgets it (the enemy is destroyed or goes back to the pool); the
		/// helper takes the enemy onto its tile again at the next fixed step the enemy is alive.
		/// </summary>
		public void OnDisable()
		{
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
			if (_hasTile && point == _tile)
			{
				return;
			}

			_hasPreviousTile = _hasTile;
			_previousTile = _tile;
			_tile = point;
			_hasTile = true;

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

		/// <summary>
		/// Finds the enemy above this helper and registers with it (once).
		/// </summary>
		private bool FindEnemy()
		{
			if (_enemy == null)
			{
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
