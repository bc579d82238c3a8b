using UnityEngine;

/// <summary>
/// Skip-tutorial popup: enabling it pauses game time, OnOk ends the tutorial, OnCancel resumes and
/// pushes the match finish time back by the pause.
/// </summary>
public class TutorialCancelPopup : MonoBehaviour {

    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UIPanel panel;

    private long pauseTime; 

	void Awake () {
        panel.sortingOrder = 400;
        label.text = StringTable.Get("TUTO_IN_TEXT_67");
	}

    private void OnEnable()
    {
        // Recorded before pausing so OnCancel can measure how long the popup stayed open.
        pauseTime = TimeUtil.GetCurrentTimestamp();
        TimerManager.PauseTimeScale();
        Debug.LogWarning(string.Format("OnEnable - TimeScale : {0}, {1}", TimerManager.timeScale, TimerManager.timeScaleWeight), null, LogFilter.SYSTEM);
    }

    public void OnOk()
    {
        NMLogSender.TutorialEnd(1);

        // Time is restored before the scene load so the next scene does not start paused.
        TimerManager.timeScale = 1;
        gameObject.SetActive(false);
        
        NGUIExtentsion.EnableEventMask(MainSystem.ui.camera, true);

        var tutorial = MainSystem.ui.Get<TutorialGame>();
        if (tutorial != null)
        {
            tutorial.isSkip = true;
            tutorial.nextScene = SceneEnum.Lobby;
            tutorial.LoadNextLevelProc();
        }

        Debug.LogWarning(string.Format("OnOk - TimeScale : {0}, {1}", TimerManager.timeScale, TimerManager.timeScaleWeight), null, LogFilter.SYSTEM);
    }

    public void OnCancel()
    {
        var tutorial = MainSystem.ui.Get<TutorialGame>();
        if (tutorial != null)
        {
            tutorial.isOpenPopup = false;

            TimerManager.ResumeTimeScale();
            // Elapsed pause in timestamp units, scaled by Unity's time scale, e.g. 5 units at
            // scale 1 adds 5 to the finish time.
            var result = (float)(TimeUtil.GetCurrentTimestamp() - pauseTime) * Time.timeScale;
            tutorial.ingameInfo.ApplyPauseToFinishTime(result);

            // Only the first slot's effect render queue is reset, and only when the slot list is
            // non-empty.
            if (tutorial.GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList != null && tutorial.GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList.Length > 0)
            {
                tutorial.GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList[0].SetSkillEffectRenderQueue(-1);
            }

            tutorial.CancelSkipPopupEvent();
        }
        else
        {
            // Without a tutorial there is no pause to account for, so time is just restored to
            // normal speed.
            TimerManager.timeScale = 1;
        }
    
        gameObject.SetActive(false);
        Debug.LogWarning(string.Format("OnCancel - TimeScale : {0}, {1}", TimerManager.timeScale, TimerManager.timeScaleWeight), null, LogFilter.SYSTEM);
    }
}
