/*
 * Watches the contents listed in checkTypes: Start registers SetContentsOff for each with
 * MainSystem.contents and OnDestroy unregisters them. When any watched type changes, CheckState
 * shows an OK popup if any watched content is now closed, and its button clears popups and moves
 * the menu to the lobby.
 */
using UnityEngine;

public class ContentsStateListener : MonoBehaviour
{
	public MANAGED_CONTENTS[] checkTypes;

	public bool IsContentOff
	{
		get
		{
			// One closed type is enough; an empty checkTypes never reports off.
			for (int i = 0; i < checkTypes.Length; i++)
			{
				if (MainSystem.contents.GetContentsState(checkTypes[i]) == false)
				{
					return true;
				}
			}
			return false;
		}
	}

	void Start()
	{
		for (int i = 0; i < checkTypes.Length; i++)
		{
			MainSystem.contents.AddCallBack(checkTypes[i], SetContentsOff);
		}
	}

	void OnDestroy()
	{
		if (MainSystem.contents != null)
		{
			for (int i = 0; i < checkTypes.Length; i++)
			{
				MainSystem.contents.RemoveCallBack(checkTypes[i], SetContentsOff);
			}
		}
	}

	public void SetContentsOff(MANAGED_CONTENTS type, bool active)
	{
		for (int i = 0; i < checkTypes.Length; i++)
		{
			if (checkTypes[i] == type)
			{
				CheckState();
			}
		}
	}

	public void CheckState()
	{
		if (IsContentOff)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CONTENT_CLOSE_MSG_2", false, delegate
			{
				MainSystem.ui.main.Popup.ClearPopup();

				MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
			});
		}
	}
}
