/*
 * A single-player PVE game that reports the end of a match and shows the result.
 * ReqestGameOverRoutine waits for the delay, then ReqestGameOver grades the mission through
 * missionState and sends the grade and elapsed time to the server. On success, the callback
 * updates the user's gold, cash and cards, fills the result popup and starts OpenPveResultPopUp.
 * That coroutine opens the popup and plays the gold reward.
 */
using System.Collections;
using TordeVia;
using UnityEngine;


public class PVEBaseGame : SingleModeGame
{
    [SerializeField]
    protected PVEMissionState missionState;
    public PVEMissionState MissionState { get { return missionState; } }

    [SerializeField]
    protected IngamePveResultPopup ingamePveResult;

    public IEnumerator ReqestGameOverRoutine(bool isComplete, float delay = 0f)
    {
        yield return SWCoroutineManager.WaitForSeconds(delay);

        ReqestGameOver(isComplete);
    }

    protected void ReqestGameOver(bool isComplete)
    {
        int grade = missionState.GetCompleteState(isComplete);

        WWWHelper.GameoverForPve(grade, 405, (int)missionState.MissionCheckingTime, res =>
        {
            if(WWWError.IsSuccess(res))
            {
                NMLogSender.PVEGameEnd(MainSystem.current_PveData, grade, MainSystem.user.Gold, res);
                MainSystem.user.Gold = res.balance_gold;
                MainSystem.user.Cash = res.balance_cash;
                MainSystem.user.AddCardList(res.reward_list.card_list);

                // The callback can arrive after this component is destroyed. User data is already
                // updated by then, so only the UI steps are skipped, and true is still returned.
                if (this == null)
                    return true;

                ingamePveResult.OfflineGameReport_PVE(grade, res);
                SWCoroutineManager.StartSWCoroutine(this, OpenPveResultPopUp());
                MainSystem.ui.main.Menu.RefreshInfo();
                return true;
            }
            return false;
        });
    }

    public IEnumerator OpenPveResultPopUp()
    {
        yield return MainSystem.WaitSceneCoroutine(openResultDelayedTime);

        ingameInfo.SetEnableResult(false);

        ingamePveResult.OpenPopup();

        yield return SWCoroutineManager.StartSWCoroutine(this, ingamePveResult.PerformRewardGold(3));

        yield return MainSystem.WaitSceneCoroutine(0.1f);
    }
}
