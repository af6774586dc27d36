/*
 * SpecialVisuals places full-width, side and stretched meshes into a static GenericGraphicsLayout.
 * Initialize must set that layout before any placement. StreetGraphicsManager builds one
 * LaneInformation per logical row: Initialize creates the table, RegisterSection fills it, and
 * RegisterBlockedTile marks blocked columns. Each row may be registered only once. PlaceGraphics
 * then walks from the first to the last registered row. It merges unblocked runs of rows into
 * single stretched meshes for the street, sidewalks and inner sidewalks, draws dashed centre
 * stripes, and adds side ground on blocked rows that are not street lanes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Map;

namespace _WildCity.Procedual {
	public static class SpecialVisuals {
		private static GenericGraphicsLayout _layout;
		/// <summary>
		/// Full span of the environment graphics range, from max minus min.
		/// </summary>
		private static int TotalWidth {
			get {
				return GraphicsSections.EnviormentGraphicsPlacer.EnviGRaphicsRange.max -
					GraphicsSections.EnviormentGraphicsPlacer.EnviGRaphicsRange.min;
			}
		}
		private static AdvancedInspector.RangeInt WidthRange {
			get {
				return EnviormentGraphicsPlacer.EnviGRaphicsRange;
			}
		}
		/// <summary>
		/// Local Y of the last crossing row drawn. It starts far away so that the first row never
		/// counts as a continuation.
		/// </summary>
		private static int lastYPosition = -100;

		public static void Initialize(GenericGraphicsLayout layout) {
			_layout = layout;
		}

		public static void SpawnCrossingStreet(Point position, ISectionPlacement sectionPlacement, int length = 1) {
			for (int i = 0; i < length; i++) {
				// True only when the row just before this one was also a crossing row. That covers
				// the second and later rows of a multi-row crossing, or a crossing that continues
				// an earlier call.
				bool isEnteringCrossing = lastYPosition == position.Y + i - 1;
					
				for (int x = Section.SurroundingWidth.min; x <= Section.SurroundingWidth.max; x++) {
					Point particularTile = new Point(x, position.Y + i);
					// Stripes go on even columns only. C# gives 0 for negative even values too, so
					// columns -4 and 2 both qualify.
					if (x % 2 == 0 && isEnteringCrossing) {
						sectionPlacement.AddGraphicsElement(particularTile, THUtils.ScriptableSingleton<StreetGraphicsManager>.Instance.HorizontalStripesMesh, Direction.D270);
					}
				}
				// Each crossing row gets a car-trail mesh for length 20, anchored at the left
				// surrounding edge and turned 180 degrees.
				sectionPlacement.AddGraphicsElement(new Point(Section.SurroundingWidth.min, i + position.Y), THUtils.ScriptableSingleton<StreetGraphicsManager>.Instance.CarTrailsMesh.GetMesh(20), Direction.D180);
				sectionPlacement.MarkHorizontalStreetPosition(position.Y + i);
				lastYPosition = position.Y + i;
				// The lane is registered at its absolute row, meaning the local Y plus the section
				// start.
				SectionMapGenerator.RegisterHorizontalLane(position.Y + i + sectionPlacement.SectionStartPosition, true);
			}
			// Covers every crossing row with the biome's street mesh across the full graphics
			// width.
			PlaceLevelFillingTile(position.Y + sectionPlacement.SectionStartPosition, sectionPlacement.CurrentCurve, length, sectionPlacement.CurrentCurve.Biome.StreetMesh);
		}

		public static void SpawnRiver(Point position, ISectionPlacement sectionPlacement, int riverLength) {
			for (int i = 0; i < riverLength; i++) {
				SectionMapGenerator.RegisterHorizontalLane(position.Y + i + sectionPlacement.SectionStartPosition, true);
			}
			PlaceLevelFillingTile(position.Y + sectionPlacement.SectionStartPosition, sectionPlacement.CurrentCurve, riverLength, THUtils.ScriptableSingleton<GenericGraphicsSetup>.Instance.WaterMesh);

			// One wharf sits on the row before the river at the minimum edge, facing 180. The
			// other sits on the row after it at the maximum edge, facing 0.
			SpawnWharf(position.Y - 1, Direction.D180, sectionPlacement);
			SpawnWharf(position.Y + riverLength, Direction.D0, sectionPlacement);
		}

		private static void SpawnWharf(int position, Direction direction, ISectionPlacement sectionPlacement) {
			int x;
			if (direction == Direction.D180) {
				x = Section.SurroundingWidth.min;
			} else {
				x = Section.SurroundingWidth.max;
			}
			sectionPlacement.AddGraphicsElement(new Point(x, position),
				THUtils.ScriptableSingleton<GenericGraphicsSetup>.Instance.WharfMesh.GetMesh(22),
				direction);
		}

		/// <summary>
		/// Spans the whole graphics range, starting at its minimum.
		/// </summary>
		public static void PlaceLevelFillingTile(int logicalPosition, Curve curve, int length, Mesh meshToUse) {
			PlaceStreetTile(logicalPosition, curve, TotalWidth, WidthRange.min, length, meshToUse);
		}

		/// <summary>
		/// With an example range of -4 to 12 and a curve width of 8, the right side covers 4
		/// columns starting at -4. The left side covers 12 - 8 = 4 columns starting at 8.
		/// </summary>
		public static void PlaceSideGropund(int logicalPosition, Curve curve, int length, bool rightSide, Mesh meshToUse = null) {
			if (meshToUse == null) {
				meshToUse = curve.Biome.DefaultGroundMesh;
			}
			if (rightSide) {
				PlaceStreetTile(logicalPosition, curve, -WidthRange.min, WidthRange.min, length, meshToUse);
			} else {
				PlaceStreetTile(logicalPosition, curve, WidthRange.max - curve.Width, curve.Width, length, meshToUse);
			}
		}

		/// <summary>
		/// Converts a left-edge column and a width into a centred offset, then stretches the mesh
		/// over length rows.
		/// </summary>
		public static void PlaceStreetTile(int logicalPosition, Curve curve, int width, float horizontalPosition, int length, Mesh meshToUse) {
			// For a curve width of 8, a tile width of 4 and a position of 2: 2 - 3 + 1.5 gives
			// 0.5, the centre of columns 2 to 5 relative to the curve centre.
			horizontalPosition -= curve.Width * 0.5f - 1;
			horizontalPosition += (width - 1) * 0.5f;
			Point worldPosition = new Point(curve.GetWorldPosition(logicalPosition));
			if (curve.IsRightDirection) {
				// The half-length offset centres a mesh scaled to length along the run. For a
				// length of 3 that offset is 1.
				Vector3 offset = new Vector3(length * 0.5f - 0.5f, 0, horizontalPosition);
				Vector3 scale = new Vector3(length, 1, width);
				_layout.AddMesh(worldPosition, curve, meshToUse, Point.One, scale, offset);
			} else {
				// For the other direction, the axes are swapped and the across position is shifted
				// one more unit.
				horizontalPosition -= 1;
				Vector3 offset = new Vector3(horizontalPosition, 0, length * 0.5f - 0.5f);
				Vector3 scale = new Vector3(width, 1, length);
				_layout.AddMesh(worldPosition, curve, meshToUse, Point.One, scale, offset);
			}
		}
	}

	public class StreetGraphicsManager : THUtils.ScriptableSingleton<StreetGraphicsManager> {
		private const int MaxSegmentLength = 6;

		[SerializeField]
		private Mesh _verticalStripesMesh;
		[SerializeField]
		private Mesh _horizontalStripesMesh;
		[SerializeField]
		private VaryingLengthMesh _carTrailMesh;
		[SerializeField]
		private Mesh _streetLampMesh;

		public VaryingLengthMesh CarTrailsMesh
		{
			get
			{
				return _carTrailMesh;
			}
		}

		public Mesh VerticalStripesMesh
		{
			get
			{
				return _verticalStripesMesh;
			}
		}

		public Mesh HorizontalStripesMesh
		{
			get
			{
				return _horizontalStripesMesh;
			}
		}

		public Mesh StreetLampMesh
		{
			get
			{
				return _streetLampMesh;
			}
		}

		/// <summary>
		/// One entry per logical row, keyed by absolute row.
		/// </summary>
		private Dictionary<int, LaneInformation> _laneInfoInfos;

		public void Initialize() {
			_laneInfoInfos = new Dictionary<int, LaneInformation>();
		}

		public void RegisterSection(int logicalStartPosition, int length, Curve curve) {
			for (int i = logicalStartPosition; i < logicalStartPosition + length; i++) {
				// Dictionary.Add throws if a row is registered twice.
				_laneInfoInfos.Add(i, new LaneInformation(curve.Width, curve));
			}
		}

		public void RegisterBlockedTile(int logicalPosition, Point relativePosition) {
			// relativePosition.Y picks the row relative to logicalPosition, and X is the column
			// relative to the lane centre.
			_laneInfoInfos[logicalPosition + relativePosition.Y].RegisterBlockedTile(relativePosition.X);
		}

		private int _logicalEndPosition;
		public void PlaceGraphics(GenericGraphicsLayout layout, SectionMap map) {
			// The first and last keys are taken in enumeration order, so rows are expected to be
			// registered in ascending, consecutive order. The end is exclusive.
			int startPosition = _laneInfoInfos.Keys.ToArray()[0];
			_logicalEndPosition = _laneInfoInfos.Keys.ToArray()[_laneInfoInfos.Count - 1] + 1;

			PlaceStreetTiles(map, startPosition);
			PlaceCenterStripes(layout, map, startPosition);

			PlaceSidewalkTiles(layout, map, startPosition, StreetArea.RightSidewalk);
			PlaceSidewalkTiles(layout, map, startPosition, StreetArea.RightInner);
			PlaceSidewalkTiles(layout, map, startPosition, StreetArea.LeftSidewalk);
			PlaceSidewalkTiles(layout, map, startPosition, StreetArea.LeftInner);

			PlaceStreetLamps(layout, map, startPosition);

			// Blocked rows that are not horizontal street lanes get default ground on both sides,
			// one row at a time.
			for (int i = startPosition; i < _logicalEndPosition; i++) {
				if (map.HorizontalBlocked.Contains(i) && !map.HorizontalStreetLanes.Contains(i)) {
					SpecialVisuals.PlaceSideGropund(i, _laneInfoInfos[i].Curve, 1, true);
					SpecialVisuals.PlaceSideGropund(i, _laneInfoInfos[i].Curve, 1, false);
				}
			}
		}

		private void PlaceStreetLamps(GenericGraphicsLayout layout, SectionMap map, int startPosition) {
			for (int i = startPosition; i < _logicalEndPosition; i++) {
			}
		}

		private void PlaceStreetTiles(SectionMap map, int startPosition) {
			int startLogicalPosition = startPosition;
			// Each pass handles one run of rows and advances by at least one, so the loop always
			// ends.
			while (startLogicalPosition < _logicalEndPosition) {
				bool partlySpawnable;
				int lengthOfFreeTiles = GetDistanceToNextInterruption(startLogicalPosition, map.HorizontalStreetLanes, StreetArea.Street, out partlySpawnable);
				// A negative distance marks a missing row, and it stops the whole street pass.
				if (lengthOfFreeTiles < 0) {
					break;
				}

				LaneInformation laneInformation = _laneInfoInfos[startLogicalPosition];
				// Park biomes never get merged street meshes. They fall through to the per-tile
				// branch.
				if (laneInformation.Curve.Biome.BiomeType == BiomeType.Park) {
					lengthOfFreeTiles = 0;
					partlySpawnable = true;
				}

				// A lane 8 wide has sidewalks 2 wide, so its merged street is 4 wide and starts at
				// column 2.
				if (lengthOfFreeTiles > 0 && laneInformation.Width > 2) {
					SpecialVisuals.PlaceStreetTile(startLogicalPosition, laneInformation.Curve, laneInformation.Width - 2 * laneInformation.SidewalkWidth, laneInformation.SidewalkWidth, lengthOfFreeTiles, laneInformation.Curve.Biome.StreetMesh);
				} else if (!map.HorizontalStreetLanes.Contains(startLogicalPosition) && partlySpawnable) {
					// Only free inner columns get single tiles. IsTileFree mirrors the index for
					// right-direction curves.
					for (int x = laneInformation.SidewalkWidth; x < laneInformation.Width - laneInformation.SidewalkWidth; x++) {
						if (laneInformation.IsTileFree(x)) {
							SpecialVisuals.PlaceStreetTile(startLogicalPosition, laneInformation.Curve, 1, x, 1, laneInformation.Curve.Biome.StreetMesh);
						}
					}
				}

				startLogicalPosition += Mathf.Max(1, lengthOfFreeTiles);
			}
		}

		private void PlaceCenterStripes(GenericGraphicsLayout layout, SectionMap map, int startPosition) {
			int startLogicalPosition = startPosition;
			while (startLogicalPosition < _logicalEndPosition - 1) {
				// The increment comes first, so the start row itself is never striped.
				startLogicalPosition++;

				if (map.HorizontalStreetLanes.Contains(startLogicalPosition)) {
					continue;
				}

				Curve curve = _laneInfoInfos[startLogicalPosition].Curve;
				// Skips the first 5 rows after the start of a direction-changing curve.
				if (startLogicalPosition - curve.LogicalStartPosition <= 5 && curve.IsChangingDirection) {
					continue;
				}

				LaneInformation laneInformation = _laneInfoInfos[startLogicalPosition];

				// Lanes narrower than 6 get no centre stripe.
				if (laneInformation.Width < 6) {
					continue;
				}

				if (laneInformation != null) {
					PlaceCenterStripe(layout, startLogicalPosition, laneInformation.Curve);
				}
				// The extra step after a stripe skips the next row, so stripes land on every other
				// row. A stripe at row 11 means row 13 is checked next.
				startLogicalPosition++;
			}
		}

		private void PlaceSidewalkTiles(GenericGraphicsLayout layout, SectionMap map, int startPosition, StreetArea area) {
			int startLogicalPosition = startPosition;
			while (startLogicalPosition < _logicalEndPosition) {
				LaneInformation laneInformation = _laneInfoInfos[startLogicalPosition];
				// Inner strips exist only when the sidewalk is 2 wide, which needs a lane wider
				// than 6.
				if (area == StreetArea.LeftInner || area == StreetArea.RightInner) {
					if (laneInformation.SidewalkWidth <= 1) {
						startLogicalPosition++;
						continue;
					}
				}
				// Positions count from 1 across the lane: right sidewalk 1, right inner 2, left
				// inner Width - 1, left sidewalk Width.
				int position = 0;
				switch (area) {
				case StreetArea.RightSidewalk:
					position = 1;
					break;
				case StreetArea.LeftSidewalk:
					position = laneInformation.Width;
					break;
				case StreetArea.RightInner:
					position = 2;
					break;
				case StreetArea.LeftInner:
					position = laneInformation.Width - 1;
					break;
				}

				bool partlySpawnable;
				int lengthFreeSidewalks = GetDistanceToNextInterruption(startLogicalPosition, map.HorizontalStreetLanes, area, out partlySpawnable);
				if (lengthFreeSidewalks < 0) {
					break;
				}

				if (lengthFreeSidewalks > 0) {
					// Runs longer than 8 rows are cut to 8.
					lengthFreeSidewalks = Mathf.Min(lengthFreeSidewalks, 8);
					PlaceSidewalkTiles(layout, startLogicalPosition, laneInformation.Curve, position, lengthFreeSidewalks);
				}

				startLogicalPosition += Mathf.Max(1, lengthFreeSidewalks);
			}
		}

		private void PlaceCenterStripe(GenericGraphicsLayout layout, int logicalPosition, Curve curve) {
			Point worldPosition = new Point(curve.GetWorldPosition(logicalPosition));
			if (curve.IsRightDirection) {
				// Centre stripes are shifted back one unit on Y for right-direction curves, or two
				// units on X otherwise, and turned 90 degrees for the second case.
				worldPosition.Y -= 1;
			} else {
				worldPosition.X -= 2;
			}
			int rotation = curve.IsRightDirection ? 0 : 90;
			layout.AddMesh(worldPosition, curve, VerticalStripesMesh, Point.One, Vector3.one, Vector3.zero, rotation);
		}

		private void PlaceSidewalkTiles(GenericGraphicsLayout layout, int logicalPosition, Curve curve, int horizontalOffset, int length) {
			Point worldPosition = new Point(curve.GetWorldPosition(logicalPosition));
			// Turns the 1-based position into an offset from the curve centre. For a width of 8,
			// position 1 becomes -3 and 8 becomes 4. For the other direction, these mirror to 3
			// and -4.
			if (curve.IsRightDirection) {
				horizontalOffset -= curve.Width / 2;
			} else {
				horizontalOffset = -horizontalOffset + curve.Width / 2;
			}

			VaryingLengthMesh mesh = curve.Biome.SidewalkMesh;
			if (curve.IsRightDirection) {
				Vector3 offset = new Vector3(0, 0, horizontalOffset);
				// The sidewalk mesh for the run length is turned 90 degrees for right-direction
				// curves and 0 otherwise.
				layout.AddMesh(worldPosition, curve, mesh.GetMesh(length), Point.One, Vector3.one, offset, 90);
			} else {
				Vector3 offset = new Vector3(horizontalOffset, 0, 0);
				layout.AddMesh(worldPosition, curve, mesh.GetMesh(length), Point.One, Vector3.one, offset, 0);
			}
		}

		private enum StreetArea {
			Street,
			RightSidewalk,
			LeftSidewalk,
			RightInner,
			LeftInner
		}

		/// <summary>
		/// Returns how many rows from logicalPosition can share one mesh for the given area, capped
		/// at MaxSegmentLength and at the end row. A return of 0 with partlySpawnable false means
		/// the row sits in the turning part of a curve. A return of -1 means the very first row had
		/// no lane.
		/// </summary>
		private int GetDistanceToNextInterruption(int logicalPosition, List<int> horizontalLanes, StreetArea streetArea, out bool partlySpawnable) {
			partlySpawnable = true;
			if (logicalPosition >= _logicalEndPosition || _laneInfoInfos[logicalPosition] == null) {
				return 0;
			}
			int length = MaxSegmentLength;
			if (length + logicalPosition > _logicalEndPosition) {
				length = _logicalEndPosition - logicalPosition;
			}

			Curve curve = _laneInfoInfos[logicalPosition].Curve;
			// The first Width rows of a direction-changing curve are excluded entirely, even from
			// per-tile placement.
			if (logicalPosition - curve.LogicalStartPosition <= curve.Width - 1 && curve.IsChangingDirection) {
				partlySpawnable = false;
				return 0;
			}

			for (int i = 0; i < length; i++) {
				LaneInformation lane = _laneInfoInfos[i + logicalPosition];
				if (lane == null) {
					// Returns one less than the index, which is -1 when the first row is missing.
					// Callers treat that as a stop signal.
					return i - 1;
				}

				// A run ends at the first row with a blocked tile in the area, at a horizontal
				// lane, or at a row belonging to another curve. Starting at 10 with row 12 a
				// horizontal lane, the result is 2.
				if (!lane.IsStreetComplete(streetArea) || horizontalLanes.Contains(i + logicalPosition) || lane.Curve != curve) {
					return i;
				}
			}
			return length;
		}

		private class LaneInformation {
			public readonly Curve Curve;
			public readonly int Width;
			public readonly int SidewalkWidth;

			/// <summary>
			/// One flag per column, true where a tile is blocked. Index 0 is the leftmost column.
			/// </summary>
			private bool[] _nonTiles;

			public LaneInformation(int width, Curve curve) {
				Width = width;
				Curve = curve;
				// Lanes wider than 6 get sidewalks 2 wide, and all others get sidewalks 1 wide.
				if (width > 6) {
					SidewalkWidth = 2;
				} else {
					SidewalkWidth = 1;
				}
				_nonTiles = new bool[width];
			}

			public bool IsStreetComplete(StreetArea streetArea) {
				switch (streetArea) {
				case StreetArea.LeftSidewalk:
					return !_nonTiles[0];
				case StreetArea.LeftInner:
					return !_nonTiles[1];
				case StreetArea.RightSidewalk:
					return !_nonTiles[Width - 1];
				case StreetArea.RightInner:
					return !_nonTiles[Width - 2];
				default:
					// The street area is the span between the sidewalks. For a width of 8 with
					// sidewalks 2 wide, that is indices 2 to 5.
					for (int i = SidewalkWidth; i < Width - SidewalkWidth; i++) {
						if (_nonTiles[i]) {
							return false;
						}
					}
					return true;
				}
			}

			public void RegisterBlockedTile(int horizontalPosition) {
				// Maps a centre-relative column to an index. For a width of 8, -4 becomes 0 and 3
				// becomes 7. Columns outside the lane are ignored.
				int index = horizontalPosition + Width / 2;
				if (index < _nonTiles.Length && index >= 0) {
					_nonTiles[index] = true;
				}
			}

			public bool IsTileFree(int position) {
				if (Curve.IsRightDirection) {
					// Right-direction curves read the flags mirrored. For a width of 8, position 2
					// checks index 5.
					return !_nonTiles[_nonTiles.Length - (1 + position)];
				} else {
					return !_nonTiles[position];
				}
			}
		}
	}
}
