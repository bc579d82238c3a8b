/*
 * Free-fly camera driven in LateUpdate. Holding the middle mouse button pans it; otherwise the
 * movement keys move it along its own axes, the wheel moves it forward and back, and a held right
 * button turns it.
 */
using UnityEngine;
using GalacticDisplay;

public class TestCamera : MonoBehaviour 
{
	public float moveSpeed = 10.0f;
	public float rotateAngle = 120.0f;
	public float mouseSensitive = 80.0f;

	private Camera camera;

	private void Start()
	{
		this.camera = this.GetComponent<Camera>();
	}

	private void LateUpdate()
	{
		// Panning returns early, so keys, wheel and rotation are ignored while the middle button
		// is held.
		if (GalacticDisplayPlugin.GameMouseButton(2))
		{
			// 마우스 가운뎃버튼을 누른상태로 이동시 상하좌우 이동.(마우스 시점 변경을 위함.)
			float moveY = Input.GetAxis("Mouse Y");
			float moveX = Input.GetAxis("Mouse X");

			this.transform.position += this.transform.up * (-moveY) * TimerManager.deltaTime * this.mouseSensitive;
			this.transform.position += this.transform.right * (-moveX) * TimerManager.deltaTime * this.mouseSensitive;
			return;
		}
		
		#region 기본 이동.
		float vertical = Input.GetAxis("Vertical");
		if (vertical != 0.0f)
		{
			this.transform.position += this.transform.forward * vertical * TimerManager.deltaTime * this.moveSpeed;
		}

		float horizontal = Input.GetAxis("Horizontal");
		if (horizontal != 0.0f)
		{
			this.transform.position += this.transform.right * horizontal * TimerManager.deltaTime * this.moveSpeed;
		}

		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0.0f)
		{
			// The wheel is scaled by both moveSpeed and mouseSensitive, so a 0.1 scroll at a 0.02
			// s frame moves the camera 0.1 × 0.02 × 10 × 80 = 1.6 units.
			this.transform.position += this.transform.forward * scroll * TimerManager.deltaTime * this.moveSpeed * this.mouseSensitive;
		}
		#endregion

		// 카메라 시선이동.
		if (GalacticDisplayPlugin.GameMouseButton(1))
		{
			float rotateY = Input.GetAxis("Mouse Y");
			float rotateX = Input.GetAxis("Mouse X");

			Vector3 rot = this.transform.rotation.eulerAngles;
			// Mouse Y is negated for pitch, Mouse X turns yaw, and roll keeps its current angle.
			rot += new Vector3((-rotateY) * this.rotateAngle * TimerManager.deltaTime, rotateX * this.rotateAngle * TimerManager.deltaTime, 0.0f);

			this.transform.rotation = Quaternion.Euler(rot);
		}
	}
}
