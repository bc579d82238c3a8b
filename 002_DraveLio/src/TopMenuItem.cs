/*
 * Shows contentsOffIcon while the configured managed content is switched off, and refreshes it
 * through a callback registered on Start and removed on destroy.
 */
using UnityEngine;

public class TopMenuItem : MonoBehaviour
{
	public bool IsContentOff
	{
		get
		{
			return !MainSystem.contents.GetContentsState(contentsType);
		}
	}

	[SerializeField]
	private MANAGED_CONTENTS
	contentsType;
	[SerializeField]
	private GameObject
	contentsOffIcon;

	private void Start()
	{
		MainSystem.contents.AddCallBack(contentsType, SetContentsOff);
		UpdateUI();
	}

	private void OnDestroy()
	{
		if (MainSystem.contents != null)
		{
			MainSystem.contents.RemoveCallBack(contentsType, SetContentsOff);
		}
	}

	/// <summary>
	/// The content type is checked again, and the icon state is read back through IsContentOff, not
	/// taken from the active argument.
	/// </summary>
	public void SetContentsOff(MANAGED_CONTENTS type, bool active)
	{
		if (contentsType == type)
		{
			UpdateUI();
		}
	}

	private void UpdateUI()
	{
		if (contentsOffIcon != null)
		{
			contentsOffIcon.SetActive(IsContentOff);
		}
	}
}
