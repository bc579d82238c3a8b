/*
 * Drives the clan search list and the list of clans the user has applied to, both fed from one
 * ClanListBuffer. The search UpdateUI overload refills the buffer from one page and wires
 * GetPrevList and GetNextList as the scroll view's paging callbacks. Their Proc handlers add pages
 * at the head or tail, re-mark pending requests and adjust the scroll. OnClickFindClan starts a
 * search, and the join type, tier and language filters are sent only once IsSearchOption has been
 * set by an option control. A press outside the option popup's colliders, caught through
 * UICamera.onPress, closes it again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using DraveLio;

namespace ClanUI
{
    public class ClanListPage : MonoBehaviour
	{
		[SerializeField]
		private UICustomScrollView scrollView;
		[SerializeField]
		private UICustomScrollView applicationScrollView;
		[SerializeField]
		private UIWidget clanListWidget;
		[SerializeField]
		private UIWidget applicationListWidget;
		
	    /// <summary>
	    /// Search filters are kept between requests so paging calls repeat the same query.
	    /// </summary>
	    string clanName					= string.Empty;
		string languageCode				= "GLOBAL";
		JoinEnum joinType				= JoinEnum.None;	
        public UIGrid pivot;		
		public UIInput findClanName;
		public GameObject searchOption_Popup;
		public GameObject joiningList_On;
		public LanguageItem languageItem;
		public UILabel  limitTierText;
		public UILabel	joinTypeText;
		public UILabel	joiningList_text;

        [SerializeField]
        UILabel EmptyJoinRequestListExplain;

        [SerializeField]
        Mission.MissionReward FirstJoinRewardIcon;

        [SerializeField]
        UILabel FirstJoinRewardText;

        [SerializeField]
        GameObject ReceivedFirstJoinReward;

		public List<BoxCollider2D> colliders = new List<BoxCollider2D>();

		/// <summary>
		/// Set by any option control; while false, OnClickFindClan sends a name-only search.
		/// </summary>
		bool isSearchOption = false;
		ClanListBuffer clans = new ClanListBuffer();
		int limitTier = 0;
		Language language;

		/// <summary>
		/// Passed to the buffer in Start, which sets its maximum to loadCount * loadDataSize, 3 *
		/// 50 = 150 with these defaults.
		/// </summary>
		public int loadCount = 3;
		public int loadDataSize = 50;

		public bool IsSearchOption
		{
			get { return isSearchOption; }
			private set { isSearchOption = value; }
		}

		// UI 초기화
		void Awake()
		{			
			findClanName.defaultText = StringTable.Get("CLAN_LIST_FIND_DEFAULT");
		}

		// 이벤트 초기화
		public void Start()
		{			
			this.languageItem.OnClickEvent += this.OnLanguageClick;
			clans.init(loadCount, loadDataSize);
			isDestroyed = false;

			this.joiningList_text.text = StringTable.Get("CLAN_BTN_LIST_MYJOIN");
		}

		void OnDestroy()
		{
            // The flag lets pending search callbacks return early, and removing the press handler
            // stops UICamera calling into this object.
            isDestroyed = true;
			UICamera.onPress -= this.OnFallbackPress;
		}

		// 가입 신청 목록 업데이트		
		public void UpdateUI(WWWResponse.ClanJoinReqView res, bool isReqestList = false)
		{
			// Only the application list is visible, and every listed clan gets the isReqestList
			// flag. The empty explanation appears when no clan is listed.
			this.clanListWidget.alpha = 0.0f;
			this.applicationListWidget.alpha = 1.0f;

			clans.Clear();
			clans.AddToHead(res.request_clan_list, 0);
			clans.SetAttemptClan(isReqestList);
			applicationScrollView.Init(clans.Count, SetPrefab);

            this.UpdateFirstJoinReward();

            if (clans.Count <= 0)
            {
                this.EmptyJoinRequestListExplain.gameObject.SetActive(true);
            }
        }
		// 클랜 리스트 업데이트
		public void UpdateUI(WWWResponse.ClanList res, int page)
		{
			this.clanListWidget.alpha = 1.0f;
			this.applicationListWidget.alpha = 0.0f;
            // This overload hides the empty-request explanation shown by the other one and marks
            // the clans in join_attempt_list as requested.
            this.EmptyJoinRequestListExplain.gameObject.SetActive(false);
            clans.Clear();
            clans.AddToHead(res.clan_list, page);
            clans.SetAttemptClan(res.join_attempt_list);


            scrollView.Init(clans.Count, SetPrefab, GetPrevList, GetNextList);

            UpdateFirstJoinReward();
		}

        void UpdateFirstJoinReward()
        {
            // The received mark starts hidden. It shows only when the mission or its group is in
            // the Receive state, or when the group mission info is the same object as the current
            // one; the object casts force a reference comparison.
            this.ReceivedFirstJoinReward.SetActive(false);

            var mission = MainSystem.mission.CurrentGuildJoinMission;
            if (mission == null)
            {
                return;
            }
            var missionInfo = mission.CurMissionInfo;

            if (missionInfo != null)
            {
                this.FirstJoinRewardIcon.UpdateUI(mission.CurMissionInfo);
                this.FirstJoinRewardText.text = MainSystem.mission.GetRewardText(missionInfo.REWARD_TYPE, missionInfo.REWARD_ID, missionInfo.REWARD_VALUE);

                if (mission.CurrentMissionState == Mission.MissionState.Receive || mission.CurrentGroupState == Mission.MissionState.Receive ||
                    (object)mission.CurGroupMissionInfo == (object)missionInfo)
                {
                    this.ReceivedFirstJoinReward.SetActive(true);
                }            
            }
        }

		// 이전 길드 정보 가져오기
		public void GetPrevList()
		{			
			// With StartPage at 1 or below no request is sent, and isLoading is cleared so the
			// scroll view is not left waiting.
			if (clans.StartPage <= 1)			
			{
				scrollView.isLoading = false;
				return;
			}

			int page = clans.StartPage - 1;

			languageCode = StringTable.GetLanguageCode(languageItem.Language);

            // Language.None is sent as the GLOBAL code instead of the code StringTable returns for
            // it.
            if (languageItem.Language == Language.None)
            {
                languageCode = "GLOBAL";
            }

			WWWHelper.ClanList(page, (int) joinType, this.clanName, this.limitTier, this.languageCode, GetPrevListProc);
		}

		bool isLastData = false;

		// 다음 길드 정보 가져오기
		public void GetNextList()
		{	
			// Once GetNextListProc sets isLastData, forward paging sends nothing until
			// OnClickFindClan resets it.
			if (isLastData)
			{
				scrollView.isLoading = false;
				return;
			}

			int page = clans.EndPage + 1;

			languageCode = StringTable.GetLanguageCode(languageItem.Language);

			if (languageItem.Language == Language.None)
			{
				languageCode = "GLOBAL";
			}
			WWWHelper.ClanList(page, (int) joinType, this.clanName, this.limitTier, this.languageCode, GetNextListProc);			
		}

		// 이전 길드 정보 리스트 가져오기 성공 시
		public bool GetPrevListProc(WWWResponse.ClanList res)
		{
			// isLoading is cleared before the success check so a failed page does not block later
			// paging.
			scrollView.isLoading = false;

			if (!WWWError.IsSuccess(res))
			{
				return MainSystem.clanClient.ShowErrorPopup(res);
			}

			bool isDeleted = clans.AddToHead(res.clan_list, res.page);
			clans.SetAttemptClan(res.join_attempt_list);
			if (isDeleted)
			{
				// When AddToHead dropped tail pages, the drag position is set to 0.33 before the
				// scroll view gets the new count.
				scrollView.SetDragAmount(0, 0.33f, false);
			}

            scrollView.AddItem(clans.Count, false);
            return true;
        }

		// 다음 길드 정보 리스트 가져오기 성공 시
		public bool GetNextListProc(WWWResponse.ClanList res)
		{            
			scrollView.isLoading = false;
			if (!WWWError.IsSuccess(res))
			{
				// Failure code -120 sets isLastData, which stops GetNextList from sending more
				// requests.
				if(res.resultCode == -120)
				{
					isLastData = true;
				}

				return MainSystem.clanClient.ShowErrorPopup(res);
			}

			// Pages go to the tail. If that pushed the oldest page out, the drag position is set
			// to 0.66 after AddItem.
			bool isDeleted = clans.AddToTail(res.clan_list, res.page);
			clans.SetAttemptClan(res.join_attempt_list);
            scrollView.AddItem(clans.Count, false);
            if (isDeleted)
			{
				scrollView.SetDragAmount(0, 0.66f, false);
			}
            return true;
        }

		// 데이터 정보
		public void SetPrefab(UIListNode item, int index)
		{
			item.Target.SetActive(true);
			ClanListItem prefab = item.Target.GetComponent<ClanListItem>();
			if (prefab == null)
			{
				return;
			}

			// Indexes past the buffer's count return null and leave the row unchanged.
			if(clans.GetClanData(index) != null)
			{
				prefab.UpdateUI(clans.GetClanData(index));
			}
		}

		// 길드 세부 정보페이지 이동 - 가입
		public void OnClickJoinBTN(ClanListItem item)
		{
			if(item == null)
			{
				return;
			}

			// The false or true flag tells the detail popup whether to offer join or cancel.
			ClanInfoPopup.Show(item.data.clanCode, false);
		}

		// 길드 세부 정보페이지 이동 - 가입 신청 취소
		public void OnClickJoinCancelBTN(ClanListItem item)
		{
            if (item == null)
			{
				return;
			}

			ClanInfoPopup.Show(item.data.clanCode, true);
		}


		bool isReqest = false;
		// 길드 찾기 버튼 동작
		public void OnClickFindClan()
		{
			// isReqest blocks a second search until the first callback runs, and both callbacks
			// clear it first.
			if(this.isReqest)
			{
				return;
			}
			this.isReqest = true;
			searchOption_Popup.SetActive(false);
			isLastData = false;
			this.clanName = findClanName.value;
			
			// Text equal to the input's default hint, ignoring case, counts as no name.
			String _name = StringTable.Get("CLAN_LIST_FIND_DEFAULT");
			if (this.clanName.Equals(_name, StringComparison.OrdinalIgnoreCase))
			{
				this.clanName = string.Empty;
			}

			// Without search options only the name is sent. The callback drops the result if the
			// page was destroyed or deactivated while waiting.
			if (!this.IsSearchOption)
			{				
				WWWHelper.ClanList(0, clanName, (res) =>
				{
					isReqest = false;
					if (this == null || gameObject == null)
					{
						return true;
					}
                    if (isDestroyed)
                    {
                        return true;
                    }
					if (!gameObject.activeSelf)
					{
						return true;
					}
					if (!WWWError.IsSuccess(res))
					{
						return MainSystem.clanClient.ShowErrorPopup(res);
					}

                    UpdateUI(res, res.page);

                    return true;
				});
				return;
			}

			this.languageCode = StringTable.GetLanguageCode(languageItem.Language);
			if(this.languageItem.Language == Language.None)
			{
				this.languageCode = "GLOBAL";
			}

			// A tier of 1 or less is sent as 0, matching what SetLimitTier shows as no limit.
			if(this.limitTier <= 1)
			{
				this.limitTier = 0;
			}
			
			WWWHelper.ClanList(0, (int)joinType, clanName, this.limitTier, this.languageCode, 
			(res) =>
			{
				isReqest = false;

				if(this == null)
				{
					return true;
				}

				if (!WWWError.IsSuccess(res))
				{
					return MainSystem.clanClient.ShowErrorPopup(res);
				}

				UpdateUI(res, 0);

                return true;
			});
		}
        bool isDestroyed = false;

		private void OnApplicationPause(bool _isPaused)
		{
			if ( _isPaused==true && this.scrollView != null )
			{
                scrollView.RestrictWithinBounds(true);
			}
		}

		public void SetJoinButtonLock(long clanCode, bool isReqest)
		{
			for(int i=0; i < clans.Count; ++i)
			{
				if(clans.GetClanData(i).clanCode == clanCode)
				{
					clans.GetClanData(i).isReqest = isReqest;
				}
			}

            scrollView.UpdateItem();
		}


		// 검색 옵션 토글
		public void OnClickSearchOption()
		{
			this.SetLimitTier();
			this.SetLanguage();
			this.SetJoinType();
			searchOption_Popup.SetActive(!searchOption_Popup.activeSelf );

			// Removing before adding keeps a single subscription however often the popup is
			// toggled, and none while it is closed.
			UICamera.onPress -= this.OnFallbackPress;
			if (searchOption_Popup.activeSelf)
			{
				UICamera.onPress += this.OnFallbackPress;
			}
		}
		
		public void SetJoinType()
		{
			// None is replaced by IMMEDIATE, so the first option shown is immediate join.
			if (joinType == JoinEnum.None)
			{
				joinType = JoinEnum.IMMEDIATE;
			}
			joinTypeText.text = ClanInfo.JoinType(joinType);
		}

		public void OnJoinPrevClick()
		{
			this.IsSearchOption = true;
			// Array.IndexOf returns -1 when joinType is not in joinList. From -1, Prev wraps to
			// the last entry and Next moves to the first.
			int index = Array.IndexOf(ClanInfo.joinList, joinType);
			if ((--index) < 0)
			{
				index = ClanInfo.joinList.Length - 1;
			}

			joinType = (JoinEnum)ClanInfo.joinList.GetValue(index);
			this.SetJoinType();
		}

		public void OnJoinNextClick()
		{
			this.IsSearchOption = true;
			int index = Array.IndexOf(ClanInfo.joinList, joinType);
			if ((++index) >= ClanInfo.joinList.Length)
			{
				index = 0;
			}

			joinType = (JoinEnum)ClanInfo.joinList.GetValue(index);
			this.SetJoinType();
		}		

		public void SetLimitTier()
		{
			if (limitTier <= 1)
			{
				this.limitTierText.text = StringTable.Get("CLAN_MENU_JOIN_LIMIT_NOT");
			}
			else
			{
                limitTierText.text = StringTable.GetTierName(this.limitTier);
			}			
		}

		public void OnTierPrevClick()
		{
			this.IsSearchOption = true;
			// Tiers cycle through 1 to GetMaxTierId. From 1 or 0, Prev drops to 0 or below and
			// wraps to the max, and Next past the max wraps to 1.
			if ((--this.limitTier) <= 0)
			{
				this.limitTier = GameBridge.GetMaxTierId();
			}

			this.SetLimitTier();
		}

		public void OnTierNextClick()
		{
			this.IsSearchOption = true;
			if ((++this.limitTier) > GameBridge.GetMaxTierId())
			{
				this.limitTier = 1;
			}

			this.SetLimitTier();
		}


		public void SetLanguage()
		{
			languageItem.Language = this.language;
			languageItem.UpdateUI();
		}

		public BoxCollider2D[] languageColliders;

		void OnLanguageClick(Language _language)
		{			
			var popup = MainSystem.ui.main.Popup.CreatePopup<LanguagePopup>();
			popup.OnSelectedEvent += this.OnLanguageSelected;
			popup.OnCancelClickEvent += this.OnClosedLanguagePopup;
			popup.UpdateUI(this.language);
			// OnFallbackPress checks these colliders so presses on the language popup do not close
			// the option popup; OnClosedLanguagePopup drops them on cancel.
			this.languageColliders = popup.GetColliders();
		}

		// 길드 생성 버튼 치면 길드 생성 화면
		public void OnCreateClick()
		{
			MainSystem.ui.main.Popup.CreatePopup<CreateClanPopup>().UpdateUI();
		}

		void OnLanguageSelected(Language _language)
		{			
			this.IsSearchOption = true;
			this.language = _language;
			this.SetLanguage();
		}
		public void ResetSearchOption()
		{			
			// Every filter goes back to its unset value and the three option labels are redrawn;
			// joinType comes back as IMMEDIATE through SetJoinType.
			this.IsSearchOption = false;
			this.clanName = string.Empty;
			this.languageCode = "GLOBAL";
			this.limitTier = 0;
			this.language = Language.None;
			this.joinType = JoinEnum.None;
			SetLimitTier();
			SetLanguage();
			SetJoinType();
		}

		void OnFallbackPress(GameObject _object, bool _isPressed)
		{
			// Only presses while the option popup is open matter. Presses on its own colliders or
			// the language popup's are ignored, and any other press toggles the popup shut through
			// OnClickSearchOption.
			if (!_isPressed || !searchOption_Popup.activeSelf)
			{
				return;
			}

			for (int i = 0; i < colliders.Count; ++i)
			{
				if (_object == colliders[i].gameObject)
				{
					return;
				}
			}

			if (this.languageColliders != null)
			{
				for (int i = 0; i < this.languageColliders.Length; ++i)
				{
					if (this.languageColliders[i] == null)
					{
						continue;
					}

					if (_object == this.languageColliders[i].gameObject)
					{
						return;
					}
				}
			}

			this.OnClickSearchOption();
		}

		void OnClosedLanguagePopup()
		{
			this.languageColliders = null;
		}
	}
}
