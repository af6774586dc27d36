/*
 * Holds the two particle systems the dash powerup plays: a warmup effect before the dash and the
 * main effect once it starts.
 */
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class DashMarker : Singleton<DashMarker>
    {
        [SerializeField]
        private ParticleSystem _particleSystemWarmup;
        public ParticleSystem ParticlesWarmup { get { return _particleSystemWarmup; } }

        [SerializeField]
        private ParticleSystem _particleSystem;
        public ParticleSystem Particles { get { return _particleSystem; } }
    }
}
