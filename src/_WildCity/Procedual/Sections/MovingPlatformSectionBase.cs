/*
 * Water section base that fills every row with water across its width plus a one-tile walkable
 * border on each side that kills the player by drowning. It spawns a river visual over its length
 * and reports no street tiles.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class MovingPlatformSectionBase : WaterSectionBase
	{
		[SerializeField]
		private GMMovingPlatforms _movingPlatforms;

		[SerializeField]
		protected int _additionalWaterWidth = 2;


		public override int CustomStreetWidth
		{
			// Before a curve exists the width is the serialized street width plus extra water on
			// each side, e.g. 6 + 2*2 = 10; once a curve is set its width is used.
			get { return CurrentCurve != null ? CurrentCurve.Width : _streetWidth + _additionalWaterWidth*2; }
		}

		protected override void CreateSpecialVisuals()
		{
			SpecialVisuals.SpawnRiver(Point.Zero, this, Length);
		}

		public override List<StreetTileInformation> GetStreetTiles()
		{
			return new List<StreetTileInformation>(0);
		}
		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_movingPlatforms);
		}

		protected override void FillGameplayLayout()
		{

			var halfStreetWidth = CustomStreetWidth / 2;
			for (int i = 0; i < Length; i++)
			{
				// Columns run from -half - 1 to half; e.g. width 10 gives -6 to 5, where -6 and 5
				// are the deadly border and -5 to 4 are water.
				for (int j = -halfStreetWidth - 1; j < halfStreetWidth + 1; j++)
				{
					var position = new Point(j, i);
					if (j == -halfStreetWidth - 1 || j == halfStreetWidth)
					{
						AddGameplayElement(position, new MapElementWalkable(), true, true);

						var killCollisionObject = new PlayerKillCollisionObject(KillReason.WaterOutOfMap);
						killCollisionObject.DeathAnim = DeathAnims.Drowning;
						AddCollisionObject(position, killCollisionObject);
					}
					else
					{
						var water = new MapElementWater();
			            AddGameplayElement(position, water, true, true);
						AddCollisionObject(position, water);
					}
                }
            }
        }


	}
}
