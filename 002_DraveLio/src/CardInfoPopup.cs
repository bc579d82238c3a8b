/*
 * Shows a popup with one card's details (portrait, faction, rarity, type, stats, skills, synastry
 * and training) and handles the actions offered on it: upgrading, wild card exchange, selecting,
 * donating, stepping through levels in card-book mode and opening a model view. The static Show
 * overloads create the popup and call UpdateUI, UpdateLevelUI, optionally SetTrainingInfo, then
 * UpdateSkillUI and UpdateStatUI in that order, because each later step reads cardProp, portrait,
 * Level, Count or trainingList set by an earlier one. The CardInfoEnum flags given to UpdateUI
 * decide which action buttons appear. Button handlers send requests through WWWHelper, and the
 * response handlers update the user's gold, experience and cards, refresh the popup, and then
 * notify listeners through OnLevelUpEvent or the stored callbacks.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CardInfoPopup : BasePopup
{
    [SerializeField, Header("CARD AREA")]
    CardItem cardPrefab;
    [SerializeField]
    Transform cardParent;

    [SerializeField, Header("INFO AREA")]
    UILabel infoNameLabel;
    [SerializeField]
    UISprite infoFactionSprite;
    [SerializeField]
    UILabel infoFactionLabel;
    [SerializeField]
    UILabel infoRarityLabel;
    [SerializeField]
    UISprite[] infoRaritySprite;
    [SerializeField]
    UILabel infoTypeLabel;
    [SerializeField]
    GameObject infoCategoryToggle;
    [SerializeField]
    UILabel infoCategoryLabel;
    [SerializeField]
    UIPanel infoSimplePanel;
    [SerializeField]
    UILabel infoSimpleLabel;
    [SerializeField]
    GameObject infoBoundToggle;
    [SerializeField]
    UISprite infoBoundSprite;
    [SerializeField]
    GameObject infoUniqueToggle;
    [SerializeField]
    UISprite infoUniqueSprite;
    [SerializeField]
    UILabel infoUniqueLabel;
    [SerializeField]
    UITable infoText0Table;
    [SerializeField]
    UITable infoText1Table;
    [SerializeField]
    UILabel infoSquadTooltipLabel;
    [SerializeField]
    GameObject infoStoryToggle;
    [SerializeField]
    UIPanel infoStoryPanel;
    [SerializeField]
    UILabel infoStoryLabel;
    [SerializeField]
    GameObject infoModelToggle;
    [SerializeField]
    GameObject infoTrainingToggle;
    [SerializeField]
    UIPanel infoTrainingPanel;
    [SerializeField]
    UIGrid infoTrainingGrid;
    [SerializeField]
    LeaderTraining.TrainingInfoItem infoTrainingItem;

    [SerializeField, Header("UPGRADE AREA")]
    UIToggle upgradeButtonToggle;
    [SerializeField]
    UILabel[] upgradeGoldLabel;
    [SerializeField]
    GameObject upgradeExpToggle;
    [SerializeField]
    UILabel[] upgradeExpLabel;

    [SerializeField, Header("SELECT CARD AREA")]
    UIToggle selectCardButtonToggle;
    [SerializeField]
    UILabel selectCardCountLabel;

    [SerializeField, Header("WILD CARD AREA")]
    UIToggle wildCardButtonToggle;
    [SerializeField]
    UILabel wildCardCountLabel;
    /// <summary>
    /// Set by UpdateWildCardUI and invoked by OnWildCardChangeResponse after a successful exchange
    /// has been applied to the user's cards.
    /// </summary>
    private Action<WWWResponse.WildCardChange> WildCardResCallback;
    /// <summary>
    /// Stays -1 until UpdateWildCardUI supplies the wild card that OnWildChangeButtonClick sends to
    /// the server.
    /// </summary>
    private int wildCardID = -1;
    /// <summary>
    /// When true, OnWildCardChangeResponse skips adding the obtained cards locally and only deducts
    /// from the wild card stack.
    /// </summary>
    private bool isConsumeWildCard = false;

    [SerializeField, Header("DONATION AREA")]
    UIToggle donationButtonToggle;
    [SerializeField]
    UILabel donationCountLabel; 
    [SerializeField]
    GameObject donationExplainToggle;
    [SerializeField, Header("UPGRADE ANI")]
    GameObject upgradeExpFloating;
    [SerializeField]
    Transform upgradeExpFloatingPos;

    [SerializeField, Header("STAT AREA")]
    UIPanel[] statPanel;
    [SerializeField]
    UIScrollView statScroll;
    [SerializeField]
    UIGrid statGrid;
    [SerializeField]
    StatItem statPrefab;
    /// <summary>
    /// Pool of stat rows, grown on demand by UpdateStatUI and reused across refreshes; rows beyond
    /// the current data are hidden rather than destroyed.
    /// </summary>
    private List<StatItem> statItemList = new List<StatItem>();
    [SerializeField]
    StatTooltip statSub;
    /// <summary>
    /// Bridges stat-row clicks to the statSub tooltip; Awake wires its open and close events to
    /// statSub.
    /// </summary>
    private TooltipUtil statTooltip = new TooltipUtil();

    [SerializeField, Header("SKILL AREA")]
    GameObject skillToggle;
    [SerializeField]
    UISprite skillSprite;
    [SerializeField]
    GameObject skillLeadershipToggle;
    [SerializeField]
    UISprite skillLeadershipSprite;
    [SerializeField]
    SkillTooltip skillTooltip;
    [SerializeField]
    UIToggle skillPreviewButtonToggle;

    [SerializeField, Header("SYNASTRY AREA")]
    SynastryInfo synastryData;
    [SerializeField]
    UIPanel synastryPanel;
    [SerializeField]
    UIToggle synastryToggle;

    [SerializeField]
    GameObject levelChangerToggle;
    [SerializeField]
    UILabel levelChangerCurrentLabel;
    [SerializeField]
    GameObject levelChangerLeftToggle;
    [SerializeField]
    GameObject levelChangerRightToggle;

    #region 카드 정보
    /// <summary>
    /// Flag set from UpdateUI that controls which buttons show and whether the popup acts in
    /// card-book mode.
    /// </summary>
    CardInfoEnum info;

    int foilId;

    CardItem portrait;
    CardProperty cardProp;
    CardUpgradeProperty upgradeProp;

    EntityProperty entityProp;
    SkillInfoProperty skillInfoProp;

    CardStatListData statDataList;

    public int CardId
    {
        get
        {
            // IL가드처리
            return (cardProp.CARD_ID);
        }
    }

    public int FoilId
    {
        get
        {
            return foilId;
        }
    }

    public int Level
    {
        get;
        private set;
    }

    public int Count
    {
        get;
        private set;
    }

    /// <summary>
    /// Number of copies the next upgrade consumes, taken from the upgrade row for the current grade
    /// and Level; 0 at max level or when no row exists.
    /// </summary>
    public int NeedCount
    {
        get
        {
            if (IsLevelMaximum || upgradeProp == null)
                return 0;

			// IL가드처리
			return upgradeProp.COST_CARD;
        }
    }

    /// <summary>
    /// Gold cost of the next upgrade, with the same zero rules as NeedCount.
    /// </summary>
    public long NeedPrice
    {
        get
        {
            if (IsLevelMaximum || upgradeProp == null)
            {
                return 0;
            }

            // IL가드처리
            return (upgradeProp.COST_GOLD);
        }
    }

    /// <summary>
    /// Experience granted by the next upgrade, with the same zero rules as NeedCount;
    /// OnCardLevelUpResponse reads it before the level changes.
    /// </summary>
    public int RewardExp
    {
        get
        {
            if (IsLevelMaximum || upgradeProp == null)
                return 0;

			// IL가드처리
			return upgradeProp.REWARD_EXP;
        }
    }

    /// <summary>
    /// Depends on cardProp, so it is only valid after UpdateUI has run.
    /// </summary>
    public bool IsLevelMaximum
    {
        get
        {
            return Level >= cardProp.MaxLevel;
        }
    }

    /// <summary>
    /// Raised after a successful level-up with the new Level and Count; Show(CardItem, ...) uses it
    /// to refresh the source card item.
    /// </summary>
    public event Action<int, int> OnLevelUpEvent;
    #endregion

    #region UI 인터페이스
    void Awake()
    {
        // Hides the template row so only instances created by UpdateStatUI appear in the grid.
        statPrefab.gameObject.SetActive(false);
        statTooltip.OnOpenEvent += statSub.Open;
        statTooltip.OnCloseEvent += statSub.Close;
        // Starts with the stat tooltip closed so nothing shows until a stat row is clicked.
        statTooltip.Close();
    }

    public void UpdateUI(int _cardId, int _foilId, CardInfoEnum _info)
    {
        // IL가드처리
        foreach (UIPanel _panel in statPanel)
            _panel.depth = parent.Depth + 1;

        // Stat and summary panels sit one step above the popup, and synastry, story and training
        // panels two steps above, so the overlays draw over the base info; the training grid's own
        // panel goes one step higher still.
        infoSimplePanel.depth = parent.Depth + 1;
        synastryPanel.depth = parent.Depth + 2;
        infoStoryPanel.depth = parent.Depth + 2;
        infoTrainingPanel.depth = parent.Depth + 2;
        infoTrainingGrid.transform.parent.GetComponent<UIPanel>().depth = infoTrainingPanel.depth + 1;
        
        info = _info;
        foilId = _foilId;

        // Loads the card, entity and skill data that every later update reads; CardId comes from
        // cardProp, so cardProp must be fetched first.
        cardProp = GameBridge.GetCardProperty(_cardId);
        entityProp = GameBridge.GetEntity(CardId);
        skillInfoProp = GameBridge.GetSkillInfo(CardId);

        // The portrait is created once per popup and reused on later UpdateUI calls; its collider
        // is disabled so the portrait does not take clicks.
        if (portrait == null)
        {
            portrait = ResourceManager.Instantiate(cardPrefab) as CardItem;
            portrait.transform.parent = cardParent;
            portrait.transform.localScale = Vector3.one;
            portrait.transform.localPosition = Vector3.zero;
            portrait.GetComponent<Collider2D>().enabled = false;
        }
        portrait.UpdateUI(CardId, FoilId, _info);
        // training still holds its previous value here, 0 on a fresh popup; SetTrainingInfo or
        // UpdateTrainingInfo updates the portrait again later.
        portrait.UpdateTrainingUI(training);

        Configuration.GradeColorList gradeColor = MainSystem.config.GetGradeColor(cardProp.GRADE);

        string typeStr = string.Format("CARD_DEF_TYPE_{0}", entityProp.DEF_TYPE);
        string subTypeStr = string.Format("CARD_DEF_TYPE_SUB_{0}", entityProp.DEF_TYPE_SUBTYPE);


        // Builds the category text from the defense type and subtype strings: with both present it
        // becomes "Type / Subtype", with only one present no separator is added, and with neither
        // the category toggle is hidden.
        StringBuilder strDefTypeSet = new StringBuilder();
        infoFactionSprite.spriteName = StringTable.GetEraSprite(cardProp.ERA);
        infoFactionLabel.text = StringTable.GetEra(cardProp.ERA);
        infoNameLabel.text = StringTable.GetCardName(CardId);
        infoTypeLabel.text = StringTable.Get(string.Format("CARD_TYPE_{0}", cardProp.TYPE));
        infoCategoryLabel.text = string.Empty;

        if (StringTable.Has(typeStr))
            strDefTypeSet.Append(StringTable.Get(typeStr));
        
        if (StringTable.Has(subTypeStr))
        {
            if (strDefTypeSet.Length > 0)
                strDefTypeSet.Append(" / ");
                
            strDefTypeSet.Append(StringTable.Get(subTypeStr));
        }

        infoCategoryLabel.text = strDefTypeSet.ToString();
        infoCategoryToggle.SetActive(!string.IsNullOrEmpty(infoCategoryLabel.text));

        infoStoryLabel.text = StringTable.Get(string.Format("CARD_DESC_{0}", CardId));
        infoSimpleLabel.text = StringTable.Get(string.Format("CARD_TIP_INFO_{0}", CardId));
        infoRarityLabel.text = StringTable.Get(string.Format("CARD_GRADE_3_{0}", cardProp.GRADE));

        // Sprite slot 0 is used for leaders and slot 1 for other cards; each is tinted with the
        // grade's basic color further down.
        infoRaritySprite[0].gameObject.SetActive(cardProp.IsLeader);
        infoUniqueToggle.SetActive(cardProp.IsLeader);
        infoBoundToggle.SetActive(cardProp.IsUnique);
		// The model view button appears only in card-book mode and only for leaders or
		// unique-squad cards.
		infoModelToggle.SetActive((info & CardInfoEnum.CARD_BOOK) == CardInfoEnum.CARD_BOOK
			&& (cardProp.IsLeader || cardProp.IsUniqueSquad));

        // Tables are repositioned after toggles change so hidden rows leave no gaps.
        infoText0Table.Reposition();
        infoText1Table.Reposition();

        if (cardProp.IsLeader)
        {
            infoRaritySprite[0].color = gradeColor.Basic;

            // For a leader, shows the portrait of its matching unique card when one exists,
            // otherwise shows the label instead.
            CardProperty findProp = GameBridge.FindUniqueCard(CardId);

            infoUniqueSprite.gameObject.SetActive(findProp != null);
            infoUniqueLabel.gameObject.SetActive(findProp == null);

            if (findProp != null)
                StringTable.GetPortraitA(infoUniqueSprite, findProp.CARD_ID);
        }
        else
        {
            infoRaritySprite[1].color = gradeColor.Basic;
        }

        if (cardProp.IsUnique)
        {
            StringTable.GetPortraitA(infoBoundSprite, cardProp.BOUND);
        }

        bool isSynastry = (synastryData != null);
        if (isSynastry)
        {
            synastryData.UpdateUI(portrait);
        }
        // Synastry is offered only when its data object is assigned and reports itself enabled; it
        // always starts closed.
        synastryToggle.gameObject.SetActive(isSynastry && synastryData.IsEnabled);
        synastryToggle.value = false;

        // The skill preview button is shown only for cards with a non-empty PREVIEW value, and
        // starts switched on.
        bool isFloatImage = !string.IsNullOrEmpty(cardProp.PREVIEW);
        skillPreviewButtonToggle.gameObject.SetActive(isFloatImage);
        skillPreviewButtonToggle.value = true;

        // Each action button is shown only when its flag is set in info; for example, info holding
        // UPGRADE and CARD_BOOK shows the upgrade button and the level changer but hides the wild,
        // select and donation buttons.
        upgradeButtonToggle.gameObject.SetActive((info & CardInfoEnum.UPGRADE)  == CardInfoEnum.UPGRADE);

        wildCardButtonToggle.gameObject.SetActive((info & CardInfoEnum.WILD_BTN) == CardInfoEnum.WILD_BTN);
        selectCardButtonToggle.gameObject.SetActive((info & CardInfoEnum.SELECT_BTN) == CardInfoEnum.SELECT_BTN);
        donationButtonToggle.gameObject.SetActive((info & CardInfoEnum.DONATION_BTN) == CardInfoEnum.DONATION_BTN);
        levelChangerToggle.SetActive((info & CardInfoEnum.CARD_BOOK) == CardInfoEnum.CARD_BOOK);

        // Reflects trainingList as it stands before Show calls SetTrainingInfo; SetTrainingInfo
        // and UpdateTrainingInfo set this icon again afterwards.
        trainingInfoIcon.SetActive(
            trainingList.Count > 0
        );
    }

    public void UpdateDecomposeUI(int _cardId)
    {
        selectCardButtonToggle.Set(false);
    }

    /// <summary>
    /// Stores the exchange target and callback for OnWildChangeButtonClick and labels the button
    /// with the amount to receive.
    /// </summary>
    public void UpdateWildCardUI(int _wildCardID, int changeAmount, bool isConsumed, Action<WWWResponse.WildCardChange> ResCallback)
    {
        WildCardResCallback = ResCallback;

        wildCardID = _wildCardID;

        wildCardButtonToggle.Set(true);
        isConsumeWildCard = isConsumed;
        wildCardCountLabel.text = string.Format(StringTable.Get("CHOICE_CARD_VALUE"), changeAmount);
    }

    /// <summary>
    /// Shared by the select and donation flows; whichever Update*UI call runs last decides what the
    /// button click invokes.
    /// </summary>
    private Action<int> ResponseEffectCallback = null;

    public void UpdateSelectCardUI(int _cardId, int getAmount, Action<int> effectProc)
    {
        ResponseEffectCallback = effectProc;

        selectCardButtonToggle.Set(true);
        selectCardCountLabel.text = string.Format(StringTable.Get("CHOICE_CARD_VALUE"), getAmount);
    }

    bool isSeasonCardConfirmation = false;
    /// <summary>
    /// Reuses the select-card flow, appends the price to the count label, and relabels the button;
    /// the flag makes OnCardSelectButtonClick close the popup before running the callback.
    /// </summary>
    public void UpdateSeasonCardConfirmationUI(int count, int price, Action<int> confirm)
    {
        this.isSeasonCardConfirmation = true;
        this.UpdateSelectCardUI(this.CardId, count, confirm);

        this.selectCardCountLabel.text += "  ·  " + StringTable.GetNumber("N0", price) + " " + StringTable.Get("ITEM_14");

        // Searches inactive children too, so the button text is swapped even when that child is
        // hidden.
        foreach (UILocalizeEx localize in this.selectCardButtonToggle.GetComponentsInChildren<UILocalizeEx>(true))
        {
            if (localize.key == "BTN_GET")
            {
                localize.key = "PICK_WINNER_PICK";
                localize.value = StringTable.Get(localize.key);
            }
        }
    }


    //////////////////////////////////////////////////////////////////////////
    ////////////////////합성/////////////////////////////////////////////////
    public void UpdateDonationCardUI(int _cardId, Action<int> effectProc)
    {
        ResponseEffectCallback = effectProc;

        donationButtonToggle.Set(true);
        var tierProp = GameBridge.FindTier(MainSystem.user.CurrentHighTier);

        donationExplainToggle.SetActive(tierProp != null);

        if(tierProp != null)
        {
            int requireValue = 0;
            // Only grades 1 to 3 have a requirement; any other grade hides the explanation and
            // returns, leaving donationCountLabel unchanged.
            switch (cardProp.GRADE)
            {
                case 1:
                    requireValue = tierProp.REQUIRE_CARD_GRADE1_VALUE;
                    break;
                case 2:
                    requireValue = tierProp.REQUIRE_CARD_GRADE2_VALUE;
                    break;
                case 3:
                    requireValue = tierProp.REQUIRE_CARD_GRADE3_VALUE;
                    break;
                default:
                    {
                        donationExplainToggle.SetActive(false);
                        return;
                    }
            }

            donationCountLabel.text = string.Format(StringTable.Get("DONATION_REQUIRE_VALUE"), requireValue);
        }
    }

    /// <summary>
    /// The left arrow is shown only above level 1 and the right arrow only below the card's max
    /// level; at level 1 of a card with max 13, only the right arrow shows.
    /// </summary>
    public void UpdateLevelChangerUI()
    {
        levelChangerCurrentLabel.text = Level.ToString();
        levelChangerLeftToggle.SetActive(Level > 1);
        levelChangerRightToggle.SetActive(Level < cardProp.MaxLevel);
    }
    public void UpdateLevelUI(int _level, int _count)
    {
        Level = _level;
        Count = _count;

        // Refetches the upgrade row for the new level; NeedCount, NeedPrice and RewardExp all read
        // it.
        upgradeProp = GameBridge.GetCardUpgrade(cardProp.GRADE, Level);

        portrait.UpdateLevelUI(Level);
        portrait.UpdateCountUI(Count);

        if ((info & CardInfoEnum.UPGRADE) == CardInfoEnum.UPGRADE)
        {
            // 업그레이드버튼은 아예 껐다켜는 식으로
            // 토글 번복시하면 연출에 문제 생겨서....
            bool isCard = MainSystem.user.IsCardInInventory(CardId);
            upgradeButtonToggle.gameObject.SetActive(isCard);
            upgradeExpToggle.SetActive(isCard);

            if (isCard == false)
                return;

            bool isMaximum = IsLevelMaximum;

            //UI에 시각적인 데이터 처리
            for (int i = 0; i < upgradeExpLabel.Length; ++i)
                upgradeExpLabel[i].text = string.Format(StringTable.Get("CARD_INFO_UPGRADE_EXP"), RewardExp);

            // At max level the button is hidden while the experience row stays visible with
            // RewardExp at 0.
            upgradeButtonToggle.gameObject.SetActive(!isMaximum);

            //최대가 아니면 기본처리
            if (!isMaximum)
            {
                // The toggle's value shows whether enough copies are held; for example, Count 12
                // against NeedCount 10 gives true, and Count 7 gives false.
                upgradeButtonToggle.value = Count >= NeedCount;

                for (int i = 0; i < upgradeGoldLabel.Length; ++i)
                    upgradeGoldLabel[i].text = StringTable.GetNumber("N0", NeedPrice);
            }
        }
        else
        {
            upgradeButtonToggle.gameObject.SetActive(false);
            upgradeExpToggle.SetActive(false);
        }
    }

    public void UpdateSkillUI()
    {
        skillToggle.SetActive(cardProp.IsLeader);
        skillLeadershipToggle.SetActive(cardProp.IsLeader);
        // Icons are looked up by CardId * 100 plus the skill's code; leader-only icons are hidden
        // for other cards but their sprites are still set.
        skillSprite.spriteName = StringTable.GetSkillBtnSprite(CardId * 100 + CardDef.skill1Code);
        skillLeadershipSprite.spriteName = StringTable.GetSkillInfoSprite(CardId * 100 + CardDef.leadershipCode);
    }

    public void UpdateStatUI()
    {
        // 카드 카운트가 필요수량 넘고, BMS 가 아님
        bool IsUpgradablePossible = (!IsLevelMaximum && Count >= NeedCount) && !((info & CardInfoEnum.CARD_BOOK) == CardInfoEnum.CARD_BOOK);

        statDataList = new CardStatListData(CardId, Level, Level + 1, IsUpgradablePossible, trainingList);

        // Walks the larger of the pool and the data; with 5 pooled rows and 3 stats, rows 3 and 4
        // are hidden, and with 7 stats, 2 new rows are created and added.
        int entityStatCount = Mathf.Max(statItemList.Count, statDataList.Count);
        for (int i = 0; i < entityStatCount; ++i)
        {
            if (i < statDataList.Count)
            {
                StatItem item = null;
                if (i >= statItemList.Count)
                {
                    item = ResourceManager.Instantiate(statPrefab) as StatItem;
                    item.transform.parent = statGrid.transform;
                    item.transform.localScale = Vector3.one;
                    // Each new row is subscribed once at creation, so reused rows keep a single
                    // click handler.
                    item.OnClickEvent += OnStatClick;

                    statItemList.Add(item);
                }
                else
                {
                    item = statItemList[i];
                }

                item.gameObject.SetActive(true);
                item.UpdateUI(statDataList[i]);
            }
            else
            {
                statItemList[i].gameObject.SetActive(false);
            }
        }

        statGrid.Reposition();
        statScroll.ResetPosition();
        // Scrolling is enabled only when the grid is taller than the panel, computed as cellHeight
        // times the row count; for example, 7 children with maxPerLine 2 make 4 rows.
        statScroll.enabled = statScroll.panel.height <
            statGrid.cellHeight * Mathf.CeilToInt((float)statGrid.transform.childCount / statGrid.maxPerLine);
    }
    #endregion

    #region 이벤트
    /// <summary>
    /// An open model view consumes the first Close and leaves the popup open; only a later Close
    /// with no model view shuts the popup.
    /// </summary>
    public override bool Close()
    {
        if (ExitModelView())
        {
            return true;
        }
        return base.Close();
    }

    /// <summary>
    /// Returns whether a model view existed and was torn down; after Destroy, Unity's null check
    /// treats modelCtrl as null, which lets OnModelViewClick create a new one.
    /// </summary>
    public bool ExitModelView()
    {
        if (modelCtrl != null)
        {
            modelCtrl.Exit();
            Destroy(modelCtrl.gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the synastry view and the stat tooltip so neither stays up after the popup is gone.
    /// </summary>
    void OnDestroy()
    {
        if (synastryData != null)
            synastryData.Close();
        statTooltip.Close();
    }

    public void OnUpgradeButtonClick()
    {
        if (IsLevelMaximum)
            return;

        // The shortfall in copies; for example, NeedCount 10 with Count 7 shows the error toast
        // with 3 and sends no request.
        int value = NeedCount - Count;
        if (value > 0)
        {
            MainSystem.ui.main.Popup.CreateToastFormat(
                StringTable.Get("DECK_UPGRADE_MSG_ERROR_1"),
                value);

            return;
        }

        // The gold check runs first and the level-up request is sent only from its success
        // callback.
        MainSystem.user.IsPurchasable(
            ProductPriceEnum.Gold,
            NeedPrice,
            delegate ()
            {
                // The popup may have been destroyed while the purchase check was pending; Unity's
                // == then reports it as null, and the request is skipped.
                if (this == null) return;

                WWWHelper.CardLevelUp(CardId, OnCardLevelUpResponse);
            });
    }

    public void OnWildChangeButtonClick()
    {
        // The popup closes right after sending, and OnWildCardChangeResponse applies the result
        // when it arrives.
        WWWHelper.WildCardChange(wildCardID, CardId, OnWildCardChangeResponse);

        Close();
    }

    public void OnCardSelectButtonClick()
    {
        if (this.isSeasonCardConfirmation)
        {
            // The callback is captured and the field cleared before anything else, so a repeated
            // click finds null and returns; CardId is read before Close as well.
            var callback = this.ResponseEffectCallback;
            if (callback == null)
            {
                return;
            }

            this.ResponseEffectCallback = null; // 중복 방지
            
            var cardID = this.CardId;
            this.Close();

            callback.Invoke(cardID);
            return;
        }
        else
        {
            // In the normal path the callback runs first and the popup closes afterwards; with no
            // callback the popup just closes.
            if (ResponseEffectCallback != null)
            {
                ResponseEffectCallback.Invoke(CardId);
            }
        }

        Close();
    }

    public void OnDonationButtonClick()
    {
        // Runs the donation callback set by UpdateDonationCardUI with this card, then closes the
        // popup.
        if (ResponseEffectCallback != null)
        {
            ResponseEffectCallback.Invoke(CardId);
        }


        Close();
    }

    public void OnOpenSynastryButtonClick()
    {
        synastryToggle.value = true;
    }

    public void OnCloseSynastryButtonClick()
    {
        synastryToggle.value = false;
    }

    [SerializeField]
    ModelController modelCtrlPrefab;
    ModelController modelCtrl;

    /// <summary>
    /// Creates at most one model view at a time, under the current UI screen; its back button
    /// routes to ExitModelView.
    /// </summary>
    public void OnModelViewClick()
    {
        if (modelCtrl == null && MainSystem.ui.current != null)
        {
            modelCtrl = ResourceManager.Instantiate(modelCtrlPrefab) as ModelController;
            modelCtrl.transform.parent = MainSystem.ui.current.transform;
            modelCtrl.transform.localPosition = Vector3.zero;
            modelCtrl.transform.localScale = Vector3.one;
            modelCtrl.OnBackClickEvent += delegate ()
            {
                ExitModelView();
            };
            modelCtrl.Init(CardId);
        }
    }

    public void OnOpenStoryClick()
    {
        infoStoryToggle.SetActive(true);
    }

    public void OnCloseStoryClick()
    {
        infoStoryToggle.SetActive(false);
    }
    
    /// <summary>
    /// On the clan screen, a pending friendship battle or battle-list request is cancelled first
    /// and the preview opens in the cancel callback; everywhere else the preview opens straight
    /// away.
    /// </summary>
    public void OnUnitIntroButtonClick()
    {
        if (MainSystem.ui.current is ClanUI.Clan)
        {
            if (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.clanClient.CancelFriendshipBattle(() => {
                    UnitPreviewPlayerPopup.Show(this.CardId);
                });
                return;
            }
        }
        UnitPreviewPlayerPopup.Show(this.CardId);
    }
    #endregion

    #region 스킬
    public void OnSkill1Click()
    {
        // Without skill info for the card, the click does nothing.
        if (skillInfoProp == null)
            return;

        int skillCode = CardId * CardDef.codePos + CardDef.skill1Code;

        /// 스킬 제목
        string title = StringTable.Get(string.Format("SKILL_TITLE_{0}", skillCode));
        string desc = SkillDef.GetSkillDesc(skillCode, skillInfoProp.SKILL_1, skillInfoProp.SKILL_1_F, Level, string.Empty, trainingList);

        float cooltime = 0;
        SkillProperty skillProperty = GameBridge.GetSkillProperty(skillCode);

        if(skillProperty != null)
        {
            // 원본에서는 쿨타임만 쓰지만 혹시 모르니 복사해서 쓴다.
            skillProperty = skillProperty.Clone() as SkillProperty;
            // Each training may change the copied property through ref; the cooldown is read only
            // after all trainings have been applied.
            for (int i = 0, max = trainingList.Count; i < max; ++i)
            {
                trainingList[i].ApplyProperty(ref skillProperty);
            }
            cooltime = skillProperty.COOLTIME;
        }

        // A training with UPDATE_DESC_TYPE 1 replaces the description with its own text; when
        // several trainings do this, the last one in the list wins.
        for (int i = 0; i < trainingList.Count; ++i)
        {
            switch (trainingList[i].UPDATE_DESC_TYPE)
            {
                case 1: // 스킬1 설명 업데이트
                    desc = SkillDef.GetSkillDesc(skillCode, trainingList[i].UPDATE_DESC_REP, trainingList[i].UPDATE_DESC_F, Level, trainingList[i].UPDATE_DESC_STRING, trainingList);
                    break;
            }
        }

        // Places the tooltip at the touch point, converted from screen space to world space
        // through the UI camera.
        skillTooltip.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        skillTooltip.UpdateUI(title, desc, cooltime);
    }

    public void OnLeadershipClick()
    {
        if (skillInfoProp == null)
            return;

        int skillCode = CardId * CardDef.codePos + CardDef.leadershipCode;

        string title = StringTable.Get(string.Format("SKILL_TITLE_{0}", skillCode));
        // Description and cooldown both take trainingList into account, so leader tooltips reflect
        // the trainings that are currently applied.
        string desc = SkillDef.GetLeadershipDesc(CardId, skillInfoProp, Level, trainingList);

		float cooltime = SkillDef.GetLeadershipCooldown(skillCode, trainingList);

        skillTooltip.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        skillTooltip.UpdateUI(title, desc, cooltime);
    }
    #endregion

    #region Unit Training
    /// <summary>
    /// Rebuilds the training list from scratch each time it opens, with one item per training
    /// defined for the card, marked as active when the same property is in trainingList.
    /// </summary>
    public void OnTrainingInfo()
    {
        infoTrainingToggle.SetActive(true);

        infoTrainingGrid.RemoveAllChild();
        List<LeaderTraining.TrainingProperty> cardTrainingList = GameBridge.GetTrainingPropertyList(CardId);
        for (int i = 0, max = cardTrainingList.Count; i < max; i++)
        {
            var go = ResourceManager.Instantiate(infoTrainingItem);
            go.transform.parent = infoTrainingGrid.transform;
            go.transform.localScale = Vector3.one;

            var trainingProp = cardTrainingList[i];

            go.UpdateUI(GameBridge.GetLeaderTrainingInfoProperty(trainingProp.TRAINING_ID), trainingList.Contains(trainingProp));
        }

        infoTrainingGrid.Reposition();
    }

    public void OnTrainingInfoClose()
    {
        infoTrainingToggle.SetActive(false);
    }
    #endregion

    #region 기타
    public void OnBoundClick()
    {
        // Joins the general unique guide and a second guide formatted with the bound card's name,
        // separated by a space.
        StringBuilder sb = new StringBuilder();

        sb.Append(StringTable.Get("CARD_INFO_GUIDE_UNIQUE"));
        sb.Append(' ');
        sb.AppendFormat(StringTable.Get("CARD_INFO_GUIDE_UNIQUE_2"), StringTable.GetCardName(cardProp.BOUND));

        infoSquadTooltipLabel.text = sb.ToString();
    }

    public void OnUniqueClick()
    {
        // When no unique card is found, the tooltip label keeps its previous text.
        CardProperty findProp = GameBridge.FindUniqueCard(CardId);
        if (findProp != null)
        {
            infoSquadTooltipLabel.text = string.Format(StringTable.Get("CARD_INFO_GUIDE_LEADER"),
                StringTable.GetCardName(findProp.CARD_ID));
        }
    }

    void OnStatClick(StatItem _item)
    {
        // Only rows whose data is minion level stats open the sub tooltip; other rows are ignored.
        CardMinionLevelStatData statData = _item.Data as CardMinionLevelStatData;
        if (statData == null)
            return;

        Vector3 pos = _item.transform.position;
        statSub.transform.position = pos;

        Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(_item.transform);


        // Rows whose sibling index modulo maxPerLine is not 1 get the tooltip shifted 105 local
        // units, to the right when the row's center is at or left of x = 0 and to the left
        // otherwise; with maxPerLine 2, index 0 shifts and index 1 stays.
        if( _item.transform.GetSiblingIndex() % statGrid.maxPerLine != 1 )
        {
            if (b.center.x <= 0.0f)
                statSub.transform.localPosition += new Vector3(105, 0.0f);
            else
                statSub.transform.localPosition += new Vector3(-105, 0.0f);

        }

        statTooltip.Toggle(_item);

        statSub.UpdateUI(statData);
    }
    #endregion

    #region 유닛 레벨
    /// <summary>
    /// Steps the previewed level down, or up in OnNextLevelClick, within 1 to MaxLevel, then
    /// refreshes the upgrade data, arrows and stats in that order, because the stats read the
    /// refetched upgrade values.
    /// </summary>
    public void OnPrevLevelClick()
    {
        if (Level > 1)
        {
            --Level;
            UpdateLevelUI(Level, Count);
            UpdateLevelChangerUI();
            UpdateStatUI();
        }
    }

    public void OnNextLevelClick()
    {
		if (Level < cardProp.MaxLevel)
        {
            ++Level;
			UpdateLevelUI(Level, Count);
			UpdateLevelChangerUI();
			UpdateStatUI();
		}
    }
    #endregion

    #region 응답

    private bool OnWildCardChangeResponse(WWWResponse.WildCardChange _response)
    {
        // Result codes -100, -101 and -102 each show their own popup and count as handled; any
        // other failure returns false.
        if (WWWError.IsSuccess(_response) == false)
        {
            if(_response.resultCode == -100)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_100");
                return true;
            }

            if(_response.resultCode == -101)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_101");
                return true;
            }

            if(_response.resultCode == -102)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_102");
                return true;
            }


            return false;
        }

        NMLogSender.ChangeWildCard(_response, 0);

        // Obtained cards are added only when the wild card was not marked as consumed by
        // UpdateWildCardUI.
        if (isConsumeWildCard == false)
        {
            CustomRewardCard customCard = new CustomRewardCard(_response.obtain_card_id, _response.obtain_card_count, 0);
            MainSystem.user.AddCard(customCard);
        }

        // Deducts the obtained count from the wild card stack and drops the stack when it reaches
        // zero or below; for example, 5 wild cards exchanged for 3 leave 2, while exchanging all 5
        // removes it.
        CardData cardData = MainSystem.user.GetCard(_response.wild_card_id);

        if (cardData != null)
        {
            cardData.AddCount(-_response.obtain_card_count);
            if(cardData.GetCount() <= 0)
            {
                MainSystem.user.CardList.Remove(cardData.GetCardId());
            }
        }

        if(WildCardResCallback != null)
        {
            WildCardResCallback(_response);
        }

        return true;
    }

    bool OnCardLevelUpResponse(WWWResponse.CardLevelUp _response)
    {
        if (WWWError.IsSuccess(_response))
        {
            //따로 셋팅
            CardData cardData = MainSystem.user.GetCard(CardId);
            // RewardExp and statDataList are captured now because UpdateLevelUI and UpdateStatUI
            // below replace them with values for the new level, while the exp effect and level-up
            // popup need the old ones.
            int deltaExp = RewardExp;
            CardStatListData statCards = statDataList;

            // Logged before the user values are overwritten, so each pair holds the old local
            // value and the server's new value.
            NMLogSender.CardUpgrade(
                CardId,
                cardData.GetLevel(),
                _response.level,
                cardData.GetCount(),
                _response.count,
                MainSystem.user.Cash,
                _response.cash,
                MainSystem.user.Gold,
                _response.gold,
                MainSystem.user.DarkExp,
                _response.dark_exp,
                MainSystem.user.LightExp,
                _response.light_exp
                );

            MainSystem.user.Gold = _response.gold;
            MainSystem.user.Cash = _response.cash;
            MainSystem.user.DarkExp = _response.dark_exp;
            MainSystem.user.LightExp = _response.light_exp;
            cardData.SetLevel(_response.level);
            cardData.SetCount(_response.count);

            // Refreshes the popup from the stored card data, so Level and Count match the server
            // before OnLevelUpEvent fires.
            UpdateLevelUI(cardData.GetLevel(), cardData.GetCount());
            UpdateStatUI();

            //경험치 날라감.
            if (deltaExp > 0)
                StartCoroutine(ShowUserExpFloating(deltaExp));

			//레벨업 연출 보여주기
            CardLevelUpPopup popup = MainSystem.ui.main.Popup.CreatePopup<CardLevelUpPopup>();
			popup.UpdateUI(CardId, cardData, deltaExp, statCards);

            LeaderTraining.LeaderTrainingPopup.CheckUnLockTraining(CardId, _response.level);

            if (OnLevelUpEvent != null)
                OnLevelUpEvent(Level, Count);

            // For grade 8 or 9 cards, refreshes the era's opened rune slots from the server when
            // its open slot list does not hold nine entries.
            if (cardData.CardProp.GRADE == 9 || cardData.CardProp.GRADE == 8)
            {
                int era = cardData.CardProp.ERA;
                EraSkill.EraSetInfo _info = MainSystem.user.EraSkillData.GetEarSetInfo(era);
                if (_info != null && _info.open_slot_list.Count() != 9)
                {
                    WWWHelper.GetOpenedRuneSlotList((_res) =>
                    {
                        if (WWWError.IsSuccess(_res))
                        {
                            MainSystem.user.EraSkillData.SetOpenSlot(_res.opened_rune_slot_list);
                            return true;
                        }
                        return false;
                    });
                }
            }

            return true;
		}

		// Codes -1, -2 and -4 show an error popup, -3 opens the cash charge popup, and any other
		// code returns false.
		if (_response.resultCode == -1)
			MainSystem.ui.main.Popup.CreateErrorPopup(_response);
		else if (_response.resultCode == -2)
			MainSystem.ui.main.Popup.CreateErrorPopup(_response);
		else if (_response.resultCode == -3)
			ShopUI.ChargePopup.Show(ProductPriceEnum.Cash);
		else if (_response.resultCode == -4)
			MainSystem.ui.main.Popup.CreateErrorPopup(_response);
        else
		    return false;

		return true;
	}

    System.Collections.IEnumerator ShowUserExpFloating(int _deltaExp)
	{
        // The floating exp label appears only when its prefab is assigned and the user stat menu
        // is visible; after 0.1 seconds it is handed to the menu's reward effect.
        if( upgradeExpFloating != null && MainSystem.ui.main.Menu.IsFadeMenuVisible(FadeMenuEnum.UserStat))
        {
            GameObject floatingGO = ResourceManager.Instantiate(upgradeExpFloating, transform);
            floatingGO.transform.position = upgradeExpFloatingPos.position;
            floatingGO.transform.localScale = Vector3.one;
            floatingGO.GetComponentInChildren<UILabel>().text = _deltaExp.ToString();
            yield return new WaitForSeconds(0.1f);
            MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Exp, floatingGO);
        }
	}

    public void OnShowUnitIntro(){
		UnitPreviewPlayerPopup.Show(this.CardId);
    }
    #endregion

    #region 카드정보 팝업 생성 인터페이스
    /// <summary>
    /// Builds the popup in the order the updates depend on; the training step, when given, is
    /// applied before skills and stats so both include its trainings.
    /// </summary>
    public static CardInfoPopup Show(int _cardId, int _foilId, int _level, int _count, CardInfoEnum _info, int? trainingStep = null)
    {
        CardInfoPopup popup = MainSystem.ui.main.Popup.CreatePopup<CardInfoPopup>();
        popup.UpdateUI(_cardId, _foilId, _info);
        popup.UpdateLevelUI(_level, _count);
        if (trainingStep.HasValue)
        {
            popup.SetTrainingInfo(trainingStep.Value);
        }
        popup.UpdateSkillUI();
        popup.UpdateStatUI();

        return popup;
    }

    /// <summary>
    /// A null CardData falls back to foil 0, level 1 and count 0, which shows the card as not
    /// owned.
    /// </summary>
    public static CardInfoPopup Show(int _cardId, CardData _data, CardInfoEnum _info)
    {
        CardInfoPopup popup = MainSystem.ui.main.Popup.CreatePopup<CardInfoPopup>();
        popup.UpdateUI(_cardId, _data != null ? _data.GetFoilId() : 0, _info);
        popup.UpdateLevelUI(_data == null ? 1 : _data.GetLevel(),
                            _data != null ? _data.GetCount() : 0);
        popup.UpdateSkillUI();
        popup.UpdateStatUI();

        return popup;
    }

    /// <summary>
    /// Opens the popup from an existing card item and keeps that item's level and count in step
    /// after each upgrade.
    /// </summary>
    public static CardInfoPopup Show(CardItem _card, CardInfoEnum _info, int? trainingStep = null)
    {
        var popup = CardInfoPopup.Show(_card.CardId, _card.FoilId, _card.Level, _card.Count, _info, trainingStep);
        popup.OnLevelUpEvent += delegate (int _level, int _count)
        {
            _card.UpdateLevelUI(_level);
            _card.UpdateCountUI(_count);
        };
        return popup;
    }

    /// <summary>
    /// Uses the user's own copy of the card, or the not-owned defaults when the user has none.
    /// </summary>
    public static CardInfoPopup Show(int _cardId, CardInfoEnum _info)
    {
        CardData cardData = MainSystem.user.GetCard(_cardId);
        return CardInfoPopup.Show(_cardId, cardData, _info);
    }
    #endregion

    #region Unit Training
    [SerializeField] GameObject trainingInfoIcon;
    [SerializeField] UISprite sprTrainingInfo;

    /// <summary>
    /// Trainings applied to stats and skill text; filled by SetTrainingInfo or UpdateTrainingInfo
    /// and read by UpdateStatUI, the skill tooltips and the training list.
    /// </summary>
    List<LeaderTraining.TrainingProperty> trainingList = new List<LeaderTraining.TrainingProperty>();
    /// <summary>
    /// Highest training step included so far, shown on the portrait; 0 means none.
    /// </summary>
    int training;
    //치장 정보 튜토리얼용
    public void SetTrainingInfo(int trainingStep)
    {
        trainingList.Clear();

        sprTrainingInfo.gameObject.SetActive(false);
        training = 0;
        List<LeaderTraining.LeaderTrainingProperty> list = GameBridge.GetLeaderTrainingPropertyList(this.CardId);
        foreach (var tp in list)
        {
            // The step is the last two digits of TRAINING_ID; for example, an ID of 12303 gives
            // step 3 and is included when trainingStep is 3 or more.
            int step = tp.TRAINING_ID % 100;
            if (step <= trainingStep)
            {
                var tpp = GameBridge.GetTrainingProperty(tp.TRAINING_ID);
                if (tpp != null)
                    trainingList.Add(tpp);
                // A matching foil adds its extra training alongside the base one.
                if (FoilId > 0 && tp.FOIL_ITEM_ID == FoilId && tp.FOIL_TRAINING_ID > 0)
                {
                    var tpp2 = GameBridge.GetTrainingProperty(tp.FOIL_TRAINING_ID);
                    if (tpp2 != null)
                        trainingList.Add(tpp2);
                }
                // Keeps the icon of the highest step found, whatever order the list comes in.
                if (step > training)
                {
                    training = step;
                    sprTrainingInfo.spriteName = GameBridge.GetLeaderTrainingInfoProperty(tp.TRAINING_ID).TRAINING_ICON + "_ON";
                    sprTrainingInfo.gameObject.SetActive(true);
                }
            }
        }

        // Shows the icon whenever the card has any trainings defined, even if none reach
        // trainingStep.
        trainingInfoIcon.SetActive( list.Count > 0 );
        if (portrait != null)
            portrait.UpdateTrainingUI(training);
    }
    //치장 정보 갱신용
    public void UpdateTrainingInfo(bool check_complete = true)
    {
        trainingList.Clear();

        sprTrainingInfo.gameObject.SetActive(false);
        training = 0;
        List<int> userTraining = MainSystem.user.LeaderTrainingCompleteData;
        List<LeaderTraining.LeaderTrainingProperty> list = GameBridge.GetLeaderTrainingPropertyList(this.CardId);
        foreach (LeaderTraining.LeaderTrainingProperty tp in list)
        {
            // With check_complete false every training of the card is included; otherwise only
            // those in the user's completed list, and a foil training also needs its own ID
            // completed.
            if (check_complete == false || userTraining.Contains(tp.TRAINING_ID))
            {
                LeaderTraining.TrainingProperty tpp = GameBridge.GetTrainingProperty(tp.TRAINING_ID);
                if (tpp != null)
                    trainingList.Add(tpp);

                if (FoilId > 0 && FoilId == tp.FOIL_ITEM_ID && tp.FOIL_TRAINING_ID > 0)
                {
                    if (check_complete == false || userTraining.Contains(tp.FOIL_TRAINING_ID))
                    {
                        LeaderTraining.TrainingProperty tpp2 = GameBridge.GetTrainingProperty(tp.FOIL_TRAINING_ID);
                        if (tpp2 != null)
                            trainingList.Add(tpp2);
                    }
                }

                int step = tp.TRAINING_ID % 100;
                LeaderTraining.LeaderTrainingInfoProperty ltip = GameBridge.GetLeaderTrainingInfoProperty(tp.TRAINING_ID);
                if (ltip != null && step > training)
                {
                    training = step;
                    sprTrainingInfo.spriteName = ltip.TRAINING_ICON + "_ON";
                    sprTrainingInfo.gameObject.SetActive(true);
                }
            }
        }

        // Here the icon depends on the collected trainings, so a card with none completed hides
        // it.
        trainingInfoIcon.SetActive(trainingList.Count > 0);
        if (portrait != null)
            portrait.UpdateTrainingUI(training);
    }
    #endregion
}
