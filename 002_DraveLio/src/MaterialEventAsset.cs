/*
 * Serialized asset exposing MaterialData entries as event data and MaterialSignal entries as
 * indexable signals.
 */
using UnityEngine;

public class MaterialEventAsset : ScriptableObject, IEventItem
{
    [SerializeField]
    private MaterialSignal[] signalDatas = null;
    [SerializeField]
    private MaterialData[] eventDatas = null;

    public IEventData[] events
    {
        get { return eventDatas; }
    }

    /// <summary>
    /// A missing signal array reads as null and count 0, and writes to it are ignored; the setter
    /// requires a MaterialSignal.
    /// </summary>
    public ISignalData this[int index]
    {
        get
        {
            if (signalDatas == null)
                return null;

            return signalDatas[index];
        }
        set
        {
            if (signalDatas != null)
                signalDatas[index] = (MaterialSignal)value;
        }
    }

    public int signalCount
    {
        get
        {
            if (signalDatas == null)
                return 0;

            return signalDatas.Length;
        }
    }
}
