/*
 * Lets the player ride a moving enemy. A player who enters is snapped onto the nearest designated
 * standing spot, and FixedUpdate adds the platform's per-step movement to the player. The player
 * is released on leaving, on death, or when a planned jump lands away from every spot. Each change
 * of the on-board flag restarts a coroutine that bobs the jump graphic down or back up. Update
 * also sinks the graphic before the surface point and after the dive point along the movement
 * axis, using points from setDivePoints.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using THUtils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies
{
	public class MovingPlatform : MovingEnemyBase
	{
		public override Map.CollisionObjectType CollisionObjectType
		{
			get { return Map.CollisionObjectType.MovingPlatform; }
		}

		/// <summary>
		/// True while the player is attached. It is set and cleared together with Player's
		/// EnteredMovingPlatform and LeftMovingPlatform calls.
		/// </summary>
		protected bool _playerOnMe;

		private Vector3 _lastPos;
		
		[SerializeField]
		private List<Transform> _possiblePlayerLocations;
		
		[SerializeField]
		private Transform _playerJumpGraphicTransform;

		private int _diveOffset;
		/// <summary>
		/// Set when CheckOverrideJumpTarget finds the player's jump lands on this platform. While
		/// set, CollisionObjectLeft does not detach the player.
		/// </summary>
		private bool _playerWillStayOnPlatform;
		
		public int DiveOffset
		{
			get { return _diveOffset; }
		}

		#region Overrides
		public override bool CollisionObjectEntered(Map.ICollisionObject other)
		{
			// Boards only a live, non-invincible player who is not already on board, and never
			// while the invincibility powerup is active.
			if (other.CollisionObjectType == Map.CollisionObjectType.Player && !Player.Instance.IsDead &&
				!(PowerUp.PowerupManager.Instance.ActivePowerup is PowerUp.InvincibilityPowerup) &&
				!Player.Instance.IsInvincible && !_playerOnMe)
			{
				// A player arriving from elsewhere has their jump end redirected to the standing
				// spot closest to their grid position. With no spots, the jump ends at that grid
				// position.
				if (!Player.Instance.SamePlatform(this))
				{
					var playerPosition = Map.MapManager.GetMapPos(Player.Instance.transform).AsVector3;
					float minDistanceToJumpTarget = float.MaxValue;
					var minDistancePos = playerPosition;
					foreach (var possiblePos in _possiblePlayerLocations)
					{
						var dist = Vector3.Distance(possiblePos.position, playerPosition);
						if (dist < minDistanceToJumpTarget)
						{
							minDistancePos = possiblePos.position;
							minDistanceToJumpTarget = dist;
						}
					}

					Player.Instance.OverrideJumpEndPos(minDistancePos);
				}
				
				Player.Instance.EnteredMovingPlatform(this);
				_playerOnMe = true;

				PlayerOnMeChanged();
			}

			// Returns true for every collider and never calls the base.
			return true;
		}

		public override void CollisionObjectLeft(Map.ICollisionObject other)
		{
			if (other.CollisionObjectType == Map.CollisionObjectType.Player && !_playerWillStayOnPlatform && _playerOnMe)
			{
				Player.Instance.LeftMovingPlatform(this);
				_playerOnMe = false;
				
				PlayerOnMeChanged();
			}
		}

		/// <summary>
		/// Tests whether a one-unit step from position along direction lands within 0.5 of a
		/// standing spot. If it does, the player is boarded and that spot is returned. Otherwise
		/// the player is detached and null is returned. While the invincibility powerup is active,
		/// it returns null without changing any state.
		/// </summary>
		public Vector3? CheckOverrideJumpTarget(Vector3 position, Vector3 direction)
		{
			if (PowerUp.PowerupManager.Instance.ActivePowerup is PowerUp.InvincibilityPowerup)
			{
				return null;
			}
			
			foreach (var possiblePos in _possiblePlayerLocations)
			{
				var dist = Vector3.Distance(possiblePos.position, position + direction.normalized);
				if (dist < 0.5f)
				{
					_playerWillStayOnPlatform = true;
					CollisionObjectEntered(Player.Instance);
					return possiblePos.position;
				}
			}
			_playerWillStayOnPlatform = false;
			if (_playerOnMe)
			{
				Player.Instance.LeftMovingPlatform(this);
				_playerOnMe = false;

				PlayerOnMeChanged();
			}
			return null;
		}


		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			if (_playerOnMe)
			{
				
				if (Player.Instance.IsDead)
				{
					Player.Instance.LeftMovingPlatform(this);
					_playerOnMe = false;

					PlayerOnMeChanged();
				}
				else
				{
					// Carries the player by the platform's displacement since the previous physics
					// step.
					Player.Instance.MoveOffset(transform.position - _lastPos);
				}
			}

			// Updated every step even with no rider, so the first carried delta after boarding
			// covers only one step.
			_lastPos = transform.position;
		}
		#endregion
		
		
		protected override void Update()
		{
			base.Update();


			if (_graphic == null)
			{
				return;
			}
			
			const int DIVE_HEIGHT = 5;

			// Reset every frame, so the graphic sits at the platform unless it is before the
			// surface point or past the dive point.
			_graphic.localPosition = Vector3.zero;
			if (Mathf.Abs(DistanceAxis.x) > Mathf.Abs(DistanceAxis.z))
			{
				if (DistanceAxis.x > 0)
				{
					if (transform.position.x < _surfacePoint.x)
					{
						// Before the surface point, the height passed to SetY is minus the
						// remaining distance divided by DIVE_HEIGHT. Moving +x with the surface at
						// x 10, a platform at 7.5 gets -0.5. Past the dive point it sinks at the
						// same rate, and between the two points nothing changes.
						_graphic.position = transform.position.SetY((transform.position.x - _surfacePoint.x) / DIVE_HEIGHT);
					}
					else if (transform.position.x > _divePoint.x)
					{
						_graphic.position = transform.position.SetY((_divePoint.x - transform.position.x) / DIVE_HEIGHT);
					}
				}
				else
				{
					if (transform.position.x > _surfacePoint.x)
					{
						_graphic.position = transform.position.SetY((_surfacePoint.x - transform.position.x) / DIVE_HEIGHT);
					}
					else if (transform.position.x < _divePoint.x)
					{
						_graphic.position = transform.position.SetY((transform.position.x - _divePoint.x) / DIVE_HEIGHT);
					}
				}
			}
			else
			{
				if (DistanceAxis.z > 0)
				{
					if (transform.position.z < _surfacePoint.z)
					{
						_graphic.position = transform.position.SetY((transform.position.z - _surfacePoint.z) / DIVE_HEIGHT);
					}
					else if (transform.position.z > _divePoint.z)
					{
						_graphic.position = transform.position.SetY((_divePoint.z - transform.position.z) / DIVE_HEIGHT);
					}
				}
				else
				{
					if (transform.position.z > _surfacePoint.z)
					{
						_graphic.position = transform.position.SetY((_surfacePoint.z - transform.position.z) / DIVE_HEIGHT);
					}
					else if (transform.position.z < _divePoint.z)
					{
						_graphic.position = transform.position.SetY((transform.position.z - _divePoint.z) / DIVE_HEIGHT);
					}
				}
			}
		}


		protected override void OnDisable()
		{
			base.OnDisable();
			
			if (_playerJumpGraphicTransform != null)
			{
				_playerJumpGraphicTransform.localPosition = Vector3.zero;
			}
		}
		
		
		#region Underwater stuff
		
		private Vector3 _surfacePoint;
		private Vector3 _divePoint;

		#region Methods
		protected virtual void PlayerOnMeChanged()
		{
			// Stopping and starting by name restarts any pending check, so only the latest change
			// is acted on.
			StopCoroutine("CheckPlayerOnMeAnimation");
			StartCoroutine("CheckPlayerOnMeAnimation");
		}

		private Sequence _sequence;
		private bool _lastPlayerOnMe;
		IEnumerator CheckPlayerOnMeAnimation()
		{
			// Waits one physics step, so leaving and re-boarding within the same step produces no
			// animation.
			yield return new WaitForFixedUpdate();

			if (_lastPlayerOnMe != _playerOnMe)
			{
				if (_sequence != null)
				{
					_sequence.Kill();
				}
				_sequence = DOTween.Sequence();
				if (_playerOnMe)
				{
					// Boarding waits 0.15 s and then dips the graphic to local Y -0.15. Leaving
					// springs it back to 0. Each move takes 0.6 s with elastic easing.
					_sequence.AppendInterval(0.15f);
				}
				_sequence.Append(_playerJumpGraphicTransform.DOLocalMoveY(_playerOnMe ? -0.15f  : 0f, 0.6f).SetEase(Ease.OutElastic));
			}

			_lastPlayerOnMe = _playerOnMe;
		}

		/// <summary>
		/// Orders the two points so _surfacePoint is the one reached first in the direction of
		/// travel. Equal X means the points lie along z, so Y is compared against the z direction.
		/// Otherwise X is compared against the x direction.
		/// </summary>
		public void setDivePoints(Map.Point divePointLeft, Map.Point divePointRight)
		{
			if (divePointLeft.X == divePointRight.X)
			{
				if (DistanceAxis.z > 0)
				{
					if (divePointLeft.Y < divePointRight.Y)
					{
						_surfacePoint = divePointLeft;
						_divePoint = divePointRight;
					}
					else
					{
						_surfacePoint = divePointRight;
						_divePoint = divePointLeft;
					}
				}
				else
				{
					if (divePointLeft.Y < divePointRight.Y)
					{
						_surfacePoint = divePointRight;
						_divePoint = divePointLeft;
					}
					else
					{
						_surfacePoint = divePointLeft;
						_divePoint = divePointRight;
					}
				}
			}
			else if (DistanceAxis.x > 0)
			{
				if (divePointLeft.X < divePointRight.X)
				{
					_surfacePoint = divePointLeft;
					_divePoint = divePointRight;
				}
				else
				{
					_surfacePoint = divePointRight;
					_divePoint = divePointLeft;
				}
			}
			else
			{
				if (divePointLeft.X < divePointRight.X)
				{
					_surfacePoint = divePointRight;
					_divePoint = divePointLeft;
				}
				else
				{
					_surfacePoint = divePointLeft;
					_divePoint = divePointRight;
				}
			}
		}
		#endregion
		#endregion
	}
}
