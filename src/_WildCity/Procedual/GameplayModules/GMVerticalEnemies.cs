/*
 * Abstract gameplay module that places vertically moving enemy spawners in random columns of a
 * section. Generate asks GetPossibleXPositions for candidate columns and picks up to Amount of
 * them. For each column it chooses an entry at the top or the bottom and builds an
 * EnemySpawnerSingle from values taken between the _easy and _hard parameter sets. It adds the
 * spawner to the section, then lets the subclass add visuals through AddSpawn. Subclasses decide
 * whether sidewalk columns count and whether the path reaches back to the last curve.
 */
namespace _WildCity.Procedual.GameplayModules
{
	using System.Collections.Generic;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using _WildCity.Procedual.Sections.Gameplay;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public abstract class GMVerticalEnemies : GameplayModule<GMVerticalEnemies.ParametersVerticalEnemies>
	{
		[System.Serializable]
		public class ParametersVerticalEnemies : Parameters
		{
			[RangeValue(0, 10)]
			public RangeFloat SpeedMultiplier = new RangeFloat(1, 1.5f);
			[RangeValue(0, 20)]
			public RangeFloat SpawnTime = new RangeFloat(3, 6);
			[RangeValue(0, 20)]
			public RangeFloat InitialSpawnDelay = new RangeFloat(0, 1);
			public float PreSpawnTriggerTime;
		}

		[SerializeField]
		protected MovingSpawnGroup _spawnGroup;

		[SerializeField]
		protected SpawnFromVertical _spawnFrom;

		[SerializeField, RangeValue(1, 30)]
		protected int _spawnDistanceFromSection = 10;

		protected abstract bool SpawnAlsoOnSidewalk { get; }

		protected abstract bool IsAfterCurve { get; }

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			List<int> xPositions = GetPossibleXPositions(sectionPlacement);
			// The count is clamped to the available columns, so Amount 5 with 3 candidate columns
			// places 3 spawners.
			int amount = Mathf.Min(DGetRandom(_easy.Amount, _hard.Amount), xPositions.Count);
			List<int> columns = xPositions.GetRandomAmount(amount);

			// Enemies start _spawnDistanceFromSection rows beyond either end of the section. After
			// a curve, the bottom end is set back by the distance to the last curve instead.
			// Example: Length 4, distance 10, no curve gives topY 14, bottomY -10 and pathLength
			// 24.
			int topY = sectionPlacement.Length + _spawnDistanceFromSection;
			int bottomY = IsAfterCurve ? -_distanceToLastCurve : -_spawnDistanceFromSection;
			int pathLength = topY - bottomY;

			for (int i = 0; i < columns.Count; i++)
			{
				SpawnFromVertical spawnFrom = _spawnFrom;
				// With Both, each column draws its own side with equal chance, so one section can
				// mix top and bottom entries.
				if (spawnFrom == SpawnFromVertical.Both)
				{
					spawnFrom = RandomE.Chance(0.5f) ? SpawnFromVertical.Top : SpawnFromVertical.Bottom;
				}

				Point point;
				float dir;
				RangeInt spawnDistance;
				// Top entries head 270 with a zero spawn distance range. Bottom entries head 90
				// with a spawn distance range of 0 to pathLength.
				if (spawnFrom == SpawnFromVertical.Top)
				{
					point = new Point(columns[i], topY);
					dir = 270;
					spawnDistance = new RangeInt(0, 0);
				}
				else
				{
					point = new Point(columns[i], bottomY);
					dir = 90;
					spawnDistance = new RangeInt(0, pathLength);
				}

				EnemySpawnerSingle spawner = new EnemySpawnerSingle();
				spawner.Group = _spawnGroup;
				// The section-relative angle is converted to a world angle before it reaches the
				// spawner.
				spawner.Init(
					sectionPlacement.ConvertRelativeToAbsoluteDirection(dir),
					sectionPlacement.SectionDirection,
					DGetRange(_easy.SpawnTime, _hard.SpawnTime),
					pathLength,
					DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
					false,
					DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier),
					spawnDistance,
					false,
					DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime)
				);
				sectionPlacement.AddGameplayElement(point, spawner);

				// AddSpawn runs after the spawner is registered and receives the resolved side,
				// never Both.
				AddSpawn(point, spawnFrom, sectionPlacement);
			}
		}

		protected abstract void AddSpawn(Point point, SpawnFromVertical spawnFrom, ISectionPlacement sectionPlacement);

		protected virtual List<int> GetPossibleXPositions(ISectionPlacement sectionPlacement)
		{
			List<int> positions = new List<int>();
			// Columns run from -StreetWidth/2 up to but excluding StreetWidth/2, so width 6 gives
			// -3 to 2, six columns.
			for (int x = -_streetLayout.StreetWidth / 2; x < _streetLayout.StreetWidth / 2; x++)
			{
				if (SpawnAlsoOnSidewalk || !sectionPlacement.IsLocalXPositionSidewalk(x))
				{
					positions.Add(x);
				}
			}

			return positions;
		}

		protected enum SpawnFromVertical
		{
			Both,

			Top,

			Bottom
		}
	}
}
