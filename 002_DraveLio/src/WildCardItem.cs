/*
 * Shows one card under pivot, with its name, for a wild-card entry identified by changeCardID and
 * wildCardID.
 */
using UnityEngine;

public class WildCardItem : MonoBehaviour
{
    [SerializeField]
    private CardItem cardPrefab;

    [SerializeField]
    private Transform pivot;

    private CardItem item;

    public UILabel name;

    public int changeCardID = -1;

    public int wildCardID = -1;

    /// <summary>
    /// Stores both ids even when the card is unknown; only a found card gets an instance, its level
    /// and count UI, and its name.
    /// </summary>
    public void UpdateUI(int _changeCardID, int _wildCardID)
    {
        changeCardID = _changeCardID;
        wildCardID = _wildCardID;
        
        var cardData = MainSystem.user.GetCard(_changeCardID);

        if (cardData != null)
        {
            item = Object.Instantiate(this.cardPrefab);
            this.item.transform.parent = pivot;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.UpdateUI(this.changeCardID, 0, CardInfoEnum.WILD_CARD);
            item.UpdateLevelUI(cardData);
            item.UpdateCountUI(cardData);

            // Disables every BoxCollider2D under pivot so the shown copy registers no hits.
            var col = pivot.GetComponentsInChildren<BoxCollider2D>();
            foreach (var c in col)
            {
                c.enabled = false;
            }
            
            name.text = StringTable.GetCardName(_changeCardID);
        }
    }
}
