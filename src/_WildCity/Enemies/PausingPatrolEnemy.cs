/*
 * An enemy that walks out from its start tile, pauses, walks back, pauses again and repeats. Init
 * records the start tile and begins paused as if it had just returned, so the first move is
 * outward after one pause. On each tile centre reached while moving, it stops at the start when
 * moving back. When moving out, it stops once it is PauseIndex tiles from the start, measured as
 * Manhattan distance. After PauseDuration it reverses, notifies the subclass and calls DoJump.
 */
using THUtils;
using UnityEngine;
using _WildCity.Map;

namespace _WildCity.Enemies
{
	public abstract class PausingPatrolEnemy<T> : PatrolingEnemy<T> where T : PausingPatrolParameters
	{
		private Point _start;
		private float _speed;
		private bool _movingBack;
		private bool _paused;

		public override void SetSpeedMultiplier(float newSpeed)
		{
			// Only the magnitude is stored, and the sign comes from the direction. While paused
			// the value is just kept until MoveOn applies it.
			_speed = Mathf.Abs(newSpeed);
			if (!_paused)
			{
				SpeedMultiplier = _movingBack ? -_speed : _speed;
			}
		}

		public override void SetDestroyed()
		{
			// Stops any pending MoveOn before the enemy is marked destroyed.
			StopAllCoroutines();
			base.SetDestroyed();
		}

		protected abstract void OnPointReached(bool start);

		protected abstract void OnStartMovement(bool fromStart);

		protected override void Init(int distanceToMove)
		{
			StopAllCoroutines();
			base.Init(distanceToMove);

			_start = MapManager.GetMapPos(transform);
			_movingBack = true;
			Pause(true);
		}

		protected override void CenterReached(Point point)
		{
			if (_paused)
			{
				return;
			}

			if (_movingBack)
			{
				if (point == _start)
				{
					OnPointReached(true);
					Pause(true);
				}
			}
			else if (TilesFromStart(point) >= _parameters.PauseIndex)
			{
				OnPointReached(false);
				Pause(false);
			}
		}

		private int TilesFromStart(Point point)
		{
			// Example: start (2,5) and point (4,6) give 2 + 1 = 3 tiles.
			return Mathf.Abs(point.X - _start.X) + Mathf.Abs(point.Y - _start.Y);
		}

		private void Pause(bool atStart)
		{
			_paused = true;
			SpeedMultiplier = 0f;
			// MoveOn checks _destroyed itself, in case the enemy was destroyed while the delay was
			// pending.
			this.DelayExec(_parameters.PauseDuration, () => MoveOn(atStart));
		}

		private void MoveOn(bool fromStart)
		{
			if (_destroyed)
			{
				return;
			}

			_paused = false;
			// Resuming from the start means moving outward, so _movingBack becomes false; resuming
			// from the far point sets it true.
			_movingBack = !fromStart;
			SpeedMultiplier = _movingBack ? -_speed : _speed;
			OnStartMovement(fromStart);
			DoJump();
		}
	}

	/// <summary>
	/// Read-only pause time and outward distance in tiles, fixed at construction.
	/// </summary>
	public class PausingPatrolParameters : EnemyParameters
	{
		public readonly float PauseDuration;
		public readonly int PauseIndex;

		public PausingPatrolParameters(float pauseDuration, int pauseIndex)
		{
			PauseDuration = pauseDuration;
			PauseIndex = pauseIndex;
		}
	}
}
