/*
 * ScriptableObject asset that bundles the settings of one biome. These are its type, default level
 * width, street and default ground meshes, and a variable-length sidewalk mesh. It also holds a
 * minimum distance between horizontal sections and the graphics sections used for level start,
 * level end and curves. All values are set in the inspector and exposed only through read-only
 * properties.
 */
using UnityEngine;

namespace _WildCity.Procedual.GraphicsSections
{
	public class BiomeHolder : ScriptableObject
	{
		[SerializeField]
		private BiomeType _biomeType;

		[SerializeField]
		private int _defaultLevelWidth = 6;

		[SerializeField]
		private Mesh _streetMesh;

		[SerializeField]
		private Mesh _defaultGroundMesh;

		/// <summary>
		/// VaryingLengthMesh supplies meshes for a requested length through GetMesh.
		/// </summary>
		[SerializeField]
		private VaryingLengthMesh _sidewalkMesh;

		[SerializeField]
		private int _minHorizontalSectionDistance = 2;

		[SerializeField]
		private GraphicsSectionBehaviour _startSection;

		[SerializeField]
		private GraphicsSectionBehaviour _levelendSection;

		[SerializeField]
		private GraphicsSectionBehaviour _curveGraphicsSection;

		public BiomeType BiomeType { get { return _biomeType; } }

		public int DefaultLevelWidth { get { return _defaultLevelWidth; } }

		public Mesh StreetMesh { get { return _streetMesh; } }

		public Mesh DefaultGroundMesh { get { return _defaultGroundMesh; } }

		public VaryingLengthMesh SidewalkMesh { get { return _sidewalkMesh; } }

		public int MinHorizontalSectionDistance { get { return _minHorizontalSectionDistance; } }

		public GraphicsSectionBehaviour StartSection { get { return _startSection; } }

		public GraphicsSectionBehaviour LevelendSection { get { return _levelendSection; } }

		public GraphicsSectionBehaviour CurveGraphicsSection { get { return _curveGraphicsSection; } }
	}
}
