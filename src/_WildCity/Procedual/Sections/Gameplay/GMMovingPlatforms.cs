/*
 * Horizontal lane module for moving platforms. It uses every section row not claimed by a
 * GMTurtlesTimed module in the same section, ignoring Amount. Each platform spawned on a lane
 * receives that row's left and right dive points.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;

	[System.Serializable]
	public class GMMovingPlatforms : GMHorizontalEnemies
	{
		protected override List<int> GetLines(ISectionPlacement sectionPlacement)
		{
			List<int> turtleLines = new List<int>();
			List<IGameplayModule> usedModules = sectionPlacement.GetUsedModules();
			// A null module list is treated as no turtle rows.
			if (usedModules != null)
			{
				for (int i = 0; i < usedModules.Count; i++)
				{
					GMTurtlesTimed turtles = usedModules[i] as GMTurtlesTimed;
					if (turtles != null)
					{
						turtleLines.AddRange(turtles.TurtleLines);
					}
				}
			}

			List<int> lines = new List<int>();
			for (int i = 0; i < sectionPlacement.Length; i++)
			{
				if (!turtleLines.Contains(i))
				{
					lines.Add(i);
				}
			}

			return lines;
		}

		protected override void AddSpawn(Point point, SpawnFrom spawnFrom, ISectionPlacement sectionPlacement, ISpawner spawner)
		{
			// Dive points are the outermost street columns of the row, converted to world points.
			// Width 6 gives columns -3 and 2.
			Point divePointLeft = sectionPlacement.GetWorldPosition(new Point(-_streetLayout.StreetWidth / 2, point.Y));
			Point divePointRight = sectionPlacement.GetWorldPosition(new Point(_streetLayout.StreetWidth / 2 - 1, point.Y));

			// The handler stays on the spawner, so every later spawn on this lane gets the points.
			// Spawned enemies that are not MovingPlatform are ignored.
			spawner.Spawned += enemy =>
			{
				MovingPlatform platform = enemy as MovingPlatform;
				if (platform != null)
				{
					platform.setDivePoints(divePointLeft, divePointRight);
				}
			};
		}
	}
}
