/*
 * Client-side model of the server's event state: one object per event kind (credit booster,
 * seven-day and common attendance, board game, token, consume) is created in the constructor and
 * refreshed together by ReadFromResponse. Each kind decides through its own IsOngoing whether it
 * is running. Attendance also keeps a cached reward history, filled by
 * CacheAttendanceRewardHistoryAsync and dropped whenever a reward is claimable. When none is
 * claimable, one scene coroutine waits for the earlier attendance expiry, closes attendance popups
 * and refreshes the main menu; nextRefreshAttendance keeps at most one such coroutine alive.
 */
using System;
using System.Collections;
using UnityEngine;

using WWWResponse;

public class GameEventData
{
    public enum EventEnum
    {
        CreditBooster = 1,
        SevenDaysAttendance = 2,
        NewAttendance = 3,
        ReturnAttendance = 4,
        TokenEvent = 5,
        BoardGameEvent = 7,
        CommonAttendance = 8,
        ConsumeEvent = 9,
    }
    /// <summary>
    /// Numbering differs from EventEnum (SevenDaysAttendance is 1 here and 2 there), so a value of
    /// one enum cannot be cast to the other.
    /// </summary>
    public enum AttendanceEventEnum
    {
        SevenDaysAttendance = 1,
        NewAttendance = 3,
        ReturnAttendance = 4,
        MonthlyAttendance = 101,
        TimeLimitedAttendance = 102,
    }
    public class CommonData
    {
        public EventEnum EventType { get; private set; }
        public int EventId;
        public long EndTime;
        public CommonData(EventEnum _type)
        {
            EventType = _type;
        }

        public virtual bool IsOngoing()
        {
            // A negative EndTime means the event never ends; otherwise it runs until server time
            // reaches EndTime.
            return (EndTime < 0 || EndTime > TimerManager.currServerTime);
        }
    }

    public class CreditBoosterData : CommonData
    {
        public enum StateEnum
        {
            Off = 0,
            Enabled = 1,
            Disabled = 2
        }

        public StateEnum State;
        public int ItemType;
        public int ItemValue1;
        public int ItemValue2;
        /// <summary>
        /// Measured against TimeUtil.GetCurrentTimestamp rather than the server clock used by
        /// IsOngoing, and it turns negative once EndTime has passed.
        /// </summary>
        public long RemainTime => EndTime - TimeUtil.GetCurrentTimestamp();

        public CreditBoosterData(EventEnum _type) : base(_type)
        {
        }

        public void ReadFromResponse(WWWResponse.RefreshInfo.Event.CreditBooster _response)
        {
            // The raw flag is cast straight to StateEnum, so a value outside 0 to 2 becomes an
            // unnamed state that IsOngoing treats as not running.
            this.State = (StateEnum)_response.credit_booster_on;
            this.ItemType = _response.item_type;
            this.ItemValue1 = _response.item_value_1;
            this.ItemValue2 = _response.item_value_2;
            EndTime = _response.event_end_time;
        }

        public override bool IsOngoing()
        {
            // EndTime is ignored here: Off means not running, while both Enabled and Disabled
            // count as ongoing.
            return State == StateEnum.Enabled || State == StateEnum.Disabled;
        }

    }

    public class AttendanceData : CommonData
    {
        public int RewardDay = 0;
        public bool IsExists = false;
        public bool IsRewardAvailable = false;

        public bool IsResponseCached = false;
        public WWWResponse.IAttendanceData CachedResponse = null;

        public AttendanceEventEnum AttendanceType;
        public string AttendanceTitle;
        public string EventMsg;

        public AttendanceData(EventEnum _type) : base(_type)
        {
        }

        public void ReadFromResponse(WWWResponse.RefreshInfo.Event.Attendance _response)
        {
            // This payload is always the seven-day kind, whatever type was set before, and
            // RewardDay is left untouched.
            AttendanceType = AttendanceEventEnum.SevenDaysAttendance;
            EventId = _response.event_value;
            EndTime = _response.event_end_time;
            IsExists = (_response.exist_event == 1);
            // Server text is URL-decoded when present; a null or empty title or message falls back
            // to the string table entry.
            if (_response.title_text != null && _response.title_text.Length > 0)
            {
                AttendanceTitle = WWWHelper.UrlDecode(_response.title_text);
            }
            else
            {
                AttendanceTitle = StringTable.Get("EVENT_TITLE_ATTENDANCE_7");
            }
            if (_response.event_msg != null && _response.event_msg.Length > 0)
            {
                // After decoding, literal backslash-n pairs in the message are turned into real
                // line breaks.
                EventMsg = WWWHelper.UrlDecode(_response.event_msg).Replace("\\n", "\n");
            }
            else
            {
                EventMsg = StringTable.Get("EVENT_DESC_ATTENDANCE_7");
            }
            IsRewardAvailable = (_response.can_receive == 1);
        }
        public void ReadFromResponse(WWWResponse.RefreshInfo.Event.AttendanceCommon _response)
        {
            // 이벤트 아이디를 가져오지 않고 타입으로 정수 저장 EventId와 중복 방지            
            EventId = 0;
            AttendanceType = (AttendanceEventEnum)(_response.attendance_type);
            EndTime = _response.attendance_end_time;
            // The common attendance block always counts as existing, so its IsOngoing is true
            // after any read.
            IsExists = true;
            RewardDay = _response.reward_day;
            IsRewardAvailable = (_response.can_receive == 1);
        }

        public override bool IsOngoing()
        {
            // EndTime is not checked; being ongoing depends only on IsExists from the last read.
            return IsExists;
        }

        public void CacheResponse(WWWResponse.IAttendanceData _response, AttendanceEventEnum _attendanceType)
        {
            // for :  RewardDay = _response.CurrentDay,
            //        IsRewardAvailable = false           
            if (_response.RewardList != null && _response.RewardList.Length > 0)
            {
                // Reached only with a non-empty reward list; an empty or missing one leaves the
                // earlier cache and fields as they were, while a filled one also marks no reward
                // as available.
                CachedResponse = _response;
                RewardDay = _response.CurrentDay;
                IsRewardAvailable = false;
                AttendanceType = _attendanceType;
            }
        }

        public long GetExpireTime(long _expireTime)
        {
            // Works on a span of seconds: above 86400 it returns 86400 minus the span modulo
            // 86400, so 90000 gives 86400 - 3600 = 82800; otherwise it returns the smaller of the
            // span and 86400 minus the span, so 50000 gives 36400 and 30000 stays 30000.
            long _currentTime = _expireTime;
            long _todayOffset = 86400; //24시간            
            long _overTime = _currentTime % _todayOffset;
            long _remainToday = _todayOffset - _overTime;

            if (_currentTime > _todayOffset)
                _currentTime = _remainToday;
            else
                if (_remainToday < _currentTime)
                _currentTime = _remainToday;

            return _currentTime;
        }
        /// <summary>
        /// 서버로부터 받은 배너(Eeven)정보로 배너출력시간을 결정
        /// </summary>
        /// <returns></returns>
        public long GetExpireTimeByCached()
        {
            long _expireTime = EndTime - TimerManager.currServerTime;

            // Monthly attendance uses the seconds left until EndTime; with RewardDay at 28 or more
            // that value is clamped by GetExpireTime (200000 becomes 59200), and a negative result
            // is returned as 0.
            if (AttendanceType == AttendanceEventEnum.MonthlyAttendance)
            {
                if (RewardDay >= 28)
                {
                    // for: 출석체크를 거의 다 수령한 경우, 매일 00:00에 갱신이 필요하므로,
                    //      당일 00:00까지만 _expireTime를 설정합니다.
                    _expireTime = GetExpireTime(_expireTime);
                }

                //for: ExpireTime가 0보다 작으면 배너를 출력하지 않는다.
                if (_expireTime < 0)
                    return 0;
                else
                    return _expireTime;
            }
            // for: EventId로 AttendanceData를 관리, 따라서 f(!IsExists) return MAX_TIME
            //      현행 f(!IsExists)는 AttendanceType으로 관리
            if (!IsExists)
                return 31536000L;

            // Non-monthly types get here only when IsExists is true; the same difference is
            // computed again.
            _expireTime = EndTime - TimerManager.currServerTime;
            // A never-ending (negative) or already passed end time has no pending expiry.
            if (EndTime < 0 || _expireTime < 0)
                return 31536000L;
            return _expireTime;
        }
    }

    public class ConsumeEventData : CommonData
    {
        public int eventState;
        public string Title;
        public bool IsOpen;
        public ConsumeEventData(EventEnum _type) : base(_type)
        {
        }

        public string GetEventMenuBannerSprite => "Consume_Banner";

        public override bool IsOngoing()
        {
            // A closed event is never ongoing, whatever its EndTime; an open one follows the same
            // time rule as CommonData.
            if (!this.IsOpen) return false;

            return (EndTime < 0 || EndTime > TimerManager.currServerTime);
        }

        public void ReadFromResponse(WWWResponse.RefreshInfo.Event.ConsumeGoods _response)
        {
            this.EventId = _response.event_id;
            EndTime = _response.event_end_time;
            eventState = _response.consume_event_on;
            this.Title = WWWHelper.UrlDecode(_response.event_title);
            // Any positive consume_event_on opens the event, and the raw value is also kept in
            // eventState.
            this.IsOpen = _response.consume_event_on > 0;
        }

    }
    public class BoardGameEventData : CommonData
    {
        public bool IsOpen;
        public string Title;
        public long DailyMissionEndTime;
        public BoardGameEventData(EventEnum _type) : base(_type)
        {
        }

        /// <summary>
        /// Looked up again from GameBridge on every access, using the current EventId.
        /// </summary>
        public BoardGameEventPlayData RESOURCE => GameBridge.GetBoardGameEventPlayData(EventId);
        /// <summary>
        /// These sprite names follow EventId, so they only match an event after a refresh read has
        /// set it.
        /// </summary>
        public string RESOURCE_FUEL_ICON => string.Format("BoardGamePoint_{0}", EventId);

        //이벤트 지정(기본)
        public string RESOURCE_DIRECT_MOVE => string.Format("BoardGameMove_{0}", EventId);

        //이벤트별 비행기 이미지
        public string RESOURCE_PLANE_ICON => string.Format("BoardGameIcon_{0}", EventId);

        //워프 이미지
        public string RESOURCE_HYPER_PLANE => string.Format("BoardGameHyper_{0}", EventId);

        //Boss 이미지
        public string RESOURCE_DEATH_STAR => string.Format("BoardGamePlanet_{0}", EventId);

        public string GetEventMenuBannerSprite => string.Format("BoardGameBanner_{0}", EventId);

        public int Step;
        public int FuelCount;
        public int CompleteCount;

        public override bool IsOngoing()
        {
            if (!this.IsOpen) return false;

            return (EndTime < 0 || EndTime > TimerManager.currServerTime);
        }

        public void ReadFromResponse(WWWResponse.RefreshInfo.Event.BoardGameEvent _response)
        {
            this.EventId = _response.event_id;
            this.Title = WWWHelper.UrlDecode(_response.event_title);
            EndTime = _response.event_end_time;
            this.IsOpen = _response.board_game_on > 0;
        }

        public void ReadFromResponse(WWWResponse.BoardGameEnter _response)
        {
            // Enter progress is applied only when its event_id matches the id from the last
            // refresh read; a reply for another event is dropped without notice.
            if (this.EventId == _response.event_id)
            {
                Step = _response.location;
                FuelCount = _response.fuel_count;
                CompleteCount = _response.completion_count;
            }
        }

    }

    #region TOKEN EVENT

    public class TokenEvent : CommonData
    {
        public int EventNo;
        public int CoinId;
        public int BalanceCoin;
        public long StartTime;
        public string Title;

        public TokenEventProperty RESOURCE => GameBridge.GetTokenEventProperty(CoinId);
        /// <summary>
        /// Each sprite getter uses the TokenEventProperty for CoinId when one exists, and otherwise
        /// builds a name from CoinId.
        /// </summary>
        public string GetEventTokenSprite_A => (RESOURCE == null) ? string.Format("Event_Coin_{0}", CoinId) : RESOURCE.COIN_IMG_BIG;
        public string GetEventTokenSprite_B => (RESOURCE == null) ? string.Format("Event_Coin_b_{0}", CoinId) : RESOURCE.COIN_IMG_SMALL;
        public string GetEventMenuBannerSprite => (RESOURCE == null) ? string.Format("Event_Banner_{0}", CoinId) : RESOURCE.MENU_BANNER_IMG;
        public string BannerSpriteName => (RESOURCE == null) ? string.Format("Event_Bg_{0}", CoinId) : RESOURCE.SCENE_BANNER_IMG;
        public string AtlasURL => "event/coin";
        public TokenEvent(EventEnum _type): base(_type)
        {
        }

        public override bool IsOngoing()
        {
            // Running means started (StartTime negative or before server time) and not yet ended
            // (EndTime negative or after it).
            return ((StartTime < 0 || StartTime < TimerManager.currServerTime) && (EndTime < 0 || EndTime > TimerManager.currServerTime));
        }

        public void Clear()
        {
            // Resets the same six fields that SetEventData and ReadFromResponse write, leaving an
            // empty slot.
            EventNo = 0;
            EndTime = 0;
            StartTime = 0;
            Title = string.Empty;
            CoinId = 0;
            BalanceCoin = 0;
        }

        public void SetEventData(TokenEvent data)
        {
            // Copies the six fields Clear resets; EventId and EventType are not copied.
            EventNo = data.EventNo;
            EndTime = data.EndTime;
            StartTime = data.StartTime;
            Title = data.Title;
            CoinId = data.CoinId;
            BalanceCoin = data.BalanceCoin;
        }

        public void ReadFromResponse(RefreshInfo.Event.TokenEvent _response)
        {
            this.EventNo = _response.event_no;
            this.EndTime = _response.event_end_time;
            this.StartTime = _response.event_start_time;
            this.Title = WWWHelper.UrlDecode(_response.title);
            this.CoinId = _response.coin_id;
            this.BalanceCoin = _response.balance_coin;
        }

    }

    public class TokenEventData
    {
        /// <summary>
        /// Two slots, the event running now and the one after it; IsOngoing moves the second into
        /// the first.
        /// </summary>
        TokenEvent curEvent = new TokenEvent(EventEnum.TokenEvent);
        TokenEvent nextEvent = new TokenEvent(EventEnum.TokenEvent);

        public TokenEvent CurrentEvent
        {
            get
            {
                // IsOngoing runs first, so an ended current event is swapped for the next one
                // before it is returned.
                IsOngoing();
                return curEvent;
            }
        }

        public bool IsOngoing()
        {
            if (curEvent.IsOngoing() || nextEvent.IsOngoing())
            {
                // Promotion needs the current slot to have started but stopped running while the
                // next one runs: if current ends at 100 and next runs from 90 to 500, then at
                // server time 200 current takes next's data and next is cleared.
                if (!curEvent.IsOngoing() && curEvent.StartTime < TimerManager.currServerTime && nextEvent.IsOngoing())
                {
                    curEvent.SetEventData(nextEvent);
                    nextEvent.Clear();
                }

                return true;
            }
            else
            {
                // When nothing is running, a current slot whose start has passed is cleared, but
                // one still waiting to start is kept.
                if (curEvent.StartTime < TimerManager.currServerTime)
                {
                    curEvent.Clear();
                }
                return false;
            }
        }

        public void ReadFromResponse(RefreshInfo.Event.TokenEventGroup _response)
        {
            // Both slots are overwritten on each refresh, replacing any earlier promotion.
            curEvent.ReadFromResponse(_response.current);
            nextEvent.ReadFromResponse(_response.next);
        }
    }

    #endregion TOKEN EVENT

    /// <summary>
    /// 출석체크 통합처리
    /// </summary>
    /// <returns></returns>
    /// 
    public bool IsAttendanceRewardHistoryCached { get; private set; }
    public CreditBoosterData CreditBooster { get; private set; }
    public AttendanceData SevenDaysAttendance { get; private set; }
    public AttendanceData CommonAttendance { get; private set; }
    public BoardGameEventData BoardGame { get; private set; }
    public TokenEventData Token { get; private set; }
    public ConsumeEventData Consume { get; private set; }
    /// <summary>
    /// Handle of the pending attendance refresh coroutine; it is null when none is scheduled, and
    /// the null checks keep at most one running.
    /// </summary>
    private TordeVia.SWCoroutine nextRefreshAttendance;

    /// <summary>
    /// 출석 보상 이력 캐시 초기화
    /// </summary>
    /// <returns></returns>
    public GameEventData()
    {
        // Each event object is created once here and only mutated afterwards; the setters are
        // private and nothing else in the class reassigns them.
        CreditBooster = new CreditBoosterData(EventEnum.CreditBooster);
        SevenDaysAttendance = new AttendanceData(EventEnum.SevenDaysAttendance);
        CommonAttendance = new AttendanceData(EventEnum.CommonAttendance);
        Token = new TokenEventData();
        BoardGame = new BoardGameEventData(EventEnum.BoardGameEvent);
        Consume = new ConsumeEventData(EventEnum.ConsumeEvent);

        ClearAttendanceRewardHistoryCache();
    }

    public void ReadFromResponse(WWWResponse.RefreshInfo.Event _response)
    {
        CreditBooster.ReadFromResponse(_response.event_credit_booster);
        SevenDaysAttendance.ReadFromResponse(_response.event_7day_attendance);
        BoardGame.ReadFromResponse(_response.board_game_event);
        Consume.ReadFromResponse(_response.consume_goods_event);
        CommonAttendance.ReadFromResponse(_response.attendace_info);

        //for: 일반출석체크 이벤트 추가(user_info 통합)
        Token.ReadFromResponse(_response.coin_event);   //07.30 토큰이벤트 responses 변경
        // A claimable reward in either attendance block drops the cached history, so
        // CacheAttendanceRewardHistoryAsync must run again to refill it. Otherwise a refresh timer
        // starts unless one is already pending, and a pending timer keeps the expiry it computed
        // when it started.
        if (_response.event_7day_attendance.can_receive == 1 ||
            _response.attendace_info.can_receive == 1)
        {
            // for: anyone can receive, then clear cache
            ClearAttendanceRewardHistoryCache();
        }
        else
        {
            // for : none can receive, then schedule refresh
            if (nextRefreshAttendance == null)
                nextRefreshAttendance = MainSystem.RunSceneCoroutine(ReserverNextAttandanceRewardByCached());
        }
        MainSystem.alarm.SetSpecialEventCollection(_response.event_specific_correction);
        MainSystem.alarm.CheckEventListNews();
    }

    public long GetExpireTime(WWWResponse.RefreshInfo.Event.AttendanceCommon commonAttendance)
    {
        // Returns the earlier of the two attendance expiries and logs both; with 59200 for common
        // and 31536000 for seven-day, 59200 is returned.
        long cashTime = CommonAttendance.GetExpireTimeByCached();
        long sevenTimeTime = SevenDaysAttendance.GetExpireTimeByCached();
        long endTime = (cashTime < sevenTimeTime) ? cashTime : sevenTimeTime;
        Debug.LogWarning(string.Format("CommonAttendacen Type{0}, ExpireTime:{1}",CommonAttendance.EventType, cashTime), null, LogFilter.SYSTEM);
        Debug.LogWarning(string.Format("SevenDaysAttendance ExpireTime:{0}", sevenTimeTime), null, LogFilter.SYSTEM);
        
        return endTime;
    }

    public long GetExpireTimeByCached()
    {
        long cashTime = CommonAttendance.GetExpireTimeByCached();
        long sevenTimeTime = SevenDaysAttendance.GetExpireTimeByCached();
        long endTime = (cashTime < sevenTimeTime) ? cashTime : sevenTimeTime;
        Debug.LogWarning(string.Format("CommonAttendacen Type{0}, ExpireTime:{1}", CommonAttendance.EventType, cashTime), null, LogFilter.SYSTEM);
        Debug.LogWarning(string.Format("SevenDaysAttendance ExpireTime:{0}", sevenTimeTime), null, LogFilter.SYSTEM);
        return endTime;
    }

    public IEnumerator ReserverNextAttandanceRewardByCached()
    {
        // The wait length is taken once, when the coroutine starts, and later refreshes do not
        // recompute it.
        long endTime = GetExpireTimeByCached();

        yield return TordeVia.SWCoroutineManager.WaitForSeconds(endTime);

        // For each attendance popup type that is open, OnCloseClick is called on the popup that
        // GetPeekPopup returns.
        if (MainSystem.ui.main.Popup.IsOpened<AttendanceUI.CommonAttendancePopup>())
            MainSystem.ui.main.Popup.GetPeekPopup().OnCloseClick();

        if (MainSystem.ui.main.Popup.IsOpened<AttendanceUI.AttendanceEventListPopup>())
            MainSystem.ui.main.Popup.GetPeekPopup().OnCloseClick();

        MainSystem.ui.main.Menu.RefreshInfo();

        // Clearing the handle at the end lets the next ReadFromResponse or CheckSchedule start a
        // new timer.
        MainSystem.KillSceneCoroutine(nextRefreshAttendance);
        nextRefreshAttendance = null;
    }


    #region ATTENDANCE

    private void ClearAttendanceRewardHistoryCache()
    {
        // Only the flag and both cached responses are reset; RewardDay, IsRewardAvailable and
        // AttendanceType keep their values.
        IsAttendanceRewardHistoryCached = false;
        SevenDaysAttendance.CachedResponse = null;
        CommonAttendance.CachedResponse = null;
    }

    public IEnumerator CacheAttendanceRewardHistoryAsync()
    {
        // Clearing first means IsAttendanceRewardHistoryCached stays false while the request runs
        // and after a failed one.
        ClearAttendanceRewardHistoryCache();

        WWWRequest _request =
           WWWHelper.AttendanceRewardHistory
           (
             (_response) =>
             {
                 if (WWWError.IsSuccess(_response))
                 {
                     // The flag is set before the two caches are filled, and each cache still
                     // ignores a reply whose reward list is empty.
                     IsAttendanceRewardHistoryCached = true;

                     // for: 가장 우선순위가 높은 7Days 출석데이터
                     SevenDaysAttendance.CacheResponse(_response.reward_7day, AttendanceEventEnum.SevenDaysAttendance);

                     // for: 서버에서 명시한 attendance_type으로 저장
                     CommonAttendance.CacheResponse(_response.reward_attendance, (AttendanceEventEnum)_response.reward_attendance.AttendanceType);

                     return true;
                 }
                 return false;
             }
           );

        // Polls the request on each yield until IsDone is set; results arrive only through the
        // callback above.
        while (!_request.IsDone)
        {
            yield return null;
        }
    }
    #endregion ATTENDANCE

    public void CheckSchedule()
    {
        // Starts the refresh timer on demand, behind the same single-timer guard as
        // ReadFromResponse.
        if(nextRefreshAttendance == null)
            nextRefreshAttendance = MainSystem.RunSceneCoroutine(ReserverNextAttandanceRewardByCached());        
    }
}
