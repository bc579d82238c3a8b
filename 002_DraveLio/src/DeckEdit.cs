/*
 * Runs the deck-editing screen. Awake copies every non-disabled card property into totalList and
 * hooks a ScrollController that builds and fills rows of the card list on demand. InitAsync waits
 * for era data, then builds the deck slots, the era panel and the list. In edit mode, pressing an
 * owned, usable list card arms drag and release handlers. A drag past the threshold moves the card
 * to dragPanel, and the release either fills an empty slot or swaps the card with a hovered deck
 * card by sending a complete card-id array to the server, after which UpdateUI redraws the screen.
 * Swipes inside swipeField and the back button toggle edit mode, and era pages change on the
 * server before the era and deck views refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


/// <summary>
/// Scene root whose Awake, Start, Update and OnDestroy overrides each also call the base
/// implementation.
/// </summary>
public class DeckEdit : SceneUIRoot
{
    /// <summary>
    /// Seconds PlayEditFxAsync waits before it checks the edit effect animator and fires its
    /// trigger.
    /// </summary>
    [SerializeField] private float editFxDelayTime = 1.0f;
    /// <summary>
    /// Ratio given to Util.CardDrag.IsDragThreshold_Up in OnCardDrag; a drag becomes a card pick-up
    /// only once that check passes. DragThreshold_Ratio exposes it for reading and writing.
    /// </summary>
    [SerializeField] private float dragThreshold_Ratio = 0.13f;
    /// <summary>
    /// Upper limit on the current touch's deltaTime in OnFallbackDrag; a longer value cancels the
    /// pending swipe.
    /// </summary>
    [SerializeField] private float swipeTime = 0.2f;
    /// <summary>
    /// Distance the signed vertical total drag must exceed before a swipe toggles edit mode.
    /// </summary>
    [SerializeField] private float swipeThreshold = 100;

    [SerializeField] private UILabel leaderNameLabel;
    [SerializeField] private GameObject uniqueNameToggle;
    [SerializeField] private UILabel uniqueNameLabel;
    [SerializeField] private UISprite[] factionSprite;
    [SerializeField] private UILabel costLabel;
    /// <summary>
    /// Every label in this array gets the same "owned / total" text from UpdateCountUI.
    /// </summary>
    [SerializeField] private UILabel[] countLabel;
    /// <summary>
    /// Enabled only outside edit mode, because OnEditClick sets it to !isEditing.
    /// </summary>
    [SerializeField] private Collider2D characterColilder;
    [SerializeField] private CardItem cardPrefab;
    [SerializeField] private CardListItem cardSetPrefab;
    [SerializeField] private LeaderSelect leaderSelectPreset;
    [SerializeField] private TweenAlpha presetTweener;
    /// <summary>
    /// Parent for the leader card; UpdateDeckUI puts every other deck card under deckGrid.
    /// </summary>
    [SerializeField] private Transform deckLeader;
    [SerializeField] private UIGrid deckGrid;
    [SerializeField] private UITweener deckAppear;
    [SerializeField] private TweenPosition editTweener;
    [SerializeField] private UIToggle editToggle;
    [SerializeField] private AudioClip editSe;
    [SerializeField] private Animator editFx;
    [SerializeField] private UITweener listTweener;
    [SerializeField] private UIScrollView listScroll;
    [SerializeField] private Transform listGrid;
    /// <summary>
    /// Update fades entry 0 by the scroll position and entry 1 by its complement, so it needs at
    /// least two widgets.
    /// </summary>
    [SerializeField] private UIWidget[] listArrowSprite;
    [SerializeField] private AnimationCurve listArrowCurve;
    /// <summary>
    /// While a card is held it is reparented under this panel; DeselectCard puts it back under
    /// draggingParent.
    /// </summary>
    [SerializeField] private UIPanel dragPanel;
    [SerializeField] private AudioClip changeSe;
    /// <summary>
    /// Only presses inside this collider start a swipe; see OnFallbackPress.
    /// </summary>
    [SerializeField] private BoxCollider2D swipeField;
    /// <summary>
    /// Swipe state: 0 means no swipe, 1 waits for a positive y drag while not editing, -1 waits for
    /// a negative one while editing. It is reset on every press, on a slow touch, on a card pick-up
    /// and when the swipe fires.
    /// </summary>
    private int swipeDir;
    [SerializeField] private UITweener iPhoneXBottomTweener;

    /// <summary>
    /// Filled once in Awake; UpdateCountUI and UpdateListUI derive everything from it.
    /// </summary>
    private List<CardProperty> totalList = new List<CardProperty>();
    /// <summary>
    /// Owned, faction-compatible cards that are not in the current deck and pass sortFilter, sorted
    /// in UpdateListUI. UpdateListCard reads entry row * cardsPerRow + column.
    /// </summary>
    private List<CardProperty> visibleList = new List<CardProperty>();
    /// <summary>
    /// FindAvailableCard searches this pool, in totalList order, when it auto-fills deck slots, so
    /// its contents date from the last UpdateListUI.
    /// </summary>
    private List<CardProperty> usableList = new List<CardProperty>(); // 카드 소팅, 필터링에 구애받지 않는 사용 가능한 카드 목록들.

    /// <summary>
    /// Deck card objects cached by slot id, so GetDeckCard reuses them across redraws instead of
    /// creating new ones.
    /// </summary>
    private Dictionary<int, CardItem> deckTable = new Dictionary<int, CardItem>();
    /// <summary>
    /// Current deck cards in slot order, rebuilt by UpdateDeckUI; the leader property reads index
    /// 0.
    /// </summary>
    private List<CardItem> deckList = new List<CardItem>();
    [SerializeField] private CardLockItem lockPrefab;
    /// <summary>
    /// Lock placeholders keyed by slot index; GetLockCard creates them on first use.
    /// </summary>
    private Dictionary<int, CardLockItem> lockTable = new Dictionary<int, CardLockItem>();
    /// <summary>
    /// Non-null only between SelectCard and DeselectCard; the handlers use it to tell whether a
    /// card is being held.
    /// </summary>
    private CardItem dragging;
    private Transform draggingParent;
    /// <summary>
    /// Card that carries the press pulse tween; StopTouchTween scales it back and may clear this
    /// field.
    /// </summary>
    private CardItem pressed;

    /// <summary>
    /// Virtualised list: CreateItem builds one row of cards, and UpdateItem fills a row for a row
    /// index.
    /// </summary>
    private ScrollController<CardListItem> listScrollCtrl = new ScrollController<CardListItem>();
    /// <summary>
    /// The list always has at least this many card positions; positions past visibleList but below
    /// this count show disabled empty cards.
    /// </summary>
    [SerializeField]
    private readonly int minimumDisplayCardCount = 16;

    /// <summary>
    /// Changed only by OnEditClick.
    /// </summary>
    private bool isEditing;
    /// <summary>
    /// Bit flags, one bit per value; ALL is the OR of the seven bits, 1+2+4+8+16+32+64 = 127.
    /// </summary>
    public enum FilterEnum : int
    {
        NONE        = 0,

        ERA_1       = (1 << 0),
        ERA_2       = (1 << 1),
        ERA_3       = (1 << 2),

        LEADER      = (1 << 3),
        UNIQUESQUAD = (1 << 4),
        SQUAD       = (1 << 5),
        SUPPORT     = (1 << 6),

        ALL         = ERA_1 | ERA_2 | ERA_3 |
                      LEADER |  UNIQUESQUAD | SQUAD | SUPPORT,
    }

    private FilterEnum cardListFilter = FilterEnum.ALL;

    [SerializeField] private UILabel EraSkillTitle;
    [SerializeField] private UIToggle EraEffectToggle;
    [SerializeField] private UIToggle EraChangeBtnToggle;    // 룬속성 에라 스킬 버튼

    [SerializeField] private UISprite[] EraIcon;

    [SerializeField] private UILabel PageLabel;

    [SerializeField] private DeckSortFilter sortFilter;

    /// <summary>
    /// Valid only after UpdateDeckUI has filled deckList; on an empty list the index access throws.
    /// </summary>
    public CardItem leader { get { return deckList[0]; } }

    /// <summary>
    /// Set by a long press and dropped in DeselectCard; while it is enabled, card clicks do not
    /// open the command popup.
    /// </summary>
    SynastryInfo synastryToolTip { get; set; }

    /// <summary>
    /// Era set data for the current leader's era; UpdateEraUI reloads it and the page methods
    /// change its current page.
    /// </summary>
    private EraSkill.EraSetInfo _eraSetInfo;
    protected override void Awake()
    {
        // Camera events and the back button stay locked until Start's base coroutine completes,
        // covering the scene load.
        DisableCameraEventScope.Lock();
        BackButtonScope.Lock();

        base.Awake();

        editToggle.value = false;

        sortFilter.SetActive(false);
        UpdateCountUI();
        UpdateInfoUI();

        MainSystem.alarm.DeckEdit.Clear();
        MainSystem.alarm.CheckDeckNews();

        // Only properties not flagged IsDisabled enter totalList, so disabled cards never show in
        // counts or the list.
        IListMap<int, CardProperty> dbTable = GameBridge.GetCardContainer();
        for (int i = 0; i < dbTable.Count; i++)
        {
            CardProperty property = dbTable.GetAt(i);
            if (!property.IsDisabled)
            {
                totalList.Add(property);
            }
        }

        listScrollCtrl.SetAxis(0);
        listScrollCtrl.SetExtend(0.2f);
        // The row builders are attached here, before InitAsync initialises and allocates the list
        // that uses them.
        listScrollCtrl.CreateItem += CreateListCard;
        listScrollCtrl.UpdateItem += UpdateListCard;

        // Clicks on enabled presets switch decks; clicks on disabled ones open the expansion
        // popup.
        leaderSelectPreset.EnableDeckClickAction = OnPresetClick;
        leaderSelectPreset.DisableDeckClickAction = OnDeckExpansionClick;

        MainSystem.ShowBackground(true);
    }

    protected override IEnumerator Start()
    {
        // InitAsync is started but not awaited, so only base.Start decides when the locks below
        // are released.
        StartCoroutine(InitAsync());
        yield return StartCoroutine(base.Start());

        DisableCameraEventScope.Release();
        BackButtonScope.Release();
    }

    private IEnumerator InitAsync()
    {
        {
            // UpdateDeckUI and UpdateEraUI read EraSkillData, so the era request is polled once
            // per frame until done; a null request means there is nothing to wait for.
            var request = MainSystem.user.EraSkillData.RequestEarInfo();
            if (request != null)
            {
                while (!request.IsDone)
                {
                    yield return null;
                }
            }
        }

        // The deck must be built first: UpdateListUI reads leader, which is deckList[0].
        UpdateDeckUI(true);

        yield return null;

        UpdateEraUI();
        

        // sortFilter calls UpdateSortingEvent whenever its settings change.
        sortFilter.Initialize(UpdateSortingEvent);

        StartCoroutine(PlayEditFxAsync());

        // 그리드 구축.
        UpdateListUI(false, false);
        {
            // 스크롤하는 도중에 카드를 이동하면 오류가 생길 수 있어서 금지.
            UICamera.onPress += OnFallbackPress;
            // Both global UICamera handlers attached here are removed again in OnDestroy.
            UICamera.onDrag += OnFallbackDrag;
            listScroll.onDragStarted += OnScrollStart;
        }

        yield return null;

        // 카드 인스턴스화.
        StartCoroutine(listScrollCtrl.AllocateAsync(11));

        // 메뉴 숨기기.
        Menu menu = MainSystem.ui.main.Menu;
        // Null-checked, so the step is skipped when no menu exists.
        if (menu != null)
        {
            menu.HideDeckUpgradeTooltip();
        }
    }

    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        // Going back leaves for the lobby through the global menu.
        MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
        yield return null;
    }

    protected override bool OnBackButton()
    {
        // While editing, the back press leaves edit mode, plays the first UIPlaySound found in the
        // children and reports itself handled; otherwise it returns false.
        if (isEditing)
        {
            OnEditClick();

            UIPlaySound playSound = GetComponentInChildren<UIPlaySound>();
            if (playSound)
            {
                playSound.Play();
            }

            return true;
        }

        return false;
    }

    protected override void OnDestroy()
    {
        // These handlers hang on static UICamera events, so they must be removed or they would
        // keep firing after this object is gone.
        UICamera.onPress -= OnFallbackPress;
        UICamera.onDrag -= OnFallbackDrag;

        base.OnDestroy();
    }

    protected override void Update()
    {
        // With blend 0.2, arrow 0 gets the curve value at 0.2 and arrow 1 the value at 0.8, so the
        // two arrows mirror each other.
        float blend = MathUtil.GetHorizontalScrollValue(listScroll);
        listArrowSprite[0].alpha = listArrowCurve.Evaluate(blend);
        listArrowSprite[1].alpha = listArrowCurve.Evaluate(1f - blend);

        base.Update();
    }

    public override void Fadein()
    {
        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.DECKEDIT);
        MainSystem.ui.main.Menu.ShowLtCore();

        base.Fadein();
    }

    public override void Fadeout()
    {
        // Card badge alarms are cleared when the screen fades out.
        MainSystem.alarm.Card.Clear();
        MainSystem.ui.main.Menu.HideLtCore();

        base.Fadeout();
    }

    public DeckItem GetPreset(int _deckId)
    {
        return leaderSelectPreset.GetPreset(_deckId);
    }

    public CardItem GetDeckCard(int _slotId)
    {
        CardItem card = null;

        // A card for a slot is created only once; handlers are attached only at creation, so
        // reused cards never get duplicate subscriptions.
        if (!deckTable.TryGetValue(_slotId, out card))
        {
            card = ResourceManager.Instantiate(cardPrefab);
            card.OnClickEvent += OnCardClick;
            card.OnPressEvent += OnCardPress;
            card.OnLongPressEvent += OnCardLongPress;

            deckTable[_slotId] = card;
        }

        // Reactivated on every call because UpdateDeckUI hides all deck cards before it rebuilds
        // them.
        card.gameObject.SetActive(true);

        return card;
    }

    private CardListItem CreateListCard()
    {
        CardListItem listCard = ResourceManager.Instantiate(cardSetPrefab);
        listCard.Init();
        // Each card in a new row forwards its events here, and its era highlight is switched off
        // because list cards are not era-marked.
        for (int i = 0; i < listCard.Length; ++i)
        {
            CardItem card = listCard[i];
            card.OnClickEvent += OnCardClick;
            card.OnPressEvent += OnCardPress;
            card.OnLongPressEvent += OnCardLongPress;
            card.UpdateAvailableBaseEraUIProc(false);
            card.UpdateAvailableStartEraUIProc(false);
        }
        return listCard;
    }

    private void UpdateListCard(int _index, CardListItem _list)
    {
        for (int i = 0; i < _list.Length; ++i)
        {
            CardItem card = _list[i];
            // Maps a row and column to a list position: with 2 cards per row, row 3, column 1
            // gives 3*2+1 = 7.
            int cardIndex = _index * _list.Length + i;
            if (cardIndex < 0 || cardIndex >= visibleList.Count)
            {
                // Positions past the data but below minimumDisplayCardCount still show as blank
                // cards; for example, with 9 cards and a minimum of 16, positions 9 to 15 are
                // blanks and anything beyond is hidden.
                if (cardIndex < this.minimumDisplayCardCount)
                {
                    card.SetActive(true);

                    // Cards in a row are stacked 300 units apart downward.
                    card.transform.localPosition = new Vector3(0.0f, -300.0f * i);

                    card.UpdateSelectUI(false);
                    card.UpdateDragUI(false);
                    card.DisableUI();

                    // Blank cards cannot be clicked or picked up; the data path below turns the
                    // collider back on for reused objects.
                    card.GetComponent<BoxCollider2D>().enabled = false;
                }
                else
                {
                    card.SetActive(false);
                }
            }
            else
            {
                CardProperty property = visibleList[cardIndex];
                CardData data = MainSystem.user.GetCard(property.CARD_ID);
                bool isHaving = data != null;
                int badge = MainSystem.alarm.Card.Get(property.CARD_ID);
                int trainingStep = MainSystem.user.GetTrainingStep(property.CARD_ID);

                if (isHaving)
                {
                    card.UpdateUI(property.CARD_ID, data, CardInfoEnum.DECKEDIT_CARD_KNOWN);
                }
                else
                {
                    card.UpdateUI(property.CARD_ID, data, CardInfoEnum.COST);
                }

                card.transform.localPosition = new Vector3(0.0f, -300.0f * i);
                card.UpdateLevelUI(data);
                card.UpdateCountUI(data);
                card.UpdateBadgeUI(badge);
                // An owned card that does not fit the current leader is marked as restricted.
                card.UpdateRestrictUI(isHaving && !card.IsAvailable(leader));
                card.UpdateSelectUI(false);
                card.UpdateDragUI(false);
                card.UpdateNotFoundUI(!isHaving, true);
                card.UpdateAvailableUniqueUI(isHaving && card.IsUnique && card.IsAvailable(leader));
                card.SetActive(true);
                card.UpdateTrainingUI(trainingStep);

                card.GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }

    public CardItem FindCard(int _cardId)
    {
        CardItem[] cards = GetComponentsInChildren<CardItem>();
        for (int i = 0; i < cards.Length; ++i)
        {
            CardItem card = cards[i];
            if (card.CardId == _cardId)
            {
                return card;
            }
        }

        return null;
    }

    private CardLockItem GetLockCard(int _slot)
    {
        CardLockItem item = null;

        // New lock items are parented to deckGrid and start with glow, gauge and slot hidden.
        if (!lockTable.TryGetValue(_slot, out item))
        {
            item = lockTable[_slot] = ResourceManager.Instantiate(lockPrefab);

            item.transform.parent = deckGrid.transform;
            item.SetGlowEffectActive(false);
            item.SetGaugeActive(false);
            item.SetSlotActive(false);
        }

        return item;
    }

    /// <summary>
    /// Lookup only: returns null for a slot whose lock item was never created.
    /// </summary>
    public CardLockItem GetLockCardBySlotIndex(int _slot)
    {
        CardLockItem item = null;

        lockTable.TryGetValue(_slot, out item);

        return item;
    }

    public bool IsEditing
    {
        get { return isEditing; }
    }

    public float DragThreshold_Ratio
    {
        get { return dragThreshold_Ratio; }
        set { dragThreshold_Ratio = value; }
    }

    public void UpdateUI(bool _isNeedAnimation = false, bool _isRedraw = false)
    {
        // Order matters: the deck is rebuilt before the list and sortFilter, which read leader.
        // When _isRedraw is true, the list keeps its layout and only refills its rows.
        UpdatePresetUI();
        UpdateDeckUI(_isNeedAnimation);
        UpdateEraUI();
        UpdateInfoUI();
        UpdateCountUI();
        UpdateListUI(true, _isRedraw);

        sortFilter.UpdateSortUI(this.leader.FactionId);

        MainSystem.alarm.DeckEdit.Clear();
        MainSystem.alarm.CheckDeckNews();
    }

    public void UpdatePresetUI()
    {
        leaderSelectPreset.UpdateDeckUI(true);
    }

    private void UpdateDeckUI(bool _isNeedAnimation)
    {
        // cardCount starts as the number of slots and is reduced to the index of the first empty
        // slot in the loop below.
        DeckInfo deck = MainSystem.user.GetCurrentDeckData();
        int cardCount = deck.Count;

        // All old deck cards are hidden first, so slots not used by the current deck disappear.
        for (int i = 0; i < deckList.Count; ++i)
        {
            deckList[i].gameObject.SetActive(false);
        }

        // -1 marks no era highlight; the leader's era is used only when its current era page has
        // the effect enabled.
        int curPerformanceSkillEraId = -1;
        CardProperty leaderProp = deck.LeaderCardProp;
        EraSkill.EraSetInfo info = MainSystem.user.EraSkillData.GetEarSetInfo(leaderProp.ERA);
        if (info != null && info.CurPage.isEnableEraEffect == true)
        {
            curPerformanceSkillEraId = leaderProp.ERA;
        }

        deckList.Clear();
        for( int i = 0 ; i<deck.Count ; ++i)
        {
            DeckData data = deck[i];
            // Drawing stops at the first empty slot. For slots [leader, 12, 0, 15], cardCount
            // becomes 2 and only two cards are drawn.
            if(0== data.CardId)
            {
                cardCount = i;
                break;
            }

            CardItem item = GetDeckCard(data.SlotId);
            CardData card = MainSystem.user.GetCard(data.CardId);
            int badge = MainSystem.alarm.Card.Get(data.CardId);
            int trainingStep = MainSystem.user.GetTrainingStep(data.CardId);
            
            // Owned cards use the DECKEDIT_CARD_KNOWN info mode, and unowned ones the COST mode.
            if (card != null)
            {
                item.UpdateUI(data.CardId, card, CardInfoEnum.DECKEDIT_CARD_KNOWN);
                
            }

            else
            {
                item.UpdateUI(data.CardId, card, CardInfoEnum.COST);
                
            }



            item.name = string.Format("{0}", data.SlotId);
            // IsLeader decides whether the card sits in the leader holder or the grid; its
            // position and scale are reset because cached objects move between parents.
            item.transform.parent = item.IsLeader ? deckLeader : deckGrid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.DeckId = MainSystem.user.CurrentDeckId;
            item.SlotId = data.SlotId;
            item.UpdateLevelUI(card);
            item.UpdateCountUI(card);
            item.UpdateBadgeUI(badge);
            item.UpdateSelectUI(false);
            item.UpdateNotFoundUI(false, true);
            item.UpdateAvailableUniqueUI(false);
            item.UpdateRestrictUI(false);
            item.UpdateTrainingUI(trainingStep);
            // The era is read from the card table, so unowned deck cards are drawn as well.
            bool isAvailableBase = (curPerformanceSkillEraId == GameBridge.GetCardProperty(data.CardId).ERA);

            // The base era highlight is set before the optional intro tween, and the start era
            // highlight after it.
            item.UpdateAvailableBaseEraUIProc(isAvailableBase);
            if (_isNeedAnimation)
            {
                item.PlayIntroTween();
            }
            item.UpdateAvailableStartEraUIProc(isAvailableBase);
            deckList.Add(item);
        }



        // Lock items for slots that now hold cards are hidden; slots without a lock item are
        // skipped.
        for (int i = 0;i<cardCount;i++)
        {
            CardLockItem lockitem = GetLockCardBySlotIndex(i);
            if (lockitem == null)
            {
                continue;
            }
            lockitem.SetActive(false);  
        }

        // Every slot from cardCount up to CARD_IN_DECK_MAX_COUNT - 1 shows a lock item. The tier
        // lookup uses the 1-based slot number, so index 8 asks for slot 9.
        for (int i = MainSystem.CARD_IN_DECK_MAX_COUNT - 1; i >= cardCount; --i)
        {
            CardLockItem item = GetLockCard(i);
            item.SetActive(true);

            bool isUnlockSlotAvailableByTier = true;

            item.SetActiveTier(isUnlockSlotAvailableByTier);

            if (isUnlockSlotAvailableByTier)
            {
                int unlockTier = GameBridge.GetUnlockSlotTier(i + 1);
                item.UpdateUI(unlockTier);
               
            }

            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
        }

        // The grid is repositioned after all the reparenting so the cards lay out in order.
        deckGrid.Reposition();
    }

    private void UpdateInfoUI()
    {
        DeckInfo deck = MainSystem.user.GetCurrentDeckData();
        CardProperty leaderProp = deck.LeaderCardProp;

        // Only non-leader unit costs are summed; if several cards are unique squads, the last one
        // in slot order is named.
        int cost = 0;
        int uniqueSquadId = 0;
        for (int i = 0; i < deck.Count; ++i)
        {
            if (deck[i].CardId != 0)
            {
                CardProperty prop = GameBridge.GetCardProperty(deck[i].CardId);

                if (prop.IsLeader == false)
                {
                    cost += prop.UNIT_COST.Value;
                }
                if (prop.IsUniqueSquad == true)
                {
                    uniqueSquadId = prop.CARD_ID.Value;
                }
            }
        }

        MainSystem.ui.main.Model.Load(PresetEnum.DECKEDIT);
        leaderNameLabel.text = StringTable.GetCardName(leaderProp.CARD_ID.Value);
        // Switching it off before setting it means that, when a unique squad exists, the object is
        // disabled and enabled again, which re-runs its OnEnable handlers.
        uniqueNameToggle.SetActive(false);
        uniqueNameToggle.SetActive(uniqueSquadId != 0);
        uniqueNameLabel.text = StringTable.GetCardName(uniqueSquadId);
        for (int i = 0; i < factionSprite.Length; ++i)
        {
            factionSprite[i].spriteName = StringTable.GetFactionSprite(leaderProp.FACTION.Value);
        }

        // Average cost of the non-leader slots, with empty slots counted in the divisor, rounded
        // to one decimal. Costs 38 over 10 slots give 38/9 = 4.22, then RoundToInt(42.2) = 42,
        // then 4.2.
        costLabel.text = StringTable.GetNumber("N1", Mathf.RoundToInt(10.0f * cost / (deck.Count - 1)) * 0.1f);
    }

    #region ERA

    /// <summary>
    /// Number of era pages: 1 plus the era's extra slot count.
    /// </summary>
    private int earPageNumMax;
    /// <summary>
    /// Index into enableSkillList of the skill whose set title is shown.
    /// </summary>
    private int rotateIndex;
    private List<int> enableSkillList = new List<int>();
    /// <summary>
    /// Seconds between title changes; rotationSpeed scales the turn rate of 90 degrees per second.
    /// </summary>
    [SerializeField][Header("세트 효과 텍스트 회전")] private float rotateDescTime = 3.0f;
    [SerializeField] private float rotationSpeed = 3.0f;
    private Coroutine CoRotateDescSetLabel;
    
    private int CurEnableSkillID
    {
        // Returns 0 when rotateIndex is past the end of the list, including when the list is
        // empty.
        get
        {
            if (enableSkillList.Count > rotateIndex)
            {
                return enableSkillList[rotateIndex];
            }
            else
            {
                return 0;
            }
        }
    }    

    private IEnumerator RotateDescSetLabel()
    {
        // The list count is checked again every cycle; UpdateEraUI stops this coroutine before it
        // rebuilds the list.
        while (enableSkillList.Count > 1) // 복수에서만 회전.
        {
            yield return new WaitForSeconds(rotateDescTime);

            // The index wraps around: with 3 skills, 0, 1, 2, then back to 0.
            if (rotateIndex + 1 >= enableSkillList.Count)
            {
                rotateIndex = 0;
            }
            else
            {
                rotateIndex += 1;
            }

            // If no set group is found for the skill, this cycle skips the animation and only
            // advances the index.
            RuneSetGroup setInfo = GameBridge.GetSetGroupBySkillID(CurEnableSkillID);

            if (setInfo != null)
            {
                int effectType = ((int)setInfo.RUNE_SET_GROUP_ID % 1000) / 100;

                float targetAngle = 90.0f;
                float startAngle = 0.0f;

                // Turns the title edge-on at 90 degrees around X at 90 * rotationSpeed degrees per
                // second, which is 270 by default, about a third of a second.
                while (!MathExtension.Approximately(startAngle, 90.0f))
                {
                    startAngle = Mathf.MoveTowardsAngle(startAngle,
                                                        targetAngle,
                                                        (90.0f) * TimerManager.deltaTime * rotationSpeed);
                    EraSkillTitle.cachedTransform.eulerAngles = new Vector3(startAngle, 0, 0);
                    yield return null;
                }

                EraSkillTitle.cachedTransform.eulerAngles = new Vector3(-270.0f, 0, 0); // 텍스트는 -270도인 상태에서 시작. 다시 회전해야 됨.

                EraSkillTitle.text = string.Format("[c][FFBB00]{0}[-][/c]", StringTable.Get(setInfo.RUNE_SET_TEXT_KEY));

                targetAngle = 0.0f;
                startAngle = -270.0f;

                // -270 is the same orientation as 90, so MoveTowardsAngle takes the short 90
                // degree path back to 0 and the new text turns face-on.
                while (!MathExtension.Approximately(startAngle, 0.0f))
                {
                    startAngle = Mathf.MoveTowardsAngle(startAngle,
                                                        targetAngle,
                                                        90.0f * TimerManager.deltaTime * rotationSpeed);
                    EraSkillTitle.cachedTransform.eulerAngles = new Vector3(startAngle, 0, 0);
                    yield return null;
                }
            }
        }
    }

    private void UpdateEraUI()
    {
        // The running rotation is stopped first so that two rotations never fight over the title.
        if (CoRotateDescSetLabel != null)
        {
            StopCoroutine(CoRotateDescSetLabel);
        }

        // Era data comes from the current leader card's era and is kept in _eraSetInfo for the
        // page buttons.
        CardProperty leaderProp = GameBridge.GetCardProperty(MainSystem.user.GetCurrentLeaderCardId());
        _eraSetInfo = MainSystem.user.EraSkillData.GetEarSetInfo(leaderProp.ERA);
        earPageNumMax = 1 + _eraSetInfo.add_slot_count;

        for (int i = 0; i < EraIcon.Length; i++)
        {
            EraIcon[i].spriteName = StringTable.GetEraSprite(leaderProp.ERA);
        }

        PageLabel.text = string.Format(StringTable.Get("RUNE_TEXT_PAGE"), _eraSetInfo.CurPageNo);
        PageLabel.gameObject.SetActiveSelf(true);
        rotateIndex = 0;

        // Only positive skill ids on the current page count as enabled set skills.
        enableSkillList.Clear();

        for (int i = 0; i < _eraSetInfo.CurPage.apply_set_skill.Length; i++)
        {
            if (_eraSetInfo.CurPage.apply_set_skill[i] > 0)
            {
                enableSkillList.Add(_eraSetInfo.CurPage.apply_set_skill[i]);
            }
        }

        // The title text is replaced only when at least one skill is enabled.
        bool isEnable = (CurEnableSkillID != 0);

        if (isEnable == true)
        {
            EraSkillTitle.cachedTransform.eulerAngles = Vector3.zero;

            EraSkillTitle.text = string.Format("[c][FFBB00]{0}[-][/c]", StringTable.Get(GameBridge.GetSetGroupBySkillID(CurEnableSkillID).RUNE_SET_TEXT_KEY));
        }
        

        if (EraEffectToggle.gameObject.activeSelf == false)
        {
            EraEffectToggle.gameObject.SetActiveSelf(true);
        }

        EraEffectToggle.value = isEnable;

        // Rotation starts only when there are two or more skills to cycle through.
        if (enableSkillList.Count > 1)
        {
            CoRotateDescSetLabel = StartCoroutine(RotateDescSetLabel());
        }


        // The page change button is enabled only when the era has more than one page.
        EraChangeBtnToggle.Set(earPageNumMax != 1);
    }

    public void ChangePageLeft()
    {
        // Wraps locally before the request: with 3 pages, page 1 goes to page 3.
        if (_eraSetInfo.CurPageNo <= 1)
        {
            _eraSetInfo.CurPageNo = earPageNumMax;
        }
        else
        {
            _eraSetInfo.CurPageNo -= 1;
        }

        // The server's current page number replaces the local guess on success; the deck is
        // redrawn too, because its era highlight depends on the page's effect flag.
        WWWHelper.RuneChangeCurrentPageNo(_eraSetInfo.era_id, 
            _eraSetInfo.CurPageNo, 
            (response) => {
                if (WWWError.IsSuccess(response))
                {
                    _eraSetInfo.CurPageNo = response.current_slot_info_no;

                    this.UpdateEraUI();
                    this.UpdateDeckUI(false);
                    return true;
                }

                return false;
            }  );
    }

    public void ChangePageRight()
    {
        // Wraps locally: with 3 pages, page 3 goes to page 1.
        if (_eraSetInfo.CurPageNo >= earPageNumMax)
        {
            _eraSetInfo.CurPageNo = 1;
        }
        else
        {
            _eraSetInfo.CurPageNo += 1;
        }

        WWWHelper.RuneChangeCurrentPageNo(_eraSetInfo.era_id,
            _eraSetInfo.CurPageNo,
            (response) => {
                if (WWWError.IsSuccess(response))
                {
                    _eraSetInfo.CurPageNo = response.current_slot_info_no;

                    this.UpdateEraUI();
                    this.UpdateDeckUI(false);
                    return true;
                }

                return false;
            });
    }

    #endregion

    void UpdateCountUI()
    {
        int viewbyCount = 0; // 현재 필터 내에서 보유 카드
        int totalCount = 0; // 현재 필터 내의 전체 카드

        // Filters on the user's current faction, while UpdateListUI filters on the leader's
        // faction; faction value 3 is counted in both.
        for (int i = 0; i < this.totalList.Count; ++i)
        {
            CardProperty property = this.totalList[i];

            if (property.FACTION == 3 || property.FACTION.Value == MainSystem.user.CurrentFactionId)
            {//  if 세력에 속하는 경우
                totalCount++;

                if (MainSystem.user.IsCardInInventory(property.CARD_ID.Value))
                {
                    ++viewbyCount;
                }
            }
        }

        for (int i = 0; i < countLabel.Length; ++i)
        {
            // For example, 12 owned out of 40 in the faction shows "12 / 40".
            countLabel[i].text = string.Format("{0} / {1}", viewbyCount, totalCount);
        }
    }

    void UpdateListUI(bool _isImmediately, bool _isRedraw)
    {
        // Any scroll momentum is cleared so that the rebuilt list does not keep drifting.
        listScroll.currentMomentum = Vector3.zero;
        this.visibleList.Clear();
        this.usableList.Clear();

        DeckInfo deck = MainSystem.user.GetCurrentDeckData();
        for (int i = 0; i < this.totalList.Count; ++i)
        {
            CardProperty property = this.totalList[i];

            // Cards already in the current deck are left out of both lists.
            if (deck.Contains(property.CARD_ID.Value))
            {
                continue;
            }

            if (property.FACTION == 3 || property.FACTION == this.leader.FactionId)
            {
                if (MainSystem.user.IsCardInInventory(property.CARD_ID.Value))
                {
                    this.usableList.Add(property);

                   
                        // usableList ignores sortFilter; only visibleList applies it.
                        if (this.sortFilter.IsViewbyFilter(property) == true)
                        {
                            this.visibleList.Add(property);
                        }
                    
                }
            }
        }

        var leaderCardProp = GameBridge.GetCardProperty(this.leader.CardId);

        // Sort keys in order: fit with the leader, grade, level, cost, type, then card id as the
        // last tie-break.
        this.visibleList.Sort((_a, _b) => {
            int sc;

            sc = CardProperty.CompareAvailable(_a, _b, leaderCardProp);
            if (sc == 0)
            {
                sc = CardProperty.CompareGrade(_a, _b);
            }
            if (sc == 0)
            {
                sc = CardProperty.CompareLevel(_a, _b);
            }
            if (sc == 0)
            {
                sc = CardProperty.CompareCost(_a, _b);
            }
            if (sc == 0)
            {
                sc = CardProperty.CompareType(_a, _b);
            }
            if (sc == 0)
            {
                sc = CardProperty.CompareCardId(_a, _b);
            }

            return sc;
        });

        if (_isRedraw)
        {
            // Redraw refreshes the existing rows without resetting the data count.
            listScrollCtrl.Redraw();
        }
        else
        {
            // Full rebuild: clears, re-initialises and sets the count to the larger of
            // visibleList.Count and minimumDisplayCardCount; with 9 cards and a minimum of 16,
            // that count is 16.
            listScrollCtrl.Clear(true);
            listScrollCtrl.Initialize(listGrid, listScroll.panel, listScroll);
            if (this.visibleList.Count > this.minimumDisplayCardCount)
            {
                listScrollCtrl.SetDataCount(this.visibleList.Count);
            }
            else
            {
                listScrollCtrl.SetDataCount(this.minimumDisplayCardCount);
            }
            // When immediate, the rows are filled now instead of on the controller's next update.
            if (_isImmediately)
            {
                listScrollCtrl.Update();
            }
        }
    }

    private void UpdateSortingEvent()
    {
        // A filter change can alter the card count, so the list is fully rebuilt rather than
        // redrawn.
        this.UpdateListUI(true, false);
    }

    bool IsViewbyTier(CardProperty _property)
    {
        // Integer division: a CurrentTier of 350 gives 350/100 + 2 = 5, so cards with UNLOCK_TIER
        // up to 5 pass.
        int currentTier = (MainSystem.user.CurrentTier / 100)+2;

        return (CardLockItem.Tier)(int)_property.UNLOCK_TIER <= (CardLockItem.Tier)currentTier;
    }

    public void ChangeDeck(int _deckId)
    {
        // The deck id changes first because every update step reads the current deck.
        MainSystem.user.CurrentDeckId = _deckId;

        UpdateUI(true, false);
    }

    private void SelectCard(CardItem _select)
    {
        // Scrolling is turned off so the list cannot move under the held card.
        listScroll.enabled = false;

        // The immediate stop clears pressed before it is set again below.
        StopTouchTween(true);

        draggingParent = _select.transform.parent;
        dragging = _select;
        dragging.UpdateDragUI(true);
        dragging.transform.parent = dragPanel.transform;
        // The held card's own collider is turned off, so UICamera.hoveredObject at release finds
        // what lies under it rather than the card itself.
        dragging.GetComponent<Collider2D>().enabled = false;

        CustomClippingChild.SetEnable(dragging, false);
        // Tells NGUI that the widget's parent changed so it is re-evaluated under dragPanel.
        NGUITools.MarkParentAsChanged(dragging.gameObject);

        pressed = dragging;
        pressed.transform.DOScale(1.0f, 0.1f).SetEase(Ease.Linear);

        // When a leader is picked up from the list, deck cards that would not fit it are marked as
        // restricted.
        if (dragging.IsInDeck == false)
        {
            for (int i = 0; i < deckList.Count; ++i)
            {
                CardItem deckCard = deckList[i];
                deckCard.UpdateRestrictUI(dragging.IsLeader && !deckCard.IsAvailable(dragging));
            }
        }
    }

    private void DeselectCard()
    {
        dragging.GetComponent<Collider2D>().enabled = true;
        dragging.transform.parent = draggingParent;
        CustomClippingChild.SetEnable(dragging, true);
        NGUITools.MarkParentAsChanged(dragging.gameObject);
        dragging = null;

        // The tooltip reference is dropped without being closed.
        synastryToolTip = null;

        listScroll.enabled = true;
    }

    private int[] GetUpdatedDeckList(int _fromCardId, int _toCardId)
    {
        CardProperty fromProp = GameBridge.GetCardProperty(_fromCardId);
        // Builds the new deck from deckList: the slot holding _toCardId gets _fromCardId, and
        // other slots keep their card.
        int[] cardIdList = new int[deckList.Count];
        for (int i = 0; i < cardIdList.Length; ++i)
        {
            CardProperty toProp = GameBridge.GetCardProperty(deckList[i].CardId);

            if (_toCardId == toProp.CARD_ID)
            {
                cardIdList[i] = _fromCardId;
            }
            else
            {
                // When a leader is placed, a unique card that no longer fits it is replaced by the
                // first fitting unique card not yet chosen. If there is none, a non-unique one is
                // tried.
                if (fromProp.IsLeader && !toProp.IsAvailable(fromProp) && toProp.IsUnique)
                {
                    toProp = FindAvailableCard(cardIdList, _fromCardId, true);
                }

                if (toProp == null)
                {
                    toProp = FindAvailableCard(cardIdList, _fromCardId, false);
                }

                cardIdList[i] = toProp.CARD_ID.Value;
            }
        }

        return cardIdList;
    }

    public int[] MakeAndFillDeckList(DeckInfo _deckInfo)
    {
        int[] cardIdList = new int[_deckInfo.Count];
        int leaderCardId = _deckInfo.LeaderCardProp.CARD_ID.Value; // 리더 카드는 0에 있으므로 걱정 없음.

        for (int i = 0; i < cardIdList.Length; ++i)
        {
            // Filled slots are copied as they are; each empty slot gets the first fitting
            // non-unique owned card not already in the array, or stays 0.
            int cardId = _deckInfo[i].CardId;

            if (cardId != 0)
            {
                cardIdList[i] = cardId;
            }
            else
            {
                CardProperty property = FindAvailableCard(cardIdList, leaderCardId, false);
                if (property != null)
                {
                    cardIdList[i] = property.CARD_ID.Value;
                }
            }
        }

        return cardIdList;
    }

    private CardProperty FindAvailableCard(int[] _cardIdList, int _leaderCardId, bool _isUnique)
    {
        CardProperty leaderCard = GameBridge.GetCardProperty(_leaderCardId);

        for (int i = 0; i < usableList.Count; ++i)
        {
            CardProperty property = usableList[i];

            // Returns the first card in usableList that is owned, not a leader, fits the given
            // leader, has the requested uniqueness and is not already in _cardIdList; null if
            // there is none.
            if (MainSystem.user.IsCardInInventory(property.CARD_ID.Value)
                && !property.IsLeader
                && property.IsAvailable(leaderCard)
                && ((_isUnique != property.IsUnique) == false)
                && Array.IndexOf(_cardIdList, property.CARD_ID.Value) == -1)
            {
                return property;
            }
        }


        return null;
    }

    private void StopTouchTween(bool _isImmediate)
    {
        if (pressed != null)
        {
            pressed.UpdateSelectUI(false);

            // Running tweens are killed without completing, so an immediate stop must set the
            // scale by hand.
            pressed.transform.DOKill(false);

            // An immediate stop also forgets pressed; the soft stop keeps the reference while the
            // card scales back over 0.25 s.
            if (_isImmediate)
            {
                pressed.transform.localScale = Vector3.one;
                pressed = null;
            }
            else
            {
                pressed.transform.DOScale(1.0f, 0.25f).SetEase(Ease.Linear);
            }
        }
    }

    private void OnPresetClick(DeckItem _deck)
    {
        // Clicking the deck that is already current does nothing.
        if (MainSystem.user.CurrentDeckId != _deck.DeckId)
        {
            ChangeDeck(_deck.DeckId);
        }
    }

    private void OnDeckExpansionClick(DeckItem itme)
    {
        MainSystem.ui.main.Popup.CreateToast("DeckEdit.cs => OnDeckExpansionClick");
        MainSystem.ui.main.Popup.CreatePopup<DeckExpansionPopup>().UpdateUI(itme);
    }

    private void OnPresetClick()
    {
        // Full refresh with a rebuilt list and no intro animation.
        UpdateUI(false, false);
    }

    private void OnScrollStart()
    {
        // Starting a list scroll closes any open long-press tooltip.
        if (synastryToolTip != null)
        {
            synastryToolTip.Close();
        }
    }

    private void OnCardClick(CardItem _card)
    {
        // A click opens the command popup only when no tooltip is showing; the mode depends on
        // whether the card is owned.
        if (synastryToolTip == null ||
            synastryToolTip.IsEnabled == false)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<CardCommandPopup>();
            popup.UpdateUI(_card, (CardInfoEnum)(MainSystem.user.IsCardInInventory(_card.CardId) ?
                                                 CardInfoEnum.DECKEDIT_CARD_KNOWN :
                                                 CardInfoEnum.DECKEDIT_CARD_UNKNOWN));
            // Closing the popup redraws the screen, since the popup may have changed cards.
            popup.OnClose += () =>
            {
                UpdateUI(false, true);
            };

            // The card's badge alarm and badge display are cleared when the card is opened.
            MainSystem.alarm.Card.Clear(_card.CardId);
            _card.UpdateBadgeUI(0);
        }
    }
    private void OnCardPress(CardItem _card)
    {
        // Presses start a pick-up only in edit mode.
        if (!isEditing)
        {
            return;
        }

        // Only owned cards that fit the leader, are not in the deck and have no server request
        // pending can be picked up.
        if (MainSystem.user.IsCardInInventory(_card.CardId) &&
            _card.IsAvailable(leader) &&
            !_card.IsInDeck &&
            !WWWHelper.IsWaiting)
        {
            // Removing before adding keeps repeated presses from stacking the drag and release
            // handlers; OnCardRelease removes them again.
            _card.OnDragEvent -= OnCardDrag;
            _card.OnDragEvent += OnCardDrag;
            _card.OnReleaseEvent -= OnCardRelease;
            _card.OnReleaseEvent += OnCardRelease;

            StopTouchTween(true);

            pressed = _card;
            pressed.UpdateSelectUI(true);
            pressed.UpdateAvailableUniqueUI(false);
            // Pulses between scale 1 and 1.1 until StopTouchTween ends it; the unique highlight is
            // hidden meanwhile and restored on a release without a drag.
            pressed.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

            

        }
    }

    private void OnCardLongPress(CardItem _card)
    {
        // Long presses are ignored while a card is held or any popup is open.
        if (dragging != null)
        {
            return;
        }

        if (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            return;
        }

        synastryToolTip = SynastryInfo.Show(this.transform, _card);
        // The tooltip is placed one depth above every widget under this object so it draws on top.
        int maxDepth = NGUITools.GetMaxDepth(gameObject);
        NGUITools.SetMinimumDepth(synastryToolTip.gameObject, maxDepth + 1, true);
        synastryToolTip.CaculatePosition(_card.transform);
    }

    private void OnCardDrag(CardItem _card, Vector2 _delta)
    {
        // The first drag past the threshold picks the card up; swipeDir is cleared so the same
        // gesture cannot also toggle edit mode.
        if (dragging == null && Util.CardDrag.IsDragThreshold_Up(dragThreshold_Ratio))
        {
            swipeDir = 0;
            SelectCard(_card);
         
            GameBridge.GenerateLightFeedback();
        }

        // A held card follows the touch, converted from screen to world space.
        if (dragging != null)
        {
            dragging.transform.position =
                UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        }
        else if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10.0f)
        {
            // Before a pick-up, a sideways total movement of more than 10 units eases the pulse
            // back to normal.
            StopTouchTween(false);
        }
    }

    private void OnCardRelease(CardItem _card)
    {
        StopTouchTween(false);

        _card.OnDragEvent -= OnCardDrag;
        _card.OnReleaseEvent -= OnCardRelease;
        
        // A release without a pick-up only restores the unique highlight.
        if (dragging == null)
        {
            if (_card.IsUnique)
            {
                _card.UpdateAvailableUniqueUI(true);
            }

            return;
        }

        // A value greater than 0 is taken to mean the current deck still has an empty slot.
        int emptySlot = MainSystem.user.haveEmptySlotInDeck(MainSystem.user.CurrentDeckId);

        GameObject hovered = UICamera.hoveredObject;

        int draggingCardId = 0;
        int hoveringCardId = 0;
        if (hovered != null)
        {
            // With an empty slot, dropping onto any deck card or lock item adds the held card to
            // the deck.
            if (emptySlot > 0)
            {
                CardItem hoveringCard = hovered.GetComponent<CardItem>();
                CardLockItem sLockItem = hovered.GetComponent<CardLockItem>();
                if(hoveringCard != null)
                {
                    draggingCardId = dragging.CardId;
                }
                if(sLockItem != null)
                {
                    draggingCardId = dragging.CardId;
                }
            }
            else
            {
                CardItem hoveringCard = hovered.GetComponent<CardItem>();
                if (hoveringCard != null)
                {
                    // With a full deck, a swap needs exactly one of the two cards in the deck:
                    // hoveringCardId is the deck card and draggingCardId the incoming one.
                    if (hoveringCard.IsInDeck && !dragging.IsInDeck)
                    {
                        hoveringCardId = hoveringCard.CardId;
                        draggingCardId = dragging.CardId;
                    }
                    else if (!hoveringCard.IsInDeck && dragging.IsInDeck)
                    {
                        hoveringCardId = dragging.CardId;
                        draggingCardId = hoveringCard.CardId;
                    }
                }
            }
        }

        // The card returns to its old parent before any server call, so the UI is consistent while
        // the request runs.
        DeselectCard();

        // Adding takes priority; a missing id on either side just redraws; otherwise the two cards
        // are swapped.
        if (emptySlot > 0 && draggingCardId != 0)
        {
            AddToEmptySlot(draggingCardId);
        }
        else if (draggingCardId == 0 || hoveringCardId == 0)
        {
            UpdateUI(false, true);
        }
        else
        {
            UpdateDeckList(draggingCardId, hoveringCardId);
        }
    }

    public void OnEditClick()
    {
        // Entering edit mode rebuilds the whole UI; leaving it reloads the character model.
        isEditing = !isEditing;

        if (isEditing)
        {
            UpdateUI(false, false);
        }
        else
        {
            MainSystem.ui.main.Model.Load(PresetEnum.DECKEDIT);
        }

        // The character is hidden and its collider turned off while editing, so taps go to the
        // cards.
        MainSystem.ui.main.Model.SetCharHide(!isEditing);
        characterColilder.enabled = !isEditing;

        // Each tweener plays forward when entering edit mode and in reverse when leaving.
        presetTweener.Play(isEditing);
        editTweener.Play(isEditing);
        deckAppear.Play(isEditing);
        listTweener.Play(isEditing);
        editToggle.value = isEditing;
        iPhoneXBottomTweener.Play(isEditing);

        // An open sort filter is closed when leaving edit mode.
        if (isEditing == false &&
            sortFilter.IsActive == true)
        {
            sortFilter.SetActive(isEditing);
        }

        AudioManager.PlaySFX2D(editSe, AudioLoopType.NonLoop);
    }
    

    #region 룬 성장 UI
    public void OnClickEraSkillPopup()
    {
        // The current era is handed to RuneGrow as its starting era before the scene fades over.
        RuneGrow.startEraID = MainSystem.user.GetCurrentEraId();
        MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneGrow));
    }

    #endregion


    void OnFallbackPress(GameObject _object, bool _isPressed)
    {
        // Global presses count only when no popup is open.
        if (MainSystem.ui.main.Popup.IsEmpty)
        {
            OnFallbackPress(_isPressed);
        }
    }

    public void OnFallbackPress(bool _isPressed)
    {
        // Every press resets the swipe; only a press inside swipeField arms one.
        swipeDir = 0;

        if (_isPressed)
        {
            // The touch is converted to world space because OverlapPoint tests the 2D collider in
            // world coordinates.
            Vector2 touchPos = UICamera.currentTouch.pos;
            touchPos = UICamera.currentCamera.ScreenToWorldPoint(touchPos);

            // DeckEdit 씬내에 배경 UI가 아직 없는 상태라서 카드 스크롤바 내에서만 스와이프 가능
            // 이 곳은 배경 UI를 대신하는 박스 콜라이드 영역
            if (swipeField.OverlapPoint(touchPos))
            {
                swipeDir = !isEditing ? 1 : -1;
            }
        }
    }

    public void OnFallbackDrag(GameObject _object, Vector2 _delta)
    {
        // A touch whose deltaTime exceeds swipeTime cancels the swipe.
        if (UICamera.currentTouch.deltaTime > swipeTime)
        {
            swipeDir = 0;
        }

        if (swipeDir != 0)
        {
            // Uses the total drag since the press. While editing (-1), a total y of -150 gives 150
            // > 100, so edit mode is left.
            _delta = UICamera.currentTouch.totalDelta;
            if (swipeDir * _delta.y > swipeThreshold) // 입력의 up/down 여부와 에디트 모드가 활성/비활성 일치 여부를 판단
            {
                swipeDir = 0;
                OnEditClick();
                sortFilter.SetActive(false);
            }
        }
    }

    private void OnApplicationPause(bool _isPaused)
    {
        // If the app pauses while a card is held, the held card's OnPress(false) is called.
        if (_isPaused == true && dragging != null)
        {
            dragging.OnPress(false);
        }
    }

    private void UpdateDeckList(int _fromCardId, int _toCardId)
    {
        int deckId = MainSystem.user.CurrentDeckId;
        DeckInfo deck = MainSystem.user.GetDeckInfo(deckId);
        CardProperty fromProp = GameBridge.GetCardProperty(_fromCardId);
        CardProperty toProp = GameBridge.GetCardProperty(_toCardId);
        CardProperty leaderProp = GameBridge.GetCardProperty(leader.CardId);

        // Rejects a card already in the deck, one not owned, one that does not fit the leader, or
        // a pair where exactly one card is a leader; a rejection only redraws.
        if (deck.Contains(_fromCardId) ||
            MainSystem.user.IsCardInInventory(_fromCardId) == false ||
            fromProp.IsAvailable(leaderProp) == false ||
            fromProp.IsLeader ^ toProp.IsLeader)
        {
            UpdateUI(false, true);
            return;
        }

        bool hasEmptySlot = false;
        for (int i = 0; i < deck.Count; ++i)
        {
            if (deck[i].CardId == 0)
            {
                hasEmptySlot = true;
                break;
            }
        }

        int[] cardIdList;
        // With a full deck, the swap array comes from GetUpdatedDeckList; otherwise the deck is
        // copied and each zero entry is replaced with _fromCardId.
        if (!hasEmptySlot)
        {
            cardIdList = GetUpdatedDeckList(_fromCardId, _toCardId);
        }
        else
        {
            cardIdList = new int[deck.Count];
            for (int i = 0; i < deck.Count; ++i)
            {
                cardIdList[i] = deck[i].CardId;
                if (cardIdList[i] == 0)
                {
                    cardIdList[i] = _fromCardId;
                }
            }
        }

        // The callback captures cardIdList and applies it to the local deck only after the server
        // accepts it.
        WWWHelper.UpdateDeckList(deckId, cardIdList,
            (response) =>
            {
                if (WWWError.IsSuccess(response))
                {
                    deck = MainSystem.user.GetDeckInfo(deckId);
                    if(deck != null) deck.UpdateDeckList(cardIdList);

                    UpdateUI(false, true);
                    AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
                    return true;
                }
                else if (response.resultCode == -1)
                {
                    MainSystem.ui.main.Popup.CreateErrorPopup(response);
                    UpdateUI(false, true);
                    return true;
                }
                else
                {
                    return false;
                }
            });
    }

    public void OnClick_SortMenu()
    {
        sortFilter.SetActive(!sortFilter.IsActive);
    }

    private void AddToEmptySlot(int _fromCardId)
    {
        int deckId = MainSystem.user.CurrentDeckId;
        DeckInfo deck = MainSystem.user.GetDeckInfo(deckId);

        CardProperty prop = GameBridge.GetCardProperty(_fromCardId);
        CardProperty leaderProp = GameBridge.GetCardProperty(leader.CardId);

        // Same checks as UpdateDeckList, except that any leader is rejected because a leader
        // cannot fill an empty slot.
        if (deck.Contains(_fromCardId) ||
            !MainSystem.user.IsCardInInventory(_fromCardId) ||
            !prop.IsAvailable(leaderProp) ||
            prop.IsLeader)
        {
            UpdateUI(false, true);
            return;
        }

        int[] cardIdList = new int[deck.Count];

        bool isFirstChange = false;
        for (int i = 0; i < cardIdList.Length; ++i)
        {
            DeckData data = deck[i];

            // The first empty or null slot gets the dragged card. Later empty slots are
            // auto-filled: [L, 5, 0, 0] with 9 gives [L, 5, 9, x], where x is the first fitting
            // non-unique card or 0.
            if (data == null || data.CardId == 0)
            {
                if (!isFirstChange)
                {
                    isFirstChange = true;
                    cardIdList[i] = _fromCardId;
                }
                else
                {
                    CardProperty property = FindAvailableCard(cardIdList, leader.CardId, false);
                    cardIdList[i] = property != null ? property.CARD_ID.Value : 0;
                }
            }
            else
            {
                cardIdList[i] = data.CardId;
            }
        }

        // Server reply handling matches UpdateDeckList: apply and redraw on success, error popup
        // on code -1.
        WWWHelper.UpdateDeckList(deckId, cardIdList,
            (response) =>
            {
                if (WWWError.IsSuccess(response))
                {
                    deck = MainSystem.user.GetDeckInfo(deckId);
                    if(deck != null) deck.UpdateDeckList(cardIdList);

                    UpdateUI(false, true);
                    AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
                    return true;
                }
                else if (response.resultCode == -1)
                {
                    MainSystem.ui.main.Popup.CreateErrorPopup(response);
                    UpdateUI(false, true);
                    return true;
                }
                else
                {
                    return false;
                }
            });
    }

    private IEnumerator PlayEditFxAsync()
    {
        yield return TordeVia.SWCoroutineManager.WaitForSeconds(editFxDelayTime);

        // Polls once per frame until the animator is initialised before setting the trigger.
        while (!editFx.isInitialized)
        {
            yield return null;
        }

        editFx.SetTrigger("Trigger_Anim");
    }

    public void OnClickIllustBookBtn()
    {
        // Opens the card book through MainSystem's coroutine runner.
        MainSystem.RunSystemCoroutine(CardBookUI.CardBook.OpenAsync());
    }

    public override IEnumerator LoadingProcess(string parameter)
    {
        // The global menu is switched to its DeckEdit state before the base loading runs.
        MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.DeckEdit);
        yield return base.LoadingProcess(parameter);
    }
}
