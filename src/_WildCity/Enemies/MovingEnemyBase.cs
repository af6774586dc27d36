/*
 * Moves an enemy across the tile map on a fixed heading, either gliding steadily or in repeated
 * hops shaped by animation curves, and despawns it once it has covered a set distance along its
 * main axis. Callers set the heading with SetStartDirection before InitAndRun, because Init reads
 * Direction to choose the axis distance is measured on and to set the starting rotation.
 * FixedUpdate drives the movement. In hop mode, each finished hop calls Run, which calls DoJump to
 * start the next hop from the current position. SetDestroyed disables the registered collision
 * helpers and plays a tumbling death animation that ends in DestroyObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using DG.Tweening;
using PathologicalGames;
using THUtils;
using UnityEngine;
using _WildCity.Procedual;
using Random = UnityEngine.Random;

namespace _WildCity.Enemies
{
	public abstract class MovingEnemyBase : EnemyBase, ICollisionDestroyable
	{
		#region Variables
		/// <summary>
		/// Height offset over time for the death tumble. The time of its last key sets how long the
		/// tumble lasts, and with fewer than two keys the tumble is skipped.
		/// </summary>
		[Tab(InspectorTab.Generic)] [SerializeField] private AnimationCurve _destructionY;
		[Tab(InspectorTab.Generic)] [SerializeField] private AudioClip _destructionSound;
		[Tab(InspectorTab.Generic)] [SerializeField] private ParticleSystem _destructionParticlePrefab;
		[Tab(InspectorTab.Generic)] [SerializeField] private ParticleSystem _destructionParticlePrefabOptionalAlternative;
		/// <summary>
		/// In hop mode this is evaluated at the elapsed hop time. In constant mode it is evaluated
		/// at the fraction of the current tile already covered.
		/// </summary>
		[Tab(InspectorTab.Generic)] [SerializeField] private AnimationCurve _upCurve;
		/// <summary>
		/// Distance along the heading at the elapsed hop time. The time of its last key is the
		/// length of one hop.
		/// </summary>
		[Tab(InspectorTab.Generic)] [SerializeField] private AnimationCurve _forwardCurve;
		[Tab(InspectorTab.Generic)] [SerializeField] private bool _constantMovement;
		
		[Tab(InspectorTab.Collision)]
		[SerializeField]
		private int _collisionWidth;

		[Tab(InspectorTab.Collision)]
		[SerializeField]
		private int _collisionLength;
		
		[Tab(InspectorTab.Generic)] [SerializeField] protected Transform _graphic;
		[Tab(InspectorTab.Generic)] [SerializeField] [RangeValue(0, 10)] private RangeFloat _destructionRandomSideways = new RangeFloat(3,6);
		[Tab(InspectorTab.Generic)] [SerializeField] [RangeValue(0, 900)] private RangeFloat _destructionRandomRotation = new RangeFloat(180,360);
		[SerializeField] [RangeValue(-3, 2)] private RangeFloat _destructionSoundPitch = new RangeFloat(1,1);

		protected bool _rotateWithDirection = true;
		
		/// <summary>
		/// Heading in degrees about Y. The step is (sin, cos) on (x, z), so 0 moves along +z and 90
		/// moves along +x.
		/// </summary>
		protected float _direction;
		protected Vector3 _distanceAxis;
		protected SectionDirection _sectionDirection;

		[HideInInspector]
		protected float SpeedMultiplier = 1;

		private List<CollisionPlaceHelper> _collisionPlaceHelpers = new List<CollisionPlaceHelper>();

		protected float _timeAlive;
		protected bool _wasVisible;
		
		private float _jumpTimeTotal;
		private float _jumpTime;
		private Vector3 _startJump;
		/// <summary>
		/// When set, this heading is used in place of _direction. Run and the end of a hop clear
		/// it.
		/// </summary>
		private float? _tempDirection;
		private bool _upOnly;
		private Quaternion _targetRotation;
		private float _rotationOffset;
		private float _jumpCalc;
		private bool _stopOnNextTile;
		private Transform _transform;
		private float _startY;
		private float _startTimeOffset;

		/// <summary>
		/// Map elements this enemy has added, keyed by point, so each point is added at most once
		/// and RemoveMapElement can find it again.
		/// </summary>
		private Dictionary<Map.Point, Map.MapElement> _placedMapElements = new Dictionary<Map.Point, Map.MapElement>();

		private float Direction
		{
			get { return _direction; }
		}

		public Vector3 DistanceAxis
		{
			get { return _distanceAxis; }
		}
		
		private float _movementAxisStartPosition;
		private int _distanceToMove;
				
		public float DistanceTraveled
		{
			// Measured only on the dominant axis of the heading, using the same axis choice as
			// GetMovementAxisPosition.
			get { return Mathf.Abs(GetMovementAxisPosition() - _movementAxisStartPosition); }
		}

		protected virtual bool DrownInWater
		{
			get { return true; }
		}

		private bool _doDrown;

		public string SpawnerName
		{
			get { return _spawnerName; }
		}

		public float TimeToDespawnPoint
		{
			// Remaining distance divided by speed. With SpeedMultiplier at zero, the float
			// division gives infinity or NaN instead of throwing.
			get { return (_distanceToMove - DistanceTraveled) / SpeedMultiplier; }
		}
		#endregion

		#region Start
		/// <summary>
		/// Despawns the enemy once it has passed the distance given to Init.
		/// </summary>
		protected virtual void Update()
		{
			if (DistanceTraveled > _distanceToMove)
			{
				DestroyObject();
			}
		}

		protected virtual void FixedUpdate()
		{
			if (Destroyed)
				return;

			var x = Mathf.Sin(Mathf.Deg2Rad*(_tempDirection ?? Direction));
			var y = Mathf.Cos(Mathf.Deg2Rad*(_tempDirection ?? Direction));

			// Constant mode moves linearly every step. Height follows the up curve by tile
			// fraction, so the enemy bobs once per tile crossed.
			if (_constantMovement)
			{
				var pos = transform.position;
				if (_startTimeOffset > 0)
					_startTimeOffset = 0;
				
				pos.x += x * SpeedMultiplier * Time.deltaTime;
				pos.z += y * SpeedMultiplier * Time.deltaTime;
				pos.y = _startJump.y + _upCurve.Evaluate(GetMovementFactor());
				transform.position = pos;
			}
			else
			{
				// No hop is in progress, so clear the temporary heading and wait until Run starts
				// another hop.
				if (_jumpTime <= 0)
				{
					_tempDirection = null;
					return;
				}

				// Remaining hop time counts down at |SpeedMultiplier| per second. For example,
				// speed 2 finishes a 1-second hop in half a second.
				_jumpTime = Mathf.MoveTowards(_jumpTime, 0, Time.deltaTime*Mathf.Abs(SpeedMultiplier));

				// Position is rebuilt from the hop's start point each step rather than
				// accumulated. MoveTowards stops at zero, so every hop lands exactly at the start
				// plus the forward curve's final value.
				var t = _jumpTimeTotal - _jumpTime;
				var pos = _startJump;
				if (!_upOnly)
				{
					var sign = Mathf.Sign(SpeedMultiplier);
					pos.x = _startJump.x + x * _forwardCurve.Evaluate(t)*sign;
					pos.z = _startJump.z + y * _forwardCurve.Evaluate(t)*sign;
				}
				pos.y = _startJump.y + _upCurve.Evaluate(t);
				_transform.position = pos;
				if (_rotateWithDirection)
				{
					// The lerp factor rises from 0 to 1 across the hop, so the rotation reaches
					// _targetRotation by the landing.
					_transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation,
					                                      t/_jumpTimeTotal);
				}

				if (_jumpTime <= 0)
				{
					_upOnly = false;
					// Chains the next hop immediately. _jumpTime is now zero, so Run's guard lets
					// it through.
					Run();
				}				
			}
			
			if (_stopOnNextTile)
			{
				// Offset is 0 for an odd collision length and 0.5 for an even one. An odd-length
				// enemy therefore stops near a whole coordinate, and an even-length one near a
				// half.
				var offset = 0.5f - (_collisionLength%2*0.5f);

				var axisValue = Mathf.Abs(x) > Mathf.Abs(y)
					? transform.position.x
					: transform.position.z;
				var value = Mathf.Abs(axisValue%1);

				// The nested abs gives the distance from axisValue to the nearest integer. For
				// example, 3.45 gives 0.45, which is within 0.1 of the even-length offset 0.5, so
				// the enemy stops.
				if (Mathf.Abs(Mathf.Abs(Mathf.Abs(value - 0.5f) - 0.5f) - offset) < 0.1f)
				{
					_destroyed = true;
				}
			}
		}

		/// <summary>
		/// Clears per-run state so a re-enabled instance starts with no pending hop, stop request,
		/// destroyed flag or graphic offset.
		/// </summary>
		protected virtual void OnDisable()
		{
			_jumpTime = 0;
			_upOnly = false;
			_stopOnNextTile = false;

			_destroyed = false;
			
			_wasVisible = false;
			_timeAlive = 0;

			if (_graphic != null)
			{
				_graphic.localPosition = Vector3.zero;
			}
		}
		
		public void SetGraphicOffset(Vector3 offset)
		{
			if (_graphic != null)
			{
				_graphic.localPosition = offset;
			}
		}

		public virtual void SetStartDirection(float dir, Vector3 offset = default(Vector3))
		{
			_direction = dir;
			// Unit vector of the heading. Subclasses read it to tell which axis and sign the enemy
			// moves along.
			_distanceAxis = new Vector3(Mathf.Sin(Mathf.Deg2Rad*_direction), 0, Mathf.Cos(Mathf.Deg2Rad*_direction));

			transform.position += offset;
		}

		public void InitAndRun(int distanceToMove)
		{
			Init(distanceToMove);
			Run();
		}

		public override void SetDestroyed()
		{
			base.SetDestroyed();

			for (int i = 0; i < _collisionPlaceHelpers.Count; i++)
			{
				_collisionPlaceHelpers[i].OnDisable();	
			}
			
			// Unity cannot start a coroutine on an inactive object. When the component is
			// inactive, neither the animation nor its DestroyObject call runs from here.
			if (isActiveAndEnabled)
				StartCoroutine(DestroyAnim());
		}

		public virtual void SetSpeedMultiplier(float newSpeed)
		{
			SpeedMultiplier = newSpeed;
		}

		/// <summary>
		/// Points already recorded are ignored, and nothing is added where the map reports the cell
		/// as empty.
		/// </summary>
		public void PlaceMapElement(Map.Point point, Map.MapElement mapElement)
		{
			if (_placedMapElements.ContainsKey(point))
				return;

			if (Map.MapManager.Instance.IsEmpty(point.X, point.Y))
				return;
			
			_placedMapElements.Add(point, mapElement);
			Map.MapManager.Instance.AddElement(mapElement, point, 0);
		}

		public void RemoveMapElement(Map.Point point)
		{
			Map.MapElement mapElement;
			// Only tracked elements are taken off the map. Removing an untracked point from the
			// dictionary does nothing.
			if (_placedMapElements.TryGetValue(point, out mapElement))
			{
				Map.MapManager.Instance.RemoveElement(mapElement, point);
			}
			_placedMapElements.Remove(point);
		}

		public override bool CollisionObjectEntered(Map.ICollisionObject other)
		{
			if (other.CollisionObjectType == Map.CollisionObjectType.Water && DrownInWater)
			{
			}

			return base.CollisionObjectEntered(other);
		}
		
		public virtual void RegisterCollisionHelper(CollisionPlaceHelper collisionPlaceHelper)
		{
			_collisionPlaceHelpers.Add(collisionPlaceHelper);
		}

		#endregion

		public void SetStartTimeOffset(float timeOffset)
		{
			_startTimeOffset = timeOffset;
		}

		/// <summary>
		/// Fast-forwards by moving straight along the heading by speed × timeOffset. It then sets
		/// the remaining hop time from how far into the current tile the enemy now is. For example,
		/// a factor of 0.3 with a 1-second hop gives _jumpTime 0.3.
		/// </summary>
		public void SimulateTime(float timeOffset)
		{
			var x = Mathf.Sin(Mathf.Deg2Rad*(_tempDirection ?? Direction));
			var y = Mathf.Cos(Mathf.Deg2Rad*(_tempDirection ?? Direction));

			transform.position += new Vector3(x*SpeedMultiplier*timeOffset, 0, y*SpeedMultiplier*timeOffset);
			_jumpTime = (GetMovementFactor()%1)*_jumpTimeTotal;
		}
		
		public void SetSectionDirection(SectionDirection sectionDirection)
		{
			_sectionDirection = sectionDirection;
		}

		/// <summary>
		/// Returns the fraction of the current tile covered along the dominant axis, mirrored for
		/// negative headings so it grows in the direction of travel. At x = 4.3 it is 0.3 when
		/// moving +x and 0.7 when moving -x. The abs also turns the C# remainder of -4.3, which is
		/// -0.3, into 0.3.
		/// </summary>
		protected float GetMovementFactor()
		{
			var x = Mathf.Sin(Mathf.Deg2Rad*(_tempDirection ?? Direction));
			var y = Mathf.Cos(Mathf.Deg2Rad*(_tempDirection ?? Direction));

			// When the two components are equal, z is used.
			var useX = Mathf.Abs(x) > Mathf.Abs(y);
			var axis = useX ? x : y;
			float value = useX ? transform.position.x%1 : transform.position.z%1;
			value = Mathf.Abs(value);
			if (axis < 0)
			{
				value = 1f-value;
			}

			return value;
		}

		/// <summary>
		/// FixedUpdate checks this flag and marks the enemy destroyed once it is aligned to a tile.
		/// </summary>
		protected void StopOnNextTile()
		{
			_stopOnNextTile = true;
		}
		
		#region Protected

		/// <summary>
		/// Requires _forwardCurve to have at least one key, since the hop length is read from its
		/// last key.
		/// </summary>
		protected override void Init(int distanceToMove)
		{
			base.Init(distanceToMove);
			
			_startY = transform.position.y;
			_transform = GetComponent<Transform>();
			
			_jumpTimeTotal = _forwardCurve.keys[_forwardCurve.keys.Length - 1].time;

			if (_rotateWithDirection)
			{
				_transform.rotation = Quaternion.Euler(0, Direction, 0);
			}
			_movementAxisStartPosition = GetMovementAxisPosition();
			_distanceToMove = distanceToMove;
		}

		protected virtual void OnStartDeathAnim()
		{
			
		}
		
		/// <summary>
		/// Starts a full-length hop from the current position.
		/// </summary>
		protected void DoJump()
		{
			_jumpTime = _jumpTimeTotal;

			if (_doDrown)
			{
				_doDrown = false;
			}
			
			// A positive start offset shortens the hop by that amount and keeps the current
			// position. Otherwise the enemy snaps to its map grid position, so the hop starts on a
			// cell.
			if (_startTimeOffset > 0)
			{
				_jumpTime -= _startTimeOffset;
			}
			else
			{
				transform.position = Map.MapManager.GetMapPos(transform).AsVector3;
			}
			// Start point that FixedUpdate adds the curve values to throughout the hop.
			_startJump = transform.position;
		}

		private float GetMovementAxisPosition()
		{
			var x = Mathf.Sin(Mathf.Deg2Rad*(_tempDirection ?? Direction));
			var y = Mathf.Cos(Mathf.Deg2Rad*(_tempDirection ?? Direction));

			var useX = Mathf.Abs(x) > Mathf.Abs(y);
			return useX ? transform.position.x : transform.position.z;
		}
		#endregion

		#region Private

		#region Collision
		/// <summary>
		/// Generates the collision objects for the enemy.
		/// </summary>
		[Tab(InspectorTab.Collision)]
		[Inspect]
		private void GenerateCollisionObjects()
		{
			// Builds the grid only if no CollisionObjects child exists, so running it again from
			// the inspector does not duplicate it.
			if (transform.FindChild("CollisionObjects") == null)
			{

				GameObject go = new GameObject("CollisionObjects");
				var p = go.transform;
				p.parent = transform;
				p.localPosition = Vector3.zero;
				p.localScale = Vector3.one;

				// Centres the grid on the enemy. Width 3 gives wx 2 and cx -1, so columns sit at
				// -1, 0 and 1. Width 2 gives columns at -0.5 and 0.5. Length follows the same rule
				// on z.
				var wx = (_collisionWidth+1)/2f;
				var cx = wx - _collisionWidth;

				var lz = (_collisionLength+1)/2f;
				var cz = lz - _collisionLength;
			
				for (int i = 0; i < _collisionWidth; i++)
				{
					for (int j = 0; j < _collisionLength; j++)
					{
						go = new GameObject("CollisionObject_" + i + "_" + j, typeof(CollisionPlaceHelper));
						go.transform.parent = p;
						go.transform.localPosition = new Vector3(i+cx, 0, j+cz);
						go.transform.localScale = Vector3.one;
					}
				}
			}
		}
		#endregion

		IEnumerator DestroyAnim()
		{
			AudioManager.Instance.PlayEffect(_destructionSound, _destructionSoundPitch.RandomBetween());
			
			if (_destructionParticlePrefab != null)
			{
				// When an alternative prefab is assigned, it is chosen about half the time.
				if (_destructionParticlePrefabOptionalAlternative != null &&
				    Random.value > 0.5f)
				{
					PoolManager.Pools["Particles"].Spawn(
						_destructionParticlePrefabOptionalAlternative, transform.position,
						_destructionParticlePrefabOptionalAlternative.transform.rotation).Play();
				}
				else
				{
					PoolManager.Pools["Particles"].Spawn(_destructionParticlePrefab,
						transform.position,
						_destructionParticlePrefab.transform.rotation).Play();
				}
			}

			var logicalPosition = Map.MapManager.Instance.CurveMap.GetLogicalPositionForStreetWorlPos(Map.MapManager.GetMapPos(transform)) - 3;
			// Skips the tumble and destroys the enemy at once if the curve cannot define motion,
			// or if the enemy's logical position is at or below the camera's current bottom
			// position.
			if (_destructionY.keys.Length < 2 ||
			    logicalPosition <= CameraNotifier.Instance.CurrentBottomLogicalPosition)
			{
				DestroyObject();
				yield break;
			}

			OnStartDeathAnim();
			
			float totalTime = _destructionY.keys.Last().time;
			float time = 0;
			var startPos = transform.position;
			// Sideways drift velocity comes from a random unit-sphere vector mapped into the
			// sideways range. Its x and y components become the x and z speeds.
			var sideMove = UnityUtils.Map(Random.onUnitSphere, 0, 1, _destructionRandomSideways.min, _destructionRandomSideways.max);
			var speedX = sideMove.x;
			var speedZ = sideMove.y;

			// Each axis gets a random magnitude from the rotation range with a random sign.
			var rotationx = _destructionRandomRotation.RandomBetween();
			if (Random.value < 0.5)
			{
				rotationx *= -1;
			}
			var rotationy = _destructionRandomRotation.RandomBetween();
			if (Random.value < 0.5)
			{
				rotationy *= -1;
			}
			var rotationz = _destructionRandomRotation.RandomBetween();
			if (Random.value < 0.5)
			{
				rotationz *= -1;
			}

			// The tween adds to the current rotation over the same duration as the height curve.
			transform.DOLocalRotate(new Vector3(rotationx, rotationy, rotationz), totalTime, RotateMode.LocalAxisAdd);
			while (time < totalTime)
			{
				time = Mathf.MoveTowards(time, totalTime, Time.deltaTime);
				var pos = startPos;
				pos.y += _destructionY.Evaluate(time);

				// startPos itself is advanced, so sideways drift accumulates across frames while
				// the height is re-evaluated from the curve each frame.
				pos.x = startPos.x += speedX*Time.deltaTime;
				pos.z = startPos.z += speedZ*Time.deltaTime;
				transform.position = pos;
				yield return null;
			}

			DestroyObject();
		}

		/// <summary>
		/// Does nothing while a hop is in progress, so calling it mid-hop never restarts the hop.
		/// </summary>
		void Run()
		{
			if (_jumpTime > 0)
			{
				return;
			}

			if (_rotateWithDirection)
			{
				_targetRotation = Quaternion.Euler(0, Direction + _rotationOffset, 0);
			}
			_tempDirection = null;
			DoJump();
		}
		#endregion

	}
}
