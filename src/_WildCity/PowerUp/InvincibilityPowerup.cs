/*
 * Turns the player into a mammoth for the powerup's duration. After the base setup, the countdown
 * is lengthened by the ice-block animation time. A coroutine on the player then marks the player
 * dead during that animation, swaps in the mammoth and grants invincibility for the whole extended
 * span. OnEnd swaps the animal back.
 */
using System.Collections;
using _WildCity.Data;
using _WildCity.Enemies;
using AdvancedInspector;
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class InvincibilityPowerup : PowerupBase
    {
        [SerializeField]
        private float _iceBlockAnimationTime;

        [SerializeField]
        private float _hidePlayerAfterDelay;

        [SerializeField]
        private Transform _mammothAnimalPrefab;

        public override PowerupType Type { get { return PowerupType.Invincibility; } }

        public override void Init(System.Action onFinishedCallback)
        {
            base.Init(onFinishedCallback);

            // Progress stays 0 during the animation: Duration 10 and animation time 2 start _time
            // at 12, and (10 - 12) / 10 clamps to 0.
            this._time += this._iceBlockAnimationTime;
        }

        protected override void OnStart()
        {
            HapticFeedback();
            // Runs on the player because a coroutine needs a MonoBehaviour to host it.
            Singleton<Player>.Instance.StartCoroutine(this.DoSwitch());
        }
        protected override void OnEnd()
        {
            base.OnEnd();
            Singleton<Player>.Instance.TemporarySwitchAnimal(null, string.Empty, 0);
        }
        
        System.Collections.IEnumerator DoSwitch()
        {
            Singleton<Player>.Instance.IsDead = true;
            Singleton<Player>.Instance.TemporarySwitchAnimal(_mammothAnimalPrefab, "MammothAppear", _hidePlayerAfterDelay);
            Singleton<Player>.Instance.SetInvincibility(Duration + _iceBlockAnimationTime, InvincibilityType.Powerup);

            yield return new WaitForSeconds(_iceBlockAnimationTime);
            Singleton<Player>.Instance.IsDead = false;
        }
    }
}
