/*
 * Controls the player on the tile map. It turns single-finger taps and swipes into one-tile jumps,
 * either forward along the current heading or turned 90 or 180 degrees, and plays each jump out in
 * FixedUpdate from two animation curves. As the player changes tiles it reports them to
 * MapManager's collision system, and tile-centre events feed scoring, the win check and tutorial
 * hints. Die lets the active powerup or invincibility absorb a hit before stopping the level and
 * opening the continue menu, and Revive moves the player to a free tile further on. The state
 * shared across these methods is the _jumpTime countdown, the _direction heading, the _invincible
 * timer and the queued follow-up flags. While a bird-call flight list is set it replaces input and
 * jump handling entirely, and nothing runs until DoAwake sees level generation finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using DG.Tweening;
using Galbezo.HapticFeedback;
using THUtils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using _WildCity.Map;

namespace _WildCity
{
    /// <summary>
    /// A scene-wide singleton that is also a collision object and a centre-reached target for the
    /// map. Its collision callbacks accept every object and do nothing further.
    /// </summary>
    public class Player : Singleton<Player>, Map.ICenterReachedNotify, Map.ICollisionObject {

        /// <summary>
        /// Swipe threshold in centimetres. A drag's pixel length on its dominant axis is divided by
        /// DisplayDevice.DotsPerCentimeter before it is compared with this value.
        /// </summary>
        [SerializeField, Range(0, 1)] private float _movementDetectDistance = 0.5f;
        /// <summary>
        /// Height offset added to _startY at each point of jump progress. Its last key time must
        /// match _forwardCurve's, which DoAwake checks.
        /// </summary>
        [SerializeField] private AnimationCurve _upCurve;
        /// <summary>
        /// Gives the lerp factor from _startJump to _endJump over jump progress. The time of its
        /// last key becomes the jump duration (_jumpTimeTotal).
        /// </summary>
        [SerializeField] private AnimationCurve _forwardCurve;
        [SerializeField] private Transform _animalParent;
        [SerializeField] private AudioClip _jumpSound;
        [SerializeField] private AudioClip _dieSound;
        /// <summary>
        /// A tap or swipe made during a jump is queued only after this many seconds of that jump
        /// have passed. Earlier input is dropped.
        /// </summary>
        [SerializeField] private float _ignoreNextTapTime = 0.15f;
        [SerializeField] private Animator _generalCharacterAnimator;
        [SerializeField] private Transform _powerupModelParent;
        [SerializeField] private Animator _camDeathHeli;
        [SerializeField] private Material _playerMaterial;
        [SerializeField] private AnimationCurve _blinkCurve;
        [SerializeField] private bool _restartLevelOnDie = true;

        private enum SwipeDirection
        {
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// When true, DoSwipe refuses every sideways or backward move. Forward taps still jump.
        /// </summary>
        public bool IgnoreSwipe = false;

        [ReadOnly]
        public bool LastInputWasSwipe = false;
        [ReadOnly]
        public Vector2 TouchEndPoint;
        [ReadOnly]
        public Vector2 TouchStartPoint;
        /// <summary>
        /// Heading in degrees around Y. It can leave the 0 to 360 range, so readers use
        /// NormalizedDirection.
        /// </summary>
        protected float _direction = 0;
        protected bool _isDead = false;

        /// <summary>
        /// The fingerId of the one touch being tracked, with -1 meaning none. Changing BlockInput
        /// or setting IsDead resets it, so a touch already in progress can't finish as a jump.
        /// </summary>
        private int _currentTouchId = -1;
        private Vector2 _touchMovement;
        /// <summary>
        /// These three use int.MinValue as a sentinel so that the first real map position always
        /// compares as different.
        /// </summary>
        private Map.Point _lastCenterPoint = new Map.Point(int.MinValue, int.MinValue);
        private Map.Point _lastPosition = new Map.Point(int.MinValue, int.MinValue);
        private Map.Point _lastCheckCenterPos = new Map.Point(int.MinValue, int.MinValue);
        private bool _upOnly;
        private Transform _transform;
        /// <summary>
        /// Counts down from _jumpTimeTotal to zero during a jump. A value above zero means the
        /// player is airborne, and progress is _jumpTimeTotal minus this value.
        /// </summary>
        private float _jumpTime = 0f;
        private float _jumpTimeTotal;
        /// <summary>
        /// Added to every target yaw built from the heading, so the model's rotation keeps the same
        /// offset from _direction.
        /// </summary>
        private float _rotationOffset;
        private float _startY;
        private Vector3 _totalDebugOffset = Vector3.zero;
        private Vector3 _distanceAxis;
        /// <summary>
        /// Holds a queued sideways or backward step (1, -1 or -2 quarter turns), where 0 means
        /// none. It is mutually exclusive with _doJumpAgain, because queuing one clears the other.
        /// </summary>
        private float _doTurnAgain;
        private bool _doJumpAgain;
        /// <summary>
        /// Yaw of a sideways or backward jump that has been accepted but not yet finished. DoJump
        /// prefers it over NormalizedDirection, and it is cleared when a forward jump starts or
        /// once no jump is running.
        /// </summary>
        private float? _tempDirection;
        private Quaternion _targetRotation;
        private Vector3 _startJump;
        private Vector3 _endJump;
        private Vector3 _jumpAxis;
        /// <summary>
        /// Seconds of invincibility remaining. Update counts it down even while dead or
        /// input-blocked, and float.MaxValue makes it effectively endless.
        /// </summary>
        private float _invincible;
        /// <summary>
        /// The platform the player currently stands on. LeftMovingPlatform clears it, but
        /// _lastMovingPlatform keeps the most recent one so SamePlatform can still answer.
        /// </summary>
        private Enemies.MovingPlatform _onMovingPlatform;
        private Enemies.MovingPlatform _lastMovingPlatform;
        /// <summary>
        /// Non-null while a bird-call flight runs. Waypoints are taken from the front of the list,
        /// and an empty list means the descent to ground level.
        /// </summary>
        private List<PowerUp.BirdCallMoves> _birdCallMoveTo;
        private float _birdcallCountdown = 0;
        private float _birdcallVelocity = 0;
        private bool _waitForBird = false;
        private bool _rescueRingActive;
        private Animator _animator;
        private bool _nextJumpIsDash = false;
        /// <summary>
        /// Length of the pending dash in grid steps. DoJump multiplies the jump vector by it when
        /// _nextJumpIsDash is set.
        /// </summary>
        private int _dashLength;
        private float _afterDashInvincibility;
        private InvincibilityType _invincibilityType = InvincibilityType.Powerup;
        private Transform _animal;
        private Transform _animalTemp;
        /// <summary>
        /// The highest logical row reached so far. Only rows beyond it score, and the starting
        /// value of -1 lets row 0 count.
        /// </summary>
        private int _furthestLogicalPosition = -1;
        private Procedual.Curve _currentCurve;
        private int _deathCount = 0;
        private Tween _materialTween;
        private bool _blockInput = false;
        private float _touchStartTime;

        /// <summary>
        /// Receives the number of logical rows the revive moved the player, as the new row minus
        /// the old row.
        /// </summary>
        public event System.Action<int> Revived;
        public event System.Action Died;
        public event System.Action WonLevel;

        public Map.CollisionObjectType CollisionObjectType { get { return Map.CollisionObjectType.Player; } }
        public int DeathCount { get { return _deathCount; } }
        public Vector3 DistanceAxis { get { return _distanceAxis; } }
        public bool IsInvincible { get { return _invincible > 0; } }
        public bool IsJumping { get { return _jumpTime > 0; } }
        /// <summary>
        /// Measured along the camera's current curve, so after a turn it counts rows of the new
        /// curve.
        /// </summary>
        public int LogicalPosition { get { return CameraController.Instance.CurrentCurve.GetLogicalPosition((Map.Point)transform.position); } }
        public float LogicalPositionFloat { get { return CameraController.Instance.CurrentCurve.GetLogicalPositionFloat((Map.Point)transform.position); } }
        /// <summary>
        /// C#'s % keeps the sign, so negative headings get 360 added. For example, -90 gives 270
        /// and 450 gives 90.
        /// </summary>
        public float NormalizedDirection { get { return _direction >= 0 ? _direction % 360 : _direction % 360 + 360; } }
        /// <summary>
        /// A plane through the player whose normal is the forward axis.
        /// </summary>
        public Plane PlayerPlane { get { return new Plane(_distanceAxis, transform.position); } }
        public Transform PowerupModelParent { get { return _powerupModelParent; } }

        /// <summary>
        /// Any change of value drops the tracked touch, so a finger held across a block or unblock
        /// is ignored until it is lifted and pressed again.
        /// </summary>
        public bool BlockInput {
            get {
                return _blockInput;
            }
            set {
                if (value != _blockInput){
                    Debug.LogFormat("Touch block input!; id: {0};", _currentTouchId);
                    _currentTouchId = -1;
                }
                _blockInput = value;
            }
        }

        /// <summary>
        /// Lets the inspector show and set the start heading. Setting it goes through
        /// SetStartDirection.
        /// </summary>
        [InspectAttribute, AngleAttribute(90), RangeValue(0f, 360f)]
        private float InspectorDirection { get { return transform.eulerAngles.y; } set { SetStartDirection(value); } }

        public Vector3 EndJump { get { return _endJump; } }

        /// <summary>
        /// Setting it also drops the tracked touch.
        /// </summary>
        public bool IsDead { get { return _isDead; } set { _isDead = value; _currentTouchId = -1; } }

        /// <summary>
        /// Yaw in degrees of the most recent DoJump, including a temporary sideways or backward
        /// direction.
        /// </summary>
        public float LastJumpDirection { get; private set; }

        public float MovementDetectDistance { get { return _movementDetectDistance; } set { _movementDetectDistance = value; } }

        public static readonly Vector3 StartingPosition = new Vector3(-1f, 0f, 0f);

        /// <summary>
        /// The base Awake runs first so the singleton is registered before setup waits in the
        /// coroutine.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            StartCoroutine(DoAwake());
        }

        /// <summary>
        /// Disabling the component stops Update and FixedUpdate, while this coroutine keeps
        /// running, so no input or jump code runs before the map exists.
        /// </summary>
        private IEnumerator DoAwake()
        {
            enabled = false;
            while (MapManager.Instance == null || !MapManager.Instance.LevelGenerationDone)
                yield return null;
            enabled = true;

            // Spawns the selected animal model and gives it the player material, which
            // DoAfterPowerupInvincibility later animates for the blink.
            _animal = AnimalPrefabSettings.Instance.InstantiateAnimal(PlayerInventory.SelectedAnimalType);
            _animal.GetComponentInChildren<SkinnedMeshRenderer>().material = _playerMaterial;
            // The scale is saved and written back because SetParent keeps world scale by default,
            // which would otherwise change the model's local scale under _animalParent.
            Vector3 scale = _animal.localScale;
            _animal.SetParent(_animalParent);
            _animal.localPosition = Vector3.zero;
            _animal.localRotation = Quaternion.identity;
            _animal.localScale = scale;
            _animator = _animal.GetComponent<Animator>();
            _direction = transform.eulerAngles.y;
            _transform = GetComponent<Transform>();
            // The jump duration comes from the last key of the forward curve. For example, a final
            // key at 0.3 means a jump lasts 0.3 seconds.
            _jumpTimeTotal = _forwardCurve.keys[_forwardCurve.keys.Length - 1].time;
            _rotationOffset = transform.rotation.eulerAngles.y - _direction;
            _startY = transform.position.y;
            // A unit forward vector on the XZ plane. A heading of 0 gives (0,0,1) and 90 gives
            // (1,0,0).
            _distanceAxis = new Vector3(Mathf.Sin(Mathf.Deg2Rad * _direction), 0, Mathf.Cos(Mathf.Deg2Rad * _direction));

            if(System.Math.Abs(_forwardCurve.keys[_forwardCurve.keys.Length - 1].time - _upCurve.keys[_upCurve.keys.Length - 1].time)>0.0001f)
            {
                Debug.LogError("Curves are not the same length!", gameObject);
            }
        }

        /// <summary>
        /// When a bird-call flight is active, Update runs only the flight code and returns.
        /// Otherwise it ticks invincibility, then reads input and checks the camera-loss condition.
        /// </summary>
        private void Update()
        {
            if(_birdCallMoveTo != null)
            {
                // An optional start delay. Nothing moves until it reaches zero.
                if(_birdcallCountdown > 0)
                {
                    _birdcallCountdown -= Time.deltaTime;
                    return;
                }

                // Holds the player until the bird is within the squared distance 0.05, about 0.22
                // units, then stops waiting for good.
                if ((Bird.Instance.transform.position - transform.position).sqrMagnitude > 0.05f && _waitForBird)
                    return;

                _waitForBird = false;
                // When no waypoints remain, the bird ends its flight and the player sinks to y =
                // 0. The flight finishes only once that height is reached.
                if (_birdCallMoveTo.Count == 0)
                {
                    Bird.Instance.EndFlight();

                    if (!transform.position.y.Nearly(0f))
                    {
                        // The descent speed is (3 / y) * 10 units per second, so it speeds up near
                        // the ground. For example, y = 3 gives 10 per second and y = 1 gives 30
                        // per second.
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, 0f, transform.position.z), (3f / transform.position.y) * 10f * Time.deltaTime);
                    }
                    else
                    {
                        // Clearing the list ends flight mode, so normal Update and FixedUpdate
                        // work resumes next frame, covered by 1.5 seconds of blinking
                        // invincibility.
                        _birdCallMoveTo = null;
                        PowerUp.BirdCallPowerup.Finished();
                        DoAfterPowerupInvincibility(1.5f, InvincibilityType.Powerup);
                    }
                    return;
                }
                else
                {
                    // The first MoveTowards moves in 3D toward the waypoint at the current speed.
                    // The second corrects height alone at 3 units per second, so the vertical part
                    // is reached sooner.
                    transform.position = Vector3.MoveTowards(transform.position, _birdCallMoveTo[0].Target, _birdcallVelocity * Time.deltaTime);
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, _birdCallMoveTo[0].Target.y, transform.position.z), 3 * Time.deltaTime);

                    // The speed grows by 1.5 times each frame up to 10. Starting from the 1 set by
                    // BirdCallMove it goes 1.5, 2.25, 3.4, 5.1, 7.6, and is capped at 10 on the
                    // sixth frame.
                    if (_birdcallVelocity < 10)
                    {
                        _birdcallVelocity *= 1.5f;
                        if (_birdcallVelocity > 10)
                        {
                            _birdcallVelocity = 10;
                        }
                    }
                    // A waypoint counts as reached within 0.05 units. It is removed, and if it
                    // carries a turn curve the turn is applied and the model rotates to the new
                    // heading over 0.5 seconds.
                    if (Vector3.Distance(transform.position, _birdCallMoveTo[0].Target) < 0.05f)
                    {
                        Procedual.Curve turnCurve = _birdCallMoveTo[0].TurnCurveOnReached;
                        _birdCallMoveTo.RemoveAt(0);
                        if(turnCurve != null)
                        {
                            Turn(turnCurve);
                            transform.DORotateQuaternion(_targetRotation, 0.5f);
                        }
                    }
                }
                // A new touch during flight replaces the remaining route with the nearest stop
                // from BirdCallPowerup.
                CheckBirdCallInput();
                return;
            }

            // When invincibility runs out, the player leaves and re-enters its own tile. The
            // re-entry happens only when the leave reports success, and it lets whatever is on
            // that tile act on the now-vulnerable player.
            if (_invincible > 0)
            {
                _invincible -= Time.deltaTime;
                if (_invincible <= 0)
                {
                    Map.Point point = Map.MapManager.GetMapPos(transform);
                    if (Map.MapManager.Instance.CollisionManualLeave(this, point))
                        Map.MapManager.Instance.CollisionManualEnter(this, point);
                }
            }

            // Death and blocked input stop only the input handling. The invincibility countdown
            // above still runs.
            if (_isDead || BlockInput)
                return;

            if(MapManager.Instance == null || !MapManager.Instance.LoadingScreenClosed)
            {
                return;
            }

            ProcessInput();

            // A screen-space y below zero means the player has dropped below the bottom edge of
            // the camera view, which kills with KillReason.Camera.
            if(Camera.main.WorldToScreenPoint(transform.position).y < 0)
            {
                Die(KillReason.Camera);
            }
        }

        /// <summary>
        /// Each fixed step this tracks tile changes for collisions, smooths the rotation, advances
        /// any running jump, runs a queued follow-up move, and reports tile centres. All of it is
        /// skipped during bird-call flight.
        /// </summary>
        private void FixedUpdate()
        {
            if (_birdCallMoveTo != null)
            {
                return;
            }

            Map.Point point = Map.MapManager.GetMapPos(transform);
            // When the tile changes, the player leaves the old tile and enters the new one. On the
            // first step the old tile is the sentinel.
            if (point != _lastPosition)
            {
                Map.MapManager.Instance.CollisionManualLeave(this, _lastPosition);
                Map.MapManager.Instance.CollisionManualEnter(this, point);
            }
            _lastPosition = point;

            // In FixedUpdate, deltaTime is the fixed step, and fewer steps run per real second at
            // low timeScale. Dividing by timeScale keeps the turn rate at 900 degrees per real
            // second in slow motion.
            _transform.rotation = Quaternion.RotateTowards(_transform.rotation, _targetRotation, 900 * Time.deltaTime / Time.timeScale);

            if (_jumpTime <= 0)
            {
                _tempDirection = null;
                return;
            }

            // Time advances in real-time terms, so a jump takes _jumpTimeTotal real seconds. The
            // 0.05 floor stops the division from blowing up as timeScale approaches zero.
            _jumpTime = Mathf.MoveTowards(_jumpTime, 0f, Time.deltaTime / Mathf.Max(0.05f, Time.timeScale));
            // For example, with a total of 0.3 and 0.1 remaining, both curves are sampled at 0.2.
            float progressValue = _jumpTimeTotal - _jumpTime;
            Vector3 pos = _startJump;

            // Horizontal position comes only from the forward curve. Height is set from _startY
            // next, so the y of _startJump and _endJump has no effect.
            pos = Vector3.Lerp(_startJump, EndJump, _forwardCurve.Evaluate(progressValue));


            pos.y = _startY + _upCurve.Evaluate(progressValue);


            _transform.position = pos;

            if (!_isDead)
            {
                // A queued forward tap is handled on the first fixed step after it is queued,
                // while the current jump is still running. It faces the heading, checks the tile
                // ahead from the current map position and, if that tile is walkable, starts the
                // new jump on the next fixed step.
                if (_doJumpAgain)
                {
                    _tempDirection = null;

                    _targetRotation = Quaternion.Euler(0, NormalizedDirection + _rotationOffset, 0);
                    JumpCompletedScoreCheck();

                    Vector2 dir = new Vector2(Mathf.Sin(NormalizedDirection * Mathf.Deg2Rad), Mathf.Cos(NormalizedDirection * Mathf.Deg2Rad));
                    if (_doJumpAgain && CheckJump(dir, 0))
                    {
                        this.DelayExecNextFixedUpdate(() =>
                        {

                            DoJump();
                        });
                    }

                    // The queue is cleared whether or not the jump was accepted, so a blocked tap
                    // isn't retried.
                    JumpCompletedReset();
                }

                // A queued sideways or backward step is handled the same way. DoSwipe sets
                // _tempDirection so the delayed DoJump uses the turned direction.
                if (System.Math.Abs(_doTurnAgain) > 0.00001f)
                {
                    JumpCompletedScoreCheck();
                    if (DoSwipe(_doTurnAgain))
                    {
                        this.DelayExecNextFixedUpdate(() =>
                        {

                            DoJump();
                        });
                    }
                    JumpCompletedReset();
                }

                // The jump landed on this step, so any leftover queue state is cleared.
                if (_jumpTime <= 0)
                {
                    JumpCompletedScoreCheck();
                    JumpCompletedReset();
                }
            }

            // CheckReachedCenter is handed the previous check position and the current jump axis,
            // and its result is kept for the next call. The player passes itself as the notify
            // target.
            _lastCheckCenterPos = MapManager.Instance.CheckReachedCenter(transform.position, _lastCheckCenterPos, _jumpAxis, this);
        }

        /// <summary>
        /// Grants the rows still needed and wins at once. For example, with LevelLength 200 and
        /// ScoreLevel 150, it adds 50 points and takes 50 stamina.
        /// </summary>
        public void FakeWin()
        {
            int pointsToWin = Map.MapManager.Instance.LevelLength - ScoreManager.Instance.ScoreLevel;
            PlayerInventory.SelectedAnimalInfo.Stamina -= pointsToWin;
            ScoreManager.Instance.AddScore(pointsToWin);
            Won();
        }

        /// <summary>
        /// Switches between no invincibility and float.MaxValue seconds. Countdown from
        /// float.MaxValue never reaches zero in practice.
        /// </summary>
        public void DebugToggleInvincibility()
        {
            _invincibilityType = InvincibilityType.Powerup;
            _invincible = _invincible > 0 ? 0 : float.MaxValue;
        }


        public bool SamePlatform(Enemies.MovingPlatform platform)
        {
            return _lastMovingPlatform == platform;
        }

        public void EnteredMovingPlatform(Enemies.MovingPlatform platform)
        {
            _onMovingPlatform = platform;
            _lastMovingPlatform = platform;
        }

        /// <summary>
        /// Clears the platform only if it is the one being left, so a late leave from an earlier
        /// platform doesn't detach the player from a newer one.
        /// </summary>
        public void LeftMovingPlatform(Enemies.MovingPlatform platform)
        {
            if (_onMovingPlatform == platform)
            {
                _onMovingPlatform = null;
            }
        }

        /// <summary>
        /// Keeps the X and Z rotation and changes only the yaw and the heading. _distanceAxis and
        /// _targetRotation are left as they are.
        /// </summary>
        public void SetStartDirection(float value)
        {
            _direction = value;
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, value, transform.eulerAngles.z);
        }

        /// <summary>
        /// Returns false when Powerup-type invincibility or a powerup absorbed the hit. Returns
        /// true when the player dies, is already dead, or is covered by Respawn-type invincibility.
        /// </summary>
        public bool Die(KillReason killReason, DeathAnims deathAnim = DeathAnims.Generic)
        {
            // A Generic death uses the "DummyDeath" trigger. Any other value is used by its enum
            // name as the animator trigger.
            string deathAnimStr = "DummyDeath";
            if (deathAnim != DeathAnims.Generic)
            {
                deathAnimStr = deathAnim.ToString();
            }

            Debug.Log("DIE, killReason: " + killReason);
            // While invincible, nothing dies. Only Powerup-type invincibility can drop a coin.
            if (_invincible > 0)
            {
                if (_invincibilityType == InvincibilityType.Powerup)
                {
                    CheckSpawnCoin(killReason);
                }

                return _invincibilityType == InvincibilityType.Respawn;
            }

            if (_isDead)
            {
                return true;
            }

            bool killInShield = PowerUp.PowerupManager.Instance.ActivePowerup is PowerUp.ShieldPowerup;

            // The shield takes the hit for every reason except the water-type ones, sewer,
            // alligator, timed turtle and camera. TimedSewer is not in this list, so the shield
            // absorbs it.
            if (killInShield &&
                killReason != KillReason.Water &&
                killReason != KillReason.TurtleTimed &&
                killReason != KillReason.Aligator &&
                killReason != KillReason.Sewer &&
                killReason != KillReason.WaterOutOfMap &&
                killReason != KillReason.Camera)
            {
                CheckSpawnCoin(killReason);
                (PowerUp.PowerupManager.Instance.ActivePowerup as PowerUp.ShieldPowerup).TakeHit();
                return false;
            }

            // An active dash absorbs every kill reason.
            if (PowerUp.PowerupManager.Instance.ActivePowerup is PowerUp.DashPowerup)
            {
                CheckSpawnCoin(killReason);
                return false;
            }

            PowerUp.PowerupBase cancelPowerup = PowerUp.PowerupManager.Instance.ActivePowerup;
            PowerUp.RescueRingPowerup rescuePowerup = PowerUp.PowerupManager.Instance.ActivePowerup as PowerUp.RescueRingPowerup;
            // With the rescue ring, drowning-type deaths (Water, Sewer, TurtleTimed) are ignored
            // and the ring is kept. Any other reason, including Camera, makes the ring explode and
            // spares the player.
            if (rescuePowerup != null)
            {
                if (killReason == KillReason.Water || killReason == KillReason.Sewer || killReason == KillReason.TurtleTimed)
                {
                    return false;
                }

                CheckSpawnCoin(killReason);
                rescuePowerup.Explode();
                return false;
            }
            // Any other active powerup is cancelled because the player is about to die.
            if (cancelPowerup != null)
            {
                cancelPowerup.Cancel();
            }

            _isDead = true;
            _onMovingPlatform = null;
            // All water-like reasons show the splash particles. The splash sound that follows
            // plays only for a subset, leaving out TimedSewer and WaterOutOfMap.
            if (killReason == KillReason.Water ||
                killReason == KillReason.TurtleTimed ||
                killReason == KillReason.Aligator ||
                killReason == KillReason.Sewer ||
                killReason == KillReason.TimedSewer ||
                killReason == KillReason.WaterOutOfMap
                )
            {
                PowerUp.RescueRingMarker.Instance.WaterSplashParticles.Play(true);
            }

            if (killReason == KillReason.Water ||
                killReason == KillReason.Aligator ||
                killReason == KillReason.Sewer ||
                killReason == KillReason.TurtleTimed)
            {
                AudioManager.Instance.PlayEffect(PowerUp.RescueRingMarker.Instance.WaterSplashSound);
            }

            // A camera death plays no character death animation and uses the helicopter sequence
            // below instead.
            if (killReason != KillReason.Camera)
            {
                TriggerAnimation(deathAnimStr);

            }
            AudioManager.Instance.PlayEffect(_dieSound);
            // Stopping the level and clearing both queues means no buffered move runs after death.
            MapManager.Instance.StopLevel();
            _deathCount++;
            _doJumpAgain = false;
            _doTurnAgain = 0f;


            // For a camera death, the helicopter animator is placed at the player and started, and
            // the continue flow begins 1.5 seconds later. Other deaths start it immediately.
            if (killReason == KillReason.Camera)
            {
                _camDeathHeli.transform.position = transform.position;
                _camDeathHeli.gameObject.SetActive(true);
                _camDeathHeli.SetTrigger("start");
                this.DelayExec(1.5f, () =>
                {
                    HandleDie(KillReason.Camera);
                }, true);
            }

            else
            {
                HandleDie(killReason);
            }
            return true;
        }

        /// <summary>
        /// Moves the player to a free tile ahead and makes it alive again, with 1.5 seconds of
        /// invincibility and input blocked for 0.2 seconds.
        /// </summary>
        public void Revive()
        {
            Procedual.Section currentSection = MapManager.Instance.SectionMap.GetSectionForLogicalPosition(LogicalPosition);
            Procedual.Section teleportTarget = currentSection;
            int oldLogicalPosition = LogicalPosition;
            // In a section after a curve, the search starts at the current row. On each row it
            // tries the tile before the first listed street X, then the tile after the last one,
            // moving one row forward until one is free.
            if (currentSection is Procedual.AfterCurveSection)
            {
                List<int> streetPositions = currentSection.GetStreetXPositions();
                int leftStreetX = streetPositions[0] - 1;
                int rightStreetX = streetPositions[streetPositions.Count - 1] + 1;
                int y = LogicalPosition - currentSection.LogicalStartPosition;
                Map.Point targetPoint;
                while (true)
                {
                    if (MapManager.Instance.IsFree(currentSection.GetWorldPosition(leftStreetX, y)))
                    {
                        targetPoint = new Map.Point(leftStreetX, y);
                        break;
                    }
                    if (MapManager.Instance.IsFree(currentSection.GetWorldPosition(rightStreetX, y)))
                    {
                        targetPoint = new Map.Point(rightStreetX, y);
                        break;
                    }
                    y++;
                }

                transform.position = currentSection.GetWorldPosition(targetPoint);
            }
            else
            {
                // && binds tighter than ||, so the search moves on while the section is not a
                // blocker-fill, end, water-blocker-fill or chill section, or while it starts fewer
                // than 5 rows above the camera's bottom row. It stops at the first safe-type
                // section at least 5 rows ahead, checking from the current section onward.
                while (!(teleportTarget is Procedual.Sections.BlockerFillSection) &&
                       !(teleportTarget is Procedual.Sections.EndSection) &&
                       !(teleportTarget is Procedual.Sections.WaterBlockerFillSection) &&
                       !(teleportTarget is Procedual.Sections.ChillSection) ||
                       teleportTarget.LogicalStartPosition - CameraNotifier.Instance.CurrentBottomLogicalPosition < 5)
                {
                    teleportTarget = MapManager.Instance.SectionMap.GetNextSection(teleportTarget);
                }

                // The player is placed on the first tile of that section's free path.
                transform.position = teleportTarget.GetWorldPosition(teleportTarget.GetFreePlayerPath()[0]);
            }

            // The camera waits until the player moves, and if the new position lies on another
            // curve the player turns to match it.
            CameraController.Instance.StopUntilPlayerMoves();
            Procedual.Curve curveForPosition = Procedual.CurveMap.Instance.GetCurveForWorldPosition((Map.Point)transform.position);
            if (CameraController.Instance.CurrentCurve != curveForPosition)
            {
                Turn(curveForPosition);
            }

            _animator.SetTrigger("Revive");
            _isDead = false;
            _camDeathHeli.gameObject.SetActive(false);
            BlockInput = true;
            this.DelayExec(0.2f, () => { BlockInput = false; });
            DoAfterPowerupInvincibility(1.5f, InvincibilityType.Powerup);
            RotateToFront();
            // The delta is measured after any turn. For example, a move from row 40 to row 52
            // reports 12.
            OnRevived(LogicalPosition - oldLogicalPosition);
            // The new tile differs from the last centre point, so the score, win and tutorial
            // checks run for it at once.
            ObjectCenterReached(MapManager.GetMapPos(transform));

        }

        /// <summary>
        /// Makes a curve active. The camera turns, and the heading becomes 90 degrees for a right
        /// curve or 0 for a left one. Walkable tiles on the line at the curve's entry then get
        /// blockers.
        /// </summary>
        public void Turn(Procedual.Curve curve)
        {
            CameraController.Instance.Turn(curve);

            int dir = curve.Direction == Procedual.SectionDirection.Right ? 90 : 0;

            // The curve's activation callback runs even when the heading is already correct.
            if (curve.OnBecomesActive != null)
            {
                curve.OnBecomesActive();
            }
            // If the player already faces the curve's direction, nothing else changes and no
            // blockers are added.
            if (Math.Abs(dir - _direction) < 0.00001f)
            {
                return;
            }
            _targetRotation = Quaternion.Euler(0, dir, 0);
            _direction = dir;
            _distanceAxis = new Vector3(Mathf.Sin(Mathf.Deg2Rad * _direction), 0, Mathf.Cos(Mathf.Deg2Rad * _direction));

            // Make turns blocked
            int logicalPos = curve.LogicalStartPosition - 1;
            List<Map.Point> pointCollection;
            if (curve.Direction == Procedual.SectionDirection.Left)
            {
                pointCollection = MapManager.Instance.GetLine(logicalPos);
            }
            else
            {
                pointCollection = MapManager.Instance.GetLine(logicalPos + 1);
            }

            for (int i = 0; i < pointCollection.Count; ++i)
            {
                // Only walkable tiles receive a blocker, so tiles that are already impassable stay
                // as they are.
                if (MapManager.Instance.IsWalkable(pointCollection[i]))
                    MapManager.Instance.AddElement(new Map.MapElementBlocker(Procedual.GraphicsSections.BiomeType.City, false, false, null, true), pointCollection[i], logicalPos);
            }
        }

        /// <summary>
        /// Every object may enter the player's tile. The other collision callbacks do nothing.
        /// </summary>
        public bool CollisionObjectEntered(Map.ICollisionObject other) { return true; }

        public void CollisionObjectLeft(Map.ICollisionObject other) { }

        public void CollisionObjectReachedCenter(Map.ICollisionObject other) { }

        public void CollisionObjectTryLeft(Map.ICollisionObject other) { }

        protected virtual void OnRevived(int teleportedLogicalPosition)
        {
            Revived?.Invoke(teleportedLogicalPosition);
        }


        protected virtual void OnDied()
        {
            Died?.Invoke();
        }

        protected virtual void OnWonLevel()
        {
            WonLevel?.Invoke();
        }

        /// <summary>
        /// The first camera loss shows the tutorial popup, and the continue menu opens only from
        /// its callback, which also marks the tutorial done. The haptic pulse and the Died event
        /// fire at once in both branches.
        /// </summary>
        private void HandleDie(KillReason killReason)
        {
            if (!TutorialManager.Instance.IsDone(TutorialManager.TutorialType.CameraLooseCondition) && killReason == KillReason.Camera)
            {
                UI.PopupManager.Instance.DoPopupWindow(SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.CameraLooseCondition"), null, () =>
                 {
                     ContinueMenu.Instance.Show(ScoreManager.Instance.CoinCount, 0);
                     TutorialManager.Instance.SetDone(TutorialManager.TutorialType.CameraLooseCondition, true);
                 }, true);
            }
            else
            {
                ContinueMenu.Instance.Show(ScoreManager.Instance.CoinCount, 0);
            }

            HapticFeedbackPlugin.ImpactOccured(ImpactFeedbackStyle.Heavy);
            OnDied();

        }

        /// <summary>
        /// Drops a coin only for the listed creature, vehicle and banana kill reasons. Water and
        /// camera reasons never drop one.
        /// </summary>
        private void CheckSpawnCoin(KillReason killReason)
        {
            if (killReason == KillReason.Aperoller ||
                killReason == KillReason.Banana ||
                killReason == KillReason.Camel ||
                killReason == KillReason.Car ||
                killReason == KillReason.Elephant ||
                killReason == KillReason.Gorilla ||
                killReason == KillReason.Ostrich ||
                killReason == KillReason.Rino ||
                killReason == KillReason.Zebra ||
                killReason == KillReason.Snake)
            {
                CoinSpawner.Instance.SpawnCoin(transform.position, -1);
            }
        }

        /// <summary>
        /// Any touch that begins during flight re-routes the bird to the nearest stop.
        /// </summary>
        private void CheckBirdCallInput()
        {
            bool hasTouch = false;
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    hasTouch = true;
                }
            }

            if (!hasTouch)
            {
                return;
            }

            _birdCallMoveTo = PowerUp.BirdCallPowerup.FindNearestStop();
        }

        /// <summary>
        /// Tracks one finger at a time. A touch that begins over a UI element, or while another
        /// finger is tracked, is ignored. While the finger moves the model previews the turn, and
        /// on release the gesture is classified as a swipe or a tap.
        /// </summary>
        private void ProcessInput()
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);

                bool movementProcessed = false;

                if (touch.phase == TouchPhase.Began)
                {
                    if (_currentTouchId == -1 && !EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        _currentTouchId = touch.fingerId;
                        _touchMovement = Vector2.zero;
                        TouchStartPoint = touch.position;
                        TouchEndPoint = touch.position;
                        _touchStartTime = Time.unscaledTime;

                        TouchStart();
                    }

                }
                else if (touch.phase == TouchPhase.Moved && touch.fingerId == _currentTouchId)
                {
                    _touchMovement = touch.position - TouchStartPoint;
                    float mx = Mathf.Abs(_touchMovement.x);
                    float my = Mathf.Abs(_touchMovement.y);

                    // The larger absolute axis decides the gesture, and a tie goes to the vertical
                    // branch. For example, at 160 dots per centimetre and a 0.5 threshold, a
                    // horizontal drag of 100 pixels (0.625 cm) counts as a right swipe.
                    if (mx > my)
                    {
                        if (mx / DisplayDevice.DotsPerCentimeter > _movementDetectDistance)
                        {
                            SwipeWhileFingerDownRotate(_touchMovement.x > 0 ? SwipeDirection.Right : SwipeDirection.Left);
                            movementProcessed = true;
                        }
                        else
                            SwipeWhileFingerDownRotate(SwipeDirection.Up);
                    }
                    else
                    {
                        if (my / DisplayDevice.DotsPerCentimeter > _movementDetectDistance)
                        {
                            SwipeWhileFingerDownRotate(_touchMovement.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
                            movementProcessed = true;
                        }
                        else
                            SwipeWhileFingerDownRotate(SwipeDirection.Up);
                    }
                }
                else if (touch.phase == TouchPhase.Ended && touch.fingerId == _currentTouchId)
                {
                    // Resets PreJump so the prepared animation trigger can't fire later if this
                    // release doesn't jump.
                    _animator.ResetTrigger("PreJump");
                    TouchEndPoint = touch.position;
                    _currentTouchId = -1;
                    _touchMovement = TouchEndPoint - TouchStartPoint;
                    float mx = Mathf.Abs(_touchMovement.x);
                    float my = Mathf.Abs(_touchMovement.y);

                    bool swipeProcessed = false;
                    // A release over UI clears tracking but produces neither a swipe nor a jump.
                    if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        if (mx > my)
                        {
                            if (mx / DisplayDevice.DotsPerCentimeter > _movementDetectDistance)
                            {
                                swipeProcessed = true;
                                SwipeDetetced(_touchMovement.x > 0 ? SwipeDirection.Right : SwipeDirection.Left);
                                LastInputWasSwipe = true;
                            }
                        }
                        else
                        {
                            if (my / DisplayDevice.DotsPerCentimeter > _movementDetectDistance)
                            {
                                swipeProcessed = true;
                                SwipeDetetced(_touchMovement.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
                                LastInputWasSwipe = true;
                            }
                        }

                        // A release shorter than the threshold on both axes counts as a tap, which
                        // is a forward jump.
                        if (!swipeProcessed)
                        {
                            TouchEndedJump();
                            LastInputWasSwipe = false;
                        }
                    }

                }
                else if (touch.phase == TouchPhase.Canceled && touch.fingerId == _currentTouchId)
                {
                    _animator.ResetTrigger("PreJump");
                    _currentTouchId = -1;
                }
            }
        }

        private void TouchStart()
        {
            _animator.SetTrigger("PreJump");
        }

        /// <summary>
        /// During a jump, a tap is queued as a forward jump once the jump has run past
        /// _ignoreNextTapTime, and any queued turn is dropped. Otherwise the tile ahead is checked
        /// and the jump starts at once.
        /// </summary>
        private void TouchEndedJump()
        {
            if (_jumpTime > 0 || _isDead)
            {
                if (_jumpTimeTotal - _jumpTime > _ignoreNextTapTime)
                {
                    _doJumpAgain = true;
                    _doTurnAgain = 0f;
                }
                return;
            }
            Vector2 dir = GetCurrentDirection();
            if (!CheckJump(dir, 0))
            {
                return;
            }
            // Faces the current heading and clears any temporary direction so DoJump moves
            // forward.
            _targetRotation = Quaternion.Euler(0, NormalizedDirection + _rotationOffset, 0);
            _tempDirection = null;
            DoJump();
        }

        private Vector2 GetCurrentDirection()
        {
            return new Vector2(Mathf.Sin(NormalizedDirection * Mathf.Deg2Rad),
                                                Mathf.Cos(NormalizedDirection * Mathf.Deg2Rad));
        }

        /// <summary>
        /// An up swipe adds one to a PlayerPrefs counter and then acts as a tap. Down, left and
        /// right become screen vectors for ProcessFlickMovement.
        /// </summary>
        private void SwipeDetetced(SwipeDirection swipeDirection)
        {
            switch (swipeDirection)
            {
                case SwipeDirection.Up:
                    PlayerPrefs.SetInt("swipeForward", PlayerPrefs.GetInt("swipeForward", 0) + 1);
                    TouchEndedJump();
                    break;
                case SwipeDirection.Down:
                    ProcessFlickMovement(new Vector2(0, -1));
                    break;
                case SwipeDirection.Left:
                    ProcessFlickMovement(new Vector2(-1, 0));
                    break;
                case SwipeDirection.Right:
                    ProcessFlickMovement(new Vector2(1, 0));
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Only rotates the model as a preview. Left gives -90, right +90 and down -180 degrees
        /// from the heading, while up faces the heading.
        /// </summary>
        private void SwipeWhileFingerDownRotate(SwipeDirection swipeDirection)
        {
            Vector2 dir = Vector2.zero;
            switch (swipeDirection)
            {
                case SwipeDirection.Up:
                    _targetRotation = Quaternion.Euler(0, NormalizedDirection + _rotationOffset, 0);
                    return;
                case SwipeDirection.Down:
                    dir = new Vector2(0, -1);
                    break;
                case SwipeDirection.Left:
                    dir = new Vector2(-1, 0);
                    break;
                case SwipeDirection.Right:
                    dir = new Vector2(1, 0);
                    break;
                default:
                    break;
            }

            // Mathf.Sign returns 1 for zero, so the down vector would count as right if it were
            // not overridden to -2 next.
            float swipeDirInt = Mathf.Sign(dir.x);

            if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x) && dir.y < 0)
            {
                swipeDirInt = -2;
            }
            _targetRotation = Quaternion.Euler(0, NormalizedDirection + 90 * swipeDirInt + _rotationOffset, 0);
        }

        /// <summary>
        /// Converts a flick into quarter turns: right is 1, left is -1 and down is -2. During a
        /// jump the turn is queued under the same timing rule as taps. Otherwise it is checked and
        /// jumped at once.
        /// </summary>
        private void ProcessFlickMovement(Vector2 screenFlickVector)
        {
            float swipeDirection = Mathf.Sign(screenFlickVector.x);

            if (Mathf.Abs(screenFlickVector.y) > Mathf.Abs(screenFlickVector.x) && screenFlickVector.y < 0)
            {
                swipeDirection = -2;
            }

            if (_jumpTime > 0)
            {
                if (_jumpTimeTotal - _jumpTime > _ignoreNextTapTime)
                {
                    _doTurnAgain = swipeDirection;
                    _doJumpAgain = false;
                }
                return;
            }
            if (DoSwipe(swipeDirection))
            {
                DoJump();
            }
        }

        /// <summary>
        /// Checks the tile in the turned direction and, if it is free, stores the turned yaw in
        /// _tempDirection for DoJump. For example, a heading of 0 with dir 1 gives a yaw of 90 and
        /// the world step (1,0). The permanent heading is not changed.
        /// </summary>
        private bool DoSwipe(float dir)
        {
            if (IgnoreSwipe)
                return false;

            Vector2 finalDir = new Vector2(Mathf.Sin((NormalizedDirection + 90 * dir) * Mathf.Deg2Rad), Mathf.Cos((NormalizedDirection + 90 * dir) * Mathf.Deg2Rad));

            if (!CheckJump(finalDir, dir))
            {
                return false;
            }

            _tempDirection = NormalizedDirection + 90 * dir;
            _targetRotation = Quaternion.Euler(0, _tempDirection.Value + _rotationOffset, 0);
            return true;
        }

        private void JumpCompletedScoreCheck()
        {
            
            if (_isDead)
            {
                return;
            }
        }

        /// <summary>
        /// Clears every queued follow-up after a queued move has been handled or a jump has landed.
        /// </summary>
        private void JumpCompletedReset()
        {
            _doTurnAgain = 0f;
            _doJumpAgain = false;
            _upOnly = false;

        }

        /// <summary>
        /// Decides whether the tile one step along direction can be entered. A pending dash always
        /// passes, and direction is truncated to integers to find the target tile.
        /// </summary>
        private bool CheckJump(Vector2 direction, float dir)
        {
            if (_nextJumpIsDash)
            {
                return true;
            }
            Map.Point point = Map.MapManager.GetMapPos(transform);

            int x = point.X + (int)direction.x;
            int y = point.Y + (int)direction.y;

            // The chosen direction is published to CameraTurnTrigger, and a tentative leave is
            // signalled before the walkability test.
            Procedual.Sections.CameraTurnTrigger.CurrentPlayerJumpDirection = direction;
            Map.MapManager.Instance.CollisionManualTryLeave(this, point);
            // Powerup-type invincibility is passed on to the walkability test. When the tile is
            // refused, the player turns toward it and plays NoJump, and the tutorial is told about
            // the blocker.
            if (!Map.MapManager.Instance.IsWalkable(x, y, IsInvincible && _invincibilityType == InvincibilityType.Powerup, point))
            {
                _targetRotation = Quaternion.Euler(0, NormalizedDirection + 90 * dir + _rotationOffset, 0);
                _animator.SetTrigger("NoJump");
                TutorialManager.Instance.PlayerJumpAgainstBlocker();
                return false;
            }

            // Past the walkability test the method returns true on every path. The rescue-ring
            // block exists for its side effects: a moving enemy on the target tile is destroyed
            // and the ring explodes, unless water, a coin or a trigger is found there first.
            if (_rescueRingActive)
            {
                Map.MapElement targetElement = Map.MapManager.Instance.GetMapElementAt(x, y);
                if (targetElement.CollisionObjectsOnMe.Count > 0)
                {
                    Enemies.MovingEnemyBase enemyBase = null;
                    Map.MapElementPlayerKillTimed timeKiller = null;
                    for (int i = 0; i < targetElement.CollisionObjectsOnMe.Count; i++)
                    {
                        Map.ICollisionObject collider = targetElement.CollisionObjectsOnMe[i];
                        if (collider.CollisionObjectType == Map.CollisionObjectType.Water || collider.CollisionObjectType == Map.CollisionObjectType.Coin || collider.CollisionObjectType == Map.CollisionObjectType.Trigger)
                            return true;
                        if (enemyBase == null)
                            enemyBase = collider as Enemies.MovingEnemyBase;
                        if (timeKiller == null)
                            timeKiller = collider as Map.MapElementPlayerKillTimed;
                    }

                    PowerUp.RescueRingPowerup ringPowerup = PowerUp.PowerupManager.Instance.ActivePowerup as PowerUp.RescueRingPowerup;
                    if (enemyBase != null)
                    {
                        enemyBase.SetDestroyed();
                        ringPowerup.Explode();
                        return true;
                    }
                    if (timeKiller != null && !timeKiller.Dangerous)
                    {
                        return true;
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Runs its logic once per newly reached tile centre. It wins at the second-to-last row or
        /// beyond, scores forward progress, takes the same amount from stamina, and gives tutorial
        /// hints.
        /// </summary>
        public void ObjectCenterReached(Map.Point point)
        {
            if (point != _lastCenterPoint)
            {
                _animator.ResetTrigger("Jump");
                int forwardLogicalPosition = LogicalPosition;
                if(forwardLogicalPosition >= MapManager.Instance.LevelLength - 1)
                {
                    Won();
                }
                Procedual.Curve curve = MapManager.Instance.CurveMap.GetCurveForLogicalPosition(forwardLogicalPosition, true);
                // For example, with a curve start of 50 and width 3, rows up to 53 count as close
                // to the origin and earn no progress score there.
                bool closeToOrigine = forwardLogicalPosition <= curve.LogicalStartPosition + curve.Width;//curve is first section
                int distanceScore = 0;
                // The first centre reached on a new curve while the camera is turning scores the
                // curve width plus one. A progress score below replaces this value rather than
                // adding to it.
                if (CameraController.Instance.IsTurning && _currentCurve != curve)
                {
                    _currentCurve = curve;
                    distanceScore = curve.Width + 1;//1 because we dont start when arriving at a curve, but when leaving
                }
                // Progress scores the rows beyond the furthest reached. For example, with a
                // furthest row of 53, reaching row 54 scores 1.
                if (!closeToOrigine && forwardLogicalPosition > _furthestLogicalPosition)
                {
                    distanceScore = forwardLogicalPosition - _furthestLogicalPosition;
                }
                if (distanceScore > 0)
                {
                    ScoreManager.Instance.AddScore(distanceScore);
                }

                // Stamina falls by the same distance score, including when that score is zero.
                PlayerInventory.SelectedAnimalInfo.Stamina -= distanceScore;

                if (forwardLogicalPosition > _furthestLogicalPosition)
                {
                    _furthestLogicalPosition = forwardLogicalPosition;
                }

                TutorialManager.Instance.PlayerJumped();

                // Until the swipe tutorial is done, the tile one step ahead is checked: +X on a
                // right curve, +Y otherwise. A blocker on top of that tile triggers the hint.
                if (!TutorialManager.Instance.IsDone(TutorialManager.TutorialType.Swipe))
                {
                    Map.Point forwardMapPosition = point;
                    if (curve.IsRightDirection)
                    {
                        forwardMapPosition.X++;

                    }
                    else
                    {
                        forwardMapPosition.Y++;
                    }

                    var element = MapManager.Instance.GetMapElementAt(forwardMapPosition);
                    if (element != null && element.TopMost is Map.MapElementBlocker)
                    {
                        TutorialManager.Instance.PlayerInfrontOfBlocker();
                    }
                }
            }
            _lastCenterPoint = point;
        }

        /// <summary>
        /// The _isDead guard makes the win run once. Setting it also stops input and queued moves
        /// before the level number advances and the results menu opens.
        /// </summary>
        public void Won()
        {
            if (_isDead)
                return;
            _isDead = true;
            RotateToFront();

            LevelSelectionMenu.LevelNumber++;
            _animator.SetTrigger("Escape");
            _generalCharacterAnimator.SetTrigger("Escape");
            MapManager.Instance.StopLevel();
            OnWonLevel();
            ResultsMenu.Instance.Show(true, ScoreManager.Instance.CoinCount,ScoreManager.Instance.DiamondCount, true);
        }

        public void FrontEnteredNewTile(Map.Point point)
        {

        }

        public void TriggerAnimation(string playerDeathAnimTrigger)
        {
            _animator.SetTrigger(playerDeathAnimTrigger);
        }

        /// <summary>
        /// Shifts the player by an external offset. Outside a jump the position moves directly.
        /// During a jump only the start and end points move, and the interpolation carries the
        /// shift on the next step.
        /// </summary>
        public void MoveOffset(Vector3 offset)
        {
            _totalDebugOffset += offset;
            if (_jumpTime <= 0)
                transform.position = transform.position + offset;
            _startJump += offset;
            _endJump = EndJump + offset;

            // The centre check uses the offset's direction as its axis, so tiles crossed by the
            // shift are reported too.
            _lastCheckCenterPos = MapManager.Instance.CheckReachedCenter(transform.position, _lastCheckCenterPos, offset.normalized, this);
        }

        /// <summary>
        /// Replaces the whole end point, but FixedUpdate takes height from the up curve, so only X
        /// and Z matter.
        /// </summary>
        public void OverrideJumpEndPos(Vector3 overrideTargetPoint)
        {
            _endJump = overrideTargetPoint;
        }

        /// <summary>
        /// Ends any jump and faces forward. The player leaves its tile now and again 0.1 seconds
        /// later, then waits for the bird to arrive before following the waypoints.
        /// </summary>
        public void BirdCallMove(List<PowerUp.BirdCallMoves> target)
        {
            _jumpTime = 0f;
            RotateToFront();
            Map.Point pos = Map.MapManager.GetMapPos(transform);
            Map.MapManager.Instance.CollisionManualLeave(this, pos);
            this.DelayExec(0.1f, () =>
            {
                Map.MapManager.Instance.CollisionManualLeave(this, pos);
            });
            _birdCallMoveTo = target;
            _birdcallVelocity = 1f;
            Bird.Instance.StartFlight();
            _waitForBird = true;
        }

        public void SetRescueRingActive(bool active)
        {
            _rescueRingActive = active;
        }

        /// <summary>
        /// Starts one jump. The direction comes from _tempDirection or the heading and is rounded
        /// to a grid step. A pending dash lengthens it, a moving platform can override the landing
        /// point, and the player leaves the old tile before the countdown starts.
        /// </summary>
        public void DoJump()
        {
            AudioManager.Instance.PlayEffect(_jumpSound);

            if (_tempDirection != null)
            {
                LastJumpDirection = _tempDirection.Value;
            }
            else
            {
                LastJumpDirection = NormalizedDirection;
            }

            _animator.SetTrigger("Jump");

            float axisX = Mathf.Sin((_tempDirection ?? NormalizedDirection) * Mathf.Deg2Rad);
            float axisZ = Mathf.Cos((_tempDirection ?? NormalizedDirection) * Mathf.Deg2Rad);
            _jumpAxis = new Vector3(axisX, 0f, axisZ);
            
            if (_upOnly)
            {
                axisX = 0;
                axisZ = 0;
            }

            // Rounding snaps the sine and cosine to grid steps. For example, a heading of 90 gives
            // (1,0) even though cos 90 in floating point is only close to zero.
            Map.Point direction = new Map.Point(Mathf.RoundToInt(axisX), Mathf.RoundToInt(axisZ));

            // A dash blocks input and multiplies the step, for example a length of 5 with (0,1)
            // gives (0,5). Invincibility covers the whole jump plus the after-dash time stored by
            // DoAfterPowerupInvincibility.
            if (_nextJumpIsDash)
            {
                BlockInput = true;
                direction *= _dashLength;
                _invincible = _jumpTimeTotal + _afterDashInvincibility;
                _invincibilityType = InvincibilityType.Powerup;

                Debug.Log("next jump is dash ");
            }


            Map.Point prevPlayerPosition = Map.MapManager.GetMapPos(transform);

            Map.Point targetPoint = prevPlayerPosition + direction;
            Vector3 endPoint = targetPoint.AsVector3;

            if (_nextJumpIsDash)
            {
                Debug.Log("target point is " + targetPoint + " direction: " + direction);
            }
            _nextJumpIsDash = false;

            // Check for moving platforms in target position
            if (_onMovingPlatform != null)
            {
                Vector3? customEndPoint = _onMovingPlatform.CheckOverrideJumpTarget(transform.position, direction.AsVector3);
                if (customEndPoint != null)
                {
                    _totalDebugOffset = Vector3.zero;
                    endPoint = customEndPoint.Value;
                }
            }
            else
            {
                Map.MapElement targetElement = Map.MapManager.Instance.GetMapElementAt(targetPoint.X, targetPoint.Y);
                foreach (Map.ICollisionObject collider in targetElement.CollisionObjectsOnMe)
                {
                    Enemies.MovingPlatform platform = collider as Enemies.MovingPlatform;
                    if (platform != null)
                    {
                        Vector3? customEndPoint = platform.CheckOverrideJumpTarget(transform.position, direction.AsVector3);
                        if (customEndPoint != null)
                        {
                            _totalDebugOffset = Vector3.zero;
                            endPoint = customEndPoint.Value;
                        }
                        break;
                    }
                }
            }

            // The player leaves the old tile only when the target differs. Footprints are skipped
            // on water tiles and while riding a platform.
            if (prevPlayerPosition != targetPoint)
            {
                Map.MapManager.Instance.CollisionManualLeave(this, prevPlayerPosition);
                if (PlayerFootsteps.Instance != null && 
                    !(MapManager.Instance.GameplayLayout.GetElementAt(prevPlayerPosition) is MapElementWater) &&
                    _onMovingPlatform == null)
                {
                    PlayerFootsteps.Instance.OnLeaveTile(prevPlayerPosition, Quaternion.LookRotation(direction, Vector3.up));
                }
            }

            // Setting _jumpTime starts the FixedUpdate interpolation. Only X and Z of the end
            // point are written.
            _jumpTime = _jumpTimeTotal;
            _startJump = transform.position;
            _endJump.x = endPoint.x;
            _endJump.z = endPoint.z;
        }

        /// <summary>
        /// Sets up a dash of up to distance rows and calls onFinished once it has landed.
        /// </summary>
        public void DoDash(int distance, float afterDashInvincibility, Action onFinished)
        {
            int targetLogicalPosition = LogicalPosition + distance;
            // The target is clamped to the last row. For example, LevelLength 100, row 95 and
            // distance 10 give row 99, a dash of 4.
            if (targetLogicalPosition >= MapManager.Instance.LevelLength)
            {
                targetLogicalPosition = MapManager.Instance.LevelLength - 1;
            }

            Procedual.Section currentSection = MapManager.Instance.SectionMap.GetSectionForLogicalPosition(LogicalPosition);
            Procedual.Section targetSection = MapManager.Instance.SectionMap.GetSectionForLogicalPosition(targetLogicalPosition);

            // If either section can't be found, the dash finishes at once with no movement.
            if (currentSection == null || targetSection == null)
            {
                onFinished();
                BlockInput = false;
                return;
            }

            // A target inside a water section, directly or as a group's chosen section, moves to
            // the row just past that section's end.
            if (targetSection is Procedual.Sections.WaterSectionBase ||
                (targetSection is Procedual.Sections.GroupSection && (targetSection as Procedual.Sections.GroupSection).SelectedSection is Procedual.Sections.WaterSectionBase))
            {
                targetLogicalPosition = targetSection.LogicalStartPosition + targetSection.Length;
            }

            // A dash never crosses into another curve. It stops on the last row of the next
            // curve's width, so no turn is triggered.
            if (targetSection.CurrentCurve.GetBaseCurve() != currentSection.CurrentCurve.GetBaseCurve())
            {
                Procedual.Curve nextCurve = Procedual.CurveMap.Instance.GetNextCurve(currentSection.CurrentCurve.GetBaseCurve(), true);
                if (nextCurve != null)
                {
                    targetLogicalPosition = nextCurve.LogicalStartPosition + nextCurve.Width - 1; //-1 because we would turn otherwise! No increase!
                }
            }

            _nextJumpIsDash = true;
            _dashLength = targetLogicalPosition - LogicalPosition;
            DoAfterPowerupInvincibility(afterDashInvincibility, InvincibilityType.Powerup);
            Debug.Log("do dash started, distance :   " + _dashLength);
            // During a jump the dash is queued as a forward follow-up, which CheckJump always
            // accepts while a dash is pending.
            if (_jumpTime > 0)
            {
                _doJumpAgain = true;
            }
            else
            {
                DoJump();
            }

            // Finishes only after DoJump has used the dash flag and the dash jump has landed, then
            // unblocks the input that DoJump blocked.
            this.DelayUntil(() => !_nextJumpIsDash && !IsJumping, () =>
            {
                onFinished();
                BlockInput = false;
            });
        }

        /// <summary>
        /// Sets invincibility and also stores the duration as the after-dash time. The blink
        /// restarts by killing the previous tween and tweening the material multiplier from 0 to 1
        /// along the blink curve, and it ends back at 0.
        /// </summary>
        public void DoAfterPowerupInvincibility(float duration, InvincibilityType invincibilityType = InvincibilityType.Powerup)
        {
            _afterDashInvincibility = duration;
            _invincible = duration;
            _invincibilityType = invincibilityType;
            if (_materialTween != null)
            {
                _materialTween.Kill();
            }
            _playerMaterial.SetFloat("_colorMultiplier", 0);
            _materialTween = _playerMaterial.DOFloat(1f, "_colorMultiplier", duration).SetEase(_blinkCurve).OnComplete(() => _playerMaterial.SetFloat("_colorMultiplier", 0f));


        }

        /// <summary>
        /// Sets the invincibility timer and type only, with no blink and no change to the
        /// after-dash duration.
        /// </summary>
        public void SetInvincibility(float duration, InvincibilityType type)
        {
            _invincible = duration;
            _invincibilityType = type;
        }

        /// <summary>
        /// Called with a prefab, it shows a temporary model, hides the main one after the delay and
        /// drives the temporary model's animator. Called with null, it destroys that temporary
        /// model and restores the main one, so a prefab call must come first.
        /// </summary>
        public void TemporarySwitchAnimal(Transform animalPrefab, string initAnimTrigger, float hidePlayerAfterDelay)
        {
            if (animalPrefab != null)
            {
                _animalTemp = Instantiate(animalPrefab);
                this.DelayExec(hidePlayerAfterDelay, () =>
                {
                    _animal.gameObject.SetActive(false);

                });
                Vector3 scale = _animalTemp.localScale;
                _animalTemp.SetParent(_animalParent);
                _animalTemp.localPosition = Vector3.zero;
                _animalTemp.localRotation = Quaternion.identity;
                _animalTemp.localScale = scale;

                _animator = _animalTemp.GetComponent<Animator>();
                _animator.SetTrigger(initAnimTrigger);
            }
            else
            {
                Destroy(_animalTemp.gameObject);
                _animal.gameObject.SetActive(true);
                _animator = _animal.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Snaps the rotation to the heading and makes that the target, so FixedUpdate doesn't
        /// rotate back toward an older target.
        /// </summary>
        public void RotateToFront()
        {
            transform.rotation = Quaternion.Euler(0, NormalizedDirection + _rotationOffset, 0);
            _targetRotation = transform.rotation;
        }
    }
}
