/*
 * Tutorial popup that freezes TimerManager while it is shown and restores normal speed when it is
 * hidden. OnOk activates an AI card, shows a confirmation popup, closes itself and turns on the
 * auto-card option.
 */
using UnityEngine;

public class TutorialBPFullAlarmPopup : MonoBehaviour
{
    void OnEnable()
    {
        TimerManager.timeScale = 0f;
    }

    void OnDisable()
    {
        TimerManager.timeScale = 1f;
    }    

    public void OnOk()
    {
        UnitManager.ActivateAiCard(0, MainSystem.usn, true);
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("TUTO_IN_TEXT_28"), true);
        gameObject.SetActive(false);
        DraveLioDK.SetGlobalBool("Option.AutoCard", true);
    }

    public void OnCancel()
    {
        gameObject.SetActive(false);
    }
}
