/*
 * Fills one row of the card donor list with the donor's URL-decoded nickname, without the guest
 * word, and the number of cards given.
 */
using static Util;
using UnityEngine;

public class DonationCardTakePopupItem : MonoBehaviour
{
	[SerializeField]
	private UILabel nickNameLabel;

	[SerializeField]
	private UILabel countLabel;

	public void UpdateUI(PktCardDonorInfo info)
	{
		nickNameLabel.text = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(info.donorNick));
		countLabel.text = info.cardCnt.ToString();
	}
}
