/*
 * A serializable, read-only effect signal: the effect action to take, plus animation, frames and
 * param strings and a forced flag, all set once in the constructor. The type property maps the
 * effect-specific action onto the shared eSignalType values.
 */
using UnityEngine;

public enum eEffectSignalType
{
    Play,
    Stop,
    StopEmitAndDestroy,
}

[System.Serializable]
public struct EffectSignal : ISignalData
{
    [SerializeField]
    private eEffectSignalType _type;

    [SerializeField]
    private string _animation;

    [SerializeField]
    private string _frames;

    [SerializeField]
    private string _param;

    [SerializeField]
    private bool _forced;

    public eSignalType type
    {
        get
        {
            switch (_type)
            {
                case eEffectSignalType.Play:
                    return eSignalType.EffectPlay;
                case eEffectSignalType.Stop:
                    return eSignalType.EffectStop;
                case eEffectSignalType.StopEmitAndDestroy:
                    return eSignalType.EffectStopEmitAndDestroy;
            }
            // A value outside the three enum members falls back to EffectPlay.
            return eSignalType.EffectPlay;
        }
    }

    public eEffectSignalType effectType
    {
        get
        {
            return _type;
        }
    }

    public string animation
    {
        get
        {
            return _animation;
        }
    }

    public string frames
    {
        get
        {
            return _frames;
        }
    }

    public string param
    {
        get
        {
            return _param;
        }
    }

    public bool forced
    {
        get
        {
            return _forced;
        }
    }

    public EffectSignal(eEffectSignalType type, string anim, string frames, string param, bool forced)
    {
        this._type = type;
        this._animation = anim;
        this._frames = frames;
        this._param = param;
        this._forced = forced;
    }
}
