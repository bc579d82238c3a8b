/*
 * Shows one selectable card in a pick list. UpdateUI records the id, then builds the card's
 * visuals, but only when the game knows the card's properties. Whether the user owns the card
 * decides between the "known" and "unknown" display. UpdateSelectedUI toggles the selection
 * marker.
 */
using UnityEngine;

public class MissionSelectCardItem : MonoBehaviour
{
	public CardItem cardPrefab;

	public UILabel cardName;

	public GameObject select;

	public Transform pivot;

	public int currentCardID;

	/// <summary>
	/// currentCardID is stored even when the property lookup fails; in that case nothing else is
	/// drawn. Each call that passes the check instantiates another CardItem under pivot.
	/// </summary>
	public void UpdateUI(int cardID)
	{
		currentCardID = cardID;
		if (GameBridge.GetCardProperty(cardID) != null)
		{
			cardName.text = StringTable.GetCardName(cardID);
			CardItem cardItem = ResourceManager.Instantiate(cardPrefab);
			cardItem.transform.parent = pivot;
			cardItem.transform.localPosition = Vector3.zero;
			cardItem.transform.localScale = Vector3.one;
			// Turns off every 2D box collider under pivot, including the new card's, so the card
			// itself takes no clicks.
			BoxCollider2D[] componentsInChildren = pivot.GetComponentsInChildren<BoxCollider2D>();
			foreach (BoxCollider2D boxCollider2D in componentsInChildren)
			{
				boxCollider2D.enabled = false;
			}
			CardData card = MainSystem.user.GetCard(cardID);
			if (card != null)
			{
				cardItem.UpdateUI(cardID, 0, CardInfoEnum.SELECT_CARD_KNOWN);
				cardItem.UpdateNotFoundUI(false);
			}
			else
			{
				cardItem.UpdateUI(cardID, 0, CardInfoEnum.SELECT_CARD_UNKNOWN);
				cardItem.UpdateNotFoundUI(true);
			}
			// card is null for unowned cards and is passed to the level and count displays as is.
			cardItem.UpdateLevelUI(card);
			cardItem.UpdateCountUI(card);
		}
	}

	public void UpdateSelectedUI(bool active)
	{
		select.SetActive(active);
	}
}
