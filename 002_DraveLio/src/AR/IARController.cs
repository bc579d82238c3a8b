using UnityEngine;

namespace AR
{
	/// <summary>
	/// The AR session the battle viewer runs in: session control, tracking state and the device
	/// camera's pose.
	/// </summary>
	public interface IARController
	{
		void StartSession();
		void FinishSession(bool isDestroy);
		void UpdateCamera();
		void SetCameraEnable(bool enable);
		void SetPlaneVisible(bool visible);
		void EnableRelocalize();
		void DisableRelocalize();
		bool IsNormal();
		bool IsInterrupted();
		bool IsErrorOccured();
		bool IsCameraUnauthorized();
		Camera GetCamera();
		Vector3 GetPosition();
		Quaternion GetRotation();
	}
}
