/*
 * Random-length section using a horizontal cars module; after the base fill it adds walkable tiles
 * beside the street on both sides of every row.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class HorizontalCarSection : RandomLengthSection
	{
		[SerializeField]
		protected GMCarsHorizontal _cars;

		[SerializeField]
		private int _additionalSideMovementTiles = 2;


		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_cars);
		}

		public override void Fill(Map.GameplayLayout gameplayLayout, Procedual.GenericGraphicsLayout genericGraphicsLayout)
		{
			base.Fill(gameplayLayout, genericGraphicsLayout);

			// E.g. width 8 with 2 extra tiles gives additionalStreet 6, adding columns -6 and -5
			// on the left and 4 and 5 on the right.
			var additionalStreet = StreetWidth/2 + _additionalSideMovementTiles;
			for (int i = 0; i < Length; i++)
			{
				for (int j = -additionalStreet; j < -StreetWidth/2; j++)
				{
					var position = new Map.Point(j, i);
					var walkable = new Map.MapElementWalkable();
					AddGameplayElement(position, walkable, true, true);
				}
				for (int j = StreetWidth / 2; j < additionalStreet; j++)
				{
					var position = new Map.Point(j, i);
					var walkable = new Map.MapElementWalkable();
					AddGameplayElement(position, walkable, true, true);
				}
			}
		}
	}
}
