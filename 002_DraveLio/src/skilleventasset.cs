/*
 * Stores skill signals (animation, frames, param) and skill event data as a ScriptableObject for
 * the event system. Skill signals always report type Skill and forced true.
 */
using System;
using UnityEngine;


[Serializable]
public struct SkillSignal : ISignalData
{
    [SerializeField]
    private string _animation;

    [SerializeField]
    private string _frames;

    [SerializeField]
    private string _param;

    public eSignalType type { get { return eSignalType.Skill; } }

    public string animation { get { return _animation; } }

    public string frames { get { return _frames; } }

    public string param { get { return _param; } }

    public bool forced { get { return true; } }

    public SkillSignal(string anim, string frames, string param)
    {
        _animation = anim;
        _frames = frames;
        _param = param;
    }
}


public class SkillEventAsset : ScriptableObject, IEventItem
{
    [SerializeField]
    private SkillSignal[] signalDatas;

    [SerializeField]
    private SkillData[] eventDatas;

    public IEventData[] events { get { return eventDatas; } }

    public ISignalData this[int index]
    {
        // A missing signal array reads as null; the setter then ignores writes.
        get { return signalDatas == null ? null : (ISignalData)signalDatas[index]; }
        set
        {
            if (signalDatas != null)
            {
                // The value is unboxed to SkillSignal, so another ISignalData type throws
                // InvalidCastException.
                signalDatas[index] = (SkillSignal)value;
            }
        }
    }

    public int signalCount { get { return signalDatas == null ? 0 : signalDatas.Length; } }


    /// <summary>
    /// Asks each event's hit-effect path, when set, to cache its effects.
    /// </summary>
    public void CachingFx()
    {
        for (int i = 0; i < eventDatas.Length; i++)
        {
            if (eventDatas[i].pathHitEffect != null)
            {
                eventDatas[i].pathHitEffect.CachingFx();
            }
        }
    }
}
