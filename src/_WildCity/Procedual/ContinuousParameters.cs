/*
 * Holds the generation state carried from one section to the next: logical and world position,
 * direction, street width, and the positions of the last curve, river and vertical section. It
 * also holds the powerup schedule. The distance properties are all worked out from LogicalPosition
 * at the moment they are read.
 */
using _WildCity.Data;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Procedual
{
	public class ContinuousParameters
	{
		readonly ProcedualLevelParameters _levelParameters;

		public int LogicalPosition;
		public Point WorldPosition;
		public SectionDirection Direction;
		public int StreetWidth;
		public int LastRiverPosition { get; set; }
		/// <summary>
		/// Starts far behind the origin, so DistanceToLastCurve is large before the first curve.
		/// </summary>
		public int LastCurvePosition = -100000;
		public int LastVerticalSectionPosition { get; set; }
		public int NextHorizontalSectionPosition { get; set; }
		public bool NoMoreHorizontalLanes;
		public PowerupType NextPowerup;
		public int NextPowerupLogicalPosition;
		int _nextCurvePosition;

		public ContinuousParameters(ProcedualLevelParameters levelParameters)
		{
			_levelParameters = levelParameters;
		}


		public int DistanceToNextCurve
		{
			get { return _nextCurvePosition - LogicalPosition; }
			// Stores an absolute position and never brings a pending curve closer. Example:
			// position 50 with the curve at 80 (distance 30); setting 10 keeps 80, while setting
			// 40 gives 90.
			set { _nextCurvePosition = Mathf.Max(DistanceToNextCurve, value) + LogicalPosition; }
		}
		/// <summary>
		/// Goes negative once the position passes DifficultyManager.LevelLength.
		/// </summary>
		public int DistanceToLevelEnd { get { return DifficultyManager.LevelLength - LogicalPosition; } }
		public int DistanceToLastCurve { get { return Mathf.Abs(LastCurvePosition - LogicalPosition); } }
		public bool LastSectionWasCurve { get; set; }

		public int DistanceToClosestCurve { get { return Mathf.Min(DistanceToNextCurve, DistanceToLastCurve); } }

		public int DistanceToRiver { get { return LogicalPosition - LastRiverPosition; } }

		public int DistanceToVerticalSection { get { return LogicalPosition - LastVerticalSectionPosition; } }

		public bool EmptyLevel { get; set; }
		public int LastPlayerPathPosition { get; set; }
		public int LevelLengthLeft { get; set; }

		public bool DistanceToNextChillSection { get; set; }
	}
}
