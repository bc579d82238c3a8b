/*
 * Tracks one mission group's progress: the ordered mission codes in the group, the current step
 * and code, progress against the current mission's target, and separate states for the current
 * mission and the group's final reward. A wrapper is built from group table data, which walks the
 * chain of next-mission links. Init builds it instead from a login record or a group/info pair,
 * and these hold only one code. Synchronize then applies server records, mapping codes to steps
 * through the code list and queuing mission messages when progress changes. SetLinkedMission links
 * the wrappers of consecutive groups in both directions.
 */
#region
using System;
using System.Collections.Generic;
#endregion

namespace Mission
{
  public class MissionWrapper
  {
    public int GroupCode
    {
      get;
      private set;
    }

    public int MissionCode
    {
      get;
      private set;
    }

    public MissionGroupType MissionGroupType
    {
      get;
      private set;
    }

    public int MissionCount
    {
      get;
      private set;
    }

    public int CurrentStep
    {
      get;
      private set;
    }

    public MissionState CurrentMissionState
    {
      get;
      set;
    }

    public MissionState CurrentGroupState
    {
      get;
      set;
    }

    public int MissionProceed
    {
      get;
      private set;
    }

    public int MissionMaximum
    {
      get;
      private set;
    }

    public MissionWrapper NextMissionGroup
    {
      get;
      private set;
    }

    public MissionWrapper PrevMissionGroup
    {
      get;
      private set;
    }

    public MissionGroupData CurMissionGroup
    {
      get
      {
        return GameBridge.GetMissionGroupData(this.GroupCode);
      }
    }

    public MissionInfoData CurGroupMissionInfo
    {
      get
      {
        return GameBridge.GetMissionInfoData(groupMissionCode);
      }
    }

    public MissionInfoData CurMissionInfo
    {
      get
      {
        return GameBridge.GetMissionInfoData(this.MissionCode);
      }
    }

    public List<int> containMissionCode = new List<int>();
    public int groupMissionCode;
    private int firstMissionCode;
    public int[] PickCardList;
    public int PickCardListCount;
    public int PickCardListGold;
    public int PickCardListCash;
    public bool gainGroupReward;
    public bool isReserve;
    /// <summary>
    /// Epoch reference that the DisplayTime properties use to turn table dates into Unix-style
    /// seconds.
    /// </summary>
    private DateTime _19700101 = new DateTime(1970, 1, 1);

    /// <summary>
    /// Seconds from 1970-01-01 to the group's display end, e.g. a DISPLAY_END of 1970-01-02 00:00
    /// gives 86400. The group table row is fetched again on each read.
    /// </summary>
    public long DisplayTime_End
    {
      get
      {
        return Convert.ToInt64((CurMissionGroup.DISPLAY_END - _19700101).TotalSeconds);
      }
    }
    public long DisplayTime_Start
    {
      get
      {
        return Convert.ToInt64((CurMissionGroup.DISPLAY_START - _19700101).TotalSeconds);
      }
    }

    /// <summary>
    /// Empty wrapper: every code, count and link is zeroed, all states are None, and
    /// containMissionCode starts empty.
    /// </summary>
    public MissionWrapper()
    {
      GroupCode = 0;
      MissionCode = 0;
      firstMissionCode = 0;
      CurrentStep = 0;
      MissionCount = 0;
      MissionProceed = 0;
      MissionMaximum = 0;

      this.MissionGroupType = MissionGroupType.None;
      CurrentGroupState = MissionState.None;
      CurrentMissionState = MissionState.None;

      NextMissionGroup = null;
      PrevMissionGroup = null;
    }

    public MissionWrapper(MissionGroupData groupData)
    {
      GroupCode = groupData.MISSION_Group_ID;
      MissionCode = firstMissionCode = groupData.MISSION_START_ID;

      groupMissionCode = GameBridge.GetGroupMissionID(groupData.MISSION_Group_ID);

      CurrentStep = 0;
      MissionGroupType = (MissionGroupType)groupData.MISSION_GROUP_Type;

      int missionCode = firstMissionCode;


      // Follows Next_MISSION_ID links from the start mission. It stops at code 0, at a code with
      // no table entry, or at the first mission whose MISSION_REWARD_TYPE is non-zero, and that
      // mission is not added. E.g. 101 → 102 → 103 with 103 rewarding gives [101, 102] and
      // MissionCount 2.
      while (missionCode != 0)
      {
        var missionInfo = GameBridge.GetMissionInfoData(missionCode);


        if (null == missionInfo)
        {
          break;
        }
        if (missionInfo.MISSION_REWARD_TYPE != 0)
        {
          break;
        }

        containMissionCode.Add(missionInfo.MISSION_List_ID);
        missionCode = missionInfo.Next_MISSION_ID;
      }

      MissionCount = containMissionCode.Count;
      var missionInfoData = GameBridge.GetMissionInfoData(firstMissionCode);

      // Progress and states are set only when the first mission has table data; otherwise they
      // keep their default values.
      if (null != missionInfoData)
      {
        MissionProceed = 0;
        MissionMaximum = missionInfoData.MISSION_Value;

        CurrentMissionState = MissionState.Proceed;
        CurrentGroupState = MissionState.None;
      }

    }

    public MissionInfoData GetMissionInfo(int idx)
    {
      return GameBridge.GetMissionInfoData(StepToMissionCode(idx));
    }

    /// <summary>
    /// Returns 0 or 1 so callers can sum over wrappers. Once the current mission is in Receive, the
    /// group's final state is counted instead.
    /// </summary>
    public int GetMissionStateCount(MissionState state)
    {
      if (CurrentMissionState == MissionState.Receive)
      {
        return CurrentGroupState == state ? 1 : 0;
      }

      return CurrentMissionState == state ? 1 : 0;
    }
    #region 각종 Init
    /// <summary>
    /// Unlike the table constructor, this adds only the login mission's code, so a fresh wrapper
    /// gets MissionCount 1 when the code has table data and 0 otherwise. Each call appends to the
    /// list without clearing it.
    /// </summary>
    public void Init(WWWResponse.Login.Mission _data)
    {
      GroupCode = _data.group_id;
      MissionCode = firstMissionCode = _data.mission_id;

      // 마지막 미션스탭은 groupMissionID 입니다.
      groupMissionCode = GameBridge.GetGroupMissionID(_data.group_id);

      CurrentStep = 0;
      MissionGroupType = (MissionGroupType)_data.group_type;

      var missionInfo = GameBridge.GetMissionInfoData(_data.mission_id);

      if (null != missionInfo)
      {
        containMissionCode.Add(missionInfo.MISSION_List_ID);
        MissionMaximum = missionInfo.MISSION_Value;
      }

      MissionCount = containMissionCode.Count;
      MissionProceed = 0;

      CurrentMissionState = MissionState.Proceed;
      CurrentGroupState = MissionState.None;
    }
    /// <summary>
    /// Same single-code setup as the login overload, with the group type taken from the group row
    /// and the code and target from the info row.
    /// </summary>
    public void Init(MissionGroupData _group, MissionInfoData _info)
    {
      GroupCode = _group.MISSION_Group_ID;
      MissionCode = firstMissionCode = _info.MISSION_List_ID;

      // 마지막 미션스탭은 groupMissionID 입니다.
      groupMissionCode = GameBridge.GetGroupMissionID(_info.MISSION_Group_ID);

      CurrentStep = 0;
      MissionGroupType = (MissionGroupType)_group.MISSION_GROUP_Type;

      if (null != _info)
      {
        containMissionCode.Add(_info.MISSION_List_ID);
        MissionMaximum = _info.MISSION_Value;
      }

      MissionCount = containMissionCode.Count;
      MissionProceed = 0;

      CurrentMissionState = MissionState.Proceed;
      CurrentGroupState = MissionState.None;
    }
    #endregion

    /// <summary>
    /// Moves to the given mission and progress, and re-reads the target from the new code's table
    /// row. An unlisted code maps to step 0, or to the last step once gainGroupReward is set.
    /// </summary>
    public void SetMissionStep(int missionCode, int missionProceed)
    {
      MissionCode = missionCode;
      CurrentStep = MissionCodeToStep(missionCode);
      MissionMaximum = CurMissionInfo.MISSION_Value;
      MissionProceed = missionProceed;
    }

    public void Synchronize(WWWResponse.Login.Mission data)
    {
      // The previous progress and states are saved so CheckChangedState can compare against them
      // after the fields are overwritten.
      int _missionProceed = MissionProceed;
      MissionState _currentGroupState = CurrentGroupState;
      MissionState _currentMissionState = CurrentMissionState;

      // A record for the group's final mission pins the wrapper to its last listed step, marks the
      // mission Receive and takes reward_state as the group state. Setting gainGroupReward makes
      // unknown codes map to the last step from then on.
      if (data.mission_id == groupMissionCode)
      {
        CurrentStep = MissionCount - 1;
        MissionCode = StepToMissionCode(CurrentStep);
        MissionProceed = data.current_value;
        CurrentMissionState = MissionState.Receive;
        CurrentGroupState = (MissionState)data.reward_state;
        gainGroupReward = true;
      }
      else
      {
        MissionCode = data.mission_id;
        CurrentStep = MissionCodeToStep(data.mission_id);
        MissionProceed = data.current_value;
        CurrentMissionState = (MissionState)data.reward_state;
        CurrentGroupState = MissionState.Proceed;
      }
      PickCardList = data.reward_pick.reward_pick_card_list;
      PickCardListCount = data.reward_pick.reward_pick_count;
      PickCardListGold = data.reward_pick.reward_gold;
      PickCardListCash = data.reward_pick.reward_cash;
      // Read only after MissionCode is updated, so the target belongs to the new mission.
      MissionMaximum = CurMissionInfo.MISSION_Value;

      // 최종 목표 업적인 경우 제외
      if (data.mission_id != groupMissionCode)
      {
        CheckChangedState(_currentGroupState, _currentMissionState, _missionProceed);
      }
    }

    /// <summary>
    /// Queues a mission message only when progress changed and neither previous state was Complete.
    /// During the first sync it defers to the saved-data comparison. After that it fires when the
    /// mission has just become Complete or when progress reaches the alert ratio, e.g. 8 of 10 is
    /// 0.8 and fires if MISSION_ALERT_VALUE is at most 0.8. Character gallery groups store the
    /// current code whenever isEnableCheck was set, even with no message.
    /// </summary>
    private void CheckChangedState(MissionState prevGroupState, MissionState prevState, int prevProceed)
    {
      // 말랑미션(MissionGroupType.TrainingPVE)의 경우 자동으로 체크하지 않기로 했음
      if (this.MissionGroupType == MissionGroupType.TrainingPVE || this.MissionGroupType == MissionGroupType.GuildJoin || this.MissionGroupType == MissionGroupType.FeatureUnlock) { return; }

      bool messageEnable = false;
      bool isEnableCheck = false;

      if (prevGroupState != MissionState.Complete && prevState != MissionState.Complete &&
          prevProceed != MissionProceed)
      {
        if (MainSystem.mission.isFirstSync == true)
        {
          // 최초 업적 동기화에서 완료된 업적인 경우 출력해야 하는지 체크함
          if (MainSystem.mission.CompareToSaveData(this.MissionCode, MissionProceed, MissionMaximum) == true)
          {
            isEnableCheck = true;
            messageEnable = true;
          }
        }
        else
        {
          // 최초 업적 동기화 이후
          isEnableCheck = true;

          if (prevState != MissionState.Complete && this.CurrentMissionState == MissionState.Complete)
          {
            messageEnable = true;
          }
          else if (((float)MissionProceed / (float)MissionMaximum) >= GameBridge.Setting.MISSION_ALERT_VALUE)
          {
            messageEnable = true;
          }
        }
      }

      if (isEnableCheck == true && this.MissionGroupType == MissionGroupType.CharacterGallery)
      {
        DraveLioDK.SetInt("CharacterGallery.LatestMissionId", this.MissionCode);
      }

      if (messageEnable == true)
      {
        MainSystem.AddMissionMessage(this.MissionGroupType,
          this.MissionCode,
          this.CurMissionInfo.Explain2,
          this.MissionMaximum,
          this.MissionProceed,
          prevProceed);
      }
    }

    /// <summary>
    /// A step at or past the list end yields code 0 rather than an index error.
    /// </summary>
    private int StepToMissionCode(int step)
    {
      if (null == containMissionCode)
      {
        return 0;
      }

      if (containMissionCode.Count <= step)
      {
        return 0;
      }

      return containMissionCode[step];
    }

    /// <summary>
    /// Searches the list for the code's index. An unlisted code falls back to the last index once
    /// the group reward was gained, or to 0 otherwise; e.g. with [101, 102, 103], code 999 gives 2
    /// or 0.
    /// </summary>
    private int MissionCodeToStep(int code)
    {
      if (null == containMissionCode)
      {
        return 0;
      }

      for (int i = 0; i < containMissionCode.Count; ++i)
      {
        if (containMissionCode[i] == code)
        {
          return i;
        }
      }

      if (gainGroupReward)
      {
        return containMissionCode.Count - 1;
      }
      return 0;
    }

    /// <summary>
    /// Checks the group's final mission first, then the current mission. Any other code at an
    /// earlier step counts as received, and one at the current or a later step gives None.
    /// </summary>
    public MissionState GetMissionStateToCode(int code)
    {
      if (CurGroupMissionInfo.MISSION_List_ID == code)
      {
        return CurrentGroupState;
      }
      if (CurMissionInfo.MISSION_List_ID == code)
      {
        return CurrentMissionState;
      }

      int step = MissionCodeToStep(code);
      if (CurrentStep > step)
      {
        return MissionState.Receive;
      }

      return MissionState.None;
    }

    /// <summary>
    /// Does nothing without group table data. The next-group lookup uses this wrapper's group type,
    /// and a result equal to this wrapper is ignored, so a group never links to itself. A wrapper
    /// that is found gets this one as its previous group.
    /// </summary>
    public void SetLinkedMission()
    {
      if (null == CurMissionGroup)
      {
        return;
      }

      MissionWrapper nextGroup = MainSystem.mission.GetMissionWrapper(CurMissionGroup.MISSION_NEXT_Group_ID, (int)this.MissionGroupType);

      if (nextGroup != this)
      {
        NextMissionGroup = nextGroup;
        if (null != NextMissionGroup)
        {
          NextMissionGroup.PrevMissionGroup = this;
        }
      }
    }

    /// <summary>
    /// Forces both states to the given value; Receive moves to the last step, and any other state
    /// moves back to step 0.
    /// </summary>
    public void DisableMissionGroup(MissionState state)
    {
      this.CurrentMissionState = state;
      this.CurrentGroupState = state;
      this.CurrentStep = (state == MissionState.Receive) ? (this.MissionCount - 1) : 0;
    }
  }
}
