/*
 * Shows a revive countdown for a unit, optionally preceded by an in-game alert message, using two
 * scene coroutines. Their handles are kept so that every new start, Clear or OnDestroy kills the
 * old ones first. StartCountDown launches both coroutines. The countdown coroutine ticks once per
 * whole second of the unit's remaining revive time. Each tick updates the label, replays the
 * tweeners and calls the inherited SetCountDown.
 */
using UnityEngine;
using System.Collections;

public class ReviveCountDown : CountDownMode
{
    public UILabel reviveCountLabel;
    /// <summary>
    /// Handle of the running countdown coroutine, or null; ClearCountDown kills it and resets it.
    /// </summary>
    private TordeVia.SWCoroutine revive_countdown_coroutine = null;
    private TordeVia.SWCoroutine revive_message_coroutine = null;

    public System.Collections.Generic.List<UITweener> reviveCountTweener = new System.Collections.Generic.List<UITweener>();

    public void Clear()
    {
        ClearCountDown();
        ClearMessage();
    }

    void OnDestroy()
    {
        ClearCountDown();
        ClearMessage();
    }

    public void StartCountDown(Unit unit, float messageDuration = 0f, float delay = 0f)
    {
        // A null unit or Off_PVE_Mode returns before the clears run, so a countdown that is
        // already running keeps going.
        if (unit == null || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
            return;

        ClearCountDown();
        ClearMessage();

        // The countdown waits delay + messageDuration while the message waits only delay, so the
        // message comes first. With delay 1 and messageDuration 2, the message appears at 1 s and
        // the countdown starts at 3 s.
        revive_countdown_coroutine = MainSystem.RunSceneCoroutine(StartCountDownImpl(unit, delay + messageDuration));
        if (messageDuration > 0f)
            revive_message_coroutine = MainSystem.RunSceneCoroutine(StartMessageImpl(messageDuration, delay));
    }

    void ClearCountDown()
    {
        if (revive_countdown_coroutine != null)
            MainSystem.KillSceneCoroutine(revive_countdown_coroutine);
        revive_countdown_coroutine = null;
    }

    void ClearMessage()
    {
        if (revive_message_coroutine != null)
            MainSystem.KillSceneCoroutine(revive_message_coroutine);
        revive_message_coroutine = null;
    }

    IEnumerator StartCountDownImpl(Unit unit, float delay)
    {
        if (delay > 0f)
            yield return MainSystem.WaitSceneCoroutine(delay);

        int prevTime = 0;
        // The loop keeps running while paused even after the revive time has passed, so a pause
        // cannot end it. The remaining time is re-read each frame from unit.reviveEndRealTime
        // against real time.
        while (TimerManager.IsPause || (unit.reviveEndRealTime - Time.realtimeSinceStartup > 0f))
        {
            yield return null;

            if (!TimerManager.IsPause)
            {
                // Rounding up makes 2.3 seconds left show as 3. Because prevTime starts at 0, the
                // first positive value always triggers an update; later values update only when
                // the whole second changes.
                int currTime = (int)Mathf.Ceil(unit.reviveEndRealTime - Time.realtimeSinceStartup);
                if (prevTime != currTime)
                {
                    // A rounded value of 0 means time ran out between frames, so the loop exits
                    // without showing 0.
                    if (currTime <= 0)
                        break;

                    if (reviveCountLabel != null)
                    {
                        reviveCountLabel.gameObject.SetActive(true);
                        reviveCountLabel.text = currTime.ToString();
                    }
                    for (int i = 0, max = reviveCountTweener.Count; i < max; ++i)
                    {
                        reviveCountTweener[i].enabled = true;
                        reviveCountTweener[i].ResetToBeginning();
                        reviveCountTweener[i].PlayForward();
                    }

                    SetCountDown(currTime, false, 1f);
                    prevTime = currTime;
                }
            }
        }
    }

    IEnumerator StartMessageImpl(float messageDuration, float delay)
    {
        if (delay > 0f)
            yield return MainSystem.WaitSceneCoroutine(delay);

        var game = MainSystem.ui.Get<SingleModeGame>();
        if (game != null && game.ingameInfo != null)
            game.ingameInfo.alert.AddMessage("INGAME_MSG_26", messageDuration, NoticePosition.Revive);
    }

    /// <summary>
    /// Hides the label after the count tween; the next second's tick activates it again.
    /// </summary>
    public void OnEndReviveCountTween()
    {
        if (reviveCountLabel != null)
            reviveCountLabel.gameObject.SetActive(false);
    }
}
