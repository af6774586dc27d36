/*
 * Runs a collectable coin that reports each pickup to ScoreManager. If AnimateFrom set a start
 * point before activation, OnSpawn moves the spawned model there and jumps it onto its tile using
 * the box jump settings. Without a start point the coin simply appears in place.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace _WildCity.Map
{
    public class MapElementCoin : MapElementCollectableBase
    {
        /// <summary>
        /// Null means no animation. Once set, the value is never cleared, so every later OnSpawn of
        /// this element jumps again.
        /// </summary>
        Vector3? _animateFrom = null;
        protected override void OnCollected()
        {
            ScoreManager.Instance.OnCoinCollected();
        }

        protected override void OnSpawn()
        {
            //animate from dropped box to position on the ground
            if (!_animateFrom.HasValue)
            {
                return;
            }

            //set obstacle on dropped position
            _spawned.transform.position = _animateFrom.Value;
            //spawn them there as an animated parable
            var spawner = CoinSpawner.Instance;
            // Parented to the coin with a zero local position so the trail follows the jump. When
            // the jump completes, the trail is moved back under the Particles pool group and
            // stopped.
            var spawnedParticles = PoolManager.Pools["Particles"].Spawn(spawner.BoxSpawnSettings.CoinFlyParticlePrefab,
                Vector3.zero,
                Quaternion.identity, _spawned.transform);
            spawnedParticles.transform.localPosition = Vector3.zero;
            spawnedParticles.Play();
            _spawned.transform.DOJump(_worldPosition.AsVector3,
                    spawner.BoxSpawnSettings.JumpHeight,
                    spawner.BoxSpawnSettings.NumJumps,
                    spawner.BoxSpawnSettings.Duration)
                .SetEase(spawner.BoxSpawnSettings.EasingCurve)
                .OnComplete(() =>
                {
                    spawnedParticles.transform.SetParent(PoolManager.Pools["Particles"].group);
                    spawnedParticles.Stop();
                });
        }

        public void AnimateFrom(Vector3 from)
        {
            _animateFrom = from;
        }
    }
}
