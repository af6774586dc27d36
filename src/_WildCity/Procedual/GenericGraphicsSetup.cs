/*
 * A singleton asset that exposes its serialized street center strip, wharf and water meshes
 * read-only. MeshTile wraps a single mesh as a GraphicsTile.
 */
using _WildCity.Data;
using _WildCity.Procedual.GraphicsSections;
using THUtils;
using UnityEngine;

namespace _WildCity.Procedual
{
	public class GenericGraphicsSetup : ScriptableSingleton<GenericGraphicsSetup>
	{

		[SerializeField]
		private Mesh _streetCenterStrip;

		public Mesh StreetCenterStrip { get { return _streetCenterStrip; } }


		[SerializeField]
		private VaryingLengthMesh _wharfMesh;

		public VaryingLengthMesh WharfMesh { get { return _wharfMesh; } }

		[SerializeField]
		private Mesh _waterMesh;

		public Mesh WaterMesh { get { return _waterMesh; } }
	}

	/// <summary>
	/// Has no members and serves only as the common base type for tiles.
	/// </summary>
	public abstract class GraphicsTile
	{
	}

	public class MeshTile : GraphicsTile
	{
		public readonly Mesh Mesh;

		public MeshTile(Mesh mesh)
		{
			Mesh = mesh;
		}
	}
}
