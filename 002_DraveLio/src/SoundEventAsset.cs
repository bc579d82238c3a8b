/*
 * Serializable asset pairing sound signal entries (animation, frames, param, forced flag) with the
 * SoundData played for them, exposed through IEventItem as an indexer, a count and the events
 * array.
 */
using UnityEngine;

using System;

[Serializable]
public struct SoundSignal : ISignalData
{
    [SerializeField] string _animation;
    [SerializeField] string _frames;
    [SerializeField] string _param;
	[SerializeField] bool _forced;

	public eSignalType type { get { return eSignalType.Sound; } }
    public string animation { get { return _animation; } }
    public string frames { get { return _frames;	} }
    public string param { get { return _param;	} }
	public bool forced { get { return _forced; }}

	public SoundSignal( string anim, string frames, string param, bool forced )
	{
		_animation	= anim;
		_frames		= frames;
		_param		= param;
		_forced		= forced;
	}
}

public class SoundEventAsset : ScriptableObject, IEventItem
{
    public IEventData[] events { get { return eventDatas; } }

    [SerializeField] SoundSignal[]	signalDatas;
    [SerializeField] SoundData[]	eventDatas;

    /// <summary>
    /// Only a missing array is tolerated: get returns null and set does nothing, but an index
    /// outside the array still throws, and set throws unless the value is a SoundSignal.
    /// </summary>
    public ISignalData this[int index]
    {
        get
        {
            if ( null == (object)signalDatas )
                return null;

            return signalDatas[index];
        }
        set
        {
            if ( null != (object)signalDatas )
            {
                signalDatas[index] = (SoundSignal)value;
            }
        }
    }

    public int signalCount
    {
        get
        {
            if ( null == (object)signalDatas )
                return 0;

            return signalDatas.Length;
        }
    }
}
