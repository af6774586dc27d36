using PathologicalGames;
using UnityEngine;

namespace _WildCity.Map
{
    /// <summary>
    /// The model of a MapElementBlocker, spawned from a pool by BlockerSettings.
    /// </summary>
    public class BlockerPrefab : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _breakParticlePrefab;

        private SpawnPool _pool;

        public void Initialize(SpawnPool pool)
        {
            _pool = pool;
        }

        /// <summary>
        /// Back to the pool (the row left the view).
        /// </summary>
        public void Despawn()
        {
            if (_pool != null)
            {
                _pool.Despawn(transform);
                _pool = null;
            }
        }

        /// <summary>
        /// Knocked over: break particles where it stood, then back to the pool.
        /// </summary>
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
