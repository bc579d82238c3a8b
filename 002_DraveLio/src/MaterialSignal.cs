using System;
using UnityEngine;


/// <summary>
/// Signal that triggers a material event; its type is always Material.
/// </summary>
[Serializable]
public struct MaterialSignal : ISignalData
{
    [SerializeField]
    private string _animation;
    [SerializeField]
    private string _frames;
    [SerializeField]
    private string _param;

    /// <summary>
    /// Signal 종류
    /// </summary>
    public eSignalType type
    {
        get { return eSignalType.Material; }
    }

    /// <summary>
    /// 애니메이션 이름
    /// </summary>
    public string animation
    {
        get { return _animation; }
    }

    /// <summary>
    /// 프레임 정보
    /// </summary>
    public string frames
    {
        get { return _frames; }
    }

    /// <summary>
    /// 파라미터 추가
    /// </summary>
    public string param
    {
        get { return _param; }
    }

    /// <summary>
    /// 강제 플래그
    /// </summary>
    public bool forced
    {
        get { return true; }
    }

    /// <summary>
    /// 생성
    /// </summary>
    /// <param name="anim">애님 이름</param>
    /// <param name="frames">프레임 정보</param>
    /// <param name="param">추가 파라미터</param>
    public MaterialSignal(string anim, string frames, string param)
    {
        _animation = anim;
        _frames = frames;
        _param = param;
    }
}
