/*
 * Gameplay module that places hordes, each a block of adjacent rows whose enemies cross the street
 * together from one side. Generate draws a horde count. For each horde it picks a random block of
 * consecutive rows that overlaps no earlier horde, and stops once a block no longer fits.
 * PlaceHorde then builds one EnemySpawnerHorde for the whole block. It draws a trail mesh on each
 * lane, or one crossing visual across all lanes.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using UnityEngine;

	[System.Serializable]
	public class GMHorizontalHorde : GameplayModule<GMHorizontalHorde.ParametersHorde>
	{
		[System.Serializable]
		public class ParametersHorde : Parameters
		{
			[RangeValue(1, 10)]
			public RangeInt Lanes = new RangeInt(2, 3);
			[RangeValue(1, 20)]
			public RangeInt HordeLength = new RangeInt(3, 6);
			[RangeValue(0, 10)]
			public RangeFloat SpeedMultiplier = new RangeFloat(1, 1.5f);
			[RangeValue(0, 30)]
			public RangeFloat SpawnTime = new RangeFloat(6, 10);
			[RangeValue(0, 20)]
			public RangeFloat InitialSpawnDelay = new RangeFloat(0, 2);
			public float PreSpawnTriggerTime;
		}

		[SerializeField]
		private MovingSpawnGroup _spawnGroup;

		[SerializeField]
		private MovingEnemyBase _audioEnemyPrefab;

		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		[SerializeField, RangeValue(-100, 100)]
		private RangeInt _spawnDistance = new RangeInt(-10, 1);

		private int _spawnDistanceFromStreet = 10;

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			int hordeCount = DGetRandom(_easy.Amount, _hard.Amount);
			List<int> usedLines = new List<int>();

			for (int h = 0; h < hordeCount; h++)
			{
				// The lane count is clamped to 1 through Length, so a block always fits in an
				// empty section.
				int lanes = Mathf.Clamp(DGetRandom(_easy.Lanes, _hard.Lanes), 1, sectionPlacement.Length);
				List<int> possibleStarts = new List<int>();
				// A start is valid when none of its rows is already used. Example: Length 8, an
				// earlier horde on rows 2 to 4, and 3 lanes leaves only start 5.
				for (int start = 0; start + lanes <= sectionPlacement.Length; start++)
				{
					if (!usedLines.Exists(line => line >= start && line < start + lanes))
					{
						possibleStarts.Add(start);
					}
				}

				if (possibleStarts.Count == 0)
				{
					// Placing stops at the first horde that cannot fit, so fewer hordes than drawn
					// may appear.
					break;
				}

				int firstLine = possibleStarts.GetRandom();
				for (int i = 0; i < lanes; i++)
				{
					usedLines.Add(firstLine + i);
				}

				PlaceHorde(firstLine, lanes, sectionPlacement);
			}
		}

		private void PlaceHorde(int firstLine, int lanes, ISectionPlacement sectionPlacement)
		{
			bool spawnFromLeft = RandomE.Chance(0.5f);
			// A single spawn point on the first row of the block serves every lane.
			Point point = new Point(spawnFromLeft ? -_spawnDistanceFromStreet : _spawnDistanceFromStreet, firstLine);
			float dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(spawnFromLeft ? 180 : 0);
			RangeInt hordeLength = DGetRange(_easy.HordeLength, _hard.HordeLength);

			// the horde's rows run along x where the street runs along x (SectionDirection.Right)
			SectionDirection hordeDirection = sectionPlacement.SectionDirection == SectionDirection.Right
				? SectionDirection.Horizontal
				: sectionPlacement.SectionDirection;

			EnemySpawnerHorde spawner = new EnemySpawnerHorde();
			spawner.Group = _spawnGroup;
			// Path length adds the largest horde length to the street width plus both margins, so
			// width 6, margin 10 and max length 6 give 32. The spawn distance maximum is widened
			// by lanes-1.
			spawner.Init(
				dir,
				hordeDirection,
				DGetRange(_easy.SpawnTime, _hard.SpawnTime),
				_streetLayout.StreetWidth + _spawnDistanceFromStreet * 2 + hordeLength.max,
				DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
				false,
				DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier),
				new RangeInt(_spawnDistance.min, _spawnDistance.max + lanes - 1),
				lanes,
				hordeLength,
				spawnFromLeft,
				false,
				DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime),
				_audioEnemyPrefab
			);
			sectionPlacement.AddGameplayElement(point, spawner);

			if (_trailMesh != null)
			{
				// Each lane gets a trail mesh spanning the total level width from its left edge,
				// rotated 180.
				for (int i = 0; i < lanes; i++)
				{
					sectionPlacement.AddGraphicsElement(
						new Point(LevelGenerator.TotalLevelWidth.min, firstLine + i),
						_trailMesh.GetMesh(LevelGenerator.TotalLevelWidth.max - LevelGenerator.TotalLevelWidth.min),
						Direction.D180
					);
				}
			}
			else
			{
				// Without a trail mesh, one crossing visual starting at the first row covers all
				// lanes.
				SpecialVisuals.SpawnCrossingStreet(new Point(0, firstLine), sectionPlacement, lanes);
			}
		}
	}
}
