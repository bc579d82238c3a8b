/*
 * Serializable signal that carries an animation name plus frame and parameter strings, set in the
 * constructor or in the asset; its type always reports CameraMove, and forced is always true.
 */
using UnityEngine;

/// <summary>
/// 카메라 시그널 스크립트
/// </summary>
[System.Serializable]
public struct CameraSignal : ISignalData
{
    [SerializeField]
    private string _animation;
    [SerializeField]
    private string _frames;
    [SerializeField]
    private string _param;

    public eSignalType type { get { return eSignalType.CameraMove; } }
    public string animation { get { return _animation; } }
    public string frames { get { return _frames; } }
    public string param { get { return _param; } }
    public bool forced { get { return true; } }

    public CameraSignal(string anim, string frames, string param)
    {
        this._animation = anim;
        this._frames = frames;
        this._param = param;
    }
}
