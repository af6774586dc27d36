// Stand-in for AdvancedInspector's UDictionary (the asset is not here): a Dictionary that Unity's serialization
// (JsonUtility, Object.Instantiate, assets) keeps through two parallel lists, keys and values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedInspector
{
    [Serializable]
    public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] List<TKey> keys = new List<TKey>();
        [SerializeField] List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(Keys);
            values = new List<TValue>(Values);
        }

        // A repeated key keeps its last value; a null key or a key without a value is dropped.
        public void OnAfterDeserialize()
        {
            Clear();
            if (keys == null || values == null) return;
            for (int i = 0; i < keys.Count && i < values.Count; i++)
                if (keys[i] != null) this[keys[i]] = values[i];
        }
    }
}
