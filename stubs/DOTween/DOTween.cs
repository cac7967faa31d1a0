// Replacement for DOTween, written from its callers: DOMove, DORotate and DOScale move a Transform
// to the end value over the given seconds, frame by frame, with the chosen ease; SetEase,
// SetUpdate and OnComplete chain, and OnComplete runs when the tween ends; DOKill stops a
// Transform's running tweens.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InCirc, OutCirc, InOutCirc }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool started, finished;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;

        public bool IsActive() { return !finished; }
        public void Kill(bool complete = false)
        {
            if (finished) return;
            if (complete) { apply(1f); finished = true; onComplete?.Invoke(); }
            finished = true;
        }

        internal static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Advances by one frame; the start value is taken on the first frame.</summary>
        internal void Step(float dt)
        {
            if (finished) return;
            if (target == null) { finished = true; return; }
            if (!started) { started = true; begin(); }
            elapsed += dt;
            float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(t >= 1f ? 1f : Eased(ease, t));
            if (t >= 1f) { finished = true; onComplete?.Invoke(); }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTween()
        {
            Engine.AfterUpdate += () =>
            {
                foreach (var t in s_Tweens.ToArray()) t.Step(Time.deltaTime);
                s_Tweens.RemoveAll(t => t.finished);
            };
            Engine.OnReset += () => s_Tweens.Clear();
        }
        internal static Tweener Add(Transform target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            s_Tweens.Add(t);
            return t;
        }
        internal static int Kill(Transform target, bool complete)
        {
            var running = s_Tweens.FindAll(t => t.target == target && !t.finished);
            foreach (var t in running) t.Kill(complete);
            return running.Count;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping, so positions are never rounded; in DOTween, true snaps each
        /// value to a whole number.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.position, t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }
        /// <summary>
        /// This stub ignores mode: every rotation slerps the short way to
        /// Quaternion.Euler(endValue), so FastBeyond360 and the axis-add modes act like Fast,
        /// unlike DOTween.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            return DOTween.Add(target, duration, () => from = target.rotation, t => target.rotation = Quaternion.SlerpUnclamped(from, to, t));
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.localScale, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration) { return DOScale(target, Vector3.one * endValue, duration); }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target.transform, complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// This stub ignores isIndependentUpdate, so tweens always step by the scaled
        /// Time.deltaTime and stop while timeScale is 0; in DOTween, true makes them run on
        /// unscaled time.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
