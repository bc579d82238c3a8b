/*
 * Starts an ARKit session with gravity alignment, point cloud data and light estimation, then
 * copies the session's camera pose and projection onto one Unity camera every frame. SetCamera
 * moves the UnityARVideo background component from the current camera to a new one. The clear
 * material is carried across in savedClearMaterial, so the video background keeps its material
 * after the switch.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class AR3DOFCameraManager : MonoBehaviour {

	public Camera m_camera;
	private UnityARSessionNativeInterface m_session;
	private Material savedClearMaterial;

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		m_session = UnityARSessionNativeInterface.GetARSessionNativeInterface ();
		
		ARKitSessionConfiguration config = new ARKitSessionConfiguration ();
		config.alignment = UnityARAlignment.UnityARAlignmentGravity;
		config.getPointCloudData = true;
		config.enableLightEstimation = true;
		m_session.RunWithConfig (config);
		
		// Falls back to the main camera only when none was assigned in the inspector; the session
		// starts either way.
		if (m_camera == null) {
			m_camera = Camera.main; 
		}
	}

	public void SetCamera(Camera newCamera)
	{
		if (m_camera != null) {
			UnityARVideo oldARVideo = m_camera.gameObject.GetComponent<UnityARVideo> ();
			if (oldARVideo != null) {
				savedClearMaterial = oldARVideo.m_ClearMaterial;
				Destroy (oldARVideo);
			}
		}
		SetupNewCamera (newCamera);
	}

	private void SetupNewCamera(Camera newCamera)
	{
		m_camera = newCamera;

		if (m_camera != null) {
			UnityARVideo oldARVideo = m_camera.gameObject.GetComponent<UnityARVideo> ();
			// A video component already on the new camera is replaced, with its clear material
			// saved first, so the new camera gets a freshly added UnityARVideo using the saved
			// material.
			if (oldARVideo != null) {
				savedClearMaterial = oldARVideo.m_ClearMaterial;
				Destroy(oldARVideo);
			}
			UnityARVideo unityARVideo = m_camera.gameObject.AddComponent<UnityARVideo> ();
			unityARVideo.m_ClearMaterial = savedClearMaterial;
		}
	}

	
	// Update is called once per frame
	void Update () {
		if (m_camera != null) {
			Matrix4x4 matrix = m_session.GetCameraPose ();
			m_camera.transform.localPosition = UnityARMatrixOps.GetPosition (matrix);
			m_camera.transform.localRotation = UnityARMatrixOps.GetRotation (matrix);
			
			m_camera.projectionMatrix = m_session.GetCameraProjection ();
		}
	}
}	
