/*
 * A section placed after a curve, with a random length taken from a serialized range. When it is
 * created, its end is recorded as the last vertical section position. If the scheduled powerup
 * falls inside the section, it is placed on a matching free player path point and the powerup
 * schedule moves on. IsCompatible rejects placements where the start and either length bound fall
 * on different sides of a park biome border.
 */
using System.Collections.Generic;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.PowerUp;
using _WildCity.Procedual.GraphicsSections;
using AdvancedInspector;
using THUtils;
using Unitilities.Tuples;
using UnityEngine;
using UnityEngine.Serialization;

namespace _WildCity.Procedual
{
	[CodeOnly]
	public abstract class AfterCurveSection : Section
	{
		private int _length;

		public override int Length
		{
			get { return _length; }
		}

		[FormerlySerializedAs("LengthRange")]
		[SerializeField]
		[RangeValue(1, 50)]
		AdvancedInspector.RangeInt _lengthRange = new AdvancedInspector.RangeInt(1, 5);

		protected override AdvancedInspector.RangeInt LengthRange
		{
			get { return _lengthRange; }
		}

		protected internal override void OnCreateSection()
		{
			// The length is fixed once per creation, and Length returns it from then on.
			_length = LengthRange.RandomBetween(true);
			// Measures DistanceToVerticalSection from the end of this section, not its start.
			SectionMap.ContinuousParameters.LastVerticalSectionPosition = LogicalStartPosition + Length;
			CheckPowerupSpawn();
		}

		void CheckPowerupSpawn()
		{
			ContinuousParameters parameters = SectionMap.ContinuousParameters;
			// Only runs when the scheduled powerup lies at or before this section's end.
			if (parameters.NextPowerupLogicalPosition <= LogicalStartPosition + Length)
			{
				// y is the row inside the section. Example: start 100 and powerup at 103 give y 3,
				// which is compared with path points at Y 3. If several points match, the last one
				// wins.
				int y = parameters.NextPowerupLogicalPosition - LogicalStartPosition;
				Point? freePlayerPathPoint = null;

				List<Point> freePlayerPath = GetFreePlayerPath();
				for (int i = 0; i < freePlayerPath.Count; i++)
				{
					if (y == freePlayerPath[i].Y)
						freePlayerPathPoint = freePlayerPath[i];
				}
				PowerupType powerupType = Singleton<PowerupManager>.Instance.GetAfterCurveSectionPowerup(parameters.NextPowerup);
				// With no free path point on that row, no powerup is spawned, but the schedule
				// below still moves to the next powerup.
				if (freePlayerPathPoint != null)
					Singleton<PowerupManager>.Instance.RegisterPowerupSpawn(GetWorldPosition(freePlayerPathPoint.Value), powerupType);

				Tuple2<int, PowerupType> nextPowerup = Singleton<MapManager>.Instance.SectionMap.PowerupMap.GetNextPowerup();
				if (nextPowerup != null)
				{
					parameters.NextPowerupLogicalPosition = nextPowerup.first;
					parameters.NextPowerup = nextPowerup.second;
				}
				else
				{
					// When no powerups are left, the next position is set far beyond any reachable
					// position, so the check above no longer passes.
					parameters.NextPowerupLogicalPosition = 100000000;
					parameters.NextPowerup = PowerupType.BirdCall;
				}
			}
		}


		public override bool IsCompatible(ContinuousParameters parameters)
		{
			if (!base.IsCompatible(parameters))
				return false;
			// XOR: true when exactly one of the two positions is in a park. This means the section
			// would cross a park border at its minimum length.
			if ((GetBiome(parameters.LogicalPosition).BiomeType == BiomeType.Park) ^ (GetBiome(parameters.LogicalPosition + LengthRange.min).BiomeType == BiomeType.Park))
				return false;
			if ((GetBiome(parameters.LogicalPosition).BiomeType == BiomeType.Park) ^ (GetBiome(parameters.LogicalPosition + LengthRange.max).BiomeType == BiomeType.Park))
				return false;
			return true;
		}

		GraphicsSections.BiomeHolder GetBiome(int logicalPosition)
		{
			return ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(logicalPosition);

		}
	}
}
