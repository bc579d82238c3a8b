/*
 * Shows one deck card: its B-variant portrait and its grade sprite, both looked up from the card
 * id.
 */
using UnityEngine;

public class SummaryItem : MonoBehaviour
{
	[SerializeField]
	private UISprite portraitSprite;

	[SerializeField]
	private UISprite gradeSprite;

	public void UpdateUI(int _cardId)
	{
		CardProperty cardProperty = GameBridge.GetCardProperty(_cardId);
		StringTable.GetPortraitB(portraitSprite, cardProperty.CARD_ID);
		StringTable.GetGradeSprite(gradeSprite, cardProperty.GRADE);
	}
}
