/*
 * Stores one effect timeline as an asset: a serialized array of effect signals and one of
 * EffectData, exposed through IEventItem as indexed signals and an event list. CachingFx walks the
 * EffectData entries and asks each prefab path to cache its effect.
 */
using UnityEngine;

public class EffectEventAsset : ScriptableObject, IEventItem
{
    [SerializeField]
    private EffectSignal[] signalDatas = new EffectSignal[0];

    [SerializeField]
    private EffectData[] eventDatas = new EffectData[0];

    public IEventData[] events
    {
        get
        {
            return eventDatas;
        }
    }

    /// <summary>
    /// Returns null when the array is missing; an index outside the array throws. The setter
    /// unboxes to EffectSignal, so any other ISignalData type throws InvalidCastException.
    /// </summary>
    public ISignalData this[int index]
    {
        get
        {
            return (signalDatas) == null ? null : signalDatas[index];
        }

        set
        {
            if (signalDatas != null)
                signalDatas[index] = (EffectSignal)value;
        }
    }

    public int signalCount
    {
        get
        {
            return signalDatas == null ? 0 : signalDatas.Length;
        }
    }

    public void CachingFx()
    {
        for (int i = 0; i < eventDatas.Length; ++i)
        {
            if (eventDatas[i].pathHitEffect != null)
            {
                eventDatas[i].pathHitEffect.CachingFx();
            }
        }
    }
}
