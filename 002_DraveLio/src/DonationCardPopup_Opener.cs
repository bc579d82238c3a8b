/*
 * Handles the donation button. When the clan client is not connecting and the user is in a clan,
 * it tries to connect. While the donation cooldown is still running, it shows the time left in a
 * toast; otherwise it opens the donation card popup.
 */
using UnityEngine;

public class DonationCardPopup_Opener : MonoBehaviour
{
	public void OnClickDonation()
	{
		if (!MainSystem.clanClient.IsConnecting)
		{
			if (MainSystem.user.ClanId != 0)
			{
				MainSystem.clanClient.TryConnect();
			}
		}
		else if (MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime > 0)
		{
			MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("DONATION_MSG_COOLTIME"), TimeUtil.GetTimeText(MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime)));
		}
		else
		{
			ClanUI.DonationCardPopup.Show();
		}
	}
}
