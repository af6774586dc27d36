/*
 * A pooled blocker that remembers the spawn pool it came from, so Despawn returns it there only
 * once. Break first plays its break particles from the shared particle pool at the blocker's
 * position, then despawns it.
 */
using PathologicalGames;
using UnityEngine;

namespace _WildCity.Map
{
    public class BlockerPrefab : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _breakParticlePrefab;

        private SpawnPool _pool;

        public void Initialize(SpawnPool pool)
        {
            _pool = pool;
        }

        public void Despawn()
        {
            if (_pool != null)
            {
                _pool.Despawn(transform);
                // Clearing the pool makes repeated Despawn or Break calls do nothing.
                _pool = null;
            }
        }

        public void Break()
        {
            if (_breakParticlePrefab != null)
            {
                PoolManager.Pools["Particles"].Spawn(_breakParticlePrefab, transform.position,
                    _breakParticlePrefab.transform.rotation).Play();
            }

            Despawn();
        }
    }
}
