/*
 * Drives two windows. The modal one, opened by DoPopupWindow, sets text and icons, plays a sound
 * and its show animation, and can freeze time; Close hides it and runs onFinished. The OK button
 * closes it only after 0.4 seconds of unscaled time since opening. The passive window has no
 * button; it hides and runs its callback once a polled condition turns true.
 */
using System;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.UI
{
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the most recently enabled instance and is cleared only when that same one is
        /// disabled.
        /// </summary>
        public static PopupManager Instance;

        [SerializeField] private GameObject _popupWindowObject;
        [SerializeField] private Text _popupText;
        [SerializeField] private Image[] _icons;
        [SerializeField] private Button _okButton;
        [SerializeField] private AudioClip _popupAudio;

        private Action _onFinished;
        private float _lastOpendTime;

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            _okButton.onClick.AddListener(OnButton);
        }

        public bool IsShown()
        {
            return _popupWindowObject != null && _popupWindowObject.activeInHierarchy;
        }

        public void DoPopupWindow(string text, Sprite[] sprites = null, Action onFinished = null, bool freezeTime = false)
        {
            // Replaces any earlier callback, so opening again before a close drops the earlier
            // one.
            _onFinished = onFinished;

            if (freezeTime)
            {
                Time.timeScale = 0;
                // Chained after the caller's callback, so time resumes on Close even when
                // onFinished is null.
                _onFinished += () => Time.timeScale = 1;
            }

            _popupWindowObject.SetActive(true);
            var anim = _popupWindowObject.GetComponentInChildren<Animator>(true);
            if (anim != null)
            {
                anim.SetTrigger("show");
            }

            THUtils.Singleton<AudioManager>.Instance.PlayEffect(_popupAudio);

            _popupText.text = text;
            // Icons beyond the supplied sprites are cleared; for example, 3 icons and 1 sprite
            // leave icons 1 and 2 empty.
            for (int i = 0; i < _icons.Length; i++)
            {
                if (sprites != null && i < sprites.Length)
                {
                    _icons[i].sprite = sprites[i];
                }
                else {
                    _icons[i].sprite = null;
                }
            }

            // Unscaled time keeps the 0.4 second guard working while timeScale is 0.
            _lastOpendTime = Time.unscaledTime;
        }

        [SerializeField] private GameObject _passiveWindowObject;
        [SerializeField] private Text _passiveWindowText;

        public void DoPassiveWindow(string text, Func<bool> closeFunction, Action onFinished = null)
        {
            _passiveWindowObject.SetActive(true);
            
            var anim = _passiveWindowObject.GetComponentInChildren<Animator>(true);
            if (anim != null)
            {
                anim.SetTrigger("show");
            }

            _passiveWindowText.text = text;

            // Polls closeFunction until it returns true; each call sets up its own wait.
            this.DelayUntil(closeFunction, () =>
            {
                _passiveWindowObject.SetActive(false);

                if (onFinished != null)
                {
                    onFinished();
                }
            });
        }

        public void DoPowerupTutorialPopup(Data.PowerupType powerup, Action onFinished = null, bool freezeTime = false)
        {
            // The description key is built from the powerup's enum name.
            string text = SmartLocalization.LanguageManager.Instance.GetTextValue("Description.Powerups." + powerup + ".Short")
                           + "\n\n"
                           + SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial.Powerup.CTA.Passive");

            DoPopupWindow(text, null, onFinished, freezeTime);
        }

        private void OnButton()
        {
            // Clicks within 0.4 seconds of opening are ignored.
            if (Time.unscaledTime - _lastOpendTime < 0.400f)
            {
                return;
            }
            Close();
        }

        /// <summary>
        /// The callback stays set until the next DoPopupWindow, so each Close call runs it again.
        /// </summary>
        public void Close()
        {
            _popupWindowObject.SetActive(false);
            if (_onFinished != null)
                _onFinished();
        }
    }
}
