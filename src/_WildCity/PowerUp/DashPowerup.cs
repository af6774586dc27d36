/*
 * Runs the dash powerup: it locks input, makes the player invincible for the warmup and plays the
 * warmup effect, then after _dashDelay starts the dash with the level's value and the powerup
 * duration. When the dash reports it is done, the powerup cancels itself. That ends it and,
 * because it counts as canceled, suppresses the base class end clip.
 */
using System;
using _WildCity.Data;
using AdvancedInspector;
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class DashPowerup : PowerupBase
    {
        [SerializeField]
        private float _dashDelay;

        public override PowerupType Type { get { return PowerupType.Dash; } }

        protected override void OnStart()
        {
            HapticFeedback();

            Singleton<Player>.Instance.BlockInput = true;
            // This invincibility lasts for the warmup delay, the same delay after which the dash
            // starts.
            Singleton<Player>.Instance.SetInvincibility(_dashDelay, InvincibilityType.Powerup);

            if (Singleton<DashMarker>.Instance.ParticlesWarmup != null)
            {
                Singleton<DashMarker>.Instance.ParticlesWarmup.Play();
            }

            Singleton<Player>.Instance.RotateToFront();

            Singleton<Player>.Instance.DelayExec(_dashDelay, () =>
                {
                    Singleton<Player>.Instance.DoDash(GetValueForPowerupLevel(), Duration, () =>
                    {
                        Cancel();
                        Debug.Log("Done");
                    });

                    if (Singleton<DashMarker>.Instance.Particles != null)
                    {
                        Singleton<DashMarker>.Instance.Particles.Play();
                    }
                });

        }

        public override void DoUpdate()
        {
        }

        protected override void OnEnd()
        {
        }
    }
}
