/*
 * Starts a curve-driven zoom on the active follow camera and keeps the state busy for playTime
 * seconds. OnEnter sends a ZOOM signal seeded with each curve's value at time zero plus the lerp
 * and stay times, then hands the whole curves to the camera. OnUpdate only counts time until
 * playTime is reached.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Camera Zoom")]
	[ActionCategory("Starwars Spawn Entity")]
	public class CameraZoomAction : FsmStateAction
	{
        public FsmAnimationCurve curveDistance = null;
        public FsmAnimationCurve curveHeight = null;
        public FsmAnimationCurve curveFov = null;

        public float ZoomLerpTime = 0; //줌 lerp 타임
        public float ZoomStayTime = 0; //줌 타임

		public bool useRealTime = true;
		public float playTime = 1f;
		
		private float elpasedTime = 0f;

		public override void OnEnter()
		{
			elpasedTime = 0f;

            FollowCamera camera = FollowCamera.Active;

			if (camera)
			{
                CameraMoveData moveData = new CameraMoveData();

                moveData.camera_signal_type = eCameraSignalType.ZOOM;
                moveData.OnlyApplyMe = true;
                moveData.Distance = curveDistance.curve.Evaluate(0);
                moveData.Height = curveHeight.curve.Evaluate(0);
                moveData.Fov = curveFov.curve.Evaluate(0);
                moveData.ZoomLerpTime = ZoomLerpTime;
                moveData.ZoomStayTime = ZoomStayTime;
				camera.OnSignal(moveData);
				camera.SetZoomStayEventData(curveDistance.curve, curveHeight.curve, curveFov.curve, useRealTime);
			}
		}

		public override void OnUpdate()
		{
			// useRealTime picks RealTime.deltaTime, otherwise TimerManager.deltaTime; e.g.
			// playTime 1 with 0.25 per frame finishes on the fourth update.
			elpasedTime += !useRealTime ? TimerManager.deltaTime : RealTime.deltaTime;

			if (elpasedTime >= playTime)
			{
				Finish();
			}
		}

		public override void OnExit()
		{
		}
	}
}
