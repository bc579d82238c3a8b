/*
 * Holds the user's rune dungeon state: play counts, decks, the current dungeon, its schedule and
 * clear history, all in serializable nested types. SetData fills these fields.
 * IsDirtyRuneDungeonInfo uses the server refresh time to decide whether the state needs fetching
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuneDungeon
{
    /// <summary>
    /// Starts at -1; nothing in this class assigns it.
    /// </summary>
    public int dungeonId = -1;

    public List<ClearInfo> clearInfo = new List<ClearInfo>();

    public PlayInfo playInfo;
    public DeckInfo deckInfo;
    public DungeonInfo dungeonInfo;
    public List<ScheduleInfo> scheduleInfo;


    [System.Serializable]
    public class PlayInfo
    {
        public int play_count;
        public int add_reward_play_count;
        public int use_cash_count;
    }

    [System.Serializable]
    public class DeckInfo
    {
        public int[] dark_deck;
        public int[] light_deck;
    }

    [System.Serializable]
    public class DungeonInfo
    {
        public int dungeon_group_id;
        public int mission_card_id;
        public long next_refresh_time;
    }

    [System.Serializable]
    public class ScheduleInfo
    {
        public int dungeon_group_id;
        public int dungeon_era_id;
        public int sort;
        public long start_time;
        public long next_refresh_time;
    }

    [System.Serializable]
    public class ClearInfo
    {
        public long    best_clear_time;
        public int     clear_count;
        public int     index;
        public long    last_clear_time;
    }


    public void SetData(PlayInfo _playInfo, DeckInfo _deckInfo, DungeonInfo _dungeonInfo, List<ScheduleInfo> _scheduleInfo)
    {
        // Replaces all four references at once; the passed objects are stored as given.
        this.playInfo       = _playInfo;
        this.deckInfo       = _deckInfo;
        this.dungeonInfo    = _dungeonInfo;
        this.scheduleInfo   = _scheduleInfo;
    }

    public void SetData(DungeonInfo _dungeonInfo, List<ScheduleInfo> _scheduleInfo)
    {
        // Replaces only dungeon and schedule info; play and deck info keep their earlier values.
        this.dungeonInfo    = _dungeonInfo;
        this.scheduleInfo   = _scheduleInfo;
    }

    #region 정보 갱신이 필요한지 체크한다.
    /// <summary>
    /// 정보 갱신이 필요한지 체크한다.
    /// </summary>
    /// <returns>true:갱신 필요, false:갱신 불필요</returns>
    public bool IsDirtyRuneDungeonInfo()
    {
        // The local variable shadows the field and reads the instance held on
        // MainSystem.user.runeDungeon, which need not be this object.
        var dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
        if (dungeonInfo == null)
            return true;

        // A missing info or a passed refresh time counts as dirty; a refresh time equal to the
        // current server time still counts as current.
        if((dungeonInfo.next_refresh_time - TimerManager.currServerTime) < 0)
            return true;

        return false;
    }
    #endregion
}
