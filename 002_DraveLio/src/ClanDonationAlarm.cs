/*
 * Shows a short animated banner announcing a clan member's card donation, and clicking it takes
 * the player to the clan donation page. The banner starts hidden. EnableAlarm fills the label and
 * card tint from a TopMenuAlert.DonationAlarm, and StartAlarm shows the banner and replays every
 * tweener from the start. ShowMessage runs this as a coroutine and then waits cycleOffset seconds,
 * which gives the banner a minimum time on screen. SWCoroutineManager coroutines are stopped on
 * disable and destroy.
 */
using System.Collections;

using UnityEngine;
using TordeVia;
public class ClanDonationAlarm : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private GameObject alarmObject;
    [SerializeField]
    private UISprite cardSprite;
    [SerializeField]
    private UILabel textLabel;

    [Header("Alarm")]
    [SerializeField]
    private UITweener[] tweeners;
    [SerializeField, Header("알람 최소 유지 시간")]
    private float cycleOffset = 1f;

    /// <summary>
    /// Static, so one value is shared by every instance; only OnClick sets it here.
    /// </summary>
    public static bool bClickDonationAlarm;

    public void Awake()
    {
        if (null != alarmObject)
        {
            alarmObject.SetActive(false);
        }
    }

    public void EndTween()
    {
        if (null != alarmObject)
        {
            alarmObject.SetActive(false);
        }
    }

    public void StartAlarm()
    {
        if (null != alarmObject)
        {
            alarmObject.SetActive(true);
        }

        // Resetting before PlayForward restarts an alarm that is already animating instead of
        // continuing from where it is.
        for (int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].ResetToBeginning();
            tweeners[i].PlayForward();
        }
    }

    public void DisableAlarm()
    {
        if (null != alarmObject)
        {
            alarmObject.SetActive(false);
        }

        for (int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].ResetToBeginning();
        }
    }

    public void EnableAlarm(TopMenuAlert.DonationAlarm _info)
    {
        UpdateLabel(_info);

        StartAlarm();
    }

    void UpdateLabel(TopMenuAlert.DonationAlarm _info)
    {
        Configuration.GradeColorList gradeColorList = (MainSystem.config.GetGradeColor(_info.cardGrade));
        cardSprite.color = gradeColorList.Basic;

        // The localized format gets the sender name, card name and card count as arguments 0, 1
        // and 2.
        textLabel.text = string.Format(StringTable.Get("DONATION_ALERT_ONLINE"),
                _info.userName, _info.cardName, _info.cardCnt);
    }

    public IEnumerator ShowMessage(TopMenuAlert.DonationAlarm alarm)
    {
        EnableAlarm(alarm);
        yield return SWCoroutineManager.WaitForSeconds(cycleOffset);
    }

    private void OnDisable()
    {
        SWCoroutineManager.StopAllSWCoroutines(this);
    }

    public void OnClick()
    {
        // While guild content is closed, only a toast appears and the click flag is left
        // unchanged.
        if (MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD) == false)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"),
                1));
            return;
        }

        bClickDonationAlarm = true;

        // On the clan screen, the donation page scrolls to the player's own donation and any other
        // page loads donations. From any other screen, the main menu navigates there.
        ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
        if (clanUI != null)
        {
            if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanDonation)
            {
                clanUI.clanDonation.scrollView.GoToMyDonation();
            }
            else
            {
                clanUI.GetClanDonationProc(true);
            }
        }
        else
        {
            MainSystem.ui.main.Menu.MoveToClanDonation();
        }
    }

    public void OnDestroy()
    {
        StopAllCoroutines();
        SWCoroutineManager.StopAllSWCoroutines(this);
    }
}
