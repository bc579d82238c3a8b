/*
 * Fills and animates one player's row in an in-game battle report: name, clan, leader portrait,
 * kill and tower counts, tier, rank, and tooltips for skill, leadership, training and equipment.
 * InitData reads player and match data by user number and stores the card id. InitData_Training
 * and InitData_Equip then read that id to build tooltip rows from row prefabs, and InitData
 * finishes by calling UpdateUI. UpdateUI can be called again later to refresh the live counters.
 * InitPosition must run before PlayTween, because it records the position the slide tween moves
 * between, and the click handlers need the parent that InitData stores.
 */
using System.Collections;
using UnityEngine;
using TordeVia;
using System.Collections.Generic;
using LeaderTraining;

public class IngameBattleReportItem : MonoBehaviour
{
    [SerializeField] private UILabel labelName;
    [SerializeField] private UILabel labelClanName;
    [SerializeField] private UILabel labelKillLeader;
    [SerializeField] private UILabel labelTower;
    [SerializeField] private FoilCardItem foilCard;
    [SerializeField] private UILabel labelCount;
    [SerializeField] private GameObject objectDimmed;
    [SerializeField] private UISprite spriteSkill;
    [SerializeField] private UISprite spriteLeadership;
    [SerializeField] private GameObject tooltipSkill;
    [SerializeField] private UILabel labelTooltipSkill;
    [SerializeField] private GameObject tooltipLeadership;
    [SerializeField] private UILabel labelTooltipLeadership;
    [SerializeField] private TweenPosition tweenPos;
    [SerializeField] private TweenAlpha tweenAlpha;
    [SerializeField] private UISprite tireIcon;
    [SerializeField] private UISprite tireGrade;
    [SerializeField] private TopRankingUI topRankUI;

    //training
    [SerializeField] private UISprite sprTraining;
    [SerializeField] private UIButton btnTraining;
    [SerializeField] private GameObject tooltipTraining;
    [SerializeField] private UITable tableTooltipTraining;
    [SerializeField] private UISprite sprTooltipTrainingBG;
    [SerializeField] private LeaderTraining.TrainingInfoItem tooltipItemTraining;

    //equip
    [SerializeField] private UISprite sprEquip;
    [SerializeField] private UIButton btnEquip;
    [SerializeField] private GameObject tooltipEquip;
    [SerializeField] private UITable tableTooltipEquip;
    [SerializeField] private UISprite sprTooltipEquipBG;
    [SerializeField] private LeaderTraining.TrainingInfoItem tooltipItemEquip;

    [SerializeField] private GameObject lockTraining;
    [SerializeField] private GameObject lockEquip;
    [SerializeField] private GameObject dimmedTraining;
    [SerializeField] private GameObject dimmedEquip;
    [SerializeField] private GameObject emptyTraining;

    /// <summary>
    /// Vertical offset, in local units, of the hidden position below the row's layout position;
    /// InitPosition and PlayTween both use it.
    /// </summary>
    private const float HIDE_DIST = 800f;

    /// <summary>
    /// Leader card of the shown player, set by InitData and read by the training and equipment
    /// builders; stays 0 when no player data is found.
    /// </summary>
    private int cardID = 0;
    private int slotIndex = 0;
    private long targetUsn = 0;
    /// <summary>
    /// Layout position captured by InitPosition; PlayTween moves between this point and HIDE_DIST
    /// below it, so it is Vector3.zero until InitPosition runs.
    /// </summary>
    private Vector3 orgPos = Vector3.zero;
    private IngameBattleReport parent;

    void Start()
    {
        // Only the skill and leadership tooltips are hidden here; the training and equipment
        // tooltips keep whatever active state the prefab gives them.
        tooltipSkill.gameObject.SetActive(false);
        tooltipLeadership.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the training icon and tooltip rows. Rows keep the order they are added in because
    /// sorting is None, and the background stays hidden until ShowTrainingTooltipImpl sizes it.
    /// </summary>
    private void InitData_Training()
    {
        tableTooltipTraining.sorting = UITable.Sorting.None;
        sprTooltipTrainingBG.gameObject.SetActive(false);

        bool enableTraining = MainSystem.level.mode.IsEnableLeaderTraining();

        //training
        bool setTraining = false;
        // Equipped trainings for this player and card; when null the loop is skipped and the row
        // falls through to the empty state below.
        List<TrainingProperty> equipTrainingList = UnitManager.GetLeaderTraining(targetUsn, cardID);
        if (equipTrainingList != null)
        {
            List<TrainingProperty> leaderTrainingPropertyList = GameBridge.GetTrainingPropertyList(cardID);

            // Walks every training defined for the card and keeps only those in the equipped list;
            // each equipped one gets its own tooltip row, but the icon ends up showing the last
            // one found.
            for (int i = 0, maxI = leaderTrainingPropertyList.Count; i < maxI; i++)
            {
                bool equipedTrainning = equipTrainingList.Contains(leaderTrainingPropertyList[i]);

                if (equipedTrainning)
                {
                    LeaderTrainingInfoProperty properete = GameBridge.GetLeaderTrainingInfoProperty((int)leaderTrainingPropertyList[i].TRAINING_ID);

                    // The "_ON" suffix selects the lit variant of the training's icon sprite.
                    sprTraining.spriteName = properete.TRAINING_ICON + "_ON";

                    if (enableTraining)
                    {
                        var item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemTraining);
                        item.transform.parent = tableTooltipTraining.transform;
                        item.transform.localScale = Vector3.one;
                        item.UpdateUI(properete, equipedTrainning);
                    }

                    setTraining = true;
                }
            }
        }

        if (setTraining == true)
        {
            sprTraining.gameObject.SetActive(true);
            emptyTraining.SetActive(false);
        }
        else
        {
            // With no equipped training the icon gives way to the empty placeholder, and the
            // tooltip gets a single "none" row only when training is enabled.
            sprTraining.gameObject.SetActive(false);
            emptyTraining.SetActive(true);

            if (enableTraining)
            {
                TrainingInfoItem item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
                item.transform.parent = tableTooltipTraining.transform;
                item.transform.localScale = Vector3.one;
                item.UpdateUI_Desc(StringTable.Get(STRING_CATEGORY.LEADER_TRAINING_EFFECT_NONE), true);
            }
        }

        // When training is disabled both earlier branches add no rows, so this "off" row is the
        // tooltip's only content.
        if (enableTraining == false) //리더 트레이닝이 구현되기 전 모드
        {
            var item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
            item.transform.parent = tableTooltipTraining.transform;
            item.transform.localScale = Vector3.one;
            item.UpdateUI_Desc(StringTable.Get(STRING_CATEGORY.LEADER_TRAINING_EFFECT_OFF), true);
        }

        // The lock shows only when the mode disables training, while the dim overlay also covers
        // enabled modes where nothing is equipped.
        lockTraining.SetActive(enableTraining == false);
        dimmedTraining.SetActive(enableTraining == false || setTraining == false);

        // Lays out the rows just added so their bounds can be measured when the tooltip opens.
        tableTooltipTraining.Reposition();
    }

    /// <summary>
    /// Builds the equipment icon and tooltip from the per-user list of equipped skill ids in
    /// UnitManager.leaderEquipContainer. The icon always shows the era sprite of the leader card,
    /// whatever is equipped.
    /// </summary>
    private void InitData_Equip()
    {
        tableTooltipEquip.sorting = UITable.Sorting.None;

        sprEquip.spriteName = StringTable.GetEraSprite((int)GameBridge.GetCardProperty(cardID).ERA);
        sprEquip.gameObject.SetActive(true);
        sprTooltipEquipBG.gameObject.SetActive(false);

        bool trainingto = false;
        // A missing key and an empty list both count as nothing equipped. Any non-empty list sets
        // trainingto to true, even in modes where the rows below are not built.
        if (UnitManager.leaderEquipContainer.ContainsKey(targetUsn) && UnitManager.leaderEquipContainer[targetUsn].Count > 0)
        {
            //equip
            if (MainSystem.level.mode.IsEnableTrainingAndEquip())
            {
                var item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
                item.transform.parent = tableTooltipEquip.transform;
                item.transform.localScale = Vector3.one;
                item.UpdateUI_Title(StringTable.Get(STRING_CATEGORY.DUNGEON_TITLE_INGAME_RUNE), true);

                bool setSetItemTitle = false;
                for (int i = 0, maxI = UnitManager.leaderEquipContainer[targetUsn].Count; i < maxI; i++)
                {
                    int skillId = UnitManager.leaderEquipContainer[targetUsn][i];
                    // The hundred-thousands digit marks an id for the set-effect group: 2300045 /
                    // 100000 = 23 and 23 % 10 = 3, so it qualifies, while 45678 gives 0. The
                    // set-effect title is inserted once, just before the first qualifying id.
                    if ((setSetItemTitle == false) && (((skillId / 100000) % 10) >= 1))
                    {
                        var itemSetItem = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
                        itemSetItem.transform.parent = tableTooltipEquip.transform;
                        itemSetItem.transform.localScale = Vector3.one;
                        itemSetItem.UpdateUI_Title(StringTable.Get(STRING_CATEGORY.DUNGEON_TITLE_INGAME_SET_EFFECT), true);
                        setSetItemTitle = true;
                    }

                    EquipSkillProperty skillProperty = GameBridge.GetEquipSkill(skillId);
                    var itemSkill = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
                    itemSkill.transform.parent = tableTooltipEquip.transform;
                    itemSkill.transform.localScale = Vector3.one;
                    // Each row has an empty title and fills the skill's description format string
                    // with its first ability parameter text.
                    itemSkill.UpdateUI(string.Empty, string.Format(skillProperty.GetDescString, skillProperty.Abil1ParamString), true);
                }
            }

            trainingto = true;
        }

        // Exactly one fallback row is added: "off" when the mode disables training and equipment,
        // otherwise "none" when nothing is equipped.
        if (MainSystem.level.mode.IsEnableTrainingAndEquip() == false)
        {
            var item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
            item.transform.parent = tableTooltipEquip.transform;
            item.transform.localScale = Vector3.one;
            item.UpdateUI_Desc(StringTable.Get(STRING_CATEGORY.DUNGEON_TITLE_INGAME_SET_EFFECT_OFF), true);
        }
        else if (trainingto == false)
        {
            var item = ResourceManager.Instantiate<LeaderTraining.TrainingInfoItem>(tooltipItemEquip);
            item.transform.parent = tableTooltipEquip.transform;
            item.transform.localScale = Vector3.one;
            item.UpdateUI_Desc(StringTable.Get(STRING_CATEGORY.DUNGEON_TITLE_INGAME_SET_EFFECT_NONE), true);
        }

        lockEquip.SetActive(MainSystem.level.mode.IsEnableTrainingAndEquip() == false);
        dimmedEquip.SetActive((MainSystem.level.mode.IsEnableTrainingAndEquip() == false || trainingto == false));

        tableTooltipEquip.Reposition();
    }

    /// <summary>
    /// Binds the row to a slot and a user number. All display setup runs only if player data
    /// exists. Either way UpdateUI runs and the parent is stored, and the parent must be set before
    /// any OnClick handler fires.
    /// </summary>
    public void InitData(int _slotIndex, long _usn, IngameBattleReport _parent)
    {
        slotIndex = _slotIndex;
        targetUsn = _usn;

        PlayerData playerData = UnitManager.GetPlayerData(targetUsn);
        if (playerData != null)
        {
            // Stays 0 when there is no match data, and the portrait is then set up with foil 0.
            var foilID = 0;

            labelName.text = playerData.nickname;
            // Defaults to the "no clan" string and is replaced only by a non-empty clan name from
            // the match data.
            labelClanName.text = StringTable.Get(STRING_CATEGORY.CLAN_NOT);
            MatchUserData? matchUserData;
            if (MainSystem.GetMatchUserData(targetUsn, out matchUserData))
            {
                if (matchUserData.Value.clanName != null && matchUserData.Value.clanName.Length > 0)
                {
                    labelClanName.text = matchUserData.Value.clanName;
                }

                foilID = matchUserData.Value.foilId;
            }

            cardID = playerData.cardId;
            foilCard.SetPortraitC(playerData.cardId, foilID);
            foilCard.SetFrameEffectVisible(false);

            labelCount.text = string.Empty;
            objectDimmed.SetActive(false);

            SkillInfoProperty skillProperty = GameBridge.GetSkillInfo(playerData.cardId);
            spriteSkill.spriteName = StringTable.GetSkillBtnSprite(playerData.cardId * 100 + CardDef.skill1Code);

            int skillCode = playerData.cardId * CardDef.codePos + CardDef.skill1Code;
            var trainingInfoList = UnitManager.GetLeaderTraining(targetUsn, playerData.cardId);
            // Starts with the base description of the first skill. Each training entry whose
            // UPDATE_DESC_TYPE is 1 replaces it with its own description, so when several qualify,
            // the last one in the list wins.
            labelTooltipSkill.text = SkillDef.GetSkillDesc(skillCode, skillProperty.SKILL_1, skillProperty.SKILL_1_F, playerData.level, string.Empty, trainingInfoList);
            if (trainingInfoList != null)
            {
                var updateDataList = trainingInfoList;
                for (int i = 0, maxI = updateDataList.Count; i < maxI; i++)
                {
                    if ((int)updateDataList[i].UPDATE_DESC_TYPE == 1)
                        labelTooltipSkill.text = SkillDef.GetSkillDesc(skillCode, updateDataList[i].UPDATE_DESC_REP, updateDataList[i].UPDATE_DESC_F, playerData.level, updateDataList[i].UPDATE_DESC_STRING, trainingInfoList);
                }
            }

            spriteLeadership.spriteName = StringTable.GetSkillInfoSprite(playerData.cardId * 100 + CardDef.leadershipCode);
            labelTooltipLeadership.text = SkillDef.GetLeadershipDesc(playerData.cardId, skillProperty, playerData.level, trainingInfoList);

            // Tier sprites are shown only in ladder mode; tierCode is split by 100, so 1203 gives
            // tier 12 and grade 3.
            for (int i = 0; i < MainSystem.matchUserList.Count; i++)
            {
                if (MainSystem.matchUserList[i].usn == targetUsn)
                {
                    var _matchData = MainSystem.matchUserList[i];
                    tireIcon.gameObject.SetActive(MainSystem.level.mode.IsLadderMode());
                    tireGrade.gameObject.SetActive(MainSystem.level.mode.IsLadderMode());
                    if (MainSystem.level.mode.IsLadderMode())
                    {
                        tireIcon.spriteName = StringTable.GetTierSprite(_matchData.tierCode / 100);
                        tireGrade.spriteName = StringTable.GetTierGradeSprite(_matchData.tierCode / 100, _matchData.tierCode % 100);
                    }
                }
            }

            // Must come after cardID is assigned above, since both builders read it.
            InitData_Training();
            InitData_Equip();
        }

        // Also runs when there is no player data, and UpdateUI then returns at once.
        UpdateUI();
        parent = _parent;
    }

    /// <summary>
    /// Records the layout position and moves the row HIDE_DIST below it, so the row starts at the
    /// tween's from point. Call it after the grid has placed the row and before PlayTween.
    /// </summary>
    public void InitPosition()
    {
        orgPos = this.transform.localPosition;
        this.transform.localPosition = new Vector3(orgPos.x, orgPos.y - HIDE_DIST, orgPos.z);
    }

    /// <summary>
    /// Refreshes what changes during the battle: kills, destroyed towers, the dimmed state and the
    /// ranking badge. Leaves everything as it is when the player data is missing.
    /// </summary>
    public void UpdateUI()
    {
        PlayerData data = UnitManager.GetPlayerData(targetUsn);
        if (data == null)
            return;

        labelKillLeader.text = data.score.KillCount.ToString();
        labelTower.text = data.score.DestroyTower.ToString();

        // Dimmed while the player's unit exists but has not woken up; with no unit the overlay
        // keeps its previous state.
        if (data.unit)
            objectDimmed.SetActive(data.unit.wasWakeUp == false);

        // In Off_Training mode the local player's badge shows the user's own ranking, other
        // players' badges are hidden, and the match list is not read.
        if (MainSystem.level.mode == BattleEnum.Off_Training)
        {
            if (data.usn == MainSystem.user.Usn)
            {
                topRankUI.UpdateUI(MainSystem.user.Ranking);
            }
            else
            {
                topRankUI.gameObject.SetActive(false);
            }
            return;
        }

        // In other modes the badge takes the ranking of the match entry with the same user number;
        // with no such entry it is left unchanged.
        for (int i = 0; i < MainSystem.matchUserList.Count; i++)
        {
            var matchData = MainSystem.matchUserList[i];
            if (matchData.usn == data.usn)
                topRankUI.UpdateUI(matchData.ranking);
        }
    }

    /// <summary>
    /// Slides and fades the row between HIDE_DIST below orgPos and orgPos, staggered by slot.
    /// Opening delays 0.05 s per slot, so slot 0 moves at once and slot 3 after 0.15 s. Closing
    /// uses 4 - slot, so slot 4 leaves first and slot 0 after 0.2 s.
    /// </summary>
    public void PlayTween(bool forward)
    {
        tweenPos.from = new Vector3(orgPos.x, orgPos.y - HIDE_DIST, orgPos.z);
        tweenPos.to = new Vector3(orgPos.x, orgPos.y, orgPos.z);
        if (forward)
        {
            tweenPos.delay = tweenAlpha.delay = 0.05f * (float)slotIndex;
            tweenPos.PlayForward();
            tweenAlpha.PlayForward();
        }
        else
        {
            tweenPos.delay = tweenAlpha.delay = 0.05f * (float)(4 - slotIndex);
            tweenPos.PlayReverse();
            tweenAlpha.PlayReverse();
        }
    }

    public void OnClickSkill()
    {
        parent.SetTooltip(tooltipSkill);
    }

    public void OnClickLeadership()
    {
        parent.SetTooltip(tooltipLeadership);
    }

    /// <summary>
    /// Shows the training tooltip through the parent, then sizes its background one frame later in
    /// a coroutine.
    /// </summary>
    public void OnClickTraining()
    {
        parent.SetTooltip(tooltipTraining);
        SWCoroutineManager.StartSWCoroutine(this, ShowTrainingTooltipImpl());
    }

    public void OnClickEquip()
    {
        parent.SetTooltip(tooltipEquip);
        SWCoroutineManager.StartSWCoroutine(this, ShowEquipTooltipImpl());
    }

    /// <summary>
    /// Waits one frame, then fits the background to the table's widget bounds plus 30 units in each
    /// dimension, and only then shows it.
    /// </summary>
    IEnumerator ShowTrainingTooltipImpl()
    {
        yield return null;

        sprTooltipTrainingBG.width = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipTraining.transform).size.x + 30;
        sprTooltipTrainingBG.height = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipTraining.transform).size.y + 30;
        sprTooltipTrainingBG.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same sizing as the training tooltip, applied to the equipment table.
    /// </summary>
    IEnumerator ShowEquipTooltipImpl()
    {
        yield return null;

        sprTooltipEquipBG.width = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipEquip.transform).size.x + 30;
        sprTooltipEquipBG.height = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipEquip.transform).size.y + 30;
        sprTooltipEquipBG.gameObject.SetActive(true);
    }
    
}
