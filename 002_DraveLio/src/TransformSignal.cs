/*
 * Serializable signal payload whose type is always TransformPosition. It carries an animation,
 * frames, a parameter string and a forced flag. The values are stored in private serialized fields
 * and exposed only through getters, so they are set either by serialization or by the constructor.
 */
using UnityEngine;

[System.Serializable]
public struct TransformSignal : ISignalData
{
    public eSignalType type { get { return eSignalType.TransformPosition; } }

    public string animation
    {
        get { return _animation; }
    }

    public string frames
    {
        get { return _frames; }
    }

    public string param
    {
        get { return _param; }
    }

    public bool forced
    {
        get { return _forced; }
    }

    [SerializeField]
    private string _animation;
    [SerializeField]
    private string _frames;
    [SerializeField]
    private string _param;
    [SerializeField]
    private bool _forced;

    public TransformSignal(string anim, string frames, string param, bool forced)
    {
        this._animation = anim;
        this._frames = frames;
        this._param = param;
        this._forced = forced;
    }
}
