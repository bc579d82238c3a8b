/*
 * Holds camera move data with PlayMaker-editable curves. GetCameraMoveData builds a plain
 * CameraMoveData that copies the base fields and takes the underlying AnimationCurve of each
 * FsmAnimationCurve.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[System.Serializable]
public class FSMCameraMoveData : CameraMoveData
{
    public FsmAnimationCurve fsm_curve_x;
    public FsmAnimationCurve fsm_curve_y;
    public FsmAnimationCurve fsm_curve_z;
    public FsmAnimationCurve fsm_curve_zoom;

    public CameraMoveData GetCameraMoveData()
    {
        // The returned object refers to the same AnimationCurve instances, so editing them also
        // changes these FSM curves.
        return new CameraMoveData()
        {
            name                 = name,
            camera_signal_type   = this.camera_signal_type,
            curve_x              = this.fsm_curve_x.curve,
            curve_y              = this.fsm_curve_y.curve,
            curve_z              = this.fsm_curve_z.curve,
            curve_zoom           = this.fsm_curve_zoom.curve,
            length               = this.length,
            Distance             = Distance,
            Height               = Height,
            Fov                  = Fov,
            ZoomLerpTime         = ZoomLerpTime,
            ZoomStayTime         = ZoomStayTime,
            offset               = this.offset,
        };
    }
}
