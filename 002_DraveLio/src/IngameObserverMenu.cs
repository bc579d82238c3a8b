/*
 * Observer pause menu that shows or hides its root and button group. Only the first OnExit call
 * disconnects, clears and closes the packet buffer, and loads the next level; isDisconnecting
 * ignores repeated presses.
 */
using TordeVia;
using UnityEngine;

public class IngameObserverMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject root;

	[SerializeField]
	private GameObject buttonGroup;

	private bool isDisconnecting;

	public bool IsActivePopup => root.activeSelf;

	public void SetActiveButtonGroup(bool _isActive)
	{
		buttonGroup.SetActive(_isActive);
	}

	public void Open()
	{
		root.SetActive(value: true);
	}

	public void Close()
	{
		root.SetActive(value: false);
	}

	public void OnContinue()
	{
		Close();
	}

	public void OnExit()
	{
		if (!isDisconnecting)
		{
			isDisconnecting = true;
			SWCoroutineManager.StopAllSWCoroutines(this);
			MainSystem.GetTCPClient().Disconnect();
			PacketBuffer.StreamClear();
			PacketBuffer.CloseBuffer();
			MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel());
		}
	}
}
