/*
 * Controls the scene marker for the RescueRing powerup. Show reveals it, plays the inflate sound,
 * and grows it to its normal scale. Its renderer and particles are exposed so the powerup can hide
 * it and play the burst when it ends.
 */
using DG.Tweening;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
	public class RescueRingMarker : Singleton<RescueRingMarker> {

		[SerializeField]
		private MeshRenderer _renderer;

		[SerializeField]
		private ParticleSystem _destroyParticles;

		[SerializeField] private AnimationCurve _showScaleCurve;

		[SerializeField] private ParticleSystem _waterSplashParticles;

		[SerializeField] private AudioClip _waterSplashSound;

		[SerializeField] private AudioClip _inflateSplashSound;

		[SerializeField] private float _showScaleTime = 0.5f;
			
		public MeshRenderer Renderer {
			get {
				return _renderer;
			}
		}
		
		public ParticleSystem DestroyParticles {
			get {
				return _destroyParticles;
			}
		}

		public ParticleSystem WaterSplashParticles { get { return _waterSplashParticles; } }
		
		public AudioClip WaterSplashSound { get { return _waterSplashSound; } }

		public void Show()
		{
			Renderer.enabled = true;
			AudioManager.Instance.PlayEffect(_inflateSplashSound);
			// From() makes the tween run from a tiny scale up to the current one, shaped by the
			// curve.
			transform.DOScale(0.01f, _showScaleTime).From().SetEase(_showScaleCurve);
		}
	}
}
