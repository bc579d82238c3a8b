/*
 * Shows the reward of the current guild-join mission. OnClickClanList moves the main menu to the
 * clan screen, then closes this popup.
 */
using DraveLio;
using UnityEngine;

namespace ClanUI
{
    public class ClanJoinAdvicePopup : BasePopup
	{
        [SerializeField]
		Mission.MissionReward rewardIcon;
		[SerializeField]
		UILabel rewardText;

		public void UpdateUI()
		{
			var info = MainSystem.mission.CurrentGuildJoinMission.CurMissionInfo;

			rewardIcon.UpdateUI(info);
			rewardText.text = MainSystem.mission.GetRewardText(info.REWARD_TYPE, info.REWARD_ID, info.REWARD_VALUE);			
		}

		public void OnClickClanList()
		{			
			MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Clan);
			Close();
		}		
	}
}
