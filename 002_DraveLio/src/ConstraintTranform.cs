/*
 * Makes this object follow SourcePosition on the X and Z axes every LateUpdate while keeping the Y
 * height it had at Start.
 */
using UnityEngine;

public class ConstraintTranform : MonoBehaviour
{
	public Transform SourcePosition;     // 기준 trasform

	private Vector3 newPosition;

	void Start()
	{
		// initialize
		this.newPosition.y = this.transform.position.y;
	}

	void LateUpdate()
	{
		ConstraintPositon();         // 상대위치 계산
	}

	void ConstraintPositon()
	{
		this.newPosition.x = SourcePosition.position.x;
		this.newPosition.z = SourcePosition.position.z;

		this.transform.position = this.newPosition;

	}
}
