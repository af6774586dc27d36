/*
 * Slows game time while the power-up is active. Each update it eases time scale, physics step,
 * colour saturation and audio pitch together, and it restores all of them at once when the
 * power-up ends.
 */
using _WildCity.Data;
using UnityEngine;
using UnityEngine.Audio;

namespace _WildCity.PowerUp
{
    public class SlowMotionPowerup : PowerupBase
    {
        public override PowerupType Type
        {
            get { return PowerupType.SlowMotion; }
        }

        [SerializeField] 
        private float _slowMotionSpeed = 0.3f;

        [SerializeField]
        private AudioMixer _audioMixer;

        private float _timeScaleVelocity;

        [Space]
        [SerializeField]
        private float _slowDownTime = 0.3f;
        
        [SerializeField]
        private float _minPitch = 0.3f;
        
        [SerializeField]
        private float _minSaturation = 0.2f;
        
        
        protected override void OnUpdate()
        {
            // Aims for the slow speed until only _slowDownTime seconds remain, then for 1, so time
            // is already easing back before OnEnd.
            float targetSpeed = TimeLeft > _slowDownTime ? _slowMotionSpeed : 1f;
            Time.timeScale = Mathf.SmoothDamp(Time.timeScale, targetSpeed, ref _timeScaleVelocity, _slowDownTime * Time.timeScale);
            // Scaling the fixed step with time scale keeps the number of physics steps per real
            // second constant.
            Time.fixedDeltaTime = 0.03f * Time.timeScale;
            // Maps time scale 1 to 1 and the slow speed to the minimum. With the defaults, a time
            // scale of 0.65 gives a saturation of 0.6.
            float saturation = HeurekaGames.Extensions.Remap(Time.timeScale, 1f, _slowMotionSpeed, 1f, _minSaturation);
            THUtils.ScriptableSingleton<MaterialSettings>.Instance.SetSlowmotionEffect(saturation);
            
            float pitch = HeurekaGames.Extensions.Remap(Time.timeScale, 1f, _slowMotionSpeed, 1f, _minPitch);
            // "Pitch" has to exist as an exposed parameter on the mixer.
            _audioMixer.SetFloat("Pitch", pitch);
        }

        protected override void OnEnd()
        {
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.03f * Time.timeScale;
            THUtils.ScriptableSingleton<MaterialSettings>.Instance.SetSlowmotionEffect(1.0f);
            _audioMixer.SetFloat("Pitch", 1);
        }
    }
}
