/*
 * Fills one player's row in the in-game detailed battle report. The row shows name, clan, level,
 * tier, ranking, leader portrait, a grade-sorted deck grid padded with lock slots, and kill and
 * tower counts. It also holds tooltips listing leader training and equipment effects. InitData
 * must run first, since it sets slotIndex, targetUsn, playerData and cardID, which the tween
 * methods, UsingCard and the tooltip builders read. InitTrainingData and InitEquipData each build
 * their rows once. The click handlers hand a tooltip to the parent report and size its background
 * one frame later. In observer mode, cards start in the private state, and UsingCard clears that
 * state on a card when its owner plays it.
 */
using UnityEngine;
using System;

public class DetailBattleReportItem : MonoBehaviour
{
    [SerializeField]
    protected UILabel labelName;
    [SerializeField]
    protected UILabel labelClanName;
    [SerializeField]
    private UILabel labelLevel;
    [SerializeField]
    private UILabel labelKillLeader;
    [SerializeField]
    private UILabel labelTower;

    [SerializeField]
    private FoilCardItem foilCard;

    [SerializeField]
    private GameObject objDead;
    [SerializeField]
    private GameObject objSelect;

    [SerializeField]
    protected UIGrid cardInfoGrid;

    [SerializeField]
    protected SimpleCardItem cardInfoItemPrefab;

    [SerializeField]
    private CardLockItem cardInfoLockPrefab;
    [SerializeField]
    protected TweenPosition tweenPos;

    [SerializeField]
    private GameObject objPortrait;
    [SerializeField]
    private TweenScale tweenScalePortrait;

    [SerializeField]
    protected UISprite tierImg;
    [SerializeField]
    protected UISprite tierGradeImg;

    [SerializeField]
    protected TopRankingUI topRanking;

    [SerializeField]
    private GameObject pickToggle;

    [SerializeField]
    protected UITweener backTweener;

    // 훈련 - 표시 오브젝트
    [SerializeField]
    private UISprite sprTraining;
    [SerializeField]
    private UIButton btnTraining;
    [SerializeField]
    private GameObject tooltipTraining;
    [SerializeField]
    private UITable tableTooltipTraining;
    [SerializeField]
    private UISprite sprTooltipTrainingBG;
    [SerializeField]
    private LeaderTraining.TrainingInfoItem tooltipItemTraining;

    // 장비 - 표시 오브젝트
    [SerializeField]
    private UISprite sprEquip;
    [SerializeField]
    private UIButton btnEquip;
    [SerializeField]
    private GameObject tooltipEquip;
    [SerializeField]
    private UITable tableTooltipEquip;
    [SerializeField]
    private UISprite sprTooltipEquipBG;
    [SerializeField]
    private LeaderTraining.TrainingInfoItem tooltipItemEquip;

    // 훈련 - 기타 오브젝트
    [SerializeField]
    private GameObject lockTraining;
    [SerializeField]
    private GameObject lockEquip;
    [SerializeField]
    private GameObject dimmedTraining;
    [SerializeField]
    private GameObject dimmedEquip;
    [SerializeField]
    private GameObject emptyTraining;

    /// <summary>
    /// Returns the value cached by InitData. It is null before InitData runs, or when UnitManager
    /// has no player for the usn.
    /// </summary>
    public PlayerData GetPlayerData()
    {
        return playerData;
    }

    /// <summary>
    /// Leader card id copied from playerData in InitData. It stays 0 when no player was found, and
    /// the training and equipment lookups use it.
    /// </summary>
    private int cardID;

    /// <summary>
    /// Row position. The slide tween delays are derived from it.
    /// </summary>
    protected int slotIndex;
    protected Int64 targetUsn;

    /// <summary>
    /// Resting local position, captured by InitPosition. The slide tween runs between this point
    /// and a point to its right.
    /// </summary>
    protected Vector3 orgPos = Vector3.zero;

    protected IngameDetailBattleReport parent;
    protected PlayerData playerData;

    /// <summary>
    /// Deck cards created by InitData, searched by UsingCard. Lock slot items are never added.
    /// </summary>
    public System.Collections.Generic.List<SimpleCardItem> cardItemList = new System.Collections.Generic.List<SimpleCardItem>();

    void Start()
    {

    }

    void Update()
    {

    }


    /// <summary>
    /// Looks up the player, picks a tier code, and fills the labels and deck grid from match data.
    /// It then sets the pick marker and refreshes scores through UpdateUI. parent is assigned only
    /// after UpdateUI runs.
    /// </summary>
    public virtual void InitData(int _slotIndex, Int64 _usn, IngameDetailBattleReport _parent)
    {
        slotIndex = _slotIndex;
        targetUsn = _usn;

        playerData = UnitManager.GetPlayerData(targetUsn);
        // Tier codes pack tier*100+grade and are split with /100 and %100 below. For example, 1203
        // gives tier 12, grade 3. The default 1 gives tier 0, grade 1.
        int tierCode = 1;
        // In a replay with at most two match users, the tier comes from the replay's extra data
        // when that data has an entry for this usn. Otherwise the default stays.
        if (MainSystem.ui.Get<Replay>() != null && MainSystem.matchUserList.Count <= 2 )
        {
            if (ReplaySystem.Loader.exData != null)
            {
                var userData = ReplaySystem.Loader.exData.FindUserData(targetUsn);
                if (userData != null)
                {
                    tierCode = userData.tier_code;
                }
            }
        }


        if (playerData != null)
        {
            int foilId = 0;

            cardID = playerData.cardId;

            labelName.text = playerData.nickname;
            // Fallback text, replaced below only when match data has a non-empty clan name.
            labelClanName.text = (StringTable.Get("CLAN_NOT"));

            labelLevel.text = string.Format(StringTable.Get("LEVEL_2"), playerData.level);

            // Deck, tier and ranking UI are all filled inside this branch. Without match data, the
            // grid stays empty, the tier sprites keep their earlier state, and only the portrait
            // is set.
            MatchUserData? matchData = null;
            if (MainSystem.GetMatchUserData(targetUsn, out matchData))
            {
                if (matchData.Value.clanName != null && matchData.Value.clanName.Length > 0)
                {
                    labelClanName.text = matchData.Value.clanName;
                }

                foilId = matchData.Value.foilId;

                // Sorting a copy leaves the array held by the match data in its original order.
                int[] deck = new int[matchData.Value.decks.Length];
                Array.Copy(matchData.Value.decks, deck, deck.Length);
                // Deck entries encode card id*100+level, e.g. 4507 is card 45 at level 7. Sort is
                // by grade descending, then by the encoded value ascending for a stable,
                // repeatable order. Entry 0, the leader, keeps its place.
                Array.Sort(deck, 1, deck.Length - 1, System.Collections.Generic.Comparer<int>.Create((item1, item2) =>
                    {
                        CardProperty item1Property = GameBridge.GetCardProperty(item1 / 100);
                        CardProperty item2Property = GameBridge.GetCardProperty(item2 / 100);

                        if (item2Property.GRADE.Value == item1Property.GRADE.Value)
                        {
                            return item1.CompareTo(item2);
                        }

                        return item2Property.GRADE.Value.CompareTo(item1Property.GRADE.Value);
                    }));

                // Starts at 1 because entry 0 is the leader; slots past the deck's length are
                // filled with lock items up to the deck maximum.
                for (int i = 1; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
                {
                    if (i < deck.Length)
                    {
                        // GetCardItem returns the item inactive under this row. It is moved into
                        // the grid here, and only made active after NGUI is told about the new
                        // parent.
                        SimpleCardItem cardItem = GetCardItem(deck[i] / 100, deck[i] % 100);
                        cardItem.transform.parent = cardInfoGrid.transform;
                        cardItem.transform.localPosition = Vector3.zero;
                        cardItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        // Observers see each card in the private state until UsingCard clears it.
                        if (MainSystem.IsObserver)
                        {
                            cardItem.StartPrivateCard();
                        }

                        // After reparenting, NGUI widgets must be told their parent changed so
                        // they pick up the grid's panel.
                        NGUITools.MarkParentAsChanged(cardItem.gameObject);

                        cardItem.SetActive(true);

                        // Prevents a duplicate entry in cardItemList.
                        if (cardItemList.Contains(cardItem) == false)
                        {
                            cardItemList.Add(cardItem);
                        }

                        cardInfoGrid.AddChild(cardItem.transform);
                    }
                    else
                    {
                        // Pads the grid up to the deck maximum. For example, with a six-entry deck
                        // and a maximum of 9, i=1..5 make cards and i=6..8 make locks numbered 7
                        // to 9.
                        CardLockItem cardItem = (CardLockItem)ResourceManager.Instantiate(cardInfoLockPrefab);
                        cardItem.transform.parent = cardInfoGrid.transform;
                        cardItem.transform.localPosition = Vector3.zero;
                        cardItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        cardItem.UpdateSimpleUI(i + 1);
                        // Lock slots get no active collider.
                        cardItem.SetColliderActive(false);
                        NGUITools.MarkParentAsChanged(cardItem.gameObject);
                        cardInfoGrid.AddChild(cardItem.transform);
                    }
                }

                // Observers take the tier from match data, replacing any value read from the
                // replay.
                if (MainSystem.IsObserver)
                {
                    tierCode = matchData.Value.tierCode;
                }


                tierImg.enabled = true;
                tierGradeImg.enabled = true;

                // Sprite names come from the split tier code: tier is tierCode/100 and grade is
                // tierCode%100.
                tierImg.spriteName = StringTable.GetTierSprite(tierCode / 100);
                tierGradeImg.spriteName = StringTable.GetTierGradeSprite(tierCode / 100, tierCode % 100);

                topRanking.UpdateUI(matchData.Value.ranking);
                // Lays out the grid once, after every child has been added.
                cardInfoGrid.Reposition();
            }

            // Runs even without match data, and then foilId is 0.
            foilCard.SetPortraitC(playerData.cardId, foilId);
            foilCard.SetFrameEffectVisible(false);
        }

        // The pick marker can only show in betting replays for non-observers. It then shows when
        // this player's team id equals the picked faction id.
        if (Replay.GetReplayType() != Replay.PlayType.Betting || MainSystem.IsObserver)
        {
            pickToggle.SetActive(false);
        }
        else
        {
            BettingRewardWrapper eventData = MainSystem.user.LastBettingReward;
            // Reads playerData.team only when the player was found, like the block above.
            pickToggle.SetActive(playerData != null && playerData.team.ToInt() == eventData.PickFactionId);
        }

        // UpdateUI fetches the player again by usn instead of reading the cached field.
        UpdateUI();
        parent = _parent;
    }

    /// <summary>
    /// 훈련 데이터 초기화
    /// </summary>
    private bool isInitTraining = false;
    /// <summary>
    /// The flag is set on the first full run, so tooltip rows are never created twice. A null table
    /// makes the call return early without setting the flag.
    /// </summary>
    public void InitTrainingData()
    {
        if (isInitTraining || (tableTooltipTraining == null))
        { return; }

        isInitTraining = true;

        // The level mode decides whether each active training is listed, or a single "off" row
        // replaces the list.
        bool isEnableLeaderTraining = BattleEnumExtension.IsEnableLeaderTraining(MainSystem.level.mode);

        // No sorting, so rows stay in creation order.
        tableTooltipTraining.sorting = UITable.Sorting.None;
        // Hidden until ShowTrainingTooltipImpl sizes it to the finished table.
        sprTooltipTrainingBG.gameObject.SetActive(false);

        bool isTrainingEnabled = false;
        // A null list means no training data for this usn and card, and leads to the same result
        // as no active training.
        var userTrainingList = UnitManager.GetLeaderTraining(targetUsn, cardID);
        if (userTrainingList != null)
        {
            var allTrainingList = GameBridge.GetTrainingPropertyList(cardID);
            // Walks every training the leader card offers, in table order, and handles only those
            // in the user's list. sprTraining ends with the icon of the last match; for example,
            // if the user has the second and fourth, the fourth's icon shows.
            for (int i = 0, iMax = allTrainingList.Count; i < iMax; i++)
            {
                bool isUserTraining = userTrainingList.Contains(allTrainingList[i]);
                if (isUserTraining)
                {
                    LeaderTraining.LeaderTrainingInfoProperty property = GameBridge.GetLeaderTrainingInfoProperty(allTrainingList[i].TRAINING_ID);

                    sprTraining.spriteName = property.TRAINING_ICON + "_ON";

                    if (isEnableLeaderTraining)
                    {
                        var trainingItem = (LeaderTraining.TrainingInfoItem) ResourceManager.Instantiate(tooltipItemTraining);
                        trainingItem.transform.parent = tableTooltipTraining.transform;
                        trainingItem.transform.localScale = Vector3.one;
                        trainingItem.UpdateUI(property, isUserTraining);
                    }

                    isTrainingEnabled = true;
                }
            }
        }


        if (isTrainingEnabled)
        {
            sprTraining.gameObject.SetActive(true);
            emptyTraining.SetActive(false);
        }
        else
        {
            sprTraining.gameObject.SetActive(false);
            emptyTraining.SetActive(true);

            // With training enabled but none active, one description row says there is no training
            // effect.
            if (isEnableLeaderTraining)
            {
                var trainingItem = (LeaderTraining.TrainingInfoItem)ResourceManager.Instantiate(tooltipItemEquip);
                trainingItem.transform.parent = tableTooltipTraining.transform;
                trainingItem.transform.localScale = Vector3.one;
                trainingItem.UpdateUI_Desc(StringTable.Get("LEADER_TRAINING_EFFECT_NONE"), true);
            }
        }

        // When the mode turns training off, an "off" description row is added to the table.
        if (isEnableLeaderTraining == false)
        {
            var trainingItem = (LeaderTraining.TrainingInfoItem)ResourceManager.Instantiate(tooltipItemEquip);
            trainingItem.transform.parent = tableTooltipTraining.transform;
            trainingItem.transform.localScale = Vector3.one;
            trainingItem.UpdateUI_Desc(StringTable.Get("LEADER_TRAINING_EFFECT_OFF"), true);
        }

        // The lock shows only when the mode turns training off. The dim overlay also shows when
        // nothing is active.
        lockTraining.SetActive(isEnableLeaderTraining == false);
        dimmedTraining.SetActive((isEnableLeaderTraining == false || isTrainingEnabled == false));

        // Lays out the table after all rows are in place.
        tableTooltipTraining.Reposition();
    }

    /// <summary>
    /// 장비 데이터 초기화
    /// </summary>
    private bool isInitEquip = false;
    /// <summary>
    /// Same once-only pattern as InitTrainingData: the flag is set on the first full run, and a
    /// null table returns early.
    /// </summary>
    public void InitEquipData()
    {
        if (isInitEquip || (tableTooltipEquip == null))
        { return; }

        isInitEquip = true;

        tableTooltipEquip.sorting = UITable.Sorting.None;
        // Icon is the era sprite of the leader card.
        sprEquip.spriteName = StringTable.GetEraSprite(GameBridge.GetCardProperty(this.cardID).ERA);
        sprEquip.gameObject.SetActive(true);

        sprTooltipEquipBG.gameObject.SetActive(false);

        bool isEquipEnabled = false;
        // The equipment list holds rune ids for this usn. A non-empty list counts as equipped even
        // when the mode hides the rows.
        if (UnitManager.leaderEquipContainer.ContainsKey(targetUsn) && UnitManager.leaderEquipContainer[targetUsn].Count > 0)
        {
            if (BattleEnumExtension.IsEnableTrainingAndEquip(MainSystem.level.mode))
            {
                var trainingItem = (LeaderTraining.TrainingInfoItem) ResourceManager.Instantiate(tooltipItemEquip);
                trainingItem.transform.parent = tableTooltipEquip.transform;
                trainingItem.transform.localScale = Vector3.one;
                trainingItem.UpdateUI_Title(StringTable.Get("DUNGEON_TITLE_INGAME_RUNE"), true);

                //장비 세트
                bool isAddSetEffectTitle = false;
                for (int i = 0, iMax = UnitManager.leaderEquipContainer[targetUsn].Count; i < iMax; i++)
                {
                    int runeId = UnitManager.leaderEquipContainer[targetUsn][i];

                    // Takes the sixth digit from the right. For example, 2134567/100000 is 21, and
                    // 21%10 is 1. The set-effect title is added once, right before the first rune
                    // whose digit is 1 or more.
                    if (!isAddSetEffectTitle && (((runeId / 100000) % 10) >= 1))
                    {
                        var titleItem = (LeaderTraining.TrainingInfoItem) ResourceManager.Instantiate(tooltipItemEquip);
                        titleItem.transform.parent = tableTooltipEquip.transform;
                        titleItem.transform.localScale = Vector3.one;
                        titleItem.UpdateUI_Title(StringTable.Get("DUNGEON_TITLE_INGAME_SET_EFFECT"), true);
                        isAddSetEffectTitle = true;
                    }
                    
                    EquipSkillProperty runeProperty = GameBridge.GetEquipSkill(runeId);

                    var setItem = (LeaderTraining.TrainingInfoItem)ResourceManager.Instantiate(tooltipItemEquip);
                    setItem.transform.parent = tableTooltipEquip.transform;
                    setItem.transform.localScale = Vector3.one;
                    // Each rune's description string is formatted with its ability parameter.
                    setItem.UpdateUI(string.Empty, string.Format(runeProperty.GetDescString, runeProperty.Abil1ParamString), true);
                }
            }
            
            isEquipEnabled = true;
        }

        // An "off" row when the mode turns equipment off. Otherwise, a "none" row when no runes
        // are listed.
        if (BattleEnumExtension.IsEnableTrainingAndEquip(MainSystem.level.mode) == false)
        {
            var trainingItem = (LeaderTraining.TrainingInfoItem)ResourceManager.Instantiate(tooltipItemEquip);
            trainingItem.transform.parent = tableTooltipEquip.transform;
            trainingItem.transform.localScale = Vector3.one;
            trainingItem.UpdateUI_Desc(StringTable.Get("DUNGEON_TITLE_INGAME_SET_EFFECT_OFF"), true);
        }
        else if (isEquipEnabled == false)
        {
            var trainingItem = (LeaderTraining.TrainingInfoItem)ResourceManager.Instantiate(tooltipItemEquip);
            trainingItem.transform.parent = tableTooltipEquip.transform;
            trainingItem.transform.localScale = Vector3.one;
            trainingItem.UpdateUI_Desc(StringTable.Get("DUNGEON_TITLE_INGAME_SET_EFFECT_NONE"), true);
        }

        // Lock and dim overlays follow the same rule as the training ones, using the equipment
        // mode check and the equipped flag.
        lockEquip.SetActive(BattleEnumExtension.IsEnableTrainingAndEquip(MainSystem.level.mode) == false);
        dimmedEquip.SetActive((BattleEnumExtension.IsEnableTrainingAndEquip(MainSystem.level.mode) == false || isEquipEnabled == false));

        tableTooltipEquip.Reposition();
    }

    /// <summary>
    /// Ignores events for any other entity. Only the first card with a matching id is changed, so a
    /// deck with two copies has one copy handled per call.
    /// </summary>
    public void UsingCard(int entityId, int cardId)
    {
        if (playerData == null || playerData.unit == null || playerData.unit.EntityID != entityId)
        {
            return;
        }

        for (int i = 0; i < cardItemList.Count; i++)
        {
            if (cardItemList[i].CardId == cardId)
            {
                cardItemList[i].SetCardBack(false);
                cardItemList[i].IsUsePrivateCard = false;
                break;
            }
        }
    }

    /// <summary>
    /// Captures the resting position first, because the slide tween reads it. It then plays the
    /// tween in reverse, which sets the row's starting state.
    /// </summary>
    public void InitPosition()
    {
        orgPos = transform.localPosition;
        PlayModeSlideTween(false);
    }

    /// <summary>
    /// The local playerData shadows the field and is fetched again on each call.
    /// </summary>
    public virtual void UpdateUI()
    {
        var playerData = UnitManager.GetPlayerData(targetUsn);

        if (playerData != null)
        {
            var score = playerData.score;
            labelKillLeader.text = score.KillCount.ToString();
            labelTower.text = score.DestroyTower.ToString();

            // Uses Unity's object truth test, so a destroyed unit counts as missing.
            if (playerData.unit)
            {
                var targetUnit = UnitManager.GetPlayerUnit(playerData.unit.EntityID);
                // The dead marker shows when UnitManager no longer returns a unit for the entity
                // id.
                objDead.SetActive(targetUnit == null);
                // The selection marker shows for the focused usn while the follow camera is
                // targeting a unit.
                objSelect.SetActive(targetUsn == MainSystem.FocusUsn && FollowCamera.Active.isTargetUnit);
            }

        }
    }

    /// <summary>
    /// Stagger: forward waits 0.05*(4-slotIndex), so slot 0 waits 0.2s and slot 4 none. Reverse
    /// waits 0.05*slotIndex, so rows move in opposite orders.
    /// </summary>
    public virtual void PlayModeSlideTween( bool forward )
    {
        tweenPos.from = new Vector3(orgPos.x, orgPos.y, orgPos.z);
        tweenPos.to = new Vector3(orgPos.x + 950.0f, orgPos.y, orgPos.z);

        if (forward)
        {
            tweenPos.delay = 0.05f * (4 - slotIndex);
            tweenPos.PlayForward();
            backTweener.PlayForward();
        }
        else
        {
            tweenPos.delay = 0.05f * (slotIndex);
            tweenPos.PlayReverse();
            backTweener.PlayReverse();
        }
    }

    /// <summary>
    /// Plays the scale tween on the portrait whose usn matches, and sets every other portrait back
    /// to scale 1. It then refreshes scores.
    /// </summary>
    public void PlayPortraitScaleTween( long usn )
    {
        if (usn == playerData.usn)
        {
            tweenScalePortrait.ResetToBeginning();
            tweenScalePortrait.PlayForward();
        }
        else
        {
            objPortrait.transform.localScale = Vector3.one;
        }

        UpdateUI();
    }

    /// <summary>
    /// Each call makes a new instance, inactive and parented to this row, set to the given card id
    /// and level. The caller moves it into a grid.
    /// </summary>
    protected SimpleCardItem GetCardItem( int _cardId, int _cardLevel )
    {
        SimpleCardItem result = (SimpleCardItem)ResourceManager.Instantiate(cardInfoItemPrefab);
        result.SetActive(false);
        result.transform.parent = this.transform;
        result.UpdateUI(_cardId);
        result.UpdateLevelUI(_cardLevel);
        return result;
    }

    /// <summary>
    /// Switches the view to this player's hero. Observers go through the Game UI's observer
    /// controller; otherwise the Replay UI is used. Nothing happens without a live unit.
    /// </summary>
    public void OnClick()
    {
        if (playerData == null || !playerData.unit)
        {
            return;
        }

        if (MainSystem.IsObserver)
        {
            var gameUI = MainSystem.ui.Get<Game>();
            if (gameUI)
            {
                var observerCtrl = gameUI.GetObserver();
                observerCtrl.ChangePlayerHero(playerData.unit);
                observerCtrl.ActiveCardGroup(playerData.unit.EntityID);
                observerCtrl.SyncPrivateCard(playerData.unit.EntityID);
            }
        }
        else
        {
            var replayUI = MainSystem.ui.Get<Replay>();
            if (replayUI)
            {
                replayUI.ChangePlayerHero(playerData.unit);
                replayUI.ActiveCardGroup(playerData.unit.EntityID);
            }
        }
    }

    #region 훈련/장비 버튼
    /// <summary>
    /// The parent report shows the tooltip, then the coroutine sizes its background a frame later.
    /// </summary>
    public void OnClickTraining()
    {
        parent.SetTooltip(tooltipTraining);
        TordeVia.SWCoroutineManager.StartSWCoroutine(this, ShowTrainingTooltipImpl());
    }
    System.Collections.IEnumerator ShowTrainingTooltipImpl()
    {
        // Waiting one frame lets the table lay out its rows before their bounds are measured.
        yield return null;

        // The background is the table bounds plus 30 on each axis. For example, a 200x80 table
        // gives a 230x110 background.
        sprTooltipTrainingBG.width = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipTraining.transform).size.x + 30;
        sprTooltipTrainingBG.height = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipTraining.transform).size.y + 30;
        sprTooltipTrainingBG.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same flow as OnClickTraining, for the equipment tooltip.
    /// </summary>
    public void OnClickEquip()
    {
        parent.SetTooltip(tooltipEquip);
        TordeVia.SWCoroutineManager.StartSWCoroutine(this, ShowEquipTooltipImpl());
    }
    System.Collections.IEnumerator ShowEquipTooltipImpl()
    {
        yield return null;

        sprTooltipEquipBG.width = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipEquip.transform).size.x + 30;
        sprTooltipEquipBG.height = (int)NGUIMath.CalculateRelativeWidgetBounds(tableTooltipEquip.transform).size.y + 30;
        sprTooltipEquipBG.gameObject.SetActive(true);
    }
    #endregion
}
