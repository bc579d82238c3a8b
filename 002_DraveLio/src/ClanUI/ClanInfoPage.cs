using DraveLio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ClanUI
{
    /// <summary>
    /// 클랜 정보 페이지 ; 멤버 목록 포함
    /// </summary>
    public class ClanInfoPage : MonoBehaviour
    {
        // 그림 관리
        // 텍스트 레이블
        public UILabel clanName;
        public UILabel LeaderName;
        public UILabel joinType;
        public UILabel minimumSpec;
        public UILabel languageType;
        public UILabel notice;
        public UILabel persons;
        // 관리 버튼
        public GameObject ManagedBTN;

        public UISprite clanIcon;
        public UISprite contryIcon;

        public UICustomScrollView scrollView;

        private ClanInfo info = null;

        public System.Collections.Generic.List<ClanMemberInfo> Members
        {
            get { return members; }
        }

        public ClanInfo Info
        {
            get { return info; }
        }

        #region ---------- 리스트 갱신 ----------

        [SerializeField]
        private DropdownItem filterDropdown;
        private OrderType sortOrderType;
        private List<ClanMemberInfo> members = new List<ClanMemberInfo>();

        /// <summary>
        /// 필터 메뉴, 콜백
        /// </summary>
        private void OnChatFilterSelected(DropdownOptionItem option)
        {
            // The dropdown option value is used as an OrderType index and also indexes OptionList
            // in UpdateUI.
            var value = ((ClanChatFilterItem)option).Value;
            sortOrderType = (OrderType)value;

            // GetClanMemberList fills the page's own list; the scroll view reads members[index]
            // through SetPrefab, so both must use the same list.
            MainSystem.user.GetClanMemberList(members, sortOrderType);

            scrollView.Init(members.Count, SetPrefab);
        }

        /// <summary>
        /// 클랜 정보를 갱신함
        /// </summary>
        public void UpdateUI()
        {
            if (MainSystem.user.ClanInfo != null)
            {
                // 필터 관련 초기값 설정
                filterDropdown.OnOptionSelectedEvent -= OnChatFilterSelected;
                filterDropdown.OnOptionSelectedEvent += OnChatFilterSelected;
                // Selecting the option may raise the filter callback, which rebuilds the list
                // itself before the rebuild below.
                filterDropdown.OptionList[(int)sortOrderType].Select();

                // 멤버 리스트를 갱신한다
                MainSystem.user.GetClanMemberList(members, sortOrderType);
                scrollView.Init(members.Count, SetPrefab);

                // 정보 갱신
                if (info == null)
                {
                    info = new ClanInfo();
                }

                info.SetClanInfo(MainSystem.user.ClanInfo);

                clanName.text = info.clanName;
                LeaderName.text = info.leaderName;
                joinType.text = ClanInfo.JoinType(info.joinType);
                minimumSpec.text = info.MinimumSpec;
                languageType.text = info.LanguageType;
                // The notice is passed through the chat filter before it is displayed.
                notice.text = FilteringManager.CheckChat(info.notice);
                persons.text = info.Persons;
                contryIcon.spriteName = info.ContryIconName;
            }
        }

        public void SetPrefab(UIListNode item, int index)
        {
            item.Target.SetActive(true);
            ClanMemberItem itemData = item.Target.GetComponent<ClanMemberItem>();
            if (itemData != null)
            {
                itemData.UpdateUI(members[index], sortOrderType);
            }
        }
        #endregion

        #region ---------- 버튼 메서드 ----------

        /// <summary>
        /// 길드 관리 버튼
        /// (대결대기 중인 상태에서 호출되면 대결목록 업데이트 중에 UI가 변경되어 UI가 엉킬 수 있으므로 대결대기 취소 후 호출하도록 함)
        /// </summary>
        public void OnClickClanManageBTN()
        {
            // 클랜 대결 중이면 팝업 메시지를 띄워준다
            // QA2.0-12238 : 관리 버튼을 눌렀을 때 팝업의 값이 갱신이 되지 않아 이런 형태로 변경함!!!
            if (true == MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.clanClient.CancelFriendshipBattle(() => {OpenClanManagePopup();});
            }             
            else
            {
                OpenClanManagePopup();
            }
        }

        /// <summary>
        /// 길드 관리 팝업 열기
        /// </summary>
        private void OpenClanManagePopup()
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<ClanManagePopup>();
            popup.UpdateUI();
        }

        /// <summary>
        /// 유저 정보 팝업
        /// </summary>
        /// <param name="member"></param>
        public void GoClickMemberInfo(ClanMemberItem member)
        {
            AccountUI.PlayerInfoPopup.Show(member.info.userCode);
        }
        #endregion
    }
}
