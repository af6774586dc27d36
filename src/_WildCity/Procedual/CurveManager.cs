/*
 * CurveManager decides, at each step, whether a CurveSection is added. It must be initialized with
 * the level parameters before CheckCurve or GetDistanceToNextCurve is used. CurveMap keeps the
 * curves in the order they were added, links each one to the one before, and publishes itself in
 * the static Instance. Each Curve maps between world grid points and logical positions along its
 * own axis. It also tests whether a point lies in its strip of the street.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections;
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Procedual
{
	public static class CurveManager
	{
		const int MinDistanceToBiomeSwitch = 15;
		static ProcedualLevelParameters _levalParameters;

		/// <summary>
		/// Used as the distance to the next curve to mean "no further curve in this level".
		/// </summary>
		const int BigNumber = 200000;

		public static void Initialize(ProcedualLevelParameters parameters)
		{
			_levalParameters = parameters;
			ContinuousParameters continuousParameters = SectionMap.ContinuousParameters;

			if (parameters.LevelHasCurves)
				continuousParameters.DistanceToNextCurve = GetDistanceToNextCurve();
			else
				continuousParameters.DistanceToNextCurve = BigNumber;
		}



		/// <summary>
		/// The checks run in this order: the curve is not yet due, the level end is too close, or a
		/// biome switch is too close. A curve is spawned only when none of them applies.
		/// </summary>
		public static bool CheckCurve(ProcedualLevelParameters parameters, SectionMap map)
		{
			if (!parameters.LevelHasCurves)
				return false;
			ContinuousParameters continuousParameters = SectionMap.ContinuousParameters;

			// Before the curve is due, the previous section is recorded as not a curve.
			if (continuousParameters.DistanceToNextCurve > 0)
			{
				// not yet
				DontSpawnCurve();
				return false;
			}
			if (continuousParameters.DistanceToLevelEnd < MinDistanceToBiomeSwitch)
			{
				// dont spawn curve; set distance to far enough distance 
				DontSpawnCurve();
				continuousParameters.DistanceToNextCurve = BigNumber;
				return false;
			}
			
			int distanceToBiomeSwitch = ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetDistanceToClosestBiomeSwitch(continuousParameters.LogicalPosition);
			if (distanceToBiomeSwitch < MinDistanceToBiomeSwitch)
			{
				DontSpawnCurve();
				// Postpones by the shortfall. Example: a switch 6 away gives 15 − 6 = 9 more units
				// before the next try.
				continuousParameters.DistanceToNextCurve = MinDistanceToBiomeSwitch - distanceToBiomeSwitch;
				return false;
			}
			SpawnCurve(map);
			return true;
		}

		private static void SpawnCurve(SectionMap map)
		{
			map.AddSection(ScriptableObject.CreateInstance<CurveSection>());
			SectionMap.ContinuousParameters.LastSectionWasCurve = true;
			SectionMap.ContinuousParameters.NoMoreHorizontalLanes = false;
		}

		private static void DontSpawnCurve()
		{
			SectionMap.ContinuousParameters.LastSectionWasCurve = false;
		}

		public static int GetDistanceToNextCurve()
		{
			ContinuousParameters parameters = SectionMap.ContinuousParameters;
			// Reseeds Unity's global Random from the seed plus the position, so the same level and
			// position always give the same distance. It also resets the sequence for any later
			// Random users.
			UnityEngine.Random.seed = _levalParameters.Seed + parameters.LogicalPosition;
			int newDistance = DifficultyManager.CurveDistance.RandomBetween();

			// If the curve would land beyond the level end, no further curve is scheduled.
			if (parameters.LogicalPosition + newDistance > DifficultyManager.LevelLength)
				return BigNumber;

			return newDistance;
		}
	}

	public class CurveMap
	{
		public static CurveMap Instance;
		public readonly List<Curve> Curves;

		public CurveMap(SectionDirection startDirection, int startWidth)
		{
			Curves = new List<Curve>();
			// The start curve's origin sits 1000 behind the world origin on the start axis, and
			// its logical start is −1000. So world 0 on that axis maps to logical 0. Example:
			// Right, world x 0 → 0 − (−1000) + (−1000) = 0.
			Point origin = startDirection == SectionDirection.Right ? new Point(-1000, 0) : new Point(0, -1000);
			int rotation = startDirection == SectionDirection.Right ? 90 : 0;

			Curve startCurve = new Curve(origin, -1000, startDirection, startWidth, ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(0));
			// Marking the start curve as a direction change gives GetBaseCurve and the
			// turning-only lookups a root to end on.
			startCurve.IsChangingDirection = true;
			AddCurve(startCurve);
			Singleton<Player>.Instance.SetStartDirection(rotation);
			Instance = this;
		}

		public Curve GetCurveForLogicalPosition(int logicalPosition, bool ignoreNonTurningCurves = true)
		{
			// Searches from the end. Curves are appended as generation goes forward, so this finds
			// the newest curve that has started at or before the position.
			return Curves.LastOrDefault(c => c.LogicalStartPosition <= logicalPosition && (!ignoreNonTurningCurves || c.IsChangingDirection));
		}

		public int GetLogicalPositionForStreetWorlPos(Point worldPos)
		{
			return GetCurveForWorldPosition(worldPos).GetLogicalPosition(worldPos);
		}

		public Curve GetCurveForWorldPosition(Point worldPos)
		{
			// Defaults to the last curve. A later matching curve overrides an earlier one, so the
			// last curve in the list whose area contains the point wins.
			Curve curve = Curves[Curves.Count - 1];
			for (int i = 0; i < Curves.Count; i++)
			{
				Curve current = Curves[i];
				if (current.IsOnOrBehindCurveArea(worldPos))
					curve = current;
			}
			return curve;
		}

		public void AddCurve(Curve curve)
		{
			if (Curves.Count > 0)
			{
				// A curve counts as a real turn only when its direction differs from the previous
				// curve.
				if (Curves[Curves.Count - 1].Direction != curve.Direction)
					curve.IsChangingDirection = true;
				curve.Previous = Curves[Curves.Count - 1];
			}

			Curves.Add(curve);
		}

		public Curve GetNextCurve(Curve curve, bool onlyChangingDirection = false)
		{
			// A curve that is not in the list gives −1, so the search then starts from the first
			// curve.
			int curveIndex = Curves.IndexOf(curve);
			for (int i = curveIndex + 1; i < Curves.Count; i++)
			{
				if (onlyChangingDirection && !Curves[i].IsChangingDirection)
					continue;
				return Curves[i];
			}
			return null;
		}

		public Curve GetLastCurve()
		{
			return Curves[Curves.Count - 1];
		}
	}

	public class Curve
	{
		public readonly Point Origin;
		public readonly int LogicalStartPosition;
		public readonly SectionDirection Direction;
		public readonly Ray DirectionAsRay;

		public Action OnBecomesActive;
		public readonly int Width;
		public bool IsChangingDirection;

		public GraphicsSections.BiomeHolder Biome;

		public Curve Previous = null;

		public Curve(Point origin, int logicalStartPosition, SectionDirection direction, int width, BiomeHolder biome)
		{
			LogicalStartPosition = logicalStartPosition;
			Direction = direction;
			Width = width;
			Origin = origin;
			DirectionAsRay = new Ray(Origin.AsVector3, IsRightDirection ? Vector3.right : Vector3.forward);
			Biome = biome;
		}

		public bool IsRightDirection { get { return Direction == SectionDirection.Right; } }


		public Curve GetBaseCurve()
		{
			// Walks back through Previous to the nearest curve that changes direction, or to the
			// first curve.
			if (IsChangingDirection)
				return this;
			if (Previous == null)
				return this;
			return Previous.GetBaseCurve();
		}

		public int GetLogicalPosition(Point worldPos)
		{
			int positionInCurve;
			// Example: a Right curve with origin (20,5) and logical start 100 maps world (27,9) to
			// 7 + 100 = 107.
			Point distrance = worldPos - Origin;
			if (IsRightDirection)
				positionInCurve = distrance.X;
			else
				positionInCurve = distrance.Y;
			positionInCurve += LogicalStartPosition;
			return positionInCurve;
		}

		public float GetLogicalPositionFloat(Vector3 worldPos)
		{
			float positionInCurve;
			Vector3 distrance = worldPos - Origin.AsVector3;
			if (IsRightDirection)
				positionInCurve = distrance.x;
			else
				positionInCurve = distrance.z;
			positionInCurve += LogicalStartPosition;
			return positionInCurve;
		}

		public Vector3 GetRelativePosition(Vector3 worldPos)
		{
			Vector3 result = worldPos;
			// For Right curves, x and z are swapped so that z runs along the curve. After the
			// origin is removed, z holds the logical position and x the sideways offset, matching
			// GetLogicalPositionFloat.
			if (IsRightDirection)
			{
				result.x = worldPos.z;
				result.z = worldPos.x;
			}
			result -= IsRightDirection ? new Point(Origin.Y, Origin.X).AsVector3 : Origin.AsVector3;
			result.z += LogicalStartPosition;

			return result;
		}

		public Vector3 GetWorldPosition(float logicalPosition)
		{
			// The inverse of GetLogicalPositionFloat: the logical offset becomes the distance
			// along DirectionAsRay from the origin.
			logicalPosition -= LogicalStartPosition;

			return DirectionAsRay.GetPoint(logicalPosition);
		}

		public float GetHorizontalOffset(Vector3 position)
		{
			if (IsRightDirection)
				return position.z - Origin.AsVector3.z;
			else
				return position.x - Origin.AsVector3.x;
		}

		public bool IsOnOrBehindCurveArea(Point worldPos)
		{
			Point relative = worldPos - Origin;
			Point origin = Origin;
			// For forward curves the axes are swapped, so X is always the distance along the curve
			// and Y the sideways offset.
			if (!IsRightDirection)
			{
				relative = new Point(relative.Y, relative.X);
				origin = new Point(Origin.Y, Origin.X);
			}

			if (relative.X < 0)
				return false;
			// Width/2 uses integer division. Example: width 7 accepts offsets from −3 to 3.
			if (relative.Y < -Width / 2)
				return false;
			if (relative.Y > Width / 2)
				return false;

			return true;
		}
	}
}
