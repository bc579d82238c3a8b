/*
 * Runs the arcade mode lobby scene as a set of step panels, with one panel current at a time.
 * LoadingProcess turns the scene parameter into a mode and picks an InitData overload; InitScene
 * then either shows a panel directly or, for a joined mode, runs InitMode, which asks the server
 * for draft or Total War deck data before choosing a panel. ChangePanel and InitPanel move between
 * panels, and the back handlers follow the same step order. SaveData keeps draft picks in memory
 * and mirrors them to global keys. Static helpers check mode time, win/loss limits and Total War
 * deck rules, and StartBattle records the arcade choices and loads the match scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ArcadeModeLobby : SceneUIRoot
{
    /// <summary>
    /// Indexed by the integer value of StepPanel, so entries must follow the enum order and there
    /// must be Count of them; None (-1) is never used as an index.
    /// </summary>
    [SerializeField] ArcadeModeLobby_Base[] procStepPanel = new ArcadeModeLobby_Base[(int)StepPanel.Count];

    [SerializeField] UIWidget mainWidget = null;

    /// <summary>
    /// Values are compared in ChangePanel to choose a forward or backward transition, so the order
    /// of members sets the animation direction; Count must stay last.
    /// </summary>
    public enum StepPanel
    {
        None = -1,
        Step1_ModeList,
        Step2_Info,
        Step3_MakeDeck,
        Step4_ProgressInfo,
        Step_TotalWar_DeckEdit,
        Step_Temp1_MakeDeck_Ai3vs3,
        Count,
    }

    StepPanel curStepPanel = StepPanel.None;

    /// <summary>
    /// Draft progress kept in memory and mirrored to DraveLioDK global keys: draft_unique_id,
    /// draft_user_pid, draft_pickcard_{slot}_{div1}_{div2} and draft_selectcard_{n}.
    /// </summary>
    public class SaveData
    {
        public string pid = string.Empty;
        public int uniqueId = 0;

        public ListMap<string, int> pickCardList = new ListMap<string, int>();
        public int[] selectCard = new int[MainSystem.CARD_IN_DECK_MAX_COUNT];

        /// <summary>
        /// Resets only the in-memory values; stored keys stay until one of the Clear methods
        /// deletes them.
        /// </summary>
        public void InitData()
        {
            this.uniqueId = 0;
            this.pid = string.Empty;

            pickCardList.Clear();

            for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
            {
                selectCard[i] = 0;
            }
        }

        /// <summary>
        /// Writes only the owner id and player id. Picks and selected cards are written by
        /// SavePickCardData and SaveSelectCardData.
        /// </summary>
        public void Save()
        {
            DraveLioDK.SetGlobalInt("draft_unique_id", uniqueId);
            DraveLioDK.SetGlobalString("draft_user_pid", pid);
        }

        /// <summary>
        /// Ids are overwritten only when their keys exist. The pick list gets an entry for every
        /// expected key: two per slot with div1 1, plus two for slot 2 with div1 2. With 8 slots
        /// that is 18 keys, and any key not stored is set to 0.
        /// </summary>
        public void Load()
        {
            if (DraveLioDK.HasGlobalKey("draft_unique_id") == true)
                uniqueId = DraveLioDK.GetGlobalInt("draft_unique_id", 0);

            if (DraveLioDK.HasGlobalKey("draft_user_pid") == true)
                pid = DraveLioDK.GetGlobalString("draft_user_pid", string.Empty);

            for (int slot = 1; slot <= MainSystem.CARD_IN_DECK_MAX_COUNT; slot++)
            {
                for (int div2 = 1; div2 <= 2; div2++)
                {
                    string strKey = ArcadeModeLobby.MakePickCardId(slot, 1, div2);
                    if (DraveLioDK.HasGlobalKey(strKey) == true)
                    {
                        pickCardList[strKey] = DraveLioDK.GetGlobalInt(strKey, 0);
                    }
                    else
                    {
                        pickCardList[strKey] = 0;
                    }
                }
            }

            // The only keys with div1 2 belong to slot 2, and Save, Has and Clear all use this
            // same extra pair.
            for (int div2 = 1; div2 <= 2; div2++)
            {
                string strKey = ArcadeModeLobby.MakePickCardId(2, 2, div2);
                if (DraveLioDK.HasGlobalKey(strKey) == true)
                {
                    pickCardList[strKey] = DraveLioDK.GetGlobalInt(strKey, 0);
                }
                else
                {
                    pickCardList[strKey] = 0;
                }
            }

            for (int i = 0; i < selectCard.Length; i++)
            {
                string strKey = String.Format("draft_selectcard_{0}", i + 1);
                if (DraveLioDK.HasGlobalKey(strKey) == true)
                {
                    selectCard[i] = DraveLioDK.GetGlobalInt(strKey, 0);
                }
                else
                {
                    selectCard[i] = 0;
                }
            }
        }

        /// <summary>
        /// Applies only to Draft. If the stored unique id or player id differs from the current
        /// one, every saved pick and card is wiped and the new owner is stored, so one player's
        /// picks are never restored for another player or another draft.
        /// </summary>
        public void LoadAndCheckData(int _uniqueId, string _pid, Arcade.ModeType _modeType)
        {
            if (_modeType == Arcade.ModeType.Draft)
            {
                Load();

                if (_uniqueId != this.uniqueId || _pid != this.pid)
                {
                    ClearSaveData();

                    this.uniqueId = _uniqueId;
                    this.pid = _pid;
                    Save();
                }
            }
        }

        /// <summary>
        /// Clears both the memory and the stored keys, including the pick and select-card sets.
        /// </summary>
        public void ClearSaveData()
        {
            this.uniqueId = 0;
            DraveLioDK.DeleteGlobalKey("draft_unique_id");

            this.pid = string.Empty;
            DraveLioDK.DeleteGlobalKey("draft_user_pid");

            ClearPickCardData();
            ClearSelectCardData();
        }

        /// <summary>
        /// Changes memory only; the value reaches storage only when SavePickCardData runs.
        /// </summary>
        public void SetPickCardData(int _slot, int _div1, int _div2, int _cardId)
        {
            string strKey = ArcadeModeLobby.MakePickCardId(_slot, _div1, _div2);
            pickCardList.Add(strKey, _cardId);
        }

        /// <summary>
        /// Returns -1 when the key is missing from the list. Load puts 0 for keys that were never
        /// stored, so -1 means Load has not filled that key.
        /// </summary>
        public int GetPickCardData(int _slot, int _div1, int _div2)
        {
            string strKey = ArcadeModeLobby.MakePickCardId(_slot, _div1, _div2);
            if (pickCardList.ContainsKey(strKey) == true)
            {
                return pickCardList[strKey];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes the same key set that Load reads, so a later Load restores these exact entries.
        /// </summary>
        public void SavePickCardData()
        {
            for (int slot = 1; slot <= MainSystem.CARD_IN_DECK_MAX_COUNT; slot++)
            {
                for (int div2 = 1; div2 <= 2; div2++)
                {
                    string strKey = ArcadeModeLobby.MakePickCardId(slot, 1, div2);
                    DraveLioDK.SetGlobalInt(strKey, pickCardList[strKey]);
                }
            }

            for (int div2 = 1; div2 <= 2; div2++)
            {
                string strKey = ArcadeModeLobby.MakePickCardId(2, 2, div2);
                DraveLioDK.SetGlobalInt(strKey, pickCardList[strKey]);
            }
        }

        /// <summary>
        /// True only when every expected key is present and holds a positive card id. The 0 that
        /// Load puts in for unsaved keys counts as not received.
        /// </summary>
        public bool hasRecvPickCardData()
        {
            for (int slot = 1; slot <= MainSystem.CARD_IN_DECK_MAX_COUNT; slot++)
            {
                for (int div2 = 1; div2 <= 2; div2++)
                {
                    string strKey = ArcadeModeLobby.MakePickCardId(slot, 1, div2);
                    if (pickCardList.ContainsKey(strKey) == false)
                        return false;

                    if (pickCardList[strKey] <= 0)
                        return false;
                }
            }

            for (int div2 = 1; div2 <= 2; div2++)
            {
                string strKey = ArcadeModeLobby.MakePickCardId(2, 2, div2);
                if (pickCardList.ContainsKey(strKey) == false)
                    return false;

                if (pickCardList[strKey] <= 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Empties the list and deletes every stored pick key, using the same key set as Load.
        /// </summary>
        public void ClearPickCardData()
        {
            pickCardList.Clear();

            for (int slot = 1; slot <= MainSystem.CARD_IN_DECK_MAX_COUNT; slot++)
            {
                for (int div2 = 1; div2 <= 2; div2++)
                {
                    DraveLioDK.DeleteGlobalKey(ArcadeModeLobby.MakePickCardId(slot, 1, div2));
                }
            }

            for (int div2 = 1; div2 <= 2; div2++)
            {
                DraveLioDK.DeleteGlobalKey(ArcadeModeLobby.MakePickCardId(2, 2, div2));
            }
        }

        /// <summary>
        /// Keys are numbered from 1, so selectCard[0] is stored as draft_selectcard_1.
        /// </summary>
        public void SaveSelectCardData()
        {
            for (int i = 0; i < selectCard.Length; i++)
            {
                DraveLioDK.SetGlobalInt(String.Format("draft_selectcard_{0}", i + 1), selectCard[i]);
            }
        }

        public void ClearSelectCardData()
        {
            for (int i = 0; i < selectCard.Length; i++)
            {
                selectCard[i] = 0;
            }

            for (int i = 0; i < selectCard.Length; i++)
            {
                DraveLioDK.DeleteGlobalKey(String.Format("draft_selectcard_{0}", i + 1));
            }
        }
    }

    /// <summary>
    /// The deck used by CalcDeckBPAverage and StartBattle; the Draft path fills it from the
    /// server's deck list.
    /// </summary>
    public DeckInfo selectedDeck = new DeckInfo();
    public SaveData saveData = new SaveData();

    ArcadeData.StateData stateData = null;
    bool isJoin = false;

    /// <summary>
    /// Null means no mode has been chosen; GetModeType then returns None and InitScene shows the
    /// mode list.
    /// </summary>
    public ArcadeData.StateData StateData { get { return stateData; } protected set { stateData = value; } }
    public bool IsJoin { get { return isJoin; } protected set { isJoin = value; } }
    bool initialized = false;
    /// <summary>
    /// Turns off the back button and locks camera events until a panel is ready.
    /// InitPanelAndFadeOut or the server callbacks in InitMode release them. Every step panel
    /// starts hidden and the main widget starts transparent.
    /// </summary>
    protected override void Awake()
    {
        BackButtonScope.Use = false;
        DisableCameraEventScope.Lock();

        base.Awake();

        mainWidget.alpha = 0;

        for (int i = 0; i < procStepPanel.Length; i++)
        {
            procStepPanel[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Used when the player has already joined this mode; InitScene then goes straight to InitMode.
    /// </summary>
    public void InitData(ArcadeData.StateData _stateData)
    {
        StateData = _stateData;
        IsJoin = true;
        saveData.LoadAndCheckData((int)StateData.uniqueId, DraveLioDK.PlayerID, GetModeType());

        InitScene();
    }

    /// <summary>
    /// Builds a fresh state for a mode the player has not joined yet, with tier 0, so InitScene
    /// shows the info panel.
    /// </summary>
    public void InitData(int _uniqueId, int _modeId)
    {
        StateData = new ArcadeData.StateData();
        StateData.uniqueId.Value = _uniqueId;
        StateData.modeId.Value = _modeId;
        StateData.userTier.Value = 0;
        IsJoin = false;
        saveData.LoadAndCheckData((int)StateData.uniqueId, DraveLioDK.PlayerID, GetModeType());

        InitScene();
    }

    /// <summary>
    /// No mode chosen, so InitScene opens the mode list.
    /// </summary>
    public void InitData()
    {
        this.StateData = null;
        this.IsJoin = false;

        InitScene();
        initialized = true;
    }

    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());

        MainSystem.ShowBackground(true);
    }


	/// <summary>
	/// Backs out between step panels in the same way as OnBackButton. Any other step, including
	/// Step3_MakeDeck here, fades to the UnRankedMatch scene.
	/// </summary>
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        switch(curStepPanel)
        {
            // 이전 단계가 있는 경우
            case StepPanel.Step2_Info:
            case StepPanel.Step4_ProgressInfo:
                {
                    ChangePanel(StepPanel.Step1_ModeList, 0f);
                }
                break;

            // Returns to the progress panel if a usable Total War deck exists for either faction,
            // and to the mode list if not.
            case StepPanel.Step_TotalWar_DeckEdit:
                {
                    TeamType availableTeam = CheckTotalWarDeck();
                    if (availableTeam == TeamType.Unknown)
                    {
                        ChangePanel(StepPanel.Step1_ModeList);
                    }
                    else
                    {
                        ChangePanel(StepPanel.Step4_ProgressInfo);
                    }
                }
                break;

            // 이전 단계 없는 경우
            default:
                {
                    BackButtonScope.Use = false;
                    yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.UnRankedMatch));
                }
                break;
        }
        yield break;
    }

    /// <summary>
    /// The Model.Hide and UpdateUI calls at the end run on every branch.
    /// </summary>
    void InitScene()
    {
        // 입장했으면 바로 이동
        if (IsJoin == true)
        {
            InitMode();
        }
        // 입장 안했으면 초기 메뉴로 이동하거나, 생성정보 화면으로 이동
        else
        {
            if (StateData == null)
            {
                InitPanelAndFadeOut(StepPanel.Step1_ModeList);
            }
            else
            {
                // The first time, InitPanelAndFadeOut shows the panel without animation and
                // unlocks input; on later calls the panel slides in.
                if (curStepPanel == StepPanel.None)
                {
                    InitPanelAndFadeOut(StepPanel.Step2_Info);
                }
                else
                {
                    ChangePanel(StepPanel.Step2_Info, 0f);
                }
            }
        }
        MainSystem.ui.main.Model.Hide();
        UpdateUI();
    }

    /// <summary>
    /// Picks the first panel for a joined mode. Draft and Total War wait for a server reply, and
    /// their callbacks release the input locks set in Awake.
    /// </summary>
    void InitMode()
    {
        switch (GetModeType())
        {
            // 드래프트면 드래프트 정보 받아서 분기
            case Arcade.ModeType.Draft:
                selectedDeck.Clear();

                WWWHelper.RequestGetDraftDeck(delegate (WWWResponse.GetDraftDeck _response)
                {
                    BackButtonScope.Use = true;
                    DisableCameraEventScope.Clear();

                    // 성공
                    if (WWWError.IsSuccess(_response) == true)
                    {
                        // 모드 입장 후 모든 덱이 선택된 상태라면 바로 진행정보 화면으로
                        if (_response.deck_list.Length >= MainSystem.CARD_IN_DECK_MAX_COUNT)
                        {
                            saveData.ClearSelectCardData();
                            saveData.ClearPickCardData();
                            selectedDeck.UpdateDeckList(_response.deck_list);
                            ChangePanel(StepPanel.Step4_ProgressInfo, 0f);
                        }
                        // 진행중
                        else
                        {
                            ChangePanel(StepPanel.Step3_MakeDeck, 0f);
                        }

                        return true;
                    }
                    else if (WWWError.IsError(_response, WWW_ERROR_CODE.NotEquip) == true
                             || WWWError.IsError(_response, WWW_ERROR_CODE.ArcadeDraftInvalidPlayerId) == true
                             || WWWError.IsError(_response, WWW_ERROR_CODE.ArcadeDraftNotHaveData) == true)
                    {
                        ChangePanel(StepPanel.Step3_MakeDeck, 0f);

                        return true;
                    }
                    // 실패
                    else
                    {
                        ChangePanel(StepPanel.Step2_Info, 0f);

                        return false;
                    }
                });
                break;

            case Arcade.ModeType.TotalWar:
                {
                    InitTotalWarDeckAndProcess();
                }
                break;

            // 드래프트가 아니면 바로 스케쥴 화면으로
            default:
                {
                    // Modes other than Draft and Total War need no deck request and go straight to
                    // the progress panel.
                    ChangePanel(StepPanel.Step4_ProgressInfo, 0f); 
                }
                break;
        }
    }

    /// <summary>
    /// Shows the panel without animation, then releases the back-button and camera locks set in
    /// Awake.
    /// </summary>
    void InitPanelAndFadeOut(StepPanel panel)
    {
        InitPanel(panel);
        
        BackButtonScope.Use = true;
        DisableCameraEventScope.Clear();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnApplicationPause(bool _isPaused)
    {
    }

    /// <summary>
    /// Returning true means the press was handled here. During deck building the player cannot
    /// leave and sees a toast instead.
    /// </summary>
    protected override bool OnBackButton()
    {
        switch (curStepPanel)
        {
            case StepPanel.Step3_MakeDeck:
                MainSystem.ui.main.Popup.CreateToast(StringTable.Get("ARCADE_MSG_BACK"));
                return true;
            
            case StepPanel.Step2_Info:
            case StepPanel.Step4_ProgressInfo:
                ChangePanel(StepPanel.Step1_ModeList, 0f);
                return true;

            case StepPanel.Step_TotalWar_DeckEdit:
                {
                    TeamType availableTeam = CheckTotalWarDeck();
                    if (availableTeam == TeamType.Unknown)
                    {
                        ChangePanel(StepPanel.Step1_ModeList);
                    }
                    else
                    {
                        ChangePanel(StepPanel.Step4_ProgressInfo);
                    }
                }
                return true;

            default:
                return base.OnBackButton();
        }
    }

    /// <summary>
    /// Chooses the top menu group for the current step; the progress panel also refreshes its own
    /// contents.
    /// </summary>
    void UpdateUI()
    {
        MainSystem.ui.main.Menu.HideArcadeReturnMenu();
        switch (curStepPanel)
        {
            case StepPanel.Step1_ModeList:
                MainSystem.ui.main.Menu.EnableMenuGroup(FadeMenuEnum.Back_N_HomeBtn);
                break;

            case StepPanel.Step2_Info:
                MainSystem.ui.main.Menu.EnableMenuGroup(FadeMenuEnum.Back_N_HomeBtn, FadeMenuEnum.Cash_N_Gold_Resource);
                break;

            case StepPanel.Step3_MakeDeck:
                MainSystem.ui.main.Menu.EnableMenuGroup(null);
                break;

            case StepPanel.Step4_ProgressInfo:
                MainSystem.ui.main.Menu.EnableMenuGroup(FadeMenuEnum.Back_N_HomeBtn);
                procStepPanel[(int)ArcadeModeLobby.StepPanel.Step4_ProgressInfo].UpdateUI();
                break;

            case StepPanel.Step_TotalWar_DeckEdit:
                MainSystem.ui.main.Menu.EnableMenuGroup(FadeMenuEnum.Back_N_HomeBtn);
                break;
        }
    }

    /// <summary>
    /// Hides every panel, then activates and initialises only the requested one, with no
    /// transition.
    /// </summary>
    void InitPanel(StepPanel initPanel)
    {
        curStepPanel = initPanel;

        for (int i = 0; i < procStepPanel.Length; i++)
        {
            procStepPanel[i].gameObject.SetActive(false);
        }

        procStepPanel[(int)curStepPanel].gameObject.SetActive(true);
        procStepPanel[(int)curStepPanel].InitUI();

        UpdateUI();
    }

    /// <summary>
    /// Going forward (a larger enum value) moves the old panel to the top and the new one to the
    /// centre. Any other move, including to the same value, calls the same pair with the reverse
    /// flag set. For example, going from Step4_ProgressInfo (3) to Step1_ModeList (0) takes the
    /// reverse branch. When curStepPanel is None, the old-panel call is skipped.
    /// </summary>
    public void ChangePanel(StepPanel nextPanel, float addedDelay = 0)
    {
        // 뒤로가기 검사없이 무조건 다음화면으로 이동
        if (curStepPanel < nextPanel)
        {
            // 기존 화면 위로 올림
            if (curStepPanel != StepPanel.None)
                procStepPanel[(int)curStepPanel].MoveToTop(false, addedDelay);

            curStepPanel = nextPanel;
            procStepPanel[(int)curStepPanel].MoveToCenter(false, addedDelay);
        }
        // 뒤로가기 프로세스로 바로 이동
        else
        {
            if (curStepPanel != StepPanel.None)
                procStepPanel[(int)curStepPanel].MoveToCenter(true, addedDelay);

            curStepPanel = nextPanel;
            procStepPanel[(int)curStepPanel].MoveToTop(true, addedDelay);
        }

        UpdateUI();
    }

    /// <summary>
    /// When the shop content is closed, only a toast is shown.
    /// </summary>
    public void onClick_ChargeGold()
    {
        if (MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP) == false)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        ShopUI.GoodsProductPopup.ShowGold();
    }

    public void onClick_ChargeCash()
    {
        if (MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP) == false)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }
        ShopUI.GoodsProductPopup.ShowCash();
    }
    
    /// <summary>
    /// Averages UNIT_COST over non-leader cards with a positive id that have a property entry,
    /// rounded to one decimal place. For example, costs 3, 4 and 4 give 10*11/3 = 36.67, which
    /// rounds to 37, so the result is 3.7. With no such cards the result is 0.
    /// </summary>
    public float CalcDeckBPAverage()
    { 
        int avgCount = 0;
        int bpSum = 0;
        for (int i=0; i<selectedDeck.Count; ++i)
        {
            if (selectedDeck[i].CardId > 0)
            {
                CardProperty cardData = GameBridge.GetCardProperty(selectedDeck[i].CardId);
                if (cardData != null && !cardData.IsLeader)
                {
                    avgCount++;
                    bpSum += (int)cardData.UNIT_COST;
                }
            }
        }

        if (avgCount <= 0)
            return 0;

        return Mathf.RoundToInt(10 * (float)bpSum / avgCount) * 0.1f;
    }

    public static string GetFactionSpriteName(TeamType _teamType)
    {
        switch (_teamType)
        {
            case TeamType.Dark: return "Mark_Dark_01";
            case TeamType.Light: return "Mark_Light_01";
            default: return String.Empty;
        }
    }

    /// <summary>
    /// Reads the mode id from the mode data found by uniqueId, not from StateData.modeId. Only the
    /// four listed types pass through; any other id, a null state or missing mode data gives None.
    /// </summary>
    public Arcade.ModeType GetModeType()
    {
        if (StateData == null)
            return Arcade.ModeType.None;


        ArcadeData.ModeData modeData = MainSystem.user.arcade.GetModeData((int)StateData.uniqueId);
        if (modeData == null)
            return Arcade.ModeType.None;

        switch ((Arcade.ModeType)modeData.modeId.Value)
        {
            case Arcade.ModeType.Fair2vs2: return Arcade.ModeType.Fair2vs2;
            case Arcade.ModeType.Draft: return Arcade.ModeType.Draft;
            case Arcade.ModeType.EnergyBoost: return Arcade.ModeType.EnergyBoost;
            case Arcade.ModeType.TotalWar: return Arcade.ModeType.TotalWar;
            default: return Arcade.ModeType.None;
        }
    }

    /// <summary>
    /// An isChallenge of 0 means free entry; any other value means paid.
    /// </summary>
    public Arcade.PaidType GetPaidType()
    {
        if ((int)StateData.isChallenge == 0)
            return Arcade.PaidType.Free;

        return Arcade.PaidType.Paid;
    }

    public static long GetModeEndTime(ArcadeData.StateData _stateData)
    {
        ArcadeData.ModeData modeData = MainSystem.user.arcade.GetModeData((int)_stateData.uniqueId);
        return (long)modeData.endTime;
    }

    /// <summary>
    /// Time is over when the end time is at or before the current server time: an end of 1000 with
    /// the server at 1000 leaves 0, which counts as over.
    /// </summary>
    public static bool IsModeTimeOver(ArcadeData.StateData _stateData)
    {
        long remainTime = (GetModeEndTime(_stateData) - TimerManager.currServerTime);
        if (remainTime <= 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Missing mode data counts as over. The check table id depends on whether the state is a
    /// challenge. The mode ends once either limit is reached: with SUCCESS_COUNT 5 and FAIL_COUNT
    /// 3, a record of 2 wins and 3 losses is over.
    /// </summary>
    public static bool IsModeRuleOver(ArcadeData.StateData _stateData)
    {
        ArcadeData.ModeData modeData = MainSystem.user.arcade.GetModeData((int)_stateData.uniqueId);
        if (modeData == null)
            return true;

        ArcadeModeSuccessFailCheck data = GameBridge.GetArcadeModeSuccessFailCheck
            ((int)((int)_stateData.isChallenge == 0 ? modeData.normalComplete : modeData.challengeComplete));

        if ((int)_stateData.winCount >= data.SUCCESS_COUNT || (int)_stateData.loseCount >= data.FAIL_COUNT)
            return true;

        return false;
    }

    /// <summary>
    /// Holds the camera-event lock only for the using block. It starts the change to the Match
    /// scene without waiting for it to finish.
    /// </summary>
    public override IEnumerator NextLoadLevel()
    {
		BackButtonScope.Use = false;
        using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Model.Hide();

            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));

            yield return null;
        }
    }

    /// <summary>
    /// For Draft, the faction is the first card id divided by 1000 with integer division, so 2015
    /// gives the TeamType with value 2. Total War keeps the faction chosen in
    /// InitTotalWarDeckAndProcess, and other modes reset it to Unknown. The ModeType value is cast
    /// straight to BattleEnum.
    /// </summary>
    public void StartBattle()
    {
        if (GetModeType() == Arcade.ModeType.Draft)
        {
            MainSystem.user.arcade.selectFaction = (TeamType)(selectedDeck[0].CardId / 1000);
        }
        else if (GetModeType() != Arcade.ModeType.TotalWar)
        {
            MainSystem.user.arcade.selectFaction = TeamType.Unknown;
        }

        MainSystem.user.arcade.withClanMatch = false;
        MainSystem.user.arcade.isChallenge = (int)stateData.isChallenge;
        MainSystem.level.SetMode((BattleEnum)GetModeType());
        MainSystem.RunSystemCoroutine(NextLoadLevel());
    }

    /// <summary>
    /// For example, slot 3, div1 1, div2 2 gives "draft_pickcard_3_1_2".
    /// </summary>
    static string MakePickCardId(int slotIndex, int div1, int div2)
    {
        return string.Format("draft_pickcard_{0}_{1}_{2}", slotIndex, div1, div2);
    }

    /// <summary>
    /// Counts the player's owned cards of this faction. Total War is available only with at least
    /// 14 melee or ranged cards and at least 4 leaders; other card types are ignored.
    /// </summary>
    public static bool IsAbleTotalWarMode(TeamType teamType)
    {
        int numUnitCount = 0;
        int numLeaderCount = 0;//4리더
        for (int inx = 0; inx < MainSystem.user.CardList.Count; inx++)
        {
            var cardData = MainSystem.user.CardList.GetAt(inx);
            if(cardData.CardProp.FACTION.Value == (int)teamType)
            {
                if (cardData.CardProp.TYPE.Value == (int)CARD_TYPE.MELEE || cardData.CardProp.TYPE.Value == (int)CARD_TYPE.RANGED)
                {
                    numUnitCount += 1;
                }
                else if (cardData.CardProp.TYPE.Value == (int)CARD_TYPE.LEADER)
                {
                    numLeaderCount += 1;
                }
            }
        }

        if (numUnitCount < 14)
            return false;

        if (numLeaderCount < 4)
            return false;

        return true;
    }

    /// <summary>
    /// The stored deck for the faction must hold only owned cards, with exactly 14 melee or ranged
    /// cards and exactly 4 leaders. Cards of other types are not counted. A faction with no stored
    /// deck fails.
    /// </summary>
    public static bool CheckAvailableTotalWarDeck(TeamType _teamType)
    {
        DeckInfo deck = null;

        if (MainSystem.user.arcade.deckInfo.ContainsKey(_teamType.ToInt()) == true)
        {
            deck = MainSystem.user.arcade.deckInfo[_teamType.ToInt()];

            int numUnitCount = 0;
            int numLeaderCount = 0;//4리더

            for (int i = 0; i < deck.Count; i++)
            {
                int cardId = deck[i].CardId;

                if (MainSystem.user.CardList.ContainsKey(cardId) == false)
                    return false;

                switch (MainSystem.user.CardList.Get(cardId).CardProp.TYPE.Value)
                {
                    case (int)CARD_TYPE.MELEE:
                    case (int)CARD_TYPE.RANGED:
                        {
                            numUnitCount++;
                        }
                        break;

                    case (int)CARD_TYPE.LEADER:
                        {
                            numLeaderCount++;
                        }
                        break;
                }
            }

            if (numUnitCount != 14)
                return false;

            if (numLeaderCount != 4)
                return false;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs the same request but ignores whether it succeeded.
    /// </summary>
    public static void MakeTotalWarDeck(Action _callback)
    {
        MakeTotalWarDeck((bool _result) =>
        {
            _callback();
        });
    }

    /// <summary>
    /// Below the arcade open tier it returns before the request and the callback is never called.
    /// Otherwise it empties the stored decks first, then keeps only faction lists of exactly 18
    /// cards. The callback gets true for a reply in the right mode even when neither list was kept.
    /// </summary>
    public static void MakeTotalWarDeck(Action<bool> _callback)
    {
        if (MainSystem.user.HighestTier < (int)GameBridge.Setting.ARCADE_OPEN_TIER)
        {
            return;
        }

        MainSystem.user.arcade.deckInfo.Clear();

        WWWHelper.GetTotalWarDeckList(BattleEnum.Arcade_TotalWar, (WWWResponse.GetArcadeDeckList _response) =>
        {
            if (WWWError.IsSuccess(_response) == true)
            {
                if (_response.mode == (int)BattleEnum.Arcade_TotalWar)
                {
                    if(_response.dark_list.Length == 18)
                    {
                        // Adds an empty entry under the faction key, then replaces it through the
                        // indexer with the filled deck.
                        MainSystem.user.arcade.deckInfo.Add(TeamType.Dark.ToInt(), new DeckInfo());
                        DeckInfo temp = new DeckInfo();
                        for (int inx = 0; inx < _response.dark_list.Length; ++inx)
                            temp.Add(inx, _response.dark_list[inx]);
                        MainSystem.user.arcade.deckInfo[TeamType.Dark.ToInt()] = temp;
                    }

                    if(_response.light_list.Length == 18)
                    {
                        MainSystem.user.arcade.deckInfo.Add(TeamType.Light.ToInt(), new DeckInfo());
                        DeckInfo temp = new DeckInfo();
                        for (int inx = 0; inx < _response.light_list.Length; ++inx)
                            temp.Add(inx, _response.light_list[inx]);
                        MainSystem.user.arcade.deckInfo[TeamType.Light.ToInt()] = temp;
                    }

                    _callback(true);

                    return true;
                }
                else
                {
                    _callback(false);

                    return true;
                }
            }
            else
            {
                _callback(false);

                return false;
            }

        });

    }

    /// <summary>
    /// The faction already chosen for arcade wins; otherwise the player's current faction id is
    /// used.
    /// </summary>
    TeamType GetDefaultTeam()
    {
        if (MainSystem.user.arcade.selectFaction != TeamType.Unknown)
        {
            return MainSystem.user.arcade.selectFaction;
        }
        else
        {
            return (TeamType)MainSystem.user.CurrentFactionId;
        }
    }

    /// <summary>
    /// Tries the default faction's deck, then the opposite faction's. Even a valid deck is rejected
    /// before the first game when the "TotalWar.CheckDeck" key exists and is false. Returns the
    /// faction that passed, or Unknown.
    /// </summary>
    TeamType CheckTotalWarDeck()
    {
        TeamType currentFaction = GetDefaultTeam();

        bool amIValid = false;

        if (ArcadeModeLobby.CheckAvailableTotalWarDeck(currentFaction) == true)
        {
            amIValid = true;
        }

        if (amIValid == false)
        {
            if (ArcadeModeLobby.CheckAvailableTotalWarDeck(currentFaction.InverseTeam()) == true)
            {
                amIValid = true;
                currentFaction = currentFaction.InverseTeam();
            }
        }

        if (amIValid == true && (int)stateData.winCount <= 0 && (int)stateData.loseCount <= 0 && DraveLioDK.HasKey("TotalWar.CheckDeck") == true && DraveLioDK.GetBool("TotalWar.CheckDeck", false) == false)
        {
            amIValid = false;
        }

        if (amIValid == true)
        {
            return currentFaction;
        }

        return TeamType.Unknown;
    }

    /// <summary>
    /// After the decks load, a faction with a usable saved deck goes to progress info. Otherwise
    /// the first faction that owns enough cards, default first, goes to deck editing. If neither
    /// faction qualifies, selectFaction becomes Unknown and no panel is opened.
    /// </summary>
    public void InitTotalWarDeckAndProcess()
    {
        MakeTotalWarDeck(() => 
        {
            int flagPathroute;

            BackButtonScope.Use = true;
            DisableCameraEventScope.Clear();

            // flagPathroute 0 means no usable saved deck was found, so a faction is chosen by
            // owned cards instead.
            TeamType prevTargetTeam = CheckTotalWarDeck();
            if (prevTargetTeam == TeamType.Unknown)
                flagPathroute = 0;
            else
                flagPathroute = 1;

            bool amIValid = false;
            if (flagPathroute == 0)
            {
                prevTargetTeam = GetDefaultTeam();

                if (ArcadeModeLobby.IsAbleTotalWarMode(prevTargetTeam) == true)
                {
                    amIValid = true;
                }
                if (amIValid == false)
                {
                    if (ArcadeModeLobby.IsAbleTotalWarMode(prevTargetTeam.InverseTeam()) == true)
                    {
                        amIValid = true;
                        prevTargetTeam = prevTargetTeam.InverseTeam();
                    }
                    else
                    {
                        prevTargetTeam = TeamType.Unknown;
                    }
                }
            }

            MainSystem.user.arcade.selectFaction = prevTargetTeam;

            if (flagPathroute != 0)
            {
                ChangePanel(StepPanel.Step4_ProgressInfo);
            }
            else if (amIValid == true)
            {
                ChangePanel(StepPanel.Step_TotalWar_DeckEdit);
            }
        });
    }

    /// <summary>
    /// Loads the stored state for a mode type and continues as a joined mode.
    /// </summary>
    void InitData(Arcade.ModeType modeType)
    {
        ArcadeData.StateData arcadeInfo = MainSystem.user.arcade.GetStateData(modeType);
        this.InitData(arcadeInfo);
    }

    public override IEnumerator LoadingProcess(string parameter)
    {
        Arcade.ModeType modeType = Arcade.ModeType.None;
        if (parameter != string.Empty || parameter != String.Empty)
        {
            try //Parse에서 잘못된 문자열을 받으면 exception발생으로 예외처리
            {
                modeType = (Arcade.ModeType)System.Enum.Parse(typeof(Arcade.ModeType), parameter);
            }
            catch (Exception)
            {
                modeType = Arcade.ModeType.None;
            }
        }

        // A joined state wins, then open mode data for an unjoined mode; otherwise the mode list
        // opens. For Total War, the deck-edit panel skips its fade-in.
        if (modeType != Arcade.ModeType.None)
        {
            ArcadeData.StateData arcadeInfo = MainSystem.user.arcade.GetStateData(modeType);
            if (arcadeInfo != null)
            {
                if (modeType == Arcade.ModeType.TotalWar)
                {
                    procStepPanel[(int)StepPanel.Step_TotalWar_DeckEdit].SkipFadeInTransition = true;
                }

                this.InitData(arcadeInfo);
            }
            else
            {
                ArcadeData.ModeData modeData = MainSystem.user.arcade.GetModeData(modeType, true);
                if (modeData != null)
                {
                    if (modeType == Arcade.ModeType.TotalWar)
                    {
                        procStepPanel[(int)StepPanel.Step_TotalWar_DeckEdit].SkipFadeInTransition = true;
                    }

                    this.InitData((int)modeData.uniqueId, (int)modeData.modeId);
                }
                else
                {
                    this.InitData();
                }
            }
        }
        else
        {
            this.InitData();
        }

        // The base loading continues only after the chosen InitData has run.
        yield return base.LoadingProcess(parameter);
    }
}
