/*
 * NGUI deck tile showing a leader portrait plus selected, dimmed, locked and unusable states.
 * UpdateLeaderUI records the leader's card property, which FactionId and FactionName read; both
 * fall back to defaultFaction when no leader is set. NGUI's OnPress drives input: a press starts a
 * coroutine that raises OnLongPressEvent after UICamera's tooltipDelay, and the release raises
 * OnClickEvent or OnReleaseEvent depending on how long the touch lasted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

public class DeckItem : MonoBehaviour
{
    [SerializeField] FoilCardItem foilCard;
    [SerializeField] GameObject selectedToggle;
    [SerializeField] GameObject dimmedToggle;
    [SerializeField] GameObject hideToggle;
    [SerializeField] GameObject enableUseToggle;

    [SerializeField] TeamType defaultFaction = TeamType.Dark;

    CardProperty cardProp;

    void Awake()
    {
        // 사용가능한 덱으로 우선 Off
        enableUseToggle.SetActive(false);
    }

    // Implementation ----------------------------------- 
    public int DeckId { get; private set; }

    public int FactionId
    {
        get { return this.cardProp != null ? (int)this.cardProp.FACTION : (int)this.defaultFaction; }
    }

    public string FactionName
    {
        get { return this.cardProp != null ? StringTable.GetFaction((int)this.cardProp.FACTION) : StringTable.GetFaction(this.defaultFaction.ToInt()); }
    }

    public void UpdateDefaultFaction(TeamType faction)
    {
        this.defaultFaction = faction;
    }

    public void UpdateLockUI(bool isLock)
    {
        hideToggle.SetActive(isLock);
    }

    public void UpdateIndexUI(int _deckId)
    {
        DeckId = _deckId;
    }

    public void UpdateLeaderUI(int _cardId, int _foilId = 0)
    {
        cardProp = GameBridge.GetCardProperty(_cardId);
        foilCard.SetPortraitC(_cardId, _foilId);

        // Setting a leader always unhides the tile.
        UpdateLockUI(false);
    }

    public void UpdateLeaderUI(int _cardId, CardData _card)
    {
        int foilId = _card != null ? _card.GetFoilId() : 0;
        UpdateLeaderUI(_cardId, foilId);
    }

    public void UpdateSelectedUI(bool _isSelected)
    {
        selectedToggle.SetActive(_isSelected);
        dimmedToggle.SetActive(!_isSelected);

        foilCard.SetFrameEffectVisible(_isSelected);
    }

    public void UpdateDefaultUI()
    {
        selectedToggle.SetActive(false);
        dimmedToggle.SetActive(false);

        foilCard.SetFrameEffectVisible(false);
    }

    public void UpdateEnableUseUI(bool _isUsable)
    {
        // The toggle is shown when the deck is not usable, the reverse of the argument.
        enableUseToggle.SetActive(!_isUsable);
    }

    public event Action<DeckItem> OnClickEvent;
    public event Action<DeckItem> OnLongPressEvent;
    public event Action<DeckItem> OnReleaseEvent;

    Coroutine pressEnumerator;

    // Events ----------------------------------- 

    void OnPress(bool _isPressed)
    {
        // Stopping any pending coroutine first keeps a release, or a new press, from firing a
        // stale long press.
        if (pressEnumerator != null)
            StopCoroutine(pressEnumerator);

        if (_isPressed)
        {
            pressEnumerator = StartCoroutine(PressCoroutine());
        }
        else
        {
            pressEnumerator = null;

            // With tooltipDelay 0.5 s, a 0.3 s touch is a click, while a 0.8 s touch has already
            // fired the long press at 0.5 s and raises the release event here. Without a
            // long-press handler every release counts as a click, which is skipped while the model
            // is loading.
            if (OnLongPressEvent == null || UICamera.currentTouch.deltaTime < UICamera.current.tooltipDelay)
            {
                if (MainSystem.ui.main.Model.IsLoading == false && OnClickEvent != null)
                    OnClickEvent(this);
            }
            else
            {
                if (OnReleaseEvent != null)
                    OnReleaseEvent(this);
            }
        }
    }

    IEnumerator PressCoroutine()
    {
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(UICamera.current.tooltipDelay));

        if (OnLongPressEvent != null)
            OnLongPressEvent(this);
    }
}
