/*
 * Vertical enemy module that also spawns on the sidewalk, is not placed after a curve and adds
 * nothing extra at each spawn point.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using _WildCity.Map;
	using _WildCity.Procedual.GameplayModules;

	[System.Serializable]
	public class GMBullsVertical : GMVerticalEnemies
	{
		protected override bool SpawnAlsoOnSidewalk
		{
			get
			{
				return true;
			}
		}

		protected override bool IsAfterCurve
		{
			get
			{
				return false;
			}
		}

		protected override void AddSpawn(Point point, SpawnFromVertical spawnFrom, ISectionPlacement sectionPlacement)
		{
		}
	}
}
