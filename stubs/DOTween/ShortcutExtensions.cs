// Stand-in for DOTween's shortcut extensions (DG.Tweening; the asset cannot be had here): the DO... methods the game calls on transforms, UI, audio and materials, tweening the values those components keep.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut wraps a getter and setter over one value of a component, a material or an
    /// audio source in a TweenerCore, either directly or through the Plugins helpers, and registers
    /// it with DOTween.Add. The object is passed as the tween's target, and DOKill matches that
    /// target by reference.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Plugins.Float(() => target.alpha, a => target.alpha = a, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Plugins.Float(() => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, target);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Plugins.Float(() => target.volume, v => target.volume = v, endValue, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Color>(() => target.color, c => target.color = c, endValue, duration, target, Plugins.LerpColor));
        }

        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<string>(() => target.text, s => target.text = s, endValue, duration, target, Plugins.Reveal));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(() => target.anchoredPosition.y, y =>
            {
                var p = target.anchoredPosition;
                p.y = snapping ? System.MathF.Round(y) : y;
                target.anchoredPosition = p;
            }, endValue, duration, target);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector2>(() => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, target, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Plugins.Vector(() => target.localScale, s => target.localScale = s, new Vector3(endValue, endValue, endValue), duration, target);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var offset = Plugins.Punch(punch, duration, vibrato, elasticity);
            var tween = new TweenerCore<Vector3>(() => target.localScale, s => target.localScale = s, Vector3.zero, duration, target,
                (start, unused, p) => start + offset(p));
            return DOTween.Add(tween).SetEase(Ease.Linear);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Plugins.Vector(() => target.position, p => target.position = p, endValue, duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Plugins.Float(() => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, target);
        }

        // DOTween returns a Sequence here; the game only sets its ease and OnComplete, so one tween does the hop.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Mathf.Max(1, numJumps);
            return DOTween.Add(new TweenerCore<Vector3>(() => target.position, p => target.position = p, endValue, duration, target,
                (start, end, t) => Plugins.Jump(start, end, t, jumpPower, jumps)));
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Quaternion>(() => target.rotation, r => target.rotation = r, endValue, duration, target, Quaternion.Slerp));
        }

        // LocalAxisAdd: turns by the given euler angles about the local axes, from the rotation at the start.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            var startRotation = Quaternion.identity;
            return Plugins.Vector(() =>
            {
                startRotation = target.localRotation;
                return Vector3.zero;
            }, v => target.localRotation = startRotation * Quaternion.Euler(v), endValue, duration, target);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Plugins.Float(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, target);
        }
    }
}
