// Stand-in for PathologicalGames.SpawnPool (the PoolManager asset is not here): Spawn reuses a despawned instance of
// the prefab (moved and reactivated) or instantiates a new one, under the given parent or else the pool's group;
// Despawn deactivates an instance and puts it back under the group. A spawned ParticleSystem is despawned by the pool
// once it has stopped playing, as PoolManager does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        internal string poolName;
        readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();

        public Transform group { get { return transform; } }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (Find(prefabPool.prefab) != null)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": prefab '" + prefabPool.prefab.name + "' already has a PrefabPool here.");
                return;
            }
            _prefabPools.Add(prefabPool);
        }

        // Adds an instance made elsewhere to the PrefabPool of the prefab named prefabName, as spawned or as despawned.
        public void Add(Transform instance, string prefabName, bool despawn = false, bool parent = true)
        {
            var prefabPool = _prefabPools.Find(p => p.prefab != null && p.prefab.name == prefabName);
            if (prefabPool == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": PrefabPool " + prefabName + " not found.");
                return;
            }
            if (parent) instance.SetParent(group, !(instance is RectTransform));
            if (despawn)
            {
                instance.gameObject.SetActive(false);
                prefabPool.despawned.Add(instance);
            }
            else prefabPool.spawned.Add(instance);
        }

        public Transform Spawn(Transform prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity, null); }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab, pos, rot, null); }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab.transform, pos, rot, null); }

        public Transform Spawn(GameObject prefab, Transform parent) { return Spawn(prefab.transform, Vector3.zero, Quaternion.identity, parent); }

        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab, pos, rot, null); }

        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var emitter = Spawn(prefab.transform, pos, rot, parent).GetComponent<ParticleSystem>();
            StartCoroutine(DespawnWhenDone(emitter));
            return emitter;
        }

        public void Despawn(Transform instance)
        {
            var prefabPool = _prefabPools.Find(p => p.spawned.Exists(t => ReferenceEquals(t, instance)));
            if (prefabPool == null)
            {
                if (instance != null) Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " has not been spawned by this pool.");
                return;
            }
            prefabPool.spawned.Remove(instance);
            if (instance == null || _destroyed) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(group, !(instance is RectTransform));
            prefabPool.despawned.Add(instance);
        }

        Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var prefabPool = Find(prefab);
            if (prefabPool == null) _prefabPools.Add(prefabPool = new PrefabPool(prefab));
            prefabPool.spawned.RemoveAll(t => t == null);
            prefabPool.despawned.RemoveAll(t => t == null);
            Transform inst;
            if (prefabPool.despawned.Count > 0)
            {
                inst = prefabPool.despawned[0];
                prefabPool.despawned.RemoveAt(0);
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }
            else inst = Instantiate(prefab, pos, rot);
            prefabPool.spawned.Add(inst);
            inst.SetParent(parent != null ? parent : group, !(inst is RectTransform));
            return inst;
        }

        PrefabPool Find(Transform prefab) { return _prefabPools.Find(p => ReferenceEquals(p.prefab, prefab)); }

        IEnumerator DespawnWhenDone(ParticleSystem emitter)
        {
            yield return new WaitForSeconds(0.25f);
            while (emitter != null && emitter.gameObject.activeInHierarchy && emitter.IsAlive(true)) yield return null;
            if (emitter != null && emitter.gameObject.activeInHierarchy
                && _prefabPools.Exists(p => p.spawned.Exists(t => ReferenceEquals(t, emitter.transform))))
                Despawn(emitter.transform);
        }
    }
}
