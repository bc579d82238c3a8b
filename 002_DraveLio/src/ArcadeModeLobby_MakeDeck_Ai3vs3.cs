/*
 * Builds the three decks for an arcade AI 3-versus-3 match: the player's deck, two computer decks,
 * and a scrolling list of the pooled cards from the player leader's faction that no deck uses. The
 * three decks are read from local key-value storage at start, rebuilt when incomplete, and written
 * back when the object is destroyed. Every card widget comes from one pool keyed by card id. Each
 * refresh hides a deck's previous widgets, places that deck's cards again, and then lays out the
 * list. Dragging a list card onto a deck card, or the reverse, writes the outside card into that
 * deck slot and refreshes everything. The start button uploads all three decks, waits for three
 * completion flags, and then switches to the match scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using Fenreto;
using WWWResponse;

/// <summary>
/// Lobby screen for editing the player deck and both AI decks by drag and drop. Widget placement
/// always follows the three DeckInfo objects, which are the source of truth.
/// </summary>
public class ArcadeModeLobby_MakeDeck_Ai3vs3 : ArcadeModeLobby_Base
{
    /// <summary>
    /// Tells which deck a drop involves, as found by GetCheckType. NONE means neither card is in
    /// any deck.
    /// </summary>
    private enum DeckType
    {
        NONE = 0,

        MY_DECK,
        AI_1_DECK,
        AI_2_DECK,
    }

    [SerializeField]
    private GameObject root;
    [SerializeField]
    private UIScrollView listAreaScroll;
    [SerializeField]
    private UIGrid deckAreaGrid;

    [SerializeField]
    private Transform myDeckAreaLeader;
    [SerializeField]
    private UIGrid myDeckAreaGrid;
    [SerializeField]
    private UILabel myNameLabel;
    [SerializeField]
    private UILabel myCostLabel;
    [SerializeField]
    private GameObject myEraSkillToggle;
    [SerializeField]
    private UILabel myEraSkillText;
    [SerializeField]
    private GameObject myNoneEraSkillToggle;

    [SerializeField]
    private Transform ai1DeckAreaLeader;
    [SerializeField]
    private UIGrid ai1DeckAreaGrid;
    [SerializeField]
    private UILabel ai1NameLabel;
    [SerializeField]
    private UILabel ai1CostLabel;
    [SerializeField]
    private GameObject ai1EraSkillToggle;
    [SerializeField]
    private UILabel ai1EraSkillText;
    [SerializeField]
    private GameObject ai1NoneEraSkillToggle;

    [SerializeField]
    private Transform ai2DeckAreaLeader;
    [SerializeField]
    private UIGrid ai2DeckAreaGrid;
    [SerializeField]
    private UILabel ai2NameLabel;
    [SerializeField]
    private UILabel ai2CostLabel;
    [SerializeField]
    private GameObject ai2EraSkillToggle;
    [SerializeField]
    private UILabel ai2EraSkillText;
    [SerializeField]
    private GameObject ai2NoneEraSkillToggle;

    [SerializeField]
    private CardItem cardPrefab;
    [SerializeField]
    private UIPanel dragPanel;
    /// <summary>
    /// Value passed to Util.CardDrag.IsDragThreshold_UpDown. A pressed card is only picked up once
    /// that check reports the threshold passed.
    /// </summary>
    [SerializeField]
    private float dragThreshold_Ratio = 0.13f;

    [SerializeField]
    private AudioClip changeSe;

    /// <summary>
    /// Pool holding one widget per card id, filled by GetCard. The code here never destroys
    /// widgets; it only hides them and re-parents them.
    /// </summary>
    private Dictionary<int, CardItem> cardDic = new Dictionary<int, CardItem>();

    /// <summary>
    /// Widgets currently shown in each deck, in slot order. InitCardItem empties each list at the
    /// start of that deck's refresh. UpdateAllDeckUIAsync reads entry 0 of myCardItemList as the
    /// leader.
    /// </summary>
    private List<CardItem> myCardItemList = new List<CardItem>();
    private List<CardItem> ai1CardItemList = new List<CardItem>();
    private List<CardItem> ai2CardItemList = new List<CardItem>();
    /// <summary>
    /// dragging is non-null only between SelectCard and DeselectCard. pressed holds the card whose
    /// pulse tween may be running, and it is only cleared by an immediate StopTouchTween.
    /// </summary>
    private CardItem dragging;
    private CardItem pressed;
    /// <summary>
    /// Unique-highlight state saved at press time, so a release without a drag can restore it.
    /// </summary>
    private bool isTempUnique;
    private bool isTempEra;

    /// <summary>
    /// Card ids per slot for the three decks. Slot 0 holds the leader.
    /// </summary>
    private DeckInfo myDeckInfo = new DeckInfo();
    private DeckInfo ai1DeckInfo = new DeckInfo();
    private DeckInfo ai2DeckInfo = new DeckInfo();

    private int prevCardID = 0;
    private int prevUniqueCardID = 0;
    /// <summary>
    /// Set by the three upload callbacks in OnClick_Start and polled by WaitDeckUpdateAndStart.
    /// </summary>
    private bool updateMyCardList;
    private bool updateAi1CardList;
    private bool updateAi2CardList;

    protected void Start()
    {
        // Starts the pool, deck loading and animated first layout.
        StartCoroutine( InitAsync() );
        base.Start();
    }

    protected void OnDestroy()
    {
        // Persists all three decks. SaveDeckInfo reads slots 0 to CARD_IN_DECK_MAX_COUNT - 1 of
        // each deck.
        SaveDeckInfo();
    }

    private void OnApplicationPause(bool _isPaused)
    {
    }

    public override void InitUI()
    {
        UpdateUI();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        UpdateDeckUI();
    }

    /// <summary>
    /// Deck passes run before the list pass. InitCardItem hides a card swapped out of a deck, and
    /// only UpdateAllDeckUI shows it again in the list. The list pass also reads myCardItemList[0],
    /// which the player pass has just rebuilt.
    /// </summary>
    public void UpdateDeckUI()
    {
        UpdateMyDeckUI();
        UpdateAi1DeckUI();
        UpdateAi2DeckUI();
        UpdateAllDeckUI();
    }

    //============================================================
    // 초기화 함수
    //============================================================
    private IEnumerator InitAsync()
    {
        
        // The pool must exist before InitDeckInfo, because CheckDeckInfo picks AI cards only from
        // widgets already in cardDic.
        InitCardResource();
        InitDeckInfo();
        InitContainer();
        // One frame passes before the animated passes. Each pass then yields per card, so the
        // decks fill in visibly.
        yield return null;

        // Each pass is awaited in turn, so the list is built only after all three decks are
        // placed.
        yield return StartCoroutine(UpdateMyDeckUIAsync(true));
        yield return StartCoroutine(UpdateAi1DeckUIAsync(true));
        yield return StartCoroutine(UpdateAi2DeckUIAsync(true));
        yield return StartCoroutine(UpdateAllDeckUIAsync(true));
    }

    private void InitCardResource()
    {
        // Creates a pooled widget for every card that IgnoreCardData keeps. At start these widgets
        // are the candidates CheckDeckInfo chooses from.
        IListMap<int, CardProperty> _cardData = GameBridge.GetCardContainer();
        List<CardProperty> _dataList = new List<CardProperty>();
        for (int i = 0; i < _cardData.Count; i++)
        {
            CardProperty _property = _cardData.GetAt(i);

            if(IgnoreCardData(_property) == true)
            {
                continue;
            }

            _dataList.Add(_property);
        }

        for (int i = 0; i < _dataList.Count; i++)
        {
            GetCard((int)_dataList[i].CARD_ID);
        }
    }

    /// <summary>
    /// Hides every pooled widget and parks it under this object at the origin. The item lists are
    /// left as they are; the next InitCardItem handles them.
    /// </summary>
    private void ResetAllCard()
    {
        foreach (KeyValuePair<int, CardItem> _pair in cardDic)
        {
            CardItem _card = _pair.Value;
            _card.SetActive(false);
            _card.transform.parent = this.transform;
            _card.transform.localPosition = Vector3.zero;
        }
    }

    private void InitDeckInfo()
    {
        ReadDeckInfo();
        CheckDeckInfo();
    }

    /// <summary>
    /// Fills any deck that has fewer than CARD_IN_DECK_MAX_COUNT entries. Full decks loaded from
    /// storage are kept unchanged.
    /// </summary>
    private void CheckDeckInfo()
    {
        // An incomplete player deck is replaced by a clone of the user's current deck data.
        if (myDeckInfo.Count < MainSystem.CARD_IN_DECK_MAX_COUNT)
        {
            myDeckInfo = MainSystem.user.GetCurrentDeckData().Clone();
        }

        // The faction is the thousands part of the leader id; for example, leader 1005 gives
        // faction 1. Both AI decks draw only from this faction.
        int factionId = myDeckInfo.LeaderCardID / 1000;

        // Slot 0 asks for a LEADER, slot 1 for a UNIQUE bound to that leader, and every other slot
        // for EPIC or lower.
        if (ai1DeckInfo.Count < MainSystem.CARD_IN_DECK_MAX_COUNT)
        {
            ai1DeckInfo.Clear();
            for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
            {
                CardGradeEnum _gradeEnum = CardGradeEnum.EPIC;
                switch (i)
                {
                    case 0: _gradeEnum = CardGradeEnum.LEADER; break;
                    case 1: _gradeEnum = CardGradeEnum.UNIQUE; break;
                }

                // At slot 0 the deck is still empty, so -1 is passed. From slot 1 on, the leader
                // just added is used to find a unique card bound to it.
                int _leaderId = ai1DeckInfo.Count <= 0 ? -1 : ai1DeckInfo.LeaderCardID;
                int _cardId = GetAvailableCardByGrade(_gradeEnum, _leaderId, factionId);
                // When no free unique card is bound to the leader, slot 1 takes an epic-or-lower
                // card instead. Other slots keep 0 when nothing is found.
                if (_cardId == 0 && _gradeEnum == CardGradeEnum.UNIQUE)
                {
                    _cardId = GetAvailableCardByGrade(CardGradeEnum.EPIC, _leaderId, factionId);
                }

                // An added card counts as used at once through IsUsedCard, so later slots skip it.
                ai1DeckInfo.Add(i, _cardId);
            }
        }

        // Same build as ai1. It runs second, so it skips every card ai1 already took.
        if (ai2DeckInfo.Count < MainSystem.CARD_IN_DECK_MAX_COUNT)
        {
            ai2DeckInfo.Clear();
            for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
            {
                CardGradeEnum _gradeEnum = CardGradeEnum.EPIC;
                switch (i)
                {
                    case 0: _gradeEnum = CardGradeEnum.LEADER; break;
                    case 1: _gradeEnum = CardGradeEnum.UNIQUE; break;
                }

                int _leaderId = ai2DeckInfo.Count <= 0 ? -1 : ai2DeckInfo.LeaderCardID;
                int _cardId = GetAvailableCardByGrade(_gradeEnum, _leaderId, factionId);
                if (_cardId == 0 && _gradeEnum == CardGradeEnum.UNIQUE)
                {
                    _cardId = GetAvailableCardByGrade(CardGradeEnum.EPIC, _leaderId, factionId);
                }

                ai2DeckInfo.Add(i, _cardId);
            }
        }
    }

    private void InitContainer()
    {
        IListMap<int, CardProperty> _cardData = GameBridge.GetCardContainer();
        for (int i = 0; i < _cardData.Count; i++)
        {
            CardProperty _property = _cardData.GetAt(i);

            if (IgnoreCardData(_property) == true)
            {
                continue;
            }
        }

        CardProperty _leaderProperty = GameBridge.GetCardProperty( myDeckInfo.LeaderCardID );
    }

    /// <summary>
    /// Returns the first pooled card, in dictionary enumeration order, that is unused by all three
    /// decks and belongs to factionId. For LEADER the grade must equal LEADER exactly. Other grades
    /// accept any card whose grade value is not above the requested one. UNIQUE additionally
    /// requires the card's BOUND to equal leaderId.
    /// </summary>
    private int GetAvailableCardByGrade(CardGradeEnum gradeEnum, int leaderId, int factionId)
    {
        foreach(KeyValuePair<int, CardItem> _pair in cardDic)
        {
            int _cardId = _pair.Value.CardId;
            if(IsUsedCard(_cardId) == false && _pair.Value.FactionId == factionId)
            {
                CardProperty _property = GameBridge.GetCardProperty(_cardId);
                if(gradeEnum == CardGradeEnum.LEADER)
                {
                    if(_property.GRADE.Value != (int)CardGradeEnum.LEADER)
                    {
                        continue;
                    }
                    return _cardId;
                }
                else
                {
                    // Lower or equal grade values pass. For example, a request for EPIC also
                    // accepts any card graded at or below EPIC's value.
                    if(_property.GRADE.Value <= (int)gradeEnum)
                    {
                        if(gradeEnum != CardGradeEnum.UNIQUE)
                        {
                            return _cardId;
                        }

                        if((int)_property.BOUND == leaderId)
                        {
                            return _cardId;
                        }
                    }
                }
            }
        }

        // 0 means no free card matched.
        return 0;
    }


    //============================================================
    // 업데이트 함수
    //============================================================
    private IEnumerator UpdateMyDeckUIAsync(bool _isInit)
    {
        // Returns last pass's widgets to the hidden pool first. That moves them under this object,
        // so the parent check below fires for them again and SlotId is reassigned.
        InitCardItem(myCardItemList);

        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            DeckData _data = myDeckInfo[i];
            // Stamps the slot index onto the deck entry.
            _data.SlotId = i;

            CardItem _card = GetCard(_data.CardId);
            myCardItemList.Add(_card);
            // The leader goes to its own anchor; other cards go into the grid.
            Transform _area = _card.IsLeader == false ? myDeckAreaGrid.transform : myDeckAreaLeader;
            if (_card.transform.parent != _area)
            {
                // SlotId is what GetUpdatedDeckList uses to find the slot to replace when a card
                // is dropped on this one.
                _card.SlotId = i;
                _card.transform.parent = _area;
                _card.transform.localPosition = Vector3.zero;
                _card.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(_card.gameObject);
            }
            // Clears list-only states such as select, not-found, unique and restrict, which a card
            // may carry from the list.
            _card.UpdateSelectUI(false);
            _card.UpdateNotFoundUI(false, true);
            _card.UpdateAvailableUniqueUI(false);
            _card.UpdateRestrictUI(false);
            _card.SetActive(true);

            // During the animated first fill, the grid is laid out after each non-leader card so
            // cards appear one by one.
            if (_isInit == true)
            {
                if (_card.IsLeader == false)
                {
                    myDeckAreaGrid.Reposition();
                }
            }
            // When UpdateMyDeckUI drains this enumerator, the yield only ends one MoveNext step,
            // so the whole deck is placed in the same frame.
            yield return null;
        }
        // Final layout runs in both modes, so a synchronous refresh still repositions the grid.
        myDeckAreaGrid.Reposition();
    }

    /// <summary>
    /// Same steps as UpdateMyDeckUIAsync, applied to ai1DeckInfo and the ai1 widgets.
    /// </summary>
    private IEnumerator UpdateAi1DeckUIAsync(bool _isInit)
    {
        InitCardItem(ai1CardItemList);

        for (int i = 0; i < ai1DeckInfo.Count; i++)
        {
            DeckData _data = ai1DeckInfo[i];
            _data.SlotId = i;

            CardItem _card = GetCard(_data.CardId);
            ai1CardItemList.Add(_card);
            Transform _area = _card.IsLeader == false ? ai1DeckAreaGrid.transform : ai1DeckAreaLeader;
            if (_card.transform.parent != _area)
            {
                _card.SlotId = i;
                _card.transform.parent = _area;
                _card.transform.localPosition = Vector3.zero;
                _card.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(_card.gameObject);
            }
            _card.UpdateSelectUI(false);
            _card.UpdateNotFoundUI(false, true);
            _card.UpdateAvailableUniqueUI(false);
            _card.UpdateRestrictUI(false);
            _card.SetActive(true);

            if (_isInit == true)
            {
                if (_card.IsLeader == false)
                {
                    ai1DeckAreaGrid.Reposition();
                }
            }
            yield return null;
        }
        ai1DeckAreaGrid.Reposition();
    }

    /// <summary>
    /// Same steps as UpdateMyDeckUIAsync, applied to ai2DeckInfo and the ai2 widgets.
    /// </summary>
    private IEnumerator UpdateAi2DeckUIAsync(bool _isInit)
    {
        InitCardItem(ai2CardItemList);

        for (int i = 0; i < ai2DeckInfo.Count; i++)
        {
            DeckData _data = ai2DeckInfo[i];
            _data.SlotId = i;

            CardItem _card = GetCard(_data.CardId);
            ai2CardItemList.Add(_card);
            Transform _area = _card.IsLeader == false ? ai2DeckAreaGrid.transform : ai2DeckAreaLeader;
            if (_card.transform.parent != _area)
            {
                _card.SlotId = i;
                _card.transform.parent = _area;
                _card.transform.localPosition = Vector3.zero;
                _card.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(_card.gameObject);
            }
            _card.UpdateSelectUI(false);
            _card.UpdateNotFoundUI(false, true);
            _card.UpdateAvailableUniqueUI(false);
            _card.UpdateRestrictUI(false);
            _card.SetActive(true);

            if (_isInit == true)
            {
                if (_card.IsLeader == false)
                {
                    ai2DeckAreaGrid.Reposition();
                }
            }
            yield return null;
        }
        ai2DeckAreaGrid.Reposition();
    }

    private IEnumerator UpdateAllDeckUIAsync(bool _isInit)
    {
        
        // Only the first fill resets the scroll position and clipping. Later refreshes keep where
        // the user scrolled.
        if (_isInit == true)
        {
            listAreaScroll.transform.localPosition = Vector3.zero;
            listAreaScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        }

        // Without a shown player deck there is no leader faction to filter by, so the list is left
        // untouched.
        if (myCardItemList.Count <= 0)
        {
            yield break;
        }

        List<CardProperty> _cardPropertys = new List<CardProperty>();
        // Slot 0 of the player deck is taken as the leader. Its faction filters the list, and
        // IsAvailable is judged against it.
        int _leaderFactionId = myCardItemList[0].FactionId;
        foreach (KeyValuePair<int, CardItem> _pair in cardDic)
        {
            if (_pair.Value.FactionId != _leaderFactionId)
            {
                continue;
            }

            // Cards in any of the three decks are excluded, so each card appears either in a deck
            // or in the list.
            if (IsUsedCard(_pair.Value.CardId) == true)
            {
                continue;
            }

            _cardPropertys.Add(GameBridge.GetCardProperty(_pair.Value.CardId));
        }

        CardProperty _leaderCardProp = GameBridge.GetCardProperty(myCardItemList[0].CardId);
        Func<CardProperty, CardProperty, int> _compareFirst = CardProperty.CompareGrade;
        Func<CardProperty, CardProperty, int> _compareSecond = CardProperty.CompareCost;
        Func<CardProperty, CardProperty, int> _compareThird = CardProperty.CompareType;
        // Sort order is availability for the leader first, then unlock state, grade, cost and
        // type. Card id comes last. Each step only breaks ties left by the previous ones.
        _cardPropertys.Sort((_a, _b) =>
        {
            int _compare = CardProperty.CompareAvailable(_a, _b, _leaderCardProp);

            if (_compare == 0)
            {
                _compare = CardProperty.CompareUnlock(_a, _b);
            }

            if (_compare == 0)
            {
                _compare = _compareFirst(_a, _b);
            }

            if (_compare == 0)
            {
                _compare = _compareSecond(_a, _b);
            }

            if (_compare == 0)
            {
                _compare = _compareThird(_a, _b);
            }

            if (_compare == 0)
            {
                _compare = CardProperty.CompareCardId(_a, _b);
            }

            return _compare;
        });

        for (int i = 0; i < _cardPropertys.Count; i++)
        {
            CardProperty _cardProp = _cardPropertys[i];
            CardItem _card = GetCard((int)_cardProp.CARD_ID);

            _card.SetActive(true);
            // The name starts with the grade letter from GetCardSortCode. For example, epic card
            // 1203 becomes C_1203.
            _card.name = string.Format("{0}_{1}", GetCardSortCode(_cardProp), _card.CardId);
            UIDragScrollView _dragScroll = _card.GetComponent<UIDragScrollView>();
            if (_dragScroll != null)
            {
                _dragScroll.scrollView = listAreaScroll;
            }
            // -1 marks a list card, as opposed to a deck slot.
            _card.DeckId = -1;
            _card.SlotId = -1;
            // The dragged widget or a widget freed from a deck is re-parented here. Cards already
            // in the grid are left in place.
            if (_card.transform.parent != deckAreaGrid.transform)
            {
                _card.transform.parent = deckAreaGrid.transform;
                _card.transform.localScale = Vector3.one;
                NGUITools.MarkParentAsChanged(_card.gameObject);
            }

            bool _isInInventory = MainSystem.user.IsCardInInventory(_card.CardId);
            // Owned cards that IsAvailable rejects for the leader get the restricted look. Unowned
            // cards get the not-found look.
            _card.UpdateRestrictUI(_isInInventory == true && _card.IsAvailable(myCardItemList[0]) == false);
            _card.UpdateSelectUI(false);
            _card.UpdateDragUI(false);
            _card.UpdateNotFoundUI(_isInInventory == false, true);

            // Yields on i = 0, 10, 20 and so on, spreading the first fill over frames.
            if (i % 10 == 0)
            {
                yield return null;
            }
        }
        deckAreaGrid.Reposition();
        _cardPropertys.Clear();
    }

    /// <summary>
    /// Shows the average non-leader cost of the player deck. Slots holding 0 and the leader are
    /// skipped in the sum, but the divisor is always Count - 1.
    /// </summary>
    private void UpdateMyDeckCostUI()
    {
        CardProperty _cardProperty = myDeckInfo.LeaderCardProp;

        int _totalCost = 0;
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            if (myDeckInfo[i].CardId == 0)
            {
                continue;
            }

            CardProperty _prop = GameBridge.GetCardProperty(myDeckInfo[i].CardId);
            if (_prop.IsLeader == true)
            {
                continue;
            }

            _totalCost += (int)_prop.UNIT_COST;
        }

        // Rounds to one decimal. For example, 8 slots whose non-leader costs sum to 30 give 30 / 7
        // = 4.2857; times 10 that rounds to 43, and times 0.1 it shows 4.3.
        myCostLabel.text = StringTable.GetNumber("N1", (Mathf.RoundToInt(10f * _totalCost / (myDeckInfo.Count - 1)) * 0.1f));
    }

    private void UpdateMyDeckFactionUI()
    {
        CardProperty _cardProperty = myDeckInfo.LeaderCardProp;
        switch ((int)_cardProperty.FACTION)
        {
            case (int)FactionEnumValue.RED: break;
            case (int)FactionEnumValue.BLUE: break;
        }
    }

    //============================================================
    // 카드 관리
    //============================================================
    private string GetCardSortCode(CardProperty _property)
    {
        // Leader and unique flags are checked before the raw grade value, so they take precedence
        // over it.
        if (_property.IsLeader == true)
        {
            return "A";
        }

        if (_property.IsUnique == true)
        {
            return "B";
        }

        if (_property.GRADE.Value == (int)CardGradeEnum.EPIC)
        {
            return "C";
        }

        if (_property.GRADE.Value == (int)CardGradeEnum.RARE)
        {
            return "D";
        }

        if (_property.GRADE.Value == (int)CardGradeEnum.COMMON)
        {
            return "E";
        }

        return "F";
    }

    /// <summary>
    /// Detaches every widget in the list, hides it, and clears its deck and slot ids, then empties
    /// the list. Null entries are skipped.
    /// </summary>
    private void InitCardItem(List<CardItem> _list)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            CardItem _item = _list[i];
            if (_item == null)
            {
                continue;
            }
            _item.DeckId = -1;
            _item.SlotId = -1;
            _item.transform.parent = this.transform;
            _item.SetActive(false);
            NGUITools.MarkParentAsChanged(_item.gameObject);
        }
        _list.Clear();
    }

    /// <summary>
    /// Only slots with a stored key are added, so a missing key leaves that deck short and
    /// CheckDeckInfo rebuilds it. -1 is the default passed to GetInt.
    /// </summary>
    private void ReadDeckInfo()
    {
        for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
        {
            string _key = string.Format("Ai3vs3_player_{0}", i);
            if (DraveLioDK.HasKey(_key) == true)
            {
                myDeckInfo.Add(new DeckData(0, i, DraveLioDK.GetInt(_key, -1)));
            }

            _key = string.Format("Ai3vs3_ai1_{0}", i);
            if (DraveLioDK.HasKey(_key) == true)
            {
                ai1DeckInfo.Add(new DeckData(0, i, DraveLioDK.GetInt(_key, -1)));
            }

            _key = string.Format("Ai3vs3_ai2_{0}", i);
            if (DraveLioDK.HasKey(_key) == true)
            {
                ai2DeckInfo.Add(new DeckData(0, i, DraveLioDK.GetInt(_key, -1)));
            }
        }
    }

    /// <summary>
    /// Writes every slot's card id under the same keys that ReadDeckInfo reads. It assumes each
    /// deck holds CARD_IN_DECK_MAX_COUNT entries, which CheckDeckInfo sets up.
    /// </summary>
    private void SaveDeckInfo()
    {
        for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
        {
            {
                string _key = string.Format("Ai3vs3_player_{0}", i);
                DraveLioDK.SetInt(_key, myDeckInfo[i].CardId);
            }

            {
                string _key = string.Format("Ai3vs3_ai1_{0}", i);
                DraveLioDK.SetInt(_key, ai1DeckInfo[i].CardId);
            }

            {
                string _key = string.Format("Ai3vs3_ai2_{0}", i);
                DraveLioDK.SetInt(_key, ai2DeckInfo[i].CardId);
            }
        }
    }

    /// <summary>
    /// Skips disabled cards, wildcards and cards the user does not own.
    /// </summary>
    private bool IgnoreCardData(CardProperty _property)
    {
        if (_property.IsDisabled == true)
        {
            return true;
        }

        if (_property.IsWildCard == true)
        {
            return true;
        }

        //카드 인벤
        if (MainSystem.user.IsCardInInventory((int)_property.CARD_ID) == false)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Arguments are swapped, so higher grade values sort first.
    /// </summary>
    private int CompareToGrade(CardProperty p1, CardProperty p2)
    {
        return p2.GRADE.Value.CompareTo(p1.GRADE.Value); // p1, p2 반대로 
    }

    /// <summary>
    /// True only when the list is non-empty and its first entry's grade value is below the
    /// property's. An empty list gives false.
    /// </summary>
    private bool IsHighGrade(List<CardProperty> compareList, CardProperty property)
    {
        if (compareList.Count > 0)
        {
            if (compareList[0].GRADE.Value < property.GRADE.Value)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns the pressed card into the dragged one. Scrolling is stopped so the list does not move
    /// under the finger.
    /// </summary>
    private void SelectCard(CardItem _select)
    {
        listAreaScroll.enabled = false;
        // Immediately ends the pulse, restores scale 1 and clears pressed before pressed is set
        // again below.
        StopTouchTween(true);

        dragging = _select;
        dragging.UpdateDragUI(true);
        // Moving under dragPanel draws the card above the decks and the list while it follows the
        // touch.
        dragging.transform.parent = dragPanel.transform;
        // With its own collider off, UICamera.hoveredObject at release reports the card under the
        // dragged one.
        dragging.GetComponent<Collider2D>().enabled = false;

        pressed = dragging;
        pressed.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear);

        NGUITools.MarkParentAsChanged(dragging.gameObject);
    }

    /// <summary>
    /// Returns the pooled widget for a card id, creating it on the first request. It refreshes the
    /// widget from the user's CardData on every call.
    /// </summary>
    public CardItem GetCard(int _cardId)
    {
        CardItem _card = null;
        if (cardDic.TryGetValue(_cardId, out _card) == false)
        {
            // Handlers are attached only when the widget is created, so each pooled widget is
            // subscribed once.
            _card = cardDic[_cardId] = ResourceManager.Instantiate(cardPrefab) as CardItem;
            _card.SetActive(false);
            _card.transform.parent = this.transform;
            _card.transform.localPosition = Vector3.zero;
            _card.OnClickEvent += OnCardClick;
            _card.OnPressEvent += OnCardPress;
            _card.OnLongPressEvent += OnCardLongPress;
        }

        CardData _data = MainSystem.user.GetCard(_cardId);
        _card.UpdateUI(_cardId, _data, CardInfoEnum.PLAYERINFO_CARDINFO_MY);
        _card.UpdateLevelUI(_data);
        _card.UpdateCountUI(0);
        return _card;
    }

    /// <summary>
    /// Opens the info popup in owned mode when the card is in the inventory, otherwise in other
    /// mode. It also clears that card's alarm.
    /// </summary>
    private void OnCardClick(CardItem _card)
    {
        CardInfoEnum _type = CardInfoEnum.PLAYERINFO_CARDINFO_OTHER;
        if (MainSystem.user.IsCardInInventory(_card.CardId) == true)
        {
            _type = CardInfoEnum.PLAYERINFO_CARDINFO_MY;
        }
        else
        {
            _type = CardInfoEnum.PLAYERINFO_CARDINFO_OTHER;
        }

        CardInfoPopup.Show(_card, _type);

        MainSystem.alarm.Card.Clear(_card.CardId);
    }

    private void OnCardPress(CardItem _card)
    {
        // Restricted cards ignore presses completely, so they can neither be dragged nor pulse.
        if (_card.IsAreaRestrictToggle() == true )
        {
            return;
        }

        // Removing before adding keeps a single subscription even if a press repeats without a
        // release.
        _card.OnDragEvent -= OnCardDrag;
        _card.OnDragEvent += OnCardDrag;

        _card.OnReleaseEvent -= OnCardRelease;
        _card.OnReleaseEvent += OnCardRelease;

        pressed = _card;
        // The unique highlight is hidden during the press. Its previous state is saved so
        // OnCardRelease can put it back.
        isTempUnique = pressed.IsAreaAvailableUniqueToggle();

        pressed.UpdateSelectUI(true);
        pressed.UpdateAvailableUniqueUI(false);

        // Endless 1.1x yoyo pulse that runs until StopTouchTween kills it.
        pressed.transform.DOScale(1.1f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnCardLongPress(CardItem _card)
    {
    }

    private void OnCardDrag(CardItem _card, Vector2 _delta)
    {
        // The card is picked up only on the first drag event that passes the vertical threshold.
        if (dragging == null && Util.CardDrag.IsDragThreshold_UpDown(dragThreshold_Ratio))
        {
            SelectCard(_card);
        }

        if (dragging != null)
        {
            // Places the card at the touch point converted to world space by the UI camera.
            dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        }
        else
        {
            // A horizontal move over 10 pixels without a pickup is treated as scrolling and ends
            // the pulse.
            if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10)
            {
                StopTouchTween(false);
            }
        }
    }

    /// <summary>
    /// Ends a press. A plain tap only restores the unique highlight. A drag resolves the hovered
    /// card into a swap pair.
    /// </summary>
    private void OnCardRelease(CardItem _card)
    {
        StopTouchTween(false);
        _card.OnDragEvent -= OnCardDrag;
        _card.OnReleaseEvent -= OnCardRelease;

        if (dragging == null)
        {
            _card.UpdateAvailableUniqueUI(isTempUnique);
            return;
        }

        // The drop target is whatever NGUI reports as hovered. A drop on anything other than a
        // CardItem leaves both cards null, and the refresh snaps everything back.
        GameObject _objHover = UICamera.hoveredObject;
        CardItem _src = null;
        CardItem _dest = null;

        Debug.LogWarning(string.Format("OnCardRelease : {0}", _objHover), null, LogFilter.SYSTEM);
        if (_objHover != null)
        {
            CardItem _card01 = _objHover.GetComponent<CardItem>();
            if (_card01 != null)
            {
                // _src becomes the card inside the chosen deck and _dest the card from outside it.
                // Example: dragging list card 1203 onto player deck card 1105 gives _src 1105 and
                // _dest 1203. A drop where both or neither card belongs to that deck leaves both
                // null.
                switch (GetCheckType(dragging, _card01))
                {
                    case DeckType.MY_DECK:
                        if (IsMyCard(_card01.CardId) && !IsMyCard(dragging.CardId))
                        {
                            _src = _card01;
                            _dest = dragging;
                        }
                        else if (!IsMyCard(_card01.CardId) && IsMyCard(dragging.CardId))
                        {
                            _src = dragging;
                            _dest = _card01;
                        }
                        break;
                    case DeckType.AI_1_DECK:
                        if (IsAi1Card(_card01.CardId) && !IsAi1Card(dragging.CardId))
                        {
                            _src = _card01;
                            _dest = dragging;
                        }
                        else if (!IsAi1Card(_card01.CardId) && IsAi1Card(dragging.CardId))
                        {
                            _src = dragging;
                            _dest = _card01;
                        }
                        break;
                    case DeckType.AI_2_DECK:
                        if (IsAi2Card(_card01.CardId) && !IsAi2Card(dragging.CardId))
                        {
                            _src = _card01;
                            _dest = dragging;
                        }
                        else if (!IsAi2Card(_card01.CardId) && IsAi2Card(dragging.CardId))
                        {
                            _src = dragging;
                            _dest = _card01;
                        }
                        break;
                }
            }
        }

        // The drag must end before UpdateChange, whose refresh re-parents the dragged widget. The
        // pair is passed reversed, so UpdateChange receives the outside card as _src and the deck
        // card as _dest.
        DeselectCard();
        UpdateChange(_dest, _src);
    }

    /// <summary>
    /// Only restores the collider and scrolling. The widget stays under dragPanel until the
    /// following refresh re-parents it.
    /// </summary>
    private void DeselectCard()
    {
        dragging.GetComponent<Collider2D>().enabled = true;
        dragging = null;
        listAreaScroll.enabled = true;
    }

    /// <summary>
    /// The player deck is checked first, then ai1, then ai2, so the first deck containing either
    /// card wins.
    /// </summary>
    private DeckType GetCheckType(CardItem _src, CardItem _dest)
    {
        if (IsMyCard(_src.CardId) || IsMyCard(_dest.CardId))
        {
            return DeckType.MY_DECK;
        }

        if (IsAi1Card(_src.CardId) || IsAi1Card(_dest.CardId))
        {
            return DeckType.AI_1_DECK;
        }

        if (IsAi2Card(_src.CardId) || IsAi2Card(_dest.CardId))
        {
            return DeckType.AI_2_DECK;
        }

        return DeckType.NONE;
    }

    /// <summary>
    /// Runs the coroutine to completion in one call by stepping MoveNext until it ends; the
    /// per-card yields are skipped.
    /// </summary>
    private void UpdateMyDeckUI()
    {
        IEnumerator _routine = UpdateMyDeckUIAsync(false);
        while (_routine.MoveNext()) ;
    }
    
    private void UpdateAi1DeckUI()
    {
        IEnumerator _routine = UpdateAi1DeckUIAsync(false);
        while (_routine.MoveNext()) ;
    }

    private void UpdateAi2DeckUI()
    {
        IEnumerator _routine = UpdateAi2DeckUIAsync(false);
        while (_routine.MoveNext()) ;
    }

    private void UpdateAllDeckUI()
    {
        IEnumerator _routine = UpdateAllDeckUIAsync(false);
        while (_routine.MoveNext()) ;
    }

    /// <summary>
    /// _src is the incoming card and _dest the deck card it replaces. Every rejected or unmatched
    /// drop still calls UpdateDeckUI, so widgets return to their slots.
    /// </summary>
    private void UpdateChange(CardItem _src, CardItem _dest)
    {
        if (IsCanChangedDeck(_src, _dest) == true)
        {
            switch (GetCheckType(_src, _dest))
            {
                case DeckType.MY_DECK:
                    if (IsMyCard(_src))
                    {
                        UpdateDeckList(_src, _dest, myDeckInfo);
                    }
                    else
                    {
                        UpdateDeckUI();
                    }
                    break;
                case DeckType.AI_1_DECK:
                    if (IsAi1Card(_src))
                    {
                        UpdateDeckList(_src, _dest, ai1DeckInfo);
                    }
                    else
                    {
                        UpdateDeckUI();
                    }
                    break;
                case DeckType.AI_2_DECK:
                    if(IsAi2Card(_src))
                    {
                        UpdateDeckList(_src, _dest, ai2DeckInfo);
                    }
                    else
                    {
                        UpdateDeckUI();
                    }
                    break;
                case DeckType.NONE:
                    UpdateDeckUI();
                    break;
            }
        }
        else
        {
            UpdateDeckUI();
        }
    }

    /// <summary>
    /// This CardItem overload returns true when the card's id is absent from myDeckInfo.
    /// UpdateChange uses it to confirm that _src is the incoming card. The int overloads below
    /// answer membership.
    /// </summary>
    private bool IsMyCard(CardItem _src)
    {
        for(int i = 0; i < myDeckInfo.Count; i++)
        {
            if(myDeckInfo[i].CardId == _src.CardId)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as IsMyCard(CardItem) against ai1DeckInfo: true when the id is not in that deck.
    /// </summary>
    private bool IsAi1Card(CardItem _src)
    {
        for(int i = 0; i < ai1DeckInfo.Count; i++)
        {
            if(ai1DeckInfo[i].CardId == _src.CardId)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as IsMyCard(CardItem) against ai2DeckInfo: true when the id is not in that deck.
    /// </summary>
    private bool IsAi2Card(CardItem _src)
    {
        for (int i = 0; i < ai2DeckInfo.Count; i++)
        {
            if (ai2DeckInfo[i].CardId == _src.CardId)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Applies the swap to the deck data, plays the change sound and rebuilds all UI.
    /// </summary>
    private void UpdateDeckList(CardItem _src, CardItem _dest, DeckInfo deckInfo)
    {
        int[] _newList = GetUpdatedDeckList(deckInfo, _src, _dest);

        deckInfo.UpdateDeckList(_newList);
        AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
        UpdateUI();
    }

    /// <summary>
    /// Copies the deck's ids, replacing the one at _dest.SlotId with _src's id. Example: ids [1001,
    /// 1101, 1203] with _dest.SlotId 2 and _src 1210 give [1001, 1101, 1210].
    /// </summary>
    private int[] GetUpdatedDeckList(DeckInfo _deckInfo, CardItem _src, CardItem _dest)
    {
        int[] _newList = new int[_deckInfo.Count];
        int _prevCardID = 0;
        for (int i = 0; i < _deckInfo.Count; i++)
        {
            DeckData _data = _deckInfo[i];

            if (i == _dest.SlotId)
            {
                _newList[i] = _src.CardId;
                prevCardID = _data.CardId;
            }
            else
            {
                if (prevUniqueCardID != 0 && _prevCardID != 0)
                {
                    if (_data.CardId == prevUniqueCardID)
                    {
                        _newList[i] = _prevCardID;
                    }
                    else
                    {
                        _newList[i] = _data.CardId;
                    }
                }
                else
                {
                    _newList[i] = _data.CardId;
                }
            }
        }
        return _newList;
    }
    
    /// <summary>
    /// A swap needs both cards, the same leader status (a leader only replaces a leader), different
    /// ids, and neither card restricted.
    /// </summary>
    private bool IsCanChangedDeck(CardItem _src, CardItem _dest)
    {
        if (_src == null || _dest == null)
        {
            return false;
        }

        if(_src.IsLeader != _dest.IsLeader)
        {
            return false;
        }

        if(_src.CardId == _dest.CardId)
        {
            return false;
        }
        
        if(_src.IsAreaRestrictToggle() == true || _dest.IsAreaRestrictToggle() == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ends the press pulse. Immediate mode snaps the scale to 1 and forgets pressed. Otherwise the
    /// card eases back to 1 over 0.25 s and stays in pressed.
    /// </summary>
    private void StopTouchTween(bool _isImmediate)
    {
        if(pressed == null)
        {
            return;
        }
        
        pressed.UpdateSelectUI(false);
        // Kills running tweens on the transform without completing them, so the pulse stops where
        // it is.
        pressed.transform.DOKill(false);
        if(_isImmediate == true)
        {
            pressed.transform.localScale = Vector3.one;
            pressed = null;
        }
        else
        {
            pressed.transform.DOScale(1f, 0.25f).SetEase(Ease.Linear);
        }
    }

    //============================================================
    // 덱 관리
    //============================================================
    private bool IsMyCard(int cardId)
    {
        for(int i = 0; i < myDeckInfo.Count; i++)
        {
            if(myDeckInfo[i].CardId == cardId)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsAi1Card(int cardId)
    {
        for(int i = 0; i < ai1DeckInfo.Count; i++)
        {
            if(ai1DeckInfo[i].CardId == cardId)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsAi2Card(int cardId)
    {
        for(int i = 0; i < ai2DeckInfo.Count; i++)
        {
            if(ai2DeckInfo[i].CardId == cardId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any of the three decks holds the id.
    /// </summary>
    private bool IsUsedCard(int cardId)
    {
        if(IsMyCard(cardId) || IsAi1Card(cardId) || IsAi2Card(cardId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hides every pooled widget and sets CurrentDeckId when the user's faction is not Dark. It
    /// then rebuilds all decks from scratch.
    /// </summary>
    public void OnClick_DarkFaction()
    {
        ResetAllCard();

        if (MainSystem.user.CurrentFactionId != TeamType.Dark.ToInt())
        {
            MainSystem.user.CurrentDeckId = 201;
        }

        // Clearing sets every Count to zero, which forces all three rebuild branches in
        // CheckDeckInfo, including cloning the user's current deck.
        myDeckInfo.Clear();
        ai1DeckInfo.Clear();
        ai2DeckInfo.Clear();
        CheckDeckInfo();
        UpdateDeckUI();
    }

    /// <summary>
    /// Same as OnClick_DarkFaction, for the Light faction and its deck id.
    /// </summary>
    public void OnClick_LightFaction()
    {
        ResetAllCard();

        if(MainSystem.user.CurrentFactionId != TeamType.Light.ToInt())
        {
            MainSystem.user.CurrentDeckId = 101;
        }

        myDeckInfo.Clear();
        ai1DeckInfo.Clear();
        ai2DeckInfo.Clear();
        CheckDeckInfo();
        UpdateDeckUI();
    }

    /// <summary>
    /// Uploads the player deck and both AI decks, then waits for all three callbacks before loading
    /// the match.
    /// </summary>
    public void OnClick_Start()
    {
        var playerDeckFactId = myDeckInfo.LeaderCardID / 1000;
        // The computer side takes the other faction: 1 gives 2, and any other value gives 1.
        var CpuDeckFactId = playerDeckFactId == 1 ? 2 : 1;

        //덱의 카드 리스트 만들기
        List<int> cardIdList = new List<int>();

        int[] _newList = new int[myDeckInfo.Count];
        for (int i = 0; i < myDeckInfo.Count; i++)
        {
            _newList[i] = myDeckInfo[i].CardId;
        }

        // Sends the player's slot ids under the current deck id.
        WWWHelper.UpdateDeckList(MainSystem.user.CurrentDeckId, _newList, delegate (WWWResponse.UpdateDeck _response)
        {
            // The flag is set only on success. A -1 result shows the error popup; other failures
            // return false.
            if (WWWError.IsSuccess(_response) == true)
            {
                updateMyCardList = true;
                return true;
            }
            else
            {
                if (_response.resultCode == -1)
                {
                    MainSystem.ui.main.Popup.CreateErrorPopup(_response, null);
                    return true;
                }
            }

            return false;
        });

        //Ai1 카드 리스트 
        for(int i = 0; i < ai1DeckInfo.Count; i++)
        {
            cardIdList.Add(ai1DeckInfo[i].CardId);
        }


         // AI deck ids are the CPU faction times 1000 plus 1 or 2; for example, CPU faction 2
         // gives 2001 and 2002.
         WWWHelper.UpdateAiDeckList( CpuDeckFactId * 1000 + 1, cardIdList, delegate(WWWResponse.UpdateAiDeckList _response)
        {
            // Both AI callbacks set their flag whatever the response holds.
            updateAi1CardList = true;
            return true;
        });


        //Ai2 카드 리스트
        cardIdList.Clear();
        for (int i = 0; i < ai2DeckInfo.Count; i++)
        {
            cardIdList.Add(ai2DeckInfo[i].CardId);
            
        }
        WWWHelper.UpdateAiDeckList(CpuDeckFactId * 1000 + 2, cardIdList, delegate (WWWResponse.UpdateAiDeckList _response)
        {
            updateAi2CardList = true;
            return true;
        });

        StartCoroutine(WaitDeckUpdateAndStart());

    }

    /// <summary>
    /// Checks the three flags once per second, then sets the battle mode and hands the scene change
    /// to the system coroutine runner.
    /// </summary>
    IEnumerator WaitDeckUpdateAndStart()
    {
        while (!updateMyCardList || !updateAi1CardList || !updateAi2CardList)
        {
            yield return new WaitForSeconds(1.0f);
        }

        MainSystem.level.SetMode(BattleEnum.Arcade_AI_3vs3);
        MainSystem.RunSystemCoroutine(NextLoadLevel());
    }
    
    /// <summary>
    /// Disables the back button, and with camera events locked unloads the menu, hides the model
    /// and starts the change to the match scene. The lock is released after one frame.
    /// </summary>
    public IEnumerator NextLoadLevel()
    {
        BackButtonScope.Use = false;

        using (DisableCameraEventScope disscameraScope = DisableCameraEventScope.Lock())
        {
            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Model.Hide();
            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));

            yield return null;
        }
    }

    /// <summary>
    /// Rebuilds all three decks like the faction buttons, but without hiding widgets or changing
    /// the deck id.
    /// </summary>
    public void OnClick_Test1()
    {
        myDeckInfo.Clear();
        ai1DeckInfo.Clear();
        ai2DeckInfo.Clear();
        CheckDeckInfo();
        UpdateDeckUI();
    }
}
