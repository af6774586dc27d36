/*
 * Visual for the shield power-up. Show turns the mesh on and scales it up from 0.01 along the
 * configured curve. Hide plays the end particles with their collision plane active, switches the
 * plane off once the particles are gone, and hides the mesh at once. Hit particles and a hit sound
 * are exposed for callers.
 */
using DG.Tweening;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class ShieldMarker : THUtils.Singleton<ShieldMarker>
    {
        [SerializeField] 
        private MeshRenderer _renderer;

        [SerializeField] 
        private AnimationCurve _showScaleCurve;

        [SerializeField] 
        private float _showScaleTime = 0.5f;
        
        [SerializeField]
        private ParticleSystem _hitParticles;

        [SerializeField]
        private ParticleSystem _endParticles;

        [SerializeField]
        private AudioClip _hitAudioClip;

        [SerializeField] 
        private GameObject _endParticleCollisinPlane;

        public ParticleSystem HitParticles
        {
            get { return _hitParticles; }
        }

        public AudioClip HitAudioClip
        {
            get { return _hitAudioClip; }
        }

        public void Show()
        {
            _renderer.enabled = true;
            // From() makes 0.01 the start value, so the tween grows back to the current scale.
            transform.DOScale(0.01f, _showScaleTime).From().SetEase(_showScaleCurve);
        }

        public void Hide()
        {
            _endParticleCollisinPlane.SetActive(true);
            _endParticles.Play();
            // The null check also ends the wait if the particle system has been destroyed.
            this.DelayUntil(() => _endParticles == null || !_endParticles.IsAlive(),
                () =>
                {
                    if (_endParticleCollisinPlane != null)
                    {
                        _endParticleCollisinPlane.SetActive(false);
                    }
                });
            _renderer.enabled = false;
        }
    }
}
