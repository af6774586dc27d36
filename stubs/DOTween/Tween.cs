// Stand-in for DOTween's tweens (DG.Tweening; the asset cannot be had here): Tween, Tweener and Sequence advance with the frame loop, with eases, loops, From, relative and speed-based values, callbacks, Kill and Complete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const double Epsilon = 1e-6;
        internal bool _active = true;
        internal bool _complete;
        internal bool _unscaled;
        internal bool _nested;
        internal TweenCallback _onComplete;

        public bool IsActive() { return _active; }

        // As in DOTween: false once killed, and a tween is killed when it completes (autoKill).
        public bool IsComplete() { return _active && _complete; }

        public bool IsPlaying() { return _active && !_complete; }

        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete) Complete();
            Die();
        }

        // Jumps to the end and runs OnComplete; withCallbacks also runs the AppendCallbacks a Sequence has not reached.
        public void Complete(bool withCallbacks = false)
        {
            if (!_active || _complete || !Completable) return;
            GoToEnd(withCallbacks);
            if (_active && !_complete) Finish();
        }

        internal abstract double Length { get; }
        internal virtual bool Completable { get { return true; } }
        internal abstract void Advance(double dt);
        internal abstract void GoToEnd(bool withCallbacks);

        internal virtual void Die() { _active = false; }

        internal void Finish()
        {
            _complete = true;
            DOTween.Run(_onComplete);
            if (!_nested) Die();
        }
    }

    public abstract class Tweener : Tween
    {
        internal float _duration;
        internal double _elapsed;
        internal Ease _ease = Ease.OutQuad;
        internal AnimationCurve _curve;
        internal int _loops = 1;
        internal int _completedLoops;
        internal LoopType _loopType;
        internal bool _relative, _speedBased, _started;
        internal readonly UnityEngine.Object _target;

        internal Tweener(float duration, UnityEngine.Object target)
        {
            _duration = duration;
            _target = target;
        }

        // Reads the start value and settles relative and speed-based values.
        internal abstract void Begin();
        internal abstract void Swap();
        internal abstract void Shift();
        internal abstract void Apply(float t);

        internal override double Length { get { return _duration * Math.Max(1, _loops); } }
        internal override bool Completable { get { return _loops >= 0; } }

        internal void MakeFrom()
        {
            if (!_active || _started || !Startup()) return;
            Swap();
            Safely(() => Apply(0f));
        }

        bool Startup()
        {
            _started = true;
            return Safely(Begin);
        }

        internal override void Advance(double dt)
        {
            if (!_started && !Startup()) return;
            _elapsed += dt;
            while (_elapsed >= _duration - Epsilon)
            {
                if (_loops >= 0 && _completedLoops + 1 >= _loops)
                {
                    _completedLoops = _loops;
                    if (Show(1f)) Finish();
                    return;
                }
                if (_duration <= 0f) break;
                _completedLoops++;
                _elapsed -= _duration;
                // Only Incremental changes anything between loops. Yoyo restarts from the start
                // value just as Restart does, unlike DOTween, where every other Yoyo loop plays
                // backwards.
                if (_loopType == LoopType.Incremental) Shift();
            }
            Show(_duration > 0f ? (float)Math.Min(_elapsed / _duration, 1.0) : 1f);
        }

        internal override void GoToEnd(bool withCallbacks)
        {
            if (!_started && !Startup()) return;
            if (_loopType == LoopType.Incremental)
                for (; _completedLoops < _loops - 1; _completedLoops++) Shift();
            _completedLoops = _loops;
            Show(1f);
        }

        bool Show(float progress) { return Safely(() => Apply(Evaluate(progress))); }

        // As DOTween's safe mode: a tween whose target was destroyed, or whose getter or setter fails, is killed.
        bool Safely(Action action)
        {
            if ((object)_target != null && _target == null)
            {
                Die();
                return false;
            }
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                Die();
                return false;
            }
        }

        // A curve is read over its own length, as DOTween does; the built-in eases end exactly at 1.
        float Evaluate(float p)
        {
            if (_curve != null && _curve.length > 0) return _curve.Evaluate(p * _curve[_curve.length - 1].time);
            if (p >= 1f) return 1f;
            switch (_ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.OutElastic:
                    return Plugins.OutElastic(p);
                // Every ease other than Linear and OutElastic is drawn as OutQuad here, unlike
                // DOTween, which gives each Ease value its own curve.
                default:
                    return Plugins.OutQuad(p);
            }
        }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        readonly Func<T, T, float> _distance;
        T _start, _end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, UnityEngine.Object target,
            Func<T, T, float, T> lerp, Func<T, T, T> add = null, Func<T, T, float> distance = null)
            : base(duration, target)
        {
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            _add = add;
            _distance = distance;
        }

        internal override void Begin()
        {
            _start = _getter();
            if (_relative && _add != null) _end = _add(_start, _end);
            if (_speedBased && _distance != null) _duration = _duration > 0f ? _distance(_start, _end) / _duration : 0f;
        }

        internal override void Swap()
        {
            var s = _start;
            _start = _end;
            _end = s;
        }

        internal override void Shift()
        {
            var e = _end;
            _end = _lerp(_start, _end, 2f);
            _start = e;
        }

        internal override void Apply(float t) { _setter(_lerp(_start, _end, t)); }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal double At, Time;
            internal Tween Tween;
            internal TweenCallback Callback;
            internal bool Done;
        }

        readonly List<Item> _items = new List<Item>();
        double _duration, _elapsed;

        internal Sequence() { }

        public Sequence Append(Tween t) { return Put(_duration, t); }

        public Sequence AppendInterval(float interval)
        {
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Add(new Item { At = _duration, Callback = callback });
            return this;
        }

        public Sequence Insert(float atPosition, Tween t) { return Put(atPosition, t); }

        Sequence Put(double at, Tween t)
        {
            DOTween.Nest(t);
            Add(new Item { At = at, Tween = t });
            _duration = Math.Max(_duration, at + t.Length);
            return this;
        }

        // Items stay ordered by position, in the order they were added for equal positions.
        void Add(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].At > item.At) i--;
            _items.Insert(i, item);
        }

        internal override double Length { get { return _duration; } }

        internal override void Advance(double dt)
        {
            _elapsed = Math.Min(_elapsed + dt, _duration);
            bool end = _elapsed >= _duration - Epsilon;
            Reach(end ? _duration : _elapsed, true);
            if (end && _active && !_complete) Finish();
        }

        internal override void GoToEnd(bool withCallbacks)
        {
            _elapsed = _duration;
            Reach(_duration, withCallbacks);
        }

        void Reach(double time, bool withCallbacks)
        {
            for (int i = 0; i < _items.Count && _active && !_complete; i++)
            {
                var item = _items[i];
                if (item.Done || time < item.At - Epsilon) continue;
                var t = item.Tween;
                if (t == null)
                {
                    item.Done = true;
                    if (withCallbacks) DOTween.Run(item.Callback);
                    continue;
                }
                double local = Math.Max(0.0, time - item.At);
                if (local >= t.Length - Epsilon) t.Complete(withCallbacks);
                else t.Advance(local - item.Time);
                item.Time = local;
                item.Done = !t._active || t._complete;
            }
        }

        internal override void Die()
        {
            _active = false;
            foreach (var item in _items)
                if (item.Tween != null) item.Tween.Die();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t._ease = ease;
            t._curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tweener
        {
            t._curve = animCurve;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tweener
        {
            t._loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t._loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tweener
        {
            t._relative = true;
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tweener
        {
            t._speedBased = true;
            return t;
        }

        // The given value becomes the start: the target is set to it at once and tweens back to where it was.
        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }
    }

    // The value types tweens work on, and the shapes of the eases and of the special tweens.
    internal static class Plugins
    {
        internal static int LerpInt(int a, int b, float t) { return (int)Math.Round(a + (b - a) * (double)t); }

        internal static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Tweener Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, UnityEngine.Object target)
        {
            return DOTween.Add(new TweenerCore<float>(getter, setter, endValue, duration, target, LerpFloat, (a, b) => a + b, (a, b) => Math.Abs(b - a)));
        }

        internal static Tweener Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, UnityEngine.Object target)
        {
            return DOTween.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, target, LerpVector3, (a, b) => a + b, (a, b) => (b - a).magnitude));
        }

        internal static float OutQuad(float t) { return -t * (t - 2f); }

        // DOTween's OutElastic with its default amplitude (1.70158) and period (0.3 of the duration).
        internal static float OutElastic(float t)
        {
            if (t <= 0f) return 0f;
            const double amplitude = 1.70158, period = 0.3;
            double s = period / (2 * Math.PI) * Math.Asin(1 / amplitude);
            return (float)(amplitude * Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / period) + 1);
        }

        // DOTween's DOJump: x and z move evenly, y eases out towards the end height, plus numJumps parabolic hops.
        internal static Vector3 Jump(Vector3 start, Vector3 end, float t, float power, int jumps)
        {
            float v = Mathf.Clamp01(t) * jumps;
            v -= MathF.Floor(v);
            return new Vector3(start.x + (end.x - start.x) * t,
                start.y + (end.y - start.y) * OutQuad(t) + power * 4f * v * (1f - v),
                start.z + (end.z - start.z) * t);
        }

        // DOTween's punch: offsets of shrinking size, alternating direction, over segments of growing length, back to 0.
        internal static Func<float, Vector3> Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            elasticity = Mathf.Clamp01(elasticity);
            float strength = punch.magnitude;
            int count = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / count;
            var points = new Vector3[count];
            var ends = new float[count];
            float sum = count * (count + 1) / 2f;
            for (int i = 0; i < count; i++)
            {
                ends[i] = (i == 0 ? 0f : ends[i - 1]) + (i + 1) / sum;
                if (i == count - 1) break;
                points[i] = i == 0 ? punch : i % 2 != 0 ? -Clamp(punch, strength * elasticity) : Clamp(punch, strength);
                strength -= decay;
            }
            return p =>
            {
                int i = 0;
                while (i < count - 1 && p > ends[i]) i++;
                float from = i == 0 ? 0f : ends[i - 1];
                float u = ends[i] > from ? Mathf.Clamp01((p - from) / (ends[i] - from)) : 1f;
                var a = i == 0 ? Vector3.zero : points[i - 1];
                return a + (points[i] - a) * OutQuad(u);
            };
        }

        static Vector3 Clamp(Vector3 v, float max) { return v.magnitude > max ? v.normalized * max : v; }

        // DOTween's DOText: the new text appears character by character while what is left of the old one shrinks.
        internal static string Reveal(string start, string end, float t)
        {
            start = start ?? "";
            end = end ?? "";
            int len = Mathf.Clamp((int)Math.Round(end.Length * t), 0, end.Length);
            if (len >= end.Length || len >= start.Length) return end.Substring(0, len);
            int keep = start.Length > end.Length
                ? start.Length - (int)(start.Length * ((float)len / end.Length))
                : start.Length - len;
            return end.Substring(0, len) + start.Substring(len, Math.Min(keep, start.Length - len));
        }
    }
}
