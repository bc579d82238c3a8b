/*
 * Shows one clan's detail popup and sends join or join-cancel requests for it. Show fetches the
 * clan detail and, only on success, creates the popup and calls UpdateUI. UpdateUI fills the
 * labels, sorts the member list and binds it to the scroll view through setPrefab. The isReqest
 * flag chosen by the caller decides whether the cancel button or the join button is shown. The
 * join and cancel handlers read the clanCode kept in info by UpdateUI, so they depend on UpdateUI
 * having run first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ClanUI
{
    public class ClanInfoPopup : BasePopup
	{
		public UILabel clanName;
		public UILabel LeaderName;
		public UILabel joinType;
		public UILabel minimumSpec;
		public UILabel languageType;
		public UILabel notice;
		public UILabel persons;
		public UISprite clanIcon;
		public UISprite contryIcon;
		public UICustomScrollView scrollView;
		public GameObject cancelBtn;
		public GameObject joinBtn;
		public GameObject joinBtnActiveToggle;
		public UILabel[] joinBtnText;
		public UIPanel  panel;
		OrderType       sortOrderType;
		/// <summary>
		/// Filled and sorted in UpdateUI; setPrefab indexes into it, so its order is the order the
		/// scroll view shows.
		/// </summary>
		List<ClanMemberInfo> members = new List<ClanMemberInfo>();
		ClanInfo info;

		public void UpdateUI(WWWResponse.ClanInfoDetail response, bool isReqest)
		{
            int parentDepth = parent.Depth;
            // One depth above the parent panel keeps this popup drawn over it.
            panel.depth = parentDepth + 1;

            this.info    = new ClanInfo(response.clan_info, isReqest);
			for (int i = 0; i < response.member_list.Length; ++i)
			{
				ClanMemberInfo member = new ClanMemberInfo(response.member_list[i], response.clan_mission_yearweek);
				members.Add(member);
			}

			// Sorting happens before Init so the scroll view binds rows to the already ordered
			// list.
			MainSystem.user.ClanMemberSortingProc(members, sortOrderType);
			scrollView.Init(members.Count, setPrefab);

			clanName.text    = info.clanName;
			LeaderName.text  = info.leaderName;
			joinType.text    = ClanInfo.JoinType(info.joinType);
			// All join button labels follow the join type: approve, immediate, or any other value,
			// which shows the unable text.
			if (info.joinType == JoinEnum.APPROVE)
			{
				for (int i = 0; i < joinBtnText.Length; ++i)
				{
					joinBtnText[i].text = StringTable.Get("CLAN_BTN_LIST_JOIN");
				}
			}
			else if (info.joinType == JoinEnum.IMMEDIATE)
			{
				for (int i = 0; i < joinBtnText.Length; ++i)
				{
					joinBtnText[i].text = StringTable.Get("CLAN_BTN_LIST_AUTOJOIN");
				}
			}
			else
			{
				for (int i = 0; i < joinBtnText.Length; ++i)
				{
					joinBtnText[i].text = StringTable.Get("CLAN_MENU_JOIN_WAY_UNABLE");
				}
			}
			minimumSpec.text    = info.MinimumSpec;
			languageType.text   = info.LanguageType;
			notice.text         = FilteringManager.CheckChat(info.notice);
			persons.text        = info.Persons;
			contryIcon.spriteName = info.ContryIconName;
			if (isReqest)
			{
				this.cancelBtn.SetActive(true);
			}
			else
			{
				this.joinBtn.SetActive(true);
				// The join button is usable only when the user has no clan (ClanId 0) and the
				// clan's join type is not RESTRICT.
				if (MainSystem.user.ClanId == 0 && info.joinType != JoinEnum.RESTRICT)
				{
					this.joinBtnActiveToggle.SetActive(true);
				}
				else
				{
					this.joinBtnActiveToggle.SetActive(false);
				}
			}
		}

		public void setPrefab(UIListNode item, int index)
		{
			// The scroll view calls this for each row; index maps straight into members.
			item.Target.SetActive(true);
			ClanMemberItem member = item.Target.GetComponent<ClanMemberItem>();
			if (member != null)
			{
				member.UpdateUI(members[index], sortOrderType);
			}
		}

		public void OnClickJoinCancelButton()
		{
			// On success, if the current screen is a Clan, it is told the request was withdrawn
			// (false) before the popup closes.
			WWWHelper.ClanJoinCancel(info.clanCode, (res) => 
			{
				if(!WWWError.IsSuccess(res))
				{
					return MainSystem.clanClient.ShowErrorPopup(res);
				}
                
				if (WWWError.IsSuccess(res))
				{
					Clan clan = MainSystem.ui.current as Clan;
					if (clan != null)
					{
						clan.CancelClanJoin(info.clanCode, false);
					}
					this.OnCloseClick();
                    return true;
				}

                return false;
			});
		}

		public void OnClickJoinButton()
		{
            // Users who may not join get an OK alert built with the clan open tier setting, and no
            // request is sent.
            if (!MainSystem.user.IsCanJoinClan())
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_110"), GameBridge.Setting.CLAN_OPEN_TIER));
                return;
            }

            WWWHelper.ClanJoin(info.clanCode, (res) =>
			{
				if (!WWWError.IsSuccess(res))
				{
                    bool isShowError = MainSystem.clanClient.ShowErrorPopup(res);
                    // After the error popup, result code -157 also closes this popup; other
                    // failures leave it open.
                    if (res.resultCode == -157)
                    {
                        this.OnCloseClick();
                    }

                    return isShowError;
				}

				if (!String.IsNullOrEmpty(res.clan_join_cooltime))
				{
					long clanJoinCoolTime = 0;
					if (long.TryParse(res.clan_join_cooltime, out clanJoinCoolTime))
					{
						// clan_join_cooltime is compared with the server time: with a cooltime of
						// 1000 and a server time of 400, the alert shows 600 remaining and the
						// popup stays open.
						var cooltime = clanJoinCoolTime - TimerManager.currServerTime;

						if (cooltime > 0)
						{
							MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, String.Format(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_161"), TimeUtil.GetTimeText(cooltime)));
							return true;
						}
					}
				}

				Clan clan = MainSystem.ui.current as Clan;
				// Reservation logs the attempt and tells the Clan screen about the pending
				// request. Confirm stores the new clan's server, chat and timestamp data on the
				// user, enters clan chat and syncs guild missions. Any other status only closes
				// the popup.
				switch (res.status)
				{
				case (int)ClanJoinStatus.Reservation:
					// 로그 처리(길드 가입 시도)
					NMLogSender.ClanJoin(info.clanCode, (int)ClanJoinStatus.Reservation);
	
					// 승인형 길드에 가입 예약
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CLAN_MSG_JOIN_APPLY", false);

					if (clan != null)
					{
						clan.CancelClanJoin(info.clanCode, true);
					}

					break;

				case (int)ClanJoinStatus.Confirm: //길드 가입 처리
					// 로그 처리(길드 가입)
					NMLogSender.ClanJoin(info.clanCode, (int)ClanJoinStatus.Confirm);

					// 길드 데이터 초기화
					MainSystem.user.ClanId = info.clanCode;
					MainSystem.user.ClanServerIP = res.clan.server_domain;
					MainSystem.user.ClanServerPort = res.clan.server_port;
					MainSystem.user.ClanChatHash = res.clan.chatting_hash;
					MainSystem.user.ClanTimestamp = res.clan.timestamp;
					MainSystem.user.ClanName = info.clanName;
					MainSystem.clanClient.HasClan = true;

					// 길드 채팅 입장
					if (clan != null)
					{
						clan.GetClanChatProc();
					}

					MainSystem.mission.SynchronizeGuildMission(true);

					break;
				}

				this.OnCloseClick();

                return true;
			});
		}

		public void GoClickMemberInfo(ClanMemberItem member)
		{
			// The detail popup is closed before the member's player info popup opens.
			Close();
			AccountUI.PlayerInfoPopup.Show(member.info.userCode);			
		}

		public static void Show(long _clanId, bool _isRequest )
		{
			// Failures show the clan client's error popup and no detail popup is created.
			WWWHelper.ClanInfoDetail(_clanId, (_response) =>
			{
				if (WWWError.IsSuccess(_response))
				{
					var popup = MainSystem.ui.main.Popup.CreatePopup<ClanInfoPopup>();
					popup.UpdateUI(_response, _isRequest);
					return true;
				}
				else
				{
					return MainSystem.clanClient.ShowErrorPopup(_response);
				}
			});
		}
	}
}
