// Stand-in for UnityEngine.Resources (Unity cannot be had here): assets are JSON files under RootPath, loaded once
// per path and cached.
//
// Asset format: one file per asset, <RootPath>/<path>.json, loaded by Resources.Load("<path>"). Types are named by
// full name (nested types with '+', e.g. "Items+AnimalDict") or by simple name where only one UnityEngine.Object
// class has it. The asset's name is its file name. // comments and trailing commas are allowed; an enum field may
// also be given by its name ("Medium") where JsonUtility writes its number.
//
// ScriptableObject (or an art asset such as a Material): "data" holds the serialized fields exactly as JsonUtility
// writes them (fields left out keep their defaults); they are filled before Awake/OnEnable run.
//   { "type": "_WildCity.Powerups.ShieldPowerup", "data": { "_duration": 5.5, "_levels": [ 1, 2, 3 ] } }
//
// Prefab: a GameObject tree; every key but "type" may be left out (defaults: "active" true, "rect" false (true gives
// a RectTransform), "tag" "Untagged", "layer" 0, "enabled" true, no components, no children). The root's name is the
// file name; a child's is its "name". The Transform is always there: a "UnityEngine.Transform" or
// "UnityEngine.RectTransform" entry only gives its data (_localPosition, _localRotation, _localScale as {"x":..};
// RectTransform also _anchorMin, _anchorMax, _sizeDelta, _pivot). Components are added in order (with the ones their
// [RequireComponent] asks for; an entry of such a type then gives that one its data).
//   { "type": "GameObject", "active": true, "rect": false, "tag": "Coin", "layer": 0,
//     "components": [
//       { "type": "UnityEngine.Transform", "data": { "_localPosition": { "x": 0, "y": 1, "z": 0 } } },
//       { "type": "Coin", "enabled": true, "data": { "_value": 1, "_model": "#Model", "_pickupSound": "Audio/Coin" } } ],
//     "children": [
//       { "name": "Model", "active": true, "components": [ { "type": "CoinModel", "data": { "_mesh": "Meshes/Coin" } } ],
//         "children": [] } ] }
//
// References (fields of a UnityEngine.Object type, also in lists and arrays) are strings in "data":
//   "#" the prefab's root, "#Model/Shine" the GameObject at that path below the root (inside the same prefab only);
//   any other string a Resources path, e.g. "Prefabs/Coin" or "Powerup/ShieldPowerup".
//   A Component-typed field gets that GameObject's (or the loaded prefab root's) component of the field's type.
//   Where no file is at the path and the field's type is an art type (not GameObject, Component or ScriptableObject:
//   Mesh, Material, Sprite, AudioClip, ...), a blank one named after the path's last part stands in (one per path
//   and type). null or "" is no reference.
// A UnityEvent's persistent calls (as wired in Unity's inspector) are its "m_Calls": a target and a parameterless
// public method, the target a GameObject reference whose component has that method, e.g. a Button's
//   "m_OnClick": { "m_Calls": [ { "m_Target": "#", "m_MethodName": "Purchase" } ] }
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        static readonly Dictionary<Object, string> _paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static bool _assembliesLoaded;

        // Where the asset files are: Resources/ beside the program.
        public static string RootPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type) { return Pick(Asset(path), type); }

        // Every asset of type T in the folder at path and its subfolders (or the file at path), in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var full = Path.Combine(RootPath, Clean(path));
            var files = Directory.Exists(full) ? Directory.GetFiles(full, "*.json", SearchOption.AllDirectories)
                : File.Exists(full + ".json") ? new[] { full + ".json" } : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            var found = new List<T>();
            foreach (var file in files)
            {
                var relative = Path.GetRelativePath(RootPath, file);
                var item = Pick(Asset(relative.Substring(0, relative.Length - 5)), typeof(T)) as T;
                if (item != null) found.Add(item);
            }
            return found.ToArray();
        }

        // A reference read from serialized data (see the format above).
        internal static Object LoadReference(string path, Type type)
        {
            var asset = Asset(path);
            if (asset == null && IsArt(type)) return Placeholder(path, type);
            var result = Pick(asset, type);
            if (result == null) Debug.LogError("Resources: no " + type.Name + " at '" + path + "'");
            return result;
        }

        // The path an object was loaded from (also for a component of a loaded prefab's root), or null.
        internal static string PathOf(Object obj)
        {
            if (obj == null) return null;
            string path;
            if (_paths.TryGetValue(obj, out path)) return path;
            var c = obj as Component;
            return c != null && _paths.TryGetValue(c.gameObject, out path) ? path : null;
        }

        static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static bool IsArt(Type t)
        {
            return t != typeof(Object) && !t.IsAbstract && !typeof(GameObject).IsAssignableFrom(t)
                && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);
        }

        static Object Pick(Object asset, Type type)
        {
            if (asset == null) return null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = asset as GameObject;
                return go == null ? null : go.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static void Remember(string path, Object asset)
        {
            _assets[path] = asset;
            _paths[asset] = path;
        }

        static Object Placeholder(string path, Type type)
        {
            path = Clean(path);
            var key = path + "|" + type.FullName;
            Object placeholder;
            if (_placeholders.TryGetValue(key, out placeholder)) return placeholder;
            placeholder = (Object)SerializationRules.CreateInstance(type);
            placeholder.name = path.Substring(path.LastIndexOf('/') + 1);
            _placeholders[key] = placeholder;
            _paths[placeholder] = path;
            return placeholder;
        }

        static Object Asset(string path)
        {
            path = Clean(path);
            if (path.Length == 0) return null;
            Object asset;
            if (_assets.TryGetValue(path, out asset)) return asset;
            var file = Path.Combine(RootPath, path + ".json");
            if (!File.Exists(file)) return null;
            try
            {
                using (var doc = SerializedReader.Parse(File.ReadAllText(file)))
                    return Build(path, doc.RootElement);
            }
            catch (Exception e)
            {
                _assets.Remove(path);
                Debug.LogError("Resources: cannot load '" + path + "': " + e.Message);
                return null;
            }
        }

        static Object Build(string path, JsonElement json)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var typeName = Str(json, "type");
            var type = FindType(typeName);
            if (type == typeof(GameObject)) return BuildPrefab(path, name, json);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Resources: '" + path + "' has an unknown, ambiguous or unfit asset type '" + typeName + "'");
                return null;
            }
            var asset = (Object)SerializationRules.CreateInstance(type);
            asset.name = name;
            Remember(path, asset);
            JsonElement data;
            if (json.TryGetProperty("data", out data)) new SerializedReader(null).Fill(data, asset);
            var so = asset as ScriptableObject;
            if (so != null) so.Created();
            return asset;
        }

        // Two passes: the whole tree with its components first, then their data, so "#..." references find their
        // targets anywhere in the prefab.
        static GameObject BuildPrefab(string path, string name, JsonElement json)
        {
            var data = new List<KeyValuePair<Component, JsonElement>>();
            var root = BuildObject(json, null, data);
            root.name = name;
            Remember(path, root);
            var reader = new SerializedReader(root);
            foreach (var p in data) reader.Fill(p.Value, p.Key);
            return root;
        }

        static GameObject BuildObject(JsonElement json, Transform parent, List<KeyValuePair<Component, JsonElement>> data)
        {
            var go = GameObject.CreateAsset(Str(json, "name") ?? "GameObject", Bool(json, "rect", false));
            if (parent != null) go.transform.SetParent(parent, false);
            go.tag = Str(json, "tag") ?? go.tag;
            JsonElement e;
            if (json.TryGetProperty("layer", out e)) go.layer = e.GetInt32();
            var claimed = new List<Component>();
            if (json.TryGetProperty("components", out e))
                foreach (var entry in e.EnumerateArray())
                {
                    var type = FindType(Str(entry, "type"));
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Resources: unknown component type '" + Str(entry, "type") + "' on " + go.name);
                        continue;
                    }
                    var c = type.IsInstanceOfType(go.transform) ? go.transform
                        : go._components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    claimed.Add(c);
                    SetEnabled(c, Bool(entry, "enabled", true));
                    JsonElement d;
                    if (entry.TryGetProperty("data", out d)) data.Add(new KeyValuePair<Component, JsonElement>(c, d));
                }
            if (json.TryGetProperty("children", out e))
                foreach (var child in e.EnumerateArray()) BuildObject(child, go.transform, data);
            go.SetActive(Bool(json, "active", true));
            return go;
        }

        // Behaviours, and components with their own enabled switch (renderers).
        static void SetEnabled(Component c, bool value)
        {
            var b = c as Behaviour;
            if (b != null) { b.enabled = value; return; }
            var p = c.GetType().GetProperty("enabled", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite && p.PropertyType == typeof(bool)) p.SetValue(c, value);
        }

        static string Str(JsonElement json, string key)
        {
            JsonElement e;
            return json.ValueKind == JsonValueKind.Object && json.TryGetProperty(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
        }

        static bool Bool(JsonElement json, string key, bool defaultValue)
        {
            JsonElement e;
            if (!json.TryGetProperty(key, out e)) return defaultValue;
            return e.ValueKind == JsonValueKind.True || e.ValueKind != JsonValueKind.False && defaultValue;
        }

        // By full name, else by simple name if one UnityEngine.Object class has it; the game's assembly is loaded
        // if it is not yet.
        static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type type;
            if (_types.TryGetValue(name, out type)) return type;
            type = Search(name);
            if (type == null && !_assembliesLoaded)
            {
                _assembliesLoaded = true;
                var names = new List<AssemblyName> { new AssemblyName("WildCity") };
                var entry = Assembly.GetEntryAssembly();
                if (entry != null) names.AddRange(entry.GetReferencedAssemblies());
                foreach (var n in names)
                {
                    try { Assembly.Load(n); }
                    catch (Exception) { }
                }
                type = Search(name);
            }
            if (type != null) _types[name] = type;
            return type;
        }

        static Type Search(string name)
        {
            var engine = typeof(Object).Assembly;
            Type bySimpleName = null;
            int count = 0;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || a != engine && !a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name)) continue;
                var t = a.GetType(name, false);
                if (t != null) return t;
                foreach (var x in Types(a))
                    if (x.Name == name && typeof(Object).IsAssignableFrom(x)) { bySimpleName = x; count++; }
            }
            return count == 1 ? bySimpleName : null;
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
