/*
 * Shows one schedule entry with a countdown. UpdateStateUI compares the start and end times with
 * TimerManager.currServerTime to pick the active or inactive background and the time-left text. A
 * coroutine reruns it every second, and once the end time has passed it stops that coroutine and
 * calls the callback given to UpdateUI.
 */
using System.Collections;

using UnityEngine;

public class RuneDungeonScheduleItem : MonoBehaviour
{
    [SerializeField] GameObject activeBG;
    [SerializeField] GameObject deactiveBG;
    [SerializeField] UILabel leftTimeLabel;
    [SerializeField] UISprite eraImg;
    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel rewardDescLabel;

    System.Action onFinSchedule;
    Coroutine timerProc;

    private void OnDestroy()
    {
        if (timerProc != null)
        {
            StopCoroutine(timerProc);
        }
        timerProc = null;
    }

    public void UpdateUI( int _groupId, int _eraId, long _startTime, long _endTime, System.Action _onFinSchedule = null )
    {
        onFinSchedule = _onFinSchedule;

        UpdateStateUI(_startTime, _endTime);
        UpdateDescUI(_groupId, _eraId);
    }

    void UpdateStateUI( long _startTime, long _endTime )
    {
        bool isActive = false;

        // Before the start, the label shows the time until it; e.g. start 1000 and server time 940
        // give 60 and the inactive background. Between start and end the active background shows
        // and the label keeps its last text.
        long arrivalToStartTime = _startTime - TimerManager.currServerTime;
        if( arrivalToStartTime >= 0 )
        {
            leftTimeLabel.text = TimeUtil.GetTimeText( arrivalToStartTime );
        }
        else
        {
            long elapsedEndTime = _endTime - TimerManager.currServerTime;
            // After the end, the callback fires only if the timer was running, so an entry already
            // over at the first UpdateUI call neither starts a timer nor reports anything.
            if( elapsedEndTime < 0 )
            {
                if (timerProc != null)
                {
                    StopCoroutine(timerProc);
                    if (onFinSchedule != null)
                    {
                        onFinSchedule();
                    }
                }

                return;
            }

            isActive = true;
        }

        activeBG.SetActive( isActive );
        deactiveBG.SetActive( !isActive );

        // Started once; the per-second calls find timerProc set and start no second coroutine.
        if (timerProc == null)
        {
            timerProc = StartCoroutine(TimerProc(_startTime, _endTime));
        }
    }

    void UpdateDescUI( int _groupId, int _eraId )
    {
        titleLabel.text = StringTable.GetRuneDungeonTitle( _groupId );
        rewardDescLabel.text = string.Format(StringTable.Get( "DUNGEON_TITLE_OBTAIN_GRADE" ), StringTable.GetEra(_eraId ), StringTable.Get( "RUNE_TEXT_RUNE"));
        eraImg.spriteName = StringTable.GetEraSprite(_eraId);
    }

    IEnumerator TimerProc( long _startTime, long _endTime )
    {
        while( true )
        {
            yield return new WaitForSeconds( 1f );
            UpdateStateUI( _startTime, _endTime );
        }
    }
}
