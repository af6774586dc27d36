// Stand-in for PathologicalGames.PrefabPool (the PoolManager asset is not here): the instances of one prefab in a
// SpawnPool, those in use (spawned) and those put back (despawned, inactive, waiting to be reused).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class PrefabPool
    {
        internal readonly Transform prefab;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab) { this.prefab = prefab; }
    }
}
