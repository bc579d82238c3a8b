/*
 * Shows one deck's leader card with a remaining-time label. The first UpdateUI creates a single
 * DeckItem under cardRoot, and later calls reuse it. OnClick passes this item to OnClickEvent
 * subscribers.
 */
using UnityEngine;
using System;

public class LeaderSlotItem : MonoBehaviour
{
    public event Action<LeaderSlotItem> OnClickEvent;
    
    public int DeckId { get; private set; }
    public int CardId { get; private set; }

    [SerializeField] private DeckItem deckPrefab = null;
    [SerializeField] private UILabel timeLabel = null;
    [SerializeField] private Transform cardRoot = null;

    private DeckItem deck = null;
    private Transform mTrans;
    /// <summary>
    /// Hides Component.transform with a lookup that is cached after the first read.
    /// </summary>
    public Transform transform
    {
        get
        {
            if (mTrans == null) { mTrans = base.transform; }
            return mTrans;
        }
    }


    public void UpdateUI(int _deckId, int _cardId, int _time)
    {
        DeckId = _deckId;
        CardId = _cardId;

        if (deck == null)
        {
            deck = ResourceManager.Instantiate<DeckItem>(deckPrefab);
            deck.gameObject.SetParent(cardRoot);
            // The embedded card's collider is disabled so it takes no clicks of its own.
            deck.GetComponent<BoxCollider2D>().enabled = false;
        }

        deck.UpdateLeaderUI(_cardId, MainSystem.user.GetCard(_cardId));
        deck.UpdateSelectedUI(true);

        // Times below 5 are raised to 5. A remaining time of 5 or less shows the within-seconds
        // text with 5, and 90 shows TimeUtil's formatted text.
        long remainTime = Mathf.Max(_time, 5);
        if (remainTime > 5)
        {
            timeLabel.text = TimeUtil.GetTimeText(remainTime);
        }
        else
        {
            timeLabel.text = string.Format(StringTable.Get("TIME_SEC_WITHIN"), remainTime);
        }
    }

    private void OnClick()
    {
        if (OnClickEvent != null) { OnClickEvent(this); }
    }

}
