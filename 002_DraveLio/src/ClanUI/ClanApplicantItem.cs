/*
 * Fills one applicant row in the clan applicant list from a ClanMemberInfo and opens that user's
 * profile popup when the row is clicked.
 */
using UnityEngine;

namespace ClanUI
{
	public class ClanApplicantItem : UICustomScrollItem
	{
		public UILabel level;
		public UILabel nickName;
		public UISprite ladderGrade;
		public UISprite ladderTier;
		public UILabel flowTime;
		public ClanMemberInfo info;
		
		public void UpdateUI(ClanMemberInfo data)
		{
			info = data;
			nickName.text = info.nickName;
			level.text = info.Level;
			ladderGrade.spriteName = data.LadderGrade;
			ladderTier.spriteName = data.LadderTier;

			// A last access time of zero or less shows the long-term-absence label; otherwise the
			// gap between the current server time and that time is formatted.
			if (info.lastAccessTime <= 0)
			{
				flowTime.text = StringTable.Get("CLAN_MEMBERLIST_LONGTERM");
			}
			else
			{
				flowTime.text = TimeUtil.GetTimeText(TimerManager.currServerTime - info.lastAccessTime);
			}
		}
		
		public void OnClickUserInfo()
		{
			AccountUI.PlayerInfoPopup.Show(info.userCode);
		}
	}
}
