/*
 * Chooses sidewalk blocker tiles: it removes the player's free path from the shared street layout
 * for good, keeps the tiles in sidewalk columns, and returns a random subset of the requested
 * size.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using THUtils;

	[System.Serializable]
	public class GMSidewalkBlockers : GMBlockers
	{
		protected override List<Point> GetBlockerPoints(ISectionPlacement sectionPlacement, int amount, out List<Point> allPossiblePoints)
		{
			_streetLayout.ClearFreePath(sectionPlacement.GetFreePlayerPath());
			allPossiblePoints = _streetLayout.AllTiles.FindAll(tile => sectionPlacement.IsLocalXPositionSidewalk(tile.X));
			return allPossiblePoints.GetRandomAmount(amount);
		}
	}
}
