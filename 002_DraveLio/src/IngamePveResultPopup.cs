/*
 * Shows the end-of-stage result for a single-player PvE training stage: the win or lose title,
 * stars, mission goals, the gold reward, and buttons to retry, go to the next stage or return.
 * OfflineGameReport_PVE has to run before OpenPopup, because it stores the star count and gold
 * that OpenPopup, the button setup and PerformRewardGold all read. OpenPopup builds the visuals
 * and starts a delayed second sound and a 600-second timer that returns to the chapter list on its
 * own. It also starts a chapter-clear alert when the chapter mission is complete but its group
 * reward is not yet taken. The button handlers close the emotion root, stop the timed coroutines,
 * and then reload this stage, load the next one, or go to the chapter list through NextLevel.
 */
using DG.Tweening;
using Mission;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngamePveResultPopup : PopupSystem
{
    public GameObject[] ResultToggle;
    public GameObject[] StarToggles;

    public AudioClip completeSound1;
    public AudioClip completeSound2;
    public UIPlaySound backSound;

    /// <summary>
    /// Gold gained, copied from the server result in OfflineGameReport_PVE; it stays 0 until that
    /// call.
    /// </summary>
    long creditGet = 0;

    //NextStageTimer&AutoWaveChangeFlag
    const float AUTO_COMEBACK_LOBBY_TIME = 600f;            //공용 10분
    /// <summary>
    /// Handle for the delayed second result sound. PlayResultSound nulls it when done, so later
    /// stop calls skip a finished coroutine.
    /// </summary>
    TordeVia.SWCoroutine playResultSoundProc;
    /// <summary>
    /// Handle for the auto-return timer; OpenPopup replaces it and OnDestroy stops it.
    /// </summary>
    TordeVia.SWCoroutine comebackLobbyProc;
    //\NextStageTimer&AutoWaveChangeFlag

    [SerializeField] private UIWidget[] anchorList;

    #region Buttons
    [HeaderAttribute("button")]
    [SerializeField] private GameObject btnOKToggle;
    [SerializeField] private GameObject btnOKOffToggle;

    [SerializeField] private GameObject btnNextGameToggle;
    [SerializeField] private GameObject btnNextGameOffToggle;

    [SerializeField] private GameObject btnRollbackToggle;
    [SerializeField] private GameObject btnRollbackOffToggle;
    #endregion

    #region Reward
    [HeaderAttribute("reward")]
    [SerializeField] private GameObject goodsRewardToggle;
    [SerializeField] private GameObject noRewardToggle;
    [SerializeField] private UISprite creditRewardIcon;
    [SerializeField] private UILabel creditGetLabel;
    [SerializeField] private UILabel noRewardLabel;
    #endregion

    #region StageExplain
    [HeaderAttribute("Stage Explain")]
    [SerializeField] private UILabel stageLabel;                //stage label
    [SerializeField] private UILabel clearLabel;                //label

    [SerializeField] private UILabel[] missionStarLabels_1;     //missionLabel[0]

    [SerializeField] private UILabel[] missionStarLabels_2;     //missionLabel[1]

    [SerializeField] private UILabel[] missionStarLabels_3;     //missionLabel[2]

    [SerializeField] private GameObject[] arrStarToggle;        //Stage star toggle

    [SerializeField] private GameObject blockToggle;

    [SerializeField] private GameObject clearInfoRoot;

    [SerializeField] private UILabel failTipInfo;

    [SerializeField] private UITweener[] arrTweener;
    #endregion

    /// <summary>
    /// Next stage looked up by SetNextGameButton and loaded by OnNextGame.
    /// </summary>
    TrainingPvEData nextStageData;

    /// <summary>
    /// Stars earned; 0 or less is treated as a failed stage everywhere in this class.
    /// </summary>
    int completeStarCount = 0;

    /// <summary>
    /// Once started this handle is never set back to null here, so OnTweenFinished leaves the back
    /// button to RewardGuidePopup.
    /// </summary>
    Coroutine RewardGuidePopupCoroutine;    // 챕터 클리어 팝업 코루틴

    private void Start()
    {
        // Content stays hidden until OpenPopup turns it on.
        this.m_ObjectRoot.SetActive(false);
    }

    private void OnDestroy()
    {
        // Stops both kinds of coroutine so neither the delayed sound nor the scene change runs
        // after the popup is destroyed.
        if (playResultSoundProc != null)
        {
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, playResultSoundProc);
            playResultSoundProc = null;
        }
        if (comebackLobbyProc != null)
        {
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, comebackLobbyProc);
            comebackLobbyProc = null;
        }
        StopAllCoroutines();
    }

    public override void OpenPopup()
    {
        // Repeated opens while visible do nothing, so the setup, sounds and timers run once per
        // showing.
        if (IsVisible == false)
        {
            float aspect = MathUtil.GetAspectScale(transform);
            // Scales down on narrow screens but never enlarges above 1.
            transform.localScale = Vector3.one * Mathf.Min(aspect, 1f);

            m_ObjectRoot.SetActive(true);
            MainSystem.ui.Get<SingleModeGame>().CloseNormalUI();

            for (int i = 0; i < anchorList.Length; ++i)
            {
                // Re-anchors the widgets to the current scene root so the layout follows that
                // scene.
                anchorList[i].SetAnchor(MainSystem.ui.current.gameObject);
            }

            // The blocking layer appears only for a negative star count.
            blockToggle.SetActive(completeStarCount < 0);

            SetCompleteTitle(completeStarCount);
            SetOkAndRollbackButton();
            SetNextGameButton(completeStarCount);

            // Lights the first N stars, e.g. 2 stars turns on indices 0 and 1.
            for (int i = 0; i < StarToggles.Length; ++i)
            {
                StarToggles[i].SetActive(i < completeStarCount);
            }

            SetStageExplain(MainSystem.current_PveData, completeStarCount);

            // Picks the reward panel by stars, replacing the gold-based choice made in
            // OfflineGameReport_PVE; PerformRewardGold chooses again using both values.
            noRewardToggle.SetActive(0 >= completeStarCount);
            goodsRewardToggle.SetActive(0 < completeStarCount);

            // The first sound plays now and the second 2.7 s later; any earlier instance is
            // stopped first so two never overlap.
            AudioManager.PlaySFX2D(completeSound1, AudioLoopType.NonLoop);
            if (playResultSoundProc != null)
                TordeVia.SWCoroutineManager.StopSWCoroutine(this, playResultSoundProc);
            playResultSoundProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, PlayResultSound(completeSound2, 2.7f), null);
            if (comebackLobbyProc != null)
                TordeVia.SWCoroutineManager.StopSWCoroutine(this, comebackLobbyProc);
            comebackLobbyProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, ComebackLobbyProc(), null);

            // 챕터 스테이지 wave 클리어 시 
            MissionWrapper mission = MainSystem.mission.GetPvEMission(MainSystem.current_PveData.CHAPTER_ID);
            // Shows the chapter-clear alert only if the chapter mission is complete and its group
            // reward has not been taken.
            if (mission != null && mission.CurrentMissionState == MissionState.Complete && mission.gainGroupReward == false)
            {
                RewardGuidePopupCoroutine = StartCoroutine(RewardGuidePopup());                
            }            
        }
    }

    /// <summary>
    /// Enables the back button after the intro tween, unless the chapter-clear coroutine was
    /// started, which enables it itself.
    /// </summary>
    public void OnTweenFinished()
    {
        if (RewardGuidePopupCoroutine == null)
        {
            BackButtonScope.Use = true;
        }
    }

    /// <summary>
    /// Reloads the same stage. The SW coroutines are stopped first so the auto-return timer cannot
    /// fire in the reloaded level; nothing else happens if the current scene is not Game_PVEMode.
    /// </summary>
    public void OnRollback()
    {
        SingleModeGame singleGame = MainSystem.ui.Get<SingleModeGame>();
        if (singleGame != null)
            singleGame.CloseEmotionRoot();

        TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
        Game_PVEMode game = MainSystem.ui.current as Game_PVEMode;

        if (game != null)
        {
            if (game.PausePopup.Opened())
                game.PausePopup.Close();

            game.GameLevelReload(MainSystem.current_PveData);          // pve
        }
    }

    /// <summary>
    /// Loads the stage stored by SetNextGameButton, after the same cleanup as OnRollback.
    /// </summary>
    public void OnNextGame()
    {
        SingleModeGame singleGame = MainSystem.ui.Get<SingleModeGame>();
        if (singleGame != null)
            singleGame.CloseEmotionRoot();

        TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
        Game_PVEMode game = MainSystem.ui.current as Game_PVEMode;

        if (game != null)
        {
            if (game.PausePopup.Opened())
                game.PausePopup.Close();

            game.GameLevelReload(nextStageData);          // pve
        }
    }

    /// <summary>
    /// Goes to the chapter list. The coroutines are stopped and NextLevel runs only when the
    /// current scene is Game_PVEMode.
    /// </summary>
    public void OnOk()
    {
        SingleModeGame singleGame = MainSystem.ui.Get<SingleModeGame>();
        if (singleGame != null)
            singleGame.CloseEmotionRoot();

        Game_PVEMode game = MainSystem.ui.current as Game_PVEMode;
        if (game != null)
        {
            if (game.PausePopup.Opened())
                game.PausePopup.Close();

            TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
            NextLevel();
        }
    }
    /// <summary>
    /// Waits 0.3 s plus the duration and delay of the last lit star's scale tween, then shows an OK
    /// alert whose button runs OnOk. For example, with 3 stars and a tween of 0.5 s duration and
    /// 0.4 s delay, the wait is 1.2 s. It is a plain Unity coroutine, so StopAllSWCoroutines does
    /// not stop it.
    /// </summary>
    public IEnumerator RewardGuidePopup()
    {
        BackButtonScope.Use = true;

        // delay 계산. 챕터클리어 팝업을 띄우기 전에 별 스케일 애니메이션이 끝나야 한다. 
        int starToggleIndex = this.completeStarCount - 1;
        TweenScale starScaleTween = null;
        float rewardGuidePopupDelay = 0.3f;

        // With 0 or fewer stars the index is out of range, so the first star's tween sets the
        // delay instead.
        if (starToggleIndex >= 0 && starToggleIndex < StarToggles.Length)
            starScaleTween = StarToggles[starToggleIndex].GetComponent<TweenScale>();
        else
            starScaleTween = StarToggles[0].GetComponent<TweenScale>();

        if (starScaleTween != null)
            rewardGuidePopupDelay += starScaleTween.duration + starScaleTween.delay;

        yield return new WaitForSeconds(rewardGuidePopupDelay);  
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("PVE_RESULT_CHAPTERCLEAR_INFO"), MainSystem.current_PveData.CHAPTER_ID), false,
                () => { OnOk(); }, null, null, null);

    }
    IEnumerator ComebackLobbyProc()
    {
        // After AUTO_COMEBACK_LOBBY_TIME (600 s) with no button pressed, the popup returns to the
        // chapter list by itself.
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, AUTO_COMEBACK_LOBBY_TIME);
        SingleModeGame singleGame = MainSystem.ui.Get<SingleModeGame>();
        if (singleGame != null)
            singleGame.CloseEmotionRoot();
        NextLevel();
    }
    IEnumerator PlayResultSound(AudioClip audioClip, float delay)
    {
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, delay);
        AudioManager.PlaySFX2D(audioClip, AudioLoopType.NonLoop);
        // Clears the handle so OpenPopup and OnDestroy do not try to stop a finished coroutine.
        playResultSoundProc = null;
    }

    /// <summary>
    /// Sets the chapter list as the next scene and runs the load on MainSystem rather than on this
    /// component.
    /// </summary>
    public void NextLevel()
    {
        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        game.nextScene = SceneEnum.TrainingPvEChapterList;

        MainSystem.RunSystemCoroutine(game.NextLoadLevel());

    }

    /// <summary>
    /// Hides every title and then shows index 0 with the win BGM or index 1 with the lose BGM, so
    /// ResultToggle needs at least two entries.
    /// </summary>
    public void SetCompleteTitle(int starCount)
    {
        var game = MainSystem.ui.Get<SingleModeGame>();

        for (int i = 0; i < ResultToggle.Length; i++)
            ResultToggle[i].SetActive(false);

        if (starCount > 0)
        {
            ResultToggle[0].SetActive(true);
            AudioManager.PlayBGM(game.preset.resultWinBgm, false);
        }
        else
        {
            ResultToggle[1].SetActive(true);
            AudioManager.PlayBGM(game.preset.resultLoseBgm, false);
        }
    }

    public void OfflineGameReport_PVE(int star, WWWResponse.GameoverForPve res)
    {        
        // Unity's destroyed-object check, so a result that arrives after the popup was destroyed
        // is ignored.
        if (this != null)
        {
            completeStarCount = star;
            creditGet = res.reward_list.added_gold;
            goodsRewardToggle.SetActive(creditGet > 0);
            noRewardToggle.SetActive(creditGet <= 0);
        }
    }

    /// <summary>
    /// Both next-stage buttons start hidden and stay hidden when there is no next stage or it has
    /// VISIBLE 0. Otherwise the enabled button is shown only for a win that passes the tier check,
    /// and a completed chapter mission turns it back to the disabled one.
    /// </summary>
    void SetNextGameButton(int star)
    {
        btnNextGameToggle.SetActive(false);
        btnNextGameOffToggle.SetActive(false);
        nextStageData = GameBridge.GetNextTrainingPvEData(MainSystem.current_PveData.INDEX);
        if (nextStageData == null || nextStageData.VISIBLE == 0)
        {
            return;
        }

        if (star > 0)
        {
            // The high tier is divided by 100 in integers, e.g. 1250 becomes 12; a next stage with
            // OPEN_TIER 13 then gets the disabled button and returns early, skipping the
            // clear-index update and the mission check.
            int userTier = (int)MainSystem.user.CurrentHighTier / 100;
            if (nextStageData.OPEN_TIER > userTier)
            {
                btnNextGameOffToggle.SetActive(true);
                return;
            }
            // Raises the last cleared index only forward, so replaying an older stage never lowers
            // it.
            if (MainSystem.user.PVE_LastClearIndex < MainSystem.current_PveData.INDEX)
                MainSystem.user.PVE_LastClearIndex = MainSystem.current_PveData.INDEX;
            btnNextGameToggle.SetActive(true);
        }
        else
        {
            btnNextGameToggle.SetActive(false);
            btnNextGameOffToggle.SetActive(true);
        }

        // 스테이지 및 웨이브 확인
        MissionWrapper mission = MainSystem.mission.GetPvEMission(MainSystem.current_PveData.CHAPTER_ID);
        if (mission != null && mission.CurrentMissionState == MissionState.Complete)
        {
            btnNextGameToggle.SetActive(false);
            btnNextGameOffToggle.SetActive(true);
        }
    }

    /// <summary>
    /// The disabled OK and retry variants are hidden by default. When the chapter mission is
    /// complete, both buttons swap to their disabled variants.
    /// </summary>
    void SetOkAndRollbackButton()
    {
        btnOKOffToggle.SetActive(false);
        btnRollbackOffToggle.SetActive(false);

        // 스테이지 및 웨이브 확인
        MissionWrapper mission = MainSystem.mission.GetPvEMission(MainSystem.current_PveData.CHAPTER_ID);
        if (mission != null && mission.CurrentMissionState == MissionState.Complete)
        {
            btnOKToggle.SetActive(false);
            btnOKOffToggle.SetActive(true);

            btnRollbackToggle.SetActive(false);
            btnRollbackOffToggle.SetActive(true);
        }
    }

    /// <summary>
    /// Coroutine that counts the gold label up after a delay when the stage was won and gold is
    /// non-zero; otherwise it fills in the no-reward text. Each frame shows the current total, then
    /// adds a step that grows by 0.25 per frame. For example, the label reads 0, 1, 2, 3, 5 and so
    /// on.
    /// </summary>
    public IEnumerator PerformRewardGold(float delay)
    {        
        bool success = completeStarCount > 0;
        bool hasGold = creditGet != 0;
        bool processed = success && hasGold;

        noRewardToggle.SetActive(!processed);
        goodsRewardToggle.SetActive(processed);

        if (processed)
        {
            creditGetLabel.text = string.Format(StringTable.Get("RESULT_CREDIT"), 0);

            yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, delay);

            if (completeStarCount > 0)
            {
                if (creditGet > 0) //get reward.After result, total credit reflect   
                {
                    float accelCounter = 1.0f;
                    int gold = 0;
                    while (gold < creditGet)
                    {
                        yield return null;
                        creditGetLabel.text = string.Format(StringTable.Get("RESULT_CREDIT"), gold);
                        accelCounter += 0.25f;
                        gold += (int)accelCounter;
                    }

                    // The loop can overshoot, so the exact amount is written last.
                    creditGetLabel.text = string.Format(StringTable.Get("RESULT_CREDIT"), creditGet);
                }
            }
        }
        else
        {
            // Shows the "reward already complete" text for a win, or when this stage index was
            // cleared before; otherwise shows the empty-reward text.
            if (success || MainSystem.user.PVE_LastClearIndex >= MainSystem.current_PveData.INDEX)
            {
                noRewardLabel.text = StringTable.Get("PVE_STAGE_DESC_REWARD_COMPLETE");
            }
            else
            {
                noRewardLabel.text = StringTable.Get("PVE_RESULT_REWARD_EMPTY");
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fills the stage panel: clear info or a mode-specific fail tip, the single star image
    /// matching the count, the chapter-stage title, and one mission line per star.
    /// </summary>
    public void SetStageExplain(TrainingPvEData data, int getStar)
    {
        //clear
        if (getStar > 0)
        {
            clearInfoRoot.SetActive(true);
            failTipInfo.gameObject.SetActive(false);
        }
        else
        {
            clearInfoRoot.SetActive(false);
            failTipInfo.gameObject.SetActive(true);
            failTipInfo.text = StringTable.Get(string.Format("PVE_RESULT_FAIL_TIP{0}", data.GAME_MODE));
            // The clear label turns red on failure; this method does not set it back on success.
            clearLabel.color = Color.red;
        }


        //get star image toggle active
        for (int i = 0; i < arrStarToggle.Length; ++i)
        {
            // Only the image matching the exact count is active, e.g. 2 stars turns on index 1
            // alone.
            arrStarToggle[i].SetActive(getStar == i + 1);
        }

        //Stage Label : ex)ChapterXX-YY(value1 - chapterIndex, value2 - stageIndex)
        stageLabel.text = string.Format(StringTable.Get("PVE_RESULT_STAGE"), data.CHAPTER_ID, data.STAGE_ID);

        //mission : all clear
        clearLabel.text = StringTable.Get(string.Format("PVE_STAGE_DESC_{0}", data.GAME_MODE));

        //Mission lable : "Desc 1,2,3,4" plus mission table value
        var missionData = GameBridge.GetTrainingPvEMission(data.PVE_MISSION_ID);
        // Without mission data the three mission rows keep their previous text.
        if (missionData == null)
            return;

        string missionTxt = GetMissionTableValue(1, missionData.MISSION_TYPE);
        for (int i = 0; i < missionStarLabels_1.Length; ++i)
            missionStarLabels_1[i].text = string.Format(missionTxt, missionData.STAR_VALUE_1);

        missionTxt = GetMissionTableValue(2, missionData.MISSION_TYPE);
        // Row two shows a range when GetMin finds a value between the star-3 and star-2 goals. For
        // example, star-3 5 and star-2 10 give 6, so the row is formatted with 6 and 10; with 9
        // and 10, or with equal values, it gets 0 and a single value.
        int value3 = GetMin(missionData.STAR_VALUE_3, missionData.STAR_VALUE_2);

        if (value3 == 0)
        {
            for (int i = 0; i < missionStarLabels_2.Length; ++i)
                missionStarLabels_2[i].text = string.Format(missionTxt, missionData.STAR_VALUE_2);
        }
        else
        {
            for (int i = 0; i < missionStarLabels_2.Length; ++i)
                missionStarLabels_2[i].text = string.Format(missionTxt, value3, missionData.STAR_VALUE_2);
        }

        missionTxt = GetMissionTableValue(3, missionData.MISSION_TYPE);
        for (int i = 0; i < missionStarLabels_3.Length; ++i)
            missionStarLabels_3[i].text = string.Format(missionTxt, missionData.STAR_VALUE_3);
    }

    string GetMissionTableValue(int star, int missionType)
    {
        // Builds the key from the mission type and star row, e.g. type 4 and star 2 give
        // PVE_TACTICAL_MISSION_4_2.
        return StringTable.Get(string.Format("PVE_TACTICAL_MISSION_{0}_{1}", missionType, star));
    }

    /// <summary>
    /// Returns A moved one step toward B, or 0 when A equals B or is next to it. For example, A 12
    /// and B 8 give 11, while A 9 and B 8 give 0.
    /// </summary>
    int GetMin(int betweenA, int betweenB) //if 3star and 2star gap != 0, return midValue of A and B
    {
        int startPoint = 0;

        if (betweenA < betweenB)
        {
            startPoint = ++betweenA;

            if (startPoint == betweenB)
                return 0;
            else
                return startPoint;
        }
        else if (betweenA > betweenB)
        {
            startPoint = --betweenA;

            if (startPoint == betweenB)
                return 0;
            else
                return startPoint;
        }

        return startPoint;
    }
}
