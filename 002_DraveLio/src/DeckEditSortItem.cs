/*
 * Sort dropdown option: its int value is set in the inspector, and Awake labels it with
 * StringTable key DECK_BTN_SORT_{value+1}, so 0 reads DECK_BTN_SORT_1.
 */
using UnityEngine;

public class DeckEditSortItem : DropdownOptionItem<int>
{
	[SerializeField] int value;

	// Lifecycle ----------------------------------------

	void Awake()
	{
		this.optionLabel.text = this.Text;
	}


	// Implementation -----------------------------------

	public override string Text { get { return StringTable.Get(string.Format("DECK_BTN_SORT_{0}", this.Value + 1)); } }
	public override int Value { get { return this.value; } }
}
