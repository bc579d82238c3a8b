/*
 * Builds the leader deck picker from MainSystem.user's deck list and sorts each deck into a
 * per-faction LeaderSelectGroup, which lays the decks into fixed DeckItem slots. UpdateDeckUI
 * first clears every group, locking all slots and wiring them to the expansion popup. It then
 * fills one slot per deck with click (ChangeDeck) and long-press (ShowSummary) handlers. Last, it
 * opens or closes each group depending on whether that group holds the current deck.
 * OpenLeaderList opens one group and closes the others, or goes to deck editing when the chosen
 * group is already open in the lobby.
 */
using System.Collections.Generic;
using DraveLio;
using System;
using UnityEngine;

public class LeaderSelect : MonoBehaviour
{
    [SerializeField] private LeaderSelectGroup[] factionGroupList;
    [SerializeField] private GameObject[] InduceChangeToggleList;

    private bool isFadeOut = false;
    public Action EnableDeckClickAction;
    public Action<DeckItem> DisableDeckClickAction;


    public void LockWidget()
    {

    }

    public void Start()
    {
        UpdateDeckUI(false);
    }

    private void ChangeDeck(DeckItem _deck)
    {
        // Clicks are ignored while this flag is true.
        if (isFadeOut == true) { return; }

        // Clicking the deck that is already current does nothing.
        if (MainSystem.user.CurrentDeckId != _deck.DeckId)
        {
            
            var prevDeckInfo = MainSystem.user.GetCurrentDeckData();
            MainSystem.user.CurrentDeckId = _deck.DeckId;
            var currentDeckInfo = MainSystem.user.GetCurrentDeckData();

            // On a faction switch, false is stored under the previous faction's key before the
            // toggles are recomputed for the new current faction.
            if (prevDeckInfo.LeaderCardProp.FACTION != currentDeckInfo.LeaderCardProp.FACTION)
            {
                DraveLioDK.SetBool($"InduceChangeLeader.{prevDeckInfo.LeaderCardProp.FACTION}", false);
                ShowInduceChangeAlarm();
            }

            if (EnableDeckClickAction != null) EnableDeckClickAction();
        }
    }

    private void ShowSummary(DeckItem _deck)
    {
        var _summary = Summary.Show(_deck);
        _summary.transform.parent = _deck.transform.parent;
        _summary.transform.localScale = Vector3.one;
        // Placed 160 units above the deck in its parent's local space.
        _summary.transform.localPosition = Vector3.up * 160;
    }

    public void OnDisableDeckClick(DeckItem itme)
    {
        PopupManager popup = MainSystem.ui.main.Popup;
        popup.CreatePopup<DeckExpansionPopup>().UpdateUI(itme);
    }

    public void UpdateDeckUI(bool isShow = true)
    {
        List<int> idxList = MainSystem.user.DeckIdList;
        
        // Separate slot counters per faction, so each group fills slots 0, 1, 2… in deck-list
        // order. A faction with more decks than its group has slots would index past the array.
        int darkIdx = 0;
        int lightIdx = 0;

        for (int j = 0; j < factionGroupList.Length; j++)
        {
            // Clearing first leaves slots that no deck fills locked and wired to the expansion
            // popup.
            factionGroupList[j].ClearDeckUI(OnDisableDeckClick);
        }

        for (int i = 0; i < idxList.Count; i++)
        {
            int _deckId = idxList[i];
            bool isSelected = _deckId == MainSystem.user.CurrentDeckId;

            int _cardId = MainSystem.user.GetLeaderCardId(_deckId);

            // FACTION 1 uses the dark counter and any other value uses the light one. The group
            // index is FACTION-1, so factionGroupList needs an entry for every faction that
            // appears.
            if (MainSystem.user.GetCard(_cardId).CardProp.FACTION == 1)
            {
                factionGroupList[MainSystem.user.GetCard(_cardId).CardProp.FACTION-1].UpdateDeckUI(darkIdx, _deckId, isSelected, _cardId, ChangeDeck, ShowSummary);
                darkIdx++;
            }
            else
            {
                factionGroupList[MainSystem.user.GetCard(_cardId).CardProp.FACTION-1].UpdateDeckUI(lightIdx, _deckId, isSelected, _cardId, ChangeDeck, ShowSummary);
                lightIdx++;

            }
        }

        for (int j = 0; j < factionGroupList.Length; j++)
        {
            // With isShow false the tweens snap instead of animating; Start passes false so the
            // first layout appears already in place.
            factionGroupList[j].UpdateGroupUI(isShow);
        }

        ShowInduceChangeAlarm();
    }

    private void ShowInduceChangeAlarm()
    {
        if(MainSystem.user.IsInvalid) { return; }

        if (MainSystem.user.MenuGuide.IsTier0()) { return; }

        // Reads true when the key was never stored.
        bool isInduceChange = DraveLioDK.GetBool($"InduceChangeLeader.{MainSystem.user.CurrentFactionId}", true);

        int _cardId = MainSystem.user.GetCurrentLeaderCardId();
        int factionID = MainSystem.user.GetCard(_cardId).CardProp.FACTION;

        for (int j = 0; j < InduceChangeToggleList.Length; j++)
        {
            // Toggle j is paired with FACTION j+1 and shown for every faction except the current
            // leader's. For example, with FACTION 2 and the flag true, toggle 0 is shown and
            // toggle 1 is hidden.
            InduceChangeToggleList[j].SetActive(isInduceChange && !(factionID - 1 == j));
        }
    }

    public void OpenLeaderList(LeaderSelectGroup factionGroup)
    {
        for (int i = 0; i < factionGroupList.Length; i++)
        {
            if (factionGroupList[i] == factionGroup)
            {
                // A second tap on a group that is already open goes to deck editing, but only
                // while a Lobby UI exists.
                if (factionGroupList[i].IsSelected && MainSystem.ui.Get<Lobby>() != null)
                {
                    MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.DeckEdit);
                    return;
                }

                factionGroupList[i].OpenGroup();
                // Opening a group makes that faction's current deck the active one.
                ChangeDeck(factionGroup.GetCurrentDeckItem());
            }
            else
            {
                factionGroupList[i].CloseGroup();
            }
        }
    }

    public DeckItem GetPreset(int _deckId)
    {
        for (int i = 0; i < factionGroupList.Length; i++)
        {
            DeckItem _item = factionGroupList[i].GetPreset(_deckId);
            if (_item != null) { return _item; }
        }
        return null;
    }
}

/// <summary>
/// One faction's panel of deck slots, slid open or shut by its tweeners. isSelected is true when it
/// holds the current deck or was opened.
/// </summary>
public class LeaderSelectGroup : MonoBehaviour
{
    [SerializeField] private DeckItem[] deckAreaItemList;
    [SerializeField] private TweenPosition[] moveTweener;
    [SerializeField] private TeamType faction;

    private bool isSelected;
    /// <summary>
    /// The last delegates subscribed are kept so the next UpdateDeckUI or ClearDeckUI call can
    /// unsubscribe them before subscribing new ones, which stops handlers from stacking up on the
    /// slots.
    /// </summary>
    public Action<DeckItem> OnEnableDeckClickAction;
    public Action<DeckItem> OnEnableLongPressAction;
    public Action<DeckItem> OnDisableDeckClickAction;

    public bool IsSelected
    {
        get { return isSelected; }
    }

    /// <summary>
    /// Looks up the faction's own current deck id. A faction other than Dark or Light uses id 0 and
    /// gets null unless a slot has DeckId 0.
    /// </summary>
    public DeckItem GetCurrentDeckItem()
    {
        int _deckId = 0;
        if (faction == TeamType.Dark)
        {
            _deckId = MainSystem.user.DarkCurrentDeckId;
        }
        else if (faction == TeamType.Light)
        {
            _deckId = MainSystem.user.LightCurrentDeckId;
        }

        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            if (deckAreaItemList[i] == null) { continue; }
            if (deckAreaItemList[i].DeckId == _deckId) { return deckAreaItemList[i]; }
        }
        return null;
    }

    public DeckItem GetContainDeckItem(int deckId)
    {
        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            if (deckAreaItemList[i] == null) { continue; }
            if (deckAreaItemList[i].DeckId == deckId) { return deckAreaItemList[i]; }
        }
        return null;
    }

    public void UpdateDeckUI(int _index, int _deckId, bool _isSelected, int _cardId, Action<DeckItem> OnDeckClick, Action<DeckItem> OnDeckLongPress = null)
    {
        DeckItem _item = deckAreaItemList[_index];
        _item.UpdateIndexUI(_deckId);
        _item.UpdateLeaderUI(_cardId, MainSystem.user.GetCard(_cardId));
        _item.UpdateSelectedUI(_isSelected);
        _item.transform.localScale = Vector3.one;
        _item.UpdateLockUI(false);

        // Removes handlers left from earlier Clear or Update calls, so a slot only answers with
        // the handler passed now.
        if (OnDisableDeckClickAction != null) { _item.OnClickEvent -= OnDisableDeckClickAction; }
        if (OnEnableDeckClickAction != null) { _item.OnClickEvent -= OnEnableDeckClickAction; }
        if (OnEnableLongPressAction != null) { _item.OnLongPressEvent -= OnEnableLongPressAction; }

        _item.OnClickEvent += OnDeckClick;
        _item.OnLongPressEvent += OnDeckLongPress;
        OnEnableDeckClickAction = OnDeckClick;
        OnEnableLongPressAction = OnDeckLongPress;

        // Only ever sets the flag to true, so the group counts as selected if any of its decks is
        // current; ClearDeckUI resets it.
        if (_isSelected)
        {
            isSelected = _isSelected;
        }
    }

    public void ClearDeckUI(Action<DeckItem> OnDisableDeckClick)
    {
        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            DeckItem _item = deckAreaItemList[i];
            _item.UpdateLockUI(true);
            _item.UpdateSelectedUI(false);
            _item.UpdateDefaultFaction(faction);

            if (OnDisableDeckClickAction != null) { _item.OnClickEvent -= OnDisableDeckClickAction; }
            if (OnEnableDeckClickAction != null) { _item.OnClickEvent -= OnEnableDeckClickAction; }
            if (OnEnableLongPressAction != null) { _item.OnLongPressEvent -= OnEnableLongPressAction; }

            // Every cleared slot opens the expansion popup until UpdateDeckUI gives it a deck.
            _item.OnClickEvent += OnDisableDeckClick;
        }
        OnDisableDeckClickAction = OnDisableDeckClick;
        isSelected = false;
    }

    public void UpdateGroupUI(bool isShow = true)
    {
        if (isSelected)
        {
            OpenGroup(isShow);
        }
        else
        {
            CloseGroup(isShow);
        }
    }

    public void OpenGroup(bool _isShow = true)
    {
        isSelected = true;
        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            deckAreaItemList[i].gameObject.SetActive(true);
        }

        for (int j = 0; j < moveTweener.Length; j++)
        {
            if (!_isShow)
            {
                // Snaps to the end position and stops the tweener, with no animation.
                moveTweener[j].transform.localPosition = moveTweener[j].to;
                moveTweener[j].tweenFactor = 1.0f;
                moveTweener[j].enabled = false;
            }
            else
            {
                moveTweener[j].PlayForward();
            }
        }
    }

    /// <summary>
    /// The snap path hides slot i for tweener i, so moveTweener must not be longer than
    /// deckAreaItemList. The animated path only plays the tweens in reverse and leaves the slots
    /// active.
    /// </summary>
    public void CloseGroup(bool _isShow = true)
    {
        isSelected = false;
        for (int i = 0; i < moveTweener.Length; i++)
        {
            if (!_isShow)
            {
                moveTweener[i].transform.localPosition = moveTweener[i].from;
                moveTweener[i].tweenFactor = 0.0f;
                moveTweener[i].enabled = false;
                deckAreaItemList[i].gameObject.SetActive(false);
            }
            else
            {
                moveTweener[i].PlayReverse();
            }
        }
    }

    /// <summary>
    /// Hides every slot, but only while the group is closed.
    /// </summary>
    public void HideGroup()
    {
        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            if (!isSelected)
            {
                deckAreaItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike GetContainDeckItem, this does not skip null slots.
    /// </summary>
    public DeckItem GetPreset(int _deckId)
    {
        for (int i = 0; i < deckAreaItemList.Length; i++)
        {
            if (deckAreaItemList[i].DeckId == _deckId) { return deckAreaItemList[i]; }
        }
        return null;
    }
}
