/*
 * Holds prebuilt meshes for a range of lengths and returns the one that matches a requested
 * length. The season settings can name a replacement asset, and when they do, the whole lookup is
 * handed to it first.
 */
using System.Collections.Generic;
using AdvancedInspector;
using _WildCity.Procedual;
using UnityEngine;

public class VaryingLengthMesh : ScriptableObject {
	[SerializeField]
	private Mesh _mesh;
	[SerializeField]
	private bool _isHorizontalLane;
	[SerializeField]
	private Mesh _endMesh;
	[SerializeField]
	private float _rotationOffset;
	/// <summary>
	/// Shown in the inspector only when IsNotHorizontalLane returns true, because horizontal lanes
	/// never read the range.
	/// </summary>
	[SerializeField]
	[Inspect("IsNotHorizontalLane")]
	[RangeValue(1, 20)]
	private AdvancedInspector.RangeInt _lengthRange = new AdvancedInspector.RangeInt(1, 5);

	/// <summary>
	/// Indexed by length minus _lengthRange.min. Horizontal lanes read only entry 0.
	/// </summary>
	[SerializeField]
	private List<Mesh> _builtMeshes = new List<Mesh>();

	public Mesh GetMesh(int pathLength) {
		VaryingLengthMesh replacenet;
		// The replacement's own GetMesh does the rest of the work, including clamping against its
		// own range.
		if (THUtils.ScriptableSingleton<SeasonSettings>.Instance.HasReplacementVaryingMesh(this, out replacenet)) {
			return replacenet.GetMesh(pathLength);
		}

		if (_isHorizontalLane) return _builtMeshes[0];

		if (pathLength > _lengthRange.max) {
			Debug.Log("Required Mesh Length exeeds setup", this);
			pathLength = _lengthRange.max;
		}
		if (pathLength < _lengthRange.min) {
			Debug.Log("Required Mesh Length is too small", this);
			pathLength = _lengthRange.min;
		}
		// Lengths outside the range are clamped first. With a range of 1 to 5, a request for 7
		// becomes 5 and returns index 4, and a request for 3 returns index 2.
		return _builtMeshes[pathLength - _lengthRange.min];
	}

	private bool IsNotHorizontalLane()
	{
		return !_isHorizontalLane;
	}
}
