/*
 * Only in winter, spawns a pooled footprint particle effect wherever the player leaves a tile. The
 * effect is chosen from the selected animal's footprint type. Start reads the season and the
 * footprint type once, so OnLeaveTile does nothing until Start has run, and does nothing outside
 * winter.
 */
using System;
using PathologicalGames;
using THUtils;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace _WildCity
{
    public class PlayerFootsteps : Singleton<PlayerFootsteps>
    {
        public enum FootstepType
        {
            OneFoot,
            TwoFeet,
            FourFeet,
            Special
        }

        [SerializeField]
        private ParticleSystem _oneFootSystem;
        [SerializeField]
        private ParticleSystem _twoFeetSystem;
        [SerializeField]
        private ParticleSystem _fourFeetSystem;
        [SerializeField]
        private ParticleSystem _specialFeetSystem;
        [SerializeField]
        private Vector3 _placementOffset = new Vector3(0, 0.01f, 0);

        private FootstepType _activeType;
        private ParticleSystem _activeParticleSystem;

        /// <summary>
        /// Set only in Start, so a season change after that is not picked up.
        /// </summary>
        private bool _useFootsetps;

        private void Start()
        {
            // A null active season counts as not winter, so no footprints appear.
            _useFootsetps = ScriptableSingleton<SeasonSettings>.Instance.ActiveSeason != null &&
                            ScriptableSingleton<SeasonSettings>.Instance.ActiveSeason.Season ==
                            SeasonSettings.Season.Winter;
            SetActiveFootsteps(ScriptableSingleton<AnimalPrefabSettings>.Instance.GetFootprintType(PlayerInventory.SelectedAnimalType));
        }

        public void OnLeaveTile(Map.Point pos, Quaternion rotation)
        {
            if (!_useFootsetps)
                return;
            // The effect comes from the "Particles" pool, raised by _placementOffset, which is
            // 0.01 on y by default.
            var main = PoolManager.Pools["Particles"].Spawn(_activeParticleSystem, pos + _placementOffset, rotation);
            // GetComponentsInChildren includes the spawned object itself, so the root system and
            // every child system are played.
            foreach (var ps in main.GetComponentsInChildren<ParticleSystem>())
            {
                ps.Play();
            }
        }

        private void SetActiveFootsteps(FootstepType type)
        {
            // Stored, but only _activeParticleSystem decides what OnLeaveTile spawns.
            _activeType = type;
            switch (type)
            {
                case FootstepType.OneFoot:
                    _activeParticleSystem = _oneFootSystem;
                    break;
                case FootstepType.TwoFeet:
                    _activeParticleSystem = _twoFeetSystem;
                    break;
                case FootstepType.FourFeet:
                    _activeParticleSystem = _fourFeetSystem;
                    break;
                case FootstepType.Special:
                    _activeParticleSystem = _specialFeetSystem;
                    break;
                default:
                    // A value outside the four cases throws instead of keeping the previously
                    // active system.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
