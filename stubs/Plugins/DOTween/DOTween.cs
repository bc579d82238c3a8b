// Stand-in for DOTween (DG.Tweening): the tween manager, stepping every live tween each frame, and the shortcut extensions
// that start a tween on a Transform, Material or Camera.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Steps the tweens each frame, by the scaled frame time.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent driver;

        /// <summary>Creates the hidden object whose Update steps the tweens; a first tween also does.</summary>
        public static void Init()
        {
            if (driver != null) return;
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween t)
        {
            Init();
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.Step(dt)) tweens.Remove(t);
            }
        }

        /// <summary>Kills the target's tweens, first putting each at its end (and calling its OnComplete) if complete.</summary>
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!ReferenceEquals(t.target, target) || t.killed) continue;
                t.killed = true;
                tweens.Remove(t);
                count++;
                if (complete && t.loops >= 0)
                {
                    t.Goto(Math.Max(t.loops, 1) - 1, 1f);
                    t.onComplete?.Invoke();
                }
            }
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, duration, () => { Vector3 s = t.position; return p => t.position = s + (endValue - s) * p; });

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, duration, () => { Vector3 s = t.localPosition; return p => t.localPosition = s + (endValue - s) * p; });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, duration, () => { Vector3 s = t.localScale; return p => t.localScale = s + (endValue - s) * p; });

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns each axis the short way round.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, duration, () => { Vector3 s = t.eulerAngles, d = ShortWay(s, endValue); return p => t.eulerAngles = s + d * p; });

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
            => new Tweener(t, duration, () => { Vector3 s = t.localEulerAngles, d = ShortWay(s, endValue); return p => t.localEulerAngles = s + d * p; });

        public static Tweener DOFieldOfView(this Camera c, float endValue, float duration)
            => new Tweener(c, duration, () => { float s = c.fieldOfView; return p => c.fieldOfView = s + (endValue - s) * p; });

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
            => new Tweener(m, duration, () => { float s = m.GetFloat(property); return p => m.SetFloat(property, s + (endValue - s) * p); });

        public static Tweener DOColor(this Material m, Color endValue, string property, float duration)
            => new Tweener(m, duration, () => { Color s = m.GetColor(property); return p => m.SetColor(property, s + (endValue - s) * p); });

        public static Tweener DOVector(this Material m, Vector4 endValue, string property, float duration)
            => new Tweener(m, duration, () => { Vector4 s = m.GetVector(property); return p => m.SetVector(property, s + (endValue - s) * p); });

        public static Tweener DOTiling(this Material m, Vector2 endValue, string property, float duration)
            => new Tweener(m, duration, () => { Vector2 s = m.GetTextureScale(property); return p => m.SetTextureScale(property, s + (endValue - s) * p); });

        public static Tweener DOOffset(this Material m, Vector2 endValue, string property, float duration)
            => new Tweener(m, duration, () => { Vector2 s = m.GetTextureOffset(property); return p => m.SetTextureOffset(property, s + (endValue - s) * p); });

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        private static Vector3 ShortWay(Vector3 from, Vector3 to)
            => new Vector3(Delta(from.x, to.x), Delta(from.y, to.y), Delta(from.z, to.z));

        private static float Delta(float from, float to) => ((to - from) % 360f + 540f) % 360f - 180f;
    }
}
