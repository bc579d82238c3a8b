/*
 * Runs DOTween animations on material shader properties, with settings edited per entry in the
 * Inspector. Each nested tweener class stores one material, a property name and its timing. Its
 * Apply optionally writes a start value, then starts a tween toward its end value. The component
 * holds one list per value kind (float, color, vector, texture tiling, texture offset). Start
 * calls Apply(true), which walks the lists in that order and triggers the entries marked to run on
 * start. Calling Apply(false) later triggers every non-null entry, whatever its applyOnStart flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class MaterialTweener : MonoBehaviour
{
    /// <summary>
    /// Kind tag that each subclass constructor writes into its type field; none of the Apply
    /// methods here read it.
    /// </summary>
    [Serializable]
    public enum MaterialTweenerType { FLOAT = 0, COLOR, VECTOR, TILE, OFFSET };

    /// <summary>
    /// Shared settings for one property tween; subclasses add typed start and end values and
    /// override Apply.
    /// </summary>
    [Serializable]
    public class MaterialPropertyTweener
    {
        public MaterialTweenerType type;
        public Material mat = null;
        public string property = string.Empty;
        public float duration = 1f;
        public float delay = 0f;
        public Ease ease = Ease.Linear;
        /// <summary>
        /// Passed straight to DOTween's SetLoops, where -1 means looping forever.
        /// </summary>
        public int loopCount = 1;
        /// <summary>
        /// With Incremental, each new loop continues from the values reached at the end of the
        /// previous loop instead of restarting.
        /// </summary>
        public LoopType loopType = LoopType.Incremental;
        /// <summary>
        /// When false, the tween starts from whatever value the material currently holds rather
        /// than from startValue.
        /// </summary>
        public bool init = false;
        /// <summary>
        /// Read only by Apply(true), the path Start takes.
        /// </summary>
        public bool applyOnStart = true;

        /// <summary>
        /// The base version does nothing, so only the typed subclasses produce a tween.
        /// </summary>
        public virtual void Apply() { }
    }

    [Serializable]
    public class FloatTweener : MaterialPropertyTweener
    {
        public float startValue = 0f;
        public float endValue = 1f;

        public FloatTweener(Material mat)
        {
            this.type = MaterialTweenerType.FLOAT;
            this.mat = mat;
        }

        /// <summary>
        /// Writes startValue first if init is set, then tweens toward endValue over duration after
        /// delay. For example, init with 0 to 1 over 1s snaps the property to 0 and then fades it
        /// to 1.
        /// </summary>
        public override void Apply()
        {
            if (init)
            {
                mat.SetFloat(property, startValue);
            }
            mat.DOFloat(endValue, property, duration).SetDelay(delay).SetEase(ease).SetLoops(loopCount, loopType);
        }
    }

    [Serializable]
    public class ColorTweener : MaterialPropertyTweener
    {
        public Color startValue = Color.clear;
        public Color endValue = Color.cyan;

        public ColorTweener(Material mat)
        {
            this.type = MaterialTweenerType.COLOR;
            this.mat = mat;
        }

        public override void Apply()
        {
            if (init)
            {
                mat.SetColor(property, startValue);
            }
            mat.DOColor(endValue, property, duration).SetDelay(delay).SetEase(ease).SetLoops(loopCount, loopType);
        }
    }

    [Serializable]
    public class VectorTweener : MaterialPropertyTweener
    {
        public Vector4 startValue = Vector4.zero;
        public Vector4 endValue = Vector4.one;

        public VectorTweener(Material mat)
        {
            this.type = MaterialTweenerType.VECTOR;
            this.mat = mat;
        }

        public override void Apply()
        {
            if (init)
            {
                mat.SetVector(property, startValue);
            }
            mat.DOVector(endValue, property, duration).SetDelay(delay).SetEase(ease).SetLoops(loopCount, loopType);
        }
    }

    [Serializable]
    public class TileTweener : MaterialPropertyTweener
    {
        public Vector2 startValue = Vector2.one;
        public Vector2 endValue = Vector2.one;

        public TileTweener(Material mat)
        {
            this.type = MaterialTweenerType.TILE;
            this.mat = mat;
        }

        public override void Apply()
        {
            if (init)
            {
                mat.SetTextureScale(property, startValue);
            }
            mat.DOTiling(endValue, property, duration).SetDelay(delay).SetEase(ease).SetLoops(loopCount, loopType);
        }
    }

    [Serializable]
    public class OffsetTweener : MaterialPropertyTweener
    {
        public Vector2 startValue = Vector2.one;
        public Vector2 endValue = Vector2.one;

        public OffsetTweener(Material mat)
        {
            this.type = MaterialTweenerType.OFFSET;
            this.mat = mat;
        }

        public override void Apply()
        {
            // Returns early, with no tween, when the material is missing or the shader lacks the
            // named property. The offset tweener is the only one with this guard.
            if (mat == null || !mat.HasProperty(property)) return;

            if (init)
            {
                mat.SetTextureOffset(property, startValue);
            }
            mat.DOOffset(endValue, property, duration).SetDelay(delay).SetEase(ease).SetLoops(loopCount, loopType);
        }
    }

    /// <summary>
    /// One list per value kind, filled in the Inspector; a null list or a null entry is skipped by
    /// Apply.
    /// </summary>
    public List<FloatTweener> FloatTweeners;
    public List<ColorTweener> ColorTweeners;
    public List<VectorTweener> VectorTweeners;
    public List<TileTweener> TileTweeners;
    public List<OffsetTweener> OffsetTweeners;

    /// <summary>
    /// Passing true restricts the run to tweeners whose applyOnStart is set.
    /// </summary>
    void Start()
    {
        Apply(true);
    }

    /// <summary>
    /// Calls Apply on each non-null tweener in the order float, color, vector, tile, offset, with
    /// each list walked in index order.
    /// </summary>
    public void Apply(bool start)
    {
        if (this.FloatTweeners != null)
        {
            for (int i = 0; i < this.FloatTweeners.Count; i++)
            {
                if (this.FloatTweeners[i] != null)
                {
                    // On start, an entry runs only if applyOnStart is true; for later calls with
                    // start false, every entry runs.
                    if (!start || this.FloatTweeners[i].applyOnStart)
                    {
                        this.FloatTweeners[i].Apply();
                    }
                }
            }
        }
        if (this.ColorTweeners != null)
        {
            for (int i = 0; i < this.ColorTweeners.Count; i++)
            {
                if (this.ColorTweeners[i] != null)
                {
                    if (!start || this.ColorTweeners[i].applyOnStart)
                    {
                        this.ColorTweeners[i].Apply();
                    }
                }
            }
        }
        if (this.VectorTweeners != null)
        {
            for (int i = 0; i < this.VectorTweeners.Count; i++)
            {
                if (this.VectorTweeners[i] != null)
                {
                    if (!start || this.VectorTweeners[i].applyOnStart)
                    {
                        this.VectorTweeners[i].Apply();
                    }
                }
            }
        }
        if (this.TileTweeners != null)
        {
            for (int i = 0; i < this.TileTweeners.Count; i++)
            {
                if (this.TileTweeners[i] != null)
                {
                    if (!start || this.TileTweeners[i].applyOnStart)
                    {
                        this.TileTweeners[i].Apply();
                    }
                }
            }
        }
        if (this.OffsetTweeners != null)
        {
            for (int i = 0; i < this.OffsetTweeners.Count; i++)
            {
                if (this.OffsetTweeners[i] != null)
                {
                    if (!start || this.OffsetTweeners[i].applyOnStart)
                    {
                        this.OffsetTweeners[i].Apply();
                    }
                }
            }
        }
    }
}
