/*
 * Holds one deck slot's deck, slot and card ids, built from a login response, copied from another
 * instance, or given directly.
 */
using UnityEngine;

public class DeckData 
{
	public int		DeckId;
	public int		SlotId;			
	public int		CardId;

	public bool		IsEraSkill;

	public DeckData(WWWResponse.Login.Deck _response)
	{
		DeckId = _response.deck_group;
		SlotId = _response.slot_id;
		CardId = _response.card_id;
	}

	public DeckData(DeckData org)
	{
		DeckId = org.DeckId;
		SlotId = org.SlotId;
		CardId = org.CardId;
		IsEraSkill = org.IsEraSkill;
	}

	/// <summary>
	/// Only the copy constructor sets IsEraSkill; here it keeps its default of false.
	/// </summary>
	public DeckData(int deckID, int sloatID, int cardID)
	{
		DeckId = deckID;
		SlotId = sloatID;
		CardId = cardID;
	}
}
