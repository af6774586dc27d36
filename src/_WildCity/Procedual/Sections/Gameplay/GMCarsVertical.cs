/*
 * Vertical car module that keeps off the sidewalk, is placed after a curve and adds nothing extra
 * at each spawn point.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using _WildCity.Procedual.GameplayModules;
	using UnityEngine;

	[System.Serializable]
	public class GMCarsVertical : GMVerticalEnemies
	{
		protected override bool SpawnAlsoOnSidewalk
		{
			get
			{
				return false;
			}
		}

		protected override bool IsAfterCurve
		{
			get
			{
				return true;
			}
		}

		protected override void AddSpawn(Point point, SpawnFromVertical spawnFrom, ISectionPlacement sectionPlacement)
		{
		}
	}
}
