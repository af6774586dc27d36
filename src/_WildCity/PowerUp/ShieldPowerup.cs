/*
 * Shield power-up that shows the ShieldMarker on start and hides it on end. TakeHit only plays the
 * marker's hit particles and sound and does not end the power-up itself.
 */
using _WildCity.Data;

namespace _WildCity.PowerUp
{
    public class ShieldPowerup : PowerupBase
    {
        public override PowerupType Type
        {
            get { return PowerupType.Shield; }
        }

        protected override void OnStart()
        {
            HapticFeedback();
            THUtils.Singleton<ShieldMarker>.Instance.Show();
        }

        protected override void OnEnd()
        {
            THUtils.Singleton<ShieldMarker>.Instance.Hide();
        }

        public void TakeHit()
        {
            THUtils.Singleton<ShieldMarker>.Instance.HitParticles.Play();
            THUtils.Singleton<AudioManager>.Instance.PlayEffect(THUtils.Singleton<ShieldMarker>.Instance.HitAudioClip);
        }
    }
}
