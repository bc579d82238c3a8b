/*
 * Runs an AR view of the battle map as one object that survives scene loads. CreateInstance builds
 * it, StartSession starts the AR and touch controllers and resets the map transforms, and
 * StartDetection hands rendering and audio to the map camera and runs DetectAsync until the player
 * confirms a floor point. Each frame, Update refreshes the AR camera and places the map camera
 * relative to the chosen point. It then picks pan or rotate when a first touch begins, and applies
 * pinch, pan or rotation to the two map parent transforms. Exit and FinishSession undo the camera,
 * layer and object changes, while callers poll IsDetectionAborted and IsDetectionComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AR
{
	public class BattleViewer : MonoBehaviour
	{
		/// <summary>
		/// Returns the existing instance, or instantiates the prefab once, resets its local
		/// transform and keeps it across scene loads; later calls reuse that object.
		/// </summary>
		public static BattleViewer CreateInstance()
		{
			if( instance == null )
			{
				instance = ResourceManager.Instantiate(ResourceManager.Load<BattleViewer>("AR/ARBattleViewer.prefab", true));

				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;

				DontDestroyOnLoad(instance);
			}

			return instance;
		}

		public static BattleViewer GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Exit runs before destruction so the cameras, listeners and UI layers are restored;
		/// clearing the static lets CreateInstance build a new one.
		/// </summary>
		public static void DestroyInstance()
		{
			if( instance == null )
			{
				return;
			}

			instance.Exit();

			Destroy(instance.gameObject);

			instance = null;
		}

		/// <summary>
		/// Reverses StartDetection and DetectAsync: the UI camera drops AR_UI and shows the normal
		/// UI layers, the map camera and listener go off, the follow camera and listener come back,
		/// and the session finishes with destruction requested.
		/// </summary>
		private void Exit()
		{
			Camera _uiCamera = MainSystem.ui.camera.cachedCamera;
			_uiCamera.cullingMask &= ~LayerEnum.AR_UI.ToFlags();
			_uiCamera.cullingMask |= LayerEnum.UI.ToFlags() | LayerEnum.UI_AlwaysPass.ToFlags();

			mapCamera.enabled = false;
			mapAudioListener.enabled = false;

			// followCamera is only assigned through SetFollowCamera, so it can still be null here.
			if( followCamera != null )
			{
				followCamera.enabled = true;
			}

			followAudioListener.enabled = true;

			FinishSession(true);
		}

		/// <summary>
		/// The map camera and its listener stay off until StartDetection turns them on.
		/// </summary>
		private void Awake()
		{
			mapCamera.enabled = false;
			mapAudioListener.enabled = false;
		}

		private void Update()
		{
			// The AR camera updates first so UpdateMapCamera copies this frame's pose;
			// ChooseViewerControl runs before TransformViewer so a touch that began this frame
			// already has its mode.
			ARController.GetInstance().UpdateCamera();

			UpdateMapCamera();
			ChooseViewerControl();
			TransformViewer();
		}

		public void StartSession()
		{
			isDetectionAborted = false;
			isDetectionComplete = false;

			// 0 means no single-finger gesture; ChooseViewerControl sets 1 for pan or 2 for
			// rotate.
			planeControl = 0;

			IARController _arkitCtrl = ARController.GetInstance();
			_arkitCtrl.StartSession();
			_arkitCtrl.SetCameraEnable(false);
			_arkitCtrl.SetPlaneVisible(false);

			touchCtrl.StartSession();

			// Keeps the game's listener so StartDetection can switch it off and Exit can switch it
			// back on.
			followAudioListener = AudioManager.GetAudioListener();

			// mapParent[1] holds the pan offset and mapParent[0] the rotation and uniform scale;
			// both reset, with the scale returning to mapScale (75 by default).
			mapParent[1].localPosition = Vector3.zero;
			mapParent[0].localRotation = Quaternion.identity;
			mapParent[0].localScale = new Vector3(mapScale, mapScale, mapScale);
		}

		/// <summary>
		/// _isDestroy goes to the AR controller, and OnRelocalizeClick passes false to restart in
		/// place. The running detection coroutine is stopped and its guide and selector destroyed,
		/// so StartDetection can create new ones.
		/// </summary>
		public void FinishSession(bool _isDestroy)
		{
			ARController.GetInstance().FinishSession(_isDestroy);
			touchCtrl.FinishSession();

			if( detectCoroutine != null )
			{
				StopCoroutine(detectCoroutine);
			}

			if( guideItem != null )
			{
				Destroy(guideItem.gameObject);
			}

			if( selectorItem != null )
			{
				Destroy(selectorItem.gameObject);
			}
		}

		/// <summary>
		/// Shows the AR camera image, limits the map camera to the AR layer and moves audio from
		/// the follow listener to the map listener before detection starts.
		/// </summary>
		public void StartDetection()
		{
			ARController.GetInstance().SetCameraEnable(true);

			mapCamera.cullingMask = LayerEnum.AR.ToFlags();
			mapCamera.enabled = true;
			mapAudioListener.enabled = true;

			if( followCamera != null )
			{
				followCamera.enabled = false;
			}

			followAudioListener.enabled = false;

			detectCoroutine = StartCoroutine(DetectAsync());
		}

		/// <summary>
		/// Shows the guide and waits on it step by step (faked progress, detection, flash,
		/// confirm). It sets planePosition and the map's facing, then restores the UI layers and
		/// marks detection complete.
		/// </summary>
		private IEnumerator DetectAsync()
		{
			IARController _arkitCtrl = ARController.GetInstance();

			Camera _uiCamera = MainSystem.ui.camera.cachedCamera;
			// While the guide is up, the UI camera hides the regular UI layers and draws only
			// AR_UI.
			_uiCamera.cullingMask &= ~( LayerEnum.UI.ToFlags() | LayerEnum.UI_AlwaysPass.ToFlags() );
			_uiCamera.cullingMask |= LayerEnum.AR_UI.ToFlags();

			guideItem = ResourceManager.Instantiate(guidePrefab);
			guideItem.transform.parent = MainSystem.ui.current.transform;
			guideItem.transform.localPosition = Vector3.zero;
			guideItem.transform.localScale = Vector3.one;
			guideItem.OnExitClickEvent += AbortDetection;

			guideItem.Init();

			Vector3 _selectPosition = Vector3.zero;

			guideItem.StartDetection();

			// Progress is driven by time alone: _t grows by unscaledDeltaTime / 5, so about five
			// seconds pass before it exceeds 1, and the guide caps these values at 0.9.
			float _t = 0f;
			while( true )
			{
				guideItem.UpdateProgress(false, _t);

				if( _t > 1f )
				{
					break;
				}

				yield return null;

				_t += Time.unscaledDeltaTime / 5f;
			}

			// The detected call starts the guide's fade, and IsDetectionComplete turns true only
			// when that fade ends.
			guideItem.UpdateProgress(true, 1f);

			while( !guideItem.IsDetectionComplete() )
			{
				yield return null;
			}

			guideItem.PlayFlash();

			while( !guideItem.IsFlashFadeInComplete() )
			{
				yield return null;
			}

			Camera _camera = _arkitCtrl.GetCamera();
			// A ray through the centre pixel of the AR camera meets the plane y = 0 (the y of
			// _selectPosition); that point becomes the map origin that UpdateMapCamera subtracts.
			Ray _ray = _camera.ScreenPointToRay(new Vector3(0.5f * _camera.pixelWidth, 0.5f * _camera.pixelHeight));
			planePosition = Utility.CalculatePositionOnXZPlane(_ray, _selectPosition);

			MatchUserData? _matchUserData;
			MainSystem.GetMatchUserData(MainSystem.FocusUsn, out _matchUserData);

			// With no match data the team defaults to Dark, which makes _isMyTeam true.
			bool _isMyTeam = ( _matchUserData != null ? _matchUserData.Value.team : TeamType.Dark ) == TeamType.Dark;

			// The flattened direction from device to plane point is rotated onto forward, or onto
			// back for the other team, so the map faces the viewer from that team's side.
			Vector3 _screenDirection = planePosition - _arkitCtrl.GetPosition();
			_screenDirection.y = 0f;
			mapParent[0].localRotation = Quaternion.FromToRotation(_screenDirection, !_isMyTeam ? Vector3.back : Vector3.forward);

			selectorItem = ResourceManager.Instantiate(selectorPrefab).transform;
			selectorItem.localPosition = Vector3.zero;
			// The non-_isMyTeam case turns the selector 180 degrees about Y, matching the map's
			// flipped facing.
			selectorItem.localRotation = !_isMyTeam ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;
			// Switched-off renderers keep the selector invisible; it is still used as the touch
			// target until detection completes.
			selectorItem.localScale = selectorPrefab.transform.localScale;
			// Its renderers are switched off, but ChooseViewerControl still hit-tests its collider
			// while detection is incomplete.
			foreach( Renderer _renderer in selectorItem.GetComponentsInChildren<Renderer>() )
			{
				_renderer.enabled = false;
			}

			// Waits until OnConfirmClick on the guide sets the selection flag.
			while( !guideItem.IsSelectionComplete() )
			{
				yield return null;
			}

			Destroy(guideItem.gameObject);
			Destroy(selectorItem.gameObject);

			_uiCamera.cullingMask &= ~LayerEnum.AR_UI.ToFlags();
			_uiCamera.cullingMask |= LayerEnum.UI.ToFlags() | LayerEnum.UI_AlwaysPass.ToFlags();

			isDetectionComplete = true;
		}

		private void AbortDetection()
		{
			isDetectionAborted = true;
		}

		public bool IsDetectionAborted()
		{
			return isDetectionAborted;
		}

		public bool IsDetectionComplete()
		{
			return isDetectionComplete;
		}

		/// <summary>
		/// Projects the first tracked touch's current and previous screen points from the map
		/// camera onto y = 0 and converts both into mapParent[1]'s local space. It returns previous
		/// minus current, which TransformViewer adds to the pan offset.
		/// </summary>
		private Vector3 GetTouchPosition()
		{
			Touch _touch = touchCtrl.GetTouch(0);

			Ray _p = mapCamera.ScreenPointToRay(_touch.position);
			Ray _pp = mapCamera.ScreenPointToRay(_touch.position - _touch.deltaPosition);
			Vector3 _position = Utility.CalculatePositionOnXZPlane(_p, Vector3.zero);
			Vector3 _previousPosition = Utility.CalculatePositionOnXZPlane(_pp, Vector3.zero);

			_position = mapParent[1].InverseTransformPoint(_position);
			_previousPosition = mapParent[1].InverseTransformPoint(_previousPosition);

			return _previousPosition - _position;
		}

		/// <summary>
		/// Rotation that turns the current plane hit onto the previous one, both taken as vectors
		/// from the world origin; TransformViewer appends it to mapParent[0].
		/// </summary>
		private Quaternion GetTouchRotation()
		{
			Touch _touch = touchCtrl.GetTouch(0);

			Ray _p = mapCamera.ScreenPointToRay(_touch.position);
			Ray _pp = mapCamera.ScreenPointToRay(_touch.position - _touch.deltaPosition);
			Vector3 _position = Utility.CalculatePositionOnXZPlane(_p, Vector3.zero);
			Vector3 _previousPosition = Utility.CalculatePositionOnXZPlane(_pp, Vector3.zero);

			return Quaternion.FromToRotation(_position, _previousPosition);
		}

		/// <summary>
		/// _scaleDelta is the shrink of the finger gap in units of 20% of the screen diagonal. On
		/// 1920x1080 that unit is about 440 px, so spreading the fingers by 44 px gives -0.1, and
		/// times mapScaleFactor 30 the scale drops by 3.
		/// </summary>
		private void GetTouchScaleAndRotation(out float _scaleDelta, out Quaternion _rotationDelta)
		{
			Touch _touch0 = touchCtrl.GetTouch(0);
			Touch _touch1 = touchCtrl.GetTouch(1);
			Vector2 _v = _touch1.position - _touch0.position;
			// The previous gap removes each finger's movement since the last frame.
			Vector2 _previousV = _v - ( _touch1.deltaPosition - _touch0.deltaPosition );

			float _range = new Vector2(Screen.width, Screen.height).magnitude * 0.2f;
			_scaleDelta = ( _previousV.magnitude - _v.magnitude ) / _range;

			_rotationDelta = Quaternion.FromToRotation(new Vector3(_v.x, 0f, _v.y), new Vector3(_previousV.x, 0f, _previousV.y));
		}

		/// <summary>
		/// Acts only on the frame the first tracked touch begins. It tests the selector's collider
		/// before detection completes and the level map's afterwards. A hit on its axis-aligned
		/// bounds picks pan (1) and a miss picks rotate (2); without a collider the mode stays as
		/// it was.
		/// </summary>
		private void ChooseViewerControl()
		{
			if( touchCtrl.GetTouchCount() < 1 )
			{
				return;
			}

			Touch _touch = touchCtrl.GetTouch(0);

			if( _touch.phase != TouchPhase.Began )
			{
				return;
			}

			Ray _ray = mapCamera.ScreenPointToRay(_touch.position);
			Collider _collider = null;

			if( !isDetectionComplete )
			{
				if( selectorItem != null )
				{
					_collider = selectorItem.GetComponent<Collider>();
				}
			}
			else
			{
				if( MainSystem.level.map != null )
				{
					_collider = MainSystem.level.map.GetComponent<Collider>();
				}
			}

			if( _collider == null )
			{
				return;
			}

			if( _collider.bounds.IntersectRay(_ray) )
			{
				planeControl = 1;

				return;
			}

			planeControl = 2;
		}

		private void TransformViewer()
		{
			// Two or more touches always pinch and twist; one touch uses the mode chosen when it
			// began, and planeControl 0 moves nothing.
			if( touchCtrl.GetTouchCount() >= 2 )
			{
				float _scaleDelta;
				Quaternion _rotationDelta;
				GetTouchScaleAndRotation(out _scaleDelta, out _rotationDelta);

				float _scale = mapParent[0].localScale.y;
				// Y stands for all axes since they stay equal; the result is clamped to
				// mapScaleMin..mapScaleMax, 1 to 200 by default.
				_scale = Mathf.Clamp(_scale + _scaleDelta * mapScaleFactor, mapScaleMin, mapScaleMax);

				mapParent[0].localScale = new Vector3(_scale, _scale, _scale);
				mapParent[0].localRotation *= _rotationDelta;
			}
			else if( touchCtrl.GetTouchCount() == 1 )
			{
				if( planeControl == 1 )
				{
					mapParent[1].localPosition += GetTouchPosition();
				}
				else if( planeControl == 2 )
				{
					mapParent[0].localRotation *= GetTouchRotation();
				}
			}
		}

		/// <summary>
		/// Places the map camera at the AR device pose shifted by planePosition, so the picked
		/// point acts as the map origin, and copies the AR projection so the map overlays the
		/// camera image.
		/// </summary>
		private void UpdateMapCamera()
		{
			IARController _arkitCtrl = ARController.GetInstance();

			mapCamera.transform.localPosition = _arkitCtrl.GetPosition() - planePosition;
			mapCamera.transform.localRotation = _arkitCtrl.GetRotation();

			Camera _camera = _arkitCtrl.GetCamera();
			mapCamera.projectionMatrix = _camera.projectionMatrix;
		}

		public void SetFollowCamera(Camera _followCamera)
		{
			followCamera = _followCamera;
		}

		/// <summary>
		/// Needs SetFollowCamera first. The map camera takes the follow camera's depth and culling
		/// mask, and the AR camera sits 0.1 lower, so it renders first as the backdrop.
		/// </summary>
		public void StartViewer()
		{
			followCamera.enabled = false;

			mapCamera.depth = followCamera.depth;
			mapCamera.cullingMask = followCamera.cullingMask;
			mapCamera.enabled = true;

			ARController.GetInstance().GetCamera().depth = followCamera.depth - 0.1f;
		}

		/// <summary>
		/// Wraps around: with 3 themes and mapTheme 2 it returns 0, and without a map the count is
		/// 1, so the result is 0.
		/// </summary>
		public int GetNextMapTheme()
		{
			Map _map = MainSystem.level.map;
			int _themeCount = _map == null ? 1 : _map.GetThemeCount();
			return ( mapTheme + 1 ) % _themeCount;
		}

		public void SetMapTheme(int _mapTheme)
		{
			Map _map = MainSystem.level.map;
			if( _map != null )
			{
				_map.ApplyTheme(_mapTheme);
			}

			mapTheme = _mapTheme;

			RenderSettings.fog = false;
		}

		//========================================
		// 変数
		//========================================
	#pragma warning disable 169, 414

		[SerializeField]
		private TouchController touchCtrl;

		/// <summary>
		/// Index 0 carries rotation and uniform scale, index 1 the pan offset; both entries must be
		/// assigned.
		/// </summary>
		[SerializeField]
		private Transform[] mapParent;

		[SerializeField]
		private Camera mapCamera;

		[SerializeField]
		private AudioListener mapAudioListener;

		[SerializeField]
		private float mapScaleFactor = 30f;

		[SerializeField]
		private float mapScale = 75f;

		[SerializeField]
		private float mapScaleMin = 1f;

		[SerializeField]
		private float mapScaleMax = 200f;

		private int mapTheme;

		[SerializeField]
		private DetectionGuide guidePrefab;

		private DetectionGuide guideItem;

		[SerializeField]
		private GameObject selectorPrefab;

		private Transform selectorItem;

		private int planeControl;

		private Camera followCamera;

		/// <summary>
		/// Plane point found by DetectAsync; UpdateMapCamera offsets the map camera by it.
		/// </summary>
		private Vector3 planePosition = Vector3.zero;

		private AudioListener followAudioListener;

	#pragma warning restore 169, 414

		//========================================
		// 変数(2)
		//========================================
		private static BattleViewer instance;

		/// <summary>
		/// Set through the guide's exit event and cleared only by StartSession.
		/// </summary>
		private bool isDetectionAborted;

		/// <summary>
		/// Also switches ChooseViewerControl from the selector's collider to the map's.
		/// </summary>
		private bool isDetectionComplete;

		private Coroutine detectCoroutine;
	}
}
