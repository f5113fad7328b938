// Stand-in for the DOTween plug-in (DG.Tweening; the plug-in is not available here): tweens advance with
// the stand-in engine's frames, interpolate with the chosen ease and call OnComplete on the frame they end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates DOTween's tween API over a static list that each new tween joins as it is made. The
    /// first tween also makes a hidden object, kept across scene loads, whose Update steps every
    /// tween by the frame's delta time and drops those that have ended. A tween reads its start
    /// value on its first step after any delay. The shortcut extensions link each tween to its
    /// target, so it stops without completing once that object is destroyed.
    /// </summary>
    public delegate void TweenCallback();

    namespace Core
    {
        public delegate T DOGetter<out T>();
        public delegate void DOSetter<in T>(T pNewValue);
    }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal float duration, elapsed, delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal bool started, killed;
        internal TweenCallback onComplete;
        internal Func<bool> targetAlive = () => true;

        public bool IsActive() { return !killed; }
        public bool IsPlaying() { return !killed; }
        public bool IsComplete() { return killed && loopsDone >= loops && loops >= 0; }
        /// <summary>
        /// Unlike DOTween, where Duration(true) gives the length of all loops together, this stub
        /// ignores includeLoops and always gives the length of one loop.
        /// </summary>
        public float Duration(bool includeLoops = true) { return duration; }

        internal void KillTween(bool complete)
        {
            if (killed) return;
            if (complete)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
                killed = true;
                onComplete?.Invoke();
            }
            killed = true;
        }

        /// <summary>Advances the tween by dt seconds; returns false once it has ended.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return false;
            if (!targetAlive()) { killed = true; return false; }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return true;
                dt = -delay;
            }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            while (duration <= 0f || elapsed >= duration)
            {
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    Apply(loopType == LoopType.Yoyo && loopsDone % 2 == 0 ? 0f : 1f);
                    killed = true;
                    onComplete?.Invoke();
                    return false;
                }
                elapsed = duration > 0f ? elapsed - duration : 0f;
                if (loopType == LoopType.Incremental) Startup();
                if (duration <= 0f) break;
            }
            float t = Mathf.Clamp01(elapsed / duration);
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) t = 1f - t;
            Apply(Easing.Evaluate(ease, t));
            return true;
        }

        internal abstract void Startup();
        internal abstract void Apply(float easedTime);
    }

    public abstract class Tweener : Tween { internal Tweener() { } }

    /// <summary>A tween of a value read by a getter and written by a setter between its start and end values.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Core.DOGetter<T> getter;
        private readonly Core.DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T> endFromStart;
        private T startValue, endValue;

        internal ValueTweener(Core.DOGetter<T> getter, Core.DOSetter<T> setter, Func<T, T> endFromStart, Func<T, T, float, T> lerp, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endFromStart = endFromStart;
            this.lerp = lerp;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            startValue = getter();
            endValue = endFromStart(startValue);
        }

        internal override void Apply(float easedTime)
        {
            if (!started) { started = true; Startup(); }
            setter(lerp(startValue, endValue, easedTime));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float dt)
        {
            foreach (Tween tween in tweens.ToArray())
                if (!tween.Advance(dt)) tweens.Remove(tween);
        }

        public static int TotalPlayingTweens() { return tweens.Count; }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, s => endValue, Mathf.LerpUnclamped, duration);
        }

        public static Tweener To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(getter, setter, s => endValue, Vector3.LerpUnclamped, duration);
        }

        public static int KillAll(bool complete = false)
        {
            int count = tweens.Count;
            foreach (Tween tween in tweens.ToArray()) tween.Kill(complete);
            tweens.Clear();
            return count;
        }
    }

    /// <summary>The hidden object whose Update advances the tweens each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween (completing it first if asked); a null tween is let be, as DOTween does.</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.KillTween(complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        internal static Tweener Link(this Tweener tweener, UnityEngine.Object target)
        {
            tweener.targetAlive = () => target != null;
            return tweener;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.position, v => target.position = Snap(v, snapping), s => endValue, Vector3.LerpUnclamped, duration).Link(target);
        }

        public static Tweener DOMove(this Rigidbody target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.position, v => target.MovePosition(Snap(v, snapping)), s => endValue, Vector3.LerpUnclamped, duration).Link(target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = Snap(v, snapping), s => new Vector3(endValue, s.y, s.z), Vector3.LerpUnclamped, duration).Link(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = Snap(v, snapping), s => new Vector3(s.x, endValue, s.z), Vector3.LerpUnclamped, duration).Link(target);
        }

        /// <summary>Fades the source's volume to the end value, kept within 0..1.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return new ValueTweener<float>(() => target.volume, v => target.volume = v, s => endValue, Mathf.LerpUnclamped, duration).Link(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, s => endValue, Vector3.LerpUnclamped, duration).Link(target);
        }

        /// <summary>Fast turns the shortest way to the end rotation; FastBeyond360 turns through the Euler angles; the Add modes add the angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.Fast)
            {
                Quaternion end = Quaternion.Euler(endValue);
                return new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, s => end, Quaternion.SlerpUnclamped, duration).Link(target);
            }
            Quaternion start = Quaternion.identity;
            return new ValueTweener<Vector3>(() => { start = target.rotation; return mode == RotateMode.FastBeyond360 ? target.eulerAngles : Vector3.zero; },
                e => target.rotation = mode == RotateMode.FastBeyond360 ? Quaternion.Euler(e) : mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(e) * start : start * Quaternion.Euler(e),
                s => endValue, Vector3.LerpUnclamped, duration).Link(target);
        }
    }

    /// <summary>The easing equations: eased progress for a linear progress t in 0..1.</summary>
    internal static class Easing
    {
        private const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return Mathf.Pow(t, 4);
                case Ease.OutQuart: return 1f - Mathf.Pow(1f - t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return Mathf.Pow(t, 5);
                case Ease.OutQuint: return 1f - Mathf.Pow(1f - t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t == 0f || t == 1f ? t : t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InElastic: return t == 0f || t == 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * Mathf.PI / 3f));
                case Ease.OutElastic: return t == 0f || t == 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutElastic, 2f * t - 1f) / 2f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1f + (Back + 1f) * Mathf.Pow(t - 1f, 3) + Back * Mathf.Pow(t - 1f, 2);
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutBack, 2f * t - 1f) / 2f;
                case Ease.InBounce: return 1f - Evaluate(Ease.OutBounce, 1f - t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBounce: return t < 0.5f ? Evaluate(Ease.InBounce, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutBounce, 2f * t - 1f) / 2f;
                default: return t;
            }
        }

        private static float InOut(float t, int power)
        {
            return t < 0.5f ? Mathf.Pow(2f, power - 1) * Mathf.Pow(t, power) : 1f - Mathf.Pow(-2f * t + 2f, power) / 2f;
        }
    }
}
