/*
 * Popup asking the user to confirm a download. It shows one of two messages depending on oldUser,
 * plus the download size, and closes only through its confirm button.
 */
using UnityEngine;

public class DownloadConfirmPopup : BasePopup
{
	[SerializeField]
	private UILabel volumeLabel;

	public UILabel download_label1;

	public UILabel download_label2;

	public void UpdateUI(long _volume, bool oldUser)
	{
		download_label1.gameObject.SetActive(oldUser);
		download_label2.gameObject.SetActive(!oldUser);
		string empty = string.Empty;
		// Bytes are divided by 1024 twice to get megabytes, then passed to MathUtil.Ceil with 1
		// before formatting.
		empty = string.Format("{0}mb", StringTable.GetNumber("G", MathUtil.Ceil(_volume / 1024.0 / 1024.0, 1)));
		volumeLabel.text = empty;
	}

	public void OnConfirmClick()
	{
		MainSystem.ui.main.Popup.PopPopup(parent);
	}

	public override bool Close()
	{
		// Returns false instead of closing, so the popup is removed only by the PopPopup call in
		// OnConfirmClick.
		return false;
	}
}
