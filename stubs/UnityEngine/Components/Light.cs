// Stand-in for UnityEngine.Light and LightShadows (Unity cannot be had here): keeps the shadow setting; nothing is lit.
namespace UnityEngine
{
    /// <summary>
    /// Unity's LightShadows also has Soft; this stub has only None and Hard.
    /// </summary>
    public enum LightShadows { None, Hard }

    public class Light : Behaviour
    {
        [SerializeField] private LightShadows _shadows;

        public LightShadows shadows { get { return _shadows; } set { _shadows = value; } }
    }
}
