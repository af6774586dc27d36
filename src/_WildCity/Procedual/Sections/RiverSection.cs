/*
 * 8-wide river section: the base's street tiles become water with collision, and each point of the
 * free player path becomes walkable with a tortoise graphic on it. It spawns a river visual over
 * its length.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class RiverSection : WaterSectionBase
    {
        [SerializeField]
        private Transform _tortoisePrefab;


	    protected override void CreateSpecialVisuals()
        {
            SpecialVisuals.SpawnRiver(Point.Zero, this, Length);
        }

        /// <summary>
        /// Reports no street tiles, while FillGameplayLayout reads base.GetStreetTiles directly.
        /// </summary>
        public override List<StreetTileInformation> GetStreetTiles()
        {
            return new List<StreetTileInformation>(0);
        }

        public override int CustomStreetWidth
        {
            get { return 8; }
        }

		protected override void FillGameplayLayout()
		{
            foreach (var streetTileInfo in base.GetStreetTiles())
            {
                var element = new MapElementWater();
                AddGameplayElement(streetTileInfo.Position, element, true, true);
                AddCollisionObject(streetTileInfo.Position, element);
            }

			foreach (var point in GetFreePlayerPath())
            {
				AddGameplayElement(point, new MapElementWalkable(), true, true);
				AddGraphicsElement(point, _tortoisePrefab, Direction.D0, true);
            }
		}
	}
}
