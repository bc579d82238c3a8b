/*
 * Drives a Unity follow camera for a battle view around a movable look-at transform, `target`.
 * Each frame, Update moves `target` by edge auto-scroll while a card is dragged, by touch drag, or
 * by easing toward `targetFollow` plus a lead offset. LateUpdate then places the rig behind
 * `target` using the current zoom mode's CameraData, clamps it to that mode's bound and aims it.
 * Per-mode data lives in `cameraDatas` and must be filled, normally by SetAllCameraData, before
 * any method that calls GetCameraData runs, because a missing key throws. Shake and event-zoom
 * signals from OnSignal are timed in Update, blended into distance, height and fov in LateUpdate,
 * and added as a local offset on the camera while following.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using System;
using SWFA.Port.PcControls;


/// <summary>
/// Update and LateUpdate also run in the editor outside play mode.
/// </summary>
[ExecuteInEditMode]
public class FollowCamera : MonoBehaviour 
{

	/// <summary>
	/// Phases stepped by OnEventTimeUpdata: ZOOM_IN counts Event_Cur_ZoomTime up to
	/// Event_ZoomLerpTime, ZOOM_STAY holds for Event_ZoomStayTime, and ZOOM_OUT counts the same
	/// timer back to zero before returning to NONE.
	/// </summary>
	public enum EventZoomState
	{
		NONE,
		ZOOM_IN,
		ZOOM_STAY,
		ZOOM_OUT
	}

	/// <summary>
	/// Min, Max and All are keys of cameraDatas and Count is only a loop bound; the declaration
	/// order matters because GetNextZoomMode adds 1 and CurrentModeLerp subtracts 1 to step between
	/// modes.
	/// </summary>
	public enum eMode
	{
		Min,
		Max,
        All,
		Count
	};

	/// <summary>
	/// bound holds min X, max X, min Z and max Z in x, y, z and w, as the Mathf.Clamp calls read
	/// it; distance is how far behind target the rig sits, height is its world Y and rotateAngle is
	/// its yaw in degrees.
	/// </summary>
	[Serializable]
	public class CameraData
	{
		public Vector4 bound;
		public float distance;
		public float height;
		public float fov;
		public Vector3 initPosition;
		public float rotateAngle;

		/// <summary>
		/// Copies every field into this instance, so the two objects stay independent instead of
		/// sharing one reference.
		/// </summary>
		public void SetData( CameraData _cameraData )
		{
			bound = _cameraData.bound;
			distance = _cameraData.distance;
			height = _cameraData.height;
			fov = _cameraData.fov;
			initPosition = _cameraData.initPosition;
			rotateAngle = _cameraData.rotateAngle;
		}
	}
	
//////////FIELDS/////////////
	[SerializeField] private Camera			camera;

	[SerializeField] private BWEffect		effect;

	[SerializeField] private FollowCameraBlocker	blocker;
		
	/// <summary>
	/// Rectangle that target is clamped to during touch drag and PcPan, laid out like
	/// CameraData.bound; SetAllCameraData overwrites it unless the stage data is empty.
	/// </summary>
	[SerializeField] private Vector4 		targetBound;

	/// <summary>
	/// Look-at point the rig orbits; every movement path in this class writes its position.
	/// </summary>
	[SerializeField] private Transform 		target;
	/// <summary>
	/// Transform that target eases toward each frame; null means free camera.
	/// </summary>
	[SerializeField] private Transform 		targetFollow;
	/// <summary>
	/// When true, Update skips the card-drag branch, including edge auto-scroll.
	/// </summary>
	[SerializeField] private bool			isMoveStop = false;


#region Ai카메라 설정
	/// <summary>
	/// Damping rates are fractions per second applied through Lerp in LateUpdate.
	/// </summary>
	[SerializeField] private float 			heightDamping		= 3.0f;
	[SerializeField] private float 			rotationDamping 	= 3.0f;
	/// <summary>
	/// Multiplied by Screen.width, so this is a fraction of screen width in pixels, not a pixel
	/// count.
	/// </summary>
	[SerializeField] private float			dragStartRadius 	= 10.0f;
	/// <summary>
	/// Touch drag moves target by pixel delta times dragScale times 0.01, so 100 px at 5 gives 5
	/// world units.
	/// </summary>
	[SerializeField] private float 			dragScale 			= 5.0f;
	
	private Dictionary<eMode, CameraData>	cameraDatas			= new Dictionary<eMode, CameraData>();
	
	private Transform			mTrans;
	
	private bool				isDragging			= false;
	private eMode				zoomMode			= eMode.Max;
	/// <summary>
	/// Highest mode reached when cycling with SetNextZoomMode, and the mode treated as Min's
	/// predecessor when blending.
	/// </summary>
	private eMode				limitZoomMode		= eMode.All;
	private bool				isFollowTarget		= true;
	/// <summary>
	/// Blend weight from 0 to 1 between the previous mode and zoomMode, advanced in Update by
	/// zoomSpeed per second.
	/// </summary>
	private float				changeZoomRatio		= 1f;
	public float				zoomSpeed			= 1.0f;
	
	private Vector3				dragStartPos		= Vector3.zero;
	private Vector3				dragPrevPos			= Vector3.zero;
	private Vector3				dragStartTargetPos	= Vector3.zero;
	
	private bool				useRealTime			= false;
	private bool				isChangeZoomMode 	= false;
	
	#region Shaking
	private bool				isShaking			= false;
	private AnimationCurve		curve_x				= null;
	private AnimationCurve		curve_y				= null;
	private AnimationCurve		curve_z				= null;
	private AnimationCurve		curve_zoom			= null;
	private float				shaking_time		= 0;
	private float				cur_shaking_time	= 0;
	#endregion
	
	// 캐릭터 가속에 따른 카메라 이동 가속도 조정 
	private Unit 				targetUnit			= null;		// 카메라 타켓이 된 유닛 
	public float				StartMoveTimeScale;
	public float				StopMoveTimeScale;
	private float				StartMoveTime = 0f;
	private float				StopMoveTime = 0f;
	public AnimationCurve		start_curve = null;
	public AnimationCurve		stop_curve = null;
	
	/// <summary>
	/// Displacement of targetFollow over one frame, not a per-second speed.
	/// </summary>
	private Vector3 			targetFollowVelocity = Vector3.zero;
	
	private Vector3				targetFollowOldPosition = Vector3.zero;
#endregion

	#region 카메라 이동 
		/// <summary>
		/// Maps the 0 to 1 edge distance of the touch to a scroll speed; with the default keys the
		/// screen edge gives 2 world units per second through SetAmountPosition.
		/// </summary>
		public AnimationCurve		AutoDragCurve		= new AnimationCurve( new Keyframe( 0.0f, 1.0f ), new Keyframe( 1.0f, 2.0f ) );
		
		/// <summary>
		/// Easing curve for LerpTargetPosition; null makes the easing linear.
		/// </summary>
		public AnimationCurve		curve				= null;		
		
		[SerializeField]
		public GameObject			pick				= null;
		
		private Vector3				origPos				= Vector3.zero;
		
		/// <summary>
		/// Length of the easing window in LerpTargetPosition; once elapsedTime reaches it, target
		/// snaps to the follow position every frame.
		/// </summary>
		public float				maxTime;
		[SerializeField]
		private			bool		isObserver			= false;
		private float				elapsedTime			= 0;	// 경과시간
	#endregion
	
	#region EVent를 위한 오프셋 
		private float				Event_ZoomLerpTime		= 1.0f;		// 줌 인 타임
		private EventZoomState			Event_ZoomState	 		= EventZoomState.NONE;
		/// <summary>
		/// fov is not set here, so it stays 0 until OnSignal or SetZoomData assigns it.
		/// </summary>
		private CameraData			event_zoom				= new CameraData() { distance = 0, height = 0 };				
		private float				Event_ZoomStayTime		= 0f;		// 줌 스테이 지속시간
		private float				Event_Cur_ZoomTime		= 0f;		// Zoom 현재 지속시간
		private float				Event_Cur_ZoomStayTime	= 0f;		// Zomm Stay 지속시간 		
		private bool				zoomStay_UseRealTime 	= true;
        /// <summary>
        /// Starting at float.MaxValue keeps UpdateZoomStayData from sampling the stay curves until
        /// SetZoomStayEventData resets it to 0.
        /// </summary>
        private float 				zoomStay_DeltaTime 		= float.MaxValue;

		/// <summary>
		/// Local camera offset that getCameraEventPos scales by zoom progress.
		/// </summary>
		private Vector3				Event_Zoom_Offset		= Vector3.zero;

		private AnimationCurve 		zoomStay_CurveDistance	= null;
		private AnimationCurve		zoomStay_CurveHeight 	= null;
		private AnimationCurve		zoomStay_CurveFov		= null;
	#endregion

	#region 마진을 위한 가속 거리 
		/// <summary>
		/// Largest lead, per axis in world units, that the camera keeps ahead of a moving unit.
		/// </summary>
		public float												marginLength								= 1.5f;
		public float												marginMoveAccel							= 1.0f;
		public float												marginMoveAccelMin						= 0.1f;
		public float												marginMoveAccelMax						= 1.0f;
		 
		/// <summary>
		/// Lead growth factor that rises toward marginMoveAccelMax while the unit moves and falls
		/// toward marginMoveAccelMin while it is still.
		/// </summary>
		private float												marginAccel								= 0.0f;		
		private Vector3												marginDist								= Vector3.zero;
	#endregion

	#region Private Variable Members
		private TeamType teamType = TeamType.Light;

		/// <summary>
		/// Snapshot taken in Initialize and restored by ResetCameraPropety.
		/// </summary>
		private AnimationCurve										orgCurve					= null;
		private float												orgMaxTime					= 0.0f;

		private TordeVia.SWCoroutine						dragRoutine					= null;

		private float MoveScaleDestinationLerp					= 1.0f;

		/// <summary>
		/// Copy of the blended view taken by PcZoomTo, used as the blend start while pcZoomFromView
		/// is true.
		/// </summary>
		private readonly FollowCamera.CameraData pcZoomFrom       = new FollowCamera.CameraData();
		private bool pcZoomFromView                               = false;
	#endregion

	#region Public Property Members
	// 트랜스폼 접근 함수 
	public Transform transform
	{
		// Hides the inherited transform property and caches the GetComponent lookup after the
		// first call.
		get
		{
			if ( mTrans == null )
			{
				mTrans = GetComponent<Transform>();
			}
			return mTrans;
		}
	}
	
	public eMode ZoomMode
	{
		get
		{
			return zoomMode;
		}
	}
	
	public eMode NextZoomMode
	{
		get
		{
			return GetNextZoomMode();
		}
	}

	/// <summary>
	/// True only when the current targetFollow carries a Unit component.
	/// </summary>
	public bool isTargetUnit { get; protected set; }
	
	public bool IsTimeOver
	{
		get
		{
			return elapsedTime >= maxTime ;
		}
	}
	
	public bool IsDragging
	{
		get
		{
			return isDragging;
		}

		// Entering a drag drops the follow target and records the touch position, so the first
		// drag frame has a zero delta; leaving a drag changes nothing else.
		private set
		{
			if ( isDragging != value )
			{
				isDragging = value;
				if ( isDragging )
				{
					SetTarget( null );
					dragPrevPos = TouchHelper.GetPosition();
				}
			}
		}
	}
	
	public bool IsFollowing
	{
		get
		{
			return targetFollow != null;
		}
	}
	
	/// <summary>
	/// Returns null when no SingleModeGame UI is present.
	/// </summary>
	public static FollowCamera Active
	{
		get
		{
			SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
			if( singleModeGame == null )
			{
				return null;
			}
			return singleModeGame.followCamera;
		}
	}
	
	public TeamType Teamtype
	{
		get { return teamType; }
		set { teamType = value; } 
	}

	/// <summary>
	/// While true, LateUpdate ignores event zoom and LerpTargetPosition stops writing the shake and
	/// event offset to the camera.
	/// </summary>
	public bool EventCameraZoomLock { get; set; }
	#endregion

#region Logic Methods
	public void SetLimitZoomMode( eMode _mode )
	{
		limitZoomMode = _mode;
	}

	public bool IsFollowTarget()
	{
		return isFollowTarget;
	}
	
	public bool IsZoomMin()
	{
		return zoomMode == eMode.Min;
	}
	
	/// <summary>
	/// Restarts the blend at 0 so LateUpdate eases distance, height and fov from the preceding mode
	/// to _mode, while yaw snaps at once. Clearing pcZoomFromView makes the blend start from the
	/// cycle predecessor; PcZoomTo sets it again afterwards. _mode must already be in cameraDatas.
	/// </summary>
	public void SetZoomMode( eMode _mode )
	{
		pcZoomFromView = false;
		zoomMode = _mode;
		isChangeZoomMode = true;
		changeZoomRatio = 0;
		
		CameraData _cameraData = GetCameraData(_mode);
		Vector3 angle = transform.eulerAngles;
		angle.y = _cameraData.rotateAngle;
		transform.eulerAngles = angle;
	}
	
	/// <summary>
	/// With limitZoomMode Max, Min goes to Max and Max goes to All, which is past the limit, so it
	/// wraps to Min.
	/// </summary>
	private eMode GetNextZoomMode()
	{
		var next = zoomMode + 1;
		return next > limitZoomMode ? eMode.Min : next;
	}
	
	public void SetNextZoomMode( )
	{
		SetZoomMode( GetNextZoomMode() );
	} 

	/// <summary>
	/// Dictionary indexing throws KeyNotFoundException for a mode that was never set.
	/// </summary>
	private CameraData GetCameraData( eMode _mode )
	{
		return cameraDatas[_mode];
	}
	
	public void SetCameraData( eMode _mode, CameraData _cameraData )
	{
		if ( cameraDatas.ContainsKey(_mode) )
		{
			cameraDatas[_mode] = _cameraData;
		}
		else
		{
			cameraDatas.Add( _mode, _cameraData );
		}
	}
	
	/// <summary>
	/// Scratch instance returned by every Lerp call and overwritten by the next one. Only distance,
	/// height and fov are written, so its bound and rotateAngle are never meaningful.
	/// </summary>
	private CameraData __data = new CameraData();
	/// <summary>
	/// With zoomMode Max, ratio 0.5 and no PC snapshot, this returns values halfway between Min and
	/// Max. Min's predecessor is limitZoomMode, so a switch to an arbitrary mode still blends from
	/// its cycle predecessor.
	/// </summary>
	private CameraData CurrentModeLerp()
	{
		if (pcZoomFromView)
			return Lerp(pcZoomFrom, GetCameraData(zoomMode), changeZoomRatio);
		var curMode = zoomMode;
		var prevMode = curMode != eMode.Min ? curMode - 1 : limitZoomMode;
		return Lerp( GetCameraData(prevMode), GetCameraData(curMode), changeZoomRatio );
	}
	
	/// <summary>
	/// Reading _from and writing __data field by field stays correct even when _from is __data
	/// itself, as in LateUpdate's event blend.
	/// </summary>
	private CameraData Lerp(CameraData _from, CameraData _to, float _value)
	{
		__data.distance = Mathf.Lerp( _from.distance, _to.distance, _value );
		__data.height = Mathf.Lerp( _from.height, _to.height, _value );
		__data.fov = Mathf.Lerp( _from.fov, _to.fov, _value );
		return __data;
	}
#endregion
	
#region Unity Event
	void OnEnable()
	{
		// Without match data for the local user, teamType keeps its previous value, Light by
		// default.
		if ( !MainSystem.GetMatchUserData( MainSystem.user.Usn, out var matchUserData ) )
		{
			return;
		}
		
		teamType = matchUserData.Value.team;
	}
#endregion

#region Methods
	/// <summary>
	/// Any pending delay routine is stopped first, so only one CheckDelayDragging runs at a time.
	/// </summary>
	public void OnDragStart()
	{
		if ( dragRoutine != null )
		{
			SWCoroutineManager.StopSWCoroutine( this, dragRoutine );
		}
		dragRoutine = SWCoroutineManager.StartSWCoroutine( this, CheckDelayDragging(), () =>
		{
			IsDragging = false;
			dragRoutine = null;
		});
	}

	/// <summary>
	/// Restores the player unit as follow target and ends the drag. If there is no unit or it is
	/// not moving, the lead state is cleared so a stale lead cannot push the unit off screen. With
	/// follow mode off, resetToStartPos snaps back to the point saved by SetCardDragStart.
	/// </summary>
	public void OnDragEnd( bool resetToStartPos = false )
	{
		dragStartPos = TouchHelper.GetPosition();

		RestoreTarget();
		EndDrag();
		
		#region 캐릭터 선택 끝난경우에 대한 가속 제어
		if( targetUnit == null || MathExtension.Approximately( targetUnit.direction.sqrMagnitude, 0.0f ) )
		{
			#region 캐릭터 가속이 닫을 때 화면상에서 빠지는 경우를 방지 하기 위해, 값 초기화 
			MoveScaleDestinationLerp	= 1.0f;
			marginAccel					= 0.0f;
			marginDist					= Vector3.zero;
			targetFollowVelocity		= Vector3.zero;
			targetFollowOldPosition		= targetFollow == null ? Vector3.zero : targetFollow.position;
			StopMoveTime				= 0.0f;
			#endregion
		}
		#endregion

		if( !isFollowTarget && resetToStartPos )
		{
			SetForceTargetPos( dragStartTargetPos );
		}
	}

	/// <summary>
	/// Saves the look-at point so OnDragEnd(true) can return to it.
	/// </summary>
	public void SetCardDragStart()
	{
		dragStartTargetPos = target.position;
	}
	
	public void OnEndGame()
	{
		EndDrag();		
		
		if( (int)zoomMode >= (int)eMode.Count )
		{
			zoomMode = limitZoomMode; 
		}
	}
	
	/// <summary>
	/// Dragging starts only after MainSystem.config.DragInterval has passed; setting IsDragging
	/// then clears the follow target.
	/// </summary>
	private IEnumerator CheckDelayDragging()
	{
		if ( !IsDragging )
		{
			yield return SWCoroutineManager.WaitSWCoroutine( this, MainSystem.config.DragInterval );
			IsDragging = true;
		}
		dragRoutine = null;
	}
	
	/// <summary>
	/// Reference point for IsSkipDragEvent and for the observer drag threshold in Update.
	/// </summary>
	public void StartDrag()
	{
		dragStartPos = TouchHelper.GetPosition();
	}
	
	/// <summary>
	/// The stored CameraData is a class instance edited in place, so SetCameraData only reassigns
	/// the same reference; a missing mode throws.
	/// </summary>
	public void SetBounds( eMode _mode, float x, float y, float z, float w )
	{
		CameraData _cameraData = GetCameraData(_mode);
		_cameraData.bound.Set( x, y, z, w );
		
		SetCameraData( _mode, _cameraData );
	}
	
	/// <summary>
	/// Missing modes are ignored; LateUpdate then eases the rig's yaw toward the new angle.
	/// </summary>
	public void SetRotationAngle( eMode _mode, float angle )
	{
		if ( cameraDatas.ContainsKey(_mode) )
		{
			CameraData _cameraData = cameraDatas[_mode];
			_cameraData.rotateAngle = angle;
		
			cameraDatas[_mode] = _cameraData;
		}
	}
	
	public EventZoomState getEventZoomState()
	{
		return Event_ZoomState;
	}

	/// <summary>
	/// Overwrites the event zoom target; UpdateZoomStayData calls this every frame during ZOOM_STAY
	/// once the stay curves are active.
	/// </summary>
	public void SetZoomData( float distance, float height, float fov )
	{
		event_zoom.distance = distance;
		event_zoom.height = height;
		event_zoom.fov = fov;
	}


	/// <summary>
	/// Resetting zoomStay_DeltaTime to 0 turns on curve sampling for the next ZOOM_STAY; the three
	/// curves must be non-null by then.
	/// </summary>
	public void SetZoomStayEventData( AnimationCurve curveDistance, AnimationCurve curveHeight, AnimationCurve curveFov, bool useRealTime )
	{
		zoomStay_CurveDistance = curveDistance;
		zoomStay_CurveHeight = curveHeight;
		zoomStay_CurveFov = curveFov;
		zoomStay_UseRealTime = useRealTime;
		zoomStay_DeltaTime = 0f;
	}
	
	/// <summary>
	/// True once the touch is dragStartRadius times Screen.width pixels or more from dragStartPos;
	/// with 0.05 on a 1920 px screen that is 96 px. Observers never skip.
	/// </summary>
	public bool IsSkipDragEvent()
	{
		if(isObserver)
		{
			return false;
		}
		if( Vector3.Magnitude(TouchHelper.GetPosition() - dragStartPos) >= dragStartRadius * Screen.width )
		{
			return true;
		}
		return false;
	}


	public void EndDrag()
	{
		IsDragging = false;
		if ( dragRoutine != null )
		{
			SWCoroutineManager.StopSWCoroutine( this, dragRoutine );
			dragRoutine = null;
		}
	}

#endregion
	
#region PrivateMethod
	/// <summary>
	/// Steps in order: zoom blend, event timers, card-drag edge scrolling, touch drag, follow
	/// easing, then the FSM check. The card-drag branch can return early and skip the later steps.
	/// Nothing advances on a frame that PcFrameGuard.SkipCameraFrame reports as skipped.
	/// </summary>
	private void Update()
	{		
		float deltaTime = GetDeltaTime();
		if (PcFrameGuard.SkipCameraFrame(deltaTime, Time.unscaledDeltaTime))
			return;

		// Zoom Mode 보간 처리
		if ( isChangeZoomMode )
        {
			// At zoomSpeed 1 and a 0.016 s frame, the blend needs about 63 frames; the clamp below
			// makes the last frame land exactly on 1.
			changeZoomRatio += zoomSpeed * deltaTime;
            if (changeZoomRatio >= 1.0f)
            {
                isChangeZoomMode = false;
            }

        	changeZoomRatio = Mathf.Clamp01( changeZoomRatio );
        }

        // Runs before the early returns below, so shake and event-zoom timers keep advancing on
        // frames when scrolling ends Update early.
        OnEventTimeUpdata();
        
        SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if( singleModeGame == null )
		{
			return;
		}
        
        SelectCardSystem selectCard = singleModeGame.GetSelectCardSystem( UnitManager.playerEntityID );
        
		if ( selectCard && !isMoveStop )	// 카메라 이동 중지가 된경우에는 자동으로 제어하지 않는다
		{	
			if ( !selectCard.IsSelectCard )
			{
                // An observer starts dragging once the touch leaves the start radius, with no
                // delay routine.
                if (!IsDragging && isObserver)
                {
                    IsDragging = Vector3.Distance(TouchHelper.GetPosition(), dragStartPos) >= dragStartRadius*Screen.width;
                }
			}									
			else if ( selectCard.isDragged )
			{
				// 손패 영역에서는 경계를 벗어난 직후나 드래그 시작 직후에 자동이동 하지 않음 
				if ( selectCard.IsTouchInReturnArea() )
				{
					// Returning here also skips touch drag, follow easing and the FSM check for
					// this frame.
					if ( ( selectCard.IsOutBoundary && Time.realtimeSinceStartup - selectCard.OutBoundaryTime < MainSystem.config.DragTermOutBound ) ||
						 ( selectCard.isDragged && Time.realtimeSinceStartup - selectCard.selectCardTime < MainSystem.config.DragTermStartDrag ) )
					{
						return;
					}
				}

				Vector3 _touchPos = TouchHelper.GetPosition();

				// 카드 드래그 안 할 때 자동 드래그 될 영역 정보 
				float width = MainSystem.config.DragAreaWidth;
				float height = MainSystem.config.DragAreaHeight;


				if (selectCard.IsTouchInReturnArea())
				{
					// 카드를 드래그 할 때, 카드 자동 드래그 영역 정보 
					width = MainSystem.config.DragAreaInHandWidth;
					height = MainSystem.config.DragAreaInHandHeight;
				}
				// Inner rectangle in pixels, with left and bottom margins in x and y and right and
				// top edges in z and w; a width of 0.1 on 1920 px gives x = 192 and z = 1728. A
				// touch inside it does nothing and falls through.
				Vector4 _dragAreaBound = new Vector4(Screen.width * width, Screen.height * height, Screen.width * (1.0f - width), Screen.height * (1.0f - height));
				if
				(
					_touchPos.x >= _dragAreaBound.x && 
					_touchPos.y >= _dragAreaBound.y &&
					_touchPos.x <= _dragAreaBound.z && 
					_touchPos.y <= _dragAreaBound.w
				)
				{
				}
				else
				{
					// dragRadio is the distance from screen center scaled so the edge is 1; a
					// touch at x = 1728 on 1920 px gives 0.8.
					Vector2 _center = new Vector2( Screen.width * 0.5f, Screen.height * 0.5f );
					// 보정 비율 구하기 
					float dragRadioX = Mathf.Abs((_touchPos.x - _center.x)/_center.x);
					float dragRadioY = Mathf.Abs((_touchPos.y - _center.y)/_center.y);
					bool  isRightSide = ( _touchPos.x - _center.x) > 0;
					bool  isUpSide	= ( _touchPos.y - _center.y) > 0;
					
					// Slows scrolling near the camera bound: the distance to the edge being
					// scrolled toward, capped at the acceleration distance, is fed to the curve as
					// a 0 to 1 ratio. With a distance of 4 and the camera 1 unit from the edge,
					// the curve is sampled at 0.25.
					if ( MainSystem.config.accelerationCurve != null )
					{
						CameraData _cameraData = GetCameraData(zoomMode);
						Vector4 _cameraBound = _cameraData.bound;
						
						// x축에 따른 이동 가속 
						if ( MainSystem.config.accelerationDistX > 0 )
						{
							float accelerationDistX = MainSystem.config.accelerationDistX;
							
							{
								float camPosX = camera.transform.position.x;
								float camMinX = accelerationDistX;
								bool isSkip = false;
								
								float startX = _cameraBound.x;
								float endX = _cameraBound.y;
							
								// Dark data is mirrored by ConvertDarkCamera, so the bound that
								// counts as the start edge is swapped here.
								if ( teamType == TeamType.Dark  ) 
								{
									startX = _cameraBound.y;
									endX = _cameraBound.x;
								}
								
								if ( !isRightSide && Mathf.Abs(camPosX - startX) < accelerationDistX )
								{
									camMinX = Mathf.Min(camMinX, Mathf.Abs(camPosX - startX));
									isSkip = true;
								}
								else if ( isRightSide && Mathf.Abs(camPosX - endX) < accelerationDistX )
								{
									camMinX = Mathf.Min(camMinX, Mathf.Abs(camPosX - endX));
									isSkip = true;
								}
								
								if ( isSkip )
								{
									dragRadioX *= MainSystem.config.accelerationCurve.Evaluate( camMinX/accelerationDistX );
								}
							}
						}
						
						// z축에 따른 이동 가속 
						if ( MainSystem.config.accelerationDistZ > 0 )
						{
							float accelerationDistZ = MainSystem.config.accelerationDistZ;
							
							{
								float camPosZ = camera.transform.position.z;
								float camMinZ = accelerationDistZ;
								bool isSkip = false;
								
								float startZ = _cameraBound.z;
								float endZ = _cameraBound.w;
							
								if ( teamType == TeamType.Dark  ) 
								{
									startZ = _cameraBound.w;
									endZ = _cameraBound.z;
								}
								
								if ( !isUpSide && Mathf.Abs(camPosZ - startZ) < accelerationDistZ )
								{
									camMinZ = Mathf.Min(camMinZ, Mathf.Abs(camPosZ - startZ));
									isSkip = true;
								}
								else if ( isUpSide && Mathf.Abs(camPosZ - endZ) < accelerationDistZ )
								{
									camMinZ = Mathf.Min(camMinZ, Mathf.Abs(camPosZ - endZ));
									isSkip = true;
								}
								
								if ( isSkip )
								{
									dragRadioY *= MainSystem.config.accelerationCurve.Evaluate( camMinZ/accelerationDistZ );
								}
							}
						}
					}
					
					Vector3 _dragValue = Vector3.zero;
					_dragValue.x = GetCurveValue( AutoDragCurve, dragRadioX );
					_dragValue.y = GetCurveValue( AutoDragCurve, dragRadioY );
					
					// An axis only scrolls when the touch is more than half the margin from center
					// on that axis, which is 96 px for a 192 px margin, so the axis near the
					// center line stays put.
					_dragValue.x = ( Mathf.Abs(_touchPos.x - _center.x) - _dragAreaBound.x*0.5f ) > 0 ? _dragValue.x : 0;
					_dragValue.y = ( Mathf.Abs(_touchPos.y - _center.y) - _dragAreaBound.y*0.5f ) > 0 ? _dragValue.y : 0;
					
					_dragValue.x *= isRightSide ? 1 : -1;
					_dragValue.y *= isUpSide ? 1 : -1;
					
					// Applies the scroll per second and drops the follow target.
					SetAmountPosition( _dragValue );
					
					return;
				}
			}
		}

		// Previous minus current position moves the world with the finger. Screen Y becomes world
		// Z, the delta is rotated by the mode's yaw, and the result is clamped to targetBound.
		if( IsDragging )
		{
			// 마우스 아래 방향에 따라 카메라 시각변경 
			CameraData _cameraData = GetCameraData(zoomMode);
			Vector3	dragValue = dragPrevPos - TouchHelper.GetPosition();
			Vector3 targetPosition = target.position;
			float rotateAngle = _cameraData.rotateAngle; 
			
			dragValue.z = dragValue.y; 
			dragValue.y = 0;
			
			targetPosition += Quaternion.AngleAxis( rotateAngle, Vector3.up ) * dragValue * dragScale * 0.01f;
			targetPosition.x = Mathf.Clamp( targetPosition.x, targetBound.x , targetBound.y );
			targetPosition.z = Mathf.Clamp( targetPosition.z, targetBound.z , targetBound.w );

			target.position = targetPosition;
			dragPrevPos = TouchHelper.GetPosition();
		}
		
        // Following the pick helper is forced even with follow mode off, so SetTargetPosition
        // still moves the camera.
        var followTarget = isFollowTarget;
        if (targetFollow == pick.transform && !isTargetUnit)
            followTarget = true;
		if ( followTarget && targetFollow )
		{
			#region 캐릭터 선택 후 이동 상황 타겟이 조정될 때 캐릭터 빨리 이동할 수 있게 하기 
			// targetUnit keeps the last Unit passed to SetTarget even after targetFollow changes,
			// so its direction can still drive the lead.
			if( targetUnit != null )
			{
				MoveScaleDestinationLerp += deltaTime;
                if (MoveScaleDestinationLerp > 1.0f) MoveScaleDestinationLerp = 1.0f;
                
                // 방향  내각 구하기 
				if( targetFollowVelocity.magnitude != 0.0f )
				{
					Vector3 curdirection = (targetFollow.position - targetFollowOldPosition);
					float dot = Vector3.Dot(targetFollowVelocity.normalized, curdirection.normalized);
					MoveScaleDestinationLerp = dot;
				}
				
				/// 캐릭터가 이동하지 않는 경우는 Slow 하게, 이동하는 경우는 Fast로 
				if( targetFollowVelocity.magnitude == 0.0f )
				{
					Vector3 temp = targetFollow.position - targetFollowOldPosition;
					targetFollowVelocity.x = Mathf.Lerp( targetFollowVelocity.x, temp.x, MoveScaleDestinationLerp );
					targetFollowVelocity.y = Mathf.Lerp( targetFollowVelocity.y, temp.y, MoveScaleDestinationLerp );
					targetFollowVelocity.z = Mathf.Lerp( targetFollowVelocity.z, temp.z, MoveScaleDestinationLerp );
					
					if( targetFollowVelocity.magnitude > 0.0f )
					{
						StartMoveTime = Time.time;
					}
					
					marginAccel -= marginMoveAccel * deltaTime;
					marginAccel = Math.Max(marginAccel, marginMoveAccelMin);
				}
				else
				{
                    // 캐릭터가 이동이 완료 한 단계. 
					targetFollowVelocity = targetFollow.position - targetFollowOldPosition;
					// A displacement of 0.02 units or less per frame counts as stopped.
					if( targetFollowVelocity.magnitude <= 0.02f ) 
					{
						targetFollowVelocity = Vector3.zero;
					}
					
					if( targetFollowVelocity.magnitude == 0.0f )
					{
						StopMoveTime = Time.time;
					}
					
					marginAccel += marginMoveAccel * deltaTime;
					marginAccel = Math.Min(marginAccel, marginMoveAccelMax);
				}
				
				// 이동 가속 구하기 
				{
					// The 0.3 floor lets the lead build even at low speed. The lead accumulates
					// every frame without deltaTime scaling and is clamped per axis to plus or
					// minus marginLength.
					float accel = Math.Max(targetFollowVelocity.magnitude, 0.3f); 
		
					Vector3 dist = marginDist + targetUnit.direction*accel*marginAccel;
					
					dist.x = Math.Max(Math.Min(dist.x, marginLength), -marginLength);
					dist.z = Math.Max(Math.Min(dist.z, marginLength), -marginLength);
					dist.y = 0;
							
					// After the per-axis clamp the length is at most marginLength times root 2,
					// which exceeds marginLength + 1 only above about 2.41; with 3 a diagonal lead
					// of 4.24 resets to zero.
					if( dist.magnitude <= marginLength+1 )
					{
						marginDist = dist;
					}
					else
					{
						marginDist = Vector3.zero;
					}
				}
			}
			#endregion
			
			// The old position is recorded after easing, so the next frame measures a one-frame
			// displacement.
			LerpTargetPosition(targetFollow.position + marginDist);
			targetFollowOldPosition = targetFollow.position;
		}
		
		CheckFSMEvent();
	}

	/// <summary>
	/// Runs after every Update, so target is final for this frame. Yaw and bound come from the
	/// current mode without blending; distance, height and fov come from the blend.
	/// </summary>
	private void LateUpdate()
	{
		float deltaTime = GetDeltaTime();
		if ( target == null || PcFrameGuard.SkipCameraFrame(deltaTime, Time.unscaledDeltaTime) || cameraDatas.Count <= 0 )
			return;
		
		CameraData _cameraData = GetCameraData(zoomMode);
		
		float finalRotateAngle 	= _cameraData.rotateAngle;
		Vector4 finalBound		= _cameraData.bound;
		var finalData = CurrentModeLerp();

		if ( !EventCameraZoomLock && Event_ZoomState != EventZoomState.NONE )
		{
			if ( Event_ZoomState == EventZoomState.ZOOM_STAY )
			{
				UpdateZoomStayData();
				finalData = event_zoom;
			}
			else
			{
				// In ZOOM_OUT the timer counts down, so this same ratio blends back to the mode
				// data. With a lerp time of 0.5 and 0.25 elapsed, the view is halfway. A 0/0
				// result gives NaN and is treated as 0.
				float lerpValue = Mathf.Clamp01( Event_Cur_ZoomTime / Event_ZoomLerpTime );
				if (float.IsNaN(lerpValue)) lerpValue = 0.0f;
				finalData = Lerp( finalData, event_zoom, lerpValue );
			}
		}
		
		float currentAngle 		= transform.eulerAngles.y;
		float currentHeight 	= transform.position.y;
		
		// At rotationDamping 3 and a 0.016 s frame, each frame closes about 4.8% of the remaining
		// yaw gap; distance and fov are not damped.
		currentAngle = Mathf.LerpAngle( currentAngle, finalRotateAngle, rotationDamping * deltaTime );
		currentHeight = Mathf.Lerp( currentHeight, finalData.height, heightDamping * deltaTime );
		
		// Outside tutorial and offline PVE, target is kept within 40% of the total X span and 25%
		// of the Z span around the origin; bound x -10 and y 10 allow X from -8 to 8.
		if(MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Off_PVE_Mode)
		{
			// 카메라 보정 타켓 위치는 PVE 모드에서는 적용하지 않는다.
			Vector3 pos = target.position;
			
			float width = Math.Abs(finalBound.x) + Math.Abs(finalBound.y);
			float height = Math.Abs(finalBound.z) + Math.Abs(finalBound.w);
			
			pos.x = Mathf.Clamp( pos.x, (-width)*0.4f, width*0.4f );
			pos.z = Mathf.Clamp( pos.z, (-height)*0.25f, height*0.25f );
			target.position = pos;
		}
			
		UpdateCameraTransform(finalData, finalBound, finalRotateAngle, currentAngle, currentHeight);
	}

	/// <summary>
	/// Places the rig from the damped angle and height, clamped to the bound. An ideal position
	/// using the final angle and height is clamped the same way, and its clamp shift moves the
	/// look-at point. At the bound the view therefore pans sideways instead of turning toward
	/// target: an ideal x of 12 against a max of 10 aims 2 units left of target.
	/// </summary>
	private void UpdateCameraTransform (CameraData _cameraData, Vector4 _bound, float _rotateAngle, float _angle, float _height)
	{
		// 카메라 델타 차이 계산 
		// mode에 따른 보정 포지션 
		Vector3 pos = target.position;
		pos -= Quaternion.Euler( 0, _angle, 0 ) * (Vector3.forward * _cameraData.distance);
		pos.y = _height;
		pos.x = Mathf.Clamp( pos.x, _bound.x, _bound.y );
		pos.z = Mathf.Clamp( pos.z, _bound.z, _bound.w );
		transform.position = pos;
	
		// 카메라 델타 차이 계산 
		// mode에 따른 보정 포지션 
		Vector3 targetPos = target.position;
		targetPos -= Quaternion.Euler( 0, _rotateAngle, 0 ) * (Vector3.forward * _cameraData.distance);
		targetPos.y = _cameraData.height;
		 
		Vector3 originPos = targetPos;
	
		targetPos.x = Mathf.Clamp(targetPos.x, _bound.x, _bound.y);
		targetPos.z = Mathf.Clamp(targetPos.z, _bound.z, _bound.w);
		
		// 카메라 boundary에 의해 보정되어 있는 값
		Vector3 delta = targetPos - originPos;
	
		// 보정되어 있는 카메라 구한 값을 타겟에 갖다 붙임 
		Vector3 finalTargetPos = target.position + delta;
	
		// 포지션을 구한 다음에 LookAt 을 한다.
		transform.LookAt( finalTargetPos );
		
		if ( camera != null )
		{
			camera.fieldOfView = _cameraData.fov;
		}
	}

	/// <summary>
	/// Has its own clock, separate from Event_Cur_ZoomStayTime that ends the stay. Time is added
	/// before sampling, so the first sample is past 0, and sampling stops once the clock passes
	/// Event_ZoomStayTime, leaving the last values in event_zoom.
	/// </summary>
	private void UpdateZoomStayData()
	{
		if( Event_ZoomStayTime > zoomStay_DeltaTime )
		{
			zoomStay_DeltaTime += !zoomStay_UseRealTime? TimerManager.deltaTime : RealTime.deltaTime;
			
			if(Event_ZoomState == EventZoomState.ZOOM_STAY )
			{
                float frame = zoomStay_DeltaTime / Event_ZoomStayTime;
                float distance = zoomStay_CurveDistance.Evaluate( frame );
                float height = zoomStay_CurveHeight.Evaluate( frame );
                float fov = zoomStay_CurveFov.Evaluate( frame );
				
				SetZoomData( distance, height, fov );
			}
		}
	}

	/// <summary>
	/// Each frame the curve progress made this frame is divided by the progress still left, and
	/// that fraction of the remaining gap is closed, so target reaches _to when elapsedTime hits
	/// maxTime even if _to moves. With a linear curve and maxTime 1, going from 0.5 to 0.6 closes
	/// 20% of the gap. A NaN fraction jumps straight to _to.
	/// </summary>
	private void LerpTargetPosition( Vector3 _to )
	{
		Vector3 _pos = Vector3.zero;

		if( MathExtension.Approximately(maxTime, elapsedTime) )
		{
			_pos = _to;
		}
        else {
			float dt = GetDeltaTime();
			float tick = GetCurveValue( curve, elapsedTime/maxTime );
			
			elapsedTime += dt;
			if ( elapsedTime > maxTime )
			{
				elapsedTime = maxTime;
			}

			float endTick = GetCurveValue( curve, 1.0f );
			float endTime = ( GetCurveValue( curve, elapsedTime/maxTime ) - tick ) / ( endTick - tick );
			if (float.IsNaN(endTime)) endTime = 1.0f;
			
			_pos.x = Mathf.Lerp( target.position.x, _to.x, endTime );
			_pos.y = Mathf.Lerp( target.position.y, _to.y, endTime );
			_pos.z = Mathf.Lerp( target.position.z, _to.z, endTime );
		}
		
		target.position = _pos;
		
		// This runs only from the follow branch of Update, so shake and event offsets reach the
		// camera only while something is being followed.
		if ( !EventCameraZoomLock )
		{
			Vector3 cameraEventPos = getCameraEventPos();
			camera.transform.localPosition = cameraEventPos;
		}
	}

	/// <summary>
	/// Returns progress through the easing window, or the raw ratio when there is no curve.
	/// </summary>
	public float GetCurveValue()
	{
		float value = (elapsedTime/maxTime);
		if ( curve == null )
		{
			return value;
		}
		return curve.Evaluate( value );
	}

	public float GetCurveValue( AnimationCurve targetCurve, float time )
	{
		if ( targetCurve == null )
		{
			return time;
		}
		return targetCurve.Evaluate( time );
	}

	/// <summary>
	/// Setting the same target again returns early, so an easing in progress is not restarted; any
	/// change restarts the window at elapsedTime 0.
	/// </summary>
	public void SetTarget( Transform _target )
	{
		if( targetFollow == _target )
		{
			return;
		}
		
		elapsedTime = 0;
		targetFollow = _target;
		isTargetUnit = false;
		
		if ( _target != null )
		{
            var unit = _target.GetComponent<Unit>();
			if ( unit != null )
			{
				targetUnit = unit;
				isTargetUnit = true;
			}
		}
	}
	
	private CameraData ConvertFromAiCameraData( Configuration.AiCameraData _aiCameraData )
	{
		var data = new CameraData();
		data.bound.x = (float)_aiCameraData.BoundX;
		data.bound.y = (float)_aiCameraData.BoundY;
		data.bound.z = (float)_aiCameraData.BoundZ;
		data.bound.w = (float)_aiCameraData.BoundW;

		data.distance = (float)_aiCameraData.Distance;
		data.height = (float)_aiCameraData.Height;
		data.fov = (float)_aiCameraData.FOV;

		data.initPosition.x = (float)_aiCameraData.PosX;
		data.initPosition.y = (float)_aiCameraData.PosY;
		data.initPosition.z = (float)_aiCameraData.PosZ;

		data.rotateAngle = (float)_aiCameraData.RotAngle;

		return data;
	}
	
	/// <summary>
	/// The three mode entries are read from MainSystem.level.stageConfig, while only TargetBound
	/// comes from _stageConfig. Each call builds fresh data, so mirroring for Dark is never applied
	/// twice. The loop covers Min, Max and All.
	/// </summary>
	public void SetAllCameraData( TeamType _teamType, Configuration.AiStageConfig _stageConfig )
	{
		var cameradata1 = ConvertFromAiCameraData( MainSystem.level.stageConfig.CameraData_1 );
		SetCameraData( eMode.Min, cameradata1 );
		
		var cameradata2 = ConvertFromAiCameraData( MainSystem.level.stageConfig.CameraData_2 );
		SetCameraData( eMode.Max, cameradata2 );

		var cameradata3 = ConvertFromAiCameraData( MainSystem.level.stageConfig.CameraData_3 );
		SetCameraData( eMode.All, cameradata3 );

		if (!_stageConfig.TargetBound.IsEmptyData)
		{
			targetBound.Set(_stageConfig.TargetBound.X, _stageConfig.TargetBound.Y,
				_stageConfig.TargetBound.Z, _stageConfig.TargetBound.W);
		}

		if ( _teamType == TeamType.Dark )
		{
			for( eMode _mode = eMode.Min; _mode < eMode.Count; ++_mode )
			{
				CameraData _cameraData = GetCameraData( _mode );
				
				ConvertDarkCamera(_cameraData);
				SetCameraData(_mode, _cameraData);
			}
		}
	}
	
	/// <summary>
	/// Negating and then swapping keeps min at or below max: a bound of (-10, 10, -5, 20) becomes
	/// (-10, 10, -20, 5). The data is changed in place.
	/// </summary>
	public void ConvertDarkCamera(CameraData _cameraData)
	{
		_cameraData.rotateAngle -= Map.factionAngle;
		_cameraData.bound = -_cameraData.bound;

		float temp = _cameraData.bound.x;
		_cameraData.bound.x = _cameraData.bound.y;
		_cameraData.bound.y = temp;
			
		temp = _cameraData.bound.z;
		_cameraData.bound.z = _cameraData.bound.w;
		_cameraData.bound.w = temp;
	}

	/// <summary>
	/// _delta is in units per second, scaled by Time.deltaTime rather than GetDeltaTime, and is not
	/// clamped to targetBound; the follow target is cleared.
	/// </summary>
	public void SetAmountPosition( Vector3 _delta )
	{
		CameraData _cameraData = GetCameraData(zoomMode);
		
		Vector3 targetPosition = target.position;
		_delta.z = _delta.y; 
		_delta.y = 0;
		targetPosition += Quaternion.AngleAxis( _cameraData.rotateAngle, Vector3.up ) * _delta * Time.deltaTime;
		target.position = targetPosition;
			
		dragPrevPos = TouchHelper.GetPosition();
		
		SetTarget( null );
	}

	/// <summary>
	/// screenDelta is used as a world offset without scaling. The target is clamped to targetBound
	/// and, if the mode bound is well formed, to that bound shifted by the rig's forward offset, so
	/// the rig itself can stay inside its bound. The follow target is left as it is.
	/// </summary>
	public void PcPan(Vector3 screenDelta)
	{
		if (target == null || cameraDatas.Count <= 0)
			return;

		CameraData data = GetCameraData(zoomMode);
		Vector3 delta = screenDelta;
		delta.z = delta.y;
		delta.y = 0;
		Vector3 pos = target.position + Quaternion.AngleAxis(data.rotateAngle, Vector3.up) * delta;
		pos.x = Mathf.Clamp(pos.x, targetBound.x, targetBound.y);
		pos.z = Mathf.Clamp(pos.z, targetBound.z, targetBound.w);
		Vector3 offset = Quaternion.Euler(0, data.rotateAngle, 0) * (Vector3.forward * data.distance);
		Vector4 bound = data.bound;
		if (bound.x < bound.y && bound.z < bound.w)
		{
			pos.x = Mathf.Clamp(pos.x, bound.x + offset.x, bound.y + offset.x);
			pos.z = Mathf.Clamp(pos.z, bound.z + offset.z, bound.w + offset.z);
		}
		target.position = pos;
	}

	/// <summary>
	/// Intersection of targetBound and the offset camera bound used by PcPan; when the two do not
	/// overlap, min can exceed max.
	/// </summary>
	public Vector4 PcPanBounds()
	{
		CameraData data = GetCameraData(zoomMode);
		Vector3 offset = Quaternion.Euler(0, data.rotateAngle, 0) * (Vector3.forward * data.distance);
		Vector4 bound = data.bound;
		return new Vector4(Mathf.Max(targetBound.x, bound.x + offset.x), Mathf.Min(targetBound.y, bound.y + offset.x),
			Mathf.Max(targetBound.z, bound.z + offset.z), Mathf.Min(targetBound.w, bound.w + offset.z));
	}

	/// <summary>
	/// Snapshots the blended view on screen, even mid-transition, so the next blend starts from it.
	/// The key check avoids a lookup failure. pcZoomFromView is set after the mode change because
	/// SetZoomMode clears it.
	/// </summary>
	public void PcZoomTo(eMode _mode, MinimapHandler minimap)
	{
		var curMode = zoomMode;
		var prevMode = curMode != eMode.Min ? curMode - 1 : limitZoomMode;
		bool ok = cameraDatas.ContainsKey(zoomMode) && (pcZoomFromView || cameraDatas.ContainsKey(prevMode));
		if (ok)
		{
			var cur = CurrentModeLerp();
			pcZoomFrom.distance = cur.distance;
			pcZoomFrom.height = cur.height;
			pcZoomFrom.fov = cur.fov;
		}
		if (minimap != null)
			minimap.SetZoomMode(_mode);
		else
			SetZoomMode(_mode);
		pcZoomFromView = ok;
	}

	public void SetTargetPosition( Vector3 _endPosition )
	{
		if ( target == null )
		{
			return;
		}
		
		// Resetting here restarts easing even when pick is already the follow target and SetTarget
		// returns early.
		elapsedTime = 0;
		
		SetPickPosition( _endPosition );
	}
	
	public void SetPickPosition( Vector3 _pos )
	{
		pick.transform.position = _pos;
		SetTarget( pick.transform );
	}

	/// <summary>
	/// One LateUpdate pass places the rig around the new target at once; height is only damped
	/// toward its final value. The curve and maxTime are then saved for ResetCameraPropety.
	/// </summary>
	public void Initialize( Vector3 _position )
	{
		if ( target == null )
		{
			return;
		}

		target.position = _position;
		LateUpdate();

		orgCurve = curve;
		orgMaxTime = maxTime;
	}

	public Vector3 GetTargetPosition()
	{
		if( target == null )
		{
			return Vector3.zero;
		}
		
		return target.position;
	}

    public void SetZoomCam() {
        SetZoomMode(eMode.Min);
    }

	public void SetBlockerEffect(bool isActive, float duration = 1f)
	{
		if(blocker == null)
            return;

        // The blocker object is activated even when replay or observer mode skips the fade below.
        blocker.gameObject.SetActive(true);

		if (MainSystem.ui.Get<Replay>() == null && !MainSystem.IsObserver)
		{
			blocker.fadeDuration = duration;
			if (isActive) blocker.StartFadeOut();
			else          blocker.StartFadeIn();
		}
	}

	public void SetBWEffect(bool isActive, float duration = 1f)
	{
		if (MainSystem.ui.Get<Replay>() == null && !MainSystem.IsObserver)
		{
			effect.fadeDuration = duration;
			if (isActive) effect.StartFadeOut();
			else          effect.StartFadeIn();
		}
	}

	/// <summary>
	/// Enabling also resets intensity to 1.
	/// </summary>
	public void SetBWEffectEnable(bool _enable)
	{
		effect.enabled = _enable;
		
		if ( _enable )
		{
			effect.intensity = 1.0f;
		}
	}

	public void OnSignal(CameraMoveData data, Actor actor = null)
	{
		eCameraSignalType type = data.camera_signal_type;

		// Outside the tutorial, signals marked OnlyApplyMe are dropped for actors the local player
		// is not responsible for.
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
		{
			if (data.OnlyApplyMe && actor != null && !UnitManager.IsMyResposiblity(actor.parent))
			{
				return;
			}
		}
		
		switch( type )
		{
			case eCameraSignalType.SHAKE:
				this.isShaking		= true;
				this.curve_x		= data.curve_x;
				this.curve_y		= data.curve_y;
				this.curve_z		= data.curve_z;
				this.curve_zoom		= data.curve_zoom;
				this.shaking_time	= data.length;
				this.cur_shaking_time = 0;

				break;

			case eCameraSignalType.ZOOM:
				{
					// A lerp time of 0 or less skips ZOOM_IN and goes straight to STAY.
					// zoomStay_DeltaTime is not reset here, so stay curves play only after
					// SetZoomStayEventData.
					this.Event_ZoomState = EventZoomState.ZOOM_IN;
                    this.Event_ZoomLerpTime = data.ZoomLerpTime;
                    if(data.ZoomLerpTime <= 0)
                    {
                        this.Event_ZoomState = EventZoomState.ZOOM_STAY;
                    }
                    this.Event_Cur_ZoomTime = 0;
					this.Event_Cur_ZoomStayTime = 0;
					this.Event_ZoomStayTime = data.ZoomStayTime;

					this.event_zoom.distance = data.Distance;
					this.event_zoom.height = data.Height;
					this.event_zoom.fov = data.Fov;
					this.Event_Zoom_Offset = data.offset;
				}
				break;
		}
	}
	
	/// <summary>
	/// With a lerp time of 0.5 and a stay time of 1, zoom-in lasts about 0.5 s, the stay 1 s and
	/// zoom-out about 0.5 s, counting the timer back down.
	/// </summary>
	private void OnEventTimeUpdata()
	{
		float dt = GetDeltaTime();
		if ( isShaking )
		{
			this.cur_shaking_time += dt;
			if( this.cur_shaking_time > this.shaking_time )
			{
				this.isShaking = false;
			}
		}

        if ( Event_ZoomState == EventZoomState.NONE )
		{
			return;
		}
		
		if ( Event_ZoomState == EventZoomState.ZOOM_IN )
		{
			Event_Cur_ZoomTime += dt;
			if ( Event_Cur_ZoomTime > Event_ZoomLerpTime )
			{
				Event_ZoomState = EventZoomState.ZOOM_STAY;
			}
		}
		else if ( Event_ZoomState == EventZoomState.ZOOM_STAY )
		{
			Event_Cur_ZoomStayTime += dt;
			if ( Event_Cur_ZoomStayTime > Event_ZoomStayTime )
			{
				Event_ZoomState = EventZoomState.ZOOM_OUT;
			}
		}
		else if ( Event_ZoomState == EventZoomState.ZOOM_OUT )
		{
			Event_Cur_ZoomTime -= dt;
			if ( Event_Cur_ZoomTime < 0 )
			{
				Event_Cur_ZoomTime = 0;
				Event_ZoomState = EventZoomState.NONE;
			}
		}
	}
	
	/// <summary>
	/// Shake curves are sampled at elapsed time scaled by getAnimationFactor, so their whole key
	/// range fits into shaking_time. The offset is rotated by the faction angle and brought into
	/// camera space with w = 0, so only direction is converted. The event offset grows with zoom
	/// progress.
	/// </summary>
	private Vector3	getCameraEventPos()
	{	
		// 최종 카메라 보정 데이터 값  
		Vector3 finalOffset	= Vector3.zero;
		
		// 흔들림에 따른 댈타 오프셋  
        Vector3 shakeOffset = Vector3.zero;

		var rot = Quaternion.Euler(0, 0, Map.factionAngle);
		if ( isShaking )
		{
			shakeOffset.x = curve_x.Evaluate( getAnimationFactor( curve_x, shaking_time ) * cur_shaking_time );
			shakeOffset.y = curve_y.Evaluate( getAnimationFactor( curve_y, shaking_time ) * cur_shaking_time );
			shakeOffset.z = curve_z.Evaluate( getAnimationFactor( curve_z, shaking_time ) * cur_shaking_time );
			shakeOffset = rot * shakeOffset;
			shakeOffset = this.camera.transform.worldToLocalMatrix * shakeOffset;

			finalOffset.z = curve_zoom.Evaluate( getAnimationFactor( curve_zoom, shaking_time ) * cur_shaking_time );
		}

		if ( Event_ZoomState != EventZoomState.NONE )
		{
			float fOffsetLerp = Mathf.Clamp01( Event_Cur_ZoomTime / Event_ZoomLerpTime );
			if (float.IsNaN(fOffsetLerp)) fOffsetLerp = 0.0f;
			finalOffset += Event_Zoom_Offset * fOffsetLerp;
		}

		return finalOffset + shakeOffset;
	}
	
	#region Set Attribute 

	#region Camera Data Zoom
	/// <summary>
	/// Edits the stored instance in place; missing modes are ignored.
	/// </summary>
	public void	SetZoomData( eMode _mode, float _distance, float _height, float _fov )
	{

		if ( cameraDatas.ContainsKey(_mode) )
		{
			CameraData data = cameraDatas[_mode];
        	data.distance 	= _distance;
        	data.height 	= _height;
        	data.fov 		= _fov;		

			cameraDatas[_mode] = data;
		}
	}


	#endregion

	public Vector3 WorldToScreenPoint(Vector3 pos)
	{
		return camera.WorldToScreenPoint(pos);
	}

	public Vector3 WorldToViewPort(Vector3 pos)
	{
		return camera.WorldToViewportPoint(pos);
	}

	#region Curve Factor 
	/// <summary>
	/// A curve whose last key is at 2 s with timeMax 1 gives 2, so at 0.5 s the curve is sampled at
	/// 1. An empty curve gives 1.
	/// </summary>
	public static float getAnimationFactor( AnimationCurve curve, float timeMax )
	{
        if(curve.length == 0)
        {
            return 1;
        }
		return curve.keys[curve.length-1].time / timeMax;
	}

	#endregion
	#region Stop Game 
	void OnApplicationPause( bool bPause )
	{
		if( bPause )
		{
			// Ends any drag when the app pauses, so touch state does not carry over.
			EndDrag();
		}
	}
	#endregion

	#endregion
	
	public void RestoreTarget()
	{
		// Only modes that have a leader hand the camera back to the player unit.
		if ( !BattleEnumExtension.IsNoLeader( MainSystem.level.mode ) )
		{
			Unit unit = UnitManager.GetPlayerUnit(true);
			if ( unit != null )
			{
                SetTarget(unit.transform);
			}
		}
	}

	public void CheckFSMEvent()
	{
		if( _fsm == null || _event_destination == null || targetFollow == null)
		return;

		if(_event_destination.gameObject.activeSelf == false || targetFollow.gameObject.activeSelf == false)
		return;

		// Sends the event on every frame while both objects are active and within _reach_radius,
		// not once.
		if((_event_destination.position - targetFollow.position).magnitude < _reach_radius)
		{
			_fsm.SendEvent("ReachDestination");
		}	
	}
	
    public PlayMakerFSM	_fsm = null;
	public Transform 	_event_destination = null;
	public float		_reach_radius = 0f;

	public void ResetCameraPropety()
	{
		curve = orgCurve;
		maxTime = orgMaxTime;
		elapsedTime = 0;
		origPos = Vector3.zero;
	}
	
	/// <summary>
	/// _tick is the starting elapsed time, so a nonzero value begins partway into the easing
	/// window.
	/// </summary>
	public void SetCameraPropety( AnimationCurve _curve, float _maxTime, float _tick )
	{
		curve = _curve;
		maxTime = _maxTime;
		elapsedTime = _tick;
		origPos = target != null? target.position : Vector3.zero;
	}

	public void SetCameraProperty( float _maxTime, float _tick = 0f )
	{
		maxTime = _maxTime;
		elapsedTime = _tick;
		origPos = target != null? target.position : Vector3.zero;
	}

	public void GetPositionWithTerrain( out Vector3 contact)
	{
		// The float.MaxValue vector tells callers that the ray missed the Terrain layer.
		contact = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue );

		////터치 뷰 포인트에 대한 Ray 생성
		Ray ray = camera.ScreenPointToRay( TouchHelper.GetPosition() );
		
		int layerID	= LayerMask.NameToLayer( "Terrain" );		
		if ( Physics.Raycast( ray, out RaycastHit hitInfo, Mathf.Infinity, 1 << layerID ) ) 
		{
			contact = hitInfo.point;
		}
	}


	public void SetUseRealTime( bool _useRealTime )
	{
		useRealTime = _useRealTime;
	}

	private float GetDeltaTime()
	{
		return useRealTime ? RealTime.deltaTime : TimerManager.deltaTime;
	}
	
	/// <summary>
	/// Without a position, the player unit is used and must exist. The rig is then placed with the
	/// final angle and height and no damping.
	/// </summary>
	public void SetForceTargetPos( Nullable<Vector3> pos = default(Nullable<Vector3>))
	{
		if (pos.HasValue)
		{
			target.position = pos.Value;
		}
		else
		{
			target.position = UnitManager.GetPlayerUnit(true).transform.position;
		}

		CameraData cameraData = GetCameraData(zoomMode);
			
		float finalRotateAngle = cameraData.rotateAngle;
		Vector4 finalBound = cameraData.bound;
			
		float currentAngle = finalRotateAngle;
		
		float currentHeight = cameraData.height;
		
		// 초기 위치 
		UpdateCameraTransform(cameraData, finalBound, finalRotateAngle, currentAngle, currentHeight);
	}


	public void ChangeFollowState()
	{
		isFollowTarget = !isFollowTarget;

		// The new state is passed to DraveLioDK.SetBool under "Camera.FollowState" only in modes
		// that have a leader.
		if ( !BattleEnumExtension.IsNoLeader( MainSystem.level.mode ) )
		{
			DraveLioDK.SetBool("Camera.FollowState", isFollowTarget);
		}
	}

	public Camera GetCamera()
	{
		return camera;
	}
#endregion
}
