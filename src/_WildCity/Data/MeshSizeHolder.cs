/*
 * Stores per-mesh data in a serialized asset, keyed by mesh name: a size as a Point and a flag for
 * ignoring snow. Getters fall back to Point.One or false when the mesh is null or has no entry,
 * and setters add or overwrite the entry.
 */
using System;
using _WildCity.Map;
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Data
{
    public class MeshSizeHolder : ScriptableSingleton<MeshSizeHolder>
    {
        [Serializable]
        private class SizeDIctionary : UDictionary<string, Point>
        {
        }

        [Serializable]
        private class IgnoreSnowDictionary : UDictionary<string, bool>
        {
        }

        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        [SerializeField] private SizeDIctionary _sizeDictionary = new SizeDIctionary();
        [SerializeField] private IgnoreSnowDictionary _ignoreSnowDictionary = new IgnoreSnowDictionary();

        public bool GetIgnoreSnow(Mesh mesh)
        {
            if (mesh == null)
            {
                return false;
            }

            bool result;
            // Lookup is by name, so meshes with the same name share one entry.
            if (_ignoreSnowDictionary.TryGetValue(mesh.name, out result))
            {
                return result;
            }

            return false;
        }

        public void SetIgnoreSnow(Mesh mesh, bool ignoreSnow)
        {
            // The mesh must not be null, since its name is read without a check.
            if (_ignoreSnowDictionary.ContainsKey(mesh.name))
            {
                _ignoreSnowDictionary[mesh.name] = ignoreSnow;
            }
            else
            {
                _ignoreSnowDictionary.Add(mesh.name, ignoreSnow);
            }
        }

        public Point GetSize(Mesh mesh)
        {
            if (mesh == null)
            {
                return Point.One;
            }
            
            Point result;
            if (_sizeDictionary.TryGetValue(mesh.name, out result))
            {
                return result;
            }

            return Point.One;
        }

        /// <summary>
        /// Overwrites any size already stored under this name; no other entry is touched.
        /// </summary>
        public void SetCustomSize(Mesh mesh, Point size)
        {
            if (_sizeDictionary.ContainsKey(mesh.name))
            {
                _sizeDictionary[mesh.name] = size;
            }
            else
            {
                _sizeDictionary.Add(mesh.name, size);
            }
        }
    }
}
