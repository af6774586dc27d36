/*
 * Builds the filler section that borders water sections. It reports every column as sidewalk and
 * uses a fixed width of 8. Its blockers come from a nested blocker module with its own point
 * selection. Creation sizes that module from difficulty-scaled percentages of the street width, or
 * to zero when the next row's biome differs. It also registers the start row as a horizontal lane.
 * Fill places the section's graphics twice around the base fill.
 */
using System.Collections.Generic;
using System.Linq;
using THUtils;
using UnityEngine;
using AdvancedInspector;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;
using _WildCity.Map;

namespace _WildCity.Procedual.Sections {
	public class WaterBlockerFillSection : RandomLengthSection {
		/// <summary>
		/// Clears the player's free path from the street layout, then picks random blockers only
		/// from tiles outside columns 2 and -3.
		/// </summary>
		private class GMWaterFillSectionBlockers : GMBlockers {
			protected override List<Point> GetBlockerPoints(ISectionPlacement sectionPlacement, int amount, out List<Point> allPossiblePoints) {
				List<Point> freePlayerPath = sectionPlacement.GetFreePlayerPath();
				_streetLayout.ClearFreePath(freePlayerPath);

				allPossiblePoints = new List<Point>();
				for (int i = 0; i < _streetLayout.AllTiles.Count; i++) {
					Point tile = _streetLayout.AllTiles[i];
					if (tile.X != 2 && tile.X != -3) {
						allPossiblePoints.Add(tile);
					}
				}
				// The X filter here repeats the one applied when allPossiblePoints is built, so
				// the result stays within those columns.
				return allPossiblePoints.GetRandomAmount(amount).Where(p => p.X != 2 && p.X != -3).ToList();
			}
		}

		[SerializeField]
		private BlockerPrefab _customBlockerPrefab;
		[SerializeField]
		private GraphicsSectionBehaviour _graphicsSection;
		/// <summary>
		/// Percentages of the street width, blended by difficulty into the blocker count range. The
		/// hard range below supplies the other end of the blend.
		/// </summary>
		[SerializeField][RangeValue(0, 100)] private AdvancedInspector.RangeFloat _easyAmountPercentOfStreetWidth = new AdvancedInspector.RangeFloat(0f, 10f);
		[SerializeField][RangeValue(0, 100)] private AdvancedInspector.RangeFloat _hardAmountPercentOfStreetWidth = new AdvancedInspector.RangeFloat(0f, 10f);

		private GMWaterFillSectionBlockers _blockers;
		private int _width = 8;

		public override void InitializeSection(Section prev) {
			// Reset before the base call, so CustomStreetWidth already reports 8 while base
			// initialisation runs.
			_width = 8;
			base.InitializeSection(prev);
		}

		protected internal override void OnCreateSection() {
			base.OnCreateSection();
			_blockers = new GMWaterFillSectionBlockers();

			// Compares the biome map entry one row past the start with this section's curve biome.
			bool isBlockerInNextSection = THUtils.ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(LogicalStartPosition + 1) != CurrentCurve.Biome;
			if (isBlockerInNextSection) {
				// A biome change right after this section means no blockers are placed here.
				_blockers.OverrideAmount(new AdvancedInspector.RangeInt(0, 0));
			} else {
				// Each bound is the difficulty-chosen percentage times StreetWidth, rounded. For
				// example, 10 percent of a width of 8 gives 0.8, which rounds to 1.
				_blockers.OverrideAmount(new AdvancedInspector.RangeInt(
					Mathf.RoundToInt(DifficultyManager.GetValue(_easyAmountPercentOfStreetWidth.min, _hardAmountPercentOfStreetWidth.min) / 100f * StreetWidth),
					Mathf.RoundToInt(DifficultyManager.GetValue(_easyAmountPercentOfStreetWidth.max, _hardAmountPercentOfStreetWidth.max) / 100f * StreetWidth)
				));
			}

			_blockers.SetCustomBlockerPrefab(_customBlockerPrefab);

			SectionMapGenerator.RegisterHorizontalLane(LogicalStartPosition, true);
		}

		public override void Fill(GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout) {
			base.Fill(gameplayLayout, genericGraphicsLayout);
			// Both calls use the same graphics section and start row, with the fourth and sixth
			// arguments swapped between true and false.
			EnviormentGraphicsPlacer.PlaceGraphics(_graphicsSection.GraphicsSection, LogicalStartPosition, CurrentCurve, true, genericGraphicsLayout, false);
			EnviormentGraphicsPlacer.PlaceGraphics(_graphicsSection.GraphicsSection, LogicalStartPosition, CurrentCurve, false, genericGraphicsLayout, true);
		}

		public override bool IsLocalXPositionSidewalk(int localX)
		{
			return true;
		}

		public override int CustomStreetWidth
		{
			get
			{
				return _width;
			}
		}

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_blockers);
		}
	}
}
