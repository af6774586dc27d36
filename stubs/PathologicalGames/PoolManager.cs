// Stand-in for PathologicalGames.PoolManager (the PoolManager asset is not here): the spawn pools by name. A pool asked
// for by a name it does not know is created then, as a GameObject "<name>Pool" in the running scene; a scene load
// destroys it with what it holds, and the next use creates it again.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (_pools.TryGetValue(poolName, out pool) && pool != null) return pool;
                // An unknown name creates a pool here; PoolManager throws KeyNotFoundException.
                pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
                pool.poolName = poolName;
                _pools[poolName] = pool;
                return pool;
            }
        }
    }
}
