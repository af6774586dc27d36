/*
 * Makes the camera follow the player along the map's chain of curves. Each frame, LateUpdate
 * advances a scroll state per curve (distance along the curve, sideways offset, world point).
 * During a turn, it blends the previous curve's state into the new one with a tweened factor while
 * the yaw tweens between two angles. Start keeps the component disabled until level generation
 * finishes. The settings set in use depends on screen orientation. The camera's view corners can
 * also be projected to the ground to give logical positions.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using AdvancedInspector;
using DG.Tweening;
using THUtils;
using _WildCity.Map;
using _WildCity.Procedual;

namespace _WildCity
{
    public class CameraController : Singleton<CameraController>
    {
        private Transform _player;
        private Player _playerScript;

        private Vector3 _playerStartPos;
        private bool _doMove;

        /// <summary>
        /// Maps 0 to AngelLeftUp and 1 to AngelRightUp. For example, 0.5 with the defaults of 10
        /// and 80 gives 45 degrees.
        /// </summary>
        private float Rotation
        {
            get { return Mathf.Lerp(SelectedCameraSettings.AngelLeftUp, SelectedCameraSettings.AngelRightUp, _rotationNormalized); }
        }
        private float _rotationNormalized = 1f;

        /// <summary>
        /// The current state tracks the curve being followed. The last state holds the curve being
        /// left and is updated only while turning.
        /// </summary>
        private CameraScrollState _currentState;
        private CameraScrollState _lastState;

        public Curve CurrentCurve
        {
            get
            {
                // Falls back to the map's first curve while the state has no curve yet, such as
                // before Start finishes.
                return _currentState.Curve ?? MapManager.Instance.CurveMap.Curves.First(); ;
            }

        }
        public bool CameraStopped
        {
            get
            {
                // This is true once StopCamera(true) zeroes the minimum speed of the selected
                // settings.
                return SelectedCameraSettings.MinimumSpeed <= 0;
            }
        }

        [SerializeField] private CameraControllerSettings _mobileCameraSettings;
        [SerializeField] private CameraControllerSettings _landscapeCameraSettings;
        [SerializeField] private Camera _camera;

        [Serializable]
        private class CameraControllerSettings
        {
            [Inspect, Group("Camera Rotation"), SerializeField]
            public AnimationCurve RotationEasingCurve;

            [Inspect, Group("Horizontal Movement"), SerializeField]
            public AnimationCurve HorizontalScrollSpeedCurve;

            [Inspect, Group("Vertical Movement"), SerializeField]
            public AnimationCurve ScrollSpeedCurve;

            [Inspect, Group("Camera Rotation"), SerializeField]
            public float AngelLeftUp = 10f;

            [Inspect, Group("Camera Rotation"), SerializeField]
            public float AngelRightUp = 80f;

            [Inspect, Group("Camera Rotation"), SerializeField]
            public float RotLerp = 0.80f;

            [Inspect, Group("Horizontal Movement"), SerializeField]
            public float HorizontalOffset = 2f;

            [Inspect, Group("Horizontal Movement"), SerializeField]
            public float HorizontalScrollWeight = 0.5f;

            [Inspect, Group("Vertical Movement"), SerializeField]
            public float MinimumSpeed = 0.5f;

            [Inspect, Group("Vertical Movement"), SerializeField]
            public float ScrollPositionOffset = 3f;

            /// <summary>
            /// This is captured in Start so StopCamera(false) can restore the configured minimum
            /// speed.
            /// </summary>
            public float OriginialMinimumSpeed;

            [SerializeField]
            public float CamDistance = 21.0f;
        }

        private CameraControllerSettings SelectedCameraSettings
        {
            // The screen counts as landscape only when wider than tall, so a square screen uses
            // the mobile settings. This is checked on every access, so an orientation change
            // switches settings mid-run.
            get { return Screen.width > Screen.height ? _landscapeCameraSettings : _mobileCameraSettings; }
        }

        [SerializeField]
        private float _verticalStartOffset = 1f;

        private IEnumerator Start()
        {
            // Disabling stops LateUpdate from running before the player and curves exist. The loop
            // re-checks once per frame.
            enabled = false;
            while (!MapManager.Instance.LevelGenerationDone)
                yield return null;
            enabled = true;

            _player = Player.Instance.transform;
            _playerScript = Player.Instance;
            _playerStartPos = Player.StartingPosition;
            _currentState = new CameraScrollState();
            _currentState.Curve = MapManager.Instance.CurveMap.Curves.First();
            _lastState = _currentState;

            // A right-facing first curve starts at the right angle, so no turn tween is needed.
            _rotationNormalized = _currentState.Curve.IsRightDirection ? 1 : 0;

            _mobileCameraSettings.OriginialMinimumSpeed = _mobileCameraSettings.MinimumSpeed;
            _landscapeCameraSettings.OriginialMinimumSpeed = _landscapeCameraSettings.MinimumSpeed;

            // Both calls jump straight to their targets, so the first frame does not lerp in from
            // zero.
            CalculateHorizontalOffset(ref _currentState, true);
            CalculateVerticalMovement(ref _currentState, true);
            _currentState.VerticalPosition -= _verticalStartOffset;

            // Forced scrolling waits until the player leaves the start position.
            _doMove = false;
        }

        public void DebugToggleStopCamera()
        {
            StopCamera(!CameraStopped);
        }

        public void StopCamera(bool stop)
        {
            _mobileCameraSettings.MinimumSpeed = stop ? 0f : _mobileCameraSettings.OriginialMinimumSpeed;
            _landscapeCameraSettings.MinimumSpeed = stop ? 0f : _landscapeCameraSettings.OriginialMinimumSpeed;
        }

        private void DoRotation()
        {
            // Keeps the pitch, replaces the yaw with the current tweened angle, and zeroes the
            // roll.
            transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, Rotation, 0));
        }

        public void StopUntilPlayerMoves()
        {
            _doMove = false;
            // The player's current spot becomes the new reference. Minimum-speed scrolling stays
            // off until the player moves away from it.
            _playerStartPos = Player.Instance.transform.position;
        }

        private void LateUpdate()
        {
            // While the game is paused, nothing moves and no start is detected.
            if (Time.timeScale.Nearly(0f, 0.001f))
                return;

            if (!_doMove && _player.transform.position != _playerStartPos)
            {
                // Runs once, on the first frame the player has left the reference position. It
                // also runs after a death.
                MapManager.Instance.PlayerStartedMoving();
                _doMove = true;
            }

            if (_playerScript.IsDead)
            {
                // A dead player freezes the camera in place.
                return;
            }

            CalculateVerticalMovement(ref _currentState);
            CalculateHorizontalOffset(ref _currentState);

            if (IsTurning)
            {
                // The old curve's state keeps following the player during a turn, so the blend
                // source stays live. After the turn, the factor is 1 and the old state carries no
                // weight.
                CalculateVerticalMovement(ref _lastState);
                CalculateHorizontalOffset(ref _lastState);
            }

            // A factor of 0 at the start of a turn gives the old curve's position, and 1 gives the
            // new curve's.
            Vector3 scrollPosition = Vector3.Lerp(_lastState.ScrollPosition, _currentState.ScrollPosition, _turnCompletionFactor);
            float horizontalPosition = Mathf.Lerp(_lastState.HorizontalPosition, _currentState.HorizontalPosition, _turnCompletionFactor);

            DoRotation();

            // Rotation is applied first, so these local-space moves go back by CamDistance and
            // sideways along the new yaw.
            transform.position = scrollPosition;
            transform.Translate(Vector3.back * SelectedCameraSettings.CamDistance);
            transform.Translate(Vector3.right * horizontalPosition);
        }

        private void CalculateHorizontalOffset(ref CameraScrollState state, bool jumpToTarget = false)
        {
            // Sideways target: the player's offset from the curve, limited to plus or minus 4,
            // weighted and added to the base offset, then mirrored on right-facing curves. For
            // example, an offset of 6 with the defaults of 2 and 0.5 gives 2 + 4 × 0.5 = 4, which
            // becomes -4 when facing right.
            float playerOffset = state.Curve.GetHorizontalOffset(_player.transform.position);

            float clampedOffset = Mathf.Min(Mathf.Abs(playerOffset), 4) * Mathf.Sign(playerOffset);

            float value = SelectedCameraSettings.HorizontalOffset + clampedOffset * SelectedCameraSettings.HorizontalScrollWeight;
            value *= state.Curve.IsRightDirection ? -1 : 1;

            // The curve turns the remaining gap into a lerp rate, so the approach speed can depend
            // on how far off the camera is.
            float deltaSize = SelectedCameraSettings.HorizontalScrollSpeedCurve.Evaluate(Mathf.Abs(value - state.HorizontalPosition));


            if (jumpToTarget)
            {
                state.HorizontalPosition = value;
                return;
            }

            state.HorizontalPosition = Mathf.Lerp(state.HorizontalPosition, value, deltaSize * Time.deltaTime);
        }

        private void CalculateVerticalMovement(ref CameraScrollState state, bool reset = false)
        {
            // The gap between the player's logical position and the camera's is mapped to a speed
            // by ScrollSpeedCurve.
            float currentPlayerPos = state.Curve.GetLogicalPositionFloat(_player.position);
            float distanceDelta = currentPlayerPos - state.VerticalPosition;

            float scrollspeed = SelectedCameraSettings.ScrollSpeedCurve.Evaluate(distanceDelta);

            if (_doMove)
            {
                // Once moving, the speed never drops below the minimum, scaled by timeScale.
                scrollspeed = Mathf.Max(scrollspeed, SelectedCameraSettings.MinimumSpeed * Time.timeScale);
            }

            if (reset)
            {
                state.VerticalPosition = currentPlayerPos;
            }
            else
            {
                // Time.deltaTime is already scaled, so dividing by timeScale makes curve speeds
                // count per real second. The minimum floor then works out per game second. For
                // example, with a timeScale of 0.5, a frame of 0.01 and a minimum of 0.5, the move
                // is 0.25 × 0.01 / 0.5 = 0.005. Below a timeScale of 0.05, the divisor stays at
                // 0.05.
                state.VerticalPosition += (scrollspeed * Time.deltaTime / Mathf.Max(0.05f, Time.timeScale));
            }

            // The world scroll point sits ScrollPositionOffset ahead of the camera's logical
            // position on the curve.
            state.ScrollPosition = state.Curve.GetWorldPosition(state.VerticalPosition + SelectedCameraSettings.ScrollPositionOffset);
        }

        public void Turn(Curve curve)
        {
            // Curves facing the same way need no turn, and the current state keeps its old curve.
            if (_currentState.Curve.IsRightDirection == curve.IsRightDirection)
                return;

            // The struct assignment copies, so the last state snapshots the old curve before the
            // current state switches.
            _lastState = _currentState;
            _currentState.Curve = curve;

            CalculateHorizontalOffset(ref _currentState, true);
            // The new curve's state snaps to the player so the blend has a settled target.
            CalculateVerticalMovement(ref _currentState, true);

            IsTurning = true;
            _turnCompletionFactor = 0f;

            int lerpAmount = curve.IsRightDirection ? 1 : 0;
            // Both tweens take one second and use SetUpdate(true), so they run independently of
            // timeScale. IsTurning clears when the rotation tween completes.
            DOTween.To(() => _rotationNormalized, (value) => _rotationNormalized = value, lerpAmount, 1f)
                .SetEase(SelectedCameraSettings.RotationEasingCurve)
                .OnComplete(() => { IsTurning = false; })
                .SetUpdate(true);

            DOTween.To(() => _turnCompletionFactor, (value) => _turnCompletionFactor = value, 1f, 1f)
                .SetEase(SelectedCameraSettings.RotationEasingCurve)
                .SetUpdate(true);
        }

        /// <summary>
        /// A value type, so assignment copies it and the ref parameters edit the stored field in
        /// place.
        /// </summary>
        private struct CameraScrollState
        {
            public float HorizontalPosition;
            public Vector3 ScrollPosition;
            public float VerticalPosition;
            public Curve Curve;
        }
        /// <summary>
        /// Starts at 1 so that, outside a turn, the blend uses only the current state.
        /// </summary>
        private float _turnCompletionFactor = 1f;

        public bool IsTurning { get; private set; }

        /// <summary>
        /// Projects a viewport corner onto the y = 0 ground plane and converts the hit into a
        /// logical position on the given curve. For the top, this uses (1,1) on right-facing curves
        /// and (0,1) otherwise. For the bottom, it uses (0,0) on right-facing curves and (1,0)
        /// otherwise.
        /// </summary>
        public float GetLogicalPositionForCurve(Curve curve, bool topBosition)
        {
            Vector2 anchor;

            if (topBosition)
                anchor = curve.IsRightDirection ? Vector2.one : Vector2.up;
            else
                anchor = curve.IsRightDirection ? Vector2.zero : Vector2.right;

            Plane plane = new Plane(Vector3.up, Vector3.zero);

            Ray ray = _camera.ViewportPointToRay(anchor);

            float distance;
            if (plane.Raycast(ray, out distance))
            {
                Vector3 point = ray.GetPoint(distance);
                return curve.GetLogicalPositionFloat(point);
            }
            else
            {
                // Plane.Raycast fails for rays that are parallel to the ground or point away from
                // it, and those give 0.
                return 0;
            }
        }

        public void DisableCam()
        {
            // Camera and audio listener are switched together, so a disabled view is also silent.
            _camera.enabled = false;
            AudioManager.Instance.SetListenerActive(false);
        }
        public void EnableCam()
        {
            _camera.enabled = true;
            AudioManager.Instance.SetListenerActive(true);
        }
    }
}
