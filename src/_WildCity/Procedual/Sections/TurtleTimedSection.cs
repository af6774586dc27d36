/*
 * A river section for the timed-turtle module. It draws a river over its whole length and reports
 * no street tiles. It then turns every tile into water, added both as a gameplay element and as a
 * collision object.
 */
using System.Collections.Generic;
using UnityEngine;
using _WildCity.Map;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections {
	public class TurtleTimedSection : WaterSectionBase {
		[SerializeField]
		private GMTurtlesTimed _timedTurtles;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_timedTurtles);
		}

		protected override void CreateSpecialVisuals() {
			SpecialVisuals.SpawnRiver(Point.Zero, this, Length);
		}

		public override List<StreetTileInformation> GetStreetTiles()
		{
			return new List<StreetTileInformation>(0);
		}

		protected override void FillGameplayLayout() {
			int sideWalkX = StreetWidth / 2;
			for (int y = 0; y < Length; y++) {
				// Goes one column past the street on each side. For a StreetWidth of 8, sideWalkX
				// is 4 and the columns run from -5 to 4, ten per row.
				for (int x = -sideWalkX - 1; x < sideWalkX + 1; x++) {
					Point particularTile = new Point(x, y);
					MapElementWater water = new MapElementWater();
					AddGameplayElement(particularTile, water, true, true);
					AddCollisionObject(particularTile, water);
				}
			}
		}
	}
}
