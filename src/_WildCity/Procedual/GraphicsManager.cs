/*
 * Singleton that turns a GenericGraphicsLayout into scene objects as the camera moves. After the
 * first SetGraphicsLayout call it listens to CameraNotifier. TrySpawnRow spawns every holder of a
 * row that is not already spawned. Prefabs come from the "Objects" pool, and plain meshes go onto
 * reusable MeshFilter objects. CameraBottomPositionChanged removes every group whose expiry row
 * the camera bottom has reached. Each holder's IsSpawned flag links layout and scene: it is set on
 * spawn and cleared on unspawn.
 */
using System.Collections.Generic;
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.Procedual
{
	public class GraphicsManager : Singleton<GraphicsManager>
	{
		[SerializeField]
		private Material _meshMaterial;

		private GenericGraphicsLayout _layout;
		private CameraNotifier _cameraNotifier;

		// spawned graphics by the first row after the rows they cover
		private readonly Dictionary<int, List<SpawnedGraphics>> _spawned = new Dictionary<int, List<SpawnedGraphics>>();
		private readonly Stack<MeshFilter> _freeMeshObjects = new Stack<MeshFilter>();
		private readonly List<int> _dueRows = new List<int>();

		private class SpawnedGraphics
		{
			public GraphicsPlacementHolder Holder;
			public Transform Instance;
		}

		public void SetGraphicsLayout(GenericGraphicsLayout layout)
		{
			// Instances of the previous layout are removed and their holders reset before the new
			// layout is stored.
			UnspawnAll();
			_layout = layout;

			// Subscribes only once, on the first call; CameraNotifier.Instance must exist by then.
			// OnDestroy removes the handlers.
			if (_cameraNotifier == null)
			{
				_cameraNotifier = CameraNotifier.Instance;
				_cameraNotifier.TrySpawnRow += SpawnRow;
				_cameraNotifier.CameraBottomPositionChanged += UnspawnBehind;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (_cameraNotifier != null)
			{
				_cameraNotifier.TrySpawnRow -= SpawnRow;
				_cameraNotifier.CameraBottomPositionChanged -= UnspawnBehind;
			}
		}

		private void SpawnRow(int logicalPosition, Curve curve)
		{
			List<GraphicsPlacementHolder> holders;
			// Nothing happens when no layout is set or the layout has no holders for this row.
			if (_layout == null || !_layout.TryGetMeshes(logicalPosition, out holders))
			{
				return;
			}

			for (int i = 0; i < holders.Count; i++)
			{
				// Holders whose instance is still alive are skipped, so asking for the same row
				// again creates nothing new.
				if (!holders[i].IsSpawned)
				{
					Spawn(holders[i], logicalPosition);
				}
			}
		}

		private void Spawn(GraphicsPlacementHolder holder, int logicalPosition)
		{
			Vector3 position = holder.Position.AsVector3 + holder.PlacementOffset;
			Quaternion rotation = Quaternion.Euler(0f, holder.Rotation, 0f);

			Transform instance;
			if (holder.HasPrefab)
			{
				instance = PoolManager.Pools["Objects"].Spawn(holder.Prefab, position, rotation);
			}
			else
			{
				// Plain meshes share one material and reuse deactivated objects from
				// _freeMeshObjects when one is available.
				MeshFilter meshObject = GetMeshObject();
				meshObject.sharedMesh = holder.Mesh;
				instance = meshObject.transform;
				instance.position = position;
				instance.rotation = rotation;
			}

			instance.localScale = holder.Scale;
			holder.IsSpawned = true;

			// The expiry row is the start row plus the holder's length, with a minimum of one.
			// Spawned at row 20 with LogicalLength 3, the instance is keyed 23. A length of 0
			// still gives 21.
			int unspawnRow = logicalPosition + Mathf.Max(1, holder.LogicalLength);
			List<SpawnedGraphics> row;
			if (!_spawned.TryGetValue(unspawnRow, out row))
			{
				row = new List<SpawnedGraphics>();
				_spawned.Add(unspawnRow, row);
			}

			row.Add(new SpawnedGraphics { Holder = holder, Instance = instance });
		}

		private void UnspawnBehind(int bottomLogicalPosition, Curve curve)
		{
			_dueRows.Clear();
			// Due keys are gathered first because removing entries from a Dictionary while
			// enumerating it throws.
			foreach (int unspawnRow in _spawned.Keys)
			{
				// The test uses <=, so a group keyed exactly at the camera bottom is removed as
				// well.
				if (unspawnRow <= bottomLogicalPosition)
				{
					_dueRows.Add(unspawnRow);
				}
			}

			for (int i = 0; i < _dueRows.Count; i++)
			{
				Unspawn(_spawned[_dueRows[i]]);
				_spawned.Remove(_dueRows[i]);
			}
		}

		private void UnspawnAll()
		{
			foreach (List<SpawnedGraphics> row in _spawned.Values)
			{
				Unspawn(row);
			}

			_spawned.Clear();
		}

		private void Unspawn(List<SpawnedGraphics> row)
		{
			for (int i = 0; i < row.Count; i++)
			{
				SpawnedGraphics spawned = row[i];
				// IsSpawned is reset even when the instance has already been destroyed, so the
				// holder can spawn again later.
				spawned.Holder.IsSpawned = false;
				if (spawned.Instance == null)
				{
					continue;
				}

				if (spawned.Holder.HasPrefab)
				{
					PoolManager.Pools["Objects"].Despawn(spawned.Instance);
				}
				else
				{
					spawned.Instance.gameObject.SetActive(false);
					// Mesh objects are deactivated and stacked for reuse by GetMeshObject instead
					// of being destroyed.
					_freeMeshObjects.Push(spawned.Instance.GetComponent<MeshFilter>());
				}
			}
		}

		private MeshFilter GetMeshObject()
		{
			// Pops until it finds a live object and discards destroyed entries. If the stack runs
			// out, it builds a new child with a MeshFilter, a MeshRenderer and _meshMaterial.
			while (_freeMeshObjects.Count > 0)
			{
				MeshFilter meshFilter = _freeMeshObjects.Pop();
				if (meshFilter != null)
				{
					meshFilter.gameObject.SetActive(true);
					return meshFilter;
				}
			}

			GameObject meshObject = new GameObject("GraphicsMesh", typeof(MeshFilter), typeof(MeshRenderer));
			meshObject.transform.SetParent(transform, false);
			meshObject.GetComponent<MeshRenderer>().sharedMaterial = _meshMaterial;
			return meshObject.GetComponent<MeshFilter>();
		}
	}
}
