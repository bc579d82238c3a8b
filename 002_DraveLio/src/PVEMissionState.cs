/*
 * Tracks one PVE mission condition during a match and shows its progress. MissionStateCheck stores
 * the mission's three star thresholds, resets the tracked value and builds a title format. The
 * event hooks for damage, death, card use and cost spent update missionCheckingValue when the
 * mission type matches, then redraw the title and light colour through SetMissionTitle.
 * GetCompleteState turns the value into a grade from 1 to 3 for the listed types, or 0 otherwise
 * and when the match is not complete. The timer methods record MissionCheckingTime and drive the
 * countdown display.
 */
using System;
using System.Text;
using UnityEngine;

public class PVEMissionState : MonoBehaviour
{
    [SerializeField]
    UILabel[] roundLabel;
    [SerializeField]
    UILabel[] missionTitle;

    [SerializeField]
    UISprite timerProgress;
    [SerializeField]
    UISprite[] lightSprite;
    [SerializeField]
    Color[] lightColorList;
    [SerializeField]
    string[] titleColorCodeList;
    [SerializeField]
    UILabel countDown;
    [SerializeField]
    UITweener[] countDownTweener;

    /// <summary>
    /// Thresholds for grades 1, 2 and 3, in that order.
    /// </summary>
    int[] checkConditions = new int[3];
    PvEMissionEnum curMissionType;
    long startCheckTime;
    float missionCheckingTime;
    /// <summary>
    /// The tracked quantity, whose meaning depends on curMissionType. It is a hit or death count,
    /// an HP percent, BP spent, a card count or a tower count.
    /// </summary>
    int missionCheckingValue;

    string explienFormat;

    public float MissionCheckingTime { get { return missionCheckingTime; } }

    TrainingPvEMissionData mission;

    public void MissionStateCheck(TrainingPvEData data)
    {
        if (data != null)
        {
            mission = GameBridge.GetTrainingPvEMission(MainSystem.current_PveData.PVE_MISSION_ID);

            if (mission != null)
            {
                // The key is built from the mission type and a fixed 3. The text's own placeholder
                // is filled with the grade-3 threshold before the progress suffix is appended, so
                // the suffix's {0}, {1} and {2} are left for SetMissionTitle.
                string formatstring = StringTable.Get(string.Format("PVE_TACTICAL_MISSION_{0}_{1}", mission.MISSION_TYPE, 3));
                StringBuilder v = new StringBuilder();
                v.Append(string.Format(formatstring, mission.STAR_VALUE_3));
                v.Append(" [{0}]{1}/{2}[-]");
                explienFormat = v.ToString();
                MissionStateCheck((PvEMissionEnum)mission.MISSION_TYPE, mission.STAR_VALUE_1, mission.STAR_VALUE_2, mission.STAR_VALUE_3);
            }
        }
    }

    public void MissionStateCheck(PvEMissionEnum type, int condition_1, int condition_2, int condition_3)
    {
        curMissionType = type;
        checkConditions[0] = condition_1;
        checkConditions[1] = condition_2;
        checkConditions[2] = condition_3;



        startCheckTime = TimerManager.currServerTime;
        missionCheckingTime = 0;
        missionCheckingValue = 0;

        switch (curMissionType)
        {
            case PvEMissionEnum.LEADER_HEALTH_POINT:
            case PvEMissionEnum.TOWER_HEALTH_POINT:
                // HP missions start at 100 percent and the own-tower mission at the current tower
                // count. Every other type starts at 0.
                missionCheckingValue = 100;
                break;
            case PvEMissionEnum.MY_TOWER_COUNT:
                missionCheckingValue = GetTowerCount(UnitManager.MyTeam);
                break;
        }

        SetMissionTitle();
    }

    public int GetCompleteState(bool isComplete)
    {
        int completeState = 0;

        if (isComplete)
        {
            switch (curMissionType)
            {
                case PvEMissionEnum.ATTACKED_MY_LEADER:
                case PvEMissionEnum.USING_CARD_COUNT:
                case PvEMissionEnum.USING_BP:
                case PvEMissionEnum.MY_LEADER_DEATH_COUNT:
                    completeState = GetClearStateProc_Desc();
                    break;
                case PvEMissionEnum.LEADER_HEALTH_POINT:
                case PvEMissionEnum.TOWER_HEALTH_POINT:
                case PvEMissionEnum.MY_TOWER_COUNT:
                case PvEMissionEnum.ENEMY_TOWER_COUNT:
                    completeState = GetClearStateProc_ASC();
                    break;
            }
        }

        return completeState;
    }

    /// <summary>
    /// For missions where a higher value is better. Checks thresholds from grade 3 down and returns
    /// the first one reached. For example, thresholds 50, 70, 90 with value 75 give grade 2. A
    /// value below all thresholds still gives 1.
    /// </summary>
    int GetClearStateProc_ASC()
    {
        for (int i = 0; i < checkConditions.Length; ++i)
        {
            int conditionIndex = checkConditions.Length - i - 1;
            if (missionCheckingValue >= checkConditions[conditionIndex])
                return conditionIndex + 1;
        }

        return 1;
    }

    /// <summary>
    /// For missions where a lower value is better. A value above the grade-1 threshold gives 1.
    /// Otherwise the first threshold the value meets or passes decides: an exact match gives that
    /// grade, and a higher value gives the grade before it. For example, with thresholds 10, 5, 2,
    /// value 7 gives 1, value 5 gives 2, value 3 gives 2 and value 0 gives 3.
    /// </summary>
    int GetClearStateProc_Desc()
    {
        if (checkConditions[0] < missionCheckingValue)
            return 1;

        for (int i = 0; i < checkConditions.Length; ++i)
        {
            int conditionIndex = i;
            if (missionCheckingValue >= checkConditions[conditionIndex])
            {
                if (missionCheckingValue > checkConditions[conditionIndex])
                    return conditionIndex;

                return conditionIndex + 1;
            }
        }

        return checkConditions.Length;
    }

    /// <summary>
    /// Counts down from waittingTime. The display shows the remaining time truncated to whole
    /// seconds, and the bar fills by remaining over total. timeOut runs on every call once time has
    /// run out. For example, waittingTime 30 and flowTime 12.6 show 17 with fill 0.58.
    /// </summary>
    public void UpdateReadyTimer(float flowTime, float prevFlowTime, float waittingTime, Action timeOut = null)
    {
        var ratio = waittingTime - flowTime;

        if (ratio < 0)
        {
            ratio = 0;
            if (timeOut != null)
                timeOut();
        }

        UpdateCountDown((int)ratio);

        // The recorded mission time adds the previous phase's elapsed time to this one.
        missionCheckingTime = flowTime + prevFlowTime;
        timerProgress.fillAmount = ratio / waittingTime;
    }

    /// <summary>
    /// The last shown countdown value. It starts at 0, so a first call with 0 neither restarts the
    /// tweens nor sets the label.
    /// </summary>
    int tempTime = 0;

    void UpdateCountDown(int time)
    {
        if (tempTime != time)
        {
            tempTime = time;

            // Each new whole second restarts every tweener from its beginning.
            for (int i = 0; i < countDownTweener.Length; ++i)
            {
                countDownTweener[i].enabled = true;

                countDownTweener[i].ResetToBeginning();
                countDownTweener[i].PlayForward();
            }

            countDown.text = time.ToString();
        }
    }

    /// <summary>
    /// Counting-up phase: records flowTime as the mission time and keeps the bar full.
    /// </summary>
    public void UpdateTimer(float flowTime, float prevFlowTime)
    {
        missionCheckingTime = flowTime;
        timerProgress.fillAmount = 1;
    }

    public void UpdateRound(int curRound, int maxRound)
    {
        for (int i = 0; i < roundLabel.Length; i++)
        {
            roundLabel[i].text = string.Format("{0} {1}/{2}", StringTable.Get("PVE_INGAME_ROUND"), curRound, maxRound);
        }
    }

    public void OnDamagedEvent(Unit unit)
    {
        // Only HP and leader-hit missions react, and only to units on the player's team.
        if ((curMissionType == PvEMissionEnum.LEADER_HEALTH_POINT || curMissionType == PvEMissionEnum.ATTACKED_MY_LEADER || curMissionType == PvEMissionEnum.TOWER_HEALTH_POINT) &&
            unit != null && unit.team == UnitManager.MyTeam)
        {
            if (unit.IsLeader)
            {
                if (curMissionType == PvEMissionEnum.ATTACKED_MY_LEADER)
                {
                    missionCheckingValue++;
                    SetMissionTitle();
                }
                else if (curMissionType == PvEMissionEnum.LEADER_HEALTH_POINT)
                {
                    // The HP ratio is clamped to 0–1, scaled to 0–100 and truncated to a whole
                    // percent.
                    float currHp = Mathf.Clamp01(unit.property.Hp / unit.property.MaxHp) * 100f;
                    missionCheckingValue = (int)currHp;
                    SetMissionTitle();
                }
            }
            else if (unit.UnitType == GameEntityMajorType.Entity_Tower)
            {
                if (curMissionType == PvEMissionEnum.TOWER_HEALTH_POINT)
                {
                    // The value follows whichever own tower was damaged last, not a sum or the
                    // lowest.
                    float currHp = Mathf.Clamp01(unit.property.Hp / unit.property.MaxHp) * 100f;
                    missionCheckingValue = (int)currHp;
                    SetMissionTitle();
                }
            }
        }
    }

    public void OnConsumeCoset(int cardID, int cost)
    {
        if (curMissionType == PvEMissionEnum.USING_BP)
        {
            if (curMissionType == PvEMissionEnum.USING_BP)
            {
                // Each spent cost is added, so the value is the total BP spent.
                missionCheckingValue += cost;
                SetMissionTitle();
            }
        }
    }

    public void OnUsingCardEvent(CardProperty cardProp)
    {
        if (curMissionType == PvEMissionEnum.USING_CARD_COUNT)
        {
            if (cardProp != null && curMissionType == PvEMissionEnum.USING_CARD_COUNT)
            {
                missionCheckingValue++;
                SetMissionTitle();
            }
        }
    }

    public void OnDeathEvent(Unit unit)
    {
        // Leader deaths and tower losses are counted on the player's team, and tower losses on the
        // other team for the enemy-tower mission.
        if ((curMissionType == PvEMissionEnum.MY_LEADER_DEATH_COUNT || curMissionType == PvEMissionEnum.MY_TOWER_COUNT || curMissionType == PvEMissionEnum.ENEMY_TOWER_COUNT) && unit != null)
        {
            if (unit.team == UnitManager.MyTeam)
            {
                if (unit.IsLeader && curMissionType == PvEMissionEnum.MY_LEADER_DEATH_COUNT)
                {
                    missionCheckingValue++;
                    SetMissionTitle();
                }
                else if (unit.UnitType == GameEntityMajorType.Entity_Tower && curMissionType == PvEMissionEnum.MY_TOWER_COUNT)
                {
                    // Recounts the team's towers from the unit list instead of decrementing.
                    missionCheckingValue = GetTowerCount(UnitManager.MyTeam);
                    SetMissionTitle();
                }
            }
            else
            {
                if (unit.UnitType == GameEntityMajorType.Entity_Tower && curMissionType == PvEMissionEnum.ENEMY_TOWER_COUNT)
                {
                    missionCheckingValue++;
                    SetMissionTitle();
                }
            }
        }
    }

    int GetTowerCount(TeamType team)
    {
        // Returns 0 unless the current UI is the PVE game screen.
        var ingame = MainSystem.ui.current as Game_PVEMode;
        if (ingame == null) return 0;

        int count = 0;
        var list = UnitManager.TeamUnitList(team);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].UnitType == GameEntityMajorType.Entity_Tower)
                count++;
        }

        return count;
    }

    void SetMissionTitle()
    {
        // The grade becomes an index into the colour lists; for example, grade 2 picks
        // lightColorList[1] and titleColorCodeList[1]. Grade 0, or an index past lightColorList,
        // leaves the title and lights unchanged.
        int state = GetCompleteState(true);
        state -= 1;

        if (state >= 0 && lightColorList != null && lightColorList.Length > state)
        {
            for (int i = 0; i < missionTitle.Length; i++)
            {
                missionTitle[i].text = string.Format(explienFormat, titleColorCodeList[state], missionCheckingValue, mission.STAR_VALUE_3);
            }

            for (int i = 0; i < lightSprite.Length; ++i)
            {
                lightSprite[i].color = lightColorList[state];
            }
        }
    }
}
