/*
 * Gameplay module that fills random rows of a section with lanes of enemies crossing the street
 * sideways. Generate takes sorted rows from GetLines and picks a side for each lane, limiting runs
 * of adjacent lanes that share a direction. It hands each lane to PlaceLane. PlaceLane builds a
 * single or convoy spawner just outside the street, registers it, records the spawn point and
 * calls AddSpawn for visuals. Subclasses override GetLines, AddSpawn or Generate and reuse
 * PlaceLane.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMHorizontalEnemies : GameplayModule<GMHorizontalEnemies.ParametersHorizontalEnemies>
	{
		[System.Serializable]
		public class ParametersHorizontalEnemies : Parameters
		{
			[RangeValue(0, 10)]
			public RangeFloat SpeedMultiplier = new RangeFloat(1, 1.5f);
			[RangeValue(0, 20)]
			public RangeFloat SpawnTime = new RangeFloat(2, 4);
			[RangeValue(0, 20)]
			public RangeFloat InitialSpawnDelay = new RangeFloat(0, 1);
			[RangeValue(0, 20)]
			public RangeFloat PauseTime = new RangeFloat(2, 4);
			public float PreSpawnTriggerTime;
			public float GapLength = 1;
			public bool UseConvoySpawner;
			[RangeValue(1, 10)]
			public RangeInt SpawnAmount = new RangeInt(1, 3);
		}

		[SerializeField]
		protected MovingSpawnGroup _spawnGroup;

		[SerializeField]
		protected SpawnFrom _spawnFrom;

		[SerializeField, RangeValue(-100, 100)]
		protected RangeInt _spawnDistance = new RangeInt(-10, 1);

		/// <summary>
		/// Every point placed by PlaceLane is appended here.
		/// </summary>
		protected List<Point> _spawnPoints = new List<Point>();

		protected int _spawnDistanceFromStreet = 10;

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			List<int> lines = GetLines(sectionPlacement);

			// Starting from int.MinValue means the first lane is never treated as adjacent to a
			// previous one.
			int lastLine = int.MinValue;
			SpawnFrom lastSpawnFrom = SpawnFrom.Both;
			int sameDirectionCount = 0;

			for (int i = 0; i < lines.Count; i++)
			{
				bool inARow = lines[i] - lastLine == 1;
				SpawnFrom spawnFrom = _spawnFrom;

				if (spawnFrom == SpawnFrom.Both)
				{
					// Only the Both setting is randomised; a fixed side sends every lane the same
					// way, with no run limit.
					spawnFrom = RandomE.Chance(0.5f) ? SpawnFrom.Right : SpawnFrom.Left;

					//never three neighbouring lanes in the same direction
					if (inARow && sameDirectionCount >= 2 && spawnFrom == lastSpawnFrom)
					{
						spawnFrom = spawnFrom == SpawnFrom.Left ? SpawnFrom.Right : SpawnFrom.Left;
					}
				}

				// Counts adjacent lanes in a row with this direction; a gap or a change of side
				// resets it to 1. Example: rows 3, 4, 5 drawn Left, Left, Left give counts 1 and
				// 2, then the third lane flips to Right and the count becomes 1.
				sameDirectionCount = inARow && spawnFrom == lastSpawnFrom ? sameDirectionCount + 1 : 1;
				lastSpawnFrom = spawnFrom;
				lastLine = lines[i];

				PlaceLane(
					lines[i],
					spawnFrom,
					DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
					DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier),
					sectionPlacement
				);
			}
		}

		protected virtual List<int> GetLines(ISectionPlacement sectionPlacement)
		{
			List<int> lineNumbers = new List<int>();
			// Candidate rows are 0 to Length-1. Sorting the picked subset is required for the
			// adjacency test in Generate.
			for (int i = 0; i < sectionPlacement.Length; i++)
			{
				lineNumbers.Add(i);
			}

			List<int> lines = lineNumbers.GetRandomAmount(DGetRandom(_easy.Amount, _hard.Amount));
			lines.Sort();
			return lines;
		}

		protected ISpawner PlaceLane(int line, SpawnFrom spawnFrom, float initialSpawnDelay, float speedMultiplier, ISectionPlacement sectionPlacement)
		{
			// The spawn point lies _spawnDistanceFromStreet columns from the centre on the chosen
			// side. Left spawns use section angle 180 and right spawns use 0.
			Point point = spawnFrom == SpawnFrom.Left
				? new Point(-_spawnDistanceFromStreet, line)
				: new Point(_spawnDistanceFromStreet, line);
			float dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(spawnFrom == SpawnFrom.Left ? 180 : 0);
			// The path covers the street plus the margin on both sides, so width 6 with margin 10
			// gives 26.
			int pathLength = _streetLayout.StreetWidth + _spawnDistanceFromStreet * 2;
			float preSpawnTriggerTime = DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime);

			ISpawner spawner;
			// Only the _easy set's UseConvoySpawner flag decides the spawner type.
			if (!_easy.UseConvoySpawner)
			{
				EnemySpawnerSingle spawnerSingle = new EnemySpawnerSingle();
				spawnerSingle.Group = _spawnGroup;
				spawnerSingle.Init(
					dir,
					sectionPlacement.SectionDirection,
					DGetRange(_easy.SpawnTime, _hard.SpawnTime),
					pathLength,
					initialSpawnDelay,
					false,
					speedMultiplier,
					_spawnDistance,
					false,
					preSpawnTriggerTime
				);
				sectionPlacement.AddGameplayElement(point, spawnerSingle);
				spawner = spawnerSingle;
			}
			else
			{
				EnemySpawnerConvoy spawnerConvoy = new EnemySpawnerConvoy();
				spawnerConvoy.Group = _spawnGroup;
				spawnerConvoy.Init(
					dir,
					sectionPlacement.SectionDirection,
					DGetRange(_easy.SpawnAmount, _hard.SpawnAmount),
					pathLength,
					DGetRange(_easy.PauseTime, _hard.PauseTime),
					DGetValue(_easy.GapLength, _hard.GapLength),
					initialSpawnDelay,
					false,
					speedMultiplier,
					_spawnDistance,
					false,
					preSpawnTriggerTime
				);
				sectionPlacement.AddGameplayElement(point, spawnerConvoy);
				spawner = spawnerConvoy;
			}

			// The point is recorded before AddSpawn, so overrides of AddSpawn already find it in
			// _spawnPoints.
			_spawnPoints.Add(point);
			AddSpawn(point, spawnFrom, sectionPlacement, spawner);
			return spawner;
		}

		protected virtual void AddSpawn(Point point, SpawnFrom spawnFrom, ISectionPlacement sectionPlacement, ISpawner spawner)
		{
			// The default decoration is a street crossing visual at the spawn point.
			SpecialVisuals.SpawnCrossingStreet(point, sectionPlacement);
		}

		protected enum SpawnFrom
		{
			Both,

			Left,

			Right
		}
	}
}
