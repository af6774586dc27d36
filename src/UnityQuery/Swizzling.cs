/*
 * Extension methods that build new Unity vectors from an existing one. They either replace one
 * component (WithX, WithY, WithZ) or copy two components of a Vector3 into a Vector2. The source
 * vector is a struct and stays unchanged.
 */
using UnityEngine;
 
namespace UnityQuery {
 
	/// <summary>
	/// Swizzling operations for <see cref="Vector2"/> and <see cref="Vector3"/>.
	/// </summary>
	public static class Swizzling {
 
		// X
 
		public static Vector2 WithX (this Vector2 v, float newX) {
			return new Vector2(newX, v.y);
		}
 
		public static Vector3 WithX (this Vector3 v, float newX) {
			return new Vector3(newX, v.y, v.z);
		}
 
		// Y
 
		public static Vector2 WithY (this Vector2 v, float newY) {
			return new Vector2(v.x, newY);
		}
 
		public static Vector3 WithY (this Vector3 v, float newY) {
			return new Vector3(v.x, newY, v.z);
		}
 
		// Z
 
		public static Vector3 WithZ (this Vector3 v, float newZ) {
			return new Vector3(v.x, v.y, newZ);
		}
 
		// XY
 
		public static Vector2 XY (this Vector3 v) {
			return new Vector2(v.x, v.y);
		}
 
		// XZ
 
		public static Vector2 XZ (this Vector3 v) {
			// Drops y: (1, 2, 3) gives (1, 3).
			return new Vector2(v.x, v.z);
		}
 
		// YZ
 
		public static Vector2 YZ (this Vector3 v) {
			return new Vector2(v.y, v.z);
		}
	}
 
}
