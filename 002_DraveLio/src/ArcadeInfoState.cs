/*
 * Shows the arcade Total War timer bar and countdown label during a single-mode game. UpdateUI
 * sets visibility from the current battle mode and the in-game info's TimeMode. StartTimer starts
 * a coroutine that waits until the SingleModeGame UI exposes its IngameInfo, then sets the
 * progress bar's fill to remaining time over total time on every frame. StopTimer hides the
 * countdown and stops that coroutine, and OnDestroy stops it through Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

public class ArcadeInfoState : MonoBehaviour
{
    [SerializeField] UILabel labelCountDown;
    [SerializeField] TweenPosition moveUpTween;
    [SerializeField] UISprite progressImg;

    private float totalTime;
    SWCoroutine timerEnumerator = null;

    void Start()
    {
        labelCountDown.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity never calls a method named Destroy on its own, so OnDestroy calls it; StopTimer does
    /// the same work.
    /// </summary>
    void Destroy()
    {
        if (timerEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, timerEnumerator);
            timerEnumerator = null;
        }
    }

    void OnDestroy()
    {
        Destroy();
    }

    public void UpdateUI()
    {
        if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
        {
            SingleModeGame gameUI = MainSystem.ui.Get<SingleModeGame>();
            if (gameUI && gameUI.ingameInfo)
            {
                // TimeMode 0 or 1 shows the panel. -1 keeps it shown only if it is already active,
                // so -1 never turns it on. Any other value hides it.
                if (gameUI.ingameInfo.TimeMode == 1 ||
                    gameUI.ingameInfo.TimeMode == 0 ||
                    (gameUI.ingameInfo.TimeMode == -1
                    && this.gameObject.activeSelf == true))
                {
                    this.gameObject.SetActive(true);
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void StartTimer(float _totalTime)
    {
        totalTime = _totalTime;
        timerEnumerator = MainSystem.RunSystemCoroutine(TimerCoroutine());
    }

    public void StopTimer()
    {
        HideCountDown();
        if (timerEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, timerEnumerator);
            timerEnumerator = null;
        }
    }

    public void ActionFadeoutTimer()
    {
        moveUpTween.enabled = true;
        moveUpTween.ResetToBeginning();
        moveUpTween.PlayForward();
    }

    /// <summary>
    /// Turning the label off before turning it on makes Unity run its disable and enable callbacks
    /// again on every call, even when it was already visible.
    /// </summary>
    public void PlayCountDown(int _count)
    {
        labelCountDown.gameObject.SetActive(false);
        labelCountDown.text = string.Format("{0}", _count);
        labelCountDown.gameObject.SetActive(true);
    }

    public void HideCountDown()
    {
        labelCountDown.gameObject.SetActive(false);
    }

    IEnumerator TimerCoroutine()
    {

        IngameInfo ingameInfo = null;
        while (ingameInfo == null)
        {
            SingleModeGame gameUI = MainSystem.ui.Get<SingleModeGame>();
            if (gameUI)
            {
                ingameInfo = gameUI.ingameInfo;
            }
            yield return null;
        }

        while (true)
        {
            // Fill is remaining time over total time: 30 seconds left of 120 gives 0.25. totalTime
            // is whatever the last StartTimer call stored.
            float currentProgress = ingameInfo.GetRemainTime_TotalWar() / totalTime;
            progressImg.fillAmount = currentProgress;
            yield return null;
        }
    }
}
