/*
 * Grows a LineRenderer's width through a list of timed size steps. Each enable resets the elapsed
 * time and the width to zero. Every LateUpdate picks the step for the current time and widens the
 * line toward that step's maxSize, and the width never shrinks.
 */
using UnityEngine;



public class SWFxLightningBoltLine : MonoBehaviour
{
    [SerializeField]
    private LineRenderer lineRenderer = null;

    /// <summary>
    /// time is when a step starts, accelerateSize is the width added per frame, and maxSize is
    /// where that growth stops.
    /// </summary>
    [System.Serializable]
    public class SizeData
    {
        public float time;
        public float accelerateSize;
        public float maxSize;
    }
    [SerializeField]
    private SizeData[] sizeDatas = null;




    private float lifeTime;
    private SizeData curSizeData = null;


    private void OnEnable()
    {
        Reset();
    }

    /// <summary>
    /// Also runs when OnEnable fires, so a reused object starts again from zero width.
    /// </summary>
    private void Reset()
    {
        if (this.lineRenderer == null || this.sizeDatas == null || this.sizeDatas.Length == 0) return;

        this.lifeTime = 0;

        this.lineRenderer.widthMultiplier = 0;
    }

    /// <summary>
    /// Assumes ascending step times. It returns the step whose time is strictly below _time while
    /// the next step's time is strictly above it, or the last step once its time is passed. With
    /// steps at 0 and 0.5, for example, 0.3 gives the first, 0.7 the second, and exactly 0.5 or 0
    /// gives null.
    /// </summary>
    private SizeData GetLineSize(float _time)
    {
        if (this.sizeDatas == null || this.sizeDatas.Length == 0) { return null; }

        for (int i = 0; i < sizeDatas.Length; ++i)
        {
            var size1 = this.sizeDatas[i];
            var size2 = default(SizeData);
            var idx = i + 1;

            if (idx < sizeDatas.Length)
            {
                size2 = this.sizeDatas[idx];
            }

            if (size1 != null && _time > size1.time)
            {
                if (size2 != null && _time < size2.time)
                {
                    return size1;
                }

                if (idx == sizeDatas.Length)
                {
                    return size1;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Growth is per frame, not per second, and may overshoot maxSize by up to one step. For
    /// example, with accelerateSize 0.3 and maxSize 1 the width goes 0, 0.3, 0.6, 0.9, 1.2 and then
    /// stops. With accelerateSize 0 it jumps straight to maxSize.
    /// </summary>
    private void LateUpdate()
    {
        if (this.lineRenderer == null || this.sizeDatas == null || this.sizeDatas.Length == 0) return;

        this.lifeTime += TimerManager.deltaTime;

        // A null result leaves the width unchanged for that frame.
        if (curSizeData != GetLineSize(lifeTime)) this.curSizeData = GetLineSize(lifeTime);

        if (curSizeData == null) return;

        if (this.lineRenderer.widthMultiplier >= curSizeData.maxSize) return;

        if (lineRenderer.widthMultiplier < curSizeData.maxSize && curSizeData.accelerateSize != 0)
        {
            lineRenderer.widthMultiplier += this.curSizeData.accelerateSize;
            return;
        }
        else this.lineRenderer.widthMultiplier = this.curSizeData.maxSize;
    }
}
