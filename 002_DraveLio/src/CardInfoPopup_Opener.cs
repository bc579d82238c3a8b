/*
 * Shows the card info popup for the given card, using the serialized info flags.
 */
using UnityEngine;

public class CardInfoPopup_Opener : MonoBehaviour
{
	[SerializeField]
	private CardInfoEnum _cardInfoEnum;

	public void OpenCardInfo(CardItem cardId)
	{
		CardInfoPopup.Show(cardId, _cardInfoEnum);
	}
}
