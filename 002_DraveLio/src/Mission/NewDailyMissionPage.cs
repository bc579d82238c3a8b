/*
 * Drives the daily mission page. Show stores the reward request callbacks, fills the mission list
 * and ticket progress, and starts two coroutines. One waits until no request, popup or mission
 * toast is active, then refreshes the bonus list and plays its progress effect. The other updates
 * both remaining-time labels until either timer ends, then locks the receive buttons and shows a
 * timeout popup. Clicks on mission and bonus items go back through the stored callbacks, and items
 * are pooled by index.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using GraphicsUtil;
using TordeVia;
using UnityEngine;
#endregion

namespace Mission
{
  public class NewDailyMissionPage : MonoBehaviour
  {
    [SerializeField]
    private UiParticleRenderQueue particleRenderQueue;
    [SerializeField]
    private UILabel remainTiem;
    [SerializeField]
    private GameObject allReceiveBtn;
    [SerializeField]
    private MissionItem prefab;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private GameObject groupProgressed;
    [SerializeField]
    private GameObject groupComplete;
    [SerializeField]
    private UISprite groupMissionProgress;
    [SerializeField]
    private UILabel groupMissionPersentage;
    [SerializeField]
    private GameObject tooltipToggle;
    [SerializeField]
    private UILabel tooltipText;

    private DailyMissionWrapper dailyMission;

    private List<MissionItem> missionList = new List<MissionItem>();

    private Action<DailyMissionInfoData> reqestMissionReward;
    private Action<DailyMissionInfoData, DailyMissionBonusData> reqestMissionBonusReward;

    [SerializeField]
    private Transform impactEffectRoot;
    [SerializeField]
    private GameObject effectComplete;
    [SerializeField]
    private UILabel bonusMissionProgress;
    [SerializeField]
    private GameObject bonusMissionChangedEffect;
    [SerializeField]
    private AudioClip bonusMissionChangedSound;
    [SerializeField]
    private UILabel bonusMissionMaximum;
    [SerializeField]
    private UILabel bonusMissionRemainTiem;
    [SerializeField]
    private DailyMissionBonusItem bonusMissionPrefab;
    [SerializeField]
    private UIGrid bonusMissionGrid;

    private DailyMissionBonusWrapper dailyMissionBonus;

    private List<DailyMissionBonusItem> bonusMissionList = new List<DailyMissionBonusItem>();
    private int cacheBonusMissionProceed = -1;

    private Coroutine timerEnumerator = null;
    private Coroutine bonusCompleteEnumerator = null;

    /// <summary>
    /// Shows the configured credit pack reward range, with each bound formatted through
    /// StringTable.GetNumber using N0.
    /// </summary>
    public void OpenTooltip()
    {
      tooltipToggle.SetActive(true);
      tooltipText.text = string.Format("{0} ~ {1}", StringTable.GetNumber("N0", MainSystem.config.CREDIT_PACK_REWARD_MIN), StringTable.GetNumber("N0", MainSystem.config.CREDIT_PACK_REWARD_MAX));
    }

    public void CloseTooltip()
    {
      tooltipToggle.SetActive(false);
    }

    /// <summary>
    /// Stops each coroutine only if it was started: the timer through MainSystem.ui.current, and
    /// the bonus effect on this component.
    /// </summary>
    void OnDestroy()
    {
      if (null != timerEnumerator && null != MainSystem.ui.current)
      {
        MainSystem.ui.current.StopCoroutine(timerEnumerator);
      }

      if (null != bonusCompleteEnumerator)
      {
        StopCoroutine(bonusCompleteEnumerator);
      }
    }

    /// <summary>
    /// UpdateUI runs before the timer starts, so its StopCoroutine ends any timer left from an
    /// earlier Show before timerEnumerator is replaced. A pending bonus effect coroutine is also
    /// stopped before a new one starts.
    /// </summary>
    public void Show(Action<DailyMissionInfoData> _reqestMissionReward,
                        Action<DailyMissionInfoData, DailyMissionBonusData> _reqestMissionBonusReward)
    {
      reqestMissionReward = _reqestMissionReward;
      reqestMissionBonusReward = _reqestMissionBonusReward;

      UpdateUI(MainSystem.mission.CurrentDailyMission);

      if (null != bonusCompleteEnumerator)
      {
        StopCoroutine(bonusCompleteEnumerator);
      }
      bonusCompleteEnumerator = StartCoroutine(ShowBonusCompleteEffect(MainSystem.mission.CurrentDailyBonusMission));

      timerEnumerator = StartCoroutine(TimerCoroutine(dailyMission.DisplayTime_End,
                                                      MainSystem.mission.CurrentDailyBonusMission.DisplayTime_End,
                                                      StringTable.Get("MISSION_MSG_END"),
                                                      delegate ()
                                                      {
                                                        MainSystem.ui.main.Menu.RefreshInfo();
                                                      }));
    }



    /// <summary>
    /// Fills bonus items by index and creates one only when the pool is shorter than the index.
    /// Entries missing either info or bonus data are skipped.
    /// </summary>
    private void UpdateBonusUI(DailyMissionBonusWrapper missionBonus)
    {
      this.dailyMissionBonus = missionBonus;


      for (int i = 0; i < dailyMissionBonus.MissionCount; ++i)
      {
        var missionInfoData = dailyMissionBonus.GetAtInfo(i);

        if (null != missionInfoData)
        {
          var bonusInfoData = dailyMissionBonus.GetAtBonusInfo(i);

          if (null != bonusInfoData)
          {
            DailyMissionBonusItem bonus = null;

            if (bonusMissionList.Count <= i)
            {
              bonus = Instantiate(bonusMissionPrefab);
              bonusMissionList.Add(bonus);

              bonus.gameObject.SetActive(true);
              bonus.transform.parent = bonusMissionGrid.transform;
              bonus.transform.localPosition = Vector3.zero;
              bonus.transform.localScale = Vector3.one;
            }

            var state = dailyMissionBonus.GetAtState(i);
            var proceed = dailyMissionBonus.GetAtProceed(i);
            var maximum = dailyMissionBonus.GetAtMaximum(i);

            bonusMissionList[i].UpdateUI(missionInfoData, bonusInfoData, state, proceed, maximum);
          }
        }
      }


      bonusMissionGrid.Reposition();

      bonusMissionProgress.text = string.Format("{0}",
                                                dailyMissionBonus.LastMissionProceed);

      bonusMissionMaximum.text = string.Format("/ {0}",
                                               dailyMissionBonus.LastMissionInfoData.MISSION_Value);

      // cacheBonusMissionProceed starts at -1, so the first update only records the value. Later
      // updates play the effect and sound when the last mission's progress differs, e.g. 3 then 4.
      if (cacheBonusMissionProceed >= 0 && cacheBonusMissionProceed != dailyMissionBonus.LastMissionProceed)
      {
        var complete = ResourceManager.Instantiate(effectComplete);
        complete.transform.parent = bonusMissionProgress.transform;
        complete.transform.localScale = Vector3.one;

        AudioManager.PlaySFX2D(bonusMissionChangedSound, AudioLoopType.NonLoop);

        EffectUtil.Spawn(complete, Vector3.zero, true, false, 1.0f, 0.0f, false, true, null);
      }

      cacheBonusMissionProceed = dailyMissionBonus.LastMissionProceed;

      if (null != particleRenderQueue)
      {
        particleRenderQueue.Refresh();
      }
    }

    /// <summary>
    /// Each wait polls once per frame, in order: a pending web request, open popups, then a visible
    /// mission toast. The bonus list and its change effect update only after all three are clear.
    /// </summary>
    private IEnumerator ShowBonusCompleteEffect(DailyMissionBonusWrapper missionBonus)
    {
      while (WWWHelper.IsRequesting == true)
      {
        yield return null;
      }

      while (MainSystem.ui.main.Popup.IsEmpty == false)
      {
        yield return null;
      }

      while (MainSystem.ui.main.Popup.toastMission.Enable == true)
      {
        yield return null;
      }

      UpdateBonusUI(missionBonus);
    }

    public void UpdateUI(DailyMissionWrapper mission)
    {
      dailyMission = mission;

      // The two objects are always opposite: progress while Ticket is below DAILY_POINT_MAX,
      // complete at or above it.
      groupProgressed.SetActive((int)GameBridge.Setting.DAILY_POINT_MAX > MainSystem.user.Ticket);
      groupComplete.SetActive((int)GameBridge.Setting.DAILY_POINT_MAX <= MainSystem.user.Ticket);

      // E.g. DAILY_POINT_MAX 100 and Ticket 40 give "40 / 100" and a fill of 0.4.
      if ((int)GameBridge.Setting.DAILY_POINT_MAX > MainSystem.user.Ticket)
      {
        groupMissionPersentage.text = string
          .Format("{0} / {1}", Mathf.Min(MainSystem.user.Ticket, (int)GameBridge.Setting.DAILY_POINT_MAX),
                  GameBridge.Setting.DAILY_POINT_MAX);

        groupMissionProgress.fillAmount = Mathf.Min((float)MainSystem.user.Ticket / (int)GameBridge.Setting.DAILY_POINT_MAX,
                                                    1.0f);
      }

      // The receive-all button shows only while at least one mission reports Complete.
      allReceiveBtn.SetActive(dailyMission.GetMissionStateCount(MissionState.Complete) > 0);

      for (int i = 0; i < dailyMission.MissionCount; ++i)
      {
        MissionItem m = null;

        if (missionList.Count <= i)
        {
          m = Instantiate(prefab);
          missionList.Add(m);

          m.gameObject.SetActive(true);
          m.transform.parent = grid.transform;
          m.transform.localPosition = Vector3.zero;
          m.transform.localScale = Vector3.one;
        }

        var state = dailyMission.GetAtState(i);
        var proceed = dailyMission.GetAtProceed(i);
        var maximum = dailyMission.GetAtMaximum(i);
        missionList[i].UpdateUI(dailyMission.GetAtInfo(i), state);
        missionList[i].SetMissionProgress(proceed, maximum);
      }

      // Finds the first tier whose daily count equals the number of items now in the list.
      // startTierId holds that tier's zero-based index, while FindTier takes a one-based id. If no
      // tier matches, it stays 1.
      int startTierId = 1;
      for (int i = 0; i < GameBridge.GetMaxTierId(); ++i)
      {
        if ((int)GameBridge.FindTier(i + 1, 1).MISSION_DAILY_COUNT == missionList.Count)
        {
          startTierId = i;
          break;
        }
      }

      int maxTierId = GameBridge.GetMaxTierId();
      // Each later tier adds items for the count beyond what the list already holds, filled from
      // that tier's data. E.g. 5 items with tier counts 5, 7, 9 add items 5–6 from the second tier
      // and 7–8 from the third. A count not above the list size adds nothing.
      for (int i = startTierId; i < maxTierId; ++i)
      {
        int alreadyCount = missionList.Count;
        var tierData = GameBridge.FindTier(i + 1, 1);
        var newCount = (int)tierData.MISSION_DAILY_COUNT - alreadyCount;

        for (int j = alreadyCount; j < alreadyCount + newCount; ++j)
        {
          MissionItem m = null;

          if (missionList.Count <= j)
          {
            m = Instantiate(prefab);
            missionList.Add(m);

            m.gameObject.SetActive(true);
            m.transform.parent = grid.transform;
            m.transform.localPosition = Vector3.zero;
            m.transform.localScale = Vector3.one;
          }

          missionList[j].UpdateUI(tierData);
        }
      }

      grid.Reposition();

      // Stops the running timer; Show relies on this before starting a new one.
      if (null != timerEnumerator)
      {
        StopCoroutine(timerEnumerator);
      }
    }

    /// <summary>
    /// The item is marked received before the request goes out; without a callback the click does
    /// nothing.
    /// </summary>
    public void OnClickCompleteMissionBonus(DailyMissionBonusItem item)
    {
      if (reqestMissionBonusReward != null)
      {
        item.ReceivedBonusReward();
        reqestMissionBonusReward(item.DailyMissionInfo, item.DailyMissionBonusInfo);
      }
    }

    /// <summary>
    /// Ignored while the item is locked by timeout or delayed by SetReceiveButtonLock. A full
    /// ticket count blocks the request with a popup.
    /// </summary>
    public void OnClickCompleteMission(MissionItem item)
    {
      if (false == item.isButtonLock && false == item.isDelayed)
      {
        // 티켓 수량 제한
        if (MainSystem.user.Ticket >= (int)GameBridge.Setting.DAILY_POINT_MAX)
        {
          MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "DAILY_MISSION_MSG_FULL_TICKET");
          return;
        }

        if (reqestMissionReward != null)
        {
          reqestMissionReward(item.DailyMissionInfo);
        }
      }
    }

    /// <summary>
    /// The labels are written before the completion check, so the final remaining text is shown
    /// once more. The loop ends as soon as either the daily or the bonus timer completes, checking
    /// every 0.1 seconds.
    /// </summary>
    private IEnumerator TimerCoroutine(LeftTimer _timer, LeftTimer _bonusTimer, string timeOutMsg, Action timeOutProc = null)
    {
      while (true)
      {
        remainTiem.text = _timer.LeftTimeText;
        bonusMissionRemainTiem.text = _bonusTimer.LeftTimeText;

        if (_timer.IsComplete == true || _bonusTimer.IsComplete == true)
        {
          break;
        }

        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.1f));
      }

      // Receive buttons are locked before the popup, and timeOutProc runs only when the popup's OK
      // is pressed.
      DisableReceiveBTN();
      MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, timeOutMsg, _onOkEvent: delegate ()
                                          {
                                            if (timeOutProc != null)
                                            {
                                              timeOutProc();
                                            }
                                          });
    }

    /// <summary>
    /// Sets isButtonLock on every item; nothing on this page clears it.
    /// </summary>
    public void DisableReceiveBTN()
    {
      for (int i = 0; i < missionList.Count; i++)
      {
        missionList[i].isButtonLock = true;
      }
    }

    /// <summary>
    /// Uses isDelayed, which is separate from isButtonLock; both must be false for
    /// OnClickCompleteMission to send a request.
    /// </summary>
    public void SetReceiveButtonLock(bool isPossible)
    {
      for (int i = 0; i < missionList.Count; i++)
      {
        missionList[i].isDelayed = !isPossible;
      }
    }
  }
}
