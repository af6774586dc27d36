/*
 * Runs the bird-call powerup, which carries the player along a list of waypoints to a stopping
 * section further down the map instead of counting down a timer. OnStart walks the section list,
 * adds a turn waypoint for each curve section ahead and ends at a blocker-fill or end section,
 * then hands the list to the player. The target and total distance kept here drive Progress.
 * FindNearestStop rebuilds a shorter route for the active bird call, and Finished ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using AdvancedInspector;
using THUtils;
using UnityEngine;
using Moves = _WildCity.PowerUp.BirdCallMoves;

namespace _WildCity.PowerUp
{
    class BirdCallPowerup : PowerupBase
    {
        [SerializeField]
        private AudioClip _startSound;

        private float _totalDistance;
        private Vector3 _targetPos;

        public override PowerupType Type { get { return PowerupType.BirdCall; } }

        public override void Init(Action onFinishedCallback)
        {
            this.Duration = int.MaxValue;
            base.Init(onFinishedCallback);
        }

        public override float TimeLeft
        {
            get { return 0; }
        }

        protected override void OnStart()
        {
            Singleton<AudioManager>.Instance.PlayEffect(_startSound);

            var sections = Singleton<MapManager>.Instance.SectionMap.Sections;

            List<Moves> moves = new List<Moves>();
            Section firstFreeSection = null;
            for (int i = 0; i < sections.Count; i++)
            {
                var section = sections[i];
                // Only curve sections starting at or past the player become waypoints. The point
                // at column 0, row StreetWidth / 2 - 1 is turned into a world position and tagged
                // to switch to that curve when reached.
                if (section.LogicalStartPosition >= Singleton<Player>.Instance.LogicalPosition)
                {
                    var curve = section as CurveSection;

                    if (curve != null)
                    {
                        var v = new Moves(curve.GetWorldPosition(new Point(0, curve.StreetWidth / 2 - 1)).AsVector3);
                        v.SetCurve(section.CurrentCurve);
                        moves.Add(v);
                    }
                }

                // This check also runs for sections behind the player, so firstFreeSection ends up
                // as the latest blocker-fill or end section seen before the loop stops.
                if (section is BlockerFillSection
                    || section is EndSection)
                {
                    firstFreeSection = section;
                    var blockerPos = GetValueForPowerupLevel();

                    // The stop must start at least the level value past the player, capped at the
                    // last logical position. For example, player at 100, value 40 and level length
                    // 500 give 140, so a blocker at 120 is passed and one at 150 is taken.
                    if (section.LogicalStartPosition >= Mathf.Min(Singleton<Player>.Instance.LogicalPosition + blockerPos, Singleton<MapManager>.Instance.LevelLength - 1))
                    {
                        AddMove(section, moves);
                        break;
                    }
                }
            }

            // This is reached only when the loop never broke and no curve lay ahead, so the route
            // falls back to the last blocker-fill or end section seen.
            if (moves.Count == 0)
            {
                AddMove(firstFreeSection, moves);
            }

            // The final waypoint's ground position; _totalDistance measured to it is the
            // denominator of Progress.
            _targetPos = moves[moves.Count - 1].Target;
            _targetPos.y = 0;
            _totalDistance = Vector3.Distance(Player.Instance.transform.position, _targetPos);
            Player.Instance.BirdCallMove(moves);
        }

        /// <summary>
        /// Appends the stop waypoint for a section. When it would be the first move and the section
        /// lies on a different curve than the camera, a waypoint at the player's current position
        /// is inserted first, so the player switches curves before heading off.
        /// </summary>
        private static void AddMove(Section section, List<Moves> moves)
        {
            if (moves.Count == 0 && section.CurrentCurve != CameraController.Instance.CurrentCurve)
            {
                var m = new Moves(Player.Instance.transform.position);
                moves.Add(m);
                m.TurnCurveOnReached = section.CurrentCurve;
            }
            if (section is EndSection)
            {
                var path = section.GetFreePlayerPath();
                // For an end section the second-to-last free path point is used, so that path
                // needs at least two points.
                var worldPos = section.GetWorldPosition(path[path.Count - 2]);
                moves.Add(new Moves(worldPos.AsVector3));
            }
            else
            {
                var worldPos = section.GetWorldPosition(section.LastFreePlayerPathPoint);
                moves.Add(new Moves(worldPos.AsVector3));
            }
        }

        public override float Progress
        {
            // Reads 0 at the start point and 1 at the target; for example, a total of 50 with 20
            // left gives 0.6.
            get { return 1 - (Vector3.Distance(Player.Instance.transform.position, _targetPos) / _totalDistance); }
        }

        /// <summary>
        /// Returns null when the active powerup is not a bird call, otherwise a fresh route.
        /// </summary>
        public static List<Moves> FindNearestStop()
        {
            var birdcall = Singleton<PowerupManager>.Instance.ActivePowerup as BirdCallPowerup;
            return birdcall == null ? null : birdcall.FindNearestStopInternal();
        }

        /// <summary>
        /// Works like OnStart, but the window starts 5 units behind the player and the stop is the
        /// first blocker-fill or end section starting at or past the player, with no level
        /// distance. _targetPos moves to the new stop while _totalDistance keeps its OnStart value.
        /// </summary>
        private List<Moves> FindNearestStopInternal()
        {
            var sections = Singleton<MapManager>.Instance.SectionMap.Sections;

            List<Moves> moves = new List<Moves>();
            Section firstFreeSection = null;
            for (int i = 0; i < sections.Count; i++)
            {
                var section = sections[i];
                if (section.LogicalStartPosition >= Singleton<Player>.Instance.LogicalPosition - 5)
                {
                    var curve = section as CurveSection;

                    if (curve != null)
                    {
                        var v = new Moves(curve.GetWorldPosition(new Point(0, curve.StreetWidth / 2 - 1)).AsVector3);
                        v.SetCurve(section.CurrentCurve);
                        moves.Add(v);
                    }

                    if (section is BlockerFillSection
                        || section is EndSection)
                    {
                        firstFreeSection = section;

                        if (section.LogicalStartPosition >= Singleton<Player>.Instance.LogicalPosition)
                        {
                            AddMove(section, moves);
                            break;
                        }
                    }
                }
            }

            if (moves.Count == 0)
            {
                AddMove(firstFreeSection, moves);
            }

            _targetPos = moves[moves.Count - 1].Target;
            _targetPos.y = 0;

            return moves;
        }

        /// <summary>
        /// Ends through End rather than Cancel, so the end clip plays as for an uncanceled powerup.
        /// </summary>
        public static void Finished()
        {
            var birdcall = Singleton<PowerupManager>.Instance.ActivePowerup as BirdCallPowerup;
            if (birdcall != null)
            {
                birdcall.End();
            }
        }

        /// <summary>
        /// Left empty, so the base countdown never runs and this powerup ends only through Finished
        /// or Cancel.
        /// </summary>
        public override void DoUpdate()
        {
        }
    }

    public class BirdCallMoves
    {
        public Vector3 Target;
        public Curve TurnCurveOnReached;

        public BirdCallMoves(Vector3 target)
        {
            Target = target;
            // Every waypoint's height is forced to 3 whatever position is given.
            Target.y = 3;
        }

        public void SetCurve(Curve curve)
        {
            this.TurnCurveOnReached = curve;
        }
    }
}
