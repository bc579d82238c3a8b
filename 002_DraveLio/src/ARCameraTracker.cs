/*
 * Copies the ARKit session's camera pose and projection onto a serialized camera each frame, but
 * only after the first AR frame update has arrived.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class ARCameraTracker : MonoBehaviour {

	[SerializeField] private Camera trackedCamera;

	private bool sessionStarted;
	// Use this for initialization
	void Start () {
		UnityARSessionNativeInterface.ARFrameUpdatedEvent += FirstFrameUpdate;
	}

	void OnDestroy()
	{
	}
	void FirstFrameUpdate(UnityARCamera cam)
	{
		// The handler unsubscribes itself, so it runs once and only sets the flag that gates
		// Update.
		sessionStarted = true;
		UnityARSessionNativeInterface.ARFrameUpdatedEvent -= FirstFrameUpdate;
	}

	// Update is called once per frame
	void Update () {

		if (trackedCamera != null && sessionStarted) {
			Matrix4x4 matrix = UnityARSessionNativeInterface.GetARSessionNativeInterface ().GetCameraPose ();
			trackedCamera.transform.localPosition = UnityARMatrixOps.GetPosition (matrix);
			trackedCamera.transform.localRotation = UnityARMatrixOps.GetRotation (matrix);
			trackedCamera.projectionMatrix = UnityARSessionNativeInterface.GetARSessionNativeInterface ().GetCameraProjection ();
		}
	}
}
