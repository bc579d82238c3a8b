using System;
using UnityEngine;

/// <summary>
/// 카메라 이펙트 데이터
/// </summary>
[System.Serializable]
public class CameraMoveData : EventData, ICloneable
{
    // 애니메이션 프레임별로 카메라 위치 조정 설정.
    public eCameraSignalType camera_signal_type;    // 시그널 타입.
    
    // ex)
    // 애니메이션 발판 찍고 튀어오를 때, 카메라를 이펙트 찍듯이 움직일 수 있다.
    public bool OnlyApplyMe;	// 자기 본인만 체크하도록 한다.
    public AnimationCurve curve_x;  // x 축 움직임.
    public AnimationCurve curve_y;  // y 축 움직임.
    public AnimationCurve curve_z;  // z 축 움직임.
    public AnimationCurve curve_zoom;   // z 함수 값에 곱해가면서 조정하면, curve_z 를 기분 좋게, 유기적으로 처리 가능.
    public float length;    // 각 curve_(shake|offset)_(x|y|z)의 길이 중 가장 큰 것.
    public float Distance;
    public float Height;
    public float Fov;
    public float ZoomLerpTime;
    public float ZoomStayTime;
    public Vector3 offset;

    /// <summary>
    /// This is a shallow copy, so the AnimationCurve objects are shared. Editing keys on one curve
    /// changes every copy.
    /// </summary>
    public object Clone()
    {
        return new CameraMoveData
        {
            name = this.name,

            camera_signal_type = camera_signal_type,
            OnlyApplyMe = OnlyApplyMe,
            curve_x = curve_x,
            curve_y = curve_y,
            curve_z = curve_z,
            curve_zoom = curve_zoom,
            length = length,

            Distance = Distance,
            Height = Height,
            Fov = Fov,
            ZoomLerpTime = ZoomLerpTime,
            ZoomStayTime = ZoomStayTime,

            offset = this.offset
        };
    }
}
