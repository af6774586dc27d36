/*
 * A two-row section whose last row is fully blocked, with blockers that also stop turtles. Each
 * blocker is flagged as sidewalk or not, depending on its column.
 */
using UnityEngine;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;

namespace _WildCity.Procedual.Sections {
	public class TurtlePowerupTutorialSection : Section {
		public override int Length
		{
			get { return 2; }
		}

		/// <summary>
		/// Left empty, so the base OnCreateSection work is not run for this section.
		/// </summary>
		protected internal override void OnCreateSection() {
		}

		protected override void FillGameplayLayout() {
			base.FillGameplayLayout();

			// Covers columns -StreetWidth/2 up to StreetWidth/2 - 1. For a width of 8 that is
			// columns -4 to 3, eight blockers on row 1.
			for (int x = -StreetWidth / 2; x < StreetWidth / 2; x++) {
				Point particularTile = new Point(x, Length - 1);
				MapElementBlocker blocker = new MapElementBlocker(CurrentCurve.Biome.BiomeType, IsLocalXPositionSidewalk(particularTile.X), blockForTurtles: true);
				AddGameplayElement(particularTile, blocker, true, true);
			}
		}
	}
}
