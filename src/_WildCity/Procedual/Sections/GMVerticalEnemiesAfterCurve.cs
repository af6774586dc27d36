/*
 * Vertical enemy module for use after curves: it never spawns on the sidewalk, AddSpawn does
 * nothing, and x positions are kept to the middle of the street.
 */
using System.Collections.Generic;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;

namespace _WildCity.Procedual.Sections
{
	[System.Serializable]
	public class GMVerticalEnemiesAfterCurve : GMVerticalEnemies
	{

		protected override bool SpawnAlsoOnSidewalk
		{
			get { return false; }
		}

		protected override bool IsAfterCurve
		{
			get { return true; }
		}

		protected override void AddSpawn(Point point, SpawnFromVertical spawnFrom, ISectionPlacement sectionPlacement)
		{

		}

		protected override List<int> GetPossibleXPositions(ISectionPlacement sectionPlacement)
		{
			var range = new List<int>();
			// At most four columns centred on zero: width 8 gives -2 to 1, width 3 gives -1 to 0.
			var maxRange = Mathf.Min(4, _streetLayout.StreetWidth);
			for (int i = -maxRange/2; i < maxRange/2; i++)
			{
				range.Add(i);
			}
			return range;
		}
	}
}
