/*
 * Lists the dungeon schedules whose refresh time has not passed, one RuneDungeonScheduleItem each,
 * and rebuilds the whole list when any item reports its schedule finished.
 */
using UnityEngine;

public class RuneDungeonSchedulePopup : BasePopup
{
    [SerializeField] RuneDungeonScheduleItem itemPrefab;
    [SerializeField] UIGrid grid;

    public override void Start()
    {
        base.Start();
        UpdateUI();
    }

    public void UpdateUI()
    {
        for( int i =0; i<MainSystem.user.runeDungeon.scheduleInfo.Count; i++ )
        {
            RuneDungeon.ScheduleInfo _data = MainSystem.user.runeDungeon.scheduleInfo[i];
            if( _data == null ) continue;

            // Entries whose next_refresh_time is already past are skipped, and that same time is
            // handed to the item as its end time.
            if( _data.next_refresh_time < TimerManager.currServerTime ) continue;

            AddItem(_data.dungeon_group_id, _data.dungeon_era_id, _data.start_time, _data.next_refresh_time);
        }

        grid.Reposition();
    }

    void AddItem( int _groupId, int _eraId, long _startTime, long _endTime )
    {
        RuneDungeonScheduleItem item = Instantiate(itemPrefab);
        item.transform.parent = grid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        item.UpdateUI(_groupId, _eraId, _startTime, _endTime, ResetItems);
    }

    /// <summary>
    /// Given to each item as its finish callback: clears the grid and builds it again from the
    /// current schedule data, which leaves out the finished entry.
    /// </summary>
    void ResetItems()
    {
        grid.RemoveAllChild();
        UpdateUI();
    }
    
    public void OnClick_Close()
    {
        Close();
    }
}
