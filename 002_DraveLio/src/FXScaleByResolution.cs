/*
 * Once, on the first LateUpdate after Start, sets the local scale of every Renderer under this
 * object, including its own, to either a forced scale or a value derived from the world scale and
 * UI.height.
 */
using UnityEngine;

public class FXScaleByResolution : MonoBehaviour
{
	private bool useForceScale;

	private Vector3 forceScale = new Vector3(1f, 1f, 1f);

	private bool init;

	private void Start()
	{
		init = false;
	}

	private void LateUpdate()
	{
		if (!init)
		{
			Vector3 vector = new Vector3(1f, 1f, 1f);
			if (useForceScale)
			{
				vector = forceScale;
			}
			else
			{
				// Dividing by 2/UI.height multiplies by half the UI height; e.g. height 720 and
				// lossy scale 0.01 give 3.6; z copies the y result, not lossyScale.z.
				float num = 2f / UI.height;
				Vector3 lossyScale = base.transform.lossyScale;
				vector.x = lossyScale.x / num;
				vector.y = lossyScale.y / num;
				vector.z = vector.y;
			}
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in componentsInChildren)
			{
				renderer.transform.localScale = vector;
			}
			init = true;
		}
	}

	/// <summary>
	/// Takes effect only if called before the scale is applied, since init blocks every later pass.
	/// </summary>
	public void SetForceScale(Vector3 _forceScale)
	{
		useForceScale = true;
		forceScale = _forceScale;
	}
}
