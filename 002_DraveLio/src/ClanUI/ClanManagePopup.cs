/*
 * Clan management menu. UpdateUI shows the request list, member list and setting buttons for
 * leaders and staff and hides them for plain members, and each button opens its popup or request.
 * OnClickExit asks for confirmation and sends the leave request. On success it hands leadership
 * over when disband is 0, clears local clan data, logs the result and moves the user to the clan
 * list or the lobby.
 */
using System;
using DG.Tweening;
using UnityEngine;
using DraveLio;

namespace ClanUI
{
	public class ClanManagePopup : BasePopup
	{
		public GameObject clanExit;
		public GameObject openRequestList;
		public GameObject memberList;
		public GameObject clanSeting;
		ClanInfo clan;

		public void UpdateUI()
		{
			this.clan = MainSystem.user.ClanInfo;

			// Grades other than Leader, Staff and Member leave the buttons as they are.
			switch ((MemberStatus)MainSystem.user.ClanGrade)
			{
			case MemberStatus.Leader:
				openRequestList.SetActive(true);
				memberList.SetActive(true);
				clanSeting.SetActive(true);
				break;
			case MemberStatus.Staff:
				openRequestList.SetActive(true);
				memberList.SetActive(true);
				clanSeting.SetActive(true);
				break;
			case MemberStatus.Member:
					openRequestList.SetActive(false);
					memberList.SetActive(false);
					clanSeting.SetActive(false);
				break;
			default:
				break;
			}
		}

		// 길드원 목록 버튼 클릭
		public void OnClickMemberListBTN()
		{
			if(MainSystem.user.ClanGrade != (int)MemberStatus.Leader )
			{
				if (MainSystem.user.ClanGrade != (int)MemberStatus.Staff )
				{
					MainSystem.ui.main.Popup.CreateToast(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_150"));
				}
			}
            var popup = MainSystem.ui.main.Popup.CreatePopup<ClanMemberPopup>();
            popup.Show();
        }

		// 신청자 목록 버튼 클릭
		public void OnClickApplicantListBTN()
		{
			
			if (MainSystem.user.ClanGrade != (int)MemberStatus.Leader)
			{
				if (MainSystem.user.ClanGrade != (int)MemberStatus.Staff)
				{
					MainSystem.ui.main.Popup.CreateToast(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_150"));
				}
			}

			WWWHelper.ClanJoinReqView(2,(res)=>
			{
				// Result codes -152 and -150 show the error popup, and any other failure returns
				// false without one.
				if(res.resultCode == -152 || res.resultCode == -150)
				{
					MainSystem.clanClient.ShowErrorPopup(res);
					return true;
				}

				if (!WWWError.IsSuccess(res))
				{
					return false;
				}

				 
				ClanApplicantPopup popup	= MainSystem.ui.main.Popup.CreatePopup<ClanApplicantPopup>();
				Clan clan					= MainSystem.ui.current as Clan;
				if (clan != null)
				{
					// The applicant popup is filled only when the current screen is Clan, since
					// maxPersons comes from its clan info.
					popup.UpdateUI(res.request_user_list, clan.clanInfo.Info.maxPersons);
				}

                return true;
			});
		}

		// 길드 설정 버튼
		public void OnClanSetting()
		{
			// Only leaders and staff reach the settings popup; everyone else gets the toast and
			// stops here.
			if (MainSystem.user.ClanGrade != (int)MemberStatus.Leader)
			{
				if (MainSystem.user.ClanGrade != (int)MemberStatus.Staff)
				{
					MainSystem.ui.main.Popup.CreateToast(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_150"));
					return;
				}
			}

			MainSystem.ui.main.Popup.CreatePopup<CreateClanPopup>().UpdateUI(MainSystem.user.ClanInfo);
		}

		// 길드 탈퇴 버튼
		public void OnClickExit()
		{
			string _exit = String.Format(StringTable.Get("CLAN_MSG_OUT"), TimeUtil.GetTimeText((int)GameBridge.Setting.CLAN_JOIN_COOLTIME));
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, _exit, true, () =>
			{
				// The id is captured before the request, and the log calls after clanData.Clear
				// use this value.
				var clanId = MainSystem.user.ClanId;

				WWWHelper.ClanExit(0, (res) =>
				{
					if (!WWWError.IsSuccess(res))
					{
						return MainSystem.clanClient.ShowErrorPopup(res);
					}

					var prevGrade = MemberStatus.None;

					// When disband is 0, the next_usn member is raised to Leader locally, and the
					// returned previous grade goes into the grade-change log.
					if (res.disband == 0)
					{
						prevGrade = MainSystem.user.ChangeMemberGrade(res.next_usn, (int)MemberStatus.Leader);
					}

					// 탈퇴시 마무리 처리
					MainSystem.clanClient.Disconnect();
					MainSystem.user.clanData.Clear();
					MainSystem.mission.CurrentGuildMission.Clear();
					MainSystem.mission.CurrentGuildMission.ClearLastWeek();
					MainSystem.alarm.ClearClanNews();

					NMLogSender.ClanLeave(clanId);

					// The grade change is logged only when next_usn is not 0, and the Break status
					// logs a disband instead.
					if (res.disband == 0 && res.next_usn != 0)
					{
						NMLogSender.ClanChangeMemberGrade(clanId, res.next_usn, (int)prevGrade, (int)MemberStatus.Leader);
					}
					else if (res.disband == (int)ClanExitStatus.Break)
					{
						// 로그 처리(길드 탈퇴)
						NMLogSender.ClanBreak(clanId);
					}

					OnCloseClick();

					// 길드 탈퇴 후 바로 가입을 할 수 있으면 가입 탭으로 이동
					if (MainSystem.user.IsCanJoinClan())
					{
						var clan = MainSystem.ui.current as Clan;
						if (clan != null)
						{
							clan.GetClanListProc();
							clan.clanChat.ResetUI();
							clan.clanDonation.ResetUI();
						}
					}
					else
					{
						// 로비로 이동합니다.
						MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
						MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Lobby);
					}

                    return true;
                });
			}, () =>
			{
				return;
			});
		}
	}
}
