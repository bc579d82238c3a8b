/*
 * Holds the arcade mode schedules and per-mode player states received from the server, together
 * with deck and faction choices, and answers lookups over them. ArcadeData.ModeData and StateData
 * each copy one server record through Set. Arcade keeps lists of them, searches those lists
 * linearly and returns null when nothing matches. A lookup by mode returns a StateData only when a
 * ModeData for the same mode is also held.
 */
using System.Collections.Generic;

public class Arcade
{
    /// <summary>
    /// The numeric values are compared directly with the mode ids the server sends.
    /// </summary>
    public enum ModeType : int
    {
        None = -1,
        Fair2vs2 = 202,
        Draft = 203,
        EnergyBoost = 205,
        TotalWar = 207,
        Count = 5,
    };

    public enum PaidType { None = -1, Free, Paid }

 
    public List<ArcadeData.ModeData> modeDatas = new List<ArcadeData.ModeData>();
    public List<ArcadeData.StateData> stateDatas = new List<ArcadeData.StateData>();

    public Dictionary<int, DeckInfo> deckInfo = new Dictionary<int, DeckInfo>();

    public TeamType selectFaction = TeamType.Unknown;

    public int isChallenge = 1;
    public bool withClanMatch = false;

    /// <summary>
    /// Leaves deckInfo, selectFaction and the other settings unchanged.
    /// </summary>
    public void ClearData()
    {
        modeDatas.Clear();
        stateDatas.Clear();
    }

    /// <summary>
    /// Matches on uniqueId, not modeId.
    /// </summary>
    public ArcadeData.ModeData GetModeData(int uniqueId)
    {
        for (int i = 0; i < modeDatas.Count; ++i)
        {
            if ((int)modeDatas[i].uniqueId == uniqueId)
            {
                return modeDatas[i];
            }
        }

        return null;
    }

	/// <summary>
	/// Matches only modes whose window contains the server time, inclusive at both ends: start 100
	/// and end 200 match at 200 but not at 201. None returns the first entry within its window, and
	/// checkTimeLimit set to false skips the window test.
	/// </summary>
	public ArcadeData.ModeData GetModeData(ModeType _modeType, bool checkTimeLimit = true)
	{
		for (int i = 0; i < modeDatas.Count; ++i)
		{
            if (checkTimeLimit == false || ((long)modeDatas[i].startTime <= TimerManager.currServerTime && (long)modeDatas[i].endTime >= TimerManager.currServerTime))
            {
                if (_modeType == ModeType.None)
                {
                    return modeDatas[i];
                }

                if ((int)modeDatas[i].modeId == (int)_modeType)
                {
                    return modeDatas[i];
                }
            }
		}

		return null;
	}
	
	/// <summary>
	/// 해당 ModeType의 lobby에 있는 StateData를 가져온다.
	/// </summary>
	public ArcadeData.StateData GetStateData(ModeType _modeType)
	{
		for (int i = 0; i < stateDatas.Count; ++i)
		{
            // Only states with isReward 0 are considered, and None returns the first of them.
            if ((int)stateDatas[i].isReward == 0)
            {
                if (_modeType == ModeType.None)
                {
                    return stateDatas[i];
                }

                if ((int)stateDatas[i].modeId == (int)_modeType)
                {
                    // 로비에 있는 StateData도 로비에 있는 ModeData에 갱신데이터가 있기 때문에 로비에 없는 모드돌리고 해당 StateData를 반환함 
                    ArcadeData.ModeData ModeData = GetModeData(_modeType, false);
                    // Calls GetModeData with the time check off, so a mode outside its window
                    // still counts.
                    if (ModeData != null && ModeData.modeId.Value == (int)_modeType)
                    {
                        return stateDatas[i];
                    }
                }
            }
		}

		return null;
	}

	/// <summary>
	/// Removes only the first state with that mode id.
	/// </summary>
	public void RemoveStateData(ModeType _modeType)
	{
		for(int i = 0; i < stateDatas.Count; ++i)
		{
			if((int)stateDatas[i].modeId == (int)_modeType)
			{
				stateDatas.RemoveAt(i);
				return;
			}
		}
	}

    /// <summary>
    /// Unlike GetStateData, this ignores isReward and whether any ModeData exists.
    /// </summary>
    public ArcadeData.StateData GetStateDataByUniqueId(int uniqueId)
    {
        for (int i = 0; i < stateDatas.Count; ++i)
        {
            if ((int)stateDatas[i].uniqueId == uniqueId)
            {
                return stateDatas[i];
            }
        }

        return null;
    }
}

public class ArcadeData
{
    public class ModeData
    {
        public NmInt uniqueId = new NmInt(0);
        public NmInt modeId = new NmInt(0);
        public NmInt64 startTime = new NmInt64(0);
        public NmInt64 endTime = new NmInt64(0);
        public NmInt normalComplete = new NmInt(0);
        public NmInt challengeComplete = new NmInt(0);
        public NmInt normalReward = new NmInt(0);
        public NmInt challengeReward = new NmInt(0);

        public NmInt freeMatchingGroupId = new NmInt(0);
        public NmInt openType = new NmInt(0);

        public void Set(WWWResponse.RefreshInfo.ArcadeMode _data)
        {
            uniqueId.Value = _data.unique_id;
            modeId.Value = _data.mode_id;
            startTime.Value = _data.dt_start;
            endTime.Value = _data.dt_end;
            normalComplete.Value = _data.normal_complate_chk;
            challengeComplete.Value = _data.challenge_complate_chk;
            normalReward.Value = _data.normal_reward;
            challengeReward.Value = _data.challenge_reward;

            freeMatchingGroupId.Value = _data.free_matching_group_id;
            openType.Value = _data.open_type;
        }
    }

    public class StateData
    {
        public NmInt uniqueId = new NmInt(0);
        public NmInt modeId = new NmInt(0);
        public NmInt isChallenge = new NmInt(0);
        public NmInt winCount = new NmInt(0);
        public NmInt loseCount = new NmInt(0);
        public NmInt drawCount = new NmInt(0);
        public NmInt isReward = new NmInt(0);
        public NmInt64 rewardTime = new NmInt64(0);
        public NmInt userTier = new NmInt(0);

        public void Set(WWWResponse.RefreshInfo.ArcadeState _data)
        {
            uniqueId.Value = _data.unique_id;
            modeId.Value = _data.mode_id;
            // The bool flag is stored as 1 or 0.
            isChallenge.Value = _data.is_challenge ? 1 : 0;
            winCount.Value = _data.win_count;
            loseCount.Value = _data.lose_count;
            drawCount.Value = _data.draw_count;
            isReward.Value = _data.is_reward;
            rewardTime.Value = _data.dt_reward;
            userTier.Value = _data.user_tier;
        }
    }
}
