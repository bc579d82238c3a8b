// Stand-in for DOTween (DG.Tweening): tweens that move a value from where it stands to an end value over time, eased and
// looped, stepped once a frame on the player loop.
using System;

namespace DG.Tweening
{
    /// <summary>OutQuad is the default.</summary>
    public enum Ease { Linear = 1, OutSine = 3, InOutSine = 4, InQuad = 5, OutQuad = 6, OutCubic = 9, InOutCubic = 10, InOutExpo = 19, OutElastic = 24 }

    /// <summary>Any other value restarts each loop from the start.</summary>
    public enum LoopType { Yoyo = 1, Incremental = 2 }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onUpdate, onComplete;
        internal bool killed;

        /// <summary>Reads the start value when the tween starts (after its delay) and returns what sets the value at a
        /// progress, 0 at the start and 1 at the end (beyond 1 for incremental loops and overshooting eases).</summary>
        internal abstract Action<float> Begin();
        private Action<float> setter;

        /// <summary>Advances by dt seconds; true once the tween is done.</summary>
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (target is UnityEngine.Object o && o == null) return true;
            elapsed += dt;
            if (elapsed < delay) return false;
            if (setter == null) setter = Begin();
            float t = elapsed - delay;
            int loop = duration > 0 ? (int)(t / duration) : int.MaxValue;
            float frac = duration > 0 ? t / duration - loop : 1f;
            bool complete = loops >= 0 && loop >= Math.Max(loops, 1);
            if (complete)
            {
                loop = Math.Max(loops, 1) - 1;
                frac = 1f;
            }
            Goto(loop, frac);
            onUpdate?.Invoke();
            if (complete) onComplete?.Invoke();
            return complete;
        }

        internal void Goto(int loop, float frac)
        {
            if (setter == null) setter = Begin();
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            float p = Easing.Evaluate(ease, backwards ? 1f - frac : frac);
            setter(loopType == LoopType.Incremental ? loop + p : p);
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> begin;

        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        internal override Action<float> Begin() => begin();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        /// <summary>loops -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * (2f * MathF.PI) / 0.3f) + 1f;
                default: return t;
            }
        }
    }
}
