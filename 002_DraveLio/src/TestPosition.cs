/*
 * Shows the terrain point under the mouse on a UILabel every frame, or dashes when nothing usable
 * is hit.
 */
using UnityEngine;

public class TestPosition : MonoBehaviour
{
	private UILabel label;

	private void Awake()
	{
		this.label = this.GetComponent<UILabel>();
	}

	private void State()
	{
		this.SetPosition(null);
	}

	public void SetPosition(Vector3? pos)
	{
		// Two decimals per axis on three lines, so (1.234, 0, 5) shows X:1.23, Y:0.00 and Z:5.00.
		if(pos != null)
			this.label.text = string.Format("X:{0:0.00}\nY:{1:0.00}\nZ:{2:0.00}", pos.Value.x, pos.Value.y, pos.Value.z);
		else
			this.label.text = "X:-\nY:-\nZ:-";
	}

	private void Update()
	{
		int layerMask = 1 << LayerMask.NameToLayer("Terrain");
		RaycastHit hitInfo;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 1000.0f, layerMask))
		{
			// A hit counts only where the map bitmap is set at that point.
			if(MainSystem.level.map.Bitmap.GetValue(hitInfo.point))
				this.SetPosition(hitInfo.point);
			else
				this.SetPosition(null);
		}
		else
		{
			SetPosition(null);
		}
	}
}
