/*
 * Once the level is generated, each physics step turns the camera's top and bottom view edges into
 * integer logical row positions and reports them through the public actions. It also raises
 * TrySpawnRow once for each new row up to three beyond the top. For the top edge, the curve comes
 * from GetCurrentCurve, which switches to the next curve once its origin falls behind the previous
 * top position. The bottom edge is skipped during camera turns. The object destroys itself when no
 * MapManager exists.
 */
using System;
using System.Linq;
using THUtils;
using UnityEngine;
using _WildCity.Map;
using _WildCity.Procedual;

namespace _WildCity
{
    public class CameraNotifier : SingletonAutoInstance<CameraNotifier>
    {
        /// <summary>
        /// This holds the unrounded top position from the previous step, which GetCurrentCurve
        /// compares against.
        /// </summary>
        private float lastSpawnPosition;

        public Action<int, Curve> CameraTopPositionChanged;
        public Action<int, Curve> CameraBottomPositionChanged;
        public Action<int, Curve> TrySpawnRow;

        private static Plane _zeroPlane = new Plane(Vector3.up, 0);

        private Curve _spawnCurve;
        private Curve _unspawnCurve;
        private int _currentBottomLogicalPosition;
        private int _currentTopLogicalPosition;
        /// <summary>
        /// Starts below zero, so the first step raises a run of rows. For example, a top of 5
        /// raises rows -19 through 8, which is 28 calls.
        /// </summary>
        private int _logicalSpawnPosition = -20;
        private int _logicalUnspawnPosition = -20;

        public int CurrentBottomLogicalPosition
        {
            get
            {
                return _currentBottomLogicalPosition;
            }
        }

        public int CurrentTopLogicalPosition
        {
            get
            {
                return _currentTopLogicalPosition;
            }
        }

        private Curve GetCurrentCurve()
        {
            var curves = MapManager.Instance.CurveMap.Curves;

            int index = curves.IndexOf(CameraController.Instance.CurrentCurve);
            // The last curve has no successor, so it is returned as is.
            if (index >= curves.Count - 1)
            {
                return curves.Last();
            }

            Curve current = CameraController.Instance.CurrentCurve;
            Curve nextCurve = curves[index + 1];

            // The next curve's origin, measured along the current curve, lies below the previous
            // top edge. This means the view's top has passed the corner, so rows are taken from
            // the next curve.
            if (current.GetLogicalPosition(nextCurve.Origin) < lastSpawnPosition)
            {
                return nextCurve;
            }

            return CameraController.Instance.CurrentCurve;
        }

        private void FixedUpdate()
        {
            if (MapManager.Instance == null)
            {
                Destroy(gameObject);
                return;
            }

            if (!MapManager.Instance.LevelGenerationDone || CameraController.Instance.CurrentCurve == null)
                return;

            // Top tracking and row spawning both depend on this action having a subscriber.
            if (CameraTopPositionChanged != null)
            {
                var cameraLogicalPos = CameraController.Instance.GetLogicalPositionForCurve(GetCurrentCurve(), true);
                // Rounding up includes a row that is only partly visible at the top.
                _currentTopLogicalPosition = Mathf.CeilToInt(cameraLogicalPos);

                CameraTopPositionChanged(_currentTopLogicalPosition, GetCurrentCurve());
                SpawnRows(_currentTopLogicalPosition, GetCurrentCurve());
                // Updated only after the three GetCurrentCurve calls, so each of them uses the
                // previous step's value.
                lastSpawnPosition = cameraLogicalPos;
            }

            // During a turn, the bottom position keeps its last value.
            if (CameraController.Instance.IsTurning)
                return;

            if (CameraBottomPositionChanged != null)
            {
                var cameraLogicalPos = CameraController.Instance.GetLogicalPositionForCurve(CameraController.Instance.CurrentCurve, false);
                // The extra -1 keeps one row below the edge. For example, 3.4 becomes floor(2.4) =
                // 2.
                _currentBottomLogicalPosition = Mathf.FloorToInt(cameraLogicalPos - 1);

                CameraBottomPositionChanged(_currentBottomLogicalPosition, CameraController.Instance.CurrentCurve);
            }
        }

        private void SpawnRows(int newSpawnPosition, Curve orientation)
        {
            _spawnCurve = orientation;
            while (_logicalSpawnPosition < newSpawnPosition + 3)
            {
                _logicalSpawnPosition++;

                if (TrySpawnRow != null)
                {
                    TrySpawnRow(_logicalSpawnPosition, orientation);
                }
            }
        }
    }
}
