// Stand-in for UnityEngine.Mesh (Unity cannot be had here): vertex data kept as set (arrays are copied in and out, as in Unity); a blank placeholder has no vertices.
namespace UnityEngine
{
    public class Mesh : Object
    {
        [SerializeField] private Vector3[] _vertices = new Vector3[0];
        [SerializeField] private Vector3[] _normals = new Vector3[0];
        [SerializeField] private Vector2[] _uv = new Vector2[0];
        [SerializeField] private Color32[] _colors32 = new Color32[0];

        public int vertexCount { get { return _vertices == null ? 0 : _vertices.Length; } }
        /// <summary>
        /// Unlike in Unity, vertices and normals cannot be set here; they stay as serialized.
        /// </summary>
        public Vector3[] vertices { get { return Copy(_vertices); } }
        public Vector3[] normals { get { return Copy(_normals); } }
        public Vector2[] uv { get { return Copy(_uv); } set { if (Fits(value, "uv")) _uv = Copy(value); } }
        public Color32[] colors32 { get { return Copy(_colors32); } set { if (Fits(value, "colors")) _colors32 = Copy(value); } }

        static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }

        // A vertex channel must be empty or have one entry per vertex.
        bool Fits(System.Array value, string channel)
        {
            if (value == null || value.Length == 0 || value.Length == vertexCount) return true;
            Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }
    }
}
