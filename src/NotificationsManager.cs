/*
 * Shows one localized toast at a time by spawning a copy of a template animator from the
 * "ObjectsMenu" pool, keeping it up for a time that grows with the text length, then playing its
 * hide animation and despawning it. _activeAnimator tracks the current toast, and a new Show or a
 * Hide retires the previous one. Each toast gets a rising index written into its animator, so
 * delayed callbacks from an older toast can tell they were superseded and leave the newer toast
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using PathologicalGames;
using THUtils;

public class NotificationsManager : Singleton<NotificationsManager>
{
    /// <summary>
    /// Template that is never shown itself; only pooled copies of it appear.
    /// </summary>
    [SerializeField] private Animator _textAnimator;
    [SerializeField] private float _showAnimLength = 0.3f;
    [SerializeField] private float _hideAnimLength = 0.3f;

    private Animator _activeAnimator;
    /// <summary>
    /// Stamped on each toast and incremented per Show, so every toast gets a distinct index.
    /// </summary>
    private int _index;

    private void Start()
    {
        _textAnimator.gameObject.SetActive(false);
    }

    public void Hide(bool instant)
    {
        if (_activeAnimator != null)
        {
            // Captured so the delayed despawn still targets this toast after the field is cleared
            // below.
            var activeAnimator = _activeAnimator;
            _activeAnimator.SetBool("show", false);
            if (instant)
            {
                PoolManager.Pools["ObjectsMenu"].Despawn(activeAnimator.transform);
            }
            else
            {
                this.DelayExec(_hideAnimLength, () => PoolManager.Pools["ObjectsMenu"].Despawn(activeAnimator.transform));
            }
            _activeAnimator = null;
        }
    }

    public void Show(string key)
    {
        if (_activeAnimator != null)
        {
            _activeAnimator.SetBool("show", false);

            var activeAnimator = _activeAnimator;
            // The old toast plays its hide animation and is despawned only after _hideAnimLength,
            // while the new toast is spawned right away.
            this.DelayExec(_hideAnimLength, () =>
            {
                if (activeAnimator != null)
                {
                    PoolManager.Pools["ObjectsMenu"].Despawn(activeAnimator.transform);
                }
            });
        }

        // The template is switched on only around the spawn, so the pooled copy comes out active
        // while the template stays hidden.
        _textAnimator.gameObject.SetActive(true);
        var notif = PoolManager.Pools["ObjectsMenu"].Spawn(_textAnimator.gameObject, transform);
        _textAnimator.gameObject.SetActive(false);
        notif.localScale = Vector3.one;
        notif.localPosition = Vector3.zero;
        var anim = notif.GetComponent<Animator>();

        var text = LanguageManager.Instance.GetTextValue(key);
        anim.GetComponentInChildren<Text>().text = text;
        // Display time is 0.1 seconds per character plus the show animation, e.g. 20 characters
        // with the default 0.3 gives 2.3 seconds before hiding starts.
        var time = text.Length * 0.1f + _showAnimLength;

        anim.SetBool("show", true);
        _activeAnimator = anim;

        // Holds the value before the increment, which is the index stored in this toast's
        // animator.
        int currentIndex = _index;
        anim.SetInteger("index", _index++);

        this.DelayExec(time, () =>
        {
            // Stops here if the toast was hidden or replaced in the meantime, because that path
            // already handles the despawn.
            if (_activeAnimator == null || _activeAnimator.GetInteger("index") != currentIndex)
            {
                return;
            }

            anim.SetBool("show", false);
            this.DelayExec(_hideAnimLength, () =>
            {
                // Checked again because a Show or Hide may have run during the hide animation.
                if (_activeAnimator != null && _activeAnimator.GetInteger("index") == currentIndex)
                {
                    _activeAnimator = null;
                    PoolManager.Pools["ObjectsMenu"].Despawn(notif);
                }
            });
        });
    }
}
