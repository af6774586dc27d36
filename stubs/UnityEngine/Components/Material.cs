// Stand-in for UnityEngine.Material (Unity cannot be had here): a material keeps the float properties set on it; nothing is shaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private List<string> _floatNames = new List<string>();
        [SerializeField] private List<float> _floatValues = new List<float>();

        /// <summary>
        /// Unity's Material has no parameterless constructor; it needs a shader or a material to
        /// copy.
        /// </summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            _floatNames = new List<string>(source._floatNames);
            _floatValues = new List<float>(source._floatValues);
        }

        public void SetFloat(string propertyName, float value)
        {
            int i = _floatNames.IndexOf(propertyName);
            if (i >= 0) _floatValues[i] = value;
            else { _floatNames.Add(propertyName); _floatValues.Add(value); }
        }

        public float GetFloat(string propertyName)
        {
            int i = _floatNames.IndexOf(propertyName);
            return i >= 0 ? _floatValues[i] : 0f;
        }
    }
}
