/*
 * Places crabs that patrol part of a street row from a random border tile, with a trail mesh over
 * the patrolled stretch and blockers on the tiles beyond it. Each crab's pause index comes from a
 * path length drawn from the easy and hard settings and is rerolled so it differs from the
 * previous one. The previous value lives in a static field, so every GMCrabs instance shares it.
 * At most one crab is placed per row.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Crab;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMCrabs : GameplayModule<GMCrabs.ParametersCrabs>
	{

		[SerializeField]
		private MovingSpawnGroup _crabSpawnGroup;

		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		protected enum SpawnFrom
		{
			Left,

			Right
		}

		private static int _lastLength = 0;

		[System.Serializable]
		public class ParametersCrabs : Parameters
		{
			public float SpeedMultiplier = 1;
			public float PauseDuration = 0.5f;
			[RangeValue(2,10)]
			public RangeInt PathLength = new RangeInt(2,6);
		}

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			// The count goes through DifficultyManager with this module's _difficultyCurve.
			int enemyCount = DifficultyManager.GetRandom(_easy.Amount, _hard.Amount, _difficultyCurve);
			List<int> lines = new List<int>();
			for (int i = 0; i < enemyCount; i++)
			{
				//set position and direction acording to bool
				Point point;
				point = new Point();
				Point spawnPointLeft = _streetLayout.LeftBorderTiles.GetRandom();
				Point spawnPointRight = _streetLayout.RightBorderTiles.GetRandom();

				SpawnFrom spawnFrom = RandomE.Chance(0.5f) ? SpawnFrom.Right : SpawnFrom.Left;
				float dir = 0;
				switch (spawnFrom)
				{
					case SpawnFrom.Left:
						point = spawnPointLeft;
						dir = 180;
						break;
					case SpawnFrom.Right:
						point = spawnPointRight;
						dir = 0;
						break;
				}

				int pauseIndex = DGetRandom(_easy.PathLength, _hard.PathLength) - 1;	
				RangeInt pathLength = DGetRange(_easy.PathLength, _hard.PathLength);
				// The reroll stops only when the value differs from the last one or the range is a
				// single value, where repeating cannot be avoided.
				while (pauseIndex == _lastLength && pathLength.min != pathLength.max)
				{
					pauseIndex = DGetRandom(_easy.PathLength, _hard.PathLength) - 1;
				}
				// The unclamped value is stored, so the next crab is compared against it rather
				// than against the clamped index.
				_lastLength = pauseIndex;

				// With street width 4, a path length of 6 gives pause index 5, which is clamped to
				// 3.
				if (pauseIndex > _streetLayout.StreetWidth - 1)
				{
					pauseIndex = _streetLayout.StreetWidth - 1;
				}
				
				

				float absoluteDir = sectionPlacement.ConvertRelativeToAbsoluteDirection(dir);

				if (LineIsFree(point, sectionPlacement) && !lines.Contains(point.Y))
				{
					lines.Add(point.Y);
					float speedMultiplier = DGetValue(_easy.SpeedMultiplier, _hard.SpeedMultiplier);

					CrabParameters parameters = new CrabParameters(
						DGetValue(_easy.PauseDuration, _hard.PauseDuration),
						pauseIndex
					);

					PatrolingEnemySpawner<CrabParameters> spawner = new PatrolingEnemySpawner<CrabParameters>(
						parameters
					);
					spawner.Group = _crabSpawnGroup;

					spawner.Init(
						absoluteDir,
						sectionPlacement.SectionDirection,
						new RangeFloat(1, 2),
						int.MaxValue,
						1,
						true,
						speedMultiplier,
						new RangeInt(),
						false,
						0
					);

					sectionPlacement.AddGameplayElement(point, spawner);

					// The trail direction uses the relative dir, not the converted absoluteDir.
					sectionPlacement.AddGraphicsElement(
							point,
							_trailMesh.GetMesh(pauseIndex + 1),
							dir.Nearly(0, 1e-3f) ? Direction.D0 : Direction.D180
					);

					// This walks from the start tile inward, leftward for dir 0 and rightward for
					// 180. Tiles past the pause index get blockers unless they lie on the player's
					// free path, so with width 5 and pause index 2 steps 3 and 4 are blocked.
					for (int bI = 0; bI < _streetLayout.StreetWidth; bI++)
					{
						Point pointCopy = point;
						if (dir.Nearly(0))
						{
							pointCopy.X -= bI;
						}

						if (dir.Nearly(180))
						{
							pointCopy.X += bI;
						}

						if (bI > pauseIndex && !sectionPlacement.GetFreePlayerPath().Contains(pointCopy))
						{
							sectionPlacement.AddGameplayElement(
								pointCopy,
								new MapElementBlocker(
									sectionPlacement.CurrentCurve.Biome.BiomeType,
									sectionPlacement.IsLocalXPositionSidewalk(pointCopy.X)
								)
							);
						}
					}
				}
			}
		}
	}
}
