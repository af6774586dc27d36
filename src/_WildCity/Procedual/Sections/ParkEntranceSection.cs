/*
 * Two-row, 8-wide section that turns the base's street tiles into water and lays walkable tiles on
 * columns -1 and 0, which its free player path follows along column 0. Water tiles on either side
 * of those columns get a direction-blocking modifier aimed at the neighbouring walkable tile. It
 * reports no street tiles through its own override, and its special visuals place a serialized
 * graphics section plus a river.
 */
using System.Collections.Generic;
using AdvancedInspector;
using ProceduralToolkit;
using UnityEngine;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class ParkEntranceSection : Section
	{
		[SerializeField]
		private GraphicsSectionBehaviour _graphicsSection;

		public override int Length
		{
			get { return 2; }
		}

		protected override void FillGameplayLayout()
		{
            foreach (var streetTileInfo in base.GetStreetTiles())
            {
                var element = new MapElementWater();
                CheckAddDirectionalBocker(element, streetTileInfo.Position);
                AddGameplayElement(streetTileInfo.Position, element, true, true);
                AddCollisionObject(streetTileInfo.Position, element);
            }

			for (int i = 0; i < Length; i++)
			{
				for (int j = -1; j < 1; j++)
				{
					AddGameplayElement(new Point(j, i), new MapElementWalkable(), true, true);
				}
			}
			base.FillGameplayLayout();
		}

		/// <summary>
		/// Only columns -2 and 1 are affected: -2 blocks toward -1 and 1 blocks toward 0 on the
		/// same row, both given as world positions.
		/// </summary>
		private void CheckAddDirectionalBocker(MapElementWater element, Point position)
		{
			if (position.X == -2)
			{
				var point = GetWorldPosition(new Point(-1, position.Y));
				element.AddModifier(MapElementModifier.BlockDirection, point);
			}
			if (position.X == 1)
			{
				var point = GetWorldPosition(new Point(0, position.Y));
				element.AddModifier(MapElementModifier.BlockDirection, point);
			}
		}

		public override List<Point> GetFreePlayerPath()
		{
			// Rebuilt when unset, or empty while Length is positive; one point per row on column
			// 0, e.g. (0, 0) and (0, 1).
			if (_freePlayerPath == null || (_freePlayerPath.Count == 0 && Length > 0))
			{
				_freePlayerPath = new List<Point>();
				for (int i = 0; i < Length; i++)
				{
					_freePlayerPath.Add(new Point(0, i));
				}
			}
			return _freePlayerPath;
		}

		/// <summary>
		/// Reports no street tiles, while FillGameplayLayout reads the base's tiles directly.
		/// </summary>
		public override List<StreetTileInformation> GetStreetTiles()
		{
			return new List<StreetTileInformation>(0);
		}

		protected override void CreateSpecialVisuals()
		{
			EnviormentGraphicsPlacer.PlaceGraphics(_graphicsSection.GraphicsSection, LogicalStartPosition, CurrentCurve, true, _genericGraphicsLayout);
			SpecialVisuals.SpawnRiver(Point.Zero, this, Length);
		}

        public override int CustomStreetWidth
        {
            get { return 8; }
        }

        protected internal override void OnCreateSection() { }
	}
}
