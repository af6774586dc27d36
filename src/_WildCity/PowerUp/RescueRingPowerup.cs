/*
 * Runs the RescueRing powerup. It shows the marker and flags the player on start; it bursts and
 * hides the marker on end. The _active flag makes Explode act once per activation.
 */
using System;
using DG.Tweening;
using UnityEngine;
using _WildCity.Data;
using _WildCity.UI;
using Random = UnityEngine.Random;
using THUtils;


namespace _WildCity.PowerUp
{
	public class RescueRingPowerup : PowerupBase {
		public override PowerupType Type {
			get {
				return PowerupType.RescueRing;
			}
		}

		[SerializeField] 
		private AudioClip _explodeSound;
		
		private bool _active;

		protected override void OnStart()
		{
			HapticFeedback();
			RescueRingMarker.Instance.Show();
			Player.Instance.SetRescueRingActive(true);
			_active = true;
		}

		protected override void OnEnd()
		{
			Explode();
			Player.Instance.SetRescueRingActive(false);
			RescueRingMarker.Instance.Renderer.enabled = false;
		}

		/// <summary>
		/// Later calls do nothing after the first, including the one OnEnd makes after an earlier
		/// Explode. The powerup is then cancelled.
		/// </summary>
		public void Explode() {
			if (!_active)
			{
				return;
			}
			
			_active = false;
			RescueRingMarker.Instance.DestroyParticles.Play();
			AudioManager.Instance.PlayEffect(_explodeSound, -1);
			Cancel();
		}
	}
}
