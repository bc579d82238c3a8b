/*
 * Holds the user's pick-winner betting events and answers timing questions about them. Syncronize
 * rebuilds the list from a server response. It clears the stored notification time and the pending
 * notification, lets each event schedule a new one, then has the alarm system check betting news
 * against this object. The queries read current server time on every call, so their answers change
 * with time without another sync.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// pickWinner에서 사용하는 정보들 통합 클래스
/// </summary>
public class BettingData
{
    private List<BettingWrapper> dataList = new List<BettingWrapper>();


    public BettingData()
    {
        Clear();
    }


    /// <summary>
    /// 특정 타입의 EventData 중에 가장 오래된 만료시간을 구함
    /// </summary>
    /// <param name="_refreshTime"></param>
    /// <returns></returns>
    public bool GetNextRefreshTime(out long _refreshTime)
    {
        bool result = false;
        long currTime = TimerManager.currServerTime;
        // Starting at long.MaxValue lets Math.Min keep the earliest future time. On an empty list,
        // or when every time has passed, it stays MaxValue and the result is false.
        _refreshTime = long.MaxValue;

        // Example: at time 100, take an event expiring at 150 and a waiting event whose event time
        // passed at 90 but whose reward expires at 130. The result is 130.
        for (int index = 0; index < dataList.Count; ++index)
        {
            BettingWrapper data = dataList[index];

            if (currTime < data.EventExpireTime)
            {
                result = true;
                _refreshTime = Math.Min(_refreshTime, data.EventExpireTime);
            }

            // 정산요청 만료시간 체크
            if (data.IsWaitingResult() && currTime < data.RewardExpireTime)
            {
                result = true;
                _refreshTime = Math.Min(_refreshTime, data.RewardExpireTime);
            }
        }

        return result;
    }


    public BettingWrapper GetEvent(int _type)
    {
        for (int index = 0; index < dataList.Count; ++index)
        {
            if (dataList[index].EventType == _type)
                return dataList[index];
        }

        return null;
    }


    public void Clear()
    {
        dataList.Clear();
    }


    public void Syncronize(WWWResponse.PickWinnerList _response)
    {
        Clear();

        // 기존 노티피케이션 삭제
        DraveLioDK.SetLong("PickWinner.NotiTime", 0);
        DraveLioDK.SetLocalNotification(LocalNotificationEnum.PICK_WINNER, 0);

        for (int index = 0; index < _response.event_list.Count; ++index)
        {
            BettingWrapper data = GetEvent(_response.event_list[index].event_id) ?? new BettingWrapper();
            // ReadFromResposne runs before SetLocalNotification because that check reads the type
            // and expiry it loads.
            data.ReadFromResposne(_response.event_list[index]);
            data.SetLocalNotification();
            dataList.Add(data);
        }

        // 베팅 뉴스 체크
        MainSystem.alarm.CheckBettingNews(this);
    }



    /// <summary>
    /// 정산 받을 수 있는 갯수
    /// </summary>
    /// <returns></returns>
    public int GetAvailableRewardCount()
    {
        int count = 0;
        long currTime = TimerManager.currServerTime;

        for (int index = 0; index < dataList.Count; ++index)
        {
            BettingWrapper data = dataList[index];

            // Counts events the user bet on whose betting time has closed but whose reward window
            // is open. The bounds are half-open: time equal to EventExpireTime counts, time equal
            // to RewardExpireTime does not.
            if (data.IsWaitingResult() && currTime >= data.EventExpireTime && currTime < data.RewardExpireTime)
            {
                count += 1;
            }
        }

        return count;
    }



    /// <summary>
    /// 정산 요청해야할 이벤트가 있는지 체크
    /// </summary>
    /// <returns></returns>
    public bool IsRewardAvailable()
    {
        return GetAvailableRewardCount() > 0;
    }



    /// <summary>
    /// 유저가 베팅하고 결과를 기다리는 이벤트가 있는지
    /// </summary>
    /// <returns></returns>
    public bool IsWaitingResult()
    {
        for (int index = 0; index < dataList.Count; ++index)
        {
            if (dataList[index].IsWaitingResult())
                return true;
        }

        return false;
    }
}
