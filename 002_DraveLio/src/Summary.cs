/*
 * Shows a deck summary popup: Show instantiates the prefab, and UpdateUI adds one SummaryItem per
 * deck slot to a grid. It subscribes to the deck's release event so the summary destroys itself
 * when the deck is released, and OnDestroy removes that handler.
 */
using UnityEngine;

public class Summary : MonoBehaviour {
	[SerializeField]
	private SummaryItem prefab;

	[SerializeField]
	private UIGrid grid;

	private DeckItem deck;

	public void UpdateUI(DeckItem _deck) {
		deck = _deck;
		deck.OnReleaseEvent += OnDeckRelease;
		DeckInfo deckInfo = MainSystem.user.GetDeckInfo(deck.DeckId);
		for (int i = 0; i < deckInfo.Count; i++) {
			DeckData deckData = deckInfo[i];
			SummaryItem summaryItem = ResourceManager.Instantiate<SummaryItem>(prefab);
			summaryItem.name = string.Format("Item_{0}", deckData.SlotId);
			// Each item is parented to the grid with unit scale, and Reposition after the loop
			// lays out all items at once.
			summaryItem.transform.parent = grid.transform;
			summaryItem.transform.localScale = Vector3.one;
			summaryItem.UpdateUI(deckData.CardId);
		}
		grid.Reposition();
	}

	/// <summary>
	/// Unsubscribing stops the deck from holding a reference to a destroyed summary.
	/// </summary>
	private void OnDestroy() {
		if (deck != null) {
			deck.OnReleaseEvent -= OnDeckRelease;
		}
	}

	private void OnDeckRelease(DeckItem _deck) {
		Object.Destroy(base.gameObject);
	}

	public static Summary Show(DeckItem _deck) {
		GameObject item = ResourceManager.Load<GameObject>("UI/DeckSummary.prefab", false);
		Summary component = ResourceManager.Instantiate(item).GetComponent<Summary>();
		component.UpdateUI(_deck);
		return component;
	}
}
