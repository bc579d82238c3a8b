/*
 * On start, loads game data from the main config and registers the child UICamera as the UI
 * system's camera.
 */
using UnityEngine;

public class DummyUnitPreviewUi : MonoBehaviour
{
	private void Start()
	{
		GameBridge.LoadData(MainSystem.config);
		MainSystem.ui.camera = GetComponentInChildren<UICamera>();
	}
}
