/*
 * Runs the tutorial leader selection scene. It connects each unit face's click callback to
 * SetCurrentFace, picks a first unit, and fills the name, era, description, difficulty, range and
 * skill widgets for the current face from the card, entity and string tables. A new user
 * (IsInvalid) starts on a unit taken from the START_ID setting. Other users start on the first
 * unit outside their current faction and cannot select one inside it. Confirming saves the unit
 * ID, then loads either the in-game tutorial scene or, when the config skips it, the lobby. The
 * model camera is placed according to the screen's aspect ratio.
 */
using System.Collections;
using UnityEngine;
using TORRALOR;

//튜토리얼 유닛선택
public class TutorialSelectUnit : SceneUIRoot, BundleManager.IPreparedScene
{
    /// <summary>
    /// Pairs an aspect-ratio type with the model camera's local position for that ratio.
    /// </summary>
    [System.Serializable]
    public struct RateInfo
    {
        public ResolutionRateEnable.Rate type;
        public Vector3 charCameraPos;
    }

    [SerializeField]
    protected UnitInfo[] unitInfoList;
    [SerializeField]
    protected UISprite factionSprite;
    [SerializeField]
    protected UILabel descLabel;
    [SerializeField]
    protected UILabel difficultyLabel;
    [SerializeField]
    protected UILabel rangeTypeLabel;
    [SerializeField]
    protected UISprite basicSkill;
    [SerializeField]
    protected UISprite leadershipSkill;
    [SerializeField]
    private SkillTooltip skillTooltip;
    [SerializeField]
    protected UILabel nameLabel;
    [SerializeField]
    protected RateInfo[] rateInfo;
    [SerializeField]
    protected UIPanel descPanel;
    /// <summary>
    /// Saved in Awake so SetCurrentFace can put a scrolled description panel back in place.
    /// </summary>
    private Vector3 initDescPanelPos;
    /// <summary>
    /// Null until Start picks a unit; UpdateUI does nothing while it is null.
    /// </summary>
    protected TutorialUnitFace curFace;
    protected override void Awake()
    {
        base.Awake();
        initDescPanelPos = new Vector3(descPanel.transform.localPosition.x, descPanel.transform.localPosition.y, descPanel.transform.localPosition.z);
        SetCharCameraResolutionRatePos();
    }

    protected override IEnumerator Start()
    {
        // The base Start finishes before any of this setup runs.
        yield return StartCoroutine(base.Start());

        // For a new user, the first tutorial scene and bundles whose names start with "Tutorial"
        // are requested ahead of time.
        if (MainSystem.user.IsInvalid)
        {
            BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_1);
            BundleManager.Queue.RequestStartsWith("Tutorial");
        }

        // ShowFade(false) is called only when no fade coroutine is already running.
        if (Loading.fadeRoutine == null)
        {
            Loading.ShowFade(false);
        }

        for (int i = 0; i < unitInfoList.Length; ++i)
        {
            if (unitInfoList[i].faceInfo == null)
                continue;

            UnitInfo _item = unitInfoList[i];

            unitInfoList[i].faceInfo.Init(_item);
            // Subscribed here and unsubscribed in OnDestroy, with the same null check.
            unitInfoList[i].faceInfo.CallbackUnitData += SetCurrentFace;
        }

        // 초기 선택 유닛 정하기
        if (curFace == null && unitInfoList.Length > 0)
        {
            if (MainSystem.user.IsInvalid)
            {
                // If no entry matches the default ID, the first entry's face is used instead.
                int unitID = GetDefaultCharacterID();
                curFace = GetTutorialUnitFace(unitID);

                if ((curFace == null) && (unitInfoList[0].faceInfo != null))
                {
                    curFace = unitInfoList[0].faceInfo;
                }
                curFace.OnState();
            }
            else
            {
                for (int i = 0; i < unitInfoList.Length; ++i)
                {
                    UnitInfo _temp = unitInfoList[i];
                    // Like the setup loop, this skips entries with a null faceInfo.
                    if (_temp.faceInfo != null && _temp.faceInfo.GetFactionId() != MainSystem.user.CurrentFactionId)
                    {
                        curFace = _temp.faceInfo;
                        curFace.OnState();
                        break;
                    }
                }
            }
        }
        UpdateUI();
        DraveLioDK.SetInt("Tutorial.InGameStep", 0);
        NMLogSender.TutorialPlay(0, 9, 0);
    }

    private TutorialUnitFace GetTutorialUnitFace(int id)
    {
        for (int i = 0; i < unitInfoList.Length; ++i)
        {
            if (unitInfoList[i].unitID == id)
            {
                return unitInfoList[i].faceInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// START_ID is split on '/', and the server time modulo the part count chooses where to start.
    /// For "101/102/103" at time 7, rand is 1, so the parts are tried in the order 102, 103, 101. A
    /// null setting gives 0.
    /// </summary>
    private int GetDefaultCharacterID()
    {
        if (GameBridge.Setting.START_ID == null)
        {
            return 0;
        }

        string[] startIDArray = GameBridge.Setting.START_ID.Split('/');
        long rand = TimerManager.currServerTime % startIDArray.Length;

        int id = 0;
        for (int n = 0; n < startIDArray.Length; ++n)
        {
            if (int.TryParse(startIDArray[(rand + n) % startIDArray.Length], out id))
            {
                return id;
            }
        }

        // A part that does not parse is passed over for the next one; if no part parses, 0 is used.
        return 0;
    }

    /// <summary>
    /// The back action opens the quit popup instead of leaving the scene.
    /// </summary>
    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        MainSystem.ui.main.Popup.CreateQuitPopup();
        yield return null;
    }

    /// <summary>
    /// UI를 업데이트
    /// </summary>
    private void UpdateUI()
    {
        if (curFace == null)
            return;

        SetName();
        SetEraMark();
        SetDesc();
        SetLevel();
        SetRange();
        SetSkill();
    }

    /// <summary>
    /// The first entry's position is the default. Each entry whose ratio divided by the layout
    /// aspect falls in [0.9, 1.1) then overrides it, and later matches win. If LayoutAspect returns
    /// about 1.78, a 16:9 entry gives 1.0 and matches, while a 4:3 entry gives 0.75 and does not.
    /// </summary>
    private void SetCharCameraResolutionRatePos()
    {
        if (rateInfo.Length > 0)
        {
            MainSystem.ui.main.Model.camera.transform.localPosition = rateInfo[0].charCameraPos;
        }

        for (int i = 0; i < rateInfo.Length; ++i)
        {
            float w = 0;
            float h = 0;
            float resolutionRate = 0;
            switch (rateInfo[i].type)
            {
                case ResolutionRateEnable.Rate.Rate16by9:
                    w = 16;
                    h = 9;
                    break;
                case ResolutionRateEnable.Rate.Rate4by3:
                    w = 4;
                    h = 3;
                    break;
            }

            // An unlisted rate type leaves w and h at 0, and 0/0 is NaN, so that entry never
            // matches.
            resolutionRate = (w / h) / SWFA.Port.PortScreen.LayoutAspect(Screen.width, Screen.height);
            if (0.9 <= resolutionRate && resolutionRate < 1.1 && MainSystem.ui != null && MainSystem.ui.main != null)
            {
                MainSystem.ui.main.Model.camera.transform.localPosition = rateInfo[i].charCameraPos;
            }
        }
    }

    /// <summary>
    /// 이름을 설정
    /// </summary>
    protected void SetName()
    {
        nameLabel.text = StringTable.Get(string.Format("CARD_{0}", curFace.UnitID));
    }

    /// <summary>
    /// 시대 심볼을 설정
    /// </summary>
    private void SetEraMark()
    {
        CardProperty prop_card = GameBridge.GetCardProperty(curFace.UnitID);
        factionSprite.spriteName = string.Format("Era_{0}", prop_card.ERA);
    }

    /// <summary>
    /// 설명을 설정
    /// </summary>
    private void SetDesc()
    {
        descLabel.text = StringTable.Get(string.Format("CARD_DESC_{0}", curFace.UnitID));
    }

    /// <summary>
    /// 난이도를 설정
    /// </summary>
    private void SetLevel()
    {
        CardProperty prop_card = GameBridge.GetCardProperty(curFace.UnitID);
        difficultyLabel.text = StringTable.Get(string.Format("CARD_INFO_DIFFICULTY_{0}", prop_card.DIFFICULTY));
    }

    /// <summary>
    /// 유닛타입을 설정
    /// </summary>
    private void SetRange()
    {
        EntityProperty prop_entity = GameBridge.GetEntity(curFace.UnitID);
        rangeTypeLabel.text = StringTable.Get(string.Format("CARD_INFO_RANGE_{0}", prop_entity.RANGETYPE));
    }

    /// <summary>
    /// 스킬 정보를 설정
    /// </summary>
    private void SetSkill()
    {
        // Both sprite codes are UnitID * 100 plus a per-skill code.
        basicSkill.spriteName = StringTable.GetSkillBtnSprite(curFace.UnitID * 100 + CardDef.skill1Code);
        leadershipSkill.spriteName = StringTable.GetSkillInfoSprite((curFace.UnitID * 100) + CardDef.leadershipCode);
    }

    /// <summary>
    /// 스킬 설명을 UI에 갱신
    /// </summary>
    public void OnSkillClick()
    {
        SkillInfoProperty prop_skillinfo = GameBridge.GetSkillInfo(curFace.UnitID);

        // Units without a skill-info row show no tooltip.
        if (prop_skillinfo == null)
        {
            return;
        }

        int skillCode = curFace.UnitID * CardDef.codePos + CardDef.skill1Code;
        string skillName = StringTable.Get(string.Format("SKILL_TITLE_{0}", skillCode));
        string skillDesc = SkillDef.GetSkillDesc(skillCode, prop_skillinfo.SKILL_1, prop_skillinfo.SKILL_1_F, 1);

        float coolTime = 0;
        SkillProperty prop_skill = GameBridge.GetSkillProperty(skillCode);

        if (prop_skill != null && prop_skill.ABIL_ID_1 != 0)
        {
            AbilityProperty prop_ability = GameBridge.GetAbility(prop_skill.ABIL_ID_1);
            if (prop_ability != null)
            {
                coolTime = prop_ability.CONDITION_COOLTIME;
            }
        }

        skillTooltip.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        skillTooltip.UpdateUI(skillName, skillDesc, coolTime);
    }

    /// <summary>
    /// 리더스킬 설명을 UI에 갱신
    /// </summary>
    public void OnLeadershipClick()
    {
        SkillInfoProperty prop_skillinfo = GameBridge.GetSkillInfo(curFace.UnitID);

        if (prop_skillinfo == null)
        {
            return;
        }

        int skillCode = curFace.UnitID * CardDef.codePos + CardDef.leadershipCode;
        string skillName = StringTable.Get(string.Format("SKILL_TITLE_{0}", skillCode));
        string skillDesc = SkillDef.GetSkillDesc(skillCode, prop_skillinfo.LEADERSHIP, prop_skillinfo.LEADERSHIP_F, 1);

        float coolTime = 0;
        SkillProperty prop_skill = GameBridge.GetSkillProperty(skillCode);

        if (prop_skill != null && prop_skill.ABIL_ID_1 != 0)
        {
            AbilityProperty prop_ability = GameBridge.GetAbility(prop_skill.ABIL_ID_1);
            if (prop_ability != null)
            {
                coolTime = prop_ability.CONDITION_COOLTIME;
            }
        }

        skillTooltip.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        skillTooltip.UpdateUI(skillName, skillDesc, coolTime);
    }

    /// <summary>
    /// Removes the face callbacks and sets the shared model camera back to position zero, checking
    /// each link of the chain because the UI may already be gone.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        for (int i = 0; i < unitInfoList.Length; ++i)
        {
            if (unitInfoList[i].faceInfo == null)
                continue;

            unitInfoList[i].faceInfo.CallbackUnitData -= SetCurrentFace;
        }

        if(MainSystem.ui != null && MainSystem.ui.main != null && MainSystem.ui.main.Model != null && MainSystem.ui.main.Model.camera != null)
        {
            MainSystem.ui.main.Model.camera.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 캐릭터 선택창에서 클릭한 캐릭터 정보를 전달 받습니다.
    /// </summary>
    /// <param name="selectFace"></param>
    public void SetCurrentFace(TutorialUnitFace selectFace)
    {
        if (curFace == selectFace)
            return;

        if (MainSystem.user.IsInvalid == false && selectFace.GetFactionId() == MainSystem.user.CurrentFactionId)
        {
            MainSystem.ui.main.Popup.CreateToast("TUTO_VER2_OUT_ERROR_LEADER_FACTION");
            return;
        }

        curFace.OffState();
        curFace = selectFace;
        curFace.OnState();
        descPanel.clipOffset = Vector2.zero;
        descPanel.transform.localPosition = initDescPanelPos;
        UpdateUI();
    }

    /// <summary>
    /// 유닛 미리보기 팝업을 보여줍니다.
    /// </summary>
    public void OnShowUnitPreview()
    {
        UnitPreviewPlayerPopup.Show(curFace.UnitID);
    }

    /// <summary>
    /// 옵션 팝업 열기
    /// </summary>
    public void OnOption()
    {
        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            MainSystem.ui.main.Popup.CreatePopup<OptionPopup>().UpdateUI();
        });
    }

    /// <summary>
    /// 유닛선택
    /// </summary>
    public void OnSelectUnit()
    {
        // OnConfirm is passed as the callback of the yes/no popup.
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "TUTO_SELECT_01", true, OnConfirm);
    }

    /// <summary>
    /// 유닛선택 확인
    /// </summary>
    public void OnConfirm()
    {
        // The chosen unit is saved before either scene change.
        DraveLioDK.SetInt("Tutorial.UnitID", curFace.UnitID);
        if (MainSystem.config.IsSkipInGameTutorial == true)
        {
            MainSystem.RunSystemCoroutine(NextLobbySkipTest());
            return;
        }

        MainSystem.RunSystemCoroutine(NextLoadLevelInGameTutorial());
    }

    /// <summary>
    /// In-Game 튜토리얼 씬 로드
    /// </summary>
    public IEnumerator NextLoadLevelInGameTutorial()
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }

        MainSystem.level.SetMode(BattleEnum.Off_Tutorial);
        using (DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;
            BundleManager.UnloadBundle(_isLoaded: false);

            yield return Loading.FadeInTransition(0, 0.5f, showLoading: true);

            yield return MainSystem.RunSystemCoroutine
            (
                MainSystem.ChangeLevel(SceneEnum.Tutorial_1, OnClearPrevScene: delegate
                {
                    MainSystem.ui.main.Model.Hide();
                    MainSystem.ui.main.UnloadMenu();
                })
            );
        }
    }

    /// <summary>
    /// 로비 씬 로드
    /// </summary>
    public IEnumerator NextLobbySkipTest()
    {
        MainSystem.level.isChangeLevel = true;
        using (DisableCameraEventScope.Lock())
        {
            BundleManager.UnloadBundle(_isLoaded: false);

            BundleManager.Queue.RequestSceneExplicitly(BundleManager.PreparedKeyEnum.LOBBY);
            BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.LOBBY);
            MainSystem.user.MenuGuide.StepID = 1;

            yield return MainSystem.RunSystemCoroutine
            (
                MainSystem.ChangeLevel(SceneEnum.Lobby, OnClearPrevScene: delegate
                {
                    UnitManager.PlayerDatas.Clear();
                    UnitManager.entityMaskList.Clear();
                    UnitManager.isInitializedCardInventory.Clear();
                    MainSystem.level.Unload();
                    MainSystem.ClearScene(true);

                    MainSystem.level.isChangeLevel = false;
                    ThirdpartySDK.SendTutorialCompleteEvent(DraveLioDK.PlayerID);
                    BackButtonScope.Use = false;

                })
            );

            TimerManager.timeScaleWeight = 1.0f;
        }
    }

    // BundleManager>>Could not load Scene 해결을 위해 Scene을 명시적으로 할당한다
    BundleManager.PreparedScene BundleManager.IPreparedScene.Prepare() => new BundleManager.PreparedScene();
}

/// <summary>
/// 튜토리얼 스텝변경 Property
/// </summary>
public class TutorialStepProperty : IProperty<int>
{
    public NmIntImpl TUTORIAL_NOW_ID;
    public NmIntImpl TUTORIAL_NEXT_ID;

    /// <summary>
    /// Rows are keyed by the current step ID.
    /// </summary>
    public int GetKey()
    {
        return TUTORIAL_NOW_ID;
    }
}
