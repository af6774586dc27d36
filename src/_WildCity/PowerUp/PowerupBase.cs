/*
 * Base for all powerups. Init reads the level, looks up the config row by powerup type name,
 * derives the duration, starts sounds and then calls the subclass OnStart. DoUpdate counts _time
 * down while the pause menu is closed and calls End once it drops below zero. Cancel ends the
 * powerup at once. Subclasses hook OnStart, OnUpdate, OnEnd and OnCancel, and pick values from the
 * config lists by level.
 */
using System;
using _WildCity.Data;
using DG.Tweening;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public abstract class PowerupBase : ScriptableObject
    {
        [SerializeField]
        protected AudioClip _startClip;

        [SerializeField]
        protected AudioClip _loopClip;

        [SerializeField]
        AudioClip _endClip;

        [SerializeField]
        float _endClipOffset;

        [SerializeField]
        public System.Collections.Generic.List<Procedual.Section> SectionsAfterPowerup;

        [SerializeField]
        public int MinDistanceToCurve;

        protected float _time;
        Action _onFinishedCallback;
        Google2u.GSPowerupConfigRow _powerupConfig;

        AudioSource _loopAudioSource;
        private bool _canceled;

        public abstract PowerupType Type { get; }

        public virtual float Progress
        {
            get { return Mathf.Clamp01((Duration - _time) / Duration); }
        }

        public virtual float TimeLeft
        {
            get { return _time; }
        }

        protected float Duration { get; set; }
        public int Level { get; private set; }

        public virtual void Init(Action onFinishedCallback)
        {
            _onFinishedCallback = onFinishedCallback;
            _canceled = false;

            // The manager's override level, when enabled, replaces the inventory level. A level of
            // 0 is raised to 1, so level-indexed lookups start at index 0.
            if (Singleton<PowerupManager>.Instance.OverrideItemLevel)
            {
				Level = Singleton<PowerupManager>.Instance.CustomItemLevel;
            }
            else
                Level = PlayerInventory.GetPowerupInfo(Type).Level;
            
            if (Level == 0)
            {
				Level = 1;
            }
            
            // The config row must be set before GetDuration, which subclasses may base on
            // GetValueForPowerupLevel.
            _powerupConfig = Google2u.GSPowerupConfig.Instance.GetRow(Type.ToString());

            Duration = this.GetDuration();

            _time = Duration;

            if (_startClip != null)
            {
                Singleton<AudioManager>.Instance.PlayEffect(_startClip);
            }

            if (_loopClip != null)
            {
                _loopAudioSource = Singleton<AudioManager>.Instance.PlayEffect(_loopClip, -1, true);
            }
            
            // A nonzero offset schedules the end clip relative to the planned end: Duration 8 and
            // offset -0.5 play it at 7.5 seconds, unless the powerup was canceled by then. With
            // offset 0, End plays the clip instead.
            if (_endClip != null && !_endClipOffset.Nearly(0,0.001f))
            {
                Singleton<PowerupManager>.Instance.DelayExec(Duration + _endClipOffset, () =>
                {
                    if (!_canceled)
                        Singleton<AudioManager>.Instance.PlayEffect(_endClip);
                }, true);
            }
            OnStart();
        }

        public virtual void DoUpdate()
        {
            if (!Singleton<Menu.PauseMenu>.Instance.IsPause)
            {
                // Unscaled time keeps the countdown independent of Time.timeScale, and nothing is
                // subtracted while paused.
                _time -= Time.unscaledDeltaTime;
            }

            if (_time < 0)
            {
                End();
            }
            else
            {
                OnUpdate();
            }
        }
        
        public void Cancel()
        {
            _canceled = true;
            OnCancel();
            // Zeroing _time makes TimeLeft read 0 and Progress read 1.
            _time = 0.0f;
            End();
        }

        protected void HapticFeedback()
        {
            Galbezo.HapticFeedback.HapticFeedbackPlugin.ImpactOccured(Galbezo.HapticFeedback.ImpactFeedbackStyle.Medium);
        }

        protected virtual float GetDuration()
        {
            // Levels past the list reuse the last entry: level 5 with three durations gives index
            // 2.
            int level = Mathf.Min(this.Level - 1, this._powerupConfig._DurationPerLevel.Count - 1);
            
            return this._powerupConfig._DurationPerLevel[level];
        }

        protected int GetValueForPowerupLevel()
        {
            // Uses the same clamping as GetDuration, over the first level-up value list.
            return this._powerupConfig._LevelupValue1[Mathf.Min(this.Level-1, this._powerupConfig._LevelupValue1.Count - 1)];
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnEnd()
        {
        }

        protected virtual void OnCancel()
        {
        }

        /// <summary>
        /// Runs the subclass cleanup before the finished callback. The loop clip fades over 0.1
        /// seconds, and its AudioSource component is destroyed after the same 0.1 seconds.
        /// </summary>
        protected void End()
        {
            OnEnd();

            if (_onFinishedCallback != null)
                _onFinishedCallback.Invoke();

            if (_endClip != null && _endClipOffset.Nearly(0, 0.001f) && !_canceled)
            {
                Singleton<AudioManager>.Instance.PlayEffect(_endClip);
            }

            if (_loopAudioSource != null)
            {
                _loopAudioSource.DOFade(0, 0.1f);
                Destroy(_loopAudioSource, 0.1f);
            }
        }
    }
}
