/*
 * Popup that lists every clan member and offers grade changes and kicks. Show wires the sort
 * dropdown once, and picking an option sorts the shared members list by sortOrderType and rebuilds
 * the scroll view. setPrefab then fills each visible row from members by index, so the list must
 * be refilled before the scroll view is initialised again. Grade changes and kicks are sent
 * through WWWHelper. On success the local member data is changed, the list is rebuilt through
 * UpdateUI, and other views are refreshed and logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;
using static UIPopupList;

namespace ClanUI
{
    public class ClanMemberPopup : BasePopup
    {
        public UILabel persons;
        public UICustomScrollView scrollView;

        /// <summary>
        /// ScrollView 패널
        /// </summary>
        public UIPanel scrollViewPanel;
        public UIPanel scrollOverPanel;

        public delegate void UpdateMemberList();
        /// <summary>
        /// Callback handed in through UpdateUI(action); it runs after a successful kick so the
        /// caller can refresh its own member view.
        /// </summary>
        UpdateMemberList refreshAction;

        [SerializeField]
        private DropdownItem filterDropdown;

        /// <summary>
        /// GetClanMemberList fills this list in place and setPrefab indexes it, so its order must
        /// match what the scroll view was initialised with.
        /// </summary>
        private List<ClanMemberInfo> members = new List<ClanMemberInfo>();

        private OrderType sortOrderType;

        public void UpdateUI(UpdateMemberList action)
        {
            refreshAction = action;

            UpdateUI();
        }

        private void OnChatFilterSelected(DropdownOptionItem option)
        {
            var OrderItem = option as ClanChatFilterItem;
            // Assumes every dropdown option is a ClanChatFilterItem whose Value maps onto
            // OrderType.
            sortOrderType = (OrderType) OrderItem.Value;
            MainSystem.user.GetClanMemberList(members, sortOrderType);

            scrollView.Init(members.Count, setPrefab);

            int maxPerson = MainSystem.user.ClanInfo.maxPersons;
            persons.text = string.Format("{0} / {1}", members.Count, maxPerson);
        }

        public void Show()
        {
            if(filterDropdown.Selected == null && filterDropdown.OptionList.Count > 0)
            {
                // Removing the handler before adding it keeps a single subscription if Show runs
                // again before anything is selected. Selecting the first option then fires the
                // handler, which loads and sorts the list.
                filterDropdown.OnOptionSelectedEvent -= OnChatFilterSelected;
                filterDropdown.OnOptionSelectedEvent += OnChatFilterSelected;
                filterDropdown.OptionList[0].Select();
            }
            // The scroll panels are placed one and two depth steps above the parent so they draw
            // over it.
            int myParent = parent.Depth;
            scrollViewPanel.depth = myParent + 1;
            scrollOverPanel.depth = myParent + 2;
        }        

        public void UpdateUI()
        {            
            // Reloads members with the current sort type and initialises the scroll view with the
            // new count. The label shows the count over the clan's maximum, for example "12 / 30".
            MainSystem.user.GetClanMemberList(members, sortOrderType);

            scrollView.Init(members.Count, setPrefab);

            int maxPerson = MainSystem.user.ClanInfo.maxPersons;
            persons.text = string.Format("{0} / {1}", members.Count, maxPerson);
        }

        public void setPrefab(UIListNode item, int index)
        {
            item.Target.SetActive(true);
            item.Target.GetComponent<ClanMemberPopupItem>().UpdateUI(members[index], sortOrderType);
        }

        public void OnChangedGradeToLeader(ClanMemberPopupItem item)
        {
            if(item == null)
            {
                return;
            }

            string status = StringTable.Get("CLAN_ALL_MEMBER_LEADER");
            string buf = string.Format(StringTable.Get("CLAN_MSG_CHAT_ALERT_CHANGE_MEMBER"), item.info.nickName, status);

            // Only promotion to leader asks for confirmation; the no-button callback does nothing.
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, buf, false, () =>
            {
                ReqestChangeGrade(item.info, MemberStatus.Leader);
            },
            () =>
            {
            },
            null, null);
        }

        public void OnChangedGradeToStaff(ClanMemberPopupItem item)
        {
            if(item == null)
            {
                return;
            }

            ReqestChangeGrade(item.info, MemberStatus.Staff);
        }

        public void OnChangedGradeToMember(ClanMemberPopupItem item)
        {
            if(item == null)
            {
                return;
            }

            ReqestChangeGrade(item.info, MemberStatus.Member);
        }

        public void ReqestChangeGrade(ClanMemberInfo target, MemberStatus grade)
        {
            // Returns early when the member already has the requested grade, so no request is
            // sent.
            if (target.grade == grade)
            {
                return;
            }

            WWWHelper.ClanMemberGradeModify(target.userCode, (int)grade, (res) =>
            {
                if (WWWError.IsSuccess(res) == false)
                {
                    // On failure the callback returns whatever ShowErrorPopup returns; on success
                    // it returns true.
                    return MainSystem.clanClient.ShowErrorPopup(res);
                }
                var resData = res.target_user_info;
                MemberStatus beforeGrade = MainSystem.user.ChangeMemberGrade(resData.user_no, resData.grade);

                // When the target's new grade value is 0, the local user's ClanGrade is set to 1,
                // and a second log entry records the local user going from 0 to 1.
                if (resData.grade == 0)
                {
                    MainSystem.user.ClanGrade = 1;
                }

                UpdateUI();
                MainSystem.user.NeedToUpdateData = true;

                // The clan screen's info panel is refreshed only when the current UI is a Clan.
                var clan = MainSystem.ui.current as Clan;
                if(clan != null)
                {
                    clan.clanInfo.UpdateUI();
                }

                NMLogSender.ClanChangeMemberGrade(MainSystem.user.ClanId, resData.user_no, (int)beforeGrade, resData.grade);

                if (resData.grade == 0)
                {
                    NMLogSender.ClanChangeMemberGrade(MainSystem.user.ClanId, MainSystem.user.Usn, 0, 1);
                }

                return true;
            });
        }

        public void OnKickMember(ClanMemberPopupItem item)
        {
            if (item == null)
                return;

            var member = item.info;
            string buf = string.Format(StringTable.Get("CLAN_MSG_KICK"), member.nickName);
            // The kick asks for confirmation before the ClanExit request is sent for the member's
            // user code.
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, buf, true, () =>
            {
                long _targetUsn = member.userCode;
                WWWHelper.ClanExit(1, _targetUsn, (res) =>
                {
                    if (WWWError.IsSuccess(res) == false)
                    {
                        // Result code -165 is handled apart from other errors. If the member is
                        // still found locally, an OK popup shows their nickname and status. The
                        // callback then returns true instead of showing the error popup.
                        if(res.resultCode == -165)
                        {
                            var targetMember = MainSystem.user.GetClanMemberInfo(_targetUsn);
                            if (targetMember != null)
                                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("CLAN_MSG_CHAT_NOTICE_CHANGE_MEMBER"), targetMember.nickName, targetMember.Status), true, null, null, null, null);
                            return true;
                        }
                        return MainSystem.clanClient.ShowErrorPopup(res);
                    }

                    // After a successful kick the member is removed locally before the list is
                    // rebuilt, then refreshAction lets the caller update too.
                    MainSystem.user.RemoveClanMember(_targetUsn);
                    UpdateUI();
                    if (refreshAction != null)
                    {
                        refreshAction();
                    }

                    NMLogSender.ClanKick(MainSystem.user.ClanId, _targetUsn);

                    return true;
                });
            },
            () =>
            {
            },
            null, null);
        }
    }    
}
