/*
 * Places static blockers on random street tiles off the player's free path. Generate takes its
 * count from an override range when OverrideAmount was called, otherwise from the easy and hard
 * settings. It asks the overridable GetBlockerPoints for candidate tiles and adds a
 * MapElementBlocker on each tile the section still reports as free.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Map;
	using _WildCity.Procedual.GraphicsSections;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;
	using Random = UnityEngine.Random;

	[System.Serializable]
	public class GMBlockers : GameplayModule<Parameters>
	{
		private RangeInt? _overrideAmount;
		private BlockerPrefab _custtomBlockerPrefab;

		public override int Priority
		{
			get
			{
				return 1;
			}
		}

		public void OverrideAmount(RangeInt amount)
		{
			_overrideAmount = amount;
		}

		public void SetCustomBlockerPrefab(BlockerPrefab customBlockerPrefab)
		{
			_custtomBlockerPrefab = customBlockerPrefab;
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			// OverrideAmount and SetCustomBlockerPrefab only take effect if called before
			// Generate; a null custom prefab is passed on as is.
			int amount = _overrideAmount == null
				? DGetRandom(_easy.Amount, _hard.Amount)
				: _overrideAmount.Value.RandomBetween(true);

			if (amount <= 0)
			{
				return;
			}
		
			List<Point> freePoints = GetBlockerPoints(sectionPlacement, amount, out var allPossiblePoints);
			for (int i = 0; i < freePoints.Count; i++)
			{
				Point point = freePoints[i];
				// Other modules may already have used a tile, so each candidate is checked again.
				if (sectionPlacement.IsFree(point))
				{
					MapElementBlocker blocker = new MapElementBlocker(
						sectionPlacement.CurrentCurve.Biome.BiomeType, 
						sectionPlacement.IsLocalXPositionSidewalk(point.X),
						canBlockPartyStreet: true,
						customBlockerPrefab: _custtomBlockerPrefab
					);
					sectionPlacement.AddGameplayElement(point,blocker );
				}
			}
		}

		protected virtual List<Point> GetBlockerPoints(ISectionPlacement sectionPlacement, int amount, out List<Point> allPossiblePoints)
		{
			// The player path is handed to ClearFreePath before the random draw from AllTiles, and
			// AllTiles is also returned through allPossiblePoints.
			List<Point> freePoints =  sectionPlacement.GetFreePlayerPath();
			_streetLayout.ClearFreePath(freePoints);
			allPossiblePoints = _streetLayout.AllTiles;
			return _streetLayout.AllTiles.GetRandomAmount(amount);
		}
	}
}
