/*
 * Shows the reward for the current clan first-join mission and claims it. ReceiveReward checks
 * that the clan UI is open and the mission is complete. It then either hands off to card-pack
 * selection or requests the reward from the server. Each successful path sets the static isDone
 * flag before calling Close, because the Close override refuses until that flag is set, so a
 * failed response leaves the popup open.
 */
namespace Mission
{
	using UnityEngine;

	public class ClanFirstJoinRewardPopup : BasePopup
	{
		public void UpdateUI()
		{
			// Reads CurrentGuildJoinMission and its CurMissionInfo with no null checks, so both
			// must exist when this is called.
			MissionInfoData curMissionInfo = MainSystem.mission.CurrentGuildJoinMission.CurMissionInfo;
			this.rewardIcon.UpdateUI(curMissionInfo, false);
			this.rewardText.text = MainSystem.mission.GetRewardText(curMissionInfo.REWARD_TYPE, curMissionInfo.REWARD_ID, curMissionInfo.REWARD_VALUE, false);
		}

		public void OnClickReceiveReward()
		{
			this.ReceiveReward();
		}

		public override bool Close()
		{
			// isDone is tested first, so base.Close runs only once a reward path has finished.
			return ClanFirstJoinRewardPopup.isDone && base.Close();
		}

		private void ReceiveReward()
		{
			// Claiming needs the clan UI to be open; otherwise the click does nothing.
			if (MainSystem.ui.Get<ClanUI.Clan>() == null)
			{
				return;
			}
			MissionWrapper currentGuildJoinMission = MainSystem.mission.CurrentGuildJoinMission;
			if (currentGuildJoinMission == null)
			{
				return;
			}
			MissionInfoData curMissionInfo = currentGuildJoinMission.CurMissionInfo;
			// Nothing happens when the current info is the group entry itself or the mission is
			// not yet Complete.
			if (curMissionInfo == null || curMissionInfo == currentGuildJoinMission.CurGroupMissionInfo || currentGuildJoinMission.CurrentMissionState != MissionState.Complete)
			{
				return;
			}
			// The reward fields are copied to locals so the response callback uses the values from
			// the time of the request.
			int missionID = curMissionInfo.MISSION_Type;
			int missionListID = curMissionInfo.MISSION_List_ID;
			int reward_TYPE = curMissionInfo.REWARD_TYPE;
			int reward_ID = curMissionInfo.REWARD_ID;
			int reward_VALUE = curMissionInfo.REWARD_VALUE;
			// Type 10 hands off to the card-pack selection screen, which makes its own request.
			// isDone is set before Close, as on the other branches, or the override refuses it.
			if (reward_TYPE == 10)
			{
				MissionSelectCardPack.Show_Join(currentGuildJoinMission, reward_ID);
				ClanFirstJoinRewardPopup.isDone = true;
				this.Close();
				return;
			}
			MainSystem.mission.RequestJoinMissionReward(missionListID, missionID, 0, 0, delegate(WWWResponse.MissionReward res)
			{
				if (!WWWError.IsSuccess(res))
				{
					// On failure nothing is applied and isDone is untouched, so Close still
					// refuses.
					return;
				}
				MainSystem.user.ApplyResource(res, 0L, 0L, 0L);
				MainSystem.user.Ticket = res.mission_point;
				// Pack rewards open the pack popup, and this popup is marked done and closed as on
				// the other branches.
				if (reward_TYPE == 7 || reward_TYPE == 33)
				{
					OpenPopup.Show(reward_ID, res, ProductEnum.Pack, null);
					ClanFirstJoinRewardPopup.isDone = true;
					this.Close();
					return;
				}
				if (reward_TYPE == 6)
				{
					CardProperty cardProperty = GameBridge.GetCardProperty(reward_ID);
					if (cardProperty.IsWildCard)
					{
						MainSystem.user.AddCardList(res.RewardCardList);
						// Cards are added before the wild-card popup opens; the message then uses
						// the card id and count that popup reports, not the reward id and value.
						MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>().UpdateUI(cardProperty, false, delegate(int cardID, int cardCount)
						{
							MainSystem.ui.main.Popup.ShowReceiveRewardMessage(cardID, reward_TYPE, cardCount);
							ClanFirstJoinRewardPopup.isDone = true;
							this.Close();
						});
						return;
					}
					MainSystem.user.AddCardList(res.RewardCardList);
					MainSystem.ui.main.Popup.ShowReceiveRewardMessage(reward_ID, reward_TYPE, reward_VALUE);
					ClanFirstJoinRewardPopup.isDone = true;
					this.Close();
					return;
				}
				else
				{
					MainSystem.user.AddCardList(res.RewardCardList);
					MainSystem.ui.main.Popup.ShowReceiveRewardMessage(reward_ID, reward_TYPE, reward_VALUE);
					ClanFirstJoinRewardPopup.isDone = true;
					this.Close();
					return;
				}
			});
		}

		[SerializeField]
		private MissionReward rewardIcon;

		[SerializeField]
		private UILabel rewardText;

		/// <summary>
		/// Private and static, and only ever set to true within this class, so after the first
		/// claim the guard in Close passes for every later instance.
		/// </summary>
		private static bool isDone;
	}
}
