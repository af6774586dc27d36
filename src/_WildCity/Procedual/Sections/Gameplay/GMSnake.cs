/*
 * Places snake spawners on street rows while a section is generated. For each of a
 * difficulty-scaled number of attempts it picks a random left or right border tile. It skips the
 * attempt if that row is occupied or already has a snake. Otherwise it builds snake parameters and
 * a single spawner from values set between the easy and hard settings. The spawner is added at the
 * border tile, along with an optional trail mesh as a graphics element facing the same way.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMSnake : GameplayModule<GMSnake.ParametersSnake>
	{
		[System.Serializable]
		public class ParametersSnake : Parameters
		{
			public float SpeedMultiplier = 1;
			public float PauseDuration = 0.5f;
			[RangeValue(2, 10)]
			public RangeInt PathLength = new RangeInt(2, 6);
			[RangeValue(1, 5)]
			public float SnakeLength = 2;
		}

		[SerializeField]
		private MovingSpawnGroup _snakeSpawnGroup;

		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			// This counts attempts, not snakes: a skipped attempt is not retried, so fewer snakes
			// than this may appear.
			int snakeCount = DGetRandom(_easy.Amount, _hard.Amount);
			List<int> lines = new List<int>();
			for (int i = 0; i < snakeCount; i++)
			{
				bool fromRight = RandomE.Chance(0.5f);
				List<Point> borderTiles = fromRight ? _streetLayout.RightBorderTiles : _streetLayout.LeftBorderTiles;
				if (borderTiles.Count == 0)
				{
					continue;
				}

				Point point = borderTiles.GetRandom();
				if (!LineIsFree(point, sectionPlacement) || lines.Contains(point.Y))
				{
					continue;
				}
				lines.Add(point.Y);

				float dir = fromRight ? 0 : 180;
				// The path length is held between 2 and the street width, and the snake parameters
				// receive one less. For example, a drawn 6 on a street of width 4 becomes 4, and
				// the parameters get 3.
				int tiles = Mathf.Clamp(DGetRandom(_easy.PathLength, _hard.PathLength), 2, _streetLayout.StreetWidth);
				float speedMultiplier = DGetValue(_easy.SpeedMultiplier, _hard.SpeedMultiplier);

				Snake.SnakeParameters parameters = new Snake.SnakeParameters(
					tiles - 1,
					speedMultiplier,
					DGetValue(_easy.PauseDuration, _hard.PauseDuration),
					DGetValue(_easy.SnakeLength, _hard.SnakeLength),
					fromRight
				);

				SnakeSpawnerSingle spawner = new SnakeSpawnerSingle(parameters);
				spawner.Group = _snakeSpawnGroup;
				spawner.Init(
					sectionPlacement.ConvertRelativeToAbsoluteDirection(dir),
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

				if (_trailMesh != null)
				{
					sectionPlacement.AddGraphicsElement(point, _trailMesh.GetMesh(tiles), dir.Nearly(0) ? Direction.D0 : Direction.D180);
				}
			}
		}
	}
}
