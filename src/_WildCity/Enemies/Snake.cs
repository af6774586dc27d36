/*
 * Drives a three-part snake enemy that patrols back and forth along a straight path from the cell
 * it started on. CenterReached turns it when it reaches the start cell again or gets about
 * PathLength away. TurnAround stops it, waits, then calls StartMoving, which flips the body and
 * restarts it with the opposite sign. Each frame Update makes the tail trail the head and
 * stretches the middle piece between them. Cells that the front enters and the back leaves are
 * tracked, so SetDestroyed can release the ones still held.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using _WildCity.Map;
using THUtils;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;
using Debug = UnityEngine.Debug;

namespace _WildCity.Enemies {
	public class Snake : PatrolingEnemy<Snake.SnakeParameters> {
		public class SnakeParameters : EnemyParameters {
			public readonly int PathLength;
			public readonly float PauseDuration;
			public readonly float SnakeLength;
			public readonly bool StartFromRight;

			/// <summary>
			/// The speed argument is not stored here; the snake's speed comes from
			/// SetSpeedMultiplier.
			/// </summary>
			public SnakeParameters (int pathLength, float speed, float pauseDuration, float snakeLength, bool right) {
				this.PathLength = pathLength;
				this.PauseDuration = pauseDuration;
				this.SnakeLength = snakeLength;
				this.StartFromRight = right;
			}
		}

		[SerializeField]
		private Transform _headTransform;
		[SerializeField]
		private Transform _middleTransform;
		[SerializeField]
		private Transform _tailTransform;

		public int PathLength = 6;

		/// <summary>
		/// Unsigned speed magnitude; SpeedMultiplier holds the signed value, which is 0 while
		/// paused.
		/// </summary>
		private float _speed = 1f;
		public float PauseDuration;

		[Inspect]
		private float _snakeLength;

		/// <summary>
		/// Cells the front has entered and the back has not yet left, with no duplicates.
		/// </summary>
		private List<Point> _collisionPoints = new List<Point>();

		private Point _start;
		/// <summary>
		/// Axis captured at SetStartDirection, so StartMoving can negate it for the return leg
		/// without drifting.
		/// </summary>
		private Vector3 _distanceAxisOriginal;

		private bool _moveBackwards;
		/// <summary>
		/// World position of the tail end, moved toward the transform by UpdateTailPosition.
		/// </summary>
		private Vector3 _tailPosition;

		/// <summary>
		/// Set once the death animation starts, so a pending delayed StartMoving does nothing.
		/// </summary>
		private bool _dead;

		[Inspect]
		private float _moveTime;

		/// <summary>
		/// Puts the middle piece halfway between tail and head and sets its x scale to their
		/// distance. With tail at 0 and head at 3 it sits at 1.5 with scale 3.
		/// </summary>
		protected override void Update() {
			if (_destroyed) {
				return;
			}

			UpdateTailPosition();
			this._tailTransform.position = this._tailPosition;
			this._middleTransform.position = Vector3.Lerp(this._tailTransform.position, this._headTransform.position, 0.5f);
			this._middleTransform.localScale = new Vector3(Vector3.Distance(this._tailTransform.position, this._headTransform.position),1f,1f);
		}
		/// <summary>
		/// Passes a zero offset to the base whatever offset is given, then records the resulting
		/// axis as the forward axis.
		/// </summary>
		public override void SetStartDirection(float dir, Vector3 offset = new Vector3()) {
			base.SetStartDirection(dir, new Vector3());
			this._distanceAxisOriginal = this._distanceAxis;
		}
		public override void RegisterCollisionHelper(CollisionPlaceHelper collisionPlaceHelper) {
			base.RegisterCollisionHelper(collisionPlaceHelper);
			if (collisionPlaceHelper.PlaceType == CollisionPlaceHelper.CollisionPlaceType.Front) {
				collisionPlaceHelper.FrontEntered += CollisionPlaceHelperOnFrontEntered;
			} else if (collisionPlaceHelper.PlaceType == CollisionPlaceHelper.CollisionPlaceType.Back) {
				collisionPlaceHelper.BackLeft += CollisionPlaceHelperOnBackLeft;
			}
		}

		/// <summary>
		/// Changes the magnitude but keeps the current sign, so the snake does not reverse.
		/// </summary>
		public override void SetSpeedMultiplier(float newSpeed) {
			this._speed = newSpeed;
			this.SpeedMultiplier = newSpeed * Mathf.Sign(this.SpeedMultiplier);
		}

		/// <summary>
		/// Hands every still-held collision cell back to MapManager before forgetting it.
		/// </summary>
		public override void SetDestroyed() {
			StopAllCoroutines();
			base.SetDestroyed();
			for (int i = 0; i < _collisionPoints.Count; i++) {
				MapManager.Instance.CollisionManualLeave(this,_collisionPoints[i]);
			}
			_collisionPoints.Clear();
		}

		/// <summary>
		/// Resets per-run state from the parameters, then StartMoving sets the forward direction
		/// and zeroes the tail timer.
		/// </summary>
		protected override void Init(int distanceToMove) {
			StopAllCoroutines();
			base.Init(distanceToMove);
			this._start = MapManager.GetMapPos(this.transform);
			this._snakeLength = _parameters.SnakeLength;
			this.PauseDuration = _parameters.PauseDuration;
			this.PathLength = _parameters.PathLength;
			this._moveBackwards = false;
			this._tailPosition = this.transform.position;
			_tailTransform.localScale = Vector3.one;
			_headTransform.localScale = Vector3.one;
			_dead = false;
			StopAllCoroutines();
			_headTransform.localRotation = Quaternion.identity;
			StartMoving();
		}

		protected override void CenterReached(Point point) {
			// The head turns the opposite way on the return leg and for snakes starting from the
			// left. Moving forward with StartFromRight false gives true, which is a +90 turn.
			bool backwards = Mathf.Sign(this.SpeedMultiplier) < 0;
			backwards ^= !_parameters.StartFromRight;

			if (point == _start) {
				_headTransform.Rotate(0f, backwards ? 90 : -90, 0f);
				TurnAround();
			}

			// There is a 0.2 tolerance, so with PathLength 6 the turn happens at any center more
			// than 5.8 from the start.
			if (Vector3.Distance(_start.AsVector3,transform.position) > PathLength-0.2f) {
				_headTransform.Rotate(0f, backwards ? 90 : -90, 0f);
				TurnAround();
			}
		}

		protected override void OnStartDeathAnim() {
			_dead = true;
			base.OnStartDeathAnim();
		}

		/// <summary>
		/// The tail holds still until the head has moved for snakeLength/speed seconds. After that
		/// it follows at the same speed. Length 2 at speed 1 lets the body grow for 2 seconds, then
		/// keeps it near 2 long.
		/// </summary>
		private void UpdateTailPosition() {
			this._moveTime += Time.deltaTime;
			// The timer keeps running while paused, so the tail also closes up on a stopped head.
			if (this._moveTime > this._snakeLength / _speed) {
				this._tailPosition = Vector3.MoveTowards(this._tailPosition, transform.position, this._speed * Time.deltaTime);
			}
		}

		private void CollisionPlaceHelperOnBackLeft(Point point) {
			this._collisionPoints.Remove(point);
		}

		/// <summary>
		/// The Contains check keeps a cell that is entered twice from being listed twice.
		/// </summary>
		private void CollisionPlaceHelperOnFrontEntered(Point point) {
			if (!this._collisionPoints.Contains(point)) {
				this._collisionPoints.Add(point);
			}
		}
		/// <summary>
		/// Mirrors head and tail on x instead of rotating them, and clears any quarter turn made by
		/// CenterReached.
		/// </summary>
		private void DoTurnSnake() {
			this._headTransform.localRotation = Quaternion.identity;
			this._headTransform.localScale = new Vector3(_moveBackwards ? -1 : 1,1f,1f);
			_tailTransform.localScale = new Vector3(_moveBackwards ? -1 : 1,1f,1f);
		}

		/// <summary>
		/// Setting the speed to zero halts the snake; the flag flip takes effect only when
		/// StartMoving runs.
		/// </summary>
		private void TurnAround() {
			this.SpeedMultiplier = 0f;
			this._moveBackwards = !this._moveBackwards;
			
			// The wait is PauseDuration, then snakeLength/speed, roughly the time the tail needs
			// at that speed to reach the stopped head.
			this.DelayExec(this.PauseDuration, () => {
				this.DelayExec(this._snakeLength / this._speed, this.StartMoving);
			});
		}

		private void StartMoving() {
			// Delayed calls from TurnAround can arrive after death.
			if (_dead) {
				return;
			}
			DoTurnSnake();
			this.SpeedMultiplier = (this._moveBackwards ? -1 : 1) * this._speed;
			this._distanceAxis = (this._moveBackwards ? -1 : 1) * this._distanceAxisOriginal;
			
			DoJump();
			// Restarting the timer and putting the tail on the head collapses the body, so it
			// grows again in the new direction.
			this._moveTime = 0f;
			this._tailPosition = this.transform.position;
		}
	}
}
