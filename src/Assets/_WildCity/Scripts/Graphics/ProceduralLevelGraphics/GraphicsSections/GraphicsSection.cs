using System;
using System.Collections.Generic;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Procedual.GraphicsSections
{
	// A strip of environment graphics Length rows long. Each element sits at Position: X across the street as in a
	// section (the street spans -width/2 .. width/2 - 1), Y the row from the strip's start.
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

	// A mesh or a prefab of a graphics section; Rotation and PlacementOffset (x across, z along the street) are
	// relative to the street direction.
	[Serializable]
	public class GraphicsSectionElement
	{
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
