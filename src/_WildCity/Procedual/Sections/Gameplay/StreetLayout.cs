/*
 * Keeps a private copy of a section's street tiles and the street width, and answers column
 * queries over them. Columns run from -width/2 to width/2 - 1, so the left and right border
 * properties return the outermost two. ClearFreePath removes path tiles from the copy for good,
 * and every later query sees that. Each column query returns a new list.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;

	public class StreetLayout
	{
		private readonly int _streetWidth;

		private readonly List<Point> _allTiles;

		public StreetLayout(List<Point> streetTiles, int streetWidth)
		{
			_streetWidth = streetWidth;
			_allTiles = new List<Point>(streetTiles);
		}

		public int StreetWidth
		{
			get
			{
				return _streetWidth;
			}
		}

		public List<Point> AllTiles
		{
			get
			{
				return _allTiles;
			}
		}

		public List<Point> LeftBorderTiles
		{
			get
			{
				return GetColumn(-_streetWidth / 2);
			}
		}

		public List<Point> RightBorderTiles
		{
			get
			{
				return GetColumn(_streetWidth / 2 - 1);
			}
		}

		public void ClearFreePath(List<Point> freePath)
		{
			_allTiles.RemoveAll(freePath.Contains);
		}

		public List<Point> GetColumn(int x)
		{
			return _allTiles.FindAll(tile => tile.X == x);
		}
	}
}
