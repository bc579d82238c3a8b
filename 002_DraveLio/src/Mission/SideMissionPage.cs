/*
 * Side panel of the mission screen that shows one mission group: its title, reward, list of
 * mission items, the selected mission's description and progress, a remaining-time label and a
 * downloaded background. Show or UpdateUI stores the group and picks a default selection.
 * SelectMissionExplain then fills the detail area and UpdateMissionList fills the item list, and
 * both run again when the group or a mission icon is clicked. These methods read the selected
 * group, selected mission and mission type, so UpdateUI must run before any click handler. For
 * time-limited groups a coroutine counts down and raises one warning popup when time runs out.
 */
using Mission;
using TordeVia;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

namespace Mission
{
	public class SideMissionPage : MonoBehaviour
	{
		/// <summary>
		/// Looks up the live wrapper for the page's mission type; time-limited missions are found
		/// by the stored step, and any other type gives null. It supplies the per-mission progress
		/// shown in the Proceed state.
		/// </summary>
		MissionWrapper currentMision
		{
			get
			{
				if (missionType == MissionGroupType.DarkMission)
				{
					return MainSystem.mission.CurrentDarkMission;
				}
				else if (missionType == MissionGroupType.LightMission)
				{
					return MainSystem.mission.CurrentLightMission;
				}
				else if (missionType == MissionGroupType.TimeLimit)
				{
					return MainSystem.mission.StepToMissionWrapper( (int)missionType, curMissionGroupStep );
				}
				return null;
			}
		}

		#region InspectorField
		[SerializeField]
		UILabel episodeTitle; // 에피소드 이름

		[SerializeField]
		[FormerlySerializedAs( "missionRewards" )]
		MissionPageItem[] missionRewardList; // 미션 아이템 목록

		[SerializeField]
		MissionReward missionRewardPrefab; // 미션 보상 프리팹

		[SerializeField]
		MissionReward groupMissionReward; // 미션 그룹 보상
		[SerializeField]
		GameObject groupCompleteStamp; // 미션 그룹 클리어
		[SerializeField]
		UILabel groupTitle; // 미션 그룹 타이틀
		[SerializeField]
		GameObject groupSelectPoint; // 미션 그룹 선택 꼬취
		[SerializeField]
		GameObject groupOngoingPoint; // 미션 그룹 진행 꼬취

		[SerializeField]
		UILabel[] curMissionRewardName; // 미션 보상 이름
		[SerializeField]
		UILabel curMissionExplain; // 현재 미션 설명
		[SerializeField]
		UILabel curMissionPrecent; // 현재 미션과 미션 완료 조건
		[SerializeField]
		UILabel curMissionName; // 현재 미션 이름
		[SerializeField]
		MissionReward[] curMissionReward; // 미션 보상 목록

		/// <summary>
		/// Indexed by state in SelectMissionExplain: 0 locked, 1 in progress, 2 complete, 3
		/// received, so at least four entries are needed.
		/// </summary>
		[SerializeField]
		GameObject[] missionStateToggles;
		[SerializeField]
		GameObject missionState; // 받기 가능 여부 보상 UI
		[SerializeField]
		GameObject missionProgressToggle; // 진행 게이지
		[SerializeField]
		UISprite missionProgress;

		[SerializeField]
		UILabel remainTime; // 남은 시간

		[SerializeField]
		AtlasDownloader downloader; // 미션 배경 다운로더
		[SerializeField]
		UISprite background;  // 미션 배경

		[SerializeField]
		UITweener[] tweenerList;
		[SerializeField]
		GameObject tweenerPivot;
		#endregion
		#region ProtectedClassField
		// 미션 종류
		MissionGroupType missionType;

		// 미션 정보들
		MissionWrapper selectMissionGroup;
		/// <summary>
		/// The mission shown in the detail area; it may be the group mission, whose list id equals
		/// the wrapper's groupMissionCode.
		/// </summary>
		MissionInfoData selectMissionData;
		MissionInfoData selectMissionGroupData;

		/// <summary>
		/// Set only by the step overload of Show; it picks the wrapper for time-limited missions.
		/// </summary>
		int curMissionGroupStep;

		// 미션 보상 요청
		System.Action<MissionWrapper> reqestMissionReward;

		// 남은 시간 작동 코루틴
		Coroutine timerEnumerator;

		// 보낸 경고 메시지
		bool showWarning;
		#endregion

		#region UnityMethod
		/// <summary>
		/// Every item gets the reward prefab and reports clicks to OnClickMissionIcon; this runs
		/// once per page instance.
		/// </summary>
		void Awake()
		{
			// 미션 아이템 초기화
			for (int i = 0; i < missionRewardList.Length; i++)
			{
				missionRewardList[i].Initialize( missionRewardPrefab );
				missionRewardList[i].OnIconClickEvent += this.OnClickMissionIcon;
			}
		}
		#endregion

		#region PublicMethod
		// 미션 그룹 리턴
		public MissionWrapper GetSideData()
		{
			return selectMissionGroup;
		}

		//현재 단계값 받아오기
		public int GetTimeLimitStep()
		{
			return curMissionGroupStep;
		}

		// 선택된 미션 그룹의 타입 반환
		public MissionGroupType GetGroupType()
		{
			return missionType;
		}

		/// <summary>
		/// 사이드 페이지를 갱신합니다
		/// </summary>
		/// <param name="mission"> 미션 데이터 </param>
		/// <param name="_missionType"> 미션 종류 </param>
		/// <param name="_reqestMissionReward"> 보상 받기 버튼 클릭 이벤트 </param>
		public void Show( MissionWrapper mission, MissionGroupType _missionType, Action<MissionWrapper> _reqestMissionReward )
		{
			this.reqestMissionReward = _reqestMissionReward;
			UpdateUI( mission, _missionType );
		}

		/// <summary>
		/// 사이드 페이지를 갱신합니다
		/// </summary>
		/// <param name="step"> 미션 단계 </param>
		/// <param name="_missionType"> 미션 종류 </param>
		/// <param name="_reqestMissionReward"> 보상 받기 버튼 클릭 이벤트 </param>
		public void Show( int step, MissionGroupType _missionType, Action<MissionWrapper> _reqestMissionReward )
		{
			this.reqestMissionReward = _reqestMissionReward;
			// The step is stored before UpdateUI so currentMision can later find the same
			// time-limited wrapper.
			curMissionGroupStep = step;
			MissionWrapper mission = MainSystem.mission.StepToMissionWrapper( (int)_missionType, step );
			UpdateUI( mission, _missionType );
		}
		#endregion
		#region PrivateMethod
		private void LoadBackground()
		{
			// Downloads only when the group has both a resource URL and a resource name.
			if (selectMissionGroup != null
				 && selectMissionGroup.CurMissionGroup.RESOURCE_URL != string.Empty
				 && selectMissionGroup.CurMissionGroup.RESOURCE != string.Empty)
			{
				downloader.Download( background, selectMissionGroup.CurMissionGroup.RESOURCE_URL, selectMissionGroup.CurMissionGroup.RESOURCE );
			}
		}

		void OnDestroy()
		{
			// Stops the countdown through the current UI screen, and only when one exists.
			if (timerEnumerator != null && MainSystem.ui.current != null)
			{
				MainSystem.ui.current.StopCoroutine( timerEnumerator );
			}
		}
		#endregion

		#region PublicMethod
		/// <summary>
		/// 사이드 페이지를 갱신합니다
		/// </summary>
		/// <param name="mission"> 미션 데이터 </param>
		/// <param name="_missionType"> 미션 종류 </param>
		public void UpdateUI( MissionWrapper mission, MissionGroupType _missionType )
		{
			// mission must not be null, since its fields are read right away.
			selectMissionGroup = mission;
			selectMissionData = mission.CurMissionInfo;

			// 그룹 완료 상태라면
			if (selectMissionGroup.CurrentMissionState == MissionState.Receive)
			{
				// A group in the Receive state opens with its group mission selected instead of
				// the current one.
				selectMissionData = mission.CurGroupMissionInfo;
			}
			selectMissionGroupData = mission.CurGroupMissionInfo;
			missionType = _missionType;

			// 미션 에피소드 제목
			episodeTitle.text = mission.CurMissionGroup.Title;

			// 보상
			groupMissionReward.UpdateUI( mission.CurGroupMissionInfo, false );

			// 미션 설명
			SelectMissionExplain( selectMissionData );

			// 미션 리스트 UI 갱신
			UpdateMissionList( mission );

			// 3. 남은 시간
			if (timerEnumerator != null)
			{
				// Stops the previous countdown so showing the page again never leaves two timers
				// writing the label.
				StopCoroutine( timerEnumerator );
			}

			if (_missionType == MissionGroupType.TimeLimit)
			{
				// DisplayTime_End is cast to a LeftTimer; the countdown runs only for time-limited
				// groups, so other types leave the label as it was.
				timerEnumerator = StartCoroutine( TimerCoroutine( (LeftTimer)mission.DisplayTime_End, StringTable.Get( "MISSION_MSG_END" ) ) );
			}

			// A completed group replays the tweens from their start; otherwise they are stopped
			// and the pivot is put back to unit scale at the origin, so no half-played pose
			// remains.
			if (selectMissionGroup.CurrentGroupState == MissionState.Complete)
			{
				for (int i = 0; i < tweenerList.Length; i++)
				{
					tweenerList[i].ResetToBeginning();
					tweenerList[i].enabled = true;
				}
			}
			else
			{
				for (int i = 0; i < tweenerList.Length; i++)
				{
					tweenerList[i].enabled = false;
				}
				tweenerPivot.transform.localScale = Vector3.one;
				tweenerPivot.transform.localPosition = Vector3.zero;
				tweenerPivot.transform.SetLocalPositionX(0);
				tweenerPivot.transform.SetLocalPositionY(0);
				tweenerPivot.transform.SetLocalPositionZ(0);
			}

			// 배경 UI 갱신
			LoadBackground();
		}

		/// <summary>
		/// 미션의 남은시간을 체크한다
		/// </summary>
		/// <param name="_timer"> 남은시간 </param>
		/// <param name="timeOutMsg"> 남은시간이 없을 때 뜨는 메시지 </param>
		/// <param name="timeOutProc"> 메시지 표시시 호출할 콜백함수 </param>
		/// <returns> IEnumerator </returns>
		IEnumerator TimerCoroutine( LeftTimer _timer, string timeOutMsg, Action timeOutProc = null )
		{
			// Refreshes the label every 0.1 seconds and leaves the loop once the timer is complete
			// and no warning has been shown yet.
			while (true)
			{
				remainTime.text = _timer.LeftTimeText;

				if (_timer.IsComplete && !showWarning)
				{
					break;
				}

				yield return StartCoroutine( SWCoroutineManager.WaitForSeconds( 0.1f ) );
			}

			// Set before the popup, so later timers on this page keep updating the label without
			// showing the warning again.
			showWarning = true;

			DisableReceiveBTN( );

			// The optional timeOutProc is called from the OK popup's callback when one is given.
			MainSystem.ui.main.Popup.CreatePopup( AlertEnum.OK, timeOutMsg, false, () => {
				if (timeOutProc != null)
				{
					timeOutProc();
				}
			}, null, null, null );
		}

		public void DisableReceiveBTN()
		{
		}

		public void OnClickGroupIcon()
		{
			// Selects the group mission and redraws the detail area and the list, keeping the same
			// group.
			selectMissionData = selectMissionGroup.CurGroupMissionInfo;
			SelectMissionExplain( selectMissionData );
			UpdateMissionList( selectMissionGroup );
		}

		// 미션 선택
		public void OnClickMissionIcon( MissionPageItem item )
		{
			// 데이터 갱신
			selectMissionData = item.mission;

			// The list is redrawn after the detail area so the item highlight follows the new
			// selection.
			SelectMissionExplain( selectMissionData );
			// 그룹 UI 갱신
			UpdateMissionList( selectMissionGroup );
		}

		/// <summary>
		/// 선택된 미션의 설명 업데이트
		/// </summary>
		/// <param name="_selectMission"> 선택 미션 </param>
		public void SelectMissionExplain( MissionInfoData selectMission )
		{
			// A selection that is null or belongs to another group is replaced by the group's
			// current mission.
			if (selectMission == null || selectMission.MISSION_Group_ID != selectMissionGroup.CurMissionGroup.MISSION_Group_ID)
			{
				selectMission = selectMissionGroup.CurMissionInfo;

				// 그룹 완료 상태라면
				if (selectMissionGroup.CurrentMissionState == MissionState.Receive)
				{
					selectMissionData = selectMissionGroup.CurGroupMissionInfo;
				}
			}

			/// 현재 미션 내용
			// 받기 버튼을 눌렀을때. 안눌 렀을때
			if (selectMission.MISSION_List_ID == selectMissionGroup.groupMissionCode)
			{
				// For the group mission, both labels are formatted from string-table entries with
				// the group title.
				curMissionExplain.text = string.Format( StringTable.Get( "MISSION_TASK_DESC_GROUP" ), selectMissionGroup.CurMissionGroup.Title );
				curMissionName.text = string.Format( StringTable.Get( "MISSION_GROUP_REWARD_1" ), selectMissionGroup.CurMissionGroup.Title );
			}
			else
			{
				curMissionExplain.text = selectMission.Explain;
				curMissionName.text = selectMission.Title;
			}

			// 현재 보상
			for (int i = 0; i < curMissionReward.Length; i++)
			{
				// Every reward widget and reward-name label shows the same selected mission.
				curMissionReward[i].UpdateUI( selectMission, true );
			}

			// 보상 이름
			for (int i = 0; i < curMissionRewardName.Length; i++)
			{
				curMissionRewardName[i].text = MainSystem.mission.GetRewardText( selectMission.REWARD_TYPE, selectMission.REWARD_ID, selectMission.REWARD_VALUE, false );
			}

			// 진행상황 표시
			for (int i = 0; i < missionStateToggles.Length; i++)
			{
				// All state toggles and the gauge are hidden first, so only the branches below
				// turn one back on.
				missionStateToggles[i].SetActive( false );
			}
			missionState.SetActive( true );

			missionProgressToggle.SetActive( false );

			// 그룹 타이틀
			if (groupTitle != null)
			{
				groupTitle.text = string.Format( StringTable.Get( "MISSION_GROUP_COMPLETE" ), episodeTitle.text );

				MissionScene missionScene = MainSystem.ui.Get<MissionScene>();

				if (missionScene != null)
				{
					Color[] colorList = missionScene.GetMissionTitleColor();

					// Uses colour 0 while the group is below Complete and colour 1 from Complete
					// on; the colour list comes from the open mission scene.
					groupTitle.color = colorList[selectMissionGroup.CurrentGroupState < MissionState.Complete ? 0 : 1];
				}
			}

			groupCompleteStamp.SetActive( false );

			// A cleared or received group shows the stamp and the received toggle, whatever
			// mission is selected.
			if (selectMissionGroup.CurrentGroupState == MissionState.GroupClear || selectMissionGroup.CurrentGroupState == MissionState.Receive)
			{
				groupCompleteStamp.SetActive( true );
				missionStateToggles[3].SetActive( true );
			}
			else if (selectMissionGroup.CurrentMissionState == MissionState.None)
			{
				missionProgressToggle.SetActive( true );
				missionStateToggles[0].SetActive( true );

				// 미션 받기 가능
				if (selectMission.MISSION_List_ID == selectMissionGroup.groupMissionCode)
				{
					// Nothing has started yet, so progress reads zero over the group's mission
					// count for the group mission, e.g. "0 / 5", and over the mission's own target
					// otherwise.
					curMissionPrecent.text = string.Format( "{0} / {1}", 0, selectMissionGroup.MissionCount );
					missionProgress.fillAmount = 0;
				}
				else
				{
					curMissionPrecent.text = string.Format( "{0} / {1}", 0, selectMission.MISSION_Value );
					missionProgress.fillAmount = 0;
				}
			}
			else
			{
				// 선택된 미션의 상태
				MissionState curState = MissionState.None;

				// The selected mission's own state within the group.
				curState = selectMissionGroup.GetMissionStateToCode( selectMission.MISSION_List_ID );

				// 그룹 완료면
				if (selectMissionData.MISSION_List_ID == selectMissionGroup.groupMissionCode && selectMissionGroup.CurrentMissionState != MissionState.Receive)
				{
					curState = MissionState.None;
				}

				switch (curState)
				{
					// 보상 잠김
					case MissionState.None:

						missionProgressToggle.SetActive( true );
						missionStateToggles[0].SetActive( true );

						// 그룹 보상
						if (selectMission.MISSION_List_ID == selectMissionGroup.groupMissionCode)
						{
							// Group progress is the current step over the mission count, e.g. step
							// 2 of 5 shows "2 / 5" and fills 0.4.
							curMissionPrecent.text = string.Format( "{0} / {1}", selectMissionGroup.CurrentStep, selectMissionGroup.MissionCount );
							missionProgress.fillAmount = (float)selectMissionGroup.CurrentStep / (float)selectMissionGroup.MissionCount;
						}
						else
						{
							curMissionPrecent.text = string.Format( "{0} / {1}", 0, selectMission.MISSION_Value );
							missionProgress.fillAmount = 0;
						}
						break;

					// 보상 가능(진행중)
					case MissionState.Proceed:

						missionProgressToggle.SetActive( true );
						missionStateToggles[1].SetActive( true );

						// 그룹 보상
						if (selectMission.MISSION_List_ID == selectMissionGroup.groupMissionCode)
						{
							curMissionPrecent.text = string.Format( "{0} / {1}", selectMissionGroup.CurrentStep, selectMissionGroup.MissionCount );
							missionProgress.fillAmount = (float)selectMissionGroup.CurrentStep / (float)selectMissionGroup.MissionCount;
						}
						else
						{
							// Per-mission progress comes from the live wrapper for this page's
							// type, e.g. 3 of 10 shows "3 / 10" and fills 0.3.
							curMissionPrecent.text = string.Format( "{0} / {1}", currentMision.MissionProceed, selectMission.MISSION_Value );
							missionProgress.fillAmount = (float)currentMision.MissionProceed / (float)selectMission.MISSION_Value;
						}
						break;

					// 완
					case MissionState.Complete:

						// Complete and Receive show only their toggle; the gauge stays hidden.
						missionStateToggles[2].SetActive( true );
						break;

					// 보상 받음
					case MissionState.Receive:

						missionStateToggles[3].SetActive( true );
						break;
				}
			}
		}

		/// <summary>
		/// 보상 획득 버튼 이벤트
		/// <para> 보상 획득 요청의 이벤트로 넘긴다 </para>
		/// </summary>
		public void OnClickReceiveItem()
		{
			if (reqestMissionReward != null)
			{
				// Passes the whole selected group, not the selected mission, to the handler given
				// to Show.
				reqestMissionReward( selectMissionGroup );
			}
		}

		/// <summary>
		/// 미션 UI 목록 갱신
		/// </summary>
		/// <param name="_mission"> 미션 데이터 </param>
		public void UpdateMissionList( MissionWrapper mission )
		{
			// 선택 꼬리표
			if (groupSelectPoint != null)
			{
				// The selection pointer marks the group entry only while the group mission is
				// selected.
				groupSelectPoint.SetActive( selectMissionData.MISSION_List_ID == mission.groupMissionCode );
			}

			if (groupOngoingPoint != null)
			{
				groupOngoingPoint.SetActive( mission.CurrentGroupState == MissionState.Complete );
			}

			// A cleared or received group draws every item as received; a group whose current
			// mission is None draws every item as locked.
			if (mission.CurrentGroupState == MissionState.GroupClear || mission.CurrentGroupState == MissionState.Receive)
			{
				for (int i = 0; i < mission.MissionCount; i++)
				{
					// Labels read "group step + 1 - item + 1", e.g. step 0 and the third item give
					// "1 - 3".
					string missionListName = string.Format( "{0} - {1}", MainSystem.mission.GetMissionGroupStep( mission ) + 1, i + 1 );
					MissionInfoData misssionInfo = mission.GetMissionInfo( i );

					missionRewardList[i].UpdateUI( misssionInfo, MissionState.Receive, missionListName, selectMissionData.MISSION_List_ID );
				}
			}
			else if (mission.CurrentMissionState == MissionState.None)
			{
				for (int i = 0; i < mission.MissionCount; i++)
				{
					string missionListName = string.Format( "{0} - {1}", MainSystem.mission.GetMissionGroupStep( mission ) + 1, i + 1 );
					MissionInfoData misssionInfo = mission.GetMissionInfo( i );

					missionRewardList[i].UpdateUI( misssionInfo, MissionState.None, missionListName, selectMissionData.MISSION_List_ID );
				}
			}
			else
			{
				for (int i = 0; i < mission.MissionCount; i++)
				{
					MissionInfoData misssionInfo = mission.GetMissionInfo( i );

					string missionListName = string.Format( "{0} - {1}", MainSystem.mission.GetMissionGroupStep( mission ) + 1, i + 1 );

					// Only this branch skips missions beyond the item slots; the other two
					// branches expect at least MissionCount items.
					if (i < missionRewardList.Length)
					{
						// Items are drawn relative to CurrentStep: the current one takes the live
						// state (the group's state if it is the group mission), later ones are
						// locked and earlier ones received.
						if (mission.CurrentStep == i)
						{
							if (misssionInfo.MISSION_List_ID == mission.groupMissionCode)
							{
								missionRewardList[i].UpdateUI( misssionInfo, mission.CurrentGroupState, missionListName, selectMissionData.MISSION_List_ID );
							}
							else
							{
								missionRewardList[i].UpdateUI( misssionInfo, selectMissionGroup.CurrentMissionState, missionListName, selectMissionData.MISSION_List_ID );
							}
						}
						else if (mission.CurrentStep < i)
						{
							missionRewardList[i].UpdateUI( misssionInfo, MissionState.None, missionListName, selectMissionData.MISSION_List_ID );
						}
						else
						{
							missionRewardList[i].UpdateUI( misssionInfo, MissionState.Receive, missionListName, selectMissionData.MISSION_List_ID );
						}
					}
				}
			}
		}
		#endregion
	}
}
