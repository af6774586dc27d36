/*
 * Static helper that copies the elements of a GraphicsSection into a GenericGraphicsLayout along a
 * curve. Each element may be mirrored across the street centre. It is skipped if it falls outside
 * the total level width, or if it lies on the street while includeStreetArea is false. Its local
 * column, row, rotation and offset are then converted to world terms, which depend on
 * curve.IsRightDirection. Finally it is added as a mesh or a prefab entry.
 */
using System.Collections.Generic;
using _WildCity.Map;
using AdvancedInspector;
using UnityEngine;

namespace _WildCity.Procedual.GraphicsSections
{
	public static class EnviormentGraphicsPlacer
	{
		public static readonly RangeInt EnviGRaphicsRange = new RangeInt(LevelGenerator.TotalLevelWidth.min, LevelGenerator.TotalLevelWidth.max);

		public static void PlaceGraphics(GraphicsSection graphicsSection,
			int logicalPosition,
			Curve curve,
			bool notMirrored,
			GenericGraphicsLayout layout,
			bool includeStreetArea = true)
		{
			if (graphicsSection == null)
			{
				return;
			}

			List<GraphicsSectionElement> elements = graphicsSection.Elements;
			for (int i = 0; i < elements.Count; i++)
			{
				GraphicsSectionElement element = elements[i];
				// Mirroring maps column x to -x-1, so 0 becomes -1 and -3 becomes 2.
				int x = notMirrored ? element.Position.X : -element.Position.X - 1;
				if (x < EnviGRaphicsRange.min || x > EnviGRaphicsRange.max)
				{
					continue;
				}

				// Street columns span -Width/2 up to but excluding Width/2, so width 6 covers -3
				// to 2.
				bool onStreet = x >= -curve.Width / 2 && x < curve.Width / 2;
				if (onStreet && !includeStreetArea)
				{
					continue;
				}

				// The mirrored rotation is (540 - r) % 360: 0 becomes 180, 90 stays 90, 180
				// becomes 0 and 270 stays 270.
				int rotation = notMirrored ? (int) element.Rotation : (540 - (int) element.Rotation) % 360;
				Vector3 offset = element.PlacementOffset;
				if (!notMirrored)
				{
					offset.x = -offset.x;
				}

				Point worldPosition = GetWorldPosition(curve, logicalPosition + element.Position.Y, x);
				int worldRotation = (curve.IsRightDirection ? 0 : -90) + rotation;
				// On right-running curves the offset turns a quarter: new x is old z, and new z is
				// minus old x.
				Vector3 worldOffset = curve.IsRightDirection ? new Vector3(offset.z, offset.y, -offset.x) : offset;

				// Mesh takes precedence, and Prefab is used only when Mesh is null.
				if (element.Mesh != null)
				{
					layout.AddMesh(worldPosition, curve, element.Mesh, element.Size, element.Scale, worldOffset, worldRotation, element.CastShadow);
				}
				else
				{
					layout.AddPrefab(worldPosition, curve, element.Prefab, element.Size, element.Scale, worldOffset, worldRotation, element.CastShadow);
				}
			}
		}

		private static Point GetWorldPosition(Curve curve, int logicalPosition, int x)
		{
			Point worldPosition = new Point(curve.GetWorldPosition(logicalPosition));
			// On right-running curves the column moves world Y down by x; otherwise it is added to
			// world X.
			if (curve.IsRightDirection)
			{
				worldPosition.Y -= x;
			}
			else
			{
				worldPosition.X += x;
			}

			return worldPosition;
		}
	}
}
