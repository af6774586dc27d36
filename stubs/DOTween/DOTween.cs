// Stand-in for DOTween's entry points (DG.Tweening; the asset cannot be had here): DOTween.To and Sequence, the delegates and enums, and the hidden driver that advances every tween once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's Ease has many more members; only these three exist here.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutElastic
    }

    /// <summary>
    /// DOTween also has Yoyo; only Restart and Incremental exist here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Incremental
    }

    /// <summary>
    /// DOTween also has Fast, FastBeyond360 and WorldAxisAdd; only LocalAxisAdd exists here.
    /// </summary>
    public enum RotateMode
    {
        LocalAxisAdd
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _driver;

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration, null, Plugins.LerpInt, (a, b) => a + b, (a, b) => Math.Abs(b - a)));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Plugins.Float(getter, setter, endValue, duration, null);
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        // Every new tween is registered here; the driver is (re)created when missing, e.g. after EngineLoop.Reset.
        internal static T Add<T>(T t) where T : Tween
        {
            if (_driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(t);
            return t;
        }

        // A tween put into a Sequence is driven by the Sequence from then on.
        internal static void Nest(Tween t)
        {
            t._nested = true;
            _tweens.Remove(t);
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in _tweens.ToArray())
            {
                float dt = t._unscaled ? unscaledDeltaTime : deltaTime;
                if (t._active && !t._nested && dt != 0f) t.Advance(dt);
            }
            _tweens.RemoveAll(t => !t._active);
        }

        // DOKill: the tweens of that target are killed, completed first if asked; returns how many.
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int killed = 0;
            foreach (var t in _tweens.ToArray())
            {
                var tweener = t as Tweener;
                if (tweener == null || !t._active || !ReferenceEquals(tweener._target, target)) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }

        // The driver went away (EngineLoop.Reset destroys it): its tweens go with it, without callbacks.
        internal static void DriverDestroyed(DOTweenComponent driver)
        {
            if (!ReferenceEquals(driver, _driver)) return;
            foreach (var t in _tweens.ToArray()) t.Die();
            _tweens.Clear();
        }

        // Callbacks run as in DOTween's safe mode: an exception is reported as a warning and the tweens go on.
        internal static void Run(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }
    }
}

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }

        void OnDestroy() { DOTween.DriverDestroyed(this); }
    }
}
