/*
 * Places car lanes across the section by picking distinct random rows, choosing a side for each,
 * and adding either a single or a convoy spawner just outside the street on that side, plus a
 * crossing visual. When two adjacent rows come from the same side, the second lane is sped up and
 * its spawn time stretched. With a random side, three adjacent lanes never come from the same
 * side. Each lane may also get an elephant spawner from the opposite side, and every lane's spawn
 * point is recorded in SpawnPoints, which GMCarElephant reads.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System;
	using System.Collections.Generic;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;
	using Random = UnityEngine.Random;

	[System.Serializable]
	public class GMCarsHorizontal : GameplayModule<GMCarsHorizontal.ParametersCarsHorizontal>
	{
		[System.Serializable]
		public class ParametersCarsHorizontal : GMHorizontalEnemies.ParametersHorizontalEnemies
		{
			[RangeValue(0,100)]
			public float ElephantProbability;
			public float SameDirectionLaneSpeedBoost = 1f;
			public float SameDirectionLaneSpawnTimeMultiplicator = 2;
			
			public float ElephantSpeed = 5;
			[RangeValue(1,20)]
			public RangeFloat ElephantSpawnTime = new RangeFloat(5,10);
			[RangeValue(0,20)]
			public RangeFloat ElephantInitialSpawnDelay = new RangeFloat(1,3);
		}

		[SerializeField]
		protected MovingSpawnGroup _spawnGroup;	
		
		[SerializeField]
		protected MovingSpawnGroup _spawnGroupElephant;	

		[SerializeField]
		protected SpawnFrom _spawnFrom;

		[SerializeField,RangeValue(-100, 100)]
		protected RangeInt _spawnDistance = new RangeInt(-10, 1);
		
		/// <summary>
		/// Generate adds one entry per lane here, in row order.
		/// </summary>
		private List<Point> _spawnPoints = new List<Point>();

		protected bool _checkLineIsFree = true;
		
		protected int _spawnDistanceFromStreet = 10;

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public List<Point> SpawnPoints
		{
			get
			{
				return _spawnPoints;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			int enemyCount = DGetRandom(_easy.Amount, _hard.Amount);
			List<int> lines = new List<int>();
			List<int> lineNumbers = new List<int>();
			for (int i = 0; i < sectionPlacement.Length; i++)
			{
				lineNumbers.Add(i);
			}

			// Sorting the random rows lets the loop detect adjacent lanes by comparing neighbours:
			// rows 3 and 4 are in a row, rows 3 and 5 are not.
			lines = lineNumbers.GetRandomAmount(enemyCount);
			lines.Sort();

			int leftLanesInARow = 0;
			int rightLanesInARow = 0;
			float speedMultiplierLastLane = 0;
			
			for (int i = 0; i < lines.Count; i++)
			{
				//set position and direction acording to bool
				Point point;
				point = new Point();
				// Spawners sit _spawnDistanceFromStreet tiles left or right of the street centre
				// on the lane's row, so with the default 10 a lane on row 4 uses (-10, 4) or (10,
				// 4).
				Point spawnPointLeft = new Point(-_spawnDistanceFromStreet, lines[i]);
				Point spawnPointRight = new Point(_spawnDistanceFromStreet, lines[i]);

				SpawnFrom spawnFrom = _spawnFrom;
				bool sameDirectionLane = false;
				
				if (spawnFrom == SpawnFrom.Both)
				{
					spawnFrom = RandomE.Chance(0.5f) ? SpawnFrom.Right : SpawnFrom.Left;
					
					// For three adjacent rows that all roll Left, the first sets the left count to
					// 1, the second matches that count and becomes a same-direction lane, and the
					// third finds the count at 2 and is forced to Right.
					if (i >= 1 && lines[i] - lines[i - 1] == 1) //in a row
					{
						if(leftLanesInARow == 1 && spawnFrom == SpawnFrom.Left || 
						   rightLanesInARow == 1 && spawnFrom == SpawnFrom.Right)
						{
							sameDirectionLane = true;
						}
						else if(leftLanesInARow == 2)
						{
							spawnFrom = SpawnFrom.Right;
						}
						else if(rightLanesInARow == 2)
						{
							spawnFrom = SpawnFrom.Left;
						}
					}
					else
					{
						// A gap between rows ends any run, so the next lane starts with both
						// counts at zero.
						leftLanesInARow = 0;
						rightLanesInARow = 0;
					}
				}

				float dir = 0;
				switch (spawnFrom)
				{
					case SpawnFrom.Left:
						point = spawnPointLeft;
						dir = 180;
						rightLanesInARow = 0;
						leftLanesInARow += 1;
						break;
					case SpawnFrom.Right:
						point = spawnPointRight;
						dir = 0;

						leftLanesInARow = 0;
						rightLanesInARow += 1;
						break;
				}

				_spawnPoints.Add(point);
				dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(dir);
				float speedMultiplier = DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier);
				RangeFloat spawnTime = DGetRange(_easy.SpawnTime, _hard.SpawnTime);
				if (sameDirectionLane)
				{
					// A same-direction lane moves at the previous lane's speed plus the boost, and
					// with a multiplicator of 2 a spawn time of 2 to 4 becomes 4 to 8.
					speedMultiplier = speedMultiplierLastLane + DGetValue(_easy.SameDirectionLaneSpeedBoost, _hard.SameDirectionLaneSpeedBoost);
					float spawnTimeMultiplicator = DGetValue(_easy.SameDirectionLaneSpawnTimeMultiplicator, _hard.SameDirectionLaneSpawnTimeMultiplicator);
					spawnTime = new RangeFloat(spawnTime.min * spawnTimeMultiplicator, spawnTime.max * spawnTimeMultiplicator);
				}

				// Only the easy settings decide between a single and a convoy spawner.
				if (!_easy.UseConvoySpawner)
				{
					EnemySpawnerSingle spawner = new EnemySpawnerSingle();
					spawner.Group = _spawnGroup;
					// The span passed is the street width plus the side offset on both sides, so
					// width 8 with offset 10 gives 28.
					spawner.Init(
						dir, 
						sectionPlacement.SectionDirection,
						spawnTime,
						_streetLayout.StreetWidth + _spawnDistanceFromStreet * 2,
						DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
						false,
						speedMultiplier,
						_spawnDistance,
						false,
						DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime)
					);
					sectionPlacement.AddGameplayElement(point, spawner);
					
					AddSpawn(point, spawnFrom, sectionPlacement, spawner);

				}
				else
				{
					EnemySpawnerConvoy spawnerConvoy = new EnemySpawnerConvoy();
					spawnerConvoy.Group = _spawnGroup;
					spawnerConvoy.Init(
						dir, 
						sectionPlacement.SectionDirection,
						DGetRange(_easy.SpawnAmount, _hard.SpawnAmount),
						_streetLayout.StreetWidth + _spawnDistanceFromStreet * 2,
						DGetRange(_easy.PauseTime, _hard.PauseTime),
						DGetValue(_easy.GapLength, _hard.GapLength),
						DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
						false,
						speedMultiplier,
						_spawnDistance,
						false,
						DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime)
					);
					sectionPlacement.AddGameplayElement(point, spawnerConvoy);
					
					AddSpawn(point, spawnFrom, sectionPlacement, spawnerConvoy);
				}

				//ELEPHANT CAR

				if (DGetValue(_easy.ElephantProbability, _hard.ElephantProbability) > Random.Range(0, 100))
				{
					//reverse direction
					switch (spawnFrom)
					{
						// Reached only when ElephantProbability beats an integer from 0 to 99, so
						// 0 never adds an elephant and 100 always does; a right-side lane gets its
						// elephant from the left, and the reverse.
						case SpawnFrom.Right:
							point = spawnPointLeft;
							dir = 180;
							break;
						case SpawnFrom.Left:
							point = spawnPointRight;
							dir = 0;
							break;
					}
					
					dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(dir);
			
					// This overwrites speedMultiplier, so after an elephant the next
					// same-direction lane builds on the elephant speed.
					speedMultiplier = DGetValue(_easy.ElephantSpeed, _hard.ElephantSpeed);
					//spawn elephant car
					EnemySpawnerSingle spawner = new EnemySpawnerSingle();
					spawner.Group = _spawnGroupElephant ;
					spawner.Init(
						dir, 
						sectionPlacement.SectionDirection,
						DGetRange(_easy.ElephantSpawnTime, _hard.ElephantSpawnTime),
						_streetLayout.StreetWidth + _spawnDistanceFromStreet * 2,
						DGetRandom(_easy.ElephantInitialSpawnDelay, _hard.ElephantInitialSpawnDelay),
						false,
						speedMultiplier,
						_spawnDistance,
						false,
						0
					);
					spawner.SetFixedPrespawnDistance(0, 0, 0);
					sectionPlacement.AddGameplayElement(point, spawner);
				}

				speedMultiplierLastLane = speedMultiplier;
			}
		}

		/// <summary>
		/// Only the point is used, to place a crossing visual there; the side and spawner arguments
		/// are ignored.
		/// </summary>
		protected void AddSpawn(Point point, SpawnFrom spawnFrom, ISectionPlacement sectionPlacement, ISpawner spawner)
		{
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
