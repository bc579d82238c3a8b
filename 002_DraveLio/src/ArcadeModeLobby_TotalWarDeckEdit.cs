/*
 * Runs the arcade total-war deck editor for the selected faction. The saved faction deck is split
 * into a deploy list of up to 14 cards and a support list of up to 4. The user drags owned cards
 * from a sorted, filterable inventory grid into either deck grid or onto a card already in a deck.
 * Every card is one cached CardItem that moves between the inventory grid, the two deck grids and
 * a drag panel. A pool of placeholder objects fills empty deck slots. After each change the
 * average cost and save button are refreshed, and saving sends the deck to the server before the
 * lobby moves to the next panel.
 */
using DG.Tweening;
using TORRALOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeModeLobby_TotalWarDeckEdit : ArcadeModeLobby_Base
{
    [SerializeField]
    private UIGrid deployDeckGrid;

    [SerializeField]
    private UnityEngine.GameObject deployDeckBlockImg;

    [SerializeField]
    private UIGrid supportDeckGrid;

    [SerializeField]
    private UnityEngine.GameObject supportDeckBlockImg;

    [SerializeField]
    private UIScrollView listAreaScroll;

    [SerializeField]
    private UIGrid invenDeckGrid;

    [SerializeField]
    private UILabel factionState;

    [SerializeField]
    private UnityEngine.GameObject darkDisableBtn;

    [SerializeField]
    private UnityEngine.GameObject lightDisableBtn;

    [SerializeField]
    private UnityEngine.GameObject darkBG;

    [SerializeField]
    private UnityEngine.GameObject lightBG;

    [SerializeField]
    private UnityEngine.GameObject tooltip;

    [SerializeField]
    private UIPanel dragPanel;

    [SerializeField]
    private UnityEngine.GameObject saveButton;

    [SerializeField]
    private UnityEngine.GameObject disableButton;

    [SerializeField]
    private CardItem cardPrefab;

    [SerializeField]
    private UnityEngine.GameObject tempCardPrefrab;

    [SerializeField]
    private UILabel avgCost;

    [SerializeField]
    private UnityEngine.AudioClip changeSe;

    [SerializeField]
    private float dragThreshold_Ratio = 0.13f;

    /// <summary>
    /// Holds one highlight object per filter, indexed by the FilterEnum value, so Count gives its
    /// length.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject[] filterBG = new UnityEngine.GameObject[(int)FilterEnum.Count];

    /// <summary>
    /// Caches one CardItem per card id. The same instance is reparented between the inventory grid,
    /// the deck grids and the drag panel rather than being duplicated.
    /// </summary>
    private Dictionary<int, CardItem> cardDic = new Dictionary<int, CardItem>();

    private List<CardItem> deployCardItemList = new List<CardItem>();

    private List<CardItem> supportCardItemList = new List<CardItem>();

    /// <summary>
    /// Pooled placeholders for empty deck slots: indices 0–13 back the deploy grid and 14–17 back
    /// the support grid.
    /// </summary>
    private List<UnityEngine.GameObject> tempCardList = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Maps slot index to card; entries are always added with key Count, so keys run 0..Count-1 in
    /// slot order.
    /// </summary>
    private DeckInfo deployDeckInfo = new DeckInfo();

    private DeckInfo supportDeckInfo = new DeckInfo();

    /// <summary>
    /// Card currently being dragged; stays null until the vertical drag threshold is passed, while
    /// pressed is set as soon as a card is touched.
    /// </summary>
    private CardItem dragging;

    private CardItem pressed;

    /// <summary>
    /// Set after a successful drop and cleared on faction change or save; it decides whether
    /// switching faction asks to save first.
    /// </summary>
    private bool isEdit;

    private FilterEnum filterEnum;

    protected void Start()
    {
        // The coroutine runs synchronously up to its first yield, which comes right after
        // LoadCardResource. The placeholder pool below is therefore filled before
        // UpdateDeployDeckUIAsync indexes tempCardList on a later frame.
        UpdateDeckInfo();
        StartCoroutine(UpdateDeckAsync());

        base.Start();
        for (int i = 0; i < 20; i++)
        {
            UnityEngine.GameObject cardObject = ResourceManager.Instantiate(tempCardPrefrab);
            cardObject.SetActive(false);
            tempCardList.Add(cardObject);
        }
    }

    protected void OnDestroy()
    {
    }

    private void OnApplicationPause(bool _isPaused)
    {
        if (_isPaused &&
            dragging != null)
        {
            // Ends a drag that is still in progress when the app pauses, and moves the inventory
            // scroll back to its origin.
            dragging.OnPress(_isPressed: false);
            listAreaScroll.transform.localPosition = UnityEngine.Vector3.zero;
            listAreaScroll.GetComponent<UIPanel>().clipOffset = UnityEngine.Vector2.zero;
        }
    }

    public override void InitUI()
    {
        // Resets edit state and hides both block overlays before reloading, so a reopened panel
        // never shows an overlay from an interrupted drag.
        isEdit = false;
        deployDeckBlockImg.SetActive(false);
        supportDeckBlockImg.SetActive(false);
        UpdateDeckInfo();
        StartCoroutine(UpdateDeckAsync());
    }

    public override void UpdateUI()
    {
    }

    private void UpdateDeckInfo()
    {
        // Only Dark and Light update the label, the disabled buttons and the background; any other
        // faction value leaves them as they were.
        if (MainSystem.user.arcade.selectFaction == TeamType.Dark)
        {
            factionState.text = string.Format("Lv.{0} {1}", MainSystem.user.DarkLevel, StringTable.Get("FACTION_1"));
            darkDisableBtn.SetActive(false);
            lightDisableBtn.SetActive(true);
            darkBG.SetActive(true);
            lightBG.SetActive(false);
        }
        else if (MainSystem.user.arcade.selectFaction == TeamType.Light)
        {
            factionState.text = string.Format("Lv.{0} {1}", MainSystem.user.LightLevel, StringTable.Get("FACTION_2"));
            darkDisableBtn.SetActive(true);
            lightDisableBtn.SetActive(false);
            darkBG.SetActive(false);
            lightBG.SetActive(true);
        }

        // Rebuilds both lists from the stored faction deck by card type, giving each card the next
        // slot index in its own list.
        deployDeckInfo.Clear();
        supportDeckInfo.Clear();
        bool isAllDeployCard = true;
        DeckInfo deckInfo = null;
        int teamType = MainSystem.user.arcade.selectFaction.ToInt();
        if (MainSystem.user.arcade.deckInfo.ContainsKey(teamType))
        {
            deckInfo = MainSystem.user.arcade.deckInfo[teamType];
        }
        if (deckInfo != null &&
            deckInfo.Count > 0)
        {
            for (int i = 0; i < deckInfo.Count; i++)
            {
                CardProperty cardProperty = GameBridge.GetCardProperty(deckInfo[i].CardId);
                // Cards whose property lookup returns null are dropped silently and do not count
                // as invalid.
                if (cardProperty != null)
                {
                    if(((GameEntityMajorType)cardProperty.TYPE.Value).IsTotalWarDeployCard())
                    {
                        deployDeckInfo.Add(deployDeckInfo.Count, deckInfo[i].CardId);
                    }
                    else if(((GameEntityMajorType)cardProperty.TYPE.Value).IsTotalWarSupportCard())
                    {
                        supportDeckInfo.Add(supportDeckInfo.Count, deckInfo[i].CardId);
                    }
                    else
                    {
                        isAllDeployCard = false;
                    }
                }
            }
        }

        // If any stored card is neither a deploy nor a support type, the whole deck is discarded
        // and both lists start empty.
        if(!isAllDeployCard)
        {
            deployDeckInfo.Clear();
            supportDeckInfo.Clear();
        }

        UpdateState();
    }

    /// <summary>
    /// Full refresh order: create card items, lay out the deploy deck, then the support deck, then
    /// the inventory, which hides cards already used in either deck. Each step is awaited.
    /// </summary>
    private IEnumerator UpdateDeckAsync()
    {
        LoadCardResource();

        yield return null;
        yield return StartCoroutine(UpdateDeployDeckUIAsync(true));
        yield return StartCoroutine(UpdateSupportDeckUIAsync(true));
        yield return StartCoroutine(UpdateInvenUIAsync(true));

        UpdateState();
    }

    /// <summary>
    /// Makes sure a CardItem exists for every owned card of the selected faction that is a deploy
    /// or support type. Each new item is left hidden until the inventory refresh activates it.
    /// </summary>
    private void LoadCardResource()
    {
        // 덱에 포함된 카드 리소스 먼저 처리하기
        for (int i = 0; i < MainSystem.user.CardList.Count; i++)
        {
            CardData cardData = MainSystem.user.CardList.GetAt(i);

            if (cardDic.ContainsKey(cardData.GetCardId()))
            {
                continue;
            }
            if (cardData.CardProp.FACTION.Value != MainSystem.user.arcade.selectFaction.ToInt())
            {
                continue;
            }
            if(((GameEntityMajorType)cardData.CardProp.TYPE.Value).IsTotalWarDeployCard() == false &&
                ((GameEntityMajorType)cardData.CardProp.TYPE.Value).IsTotalWarSupportCard() == false)
            {
                continue;
            }

            GetCard(cardData.GetCardId()).SetActive(false);
        }
    }

    /// <summary>
    /// Sends deck cards back under this object, hidden and with slot and deck ids reset, then
    /// empties the list. GetCard later hands out the same instances again.
    /// </summary>
    private void InitCardItem(List<CardItem> _list)
    {
        for (int i = 0; i < _list.Count; ++i)
        {
            CardItem card = _list[i];
            if (card == null)
            {
                continue;
            }
            card.DeckId = -1;
            card.SlotId = -1;
            card.transform.parent = base.transform;
            card.SetActive(false);
            NGUITools.MarkParentAsChanged(card.gameObject);
        }

        _list.Clear();
    }

    /// <summary>
    /// Detaches one placeholder range, deploy 0–13 or support 14–17 with the end exclusive, so the
    /// later slot pass can decide which placeholders to show again.
    /// </summary>
    private void InitTempCardItem(List<UnityEngine.GameObject> _list, bool deployCard)
    {
        int first = 0;
        int end = 0;
        if(deployCard)
        {
            first = 0;
            end = 14;
        }
        else
        {
            first = 14;
            end = 18;
        }

        {
            for(int i = first; i< end;++i)
            {
                UnityEngine.GameObject cardObject = tempCardList[i];
                cardObject.transform.parent = base.transform;
                cardObject.SetActive(false);
                NGUITools.MarkParentAsChanged(cardObject.gameObject);
            }
        }
    }

    private IEnumerator UpdateDeployDeckUIAsync(bool _isInit)
    {
        InitCardItem(deployCardItemList);
        InitTempCardItem(tempCardList, true);

        // 덱 정보 갱신
        for (int i = 0; i< deployDeckInfo.Count;++i)
        {
            DeckData deckData = deployDeckInfo[i];

            CardItem card = GetCard(deckData.CardId);
            deployCardItemList.Add(card);
            Transform parent = deployDeckGrid.transform;
            // Cards returned by InitCardItem are no longer under the grid, so this branch assigns
            // their slot. SlotId matches the DeckInfo key that GetUpdatedDeckList replaces.
            if (card.transform.parent != parent)
            {
                card.SlotId = i;
                card.transform.parent = parent;
                card.transform.localPosition = UnityEngine.Vector3.zero;
                card.transform.localScale = UnityEngine.Vector3.one;
                NGUITools.MarkParentAsChanged(card.gameObject);
            }
            card.UpdateSelectUI(false);
            card.UpdateNotFoundUI(false);
            card.UpdateAvailableUniqueUI(false);
            card.UpdateRestrictUI(false);
            card.SetActive(true);
        }

        // Pauses one frame between placing cards and filling empty slots. The synchronous wrapper
        // skips this pause by draining the enumerator.
        yield return null;

        // 비어있는 슬롯 처리
        for(int i = 0;i<14;++i) //14번까지 UI 처리해줘야함
        {
            UnityEngine.GameObject cardObject = tempCardList[i];
            // Placeholders are shown only after the last filled slot. With 10 deploy cards,
            // placeholders 0–9 stay hidden and 10–13 fill the four empty slots, so the grid always
            // shows 14 entries.
            if (i < deployDeckInfo.Count)// 사용되는 카드라면 끄기 처리
            {
                cardObject.SetActive(false);
                cardObject.transform.parent = gameObject.transform;
            }
            else//사용안되는 카드일 때 보여주어야 함
            {
                Transform parent = deployDeckGrid.transform;
                if (cardObject.transform.parent != parent)
                {
                    cardObject.SetActive(true);
                    cardObject.transform.parent = parent;
                    cardObject.transform.localPosition = UnityEngine.Vector3.zero;
                    cardObject.transform.localScale = UnityEngine.Vector3.one;
                }
            }

            NGUITools.MarkParentAsChanged(cardObject.gameObject);
        }

        deployDeckGrid.Reposition();
        yield return null;
    }

    private IEnumerator UpdateSupportDeckUIAsync(bool _isInit)
    {
        InitCardItem(supportCardItemList);
        InitTempCardItem(tempCardList, false);

        // 덱 정보 갱신
        for (int i = 0; i < supportDeckInfo.Count; ++i)
        {
            DeckData deckData = supportDeckInfo[i];

            CardItem card = GetCard(deckData.CardId);
            supportCardItemList.Add(card);
            Transform parent = supportDeckGrid.transform;
            if (card.transform.parent != parent)
            {
                card.SlotId = i;
                card.transform.parent = parent;
                card.transform.localPosition = UnityEngine.Vector3.zero;
                card.transform.localScale = UnityEngine.Vector3.one;
                NGUITools.MarkParentAsChanged(card.gameObject);
            }
            card.UpdateSelectUI(false);
            card.UpdateNotFoundUI(false);
            card.UpdateAvailableUniqueUI(false);
            card.UpdateRestrictUI(false);
            card.SetActive(true);
        }

        yield return null;

        // 비어있는 슬롯 처리
        for (int i = 14; i < 18; ++i) //14번부터 18번까지 UI 처리
        {
            UnityEngine.GameObject cardObject = tempCardList[i];
            if (i-14 < supportDeckInfo.Count)// 사용되는 카드라면 끄기 처리
            {
                cardObject.SetActive(false);
                cardObject.transform.parent = gameObject.transform;
            }
            else//사용안되는 카드일 때 보여주어야 함
            {
                Transform parent = supportDeckGrid.transform;
                if (cardObject.transform.parent != parent)
                {
                    cardObject.SetActive(true);
                    cardObject.transform.parent = parent;
                    cardObject.transform.localPosition = UnityEngine.Vector3.zero;
                    cardObject.transform.localScale = UnityEngine.Vector3.one;
                }
            }

            NGUITools.MarkParentAsChanged(cardObject.gameObject);
        }

        supportDeckGrid.Reposition();
        yield return null;
    }

    /// <summary>
    /// Inventory filter; the numeric values double as indexes into filterBG, and Count sizes that
    /// array.
    /// </summary>
    private enum FilterEnum
    {
        All,
        Deploy,
        Support,
        Count,
    }

    /// <summary>
    /// With _isInit the scroll is snapped to the top without spring. Then every cached card of the
    /// current faction that is in neither deck is detached and hidden, filtered by type, sorted,
    /// and re-added to the inventory grid.
    /// </summary>
    private IEnumerator UpdateInvenUIAsync(bool _isInit)
    {
        if (_isInit)
        {
            listAreaScroll.DisableSpring();
            listAreaScroll.transform.localPosition = UnityEngine.Vector3.zero;
            listAreaScroll.GetComponent<UIPanel>().clipOffset = UnityEngine.Vector2.zero;
        }

        // 카드들을 프로퍼티 기준으로 목록 만들기 및 정렬하기
        List<CardProperty> cardPropertys = new List<CardProperty>();
        foreach (KeyValuePair<int, CardItem> cardItem in cardDic)
        {
            // Cards of the other faction stay cached but are hidden and parked under this object.
            if (cardItem.Value.FactionId != MainSystem.user.arcade.selectFaction.ToInt())
            {
                cardItem.Value.SetActive(false);
                cardItem.Value.transform.parent = base.transform;
                continue;
            }

            // Deck cards are skipped entirely so they stay in their deck grid instead of being
            // pulled into the inventory.
            if (IsUsedCard(cardItem.Value.CardId))
            {
                continue;
            }

            cardItem.Value.transform.parent = base.transform;
            cardItem.Value.SetActive(false);
            NGUITools.MarkParentAsChanged(cardItem.Value.gameObject);

            if(filterEnum == FilterEnum.Deploy)
            {
                if (((GameEntityMajorType)cardItem.Value.Type).IsTotalWarDeployCard() == false)
                {
                    continue;
                }
            }
            else if(filterEnum == FilterEnum.Support)
            {
                if(((GameEntityMajorType)cardItem.Value.Type).IsTotalWarSupportCard() == false)
                {
                    continue;
                }
            }

            cardPropertys.Add(GameBridge.GetCardProperty(cardItem.Value.CardId));
        }
        Func<CardProperty, CardProperty, int> compareFirst = CardProperty.CompareGrade;
        Func<CardProperty, CardProperty, int> compareSecond = CardProperty.CompareCost;
        // Sorts by grade, then by cost, then by card id as the final tie-break. compareValue
        // starts at 0, so the first comparison always runs.
        cardPropertys.Sort((CardProperty _a, CardProperty _b) =>
        {
            int compareValue = 0;
            if (compareValue == 0)
            {
                compareValue = compareFirst(_a, _b);
            }
            if (compareValue == 0)
            {
                compareValue = compareSecond(_a, _b);
            }
            if (compareValue == 0)
            {
                compareValue = CardProperty.CompareCardId(_a, _b);
            }
            return compareValue;
        });

        // 카드 아이디를 기준으로 UI 처리하기
        for (int i = 0; i < cardPropertys.Count; ++i)
        {
            CardProperty cardProp = cardPropertys[i];
            CardItem card = GetCard(cardProp.CARD_ID); //프로퍼티의 카드아이디를 가지고 카드 아이템을 얻어온다.
            card.SetActive(true);
            // Names each item as sort code, underscore, card id, so a Leader card's name starts
            // with "A_" followed by its id.
            card.name = string.Format("{0}_{1}", GetCardSortCode(cardProp), card.CardId);

            // 스크롤 뷰 처리
            UIDragScrollView drag = card.GetComponent<UIDragScrollView>();
            if (drag != null)
            {
                // Points the drag forwarder at the inventory scroll view so that dragging a card
                // scrolls the list until a card drag actually starts.
                drag.scrollView = listAreaScroll;
            }
            card.DeckId = -1;
            card.SlotId = -1;
            if(card.transform.parent != invenDeckGrid.transform)
            {
                card.transform.parent = invenDeckGrid.transform;
                card.transform.localScale = UnityEngine.Vector3.one;
                NGUITools.MarkParentAsChanged(card.gameObject);
            }

            bool isUnlockCard = MainSystem.user.IsCardInInventory(card.CardId);
            card.UpdateRestrictUI(false);
            card.UpdateSelectUI(false);
            card.UpdateDragUI(false);
            // Cards the user does not have in inventory stay listed but show the not-found state.
            card.UpdateNotFoundUI(!isUnlockCard);
            // Repositions and yields after cards 0, 5, 10 and so on, spreading a long inventory
            // over frames when run as a coroutine.
            if(i%5 == 0)
            {
                invenDeckGrid.Reposition();
                yield return null;
            }
        }
        invenDeckGrid.Reposition();
        cardPropertys.Clear();

        //필터 버튼 눌림처리
        {
            for (int i = 0;i< filterBG.Length;++i)
            {
                // Lights only the highlight whose index equals the current filter value.
                filterBG[i].SetActive((int)filterEnum == i);
            }
        }
    }

    private bool IsUsedCard(int _cardId)
    {
        if (deployDeckInfo.Contains(_cardId) ||
            supportDeckInfo.Contains(_cardId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the coroutine to completion in the current frame: MoveNext is called until it ends, so
    /// every yield return null is simply passed over.
    /// </summary>
    private void UpdateDeployDeckUI(bool _init = false)
    {
        IEnumerator e = UpdateDeployDeckUIAsync(_init);
        while (e.MoveNext()) { /* Do Nothing. */ }
    }

    private void UpdateSupportDeckUI(bool _init = false)
    {
        IEnumerator e = UpdateSupportDeckUIAsync(_init);
        while (e.MoveNext()) { /* Do Nothing. */ }
    }

    /// <summary>
    /// _isNeedAnimation is not passed on; only _init reaches the coroutine and decides whether the
    /// scroll resets.
    /// </summary>
    private void UpdateInvenUI(bool _isNeedAnimation, bool _init = false)
    {
        IEnumerator e = UpdateInvenUIAsync(_init);
        while (e.MoveNext()) { /* Do Nothing. */ }
    }

    /// <summary>
    /// Maps a card to a single letter: Leader "A", Unique "B", grade 3 "C", grade 2 "D", grade 1
    /// "E", anything else "F". Leader and Unique are checked before grade.
    /// </summary>
    private string GetCardSortCode(CardProperty _property)
    {
        if (_property.IsLeader)
        {
            return "A";
        }
        if (_property.IsUnique)
        {
            return "B";
        }
        if (_property.GRADE.Value == 3)
        {
            return "C";
        }
        if (_property.GRADE.Value == 2)
        {
            return "D";
        }
        if (_property.GRADE.Value == 1)
        {
            return "E";
        }
        return "F";
    }

    /// <summary>
    /// Creates the item and hooks its click, press and long-press events only the first time an id
    /// is requested, so handlers are never added twice. Every call then refreshes its data and
    /// deactivates it, so callers must activate the item themselves.
    /// </summary>
    public CardItem GetCard(int _cardId)
    {
        CardItem cardItem = null;
        if (!cardDic.TryGetValue(_cardId, out cardItem))
        {
            cardItem = cardDic[_cardId] = ResourceManager.Instantiate(cardPrefab);
            cardItem.SetActive(false);
            cardItem.transform.parent = base.transform;
            cardItem.transform.localPosition = UnityEngine.Vector3.zero;
            cardItem.OnClickEvent += OnCardClick;
            cardItem.OnPressEvent += OnCardPress;
            cardItem.OnLongPressEvent += OnCardLongPress;
        }
        CardData card = MainSystem.user.GetCard(_cardId);
        cardItem.SetActive(false);
        cardItem.UpdateUI(_cardId, card, CardInfoEnum.PLAYERINFO_CARDINFO_MY);
        cardItem.UpdateLevelUI(card);
        cardItem.UpdateCountUI(0);
        return cardItem;
    }

    private void OnCardClick(CardItem _card)
    {
        CardInfoPopup.Show(_card, CardInfoEnum.PLAYERINFO_CARDINFO_MY);
    }

    private void OnCardPress(CardItem _card)
    {
        // Only inventory cards can start a drag: a card already in either deck, or one whose
        // restrict toggle is on, ignores the press.
        if (_card.IsAreaRestrictToggle() == false &&
            deployDeckInfo.Contains(_card.CardId) == false &&
            supportDeckInfo.Contains(_card.CardId) == false)
        {
            // Removing before adding keeps exactly one drag and release handler even if the card
            // is pressed again before release.
            _card.OnDragEvent -= OnCardDrag;
            _card.OnDragEvent += OnCardDrag;
            _card.OnReleaseEvent -= OnCardRelease;
            _card.OnReleaseEvent += OnCardRelease;

            pressed = _card;
            pressed.UpdateSelectUI(true);
            pressed.UpdateAvailableUniqueUI(false);
            // Starts an endless pulse between the current scale and 1.1, lasting 0.5 s each way,
            // until StopTouchTween kills it.
            pressed.transform.DOScale(1.1f, 0.5f)
                    .SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo);
        }
    }

    private void OnCardLongPress(CardItem _card)
    {
    }

    private void OnCardDrag(CardItem _card, UnityEngine.Vector2 _delta)
    {
        // A drag begins only after the vertical threshold passes; until then horizontal movement
        // belongs to the inventory scroll.
        if (dragging == null &&             // 드래그한 객체가 없고
            Util.CardDrag.IsDragThreshold_UpDown(dragThreshold_Ratio))    // 세로상의 부드러운 드래깅 조건을 충족하면
        {
            SelectCard(_card);
        }

        if (dragging != null)
        {
            dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        }
        else
        {
            // Once the finger has moved more than 10 pixels sideways without a card drag, the
            // press pulse is stopped because the gesture is treated as scrolling.
            if (UnityEngine.Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10f)
            {
                StopTouchTween();
            }
        }
    }

    private void OnCardRelease(CardItem _card)
    {
        StopTouchTween();
        // Drag and release handlers are removed on every release, so the next press has to
        // subscribe them again.
        _card.OnDragEvent -= OnCardDrag;
        _card.OnReleaseEvent -= OnCardRelease;

        if (dragging == null)
        {
            return;
        }

        bool isSucceed = false;
        // 덱 수정 처리
        UnityEngine.GameObject hovererObject = UICamera.hoveredObject;
        // Resolves the drop target from the object under the touch. A deck card triggers a swap,
        // and each named grid collider appends to its deck only when the card type matches.
        if (hovererObject != null)
        {
            CardItem card = hovererObject.GetComponent<CardItem>();
            if (card != null)
            {
                if (IsUsedCard(card.CardId))
                {
                    isSucceed = UpdateDeckChange(_card, card);
                }
            }
            else if (hovererObject.name == "DeployGridCollider")
            {
                if (((GameEntityMajorType)GameBridge.GetCardProperty(_card.CardId).TYPE.Value).IsTotalWarDeployCard())
                {
                    isSucceed = UpdateDeckChange_DeployDeck(_card);
                    UpdateDeckUI();
                }
            }
            else if (hovererObject.name == "SupportGridCollider")
            {
                if (((GameEntityMajorType)GameBridge.GetCardProperty(_card.CardId).TYPE.Value).IsTotalWarSupportCard())
                {
                    isSucceed = UpdateDeckChange_SupportDeck(_card);
                    UpdateDeckUI();
                }
            }
        }

        // Deselect runs before any relayout, so the dragged card's collider is back on and it
        // leaves the drag panel through the refresh.
        DeselectCard();
        if (isSucceed)
        {
            if (!isEdit)
            {
                isEdit = isSucceed;
            }
        }
        else
        {
            // On a failed drop, only the area that still owns the card is laid out again, which
            // returns the dragged card to that area's grid.
            if (deployDeckInfo.Contains(_card.CardId))
            {
                UpdateDeployDeckUI();
            }
            else if (supportDeckInfo.Contains(_card.CardId))
            {
                UpdateSupportDeckUI();
            }
            else
            {
                UpdateInvenUI(false);
            }
        }
    }

    /// <summary>
    /// Undoes SelectCard: re-enables the collider, re-enables inventory scrolling and hides both
    /// block overlays.
    /// </summary>
    private void DeselectCard()
    {
        if ((bool)dragging)
        {
            dragging.GetComponent<Collider2D>().enabled = true;
            dragging = null;
        }

        listAreaScroll.enabled = true;
        supportDeckBlockImg.SetActive(false);
        deployDeckBlockImg.SetActive(false);
    }

    /// <summary>
    /// Returns true when both cards agree on the deploy flag or on the support flag. A deploy card
    /// dropped on a support card fails both checks and returns false.
    /// </summary>
    private bool IsCanChangedDeck(CardItem _src, CardItem _dest)
    {
        GameEntityMajorType srcType = (GameEntityMajorType)_src.Type;
        GameEntityMajorType destType = (GameEntityMajorType)_dest.Type;

        if (srcType.IsTotalWarDeployCard() == destType.IsTotalWarDeployCard())
        {
            return true;
        }

        if (srcType.IsTotalWarSupportCard() == destType.IsTotalWarSupportCard())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The swap target must be in the deck matching the source type. The source then takes the
    /// target's slot, and the replaced card falls back to the inventory on the following inventory
    /// refresh because it is no longer used.
    /// </summary>
    private bool UpdateDeckChange(CardItem _src, CardItem _dest)
    {
        if (IsCanChangedDeck(_src, _dest)) // 미니언 or  마법함정 교체 조건
        {
            GameEntityMajorType sType = (GameEntityMajorType)_src.Type;
            GameEntityMajorType dType = (GameEntityMajorType)_dest.Type;
            if (sType.IsTotalWarDeployCard() &&
                deployDeckInfo.Contains(_dest.CardId))
            {
                UpdateDeckList(_src, _dest, deployDeckInfo);
                UpdateDeckUI();
                return true;
            }
            else if(sType.IsTotalWarSupportCard() &&
                supportDeckInfo.Contains(_dest.CardId))
            {
                UpdateDeckList(_src, _dest, supportDeckInfo);
                UpdateDeckUI();
                return true;
            }
        }

        return false;
    }

    private bool UpdateDeckChange_DeployDeck(CardItem _src)
    {
        // The deploy deck is capped at 14 cards; a drop onto a full grid returns false and the
        // card goes back to the inventory.
        if(deployDeckInfo.Count >= 14)
        {
            return false;
        }
        deployDeckInfo.Add(deployDeckInfo.Count, _src.CardId);
        UpdateState();

        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);

        return true;
    }

    private bool UpdateDeckChange_SupportDeck(CardItem _src)
    {
        // The support deck is capped at 4 cards.
        if(supportDeckInfo.Count >= 4)
        {
            return false;
        }
        supportDeckInfo.Add(supportDeckInfo.Count, _src.CardId);
        UpdateState();

        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);

        return true;
    }

    private void UpdateDeckUI(bool _init = false)
    {
        UpdateDeployDeckUI(_init);
        UpdateSupportDeckUI(_init);
        UpdateInvenUI(false, _init);
        UpdateState();
    }

    // 덱을 수정한다.
    private void UpdateDeckList(CardItem _src, CardItem _dest, DeckInfo _deckInfo)
    {
        int[] listarray = GetUpdatedDeckList(_deckInfo, _src, _dest);
        _deckInfo.UpdateDeckList(listarray);

        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);

        UpdateUI();
    }

    private int[] GetUpdatedDeckList(DeckInfo _deckInfo, CardItem _src, CardItem _dest)
    {
        // Copies the deck in slot order, putting the source card in the slot at _dest.SlotId. For
        // [a, b, c] with b in slot 1 and source x, the result is [a, x, c].
        int[] retList = new int[_deckInfo.Count];
        for (int i = 0; i < _deckInfo.Count; i++)
        {
            DeckData deckData = _deckInfo[i];
            if (i == _dest.SlotId)
            {
                retList[i] = _src.CardId;
                continue;
            }
            retList[i] = deckData.CardId;
        }
        return retList;
    }

    private void SelectCard(CardItem _select)
    {
        listAreaScroll.enabled = false;
        // Snaps the pressed card back to normal scale at once and clears pressed before it becomes
        // the dragged card.
        StopTouchTween(true);

        dragging = _select;
        dragging.UpdateDragUI(true);
        dragging.transform.parent = dragPanel.transform;
        // Turning off the dragged card's collider means the hovered object on release is the card
        // or grid under it, not the card being dragged.
        dragging.GetComponent<Collider2D>().enabled = false;

        pressed = dragging;
        pressed.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear);

        NGUITools.MarkParentAsChanged(dragging.gameObject);

        CardProperty cardProp = GameBridge.GetCardProperty(dragging.CardId);
        // Shows the overlay on the deck that cannot accept this card type: deploy cards block the
        // support grid, and support cards block the deploy grid.
        if(((GameEntityMajorType)cardProp.TYPE.Value).IsTotalWarDeployCard())
        {
            supportDeckBlockImg.SetActive(true);
        }
        else if(((GameEntityMajorType)cardProp.TYPE.Value).IsTotalWarSupportCard())
        {
            deployDeckBlockImg.SetActive(true);
        }
    }

    /// <summary>
    /// In immediate mode the scale snaps to 1 and pressed is cleared. Otherwise the scale eases
    /// back over 0.25 s and pressed keeps its reference.
    /// </summary>
    private void StopTouchTween(bool _isImmediate = false)
    {
        if (pressed != null)
        {
            pressed.UpdateSelectUI(false);
            pressed.transform.DOKill();
            if (_isImmediate)
            {
                pressed.transform.localScale = UnityEngine.Vector3.one;
                pressed = null;
            }
            else
            {
                pressed.transform.DOScale(1f, 0.25f).SetEase(Ease.Linear);
            }
        }
    }

    private bool IsCompleteMakeDeck()
    {
        // Save is allowed only when both decks are full, with 14 deploy and 4 support cards.
        return deployDeckInfo.Count >= 14 && supportDeckInfo.Count >= 4;
    }

    private void UpdateState()
    {
        UpdateDeckCost();
        UpdateSaveButton();
    }

    private void UpdateDeckCost()
    {
        int costSum = 0;
        int cardCount = deployDeckInfo.Count + supportDeckInfo.Count;
        for (int i = 0; i < deployDeckInfo.Count; i++)
        {
            CardProperty prop = GameBridge.GetCardProperty(deployDeckInfo[i].CardId);
            costSum += prop.UNIT_COST;
        }
        for (int i = 0; i < supportDeckInfo.Count; i++)
        {
            CardProperty prop = GameBridge.GetCardProperty(supportDeckInfo[i].CardId);
            costSum += prop.UNIT_COST;
        }

        // Average cost over all deck cards, rounded to one decimal. 18 cards with a total cost of
        // 65 give 3.611, shown as 3.6, and an empty deck shows 0.
        double result = cardCount > 0 ? Math.Round((double)((float)costSum / cardCount), 1) : 0;
        avgCost.text = string.Format("{0}", result);
    }

    private void UpdateSaveButton()
    {
        if (IsCompleteMakeDeck())
        {
            saveButton.SetActive(true);
            disableButton.SetActive(false);
        }
        else
        {
            saveButton.SetActive(false);
            disableButton.SetActive(true);
        }
    }

    //현재 덱에서 카드 리스트만 뽑아주는 함수
    private List<int> MakeUpdateDeck()
    {
        List<int> cardList = new List<int>();
        for (int i = 0; i < deployDeckInfo.Count; i++)
        {
            if (MainSystem.user.arcade.selectFaction.ToInt() != deployDeckInfo[i].CardId / 1000)
            {
                return null;
            }
            cardList.Add(deployDeckInfo[i].CardId);
        }

        for (int i = 0; i < supportDeckInfo.Count; i++)
        {
            if (MainSystem.user.arcade.selectFaction.ToInt() != supportDeckInfo[i].CardId / 1000)
            {
                return null;
            }
            cardList.Add(supportDeckInfo[i].CardId);
        }

        return cardList;
    }

    // 현재 세력의 총력전 덱을 변경해준다.
    private void UpdateTotalWarDeckList(Action _callback)
    {
        List<int> cardList = MakeUpdateDeck();
        // The server reply is accepted only if it succeeds, reports the total-war mode, and every
        // id in update_deck was in the list that was sent.
        WWWHelper.UpdateTotalWarDeckList(BattleEnum.Arcade_TotalWar, MainSystem.user.arcade.selectFaction, cardList, (WWWResponse.UpdateArcadeDeckList _response) =>
        {
            bool isAvailable = true;
            if (WWWError.IsSuccess(_response) == false)
            {
                isAvailable = false;
            }
            else if (_response.mode != (int)BattleEnum.Arcade_TotalWar)
            {
                isAvailable = false;
            }
            else
            {
                for (int i = 0; i < _response.update_deck.Length; ++i)
                {//서버에서 응답받은 카드리스트들을 진짜 카드리스트에서 포함하고 있니 없니
                    if (cardList.Contains(_response.update_deck[i]) == false)
                    {
                        isAvailable = false;
                    }
                }
            }

            if (isAvailable)
            {
                int teamType = MainSystem.user.arcade.selectFaction.ToInt();
                // Creates the local faction deck entry if it is missing, then overwrites it with
                // the saved list before running the callback.
                if(MainSystem.user.arcade.deckInfo.ContainsKey(teamType) == false)
                {
                    MainSystem.user.arcade.deckInfo.Add(teamType, new DeckInfo());
                }
                MainSystem.user.arcade.deckInfo[MainSystem.user.arcade.selectFaction.ToInt()].UpdateDeckList(cardList.ToArray());
                _callback();
            }
            else
            {
                MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MODE_207_DECK"));
            }

            return true;
        });
    }

    private void ChangeFaction(TeamType _teamType)
    {
        MainSystem.user.arcade.selectFaction = _teamType;

        UpdateDeckInfo();
        StartCoroutine(UpdateDeckAsync());

        isEdit = false;
    }

    public void OnClick_UpdateDeck()
    {
        if (!IsCompleteMakeDeck())
        {
            return;
        }

        UpdateTotalWarDeckList(() =>
        {
            //양측 덱검사 해서 처리해준다.
            TeamType otherSideType = MainSystem.user.arcade.selectFaction.InverseTeam();
            // After a successful save, the other faction's deck is sent again if it is valid, and
            // that reply is ignored. If any of its card ids fails the faction check, the early
            // return also skips the panel change below.
            if (ArcadeModeLobby.CheckAvailableTotalWarDeck(otherSideType) == true)
            {
                DeckInfo otherDeckInfo = MainSystem.user.arcade.deckInfo[otherSideType.ToInt()];
                for (int i = 0; i < otherDeckInfo.Count; i++)
                {
                    if ((int)otherSideType != otherDeckInfo[i].CardId / 1000)
                    {
                        return;
                    }
                }

                List<int> otherDeckList = new List<int>();
                for (int i = 0; i < otherDeckInfo.Count; ++i)
                {
                    otherDeckList.Add(otherDeckInfo[i].CardId);
                }

                WWWHelper.UpdateTotalWarDeckList(BattleEnum.Arcade_TotalWar, otherSideType, otherDeckList, (WWWResponse.UpdateArcadeDeckList _response2) =>
                {
                    return true;
                });
            }

            ArcadeModeLobby lobby = MainSystem.ui.Get<ArcadeModeLobby>();
            DraveLioDK.SetBool("TotalWar.CheckDeck", true);
            lobby.ChangePanel(ArcadeModeLobby.StepPanel.Step4_ProgressInfo,0.75f);
            isEdit = false;
        });
    }

    public void OnClick_DisableBtn()
    {
        MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MODE_207_DECK_FAIL"));
    }

    public void OnClick_Faction_Dark()
    {
        if (MainSystem.user.arcade.selectFaction == TeamType.Dark)
        {
            return;
        }
        if (!ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Dark))
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MODE_207_DECK_UNLOCK"));
            return;
        }

        // Only an edited and complete deck prompts before switching: Yes saves and then switches,
        // No switches and discards the edits. Incomplete edits are dropped without a prompt.
        if (isEdit && IsCompleteMakeDeck())
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, StringTable.Get("MODE_207_DECK_SAVE"),  true,
                () =>
                {
                    UpdateTotalWarDeckList(() =>
                    {
                    ChangeFaction(TeamType.Dark);
                    });
                },
                () =>
                {
                    ChangeFaction(TeamType.Dark);
                });
        }
        else
        {
            ChangeFaction(TeamType.Dark);
        }
    }

    public void OnClick_Faction_Light()
    {
        if (MainSystem.user.arcade.selectFaction == TeamType.Light)
        {
            return;
        }
        if (!ArcadeModeLobby.IsAbleTotalWarMode(TeamType.Light))
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MODE_207_DECK_UNLOCK"));
            return;
        }

        if (isEdit && IsCompleteMakeDeck())
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, StringTable.Get("MODE_207_DECK_SAVE"), true,
                () =>
                {
                    UpdateTotalWarDeckList(() =>
                    {
                        ChangeFaction(TeamType.Light);
                    });
                },
                () => {
                    ChangeFaction(TeamType.Light);
                });
        }
        else
        {
            ChangeFaction(TeamType.Light);
        }
    }

    public void OnClick_ShowTooltip()
    {
        tooltip.SetActive(true);
    }

    public void OnClick_HideToolTip()
    {
        tooltip.SetActive(false);
    }

    public void OnClick_Filter_All()
    {
        // Rebuilds the inventory only when the filter actually changes, and resets the scroll to
        // the top because the init flag is true.
        if(filterEnum != FilterEnum.All)
        {
            filterEnum = FilterEnum.All;
            UpdateInvenUI(true, true);
        }
    }

    public void OnClick_Filter_Deploy()
    {
        if(filterEnum != FilterEnum.Deploy)
        {
            filterEnum = FilterEnum.Deploy;
            UpdateInvenUI(true, true);
        }
    }

    public void OnClick_Filter_Support()
    {
        if(filterEnum != FilterEnum.Support)
        {
            filterEnum = FilterEnum.Support;
            UpdateInvenUI(true, true);
        }
    }
}
