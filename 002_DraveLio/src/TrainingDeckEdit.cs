/*
 * Runs a deck editor for training matches: the player edits two decks side by side, picks an AI
 * difficulty and starts the match. At startup the card catalogue is sorted into per-side category
 * lists, and both decks are drawn into grids padded with lock placeholders. A filtered,
 * virtualised card list is then built from those category lists. Dropping a list card onto a deck
 * card rewrites that deck's card-ID array, and UpdateUI then redraws all three areas
 * synchronously. Starting the match either passes comma-separated deck strings to a team-play
 * practice start or registers a player and an AI opponent and loads the local training scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SWFA;
using Port = SWFA.Port;
using static Util;

public class TrainingDeckEdit : SceneUIRoot
{
    #region SerializeField
    [SerializeField] private GameObject root;
    /// <summary>
    /// Scroll view over the card list. SelectCard disables it while a card is dragged, and
    /// UpdateListUIAsync moves it back to the origin when called with _isInit.
    /// </summary>
    [SerializeField] private UIScrollView listAreaScroll;
    /// <summary>
    /// Passed to the scroll controller as the parent for list items; UpdateListCard rescales an
    /// item only when its parent is not this grid.
    /// </summary>
    [SerializeField] private UIGrid deckTopAreaGrid;
    [SerializeField] private UIGrid deckBottomAreaGrid;
    /// <summary>
    /// Leader cards of the player's deck are parented here, and every other deck card and lock
    /// placeholder goes under myDeckAreaGrid.
    /// </summary>
    [SerializeField] private Transform myDeckAreaLeader;
    [SerializeField] private UIGrid myDeckAreaGrid;
    [SerializeField] private UILabel myNameLabel;
    [SerializeField] private UILabel myCostLabel;
    [SerializeField] private Transform otherDeckAreaLeader;
    [SerializeField] private UIGrid otherDeckAreaGrid;
    [SerializeField] private UILabel otherNameLabel;
    [SerializeField] private UILabel otherCostLabel;
    [SerializeField] private GameObject checkImgAll;
    [SerializeField] private GameObject checkImgGalacticEmpire;
    [SerializeField] private GameObject checkImgCis;
    [SerializeField] private GameObject checkImgRebelAlliance;
    [SerializeField] private GameObject checkImgGalacticRepublic;
    [SerializeField] private GameObject checkImgFirstOrder;
    [SerializeField] private GameObject checkImgResistance;
    [SerializeField] private GameObject checkImgLeader;
    [SerializeField] private GameObject checkImgUniqueSquad;
    [SerializeField] private GameObject checkImgSquad;
    [SerializeField] private GameObject checkImgETC;
    /// <summary>
    /// Deck cards are created from this prefab at most once per card ID and cached in myCardDic or
    /// otherCardDic, so later redraws reuse the same object.
    /// </summary>
    [SerializeField] private CardItem cardPrefab;
    /// <summary>
    /// Each list entry holds Length CardItems; CreateListCard wires each of them to the same click,
    /// press and long-press handlers that deck cards use.
    /// </summary>
    [SerializeField] private CardListItem cardSetPrefab;
    /// <summary>
    /// While dragged, a card is reparented under this panel so it is drawn above both decks and the
    /// list.
    /// </summary>
    [SerializeField] private UIPanel dragPanel;
    /// <summary>
    /// Fraction of the screen passed to CardDrag.IsDragThreshold_UpDown; a press only becomes a
    /// drag once that check passes.
    /// </summary>
    [SerializeField] private float dragThreshold_Ratio = 0.13f;
    [SerializeField] private AudioClip changeSe;
    /// <summary>
    /// Template for the placeholders that fill the empty slots of a deck up to maxCardSlot.
    /// </summary>
    [SerializeField] private CardLockItem cardLockPrefab;
    /// <summary>
    /// Index 0 is shown for a Light leader and index 1 for a Dark leader; see
    /// UpdateMyDeckFactionUI.
    /// </summary>
    [SerializeField] private GameObject[] myFactionMark;
    [SerializeField] private GameObject[] otherFactionMark;
    /// <summary>
    /// Start hides the four era-skill toggles, and no code here turns them back on.
    /// </summary>
    [SerializeField] private GameObject myEraSkillToggle;
    [SerializeField] private GameObject myNoneEraSkillToggle;
    [SerializeField] private GameObject otherEraSkillToggle;
    [SerializeField] private GameObject otherNoneEraSkillToggle;
    [SerializeField] private GameObject sortMenuRoot;
    /// <summary>
    /// One entry per selectable difficulty row. GetDifficultyMenu matches entries by
    /// difficultyType, and AddRankedBotButton copies the High row to make the ranked-bot row.
    /// </summary>
    [SerializeField] private Difficulty[] difficultyMenu;
    #endregion

    #region Enum
    /// <summary>
    /// Returned by GetCheckType to say which deck holds either of two cards, and used as the key of
    /// cardLockDic.
    /// </summary>
    public enum DeckType
    {
        NONE,
        MY_DECK,
        OTHER_DECK,
    }

    /// <summary>
    /// Bit set of the list filter buttons: a set bit means that category is shown, and each button
    /// toggles its bit with XOR.
    /// </summary>
    [Flags]
    public enum FilterEnum
    {
        NONE = 0,
        GALACTIC_EMPIRE = 1 << 0,
        CIS = 1 << 1,
        REBEL_ALLIANCE = 1 << 2,
        GALACTIC_REPUBLIC = 1 << 3,
        FIRST_ORDER = 1 << 4,
        RESISTANCE = 1 << 5,
        LEADER = 1 << 6,
        UNIQUESQUAD = 1 << 7,
        SQUAD = 1 << 8,
        ETC = 1 << 9,
        /// <summary>
        /// ~0 has every bit set, shifting it left by 10 clears the low ten bits, and the outer ~
        /// keeps only those ten. The result is 1023, which covers every flag from GALACTIC_EMPIRE
        /// through ETC.
        /// </summary>
        ALL = ~(~0 << 10),
    }

    /// <summary>
    /// The member order is the order in which UpdateListUIAsync walks the Light category lists:
    /// leaders per era, then assigned unique squads, then epic, rare and common cards per era, and
    /// unassigned unique squads last.
    /// </summary>
    private enum Light_SortOrder
    {
        Rebel_Alliance_Leader,
        Galactic_Republic_Leader,
        Resistance_Leader,
        Etc_Leader,
        Assigned_Uniquesquad,
        Rebel_Alliance_Epic,
        Galactic_Republic_Epic,
        Resistance_Epic,
        Etc_Epic,
        Rebel_Alliance_Rare,
        Galactic_Republic_Rare,
        Resistance_Rare,
        Etc_Rare,
        Rebel_Alliance_Common,
        Galactic_Republic_Common,
        Resistance_Common,
        Etc_Common,
        Restrict_Uniquesquad,
        /// <summary>
        /// Never used as a key. It marks a card that fits no category and is the loop bound when
        /// all categories are walked.
        /// </summary>
        Max,
    }

    /// <summary>
    /// Same layout as Light_SortOrder for the Dark side, and used in the same way by the Dark-side
    /// loops.
    /// </summary>
    private enum Dark_SortOrder
    {
        Galactic_Empire_Leader,
        CIS_Leader,
        First_Order_Leader,
        Etc_Leader,
        Assigned_Uniquesquad,
        Galactic_Empire_Epic,
        CIS_Epic,
        First_Order_Epic,
        Etc_Epic,
        Galactic_Empire_Rare,
        CIS_Rare,
        First_Order_Rare,
        Etc_Rare,
        Galactic_Empire_Common,
        CIS_Common,
        First_Order_Common,
        Etc_Common,
        Restrict_Uniquesquad,
        Max,
    }
    #endregion

    #region Delegate
    /// <summary>
    /// These values are stored as ints in MainSystem.trainingInfo.aiDifficulty and cast back in
    /// InitReturnDifficultyMenu, so the numbers must stay stable.
    /// </summary>
    public enum DifficultyType
    {
        Low = 1,
        Middle = 2,
        High = 3,
    }

    /// <summary>
    /// A difficulty row: select and unselect are always set to opposite active states, so only one
    /// of them is visible.
    /// </summary>
    [Serializable]
    public struct Difficulty
    {
        public DifficultyType difficultyType;
        public GameObject select;
        public GameObject unselect;
    }
    #endregion

    /// <summary>
    /// A deck with fewer non-empty slots than this gets lock placeholders for the remainder.
    /// </summary>
    private const int maxCardSlot = 8;
    private const int maxGrade = 10;

    /// <summary>
    /// Starts with every category visible; UpdateControlUI mirrors it onto the check images.
    /// </summary>
    private FilterEnum cardListFilter = FilterEnum.ALL;

    // internal variables
    private float lastSwitchTime;
    /// <summary>
    /// Cache from card ID to the CardItem drawn in the player's deck. Entries stay in the cache
    /// while the deck is redrawn and are removed only by DestroyMyDeck or RemoveChangedPrevCard.
    /// Several checks, such as unique availability and GetGeneralAnyOneCard, read its keys as
    /// "cards in this deck".
    /// </summary>
    private Dictionary<int, CardItem> myCardDic = new Dictionary<int, CardItem>();
    private Dictionary<int, CardItem> otherCardDic = new Dictionary<int, CardItem>();
    /// <summary>
    /// Holds the lock placeholders per deck. A deck has an entry only when it had fewer than
    /// maxCardSlot cards when the placeholders were created.
    /// </summary>
    Dictionary<DeckType, List<CardLockItem>> cardLockDic = new Dictionary<DeckType, List<CardLockItem>>();
    /// <summary>
    /// Maps each category to its cards, sorted by grade from high to low. A category with no cards
    /// has no key, so the getters return null for it.
    /// </summary>
    private Dictionary<Light_SortOrder, List<CardProperty>> lightCardContainer = new Dictionary<Light_SortOrder, List<CardProperty>>();
    private Dictionary<Dark_SortOrder, List<CardProperty>> darkCardContainer = new Dictionary<Dark_SortOrder, List<CardProperty>>();
    /// <summary>
    /// Keys are the IDs of the cards currently passing the filter. A value is null until
    /// UpdateListCard binds the CardItem that shows that card, so readers must skip null values.
    /// </summary>
    private Dictionary<int, CardItem> cardvisibleContainer = new Dictionary<int, CardItem>();
    /// <summary>
    /// Card IDs laid out for the virtual list by SortByFaction; a zero entry leaves that list
    /// position empty.
    /// </summary>
    private int[] sortByfactionList;
    /// <summary>
    /// Parent the dragged card had before SelectCard, restored by DeselectCard.
    /// </summary>
    private Transform draggingParent;
    /// <summary>
    /// Non-null only between SelectCard and DeselectCard; OnCardDrag and OnCardRelease use it to
    /// tell a drag from a plain press.
    /// </summary>
    private CardItem dragging;
    /// <summary>
    /// The card whose scale tween is running; StopTouchTween acts on it and clears it only when
    /// asked to stop immediately.
    /// </summary>
    private CardItem pressed;
    /// <summary>
    /// Stamped as DeckId on every card of the opponent deck and compared against in the release and
    /// restrict checks to tell those cards from others.
    /// </summary>
    private int otherDeckId;
    /// <summary>
    /// ID of the card most recently replaced in a deck. UpdateListUIAsync destroys its cached
    /// CardItem and then resets the field to zero.
    /// </summary>
    private int prevCardID = 0;
    /// <summary>
    /// ID of the unique squad of a leader that was swapped out, removed in the same way as
    /// prevCardID.
    /// </summary>
    private int prevUniqueCardID = 0;
    /// <summary>
    /// Number of visible cards on the player's side, counted before the other side's cards are
    /// added. SortByFaction uses it to size its array.
    /// </summary>
    private int myDeckfactionLength = 0;
    private DeckInfo myDeckInfo = new DeckInfo();
    private DeckInfo otherDeckInfo = new DeckInfo();
    /// <summary>
    /// Every unique card in the catalogue that is not disabled or a wild card. GetUniqueCardID
    /// searches it by BOUND leader ID.
    /// </summary>
    private List<CardProperty> uniqueCardList = new List<CardProperty>();
    private List<CardItem> myCardItemList = new List<CardItem>();
    private List<CardItem> otherCardItemList = new List<CardItem>();
    private List<CardItem> cardItemList = new List<CardItem>();
    /// <summary>
    /// The difficulty row that is currently selected. OnClick_RankedBot does not change it, so a
    /// ranked pick keeps the previous difficulty here.
    /// </summary>
    private Difficulty curDifficultyMenu;
    /// <summary>
    /// Highlight states saved on press and restored on release when no drag happened, because
    /// OnCardPress clears both highlights while the card is held.
    /// </summary>
    private bool isTempUnique;
    private bool isTempEra;

    #region Property
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Installs the battlefield selector used later by Stage(...) and sets the list to axis 0 with
    /// extend 0.2. listScrollCtrl is created by a field initializer, so it already exists here.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Port.TrainingBattlefieldSelector.Install(this);
        listScrollCtrl.SetAxis(0);
        listScrollCtrl.SetExtend(0.2f);
        // The scroll controller calls these to create pooled list entries and to fill an entry for
        // a given index.
        listScrollCtrl.CreateItem += CreateListCard;
        listScrollCtrl.UpdateItem += UpdateListCard;
    }

    /// <summary>
    /// Hides the era toggles and the sort menu, then starts InitAsync without waiting for it, so
    /// base.Start runs at the same time as the editor builds its content.
    /// </summary>
    protected override IEnumerator Start()
    {
        otherEraSkillToggle.SetActive(false);
        otherNoneEraSkillToggle.SetActive(false);
        myEraSkillToggle.SetActive(false);
        myNoneEraSkillToggle.SetActive(false);
        myNameLabel.text = MainSystem.user.Nick;
        MainSystem.ShowBackground(false);
        sortMenuRoot.SetActive(false);
        StartCoroutine(InitAsync());
        yield return StartCoroutine(base.Start());
    }

    /// <summary>
    /// The back action fades to the unranked match scene.
    /// </summary>
    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.UnRankedMatch));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnApplicationPause(bool _isPaused)
    {
    }
    #endregion

    #region Life Cycle
    /// <summary>
    /// Both era-skill buttons open the same popup, filled from the matching deck.
    /// </summary>
    public void OnClickMyEraSkillPopup()
    {
        var popup = MainSystem.ui.main.Popup.CreatePopup<EraSkillListPopup>();
        popup.UpdateUI(myDeckInfo);
    }

    public void OnClickOtherEraSkillPopup()
    {
        var popup = MainSystem.ui.main.Popup.CreatePopup<EraSkillListPopup>();
        popup.UpdateUI(otherDeckInfo);
    }

    /// <summary>
    /// The order of steps matters. The deck infos must exist before InitContainer, because it reads
    /// both leader IDs to split unique cards into assigned and restricted. The lock placeholders
    /// must exist before the deck coroutines place them.
    /// </summary>
    IEnumerator InitAsync()
    {
        // Returning from a match restores the saved decks and difficulty; otherwise decks come
        // from the user's saved decks and Middle is selected.
        if (MainSystem.trainingInfo.isSettingDeck)
        {
            InitReturnDeckInfo();
            InitReturnDifficultyMenu();
        }
        else
        {
            InitDefaultDeckInfo();
            InitDefaultDifficultyMenu();
        }
        // Ranked bot button, added after the difficulty menu so the default selection stays.
        // A failure here must not block the deck editor init.
        try { AddRankedBotButton(); } catch (Exception e) { Debug.LogWarning("[Training] ranked bot button failed: " + e); }
        // Builds the category lists that every later list redraw reads from.
        InitContainer();
        UpdateControlUI();

        // Pool allocation runs as its own coroutine; one frame is waited before the lock
        // placeholders are built.
        StartCoroutine(listScrollCtrl.AllocateAsync(15));
        yield return null;

        CreateCardLockItem();
        yield return null;

        // Each area is built across frames, one deck card per frame, with intro tweens. The launch
        // and swap buttons, which check BackButtonScope.Use, become active only after the list is
        // done.
        yield return StartCoroutine(UpdateMyDeckUIAsync(true, true));
        yield return StartCoroutine(UpdateOtherDeckUIAsync(true, true));
        yield return StartCoroutine(UpdateListUIAsync(true, true));
        BackButtonScope.Use = true;
    }

    /// <summary>
    /// Disabled and wild-card entries never enter the category lists and are skipped again by the
    /// filter pass.
    /// </summary>
    bool IgnoreCardData(CardProperty _property)
    {
        if (_property.IsDisabled)
            return true;

        if (_property.IsWildCard)
            return true;

        return false;
    }

    /// <summary>
    /// Sorts every usable catalogue card into a Dark or Light category by side, era and grade. A
    /// unique card is also collected into uniqueCardList and may appear in an era/grade list as
    /// well; SetVisibleListByFilter's key check keeps it from being shown twice.
    /// </summary>
    void InitContainer()
    {
        IListMap<int, CardProperty> container = GameBridge.GetCardContainer();
        for (int i = 0; i < container.Count; i++)
        {
            CardProperty property = (CardProperty)container.GetAt(i);
            if (IgnoreCardData(property))
                continue;

            // Cards whose FACTION is neither Dark nor Light are dropped entirely.
            if (property.FACTION == (int)TeamType.Dark)
            {
                Dark_SortOrder darkSortOrder = GetSortOrderFromDarkEra(property);

                if (property.IsUnique)
                    uniqueCardList.Add(property);

                // Max means the era or grade matched no category, so the card stays out of every
                // grade list.
                if (darkSortOrder != Dark_SortOrder.Max)
                    AddDarkContainer(darkSortOrder, property);
            }
            else if (property.FACTION == (int)TeamType.Light)
            {
                Light_SortOrder lightSortOrder = GetSortOrderFromLightEra(property);

                if (property.IsUnique)
                    uniqueCardList.Add(property);

                if (lightSortOrder != Light_SortOrder.Max)
                    AddLightContainer(lightSortOrder, property);
            }
        }

        // Both leaders are needed here. A unique card bound to either deck's leader goes into the
        // assigned category, and every other unique card goes into the restricted one.
        var myLeaderProp = GameBridge.GetCardProperty(myDeckInfo.LeaderCardID);
        var otherLeaderProp = GameBridge.GetCardProperty(otherDeckInfo.LeaderCardID);

        for (int i = 0; i < uniqueCardList.Count; i++)
        {
            if (uniqueCardList[i].FACTION == TeamType.Dark.ToInt())
            {
                if (myLeaderProp.CARD_ID == uniqueCardList[i].BOUND || otherLeaderProp.CARD_ID == uniqueCardList[i].BOUND)
                    AddDarkContainer(Dark_SortOrder.Assigned_Uniquesquad, uniqueCardList[i]);
                else
                    AddDarkContainer(Dark_SortOrder.Restrict_Uniquesquad, uniqueCardList[i]);
            }
            else if (uniqueCardList[i].FACTION == TeamType.Light.ToInt())
            {
                if (myLeaderProp.CARD_ID == uniqueCardList[i].BOUND || otherLeaderProp.CARD_ID == uniqueCardList[i].BOUND)
                    AddLightContainer(Light_SortOrder.Assigned_Uniquesquad, uniqueCardList[i]);
                else
                    AddLightContainer(Light_SortOrder.Restrict_Uniquesquad, uniqueCardList[i]);
            }
        }

        // Categories were filled by partial insertion, so a full descending sort per category is
        // done at the end.
        SortGrade();
    }


    /// <summary>
    /// Maps a Dark card to its category: the era chooses the group and IsLeader wins over grade.
    /// For example, a Separatists-era card with GRADE RARE that is not a leader gives CIS_Rare,
    /// while an era outside these four, or a grade other than EPIC, RARE or COMMON, leaves Max.
    /// </summary>
    Dark_SortOrder GetSortOrderFromDarkEra(CardProperty _property)
    {
        Dark_SortOrder type = Dark_SortOrder.Max;
        CardEraEnum era = (CardEraEnum)_property.ERA.Value;
        switch (era)
        {
            case CardEraEnum.Galactic_Empire:
                if (_property.IsLeader)
                    type = Dark_SortOrder.Galactic_Empire_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Dark_SortOrder.Galactic_Empire_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Dark_SortOrder.Galactic_Empire_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Dark_SortOrder.Galactic_Empire_Common;
                break;
            case CardEraEnum.Separatists:
                if (_property.IsLeader)
                    type = Dark_SortOrder.CIS_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Dark_SortOrder.CIS_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Dark_SortOrder.CIS_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Dark_SortOrder.CIS_Common;
                break;
            case CardEraEnum.First_Order:
                if (_property.IsLeader)
                    type = Dark_SortOrder.First_Order_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Dark_SortOrder.First_Order_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Dark_SortOrder.First_Order_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Dark_SortOrder.First_Order_Common;
                break;
            case CardEraEnum.Dark_Side:
                if (_property.IsLeader)
                    type = Dark_SortOrder.Etc_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Dark_SortOrder.Etc_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Dark_SortOrder.Etc_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Dark_SortOrder.Etc_Common;
                break;
        }

        return type;
    }

    /// <summary>
    /// Light-side version of the era-to-category mapping, with Light_Side-era cards going to the
    /// Etc categories.
    /// </summary>
    Light_SortOrder GetSortOrderFromLightEra(CardProperty _property)
    {
        Light_SortOrder type = Light_SortOrder.Max;
        CardEraEnum era = (CardEraEnum)_property.ERA.Value;
        switch (era)
        {
            case CardEraEnum.Rebel_Alliance:
                if (_property.IsLeader)
                    type = Light_SortOrder.Rebel_Alliance_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Light_SortOrder.Rebel_Alliance_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Light_SortOrder.Rebel_Alliance_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Light_SortOrder.Rebel_Alliance_Common;
                break;
            case CardEraEnum.Galactic_Republic:
                if (_property.IsLeader)
                    type = Light_SortOrder.Galactic_Republic_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Light_SortOrder.Galactic_Republic_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Light_SortOrder.Galactic_Republic_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Light_SortOrder.Galactic_Republic_Common;
                break;
            case CardEraEnum.Resistance:
                if (_property.IsLeader)
                    type = Light_SortOrder.Resistance_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Light_SortOrder.Resistance_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Light_SortOrder.Resistance_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Light_SortOrder.Resistance_Common;
                break;
            case CardEraEnum.Light_Side:
                if (_property.IsLeader)
                    type = Light_SortOrder.Etc_Leader;
                else if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
                    type = Light_SortOrder.Etc_Epic;
                else if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
                    type = Light_SortOrder.Etc_Rare;
                else if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
                    type = Light_SortOrder.Etc_Common;
                break;
        }

        return type;
    }

    /// <summary>
    /// List.Sort is not stable, so cards of the same grade may end up in any order within a
    /// category.
    /// </summary>
    void SortGrade()
    {
        for (int i = 0; i < (int)Dark_SortOrder.Max; i++)
        {
            var list = GetDarkCardContainer((Dark_SortOrder)i);
            if (list != null)
                list.Sort(CompareToGrade);
        }

        for (int i = 0; i < (int)Light_SortOrder.Max; i++)
        {
            var list = GetLightCardContainer((Light_SortOrder)i);
            if (list != null)
                list.Sort(CompareToGrade);
        }
    }

    /// <summary>
    /// Makes the assigned-unique category match the unique card bound to this deck's leader, moving
    /// the previous first entry into the restricted category. The method is called once per deck
    /// and the assigned list ends with at most one card. When both leaders are on the same side,
    /// the call for otherDeckInfo runs second and decides what remains.
    /// </summary>
    void UpdateUniqueForSort(DeckInfo deckInfo)
    {
        List<CardProperty> uniqueList = null;
        if (deckInfo.LeaderCardProp.FACTION == TeamType.Dark.ToInt())
            uniqueList = GetDarkCardContainer(Dark_SortOrder.Assigned_Uniquesquad);
        else if (deckInfo.LeaderCardProp.FACTION == TeamType.Light.ToInt())
            uniqueList = GetLightCardContainer(Light_SortOrder.Assigned_Uniquesquad);

        int leaderUnique = GetUniqueCardID(deckInfo.LeaderCardID);

        // Already in the right state: the first entry is this leader's unique card.
        if (uniqueList != null && uniqueList.Count > 0 && uniqueList[0].CARD_ID == leaderUnique)
            return;

        // A non-zero ID means this leader has a bound unique card in uniqueCardList.
        if (leaderUnique != 0)
        {
            var cardData = GameBridge.GetCardProperty(leaderUnique);
            if (cardData == null)
                return;

            // The category is replaced by a new one-card list, so any entries after the first are
            // dropped, not moved.
            List<CardProperty> list = new List<CardProperty>();
            list.Add(cardData);

            if (deckInfo.LeaderCardProp.FACTION == TeamType.Dark.ToInt())
            {
                darkCardContainer[Dark_SortOrder.Assigned_Uniquesquad] = list;

                var restrictUnique = GetDarkCardContainer(Dark_SortOrder.Restrict_Uniquesquad);
                // Only the old first entry is moved to restricted, and the Contains check stops it
                // from being added twice over repeated redraws.
                if (uniqueList != null && uniqueList.Count > 0 && !restrictUnique.Contains(uniqueList[0]))
                    restrictUnique.Add(uniqueList[0]);
            }
            else if (deckInfo.LeaderCardProp.FACTION == TeamType.Light.ToInt())
            {
                lightCardContainer[Light_SortOrder.Assigned_Uniquesquad] = list;

                var restrictUnique = GetLightCardContainer(Light_SortOrder.Restrict_Uniquesquad);
                if (uniqueList != null && uniqueList.Count > 0 && !restrictUnique.Contains(uniqueList[0]))
                    restrictUnique.Add(uniqueList[0]);
            }
            // Returns before the clear below, which would otherwise empty the new list.
            return;
        }
        else
        {
            // This leader has no unique card, so the old assigned card, if any, is moved to
            // restricted and the assigned category is emptied below.
            if (deckInfo.LeaderCardProp.FACTION == TeamType.Dark.ToInt())
            {
                var restrictUnique = GetDarkCardContainer(Dark_SortOrder.Restrict_Uniquesquad);
                if (uniqueList != null && uniqueList.Count > 0 && !restrictUnique.Contains(uniqueList[0]))
                    restrictUnique.Add(uniqueList[0]);
            }
            else if (deckInfo.LeaderCardProp.FACTION == TeamType.Light.ToInt())
            {
                var restrictUnique = GetLightCardContainer(Light_SortOrder.Restrict_Uniquesquad);
                if (uniqueList != null && uniqueList.Count > 0 && !restrictUnique.Contains(uniqueList[0]))
                    restrictUnique.Add(uniqueList[0]);
            }
        }

        if (uniqueList != null)
            uniqueList.Clear();
    }

    /// <summary>
    /// Sorts by descending grade: comparing p2 to p1 puts a grade-3 card before a grade-1 card.
    /// </summary>
    int CompareToGrade(CardProperty p1, CardProperty p2)
    {
        return p2.GRADE.Value.CompareTo(p1.GRADE.Value);
    }

    /// <summary>
    /// Puts a card at the front when its grade is higher than the current first card, otherwise at
    /// the end; SortGrade establishes the full order later.
    /// </summary>
    void AddLightContainer(Light_SortOrder orderType, CardProperty property)
    {
        List<CardProperty> value;
        if (lightCardContainer.ContainsKey(orderType))
        {
            value = lightCardContainer[orderType];
            if (IsHighGrade(value, property))
                value.Insert(0, property);
            else
                value.Add(property);
        }
        else
        {
            var list = new List<CardProperty>();
            list.Add(property);
            lightCardContainer.Add(orderType, list);
        }
    }

    void AddDarkContainer(Dark_SortOrder orderType, CardProperty property)
    {
        List<CardProperty> value;
        if (darkCardContainer.ContainsKey(orderType))
        {
            value = darkCardContainer[orderType];
            if (IsHighGrade(value, property))
                value.Insert(0, property);
            else
                value.Add(property);
        }
        else
        {
            var list = new List<CardProperty>();
            list.Add(property);
            darkCardContainer.Add(orderType, list);
        }
    }

    /// <summary>
    /// Compares only against the first element, so an empty list always gives false and the card is
    /// appended.
    /// </summary>
    bool IsHighGrade(List<CardProperty> compareList, CardProperty property)
    {
        if (compareList.Count > 0 && compareList[0].GRADE.Value < property.GRADE.Value)
            return true;

        return false;
    }

    /// <summary>
    /// Returns null instead of an empty list for a missing category; every caller must check for
    /// that.
    /// </summary>
    List<CardProperty> GetLightCardContainer(Light_SortOrder type)
    {
        if (lightCardContainer.ContainsKey(type))
            return lightCardContainer[type];

        return null;
    }

    List<CardProperty> GetDarkCardContainer(Dark_SortOrder type)
    {
        if (darkCardContainer.ContainsKey(type))
            return darkCardContainer[type];

        return null;
    }

    /// <summary>
    /// GetDifficultyMenu first sets every row to unselected, and then only the chosen row is marked
    /// as selected.
    /// </summary>
    void InitDefaultDifficultyMenu()
    {
        curDifficultyMenu = GetDifficultyMenu(DifficultyType.Middle);
        curDifficultyMenu.unselect.SetActive(false);
        curDifficultyMenu.select.SetActive(true);
    }

    void InitReturnDifficultyMenu()
    {
        curDifficultyMenu = GetDifficultyMenu((DifficultyType)MainSystem.trainingInfo.aiDifficulty);
        curDifficultyMenu.unselect.SetActive(false);
        curDifficultyMenu.select.SetActive(true);
    }

    /// <summary>
    /// The player's deck is a copy of the current deck. The opponent is a copy of the first other
    /// saved deck whose leader is on the other side, or a second copy of the current deck when no
    /// such deck exists.
    /// </summary>
    void InitDefaultDeckInfo()
    {
        myDeckInfo = MainSystem.user.GetCurrentDeckData().Clone();
        var deckList = MainSystem.user.DeckIdList;
        for (int i = 0; i < deckList.Count; i++)
        {
            if (MainSystem.user.CurrentDeckId != deckList[i])
            {
                var deckinfo = MainSystem.user.GetDeckInfo(deckList[i]);
                if (deckinfo != null && myDeckInfo.LeaderCardProp.FACTION != deckinfo.LeaderCardProp.FACTION)
                {
                    otherDeckInfo = deckinfo.Clone();
                    CheckIneffectiveCard();
                    return;
                }
            }
        }

        otherDeckInfo = MainSystem.user.GetCurrentDeckData().Clone();
        CheckIneffectiveCard();
    }

    /// <summary>
    /// Removes slots with card ID 0 from both decks. Matches are collected first and removed
    /// afterwards, so the list is not changed while its index loop runs.
    /// </summary>
    void CheckIneffectiveCard()
    {
        List<DeckData> remove = new List<DeckData>();
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            if (myDeckInfo[i].CardId == 0)
                remove.Add(myDeckInfo[i]);
        }

        for (int i = 0; i < remove.Count; i++)
        {
            myDeckInfo.Remove(remove[i]);
        }

        remove.Clear();

        for (int i = 0; i < otherDeckInfo.Count; i++)
        {
            if (otherDeckInfo[i].CardId == 0)
                remove.Add(otherDeckInfo[i]);
        }

        for (int i = 0; i < remove.Count; i++)
        {
            otherDeckInfo.Remove(remove[i]);
        }

        remove.Clear();
    }

    /// <summary>
    /// Copies are used, so edits here do not touch the saved training decks until SettingDeckInfo
    /// stores them again.
    /// </summary>
    void InitReturnDeckInfo()
    {
        myDeckInfo = MainSystem.trainingInfo.myDeckInfo.Clone();
        otherDeckInfo = MainSystem.trainingInfo.aiDeckInfo.Clone();
    }
    #endregion

    #region DeckLock
    /// <summary>
    /// Counts slots holding a card; the leader counts too, because its ID is non-zero.
    /// </summary>
    int GetSlotCount(bool isMyDeck)
    {
        int count = 0;
        if (isMyDeck)
        {
            for (int i = 0; i < myDeckInfo.Count; i++)
            {
                if (myDeckInfo[i].CardId != 0)
                    count++;
            }
            return count;
        }
        else
        {
            for (int i = 0; i < otherDeckInfo.Count; i++)
            {
                if (otherDeckInfo[i].CardId != 0)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// ClearCardLock must run first: the create methods use Dictionary.Add, which throws when the
    /// key is already present.
    /// </summary>
    void CreateCardLockItem()
    {
        ClearCardLock();
        CreateMyCardLock();
        CreateOtherCardLock();
    }

    /// <summary>
    /// Creates one hidden placeholder per missing slot, parented to the root until the deck redraw
    /// places them.
    /// </summary>
    void CreateMyCardLock()
    {
        int slotCount = GetSlotCount(true);

        if (slotCount < maxCardSlot)
        {
            int slotSaveCount = maxCardSlot - slotCount;
            // Grades step down by two per placeholder: with 5 filled slots, three placeholders get
            // grades 4, 2 and 0.
            int grade = 4;
            List<CardLockItem> list = new List<CardLockItem>();
            for (int i = 0; i < slotSaveCount; i++)
            {
                CardLockItem item = ResourceManager.Instantiate<CardLockItem>(cardLockPrefab);
                item.transform.parent = transform;
                item.UpdateUI(grade);
                item.SetGaugeActive(false);
                item.SetSlotActive(false);
                item.SetGlowEffectActive(false);
                item.gameObject.SetActive(false);
                grade -= 2;
                list.Add(item);
            }

            cardLockDic.Add(DeckType.MY_DECK, list);
        }
    }

    void CreateOtherCardLock()
    {
        int slotCount = GetSlotCount(false);

        if (slotCount < maxCardSlot)
        {
            int slotSaveCount = maxCardSlot - slotCount;
            int grade = 4;
            List<CardLockItem> list = new List<CardLockItem>();
            for (int i = 0; i < slotSaveCount; i++)
            {
                CardLockItem item = ResourceManager.Instantiate<CardLockItem>(cardLockPrefab);
                item.transform.parent = transform;
                item.UpdateUI(grade);
                item.SetGaugeActive(false);
                item.SetSlotActive(false);
                item.SetGlowEffectActive(false);
                item.gameObject.SetActive(false);
                grade -= 2;
                list.Add(item);
            }

            cardLockDic.Add(DeckType.OTHER_DECK, list);
        }
    }

    /// <summary>
    /// Each placeholder is reparented to the root before Destroy, so it leaves its grid at once
    /// instead of at the end of the frame.
    /// </summary>
    void ClearCardLock()
    {
        if (cardLockDic.Count <= 0)
            return;

        foreach (var pair in cardLockDic)
        {
            if (cardLockDic.ContainsKey(pair.Key))
            {
                List<CardLockItem> cardlocks = pair.Value;
                if (cardlocks.Count > 0)
                {
                    for (int i = cardlocks.Count - 1; i >= 0; i--)
                    {
                        cardlocks[i].transform.parent = transform;
                        Destroy(cardlocks[i].gameObject);
                    }
                }
            }
        }
        cardLockDic.Clear();
    }

    /// <summary>
    /// Null when the deck was full when the placeholders were created.
    /// </summary>
    List<CardLockItem> GetCardLockItemList(DeckType _type)
    {
        if (cardLockDic.ContainsKey(_type))
            return cardLockDic[_type];

        return null;
    }
    #endregion

    #region Packet


    /// <summary>
    /// Rebuilds the list after a filter change. Camera input is blocked until the rebuild finishes,
    /// and one frame is waited first. It passes _isRedraw false, so the scroll controller is
    /// cleared and reinitialised instead of redrawn.
    /// </summary>
    private IEnumerator ChangeListUIAsync()
    {
        using (var scope = DisableCameraEventScope.Lock())
        {
            yield return null;
            UpdateControlUI();
            yield return StartCoroutine(UpdateListUIAsync(true, true, false));
        }
    }


    /// <summary>
    /// The All check shows only when every flag is set; each other check follows its own bit.
    /// </summary>
    void UpdateControlUI()
    {
        checkImgAll.SetActive(cardListFilter == FilterEnum.ALL);
        checkImgGalacticEmpire.SetActive((cardListFilter & FilterEnum.GALACTIC_EMPIRE) != 0);
        checkImgCis.SetActive((cardListFilter & FilterEnum.CIS) != 0);
        checkImgRebelAlliance.SetActive((cardListFilter & FilterEnum.REBEL_ALLIANCE) != 0);
        checkImgGalacticRepublic.SetActive((cardListFilter & FilterEnum.GALACTIC_REPUBLIC) != 0);
        checkImgFirstOrder.SetActive((cardListFilter & FilterEnum.FIRST_ORDER) != 0);
        checkImgResistance.SetActive((cardListFilter & FilterEnum.RESISTANCE) != 0);
        checkImgLeader.SetActive((cardListFilter & FilterEnum.LEADER) != 0);
        checkImgUniqueSquad.SetActive((cardListFilter & FilterEnum.UNIQUESQUAD) != 0);
        checkImgSquad.SetActive((cardListFilter & FilterEnum.SQUAD) != 0);
        checkImgETC.SetActive((cardListFilter & FilterEnum.ETC) != 0);
    }
    #endregion

    #region Card Control
    /// <summary>
    /// Draws the player's deck. Cached items are detached, each deck entry is fetched or created
    /// and parented to the leader slot or the grid, and the lock placeholders are appended. The
    /// method yields once per card. From InitAsync that spreads the work over frames, while
    /// UpdateMyDeckUI drains it in one call.
    /// </summary>
    IEnumerator UpdateMyDeckUIAsync(bool _isNeedAnimation, bool _isInit)
    {
        // Detaches current items and clears the list, but leaves them in myCardDic for reuse.
        InitCardItem(myCardItemList);
        var lockList = GetCardLockItemList(DeckType.MY_DECK);
        if (lockList != null)
        {
            // Placeholders leave the grid before the cards are placed, so the grid never holds
            // stale placeholders while it repositions.
            for (int i = 0; i < lockList.Count; i++)
            {
                lockList[i].transform.parent = transform;
            }
        }

        int lockSlotID = 0;
        // create my deck card
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            DeckData data = myDeckInfo[i];
            CardItem item = GetDeckCard(data, true);
            myCardItemList.Add(item);

            // Every card here is stamped with the user's current deck ID; slot IDs come from the
            // deck data.
            item.DeckId = MainSystem.user.CurrentDeckId;
            item.SlotId = data.SlotId;
            lockSlotID = data.SlotId;
            item.name = string.Format("{0}", item.SlotId);

            Transform trans = item.IsLeader ? myDeckAreaLeader : myDeckAreaGrid.transform;
            // Reset position and scale only when the parent actually changes, so a card already in
            // place keeps its layout.
            if (item.transform.parent != trans)
            {
                item.transform.parent = trans;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(item.gameObject);
            }

            item.UpdateSelectUI(false);
            item.UpdateNotFoundUI(false, true);    // cards in the decklist aren't "notfound"
            item.UpdateAvailableUniqueUI(false);
            item.UpdateAvailableBaseEraUIProc(false);    // cards in the decklist shouldn't show non-starting squad faction tint
            item.UpdateRestrictUI(false);
            item.SetActive(true);
            if (_isNeedAnimation)
                item.PlayIntroTween();

            item.UpdateAvailableStartEraUIProc(false);

            // During init the grid repositions after each card, which lays them out as they appear
            // one by one.
            if (_isInit && !item.IsLeader)
                myDeckAreaGrid.Reposition();
            yield return null;
        }


        if (lockList != null)
        {
            // Placeholders are named with the numbers after the last slot ID, starting from the
            // end of the list. If the last slot ID is 5 and there are two placeholders, the second
            // becomes "6" and the first "7".
            for (int i = lockList.Count - 1; i >= 0; i--)
            {
                lockList[i].name = string.Format("{0}", ++lockSlotID);
                lockList[i].gameObject.SetActive(true);
                lockList[i].transform.parent = myDeckAreaGrid.transform;
                lockList[i].transform.localPosition = Vector3.zero;
                lockList[i].transform.localScale = Vector3.one;
            }
        }

        // One final reposition covers both cards and placeholders, and then the cost and faction
        // labels are refreshed.
        myDeckAreaGrid.Reposition();
        UpdateMyDeckCostUI();
        UpdateMyDeckFactionUI();
    }

    /// <summary>
    /// Detached items get DeckId and SlotId -1 and move under the root until they are placed again.
    /// </summary>
    void InitCardItem(List<CardItem> _list)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            CardItem item = _list[i];
            if (item == null) continue;

            item.DeckId = -1;
            item.SlotId = -1;
            item.transform.parent = transform;
        }
        _list.Clear();
    }

    CardListItem CreateListCard()
    {
        var result = ResourceManager.Instantiate<CardListItem>(cardSetPrefab);
        result.Init();
        for (int i = 0; i < result.Length; ++i)
        {
            CardItem item = result[i];
            item.OnClickEvent += OnCardClick;
            item.OnPressEvent += OnCardPress;
            item.OnLongPressEvent += OnCardLongPress;
        }
        return result;
    }

    /// <summary>
    /// Fills list entry _index. Card j of the entry shows sortByfactionList[_index * Length + j];
    /// with Length 2, entry 3 shows positions 6 and 7. Positions out of range or holding 0 are
    /// hidden.
    /// </summary>
    void UpdateListCard(int _index, CardListItem _list)
    {
        for (int j = 0; j < _list.Length; ++j)
        {
            CardItem item = _list[j];
            int _row = _index * _list.Length + j;

            if (_row < 0 || _row >= sortByfactionList.Length || sortByfactionList[_row] == 0)
            {
                item.SetActive(false);
                continue;
            }

            // List cards always show the maximum level for their grade and a count of 0, whatever
            // the player owns.
            var property = GameBridge.GetCardProperty(sortByfactionList[_row]);
            var data = MainSystem.user.GetCard((int)property.CARD_ID);
            var lv = GameBridge.Setting.GetMaximumLevel((CardGradeEnum)property.GRADE.Value);
            item.UpdateUI((int)property.CARD_ID, data, CardInfoEnum.PLAYERINFO_CARDINFO_MY);
            item.UpdateLevelUI(lv);
            item.UpdateCountUI(0);

            // Only cards that passed the filter are bound. The CardItem is stored back into
            // cardvisibleContainer so the drag restrict pass can reach it.
            if (cardvisibleContainer.ContainsKey(sortByfactionList[_row]))
            {
                var dragScroll = item.GetComponent<UIDragScrollView>();
                if (dragScroll != null)
                    dragScroll.scrollView = listAreaScroll;

                item.DeckId = -1;
                item.SlotId = -1;

                if (item.transform.parent != deckTopAreaGrid.transform)
                {
                    item.transform.localScale = Vector3.one;
                    NGUITools.MarkParentAsChanged(item.gameObject);
                }

                item.SetActive(true);
                // Cards inside one list entry are stacked 300 units apart vertically.
                item.transform.localPosition = new Vector3(0, -300 * j);
                item.UpdateRestrictUI(false);
                item.UpdateSelectUI(false);
                item.UpdateDragUI(false);
                item.UpdateNotFoundUI(false, false);

                // A unique card is available only when it is bound to one deck's leader and that
                // leader's CardItem is in that deck's cache. It is then highlighted, and every
                // other unique card is marked restricted.
                bool isAvailableUnique = false;
                if ((myDeckInfo.LeaderCardID == item.Bound) && item.IsUnique)
                    isAvailableUnique = myCardDic.ContainsKey(item.Bound);
                else if ((otherDeckInfo.LeaderCardID == item.Bound) && item.IsUnique)
                    isAvailableUnique = otherCardDic.ContainsKey(item.Bound);

                item.UpdateAvailableUniqueUI(isAvailableUnique);

                if (item.IsUnique)
                {
                    if (isAvailableUnique)
                        item.UpdateRestrictUI(false);
                    else
                        item.UpdateRestrictUI(true);
                }
                else
                    item.UpdateRestrictUI(false);

                cardvisibleContainer[sortByfactionList[_row]] = item;
            }
        }
    }

    /// <summary>
    /// Interleaves card IDs so the player's side fills the even positions and the opponent's side
    /// the odd ones. For example, 5 player-side cards and 3 opponent-side cards give an array of 2
    /// × max(5, 3) = 10, with the player's cards at 0, 2, 4, 6, 8, the opponent's at 1, 3, 5, and
    /// zeros left at 7 and 9.
    /// </summary>
    int[] SortByFaction(List<int> list)
    {
        int startIndex = 0;
        // Start index 0 goes to the player leader's side and 1 to the other side.
        int darkFaction = myDeckInfo.LeaderCardProp.FACTION == (int)TeamType.Dark ? 0 : 1;
        int lightFaction = myDeckInfo.LeaderCardProp.FACTION == (int)TeamType.Light ? 0 : 1;
        int length = list.Count - myDeckfactionLength;
        int[] sorted = new int[myDeckfactionLength < length ? length * 2 : myDeckfactionLength * 2];
        for (; startIndex < list.Count; ++startIndex)
        {
            var cardData = GameBridge.GetCardProperty(list[startIndex]);
            if (cardData != null)
            {
                if (cardData.FACTION == (int)TeamType.Dark)
                {
                    sorted[darkFaction] = list[startIndex];
                    darkFaction += 2;
                }
                else if (cardData.FACTION == (int)TeamType.Light)
                {
                    sorted[lightFaction] = list[startIndex];
                    lightFaction += 2;
                }
            }
        }

        return sorted;
    }

    /// <summary>
    /// Unlike InitCardItem, this destroys the items and removes them from the cache, so the next
    /// redraw creates fresh ones.
    /// </summary>
    void DestroyMyDeck()
    {
        for (int i = 0; i < myCardItemList.Count; i++)
        {
            CardItem item = myCardItemList[i];
            if (item == null) continue;

            if (myCardDic.ContainsKey(item.CardId))
                myCardDic.Remove(item.CardId);
            item.transform.parent = transform;
            Destroy(item.gameObject);
        }
        myCardItemList.Clear();
    }

    void DestroyOtherDeck()
    {
        for (int i = 0; i < otherCardItemList.Count; i++)
        {
            CardItem item = otherCardItemList[i];
            if (item == null) continue;

            if (otherCardDic.ContainsKey(item.CardId))
                otherCardDic.Remove(item.CardId);
            item.transform.parent = transform;
            Destroy(item.gameObject);
        }
        otherCardItemList.Clear();
    }

    /// <summary>
    /// Same steps as UpdateMyDeckUIAsync for the opponent deck, with otherDeckId as the stamped
    /// deck ID and the opponent grids and labels.
    /// </summary>
    IEnumerator UpdateOtherDeckUIAsync(bool _isNeedAnimation, bool _isInit)
    {
        InitCardItem(otherCardItemList);
        var lockList = GetCardLockItemList(DeckType.OTHER_DECK);
        if (lockList != null)
        {
            for (int i = 0; i < lockList.Count; i++)
            {
                lockList[i].transform.parent = transform;
            }
        }

        int lockSlotID = 0;

        for (int i = 0; i < otherDeckInfo.Count; i++)
        {
            DeckData data = otherDeckInfo[i];
            CardItem item = GetDeckCard(data, false);
            otherCardItemList.Add(item);

            item.DeckId = otherDeckId;
            item.SlotId = data.SlotId;
            lockSlotID = data.SlotId;
            item.name = string.Format("{0}", item.SlotId);

            Transform trans = item.IsLeader ? otherDeckAreaLeader : otherDeckAreaGrid.transform;
            if (item.transform.parent != trans)
            {
                item.transform.parent = trans;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(item.gameObject);
            }

            item.UpdateSelectUI(false);
            item.UpdateNotFoundUI(false, true);    // cards in the decklist aren't "notfound"
            item.UpdateAvailableUniqueUI(false);
            item.UpdateAvailableBaseEraUIProc(false);    // cards in the decklist shouldn't show non-starting squad faction tint
            item.UpdateRestrictUI(false);
            item.SetActive(true);
            if (_isNeedAnimation)
                item.PlayIntroTween();

            item.UpdateAvailableStartEraUIProc(false);

            if (_isInit && !item.IsLeader)
                otherDeckAreaGrid.Reposition();

            yield return null;
        }


        if (lockList != null)
        {
            for (int i = lockList.Count - 1; i >= 0; i--)
            {
                lockList[i].name = string.Format("{0}", ++lockSlotID);
                lockList[i].gameObject.SetActive(true);
                lockList[i].transform.parent = otherDeckAreaGrid.transform;
                lockList[i].transform.localPosition = Vector3.zero;
                lockList[i].transform.localScale = Vector3.one;
            }
        }

        otherDeckAreaGrid.Reposition();
        UpdateOtherDeckCostUI();
        UpdateOtherDeckFactionUI();
        yield return null;
    }

    /// <summary>
    /// Rebuilds the visible card set. The assigned unique categories are updated, the player's side
    /// categories are walked first in enum order and then the other side's, the IDs are
    /// interleaved, and the scroll controller is either redrawn or fully reinitialised. Cards
    /// replaced by the last swap are destroyed at the end.
    /// </summary>
    IEnumerator UpdateListUIAsync(bool _isNeedAnimation, bool _isInit, bool _isRedraw = false)
    {
        if (_isInit)
        {
            listAreaScroll.transform.localPosition = Vector3.zero;
            listAreaScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        }

        // Clearing here drops the old CardItem bindings, and UpdateListCard binds the new ones.
        cardvisibleContainer.Clear();

        UpdateUniqueForSort(myDeckInfo);
        UpdateUniqueForSort(otherDeckInfo);

        if (myDeckInfo.LeaderCardProp.FACTION == (int)TeamType.Dark)
        {
            for (int i = 0; i < (int)Dark_SortOrder.Max; i++)
            {
                var cardList = GetDarkCardContainer((Dark_SortOrder)i);
                SetVisibleListByFilter(cardList);
            }

            // Counted between the two passes, so it counts only the player's side cards that pass
            // the filter.
            myDeckfactionLength = cardvisibleContainer.Count;

            for (int i = 0; i < (int)Light_SortOrder.Max; i++)
            {
                var cardList = GetLightCardContainer((Light_SortOrder)i);
                SetVisibleListByFilter(cardList);
            }
        }
        else if (myDeckInfo.LeaderCardProp.FACTION == (int)TeamType.Light)
        {
            for (int i = 0; i < (int)Light_SortOrder.Max; i++)
            {
                var cardList = GetLightCardContainer((Light_SortOrder)i);
                SetVisibleListByFilter(cardList);
            }

            myDeckfactionLength = cardvisibleContainer.Count;

            for (int i = 0; i < (int)Dark_SortOrder.Max; i++)
            {
                var cardList = GetDarkCardContainer((Dark_SortOrder)i);
                SetVisibleListByFilter(cardList);
            }
        }

        // The IDs are taken in the dictionary's enumeration order, which is the input order for
        // SortByFaction.
        List<int> vvf = new List<int>();
        vvf.AddRange(cardvisibleContainer.Keys);
        sortByfactionList = SortByFaction(vvf);

        // A redraw keeps the scroll position; a full reinitialise clears the pool and sets a new
        // data count.
        if (_isRedraw)
        {
            listScrollCtrl.Redraw();
        }
        else
        {
            listScrollCtrl.Clear();
            listScrollCtrl.Initialize(deckTopAreaGrid.transform, listAreaScroll.panel, listAreaScroll, 0f);
            listScrollCtrl.SetDataCount(cardvisibleContainer.Count);
            listScrollCtrl.Update();
        }

        // Runs after the list rebuild, so the replaced cards' cached items are destroyed only
        // after nothing in the list or decks uses them.
        if (prevCardID != 0)
            RemoveChangedPrevCard(ref prevCardID);
        if (prevUniqueCardID != 0)
            RemoveChangedPrevCard(ref prevUniqueCardID);

        yield break;
    }

    /// <summary>
    /// Adds the IDs of the cards that pass the filter to cardvisibleContainer. A card is hidden if
    /// any rule matches, and a card already present is not added again.
    /// </summary>
    void SetVisibleListByFilter(List<CardProperty> _container)
    {
        if (_container == null)
            return;

        for (int i = 0; i < _container.Count; i++)
        {

            var cardProp = _container[i];

            if (IgnoreCardData(cardProp))
                continue;

            bool isVisible = true;

            // if only one era is toggled off
            if ((cardListFilter & FilterEnum.GALACTIC_EMPIRE) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Galactic_Empire)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.CIS) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Separatists)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.REBEL_ALLIANCE) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Rebel_Alliance)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.GALACTIC_REPUBLIC) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Galactic_Republic)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.FIRST_ORDER) == 0 && cardProp.ERA.Value == (int)CardEraEnum.First_Order)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.RESISTANCE) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Resistance)
                isVisible = false;

            // if all eras in a faction are toggled off
            else if ((cardListFilter & (FilterEnum.GALACTIC_EMPIRE | FilterEnum.CIS | FilterEnum.FIRST_ORDER)) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Dark_Side)
                isVisible = false;
            else if ((cardListFilter & (FilterEnum.REBEL_ALLIANCE | FilterEnum.GALACTIC_REPUBLIC | FilterEnum.RESISTANCE)) == 0 && cardProp.ERA.Value == (int)CardEraEnum.Light_Side)
                isVisible = false;

            // additional categories: leader, unique squad, squad and etc
            else if ((cardListFilter & FilterEnum.LEADER) == 0 && cardProp.IsLeader)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.UNIQUESQUAD) == 0 && cardProp.IsUnique)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.SQUAD) == 0 && cardProp.TYPE == (int)CardTypeEnum.CHARACTER)
                isVisible = false;
            else if ((cardListFilter & FilterEnum.ETC) == 0 && !cardProp.IsLeader && !cardProp.IsUnique && cardProp.TYPE != (int)CardTypeEnum.CHARACTER)
                isVisible = false;

            // The value stays null until a list entry shows this card.
            if (isVisible && !cardvisibleContainer.ContainsKey(cardProp.CARD_ID))
                cardvisibleContainer.Add(cardProp.CARD_ID, null);
        }
    }

    /// <summary>
    /// Returns a sort code: A for leaders, B for unique cards bound to either deck's leader, C, D
    /// and E for epic, rare and common, and F for anything else, including unbound unique cards.
    /// </summary>
    string GetCardSortCode(CardProperty _property)
    {
        if (_property.IsLeader)
            return "A";
        else if (_property.IsUnique)
        {
            if (GetUniqueCardID(myDeckInfo.LeaderCardID) == _property.CARD_ID || GetUniqueCardID(otherDeckInfo.LeaderCardID) == _property.CARD_ID)
                return "B";
        }
        else
        {
            if (_property.GRADE == (int)CardGradeEnum.EPIC)
                return "C";
            else if (_property.GRADE == (int)CardGradeEnum.RARE)
                return "D";
            else if (_property.GRADE == (int)CardGradeEnum.COMMON)
                return "E";
        }

        return "F";
    }

    /// <summary>
    /// Returns the cached CardItem for this card ID in the chosen deck, creating and wiring one on
    /// first use. It is refreshed each time with the maximum level for its grade.
    /// </summary>
    CardItem GetDeckCard(DeckData data, bool myDeck)
    {
        CardItem item = null;

        if (myDeck)
        {
            if (!myCardDic.TryGetValue(data.CardId, out item))
            {
                item = ResourceManager.Instantiate<CardItem>(cardPrefab);
                item.SetActive(false);
                item.transform.parent = transform;
                myCardDic[data.CardId] = item;
                item.OnClickEvent += OnCardClick;
                item.OnPressEvent += OnCardPress;
                item.OnLongPressEvent += OnCardLongPress;
            }
        }
        else
        {
            if (!otherCardDic.TryGetValue(data.CardId, out item))
            {
                item = ResourceManager.Instantiate<CardItem>(cardPrefab);
                item.SetActive(false);
                item.transform.parent = transform;
                otherCardDic[data.CardId] = item;
                item.OnClickEvent += OnCardClick;
                item.OnPressEvent += OnCardPress;
                item.OnLongPressEvent += OnCardLongPress;
            }
        }

        CardData cardData = MainSystem.user.GetCard(data.CardId);
        var cardProp = GameBridge.GetCardProperty(data.CardId);
        var lv = GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProp.GRADE.Value);
        item.UpdateUI(data.CardId, cardData, CardInfoEnum.PLAYERINFO_CARDINFO_MY);
        item.UpdateLevelUI(lv);
        item.UpdateCountUI(0);
        return item;
    }

    /// <summary>
    /// The popup mode is TRAINING plus "my" or "other" card info, depending on whether the card is
    /// in the user's inventory.
    /// </summary>
    void OnCardClick(CardItem _card)
    {
        CardInfoPopup _popup = CardInfoPopup.Show(_card, CardInfoEnum.TRAINING | (MainSystem.user.IsCardInInventory(_card.CardId) ? CardInfoEnum.PLAYERINFO_CARDINFO_MY : CardInfoEnum.PLAYERINFO_CARDINFO_OTHER));
        _popup.UpdateStatUI();
        MainSystem.alarm.Card.Clear(_card.CardId);
    }

    /// <summary>
    /// Restricted cards ignore presses. Otherwise the drag and release handlers are attached,
    /// removing them first so repeated presses never stack them. The highlight states are saved,
    /// and a looping 1.1× pulse starts.
    /// </summary>
    void OnCardPress(CardItem _card)
    {
        if (!_card.IsAreaRestrictToggle())
        {
            _card.OnDragEvent -= OnCardDrag;
            _card.OnDragEvent += OnCardDrag;

            _card.OnReleaseEvent -= OnCardRelease;
            _card.OnReleaseEvent += OnCardRelease;

            pressed = _card;
            isTempUnique = pressed.IsAreaAvailableUniqueToggle();
            isTempEra = pressed.IsAreaAvailableEraToggle();
            pressed.UpdateSelectUI(true);
            pressed.UpdateAvailableUniqueUI(false);
            pressed.UpdateAvailableBaseEraUIProc(false);
            pressed.UpdateAvailableStartEraUIProc(false);
            pressed.transform
                .DOScale(1.1f, 0.5f)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }

    void OnCardLongPress(CardItem _card)
    {

    }

    /// <summary>
    /// Once the threshold check passes, the card is picked up and then follows the touch in world
    /// space. Before that, a horizontal movement of more than 10 pixels stops the pulse, so a list
    /// scroll does not leave the card pulsing.
    /// </summary>
    void OnCardDrag(CardItem _card, Vector2 _delta)
    {
        if (dragging == null && CardDrag.IsDragThreshold_UpDown(dragThreshold_Ratio))
            SelectCard(_card);

        if (dragging != null)
        {
            dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        }
        else
        {
            if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10f)
                StopTouchTween(false);
        }
    }

    /// <summary>
    /// Always stops the pulse and detaches the per-press handlers. With no drag, it restores the
    /// saved unique highlight and redraws the card's deck when the era flag was set.
    /// </summary>
    void OnCardRelease(CardItem _card)
    {
        StopTouchTween(false);
        _card.OnDragEvent -= OnCardDrag;
        _card.OnReleaseEvent -= OnCardRelease;

        if (dragging == null)
        {
            _card.UpdateAvailableUniqueUI(isTempUnique);
            if (isTempEra)
            {
                if (myCardDic.ContainsKey(_card.CardId))
                    UpdateMyDeckUI(false);
                else if (otherCardDic.ContainsKey(_card.CardId))
                    UpdateOtherDeckUI(false);
            }
        }
        else
        {
            // With a drag, the drop target is the CardItem under the pointer. This works only
            // because SelectCard turned off the dragged card's collider.
            GameObject obj = UICamera.hoveredObject;
            CardItem src = null;
            CardItem dest = null;
            if (obj != null)
            {
                CardItem item = obj.GetComponent<CardItem>();
                if (item != null)
                {
                    DeckType type = GetCheckType(dragging, item);
                    switch (type)
                    {
                        case DeckType.MY_DECK:
                            // For the player's deck, the pair counts only when exactly one of the
                            // two cards is in a deck. src becomes the deck card and dest the
                            // incoming card.
                            if (item.IsInDeck && !dragging.IsInDeck)
                            {
                                src = item;
                                dest = dragging;
                            }
                            else if (!item.IsInDeck && dragging.IsInDeck)
                            {
                                src = dragging;
                                dest = item;
                            }
                            break;
                        case DeckType.OTHER_DECK:
                            // For the opponent deck, membership is decided by DeckId instead of
                            // IsInDeck.
                            if (item.DeckId == otherDeckId && dragging.DeckId != otherDeckId)
                            {
                                src = item;
                                dest = dragging;
                            }
                            else if (item.DeckId != otherDeckId && dragging.DeckId == otherDeckId)
                            {
                                src = dragging;
                                dest = item;
                            }
                            break;
                    }
                }
            }
            DeselectCard();
            // The locals are passed in swapped order, so UpdateChange receives the incoming card
            // as _src and the deck card being replaced as _dest. With no valid pair both are null
            // and the areas are just redrawn.
            UpdateChange(dest, src);
        }
    }

    /// <summary>
    /// Applies the swap only to the deck holding one of the cards, and only when the incoming card
    /// is not already in that deck. Every other outcome just redraws everything to clear drag
    /// states.
    /// </summary>
    void UpdateChange(CardItem _src, CardItem _dest)
    {
        if (IsCanChangedDeck(_src, _dest))
        {
            DeckType type = GetCheckType(_src, _dest);
            switch (type)
            {
                case DeckType.MY_DECK:
                    if (IsMyCard(_src))
                        UpdateMyDeckList(_src, _dest);
                    else
                        UpdateUI();
                    break;
                case DeckType.OTHER_DECK:
                    if (IsOtherCard(_src))
                        UpdateOtherDeckList(_src, _dest);
                    else
                        UpdateUI();
                    break;
                case DeckType.NONE:
                    UpdateUI();
                    break;
            }
        }
        else
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// A swap needs two different cards of the same kind, leader for leader and non-leader for
    /// non-leader, and neither card may be marked restricted.
    /// </summary>
    bool IsCanChangedDeck(CardItem _src, CardItem _dest)
    {
        if (_src == null || _dest == null) return false;
        if (_src.IsLeader != _dest.IsLeader) return false;
        if (_src.CardId == _dest.CardId) return false;
        if (_src.IsAreaRestrictToggle() || _dest.IsAreaRestrictToggle()) return false;
        return true;
    }

    /// <summary>
    /// Returns true when the card is not already in the player's deck, which is the condition for
    /// adding it there.
    /// </summary>
    bool IsMyCard(CardItem _src)
    {
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            if (myDeckInfo[i].CardId == _src.CardId)
                return false;
        }
        return true;
    }

    bool IsOtherCard(CardItem _src)
    {
        for (int i = 0; i < otherDeckInfo.Count; i++)
        {
            if (otherDeckInfo[i].CardId == _src.CardId)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The player's deck is checked first, so a card held in both decks counts as MY_DECK.
    /// </summary>
    DeckType GetCheckType(CardItem _src, CardItem _dest)
    {
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            if (myDeckInfo[i].CardId == _src.CardId)
                return DeckType.MY_DECK;
            else if (myDeckInfo[i].CardId == _dest.CardId)
                return DeckType.MY_DECK;
        }
        for (int i = 0; i < otherDeckInfo.Count; i++)
        {
            if (otherDeckInfo[i].CardId == _src.CardId)
                return DeckType.OTHER_DECK;
            else if (otherDeckInfo[i].CardId == _dest.CardId)
                return DeckType.OTHER_DECK;
        }
        return DeckType.NONE;
    }

    /// <summary>
    /// Stopping immediately snaps the card to scale 1 and clears pressed. Otherwise the card eases
    /// back over 0.25 seconds and pressed is kept.
    /// </summary>
    void StopTouchTween(bool _isImmediate)
    {
        if (pressed == null)
            return;

        pressed.UpdateSelectUI(false);
        pressed.transform.DOKill();
        if (_isImmediate)
        {
            pressed.transform.localScale = Vector3.one;
            pressed = null;
            return;
        }

        pressed.transform
            .DOScale(1f, 0.25f)
            .SetEase(Ease.Linear);
    }

    void UpdateMyDeckList(CardItem _src, CardItem _dest)
    {
        int[] deckList = GetUpdatedDeckList(myDeckInfo, _src, _dest);
        myDeckInfo.UpdateDeckList(deckList);
        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
        UpdateUI();
    }

    void UpdateOtherDeckList(CardItem _src, CardItem _dest)
    {
        int[] deckList = GetUpdatedDeckList(otherDeckInfo, _src, _dest);
        otherDeckInfo.UpdateDeckList(deckList);
        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
        UpdateUI();
    }

    /// <summary>
    /// Builds the new card-ID array. _src's card goes into the slot whose index equals
    /// _dest.SlotId, and the replaced ID is kept in prevCardID. When a leader with its unique card
    /// in the deck is replaced, that unique card is swapped for the new leader's unique card or for
    /// a general card from the new leader's era.
    /// </summary>
    int[] GetUpdatedDeckList(DeckInfo _deckInfo, CardItem _src, CardItem _dest)
    {
        int[] result = new int[_deckInfo.Count];
        int newUniqueCardID = 0;
        for (int i = 0; i < _deckInfo.Count; i++)
        {
            DeckData data = _deckInfo[i];
            if (i == _dest.SlotId)
            {
                result[i] = _src.CardId;
                prevCardID = data.CardId;
                // Only a leader whose unique card is present among the cached items takes part in
                // the unique replacement.
                if (GameBridge.GetCardProperty(prevCardID).IsLeader && IsHaveUniqueCard(prevCardID))
                {
                    prevUniqueCardID = GetUniqueCardID(prevCardID);
                    newUniqueCardID = GetUniqueCardID(_src.CardId);
                    // The new leader has no unique card, so a general card from its era takes the
                    // slot instead.
                    if (newUniqueCardID == 0)
                        newUniqueCardID = GetGeneralAnyOneCard(_src);
                }
            }
            else if (prevUniqueCardID != 0 && newUniqueCardID != 0)
            {
                // newUniqueCardID is still 0 until the destination slot is reached, so only slots
                // after it can be rewritten. For example, swapping the leader in slot 0 rewrites
                // the old unique card found in slot 4.
                if (data.CardId == prevUniqueCardID)
                    result[i] = newUniqueCardID;
                else
                    result[i] = data.CardId;
            }
            else
            {
                result[i] = data.CardId;
            }
        }
        return result;
    }

    /// <summary>
    /// Picks the first category that exists for the leader's era, trying epic, then rare, then
    /// common. It falls back to a lower grade only when a category has no key, not when it has no
    /// usable card. In that category it returns the first card on the leader's side that is neither
    /// a leader nor unique and is not cached in either deck, or 0 if there is none.
    /// </summary>
    int GetGeneralAnyOneCard(CardItem leaderCard)
    {
        List<CardProperty> list = null;
        CardEraEnum era = (CardEraEnum)leaderCard.EraId;
        switch (era)
        {
            case CardEraEnum.Galactic_Empire:
                list = GetDarkCardContainer(Dark_SortOrder.Galactic_Empire_Epic);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.Galactic_Empire_Rare);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.Galactic_Empire_Common);
                break;
            case CardEraEnum.Separatists:
                list = GetDarkCardContainer(Dark_SortOrder.CIS_Epic);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.CIS_Rare);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.CIS_Common);
                break;
            case CardEraEnum.First_Order:
                list = GetDarkCardContainer(Dark_SortOrder.First_Order_Epic);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.First_Order_Rare);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.First_Order_Common);
                break;
            case CardEraEnum.Rebel_Alliance:
                list = GetLightCardContainer(Light_SortOrder.Rebel_Alliance_Epic);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Rebel_Alliance_Rare);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Rebel_Alliance_Common);
                break;
            case CardEraEnum.Galactic_Republic:
                list = GetLightCardContainer(Light_SortOrder.Galactic_Republic_Epic);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Galactic_Republic_Rare);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Galactic_Republic_Common);
                break;
            case CardEraEnum.Resistance:
                list = GetLightCardContainer(Light_SortOrder.Resistance_Epic);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Resistance_Rare);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Resistance_Common);
                break;
            case CardEraEnum.Dark_Side:
                list = GetDarkCardContainer(Dark_SortOrder.Etc_Epic);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.Etc_Rare);
                if (list == null)
                    list = GetDarkCardContainer(Dark_SortOrder.Etc_Common);
                break;
            case CardEraEnum.Light_Side:
                list = GetLightCardContainer(Light_SortOrder.Etc_Epic);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Etc_Rare);
                if (list == null)
                    list = GetLightCardContainer(Light_SortOrder.Etc_Common);
                break;
        }

        if (list == null)
            return 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (leaderCard.FactionId == list[i].FACTION.Value && !list[i].IsLeader && !list[i].IsUnique
                && !myCardDic.ContainsKey(list[i].CARD_ID.Value) && !otherCardDic.ContainsKey(list[i].CARD_ID.Value))
                return list[i].CARD_ID.Value;
        }

        return 0;
    }

    /// <summary>
    /// True when a cached item in the deck holding this leader has a Bound value equal to the
    /// leader's ID.
    /// </summary>
    bool IsHaveUniqueCard(int leaderCard)
    {
        if (myCardDic.ContainsKey(leaderCard))
        {
            foreach (var pair in myCardDic)
            {
                if (pair.Value.Bound == myCardDic[leaderCard].CardId)
                    return true;
            }
        }
        else if (otherCardDic.ContainsKey(leaderCard))
        {
            foreach (var pair in otherCardDic)
            {
                if (pair.Value.Bound == otherCardDic[leaderCard].CardId)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first unique card whose BOUND equals the leader's CARD_ID, or 0 if no unique
    /// card is bound to it.
    /// </summary>
    int GetUniqueCardID(int leaderCard)
    {
        var leaderProp = GameBridge.GetCardProperty(leaderCard);
        for (int i = 0; i < uniqueCardList.Count; i++)
        {
            if (leaderProp.CARD_ID.Value == uniqueCardList[i].BOUND.Value)
                return uniqueCardList[i].CARD_ID.Value;
        }

        return 0;
    }

    /// <summary>
    /// Destroys the cached item for the card and resets the referenced ID to zero, first checking
    /// the player's cache and then the opponent's.
    /// </summary>
    void RemoveChangedPrevCard(ref int cardID)
    {
        if (myCardDic.ContainsKey(cardID))
        {
            Destroy(myCardDic[cardID].gameObject);
            myCardDic.Remove(cardID);
            cardID = 0;
        }

        if (otherCardDic.ContainsKey(cardID))
        {
            Destroy(otherCardDic[cardID].gameObject);
            otherCardDic.Remove(cardID);
            cardID = 0;
        }
    }

    /// <summary>
    /// Undoes SelectCard: clipping and the collider are turned back on, the card returns to its old
    /// parent, and the list can scroll again.
    /// </summary>
    void DeselectCard()
    {
        CustomClippingChild.SetEnable(dragging, true);
        dragging.GetComponent<Collider2D>().enabled = true;
        dragging.transform.parent = draggingParent;
        dragging = null;
        listAreaScroll.enabled = true;
    }

    /// <summary>
    /// Starts a drag. The list scroll is disabled, the pulse is stopped immediately, and the card
    /// moves under dragPanel. Its collider is turned off so hit tests see the card underneath.
    /// Every card that cannot take part in the swap is then marked restricted.
    /// </summary>
    void SelectCard(CardItem _select)
    {
        listAreaScroll.enabled = false;
        StopTouchTween(true);
        draggingParent = _select.transform.parent;
        dragging = _select;
        dragging.UpdateDragUI(true);
        dragging.transform.parent = dragPanel.transform;
        dragging.GetComponent<Collider2D>().enabled = false;
        // pressed is set to the dragged card, so StopTouchTween on release eases it back to scale
        // 1.
        pressed = dragging;
        pressed.transform
            .DOScale(1f, 0.1f)
            .SetEase(Ease.Linear);
        CustomClippingChild.SetEnable(dragging, false);
        NGUITools.MarkParentAsChanged(dragging.gameObject);
        UpdateRestrictMyDeckUI();
        UpdateRestrictOtherDeckUI();
        UpdateRestrictListDeckUI();
    }

    /// <summary>
    /// A card dragged out of the player's deck does not mark that deck's own cards.
    /// </summary>
    void UpdateRestrictMyDeckUI()
    {
        if (dragging.IsInDeck)
            return;

        for (int i = 0; i < myCardItemList.Count; i++)
        {
            CardItem item = myCardItemList[i];
            if (item == null) continue;

            item.UpdateRestrictUI(IsRestrict(dragging, item));
        }
    }

    void UpdateRestrictOtherDeckUI()
    {
        if (dragging.DeckId == otherDeckId)
            return;

        for (int i = 0; i < otherCardItemList.Count; i++)
        {
            CardItem item = otherCardItemList[i];
            if (item == null) continue;

            item.UpdateRestrictUI(IsRestrict(dragging, item));
        }
    }

    /// <summary>
    /// The values are copied to a list; entries not yet bound to a list item are null and skipped.
    /// </summary>
    void UpdateRestrictListDeckUI()
    {
        List<CardItem> list = new List<CardItem>();
        list.AddRange(cardvisibleContainer.Values);
        for (int i = 0; i < list.Count; i++)
        {
            CardItem item = list[i];
            if (item == null) continue;

            item.UpdateRestrictUI(IsRestrict(dragging, item));
        }
    }

    /// <summary>
    /// A target is restricted when it differs from the dragged card in leader status or side, is
    /// already marked restricted, or is a different unique card. Two unique cards count as
    /// swappable only when they are the same card.
    /// </summary>
    bool IsRestrict(CardItem _dragging, CardItem _deck)
    {
        if (_dragging.IsLeader != _deck.IsLeader) return true;
        if (_dragging.FactionId != _deck.FactionId) return true;
        if (_deck.IsAreaRestrictToggle()) return true;
        if (_dragging.IsUnique && _deck.IsUnique && _dragging.CardId != _deck.CardId) return true;
        return false;
    }
    #endregion

    #region Button Click
    /// <summary>
    /// Sets every row to unselected and returns the row matching the type. If no row matches, it
    /// returns a default struct whose GameObjects are null.
    /// </summary>
    Difficulty GetDifficultyMenu(DifficultyType type)
    {
        Difficulty returnMenu = new Difficulty();
        for (int i = 0; i < difficultyMenu.Length; i++)
        {
            // initialize all
            difficultyMenu[i].unselect.SetActive(true);
            difficultyMenu[i].select.SetActive(false);

            if (difficultyMenu[i].difficultyType == type)
                returnMenu = difficultyMenu[i];
        }

        return returnMenu;
    }

    /// <summary>
    /// If all categories are shown, all of them are hidden; any other state selects all of them.
    /// </summary>
    public void OnClick_All()
    {
        cardListFilter = cardListFilter == FilterEnum.ALL ? FilterEnum.NONE : FilterEnum.ALL;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_GalacticEmpire()
    {
        // XOR flips only this bit: with the filter at ALL (1023), clearing GALACTIC_EMPIRE (1)
        // leaves 1022.
        cardListFilter ^= FilterEnum.GALACTIC_EMPIRE;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_CIS()
    {
        cardListFilter ^= FilterEnum.CIS;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_RebelAlliance()
    {
        cardListFilter ^= FilterEnum.REBEL_ALLIANCE;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_GalacticRepublic()
    {
        cardListFilter ^= FilterEnum.GALACTIC_REPUBLIC;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_First_Order()
    {
        cardListFilter ^= FilterEnum.FIRST_ORDER;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_Resistance()
    {
        cardListFilter ^= FilterEnum.RESISTANCE;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_Leader()
    {
        cardListFilter ^= FilterEnum.LEADER;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_UniqueSquad()
    {
        cardListFilter ^= FilterEnum.UNIQUESQUAD;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_Squad()
    {
        cardListFilter ^= FilterEnum.SQUAD;
        StartCoroutine(ChangeListUIAsync());
    }

    public void OnClick_ETC()
    {
        cardListFilter ^= FilterEnum.ETC;
        StartCoroutine(ChangeListUIAsync());
    }

    /// <summary>
    /// Needs the editor to be initialised and no loading screen visible. A ranked-bot pick, or a
    /// difficulty above Low, starts a team-play practice when that is on; every other case loads
    /// the local training scene.
    /// </summary>
    public void OnClick_Training()
    {
        if (BackButtonScope.Use && !Loading.IsVisibleCachedGameObject)
        {
            // The ranked practice uses the user's saved current deck ID, not the decks edited on
            // this screen.
            if (rankedBot && TeamPlay.PracticeOn)
            {
                TeamPlay.StartPractice("ranked", null, null, MainSystem.user.CurrentDeckId,
                    Port.TrainingBattlefieldSelector.Stage(0));
            }
            else if (curDifficultyMenu.difficultyType != DifficultyType.Low && TeamPlay.PracticeOn)
            {
                // The decks and difficulty are saved first, so returning to the editor restores
                // them through InitReturnDeckInfo.
                MainSystem.trainingInfo.SettingDeckInfo(myDeckInfo, otherDeckInfo);
                MainSystem.trainingInfo.aiDifficulty = (int)curDifficultyMenu.difficultyType;
                string practiceType = curDifficultyMenu.difficultyType == DifficultyType.High ? "hard" : "medium";
                TeamPlay.StartPractice(practiceType, PracticeDeck(myDeckInfo), PracticeDeck(otherDeckInfo),
                    0, Port.TrainingBattlefieldSelector.Stage(0));
            }
            else
            {
                MainSystem.RunSystemCoroutine(NextLoadLevelTraining());
            }
        }
    }

    /// <summary>
    /// Builds a comma-separated ID list with the leader first, skipping empty slots and repeated
    /// IDs. For example, leader 1001 with slots 1001, 1010, 0, 1010 and 1020 gives
    /// "1001,1010,1020".
    /// </summary>
    static string PracticeDeck(DeckInfo _deck)
    {
        List<string> _cards = new List<string>();
        _cards.Add(_deck.LeaderCardID.ToString());
        for (int i = 0; i < _deck.Count; ++i)
        {
            string _card = _deck[i].CardId.ToString();
            if (_deck[i].CardId != 0 && !_cards.Contains(_card))
                _cards.Add(_card);
        }
        return string.Join(",", _cards.ToArray());
    }

    /// <summary>
    /// Swaps the two decks through a temporary copy, debounced to once every half second. The
    /// cached items of both decks are destroyed, because the caches are keyed per deck. The
    /// placeholders are rebuilt to match the new card counts, and every area is redrawn with
    /// animation.
    /// </summary>
    public void OnClick_SwitchDeck()
    {
        if (BackButtonScope.Use && !Loading.IsVisibleCachedGameObject
            && Time.time - lastSwitchTime >= 0.5f)
        {
            lastSwitchTime = Time.time;
            List<DeckData> temp = new List<DeckData>();
            for (int i = 0; i < myDeckInfo.Count; i++)
            {
                DeckData data = new DeckData(myDeckInfo[i]);
                temp.Add(data);
            }
            myDeckInfo.Clear();
            for (int i = 0; i < otherDeckInfo.Count; i++)
            {
                DeckData data = new DeckData(otherDeckInfo[i]);
                myDeckInfo.Add(data);
            }
            otherDeckInfo.Clear();
            for (int i = 0; i < temp.Count; i++)
            {
                DeckData data = new DeckData(temp[i]);
                otherDeckInfo.Add(data);
            }

            DestroyMyDeck();
            DestroyOtherDeck();
            CreateCardLockItem();
            UpdateUI(true);
        }
    }

    /// <summary>
    /// The menu shows or hides only while the screen accepts input.
    /// </summary>
    public void OnClick_SortMenu()
    {
        if (BackButtonScope.Use && !Loading.IsVisibleCachedGameObject)
        {
            if (sortMenuRoot.activeSelf)
                sortMenuRoot.SetActive(false);
            else
                sortMenuRoot.SetActive(true);
        }
    }

    /// <summary>
    /// Any stock difficulty pick turns the ranked-bot row off first, so only one row looks
    /// selected.
    /// </summary>
    public void OnClick_High()
    {
        SelectRankedBot(false);
        curDifficultyMenu = GetDifficultyMenu(DifficultyType.High);
        curDifficultyMenu.unselect.SetActive(false);
        curDifficultyMenu.select.SetActive(true);
    }

    public void OnClick_Midddle()
    {
        SelectRankedBot(false);
        curDifficultyMenu = GetDifficultyMenu(DifficultyType.Middle);
        curDifficultyMenu.unselect.SetActive(false);
        curDifficultyMenu.select.SetActive(true);
    }

    public void OnClick_Low()
    {
        SelectRankedBot(false);
        curDifficultyMenu = GetDifficultyMenu(DifficultyType.Low);
        curDifficultyMenu.unselect.SetActive(false);
        curDifficultyMenu.select.SetActive(true);
    }

    // ------------------------------------------------------------------
    // Ranked bot: clones the Hard difficulty toggle as an extra row whose pick
    // starts a ranked-style practice match.
    private Difficulty rankedMenu;
    /// <summary>
    /// True only while the ranked-bot row exists and is selected; OnClick_Training checks it first.
    /// </summary>
    private bool rankedBot;

    /// <summary>
    /// Copies the High difficulty row as a new button one row-step beyond it, replaces its click
    /// handler and text, and stores its select and unselect children in rankedMenu. It returns
    /// early, or destroys the copy, when the template pieces are missing.
    /// </summary>
    private void AddRankedBotButton()
    {
        // Nothing is added unless team-play practice is on.
        if (!TeamPlay.PracticeOn || difficultyMenu == null) return;

        // Template = the Hard toggle.
        Difficulty hard = new Difficulty();
        for (int i = 0; i < difficultyMenu.Length; i++)
            if (difficultyMenu[i].difficultyType == DifficultyType.High) hard = difficultyMenu[i];
        // The template row is the parent of the High row's select object.
        if (hard.select == null || hard.unselect == null || hard.select.transform.parent == null)
            return;

        Transform original = hard.select.transform.parent;

        // Mirror the difficulty row's spacing: one step further along the row (away from Middle).
        Transform middle = null;
        for (int i = 0; i < difficultyMenu.Length; i++)
            if (difficultyMenu[i].difficultyType == DifficultyType.Middle && difficultyMenu[i].select != null)
                middle = difficultyMenu[i].select.transform.parent;
        // The step is the x distance from High to Middle, and the copy is placed one step further
        // on the other side. For example, Middle at x 0 and High at x 160 give a step of −160, so
        // the copy goes to x 320.
        float step = middle != null
            ? middle.localPosition.x - original.localPosition.x
            : 160f;   // fallback spacing

        Transform rowParent = original.parent;

        // Clone into the row's parent (or the row itself when it has none).
        GameObject clone = Instantiate(original.gameObject, rowParent.parent != null ? rowParent.parent : rowParent);
        clone.name = "RankedBot";
        clone.AddComponent<TrainingEnergyLayout>().Initialize(clone.transform, myCostLabel, otherCostLabel);
        // Convert the template's row-local position and scale into the clone's parent space.
        clone.transform.localPosition = rowParent.parent != null
            ? rowParent.localPosition + Vector3.Scale(rowParent.localScale, original.localPosition - new Vector3(step, 0, 0))
            : original.localPosition - new Vector3(step, 0f, 0f);
        // When the copy goes into the grandparent, the row parent's scale is applied to both
        // position and scale, so it lines up with the original row. Rotation is not accounted for.
        clone.transform.localScale = rowParent.parent != null
            ? Vector3.Scale(rowParent.localScale, original.localScale)
            : original.localScale;
        NGUITools.MarkParentAsChanged(clone);

        // Clearing onClick removes the handler inherited from the High row, so a click only runs
        // OnClick_RankedBot.
        UIButton btn = clone.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.onClick.Clear();                  // drop the inherited select/unselect handler
            EventDelegate.Add(btn.onClick, OnClick_RankedBot);
        }

        // Disable the inherited localization; the labels get their own text.
        foreach (UILocalizeEx loc in clone.GetComponentsInChildren<UILocalizeEx>(true))
        {
            loc.enabled = false;
            Destroy(loc);
        }
        foreach (UILabel label in clone.GetComponentsInChildren<UILabel>(true))
            label.text = TeamPlay.Text("TEAMPLAY_PRACTICE_RANKED", "Ranked Bot");

        // Find the clone's select/unselect pair by name.
        Transform cSel = clone.transform.Find(hard.select.name);
        // Transform.Find with a plain name searches direct children, which is where the template's
        // select and unselect objects sit.
        Transform cUnsel = clone.transform.Find(hard.unselect.name);
        if (cSel == null || cUnsel == null) { Destroy(clone); return; }

        // The row is tagged High, but the launch path branches on rankedBot, not on this type.
        rankedMenu.difficultyType = DifficultyType.High;
        rankedMenu.select = cSel.gameObject;
        rankedMenu.unselect = cUnsel.gameObject;

        SelectRankedBot(false);                   // Middle stays the default
    }

    /// <summary>
    /// Marks every stock row as unselected and selects the ranked row, but leaves curDifficultyMenu
    /// as it was.
    /// </summary>
    public void OnClick_RankedBot()
    {
        if (rankedMenu.select == null) return;

        // A pick deselects the stock difficulty row...
        for (int i = 0; i < difficultyMenu.Length; i++)
        {
            difficultyMenu[i].unselect.SetActive(true);
            difficultyMenu[i].select.SetActive(false);
        }

        // ...and selects the ranked bot.
        SelectRankedBot(true);
        TeamPlay.Toast("TEAMPLAY_PRACTICE_RANKED_INFO",
            "Ranked Bot: your ranked deck against the bot Ranked would match you with, Ranked rules, nothing at stake.");
    }

    /// <summary>Toggle the ranked-bot row. Called when the button is built, from OnClick_RankedBot
    /// and from the difficulty setters.</summary>
    private void SelectRankedBot(bool _on)
    {
        // Turning it on has no effect while the row is missing, because rankedBot stays false
        // then.
        rankedBot = _on && rankedMenu.select != null;
        if (rankedMenu.select != null)
        {
            rankedMenu.select.SetActive(_on);
            rankedMenu.unselect.SetActive(!_on);
        }
    }

    /// <summary>
    /// Redraws both decks and the list within the current call; the list is redrawn in place rather
    /// than rebuilt.
    /// </summary>
    private void UpdateUI(bool _isNeedAnimation = false)
    {
        UpdateMyDeckUI(_isNeedAnimation);
        UpdateOtherDeckUI(_isNeedAnimation);
        UpdateListUI(_isNeedAnimation);
    }

    /// <summary>
    /// Draining the coroutine by hand runs every step at once. This works because the deck and list
    /// coroutines only yield null and start no nested coroutines.
    /// </summary>
    private void UpdateMyDeckUI(bool _isNeedAnimation)
    {
        IEnumerator enumerator = UpdateMyDeckUIAsync(_isNeedAnimation, false);
        while (enumerator.MoveNext()) { }
    }

    private void UpdateOtherDeckUI(bool _isNeedAnimation)
    {
        IEnumerator enumerator = UpdateOtherDeckUIAsync(_isNeedAnimation, false);
        while (enumerator.MoveNext()) { }
    }

    private void UpdateListUI(bool _isNeedAnimation)
    {
        IEnumerator enumerator = UpdateListUIAsync(_isNeedAnimation, false, true);
        while (enumerator.MoveNext()) { }
    }

    /// <summary>
    /// Shared by Awake, which hooks the create and update callbacks, and by UpdateListUIAsync,
    /// which initialises or redraws it.
    /// </summary>
    private ScrollController<CardListItem> listScrollCtrl = new ScrollController<CardListItem>();
    #endregion

    /// <summary>
    /// Clears the saved training state and blocks camera input and the back button. The camera
    /// scope is disposed in the level-change callback, once the lobby has loaded.
    /// </summary>
    public IEnumerator NextLoadTrainingModeLobby()
    {
        MainSystem.trainingInfo.Clear();

        IDisposable disableCameraEventScope = null;
        disableCameraEventScope = DisableCameraEventScope.Lock();
        BackButtonScope.Use = false;
        yield return Loading.FadeInTransition(0f, 0.5f);
        yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.TrainingModeLobby, null, () =>
        {
            disableCameraEventScope.Dispose();
        }));
    }

    /// <summary>
    /// Starts a Low-difficulty training match without this editor. It uses the current deck against
    /// the first saved deck whose leader is on the other side, or against a copy of itself.
    /// canEnterTraining can cancel the start after the fade-in, and onTrainingLoaded always
    /// receives the Training screen, or null if none was reached.
    /// </summary>
    public static IEnumerator LoadCustomHudEasyTraining(Func<bool> canEnterTraining, Action<Training> onTrainingLoaded)
    {
        DeckInfo myDeckInfo = MainSystem.user.GetCurrentDeckData().Clone();
        DeckInfo otherDeckInfo = myDeckInfo.Clone();

        foreach (int id in MainSystem.user.DeckIdList)
        {
            DeckInfo info = MainSystem.user.GetDeckInfo(id);
            if (info != null && info.LeaderCardProp.FACTION != myDeckInfo.LeaderCardProp.FACTION)
            {
                otherDeckInfo = info.Clone();
                break;
            }
        }

        // Empty slots are removed from both decks, matching CheckIneffectiveCard.
        foreach (DeckInfo info in new[] { myDeckInfo, otherDeckInfo })
        {
            List<DeckData> remove = new List<DeckData>();
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].CardId == 0)
                    remove.Add(info[i]);
            }
            foreach (DeckData data in remove)
                info.Remove(data);
        }

        using (var cameraEventScope = DisableCameraEventScope.Lock())
        {
            SceneUIRoot origin = MainSystem.ui.current;
            Training training = null;
            PlayerData _data = null;
            try
            {
                using (var _backButtonScope = BackButtonScope.Lock())
                {
                    yield return Loading.FadeInTransition(0f, 0.5f, true);
                    // Cancelled: the fade is reversed only when the starting screen is still the
                    // current one, so the fade never covers a screen opened in the meantime.
                    if (!canEnterTraining())
                    {
                        if (origin != null && MainSystem.ui.current == origin)
                            yield return Loading.FadeOutTransition(0f, 0.5f);
                        yield break;
                    }
                }

                // From here on the back button stays disabled for the match.
                BackButtonScope.Use = false;
                MainSystem.level.SetMode(BattleEnum.Off_Training);
                MainSystem.ClearMatchUser();
                MainSystem.trainingInfo.SettingDeckInfo(myDeckInfo, otherDeckInfo);
                _data = AddTrainingPlayer(myDeckInfo);
                AddTrainingAi(_data, myDeckInfo, otherDeckInfo, DifficultyType.Low);
                UnitManager.ChooseTeam(_data.team, TeamType.Unknown);

                // Map 7 stays in use only when the battlefield selector returns −1.
                int mapId = 7;
                int stageId;
                int innerIndex;
                int currentStageId = GameBridge.FindStageId(BattleEnum.Off_Training, TimerManager.currServerTime, out innerIndex);
                stageId = Port.TrainingBattlefieldSelector.Stage(currentStageId);
                if (stageId != -1)
                    mapId = GameBridge.GetStageList(stageId).RESOURCE_LEVEL;

                MainSystem.level.SetId(mapId);
                MainSystem.level.SetStageId(stageId);
                BundleManager.UnloadBundle();
                MainSystem.level.LoadLevel(
                    MainSystem.level.stageId,
                    MainSystem.level.id);

                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Training, () =>
                {
                    MainSystem.ui.main.Model.Hide();
                    MainSystem.ui.main.UnloadMenu();
                }, () =>
                {
                    training = MainSystem.ui.current as Training;
                }));
            }
            finally
            {
                // Runs in finally, so the callback also fires on cancellation or an exception,
                // with training still null.
                onTrainingLoaded(training);
            }

            // Map loading continues only while the Training screen that was loaded is still the
            // current one.
            if (training == null || MainSystem.ui.current != training)
                yield break;

            MainSystem.StartCharacterLoading();
            string mapPrefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, _data.team);
            yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(mapPrefabName, () => training != null && MainSystem.ui.current == training));
            if (training != null && MainSystem.ui.current == training)
                MainSystem.ShowBackground(false);
        }
    }

    /// <summary>
    /// Local launch from the editor: the edited decks are saved, the player and the AI at the
    /// chosen difficulty are registered, the stage and map are chosen, and the Training scene and
    /// map prefab are loaded while camera input is blocked.
    /// </summary>
    IEnumerator NextLoadLevelTraining()
    {
        using (var cameraEventScope = DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;
            MainSystem.level.SetMode(BattleEnum.Off_Training);
            MainSystem.ClearMatchUser();
            yield return Loading.FadeInTransition(0f, 0.5f, true);
            MainSystem.trainingInfo.SettingDeckInfo(myDeckInfo, otherDeckInfo);
            PlayerData _data = AddPlayer();
            AddAiOppenent(_data);
            UnitManager.ChooseTeam(_data.team, TeamType.Unknown);

            int mapId = 7;
            int stageId;
            int innerIndex;
            int currentStageId = GameBridge.FindStageId(BattleEnum.Off_Training, TimerManager.currServerTime, out innerIndex);
            stageId = Port.TrainingBattlefieldSelector.Stage(currentStageId);
            // Without a selected stage, map 7 is used.
            if (stageId == -1)
            {
                mapId = 7;
                innerIndex = 8;
            }
            else
            {
                mapId = GameBridge.GetStageList(stageId).RESOURCE_LEVEL;
            }

            MainSystem.level.SetId(mapId);
            MainSystem.level.SetStageId(stageId);
            BundleManager.UnloadBundle();
            MainSystem.level.LoadLevel(
                MainSystem.level.stageId,
                MainSystem.level.id);

            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Training, () =>
            {
                MainSystem.ui.main.Model.Hide();
                MainSystem.ui.main.UnloadMenu();
            }));

            MainSystem.StartCharacterLoading();
            string mapPrefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, _data.team);
            yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(mapPrefabName));
            MainSystem.ShowBackground(false);
        }
    }

    private PlayerData AddPlayer()
    {
        return AddTrainingPlayer(myDeckInfo);
    }

    /// <summary>
    /// Registers the player for the match from the leader of the given deck, and adds a match-user
    /// entry with the deck only when none exists yet for this usn.
    /// </summary>
    private static PlayerData AddTrainingPlayer(DeckInfo myDeckInfo)
    {
        PlayerData playerData = new PlayerData();
        playerData.usn = MainSystem.usn;

        int playerLeaderCardID = myDeckInfo.LeaderCardID;

        var enemyCardData = MainSystem.user.GetCard(playerLeaderCardID);
        // The team is the leader ID divided by 1000 using integer division, so an ID of 2015 gives
        // team value 2.
        playerData.team = (TeamType)(playerLeaderCardID / 1000);
        var cardProp = GameBridge.GetCardProperty(playerLeaderCardID);
        var lv = GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProp.GRADE.Value);

        // Hero IDs are the card ID times 100 plus a level. Card 1234 at maximum level 10 gives
        // 123410, and the deck entries below use the same encoding.
        playerData.SetHeroID(playerLeaderCardID * 100 + lv);
        playerData.slotIndex = 0;
        playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
        playerData.isEscaped = false;
        playerData.nickname = MainSystem.user.Nick;
        playerData.accountLevel = GameBridge.Setting.FRIENDLY_BATTLE_PLAYER_LV;

        UnitManager.AddPlayerData(playerData);

        {
            MatchUserData? userData;
            bool exists = MainSystem.GetMatchUserData(playerData.usn, out userData);
            if (exists == false)
            {
                PktMatchUserSimpleInfo info = new PktMatchUserSimpleInfo();
                var enemyCardProp = myDeckInfo.LeaderCardProp;
                info.usn = playerData.usn;
                info.leaderCardId = playerLeaderCardID * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)enemyCardProp.GRADE.Value);
                info.foilID = (enemyCardData != null) ? enemyCardData.GetFoilId() : 0;
                info.nick = playerData.nickname;
                info.faction = (int)playerData.team;
                info.tierCode = 0;
                info.clanNo = 0;
                info.clanMemberGrade = 0;

                for (int i = 0; i < myDeckInfo.Count; i++)
                {
                    var prop = GameBridge.GetCardProperty(myDeckInfo[i].CardId);
                    int cardId = myDeckInfo[i].CardId * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)prop.GRADE.Value);
                    info.deckinfo.Add(cardId);
                }
                info.clanName = MainSystem.user.ClanName;
                MainSystem.AddMatchUser(new MatchUserData(info));
            }
        }

        return playerData;
    }

    private void AddAiOppenent(PlayerData data)
    {
        AddTrainingAi(data, myDeckInfo, otherDeckInfo, curDifficultyMenu.difficultyType);
    }

    /// <summary>
    /// Registers the AI opponent with the opponent deck's leader and cards. Its AI info is looked
    /// up at High when team-play practice is on and at the given difficulty otherwise. The given
    /// difficulty and the AI key are stored in trainingInfo.
    /// </summary>
    private static void AddTrainingAi(PlayerData _data, DeckInfo myDeckInfo, DeckInfo otherDeckInfo, DifficultyType difficulty)
    {
        PlayerData aiData = new PlayerData();
        int aiLeaderCardID = otherDeckInfo.LeaderCardID;
        var ai_cardData = MainSystem.user.GetCard(aiLeaderCardID);
        int id = myDeckInfo.LeaderCardID;

        // The AI takes Dark unless the player leader's ID / 1000 equals Dark, in which case it
        // takes Light.
        aiData.team = (id / 1000) != (int)TeamType.Dark ? TeamType.Dark : TeamType.Light;

        AiInfoProperty property = GameBridge.GetAiInfo(1, aiLeaderCardID, (TeamPlay.PracticeOn ? (int)DifficultyType.High : (int)difficulty));

        MainSystem.trainingInfo.aiDifficulty = (int)difficulty;
        // Adding the AI key to the player's usn gives the AI a usn different from the player's, so
        // the match-user check below finds a separate entry.
        aiData.usn = MainSystem.usn + property.GetKey();

        var cardProp = GameBridge.GetCardProperty(aiLeaderCardID);
        aiData.SetHeroID(aiLeaderCardID * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProp.GRADE.Value));
        aiData.nickname = StringTable.Get(property.NAME);
        aiData.slotIndex = 0;
        aiData.ladder_rank = _data.ladder_rank;
        aiData.isEscaped = false;
        aiData.accountLevel = GameBridge.Setting.FRIENDLY_BATTLE_PLAYER_LV;
        aiData.ai = true;

        UnitManager.AddPlayerData(aiData);

        {
            MatchUserData? userData;
            bool exists = MainSystem.GetMatchUserData(aiData.usn, out userData);
            if (exists == false)
            {
                PktMatchUserSimpleInfo info = new PktMatchUserSimpleInfo();
                var enemyCardProp = otherDeckInfo.LeaderCardProp;
                info.usn = aiData.usn;
                info.leaderCardId = aiLeaderCardID * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)enemyCardProp.GRADE.Value);
                info.foilID = (ai_cardData != null) ? ai_cardData.GetFoilId() : 0;
                info.nick = aiData.nickname;
                info.faction = (int)aiData.team;
                info.tierCode = 0;
                info.clanNo = 0;
                info.clanMemberGrade = 0;

                for (int i = 0; i < otherDeckInfo.Count; i++)
                {
                    var prop = GameBridge.GetCardProperty(otherDeckInfo[i].CardId);
                    int cardId = otherDeckInfo[i].CardId * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)prop.GRADE.Value);
                    info.deckinfo.Add(cardId);
                }
                info.clanName = string.Empty;
                MainSystem.AddMatchUser(new MatchUserData(info));
            }
        }

        MainSystem.trainingInfo.aiID = property.GetKey();
    }

    #region UpdateUI
    /// <summary>
    /// Shows the average cost of the non-leader cards, rounded to one decimal place. The divisor is
    /// Count − 1, which treats one entry as the leader.
    /// </summary>
    void UpdateMyDeckCostUI()
    {
        var leaderProp = myDeckInfo.LeaderCardProp;
        int cost = 0;
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            if (myDeckInfo[i].CardId != 0)
            {
                var prop = GameBridge.GetCardProperty(myDeckInfo[i].CardId);
                if (!prop.IsLeader)
                    cost += prop.UNIT_COST;
            }
        }

        // For example, a cost total of 29 over 8 entries gives 10 × 29 / 7 ≈ 41.43, which rounds
        // to 41 and is shown as 4.1.
        myCostLabel.text = StringTable.GetNumber("N1", Mathf.RoundToInt(10f * cost / (myDeckInfo.Count - 1)) * 0.1f);
    }

    /// <summary>
    /// A leader on neither side changes neither mark.
    /// </summary>
    void UpdateMyDeckFactionUI()
    {
        var leaderProp = myDeckInfo.LeaderCardProp;
        if (leaderProp.FACTION == (int)TeamType.Light)
        {
            myFactionMark[0].gameObject.SetActive(true);
            myFactionMark[1].gameObject.SetActive(false);
        }
        else if (leaderProp.FACTION == (int)TeamType.Dark)
        {
            myFactionMark[0].gameObject.SetActive(false);
            myFactionMark[1].gameObject.SetActive(true);
        }
    }

    void UpdateOtherDeckCostUI()
    {
        var leaderProp = otherDeckInfo.LeaderCardProp;
        int cost = 0;
        for (int i = 0; i < otherDeckInfo.Count; i++)
        {
            if (otherDeckInfo[i].CardId != 0)
            {
                var prop = GameBridge.GetCardProperty(otherDeckInfo[i].CardId);
                if (!prop.IsLeader)
                    cost += prop.UNIT_COST;
            }
        }

        otherCostLabel.text = StringTable.GetNumber("N1", Mathf.RoundToInt(10f * cost / (otherDeckInfo.Count - 1)) * 0.1f);
    }

    void UpdateOtherDeckFactionUI()
    {
        var leaderProp = otherDeckInfo.LeaderCardProp;
        if (leaderProp.FACTION == (int)TeamType.Light)
        {
            otherFactionMark[0].gameObject.SetActive(true);
            otherFactionMark[1].gameObject.SetActive(false);
        }
        else if (leaderProp.FACTION == (int)TeamType.Dark)
        {
            otherFactionMark[0].gameObject.SetActive(false);
            otherFactionMark[1].gameObject.SetActive(true);
        }
    }
    #endregion

    public override IEnumerator LoadingProcess(string parameter)
    {
        yield return base.LoadingProcess(parameter);
    }
}
