/*
 * Shows the active power-up's remaining time as a fill bar. The bar's group fades in when a
 * power-up starts and fades out when it ends. Each frame the fill is 1 minus the active power-up's
 * Progress, or 0 when there is none. Fades are 0.1 second tweens, and each new one kills the
 * previous tween so two never run at once.
 */
using DG.Tweening;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Data;
using _WildCity.PowerUp;

namespace _WildCity.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class PowerupUI : Singleton<PowerupUI>
    {
        [SerializeField] private Image _progressBar;

        private CanvasGroup _canvasGroup;
        private Tweener _tween;

        protected override void Awake()
        {
            base.Awake();
            _canvasGroup = GetComponent<CanvasGroup>();
            // The group starts invisible until a fade-in.
            _canvasGroup.alpha = 0;
        }

        public void Update()
        {
            if (PowerupManager.Instance.ActivePowerup == null)
            {
                _progressBar.fillAmount = 0;
            }
            else
            {
                // For example, a Progress of 0.25 leaves the bar 0.75 full.
                _progressBar.fillAmount = 1 - PowerupManager.Instance.ActivePowerup.Progress;
            }
        }

        public void DoFadeIn(PowerupType type)
        {
            // Dash and HordeCall never fade the bar in.
            if (type == PowerupType.Dash || type == PowerupType.HordeCall)
            {
                return;
            }

            InternalFade(1);
        }

        public void DoFadeOut()
        {
            InternalFade(0);
        }

        private void InternalFade(float target)
        {
            if (_tween != null)
            {
                _tween.Kill();
            }
            _tween = _canvasGroup.DOFade(target, 0.1f);
        }
    }
}
