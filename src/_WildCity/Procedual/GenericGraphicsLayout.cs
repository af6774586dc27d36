/*
 * Stores graphics placements for meshes and prefabs, grouped by the logical position of their
 * point along a given curve. Consumers fetch a whole row at once through TryGetMeshes. Each holder
 * records its curve, its spawn state and a logical length taken from its footprint and scale.
 */
using System.Collections.Generic;
using _WildCity.Map;
using UnityEngine;

namespace _WildCity.Procedual
{
	public class GenericGraphicsLayout
	{
		public Dictionary<int, List<GraphicsPlacementHolder>> _map = new Dictionary<int, List<GraphicsPlacementHolder>>();

		public void AddMesh(Point point, Curve curve, Mesh mesh, Point size, Vector3 scale, Vector3 placementOffset, int rotation = 0, bool castShadow = true)
		{
			// A null mesh is ignored silently, and nothing is recorded.
			if (mesh == null)
				return;
			// The bucket key depends on the curve passed in. The same point under another curve
			// can land in a different bucket.
			int logicalPosition = curve.GetLogicalPosition(point);
			if (!_map.ContainsKey(logicalPosition))
				_map.Add(logicalPosition, new List<GraphicsPlacementHolder>());
			GraphicsPlacementHolder holder = new GraphicsPlacementHolder(mesh, point, rotation, size, scale, castShadow, curve);
			holder.PlacementOffset = placementOffset;
			_map[logicalPosition].Add(holder);
		}

		public void AddPrefab(Point point, Curve curve, Transform prefab, Point size, Vector3 scale, Vector3 placementOffset, int rotation, bool castShadow)
		{
			if (prefab == null)
				return;
			int logicalPosition = curve.GetLogicalPosition(point);
			if (!_map.ContainsKey(logicalPosition))
				_map.Add(logicalPosition, new List<GraphicsPlacementHolder>());
			GraphicsPlacementHolder holder = new GraphicsPlacementHolder(prefab, point, rotation, size, scale, castShadow, curve);
			holder.PlacementOffset = placementOffset;
			_map[logicalPosition].Add(holder);
		}

		public bool TryGetMeshes(int logicalPosition, out List<GraphicsPlacementHolder> meshes)
		{
			// Returns false when nothing was registered at that row.
			return _map.TryGetValue(logicalPosition, out meshes);
		}
	}

	public class GraphicsPlacementHolder
	{
		public readonly Mesh Mesh;
		public readonly Point Position;
		public readonly Transform Prefab;
		public readonly int Rotation;
		public Vector3 Scale;
		public Point Offset;
		public readonly bool CastShadow;
		public readonly Curve Curve;
		public readonly int LogicalLength;
		public Vector3 PlacementOffset = Vector3.zero;

		public GraphicsPlacementHolder(Mesh mesh, Point position, int rotation, Point size, Vector3 scale, bool castShadow, Curve curve)
		{
			Mesh = mesh;
			Rotation = rotation;
			Position = position;
			Scale = scale;
			IsSpawned = false;
			CastShadow = castShadow;
			Curve = curve;
			// GetUnspawnOffset reads Rotation and Scale, so both must be assigned before this
			// call.
			LogicalLength = GetUnspawnOffset(size);
		}

		public GraphicsPlacementHolder(Transform prefab, Point position, int rotation, Point size, Vector3 scale, bool castShadow, Curve curve)
		{
			Prefab = prefab;
			Position = position;
			Rotation = rotation;
			Scale = scale;
			IsSpawned = false;
			CastShadow = castShadow;
			Curve = curve;
			LogicalLength = GetUnspawnOffset(size);
		}

		public bool HasMesh { get { return Mesh != null; } }

		public bool HasPrefab { get { return Prefab != null; } }

		public bool IsSpawned { get; set; }

		/// <summary>
		/// Uses the footprint side that lies along the curve: X at 0 or 180 degrees, Y otherwise.
		/// It is scaled by Scale.z and rounded up. Example: size (3,2), Scale.z 1.5 gives 5 at
		/// rotation 0 and 3 at rotation 90.
		/// </summary>
		int GetUnspawnOffset(Point size)
		{
			if (Rotation == 0 || Rotation == 180)
				return Mathf.CeilToInt(Mathf.Abs(size.X * Scale.z));
			else
				return Mathf.CeilToInt(Mathf.Abs(size.Y * Scale.z));
		}
	}
}
