/*
 * Wraps one pick-winner event from the server response together with its property record.
 * ReadFromResposne stores the event, looks up the property by event id and sorts the reward list.
 * Every property-backed getter reads that record, so ReadFromResposne must run before the type,
 * entry or reward values, or SetLocalNotification, are used. The helpers turn pick counts and the
 * battle log into left/right display values and schedule a notification for the event's expiry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 화면에 PickWinner 이벤트(h_pick_winner) 하나에 대응.
/// </summary>
public class BettingWrapper
{
    private WWWResponse.PickWinnerList.Event data;

    private PickWinnerEventProperty property;


    public int EventId
    {
        get
        {
            return data.event_id;
        }
    }

    public int EventKey
    {
        get
        {
            return data.event_key;
        }
    }

    public int EventType
    {
        get
        {
            return property.TYPE;
        }
    }

    public long EventExpireTime
    {
        get
        {
            return data.expire_time;
        }
    }

    public int EntryCardGrade
    {
        get
        {
            return property.ENTRY_GRADE;
        }
    }

    public int EntryCardCount
    {
        get
        {
            return property.ENTRY_COUNT;
        }
    }

    public WWWResponse.BattleLog BattleLog
    {
        get
        {
            return data.tv_arena;
        }
    }

    public int PickFactionId
    {
        get
        {
            return data.pick_faction;
        }
    }

    public int RewardCardGrade
    {
        get
        {
            return property.REWARD_SUCCESS_GRADE;
        }
    }

    public int RewardCardCount
    {
        get
        {
            return property.REWARD_SUCCESS_COUNT;
        }
    }

    public int RewardGoldCount
    {
        get
        {
            return property.REWARD_FAIL_COUNT;
        }
    }

    public long RewardExpireTime
    {
        get
        {
            return data.reward_expire_time;
        }
    }

    public IList<IRewardCard> RewardList
    {
        get
        {
            return data.reward_list;
        }
    }



    public void ReadFromResposne(WWWResponse.PickWinnerList.Event _data)
    {
        data = _data;
        property = GameBridge.GetPickWinnerEvent(data.event_id);


        // Sorts the response's reward array in place by RewardCardId, ascending; a null list is
        // left alone.
        if (data.reward_list != null)
            Array.Sort(data.reward_list, (l, r) => l.RewardCardId.CompareTo(r.RewardCardId));
    }



    public int GetLeftFactionId()
    {
        return BattleLog.GetFactionIdOfDate();
    }



    /// <summary>
    /// 좌우 비율 구하기
    /// </summary>
    /// <param name="_leftRatio"></param>
    /// <param name="_rightRatio"></param>
    public void GetRatio(out int _leftRatio, out int _rightRatio)
    {
        if (data.dark_pick_count == 0 && data.light_pick_count == 0)
        {
            _leftRatio = 50;
            _rightRatio = 100 - _leftRatio;
            return;
        }

        int leftId = GetLeftFactionId();

        // The float cast makes the division fractional. Example: dark 3, light 1, with dark on the
        // left, gives 3/4 = 0.75, so left 75 and right 25.
        float percent = (float)data.dark_pick_count + data.light_pick_count;

        switch (leftId)
        {
        case (int)eFactionType.DARK: percent = data.dark_pick_count / percent; break;
        case (int)eFactionType.LIGHT: percent = data.light_pick_count / percent; break;
        }

        _leftRatio = Mathf.RoundToInt(100.0f * percent);

        // When both sides have picks, the left value stays within 1..99. For example, dark 999 and
        // light 1 rounds to 100 and is clamped to 99. Only when one side has no picks can 0 or 100
        // appear.
        if (data.dark_pick_count == 0 || data.light_pick_count == 0)
        {
            _leftRatio = Mathf.Clamp(_leftRatio, 0, 100);
        }
        else
        {
            _leftRatio = Mathf.Clamp(_leftRatio, 1, 99);
        }

        _rightRatio = 100 - _leftRatio;
    }



    /// <summary>
    /// 베틀로그로부터 유저 usn을 구함
    /// </summary>
    /// <param name="_leftUsn"></param>
    /// <param name="_rightUsn"></param>
    public void GetUsn(out long _leftUsn, out long _rightUsn)
    {
        int leftFactionId = GetLeftFactionId();
        // Each stays 0 if no player is found for that side. Any player whose faction differs from
        // the left one is taken as the right player, and a later match overwrites an earlier one.
        _leftUsn = 0;
        _rightUsn = 0;

        for (int index = 0; index < BattleLog.battle_detail.Length; ++index)
        {
            WWWResponse.BattleLog.Player battleMember = BattleLog.battle_detail[index];

            if (battleMember.faction == leftFactionId)
                _leftUsn = battleMember.usn;
            else
                _rightUsn = battleMember.usn;
        }
    }



    /// <summary>
    /// 유저가 베팅하고 결과를 기다리는 중인지
    /// </summary>
    /// <returns></returns>
    public bool IsWaitingResult()
    {
        return PickFactionId != 0;
    }



    /// <summary>
    /// 이벤트 만료시간에 노티피케이션 설정
    /// </summary>
    public void SetLocalNotification()
    {
        // Only type 2 events the user has bet on, with expiry still ahead, store that expiry and
        // schedule a notification diffTime after now.
        if (EventType == 2 && IsWaitingResult())
        {
            long currTiem = TimerManager.currServerTime;
            long diffTime = EventExpireTime - currTiem;

            if (diffTime > 0)
            {
                // 이미 등록된 노티가 있다면 지우고 등록함
                DraveLioDK.SetLong("PickWinner.NotiTime", EventExpireTime);
                DraveLioDK.SetLocalNotification(LocalNotificationEnum.PICK_WINNER, diffTime);
            }
        }
    }
}
