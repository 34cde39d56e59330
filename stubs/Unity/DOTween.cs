// Stand-in for DOTween: the tweens and settings that the game calls. Values move over game time
// inside Engine.Tick, and OnComplete runs at the end; a tween stops when its target is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// The stub offers only these six eases, so their numeric values differ from DOTween's Ease
    /// enum, where Linear is followed by the sine eases.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, OutBack, InBack, InOutBack }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public class Tween
    {
        internal Component target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action start;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        bool started;

        /// <summary>Advances the tween; true when it has ended.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return false;
            if (!started) { started = true; start?.Invoke(); }
            var run = elapsed - delay;
            var loop = duration <= 0 ? 1 : (int)(run / duration);
            var done = loops >= 0 && loop >= loops;
            var t = done ? 1 : duration <= 0 ? 1 : run % duration / duration;
            if (loopType == LoopType.Yoyo && (done ? loops - 1 : loop) % 2 == 1) t = 1 - t;
            apply(Eased(t));
            return done;
        }

        float Eased(float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.InOutBack:
                    return t < 0.5f ? (2 * t) * (2 * t) * ((s2 + 1) * 2 * t - s2) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((s2 + 1) * (2 * t - 2) + s2) + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Update(float dt)
        {
            foreach (var tween in tweens.ToList())
            {
                if (!tween.target) { tweens.Remove(tween); continue; }
                if (!tween.Step(dt)) continue;
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }

        internal static Tweener To<T>(Component target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            var from = default(T);
            var tween = new Tweener { target = target, duration = duration };
            tween.start = () => from = getter();
            tween.apply = t => setter(lerp(from, end, t));
            tweens.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, s => target.localScale = s, endValue, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        /// <summary>Random offsets up to strength around the start, vibrato times a second, back at the start at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // This stub ignores randomness and snapping; DOTween uses randomness to vary the shake
            // direction and snapping to round positions to whole numbers.
            var origin = Vector3.zero;
            var offset = Vector3.zero;
            var tween = DOTween.To(target, () => origin = target.localPosition, p => target.localPosition = p, Vector3.zero, duration, (from, end, t) =>
            {
                if (t >= 1 || t <= 0) return origin;
                if (UnityEngine.Random.Range(0f, 1f) < vibrato * UnityEngine.Time.deltaTime)
                    offset = new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength));
                return origin + offset * (fadeOut ? 1 - t : 1);
            });
            return tween.SetEase(Ease.Linear);
        }

        /// <summary>Moves to endValue while hopping numJumps times jumpPower high.</summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            DOTween.To(target, () => target.localPosition, p => target.localPosition = p, endValue, duration, (from, end, t) =>
            {
                // DOTween's DOLocalJump returns a Sequence, while this stub returns a single
                // Tweener, so Sequence-only calls on the result are not available here.
                var hop = t * numJumps % 1;
                return Vector3.Lerp(from, end, t) + new Vector3(0, t >= 1 ? 0 : jumpPower * 4 * hop * (1 - hop));
            }).SetEase(Ease.Linear);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To<Vector3>(target, () => target.sizeDelta, s => target.sizeDelta = s, endValue, duration, Vector3.Lerp);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Lerp);
    }
}
