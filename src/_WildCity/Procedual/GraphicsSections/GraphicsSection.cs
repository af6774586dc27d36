/*
 * Serializable data for a reusable block of environment graphics: a length in rows and a list of
 * elements. Each element places a mesh or prefab at a local grid point, with a rotation, footprint
 * size, scale, placement offset and shadow flag.
 */
using System;
using System.Collections.Generic;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Procedual.GraphicsSections
{
	[Serializable]
	public class GraphicsSection
	{
		[SerializeField]
		private int _length = 1;

		[SerializeField]
		private List<GraphicsSectionElement> _elements = new List<GraphicsSectionElement>();

		public int Length { get { return _length; } }

		public List<GraphicsSectionElement> Elements { get { return _elements; } }
	}

	[Serializable]
	public class GraphicsSectionElement
	{
		/// <summary>
		/// EnviormentGraphicsPlacer uses Mesh when it is set and Prefab otherwise.
		/// </summary>
		public Mesh Mesh;
		public Transform Prefab;
		public Point Position;
		public Direction Rotation = Direction.D0;
		public Point Size = new Point(1, 1);
		public Vector3 Scale = Vector3.one;
		public Vector3 PlacementOffset;
		public bool CastShadow = true;
	}
}
