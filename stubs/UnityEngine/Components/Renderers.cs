// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (Unity cannot be had here): they keep what is set; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _sharedMaterial;
        bool _ownsMaterial;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial { get { return _sharedMaterial; } set { _sharedMaterial = value; _ownsMaterial = false; } }

        // As in Unity, reading material gives this renderer its own copy of the shared material the first time.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>
    /// Unity's SkinnedMeshRenderer also has sharedMesh and bones; this stub adds nothing to
    /// Renderer.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
    }
}
