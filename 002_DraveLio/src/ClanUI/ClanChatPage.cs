/*
 * Drives the clan chat panel. The chat list mirrors MainSystem.user.clanData.chatHistory, either
 * rebuilt whole or changed one entry at a time. Typed text is byte-clamped, passed through the
 * chat filter, URL-encoded and then sent through the clan client. The page also manages the
 * emoticon popup, the connected-member list and the friendship-battle button. SetConnectMember
 * fills the shared members list, and SetPrefab reads it when connectedScroll asks for rows. Press
 * handlers on UICamera.onPress are added only while a popup is open and are removed when it closes
 * or the page is destroyed.
 */
using DG.Tweening;
using DraveLio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Util;

namespace ClanUI
{

    //길드 채팅
    public class ClanChatPage : MonoBehaviour
    {
        /// <summary>
        /// Its selection sets the scroll view's filter mode through OnChatFilterSelected, and
        /// SetNavigationBTN reads that mode back.
        /// </summary>
        [SerializeField] DropdownItem filterDropdown;
        
        public UIChatScrollView scrollView;
        public UIInput input;

        /// <summary>
        /// 대전 생성 버튼
        /// </summary>
        public GameObject createBattleRoomBtn;

        [Header("네비게이션 버튼")]
        public NavBtn[] navBtn;

        public UITable[] tables;

        [Header("이모티콘")]
        public GameObject emoticonPopup;
        public EmotionBtn emoticonPrefab;
        public UIGrid emoticonPivot;
        public UISprite emoticonPopupBG;

        /// <summary>
        /// Handle of the running checkPlayableBattle loop, kept so OnEnable can stop it before
        /// starting a new one.
        /// </summary>
        Coroutine checkPlayableCoroutine;

        /// <summary>
        /// Tracks both whether the emoticon popup is visible and whether OnFallbackPress is
        /// currently subscribed to UICamera.onPress.
        /// </summary>
        bool isOpenEmotionPopup = false;
        /// <summary>
        /// Clan the chat was last shown for; starts at 0, and a different ClanId seen in SetActive
        /// clears the view.
        /// </summary>
        long currentClanID = 0;

        [Header("접속길드원")]
        public UILabel connectedCount;
        public UICustomScrollView connectedScroll;

        /// <summary>
        /// Byte limit, not character limit, passed to StringTable.ClampByteCountProc before a
        /// message is filtered and sent.
        /// </summary>
        public int MaximumSendByte = 200;

        int nextIndex = 0;
        int prevIndex = 0;
        
        [SerializeField] MyFriendShipState myFriendShipState;

        /// <summary>
        /// Sorted snapshot rebuilt by SetConnectMember; connectedScroll takes its row count from it
        /// and SetPrefab indexes into it, so the two must stay in step.
        /// </summary>
        List<ClanMemberInfo> members = new List<ClanMemberInfo>();
        /// <summary>
        /// Starts true, so the list is filled on every SetConnectMember until the user first closes
        /// it; also decides whether OnDestroy unsubscribes OnFallbackPressMember.
        /// </summary>
        bool isOpenMemberList = true;
        /// <summary>
        /// Presses on these objects are ignored by OnFallbackPressMember, so clicks inside the list
        /// do not close it.
        /// </summary>
        public BoxCollider2D[] memberListColliders;
        public GameObject memberList;
        private void Awake()
        {
            input.defaultText = StringTable.Get("CLAN_CHAT_DEFAULT_MSG");
            // Runs for every typed character, letting OnInputValidate drop surrogate characters.
            input.onValidate = new UIInput.OnValidate(OnInputValidate);
        }

        /// <summary>
        /// Each time the page is shown, the 30-second retry loop is started when the last PvP
        /// connect failed, since hiding the page stops it; any running loop is stopped first so
        /// two never poll at once.
        /// </summary>
        private void OnEnable()
        {
            if (MainSystem.gameStartInfo.failRetryConnectPvPServer)
            {
                if(checkPlayableCoroutine != null)
                {
                    StopCoroutine(checkPlayableCoroutine);
                    checkPlayableCoroutine = null; 
                }

                checkPlayableCoroutine = StartCoroutine(checkPlayableBattle());
            }
        }

        void Start()
        {
            // Start runs once per component, so the emoticon buttons are instantiated only once.
            InitEmoticonBTN();            

            // 히스토리(네비게이션) 
            scrollView.SetNavigation = new UIChatScrollView.SetNavigationDelegate(SetNavigationBTN);
            // Lets the scroll view ask this page to refresh the player's own friendship-battle
            // banner.
            scrollView.CheckFriendShipState = new UIChatScrollView.CheckFriendShipStateDelegate(CheckMyFriendShipState);
            // Picks the first option when nothing is selected; this happens before
            // OnChatFilterSelected is attached below.
            if (filterDropdown.Selected == null && filterDropdown.OptionList.Count > 0)
            {
                filterDropdown.OptionList[0].Select();
            }

            // Removing before adding keeps exactly one subscription of this handler.
            filterDropdown.OnOptionSelectedEvent -= OnChatFilterSelected;
            filterDropdown.OnOptionSelectedEvent += OnChatFilterSelected;

            // Keeps the create-battle button in step with the GUILD_FRIENDSHIP switch; the
            // matching removal is in OnDestroy.
            MainSystem.contents.AddCallBack(MANAGED_CONTENTS.GUILD_FRIENDSHIP, OnGuildFriendshipOnOffChanged);
        }

        /// <summary>
        /// Fetches clan details only when the user data is flagged stale, then applies the reply in
        /// order: master change, stored clan data, donation info, donation alarm, then the member
        /// list. The callback returns true for handled replies; a failed reply returns whatever
        /// ShowErrorPopup returns.
        /// </summary>
        public void UpdateClanInfo()
        {
            // 변경 플래그가 없으면 갱신하지 않는다.
            if (MainSystem.user.NeedToUpdateData == false)
                return;

            // 길드 갱신
            WWWHelper.ClanInfoDetail(MainSystem.user.ClanId, (WWWResponse.ClanInfoDetail res) =>
            {
                // 안전장치 - 오브젝트가 닫혀있으면 돌아간다.
                if (this == null)
                    return true;

                if (WWWError.IsSuccess(res) == false)
                    return MainSystem.clanClient.ShowErrorPopup(res);

                // 길드 미가입
                if (MainSystem.user.ClanId == 0)
                    return true;

                //길드 마스터 위임
                if (res.master_modify_result.master_modify_flag == WWWResponse.ClanMasterModifyResult.ModifyFlag.UP)
                {
                    // A master hand-over promotes the next master to Leader and demotes the
                    // previous one to Staff, each only if that member is found locally.
                    ClanMemberInfo curMaster = MainSystem.user.GetClanMemberInfo(res.master_modify_result.next_master_usn);
                    ClanMemberInfo oldMaster = MainSystem.user.GetClanMemberInfo(res.master_modify_result.prev_master_usn);
                    if (curMaster != null)
                        curMaster.grade = MemberStatus.Leader;
                    if (oldMaster != null)
                        oldMaster.grade = MemberStatus.Staff;
                }

                // 정보 갱신
                MainSystem.user.SetClanData(res.clan_info.clan_no, res.clan_info, res.member_list, res.clan_mission_yearweek);
                MainSystem.user.clanData.donationInfo.Set(res.donation_info);
                MainSystem.alarm.CheckClanDonationCooltimeNews();

                SetConnectMember();

                return true;
            });
        }

        /// <summary>
        /// Hidden by default; shown only while the user is in a friendship battle and the clan
        /// data's own-battle display flag is off.
        /// </summary>
        public void CheckMyFriendShipState()
        {
            myFriendShipState.gameObject.SetActive(false);
            if (MainSystem.user.EnterFriendshipBattle && !MainSystem.user.clanData.isShowMyFriendshipBattle)
            {
                myFriendShipState.gameObject.SetActive(true);
                myFriendShipState.UpdateUI(MainSystem.user.clanData.waitBattleInfo);
            }
        }

        // 길드채팅 해당 탭 열릴때마다 키는 함수
        public void SetActive(bool isActive)
        {
            // Activation happens first, so OnEnable (and any retry loop) runs before the clan
            // check below.
            gameObject.SetActive(isActive);

            if(isActive)
            {
                // Joining another clan, for example going from clan 5 to clan 7, hides the old
                // clan's messages and rebuilds the member list.
                if(currentClanID != MainSystem.user.ClanId)
                {
                    currentClanID = MainSystem.user.ClanId;
                    ResetUI();
                }
            }
        }

        private void OnDisable()
        {
            // 대기중인 코루틴을 해제 한다.
            TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
        }

        //이모티콘
        public void InitEmoticonBTN()
        {
            // Each emoticon index gets its own instantiated button, parented under the grid at the
            // origin with unit scale.
            int emoticonCount = GameBridge.GetEmotionCount();
            for (int i = 0; i < emoticonCount; i++)
            {
                EmotionBtn emoticonBTN = ResourceManager.Instantiate<EmotionBtn>(emoticonPrefab);
                emoticonBTN.transform.parent = emoticonPivot.transform;
                emoticonBTN.transform.localPosition = Vector3.zero;
                emoticonBTN.transform.localScale = Vector3.one;
                emoticonBTN.UpdateUI(i);
                emoticonBTN.gameObject.SetActive(true);
            }

            emoticonPivot.maxPerLine = 2;
            emoticonPivot.Reposition();

            // The background is sized for two rows: with 10 emoticons and an 80-wide cell it is 5
            // cells, or 400, wide and 2 cells high.
            int emoticonPagingCount = emoticonCount / 2;
            emoticonPopupBG.width = (int)(emoticonPivot.cellWidth * emoticonPagingCount);
            emoticonPopupBG.height = (int)(emoticonPivot.cellHeight * 2);
        }

        public void ResetUI()
        {
            // Clears the shown messages without reloading history, then refreshes the member list.
            scrollView.HideAll();

            SetConnectMember();
        }
        public void UpdateUI()
        {
            // Full rebuild from chatHistory, also recording the clan it was built for.
            currentClanID = MainSystem.user.ClanId;
            scrollView.Init(MainSystem.user.clanData.chatHistory);
            SetConnectMember();

            createBattleRoomBtn.SetActive(IsFriendshipBattleEnabled());
        }

        public void AddChat()
        {
            // Shows only the newest entry, so the message must already be appended to chatHistory;
            // an empty history would index -1.
            var history = MainSystem.user.clanData.chatHistory;
            scrollView.AddItem(history[history.Count - 1]);
            scrollView.UpdateItem();

            SetConnectMember();

            createBattleRoomBtn.SetActive(IsFriendshipBattleEnabled());
        }

        public void RemoveChat(ClanChatInfo first)
        {
            // A null entry is ignored, and the view is left unchanged.
            if (first != null)
            {
                scrollView.RemoveItem(first);
                scrollView.UpdateItem();

                SetConnectMember();

                createBattleRoomBtn.SetActive(IsFriendshipBattleEnabled());
            }
        }

        public void UpdateChat()
        {
            scrollView.UpdateItem();
            SetConnectMember();
            createBattleRoomBtn.SetActive(IsFriendshipBattleEnabled());
        }

        /// <summary>
        /// True only when the user is not already in a friendship battle and the GUILD_FRIENDSHIP
        /// content is switched on.
        /// </summary>
        bool IsFriendshipBattleEnabled()
        {
            return MainSystem.user.EnterFriendshipBattle == false
                   && MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD_FRIENDSHIP);
        }
        public void SetConnectMember()
        {
            // Shows connected over total members, for example "3 / 20".
            connectedCount.text = $"{MainSystem.user.ConnectedCount} / {MainSystem.user.clanData.clanMembers.Count}";

            members.Clear();
            var memberInfos = MainSystem.user.clanData.clanMembers;
            for (int i = 0; i < memberInfos.Count; i++)
            {
                // A member counts as in game when listed as a general battle member or when any
                // clan battle entry matches their user code and is in game state.
                if (MainSystem.user.GetGeneralBattleMemberByUsn(memberInfos[i].userCode) != null)
                    memberInfos[i].isGame = true;
                else
                    memberInfos[i].isGame = false;

                var battleLists = MainSystem.user.clanData.clanBattleList;
                for (int j = 0; j < battleLists.Count; ++j)
                {
                    if (battleLists[j].IsEqual(memberInfos[i].userCode) && battleLists[j].IsGameState())
                    {
                        memberInfos[i].isGame = true;
                    }
                }

                members.Add(memberInfos[i]);
            }

            //제일 상단에 본인 배치.
            members.Sort((ClanMemberInfo _a, ClanMemberInfo _b) =>
            {
                int result = 0;
                result = (_b.userCode == MainSystem.user.Usn).CompareTo(_a.userCode == MainSystem.user.Usn);

                if (result == 0)
                {
                    result = _b.isConnected.CompareTo(_a.isConnected);
                }

                if (result == 0)
                {
                    result = _b.lastAccessTime.CompareTo(_a.lastAccessTime);
                }

                return result;
            });

            // Rows are rebuilt only while in a clan and while the list is open; OnClickMemberList
            // rebuilds when it is reopened.
            if (MainSystem.user.ClanId != 0
                && isOpenMemberList == true)
            {
                connectedScroll.Init(members.Count, SetPrefab);
            }
        }    

        /// <summary>
        /// Row callback for connectedScroll: index is a position in the sorted members list.
        /// </summary>
        public void SetPrefab(UIListNode item, int index)
        {            
            item.Target.SetActive(true);
            ClanConnecterItem connecterItem = item.Target.GetComponent<ClanConnecterItem>();
            if (connecterItem != null)
            {                
                connecterItem.UpdateUI(members[index]);
            }
        }



        /// <summary>
        /// Every 30 seconds asks the server for game info while the PvP retry flag is set. An empty
        /// gameinfo in a successful reply clears the flag and refreshes the page, so the loop ends
        /// on its next check. A failed request returns false and the loop keeps polling.
        /// </summary>
        IEnumerator checkPlayableBattle()
        {
            while (MainSystem.gameStartInfo.failRetryConnectPvPServer)
            {
                yield return new WaitForSeconds(30);
                WWWHelper.GetGameInfo((WWWResponse.GetGameInfo _response) =>
                {
                    if (WWWError.IsSuccess(_response))
                    {
                        if (string.IsNullOrEmpty(_response.gameinfo))
                        {
                            MainSystem.gameStartInfo.failRetryConnectPvPServer = false;
                            UpdateUI();
                        }
                        return true;
                    }
                    return false;
                });
            }
        }

        public void OnSubmitMessage()
        {
            if(input.value != null)
            {
                // Clamps to MaximumSendByte first; newlines then become spaces before filtering,
                // and the filtered text is URL-encoded just before sending.
                string str = StringTable.ClampByteCountProc(input.value, MaximumSendByte);

                FilteringManager.CheckChat(this, str.Replace('\n', ' '), (string _output)=>
                {
                    MainSystem.clanClient.SendChat(WWWHelper.UrlEncode(_output));
                });
                // The field is cleared at once, without waiting for the filter callback.
                input.value = string.Empty;
            }
        }

        void OnChatFilterSelected(DropdownOptionItem option)
        {
            // Expects every option to be a ClanChatFilterItem whose Value maps onto
            // ChatMessageFilter.
            scrollView.SetFilterMode((ChatMessageFilter)(option as ClanChatFilterItem).Value);
            scrollView.UpdateItem();
        }

        char OnInputValidate(string text, int charIndex, char addedChar)
        {
            // 서로게이트 문자는 입력에서 제거한다.
            switch (char.GetUnicodeCategory(addedChar))
            {
                case System.Globalization.UnicodeCategory.Surrogate:
                    // Under NGUI's UIInput, returning '\0' from onValidate keeps the character out
                    // of the field.
                    return '\0';
            }
            return addedChar;
        }

        public void OpenEmoticonPopup()
        {
            // Toggles the popup; the handler is always removed first and re-added only when
            // opening, so it is never attached twice.
            isOpenEmotionPopup = !isOpenEmotionPopup;
            emoticonPopup.SetActive(isOpenEmotionPopup);

            UICamera.onPress -= OnFallbackPress;

            if(isOpenEmotionPopup)
            {
                UICamera.onPress += OnFallbackPress;
            }
        }

        public void OnClickEmotion(EmotionListData info)
        {
            MainSystem.clanClient.SendEmoticon(info.SERVER_EMO_ID);
            // Sending an emoticon also closes the popup and drops the outside-press handler.
            isOpenEmotionPopup = false;
            emoticonPopup.SetActive(isOpenEmotionPopup);
            UICamera.onPress -= OnFallbackPress;
        }

        void OnFallbackPress(GameObject _object, bool _isPressed)
        {
            if(gameObject != null)
            {
                // Any press while open, except one on the emoticon button background, closes the
                // popup by toggling it.
                if (_object.name != "Emoticon_Btn_BG (Sprite)" &&
                    _isPressed &&
                    isOpenEmotionPopup)
                {
                    OpenEmoticonPopup();
                }
            }
        }

        public void OnDestroy()
        {
            // Unsubscribes any handler still attached so UICamera.onPress holds no reference to a
            // destroyed page.
            if (isOpenEmotionPopup == true)
                UICamera.onPress -= OnFallbackPress;

            if(isOpenMemberList == true)
                UICamera.onPress -= OnFallbackPressMember;

            if (MainSystem.contents != null)
            {
                MainSystem.contents.RemoveCallBack(MANAGED_CONTENTS.GUILD_FRIENDSHIP, OnGuildFriendshipOnOffChanged);
            }
        }

        public void OnClickMemberList()
        {
            // Opening attaches the outside-press handler and rebuilds rows from the current
            // members snapshot; closing only hides the list.
            isOpenMemberList = !isOpenMemberList;

            UICamera.onPress -= OnFallbackPressMember;
            memberList.SetActive(isOpenMemberList);

            if(isOpenMemberList == true)
            {
                UICamera.onPress += OnFallbackPressMember;
                connectedScroll.Init(members.Count, SetPrefab);
            }
        }

        public void OnClickCreateFriendshipGame()
        {
            // Checks run in order: locked content shows a toast; only a user not already in a
            // friendship battle goes on; a pending PvP retry shows a cancel toast instead of the
            // create popup.
            if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD_FRIENDSHIP))
            {
                MainSystem.ui.main.Popup.CreateToast("MSG_LOCKED_2");
                return;
            }

            if (MainSystem.user.EnterFriendshipBattle == false)
            {
                if (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
                {
                    MainSystem.ui.main.Popup.CreateToast("MATCH_MSG_CANCEL_4");
                    return;
                }

                MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>().UpdateUI();
            }
        }

        /// <summary>
        /// Does nothing while a battle-list request is in flight; otherwise asks for confirmation,
        /// sends the cancel, then runs the optional callback.
        /// </summary>
        public static void CancelFriendshipBattle(System.Action func = null)
        {
            if (MainSystem.clanClient.IsRequestingBattleList())
            {
                return;
            }

            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "CLAN_MSG_CHAT_BATTLE_WAITGUIDE", true, () =>
            {
                MainSystem.clanClient.SendCancelBattle();
                func?.Invoke();
            });
        }

        void OnFallbackPressMember(GameObject _object, bool _isPressed)
        {
            // Reacts only to press-down while the list is open; presses on any listed collider are
            // ignored, and any other press closes the list.
            if(gameObject == null ||
               _isPressed == false ||
               isOpenMemberList == false)
            {
                return;
            }

            for(int idx = 0; idx < memberListColliders.Length; ++idx)
            {
                if(memberListColliders[idx].gameObject == _object)
                {
                    return;
                }
            }

            OnClickMemberList();
        }

        public void SetNavigationBTN(List<NavBtn.Param> paramList)
        {
            // The Chat and Replay filters disable every nav button. A non-null paramList then
            // updates them again, so both branches can run in one call.
            if(scrollView.CurrentFilter == ChatMessageFilter.Chat ||
               scrollView.CurrentFilter == ChatMessageFilter.Replay)
            {
                for(int idx = 0; idx < navBtn.Length; ++idx)
                {
                    navBtn[idx].Disable();
                }

                for(int idx = 0; idx < tables.Length; ++idx)
                {
                    tables[idx].Reposition();
                }                
            }

            //길드 채팅에서 넘어온 경우
            if(paramList != null)
            {
                for(int idx = 0; idx < navBtn.Length; ++idx)
                {
                    navBtn[idx].UpdateButton(paramList);
                }

                for(int idx = 0; idx < tables.Length; ++idx)
                {
                    tables[idx].Reposition();
                }                
            }
        }

        public void OnGuildFriendshipOnOffChanged(MANAGED_CONTENTS _type, bool _isActive)
        {
            // Re-evaluates the button whenever the GUILD_FRIENDSHIP content is switched, ignoring
            // the passed state in favour of the current one.
            createBattleRoomBtn.SetActive(IsFriendshipBattleEnabled());
        }
    }
}
