/*
 * Holds the magnet particle effect. While it plays, its world rotation is reset each frame to the
 * one it had at Awake, so the effect keeps that orientation when its parent turns.
 */
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class MagnetMarker : Singleton<MagnetMarker>
    {
        [SerializeField]
        private ParticleSystem _particles;

        private Quaternion _rotation;

        public ParticleSystem Particles { get { return _particles; } }

        protected override void Awake()
        {
            base.Awake();
            _rotation = _particles.transform.rotation;
        }

        private void Update()
        {
            if (_particles.isPlaying)
            {
                _particles.gameObject.transform.rotation = _rotation;
            }
        }
    }
}
