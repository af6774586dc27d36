/*
 * Puts timed turtles on the player's free path. Every row of the section is a turtle row unless a
 * moving-platforms module is among the placement's used modules; then only a difficulty-scaled
 * random subset of rows is kept. Each free-path tile in a kept row gets one turtle, with surfaced,
 * dived and shake timings drawn between the easy and hard settings. Each turtle is added both as a
 * gameplay element and as a collision object. Generate only appends the kept rows to TurtleLines,
 * so repeated calls add to it.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using AdvancedInspector;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMTurtlesTimed : GameplayModule<GMTurtlesTimed.ParametersTurtlesTimed>
	{
		[System.Serializable]
		public class ParametersTurtlesTimed : Parameters
		{
			[RangeValue(0f, 20f)]
			public RangeFloat SurfacedTime = new RangeFloat(2, 4);

			[RangeValue(0f, 20f)]
			public RangeFloat DivedTime = new RangeFloat(1, 2);

			public float ShakeTime = 0.5f;
			[RangeValue(0f, 20f)]
			public RangeFloat ShakeStrength = new RangeFloat(0.05f, 0.1f);
		}

		[SerializeField]
		private GameObject _turtleSurfacedPrefab;

		[SerializeField]
		private GameObject _turtleDivedPrefab;

		private List<int> _turtleLines = new List<int>();

		public override int Priority
		{
			get
			{
				return 5;
			}
		}

		public List<int> TurtleLines
		{
			get
			{
				return _turtleLines;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			List<int> lines = new List<int>();
			for (int i = 0; i < sectionPlacement.Length; i++)
			{
				lines.Add(i);
			}

			if (HasMovingPlatforms(sectionPlacement))
			{
				lines = lines.GetRandomAmount(DGetRandom(_easy.Amount, _hard.Amount));
			}
			_turtleLines.AddRange(lines);

			List<Point> freePlayerPath = sectionPlacement.GetFreePlayerPath();
			for (int i = 0; i < freePlayerPath.Count; i++)
			{
				Point point = freePlayerPath[i];
				if (!lines.Contains(point.Y))
				{
					continue;
				}

				MapElementTimedTurtle turtle = new MapElementTimedTurtle(
					_turtleDivedPrefab,
					_turtleSurfacedPrefab,
					DGetRandom(_easy.SurfacedTime, _hard.SurfacedTime),
					DGetRandom(_easy.DivedTime, _hard.DivedTime),
					DGetValue(_easy.ShakeTime, _hard.ShakeTime),
					DGetRange(_easy.ShakeStrength, _hard.ShakeStrength)
				);

				sectionPlacement.AddGameplayElement(point, turtle);
				sectionPlacement.AddCollisionObject(point, turtle);
			}
		}

		private static bool HasMovingPlatforms(ISectionPlacement sectionPlacement)
		{
			List<IGameplayModule> usedModules = sectionPlacement.GetUsedModules();
			// A null module list counts as having no moving platforms, so every row keeps its
			// turtles.
			return usedModules != null && usedModules.Exists(module => module is GMMovingPlatforms);
		}
	}
}
