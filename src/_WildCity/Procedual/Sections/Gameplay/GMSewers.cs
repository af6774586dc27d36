/*
 * Gameplay module that turns a drawn number of free, non-sidewalk street tiles into deadly sewers.
 * Each chosen tile gets a PlayerKillCollisionObject with the Sewer kill reason and the drowning
 * death animation, plus the sewer mesh.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMSewers : GameplayModule<Parameters>
	{
		[SerializeField]
		private Mesh _sewerMesh;

		public override int Priority
		{
			get
			{
				return 2;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			int amount = DGetRandom(_easy.Amount, _hard.Amount);
			// Zero or a negative amount returns before the street layout is touched.
			if (amount <= 0)
			{
				return;
			}

			// This runs before AllTiles is scanned, so candidates are collected after the
			// section's free player path has been passed to the layout.
			_streetLayout.ClearFreePath(sectionPlacement.GetFreePlayerPath());

			List<Point> possiblePoints = new List<Point>();
			for (int i = 0; i < _streetLayout.AllTiles.Count; i++)
			{
				Point tile = _streetLayout.AllTiles[i];
				if (!sectionPlacement.IsLocalXPositionSidewalk(tile.X) && sectionPlacement.IsFree(tile))
				{
					possiblePoints.Add(tile);
				}
			}

			// GetRandomAmount picks from the candidates, so sewers land only on tiles that passed
			// both checks.
			List<Point> sewerPoints = possiblePoints.GetRandomAmount(amount);
			for (int i = 0; i < sewerPoints.Count; i++)
			{
				PlayerKillCollisionObject sewer = new PlayerKillCollisionObject(KillReason.Sewer);
				sewer.DeathAnim = DeathAnims.Drowning;
				sectionPlacement.AddCollisionObject(sewerPoints[i], sewer);
				sectionPlacement.AddGraphicsElement(sewerPoints[i], _sewerMesh);
			}
		}
	}
}
