/*
 * Lets the player pick one starter card pack. UpdateUI fills the item slots with starter ids whose
 * faction differs from the current leader's, and subscribes SetCurCardPack to each item.
 * OnResultSelectiveCard reports the chosen id through OnPackSelectEvent and then closes.
 */
using System;
using UnityEngine;

public class TutorialRewardCardPackPopup: BasePopup
{
	[SerializeField]
	private int[] starterUnitID;
	[SerializeField]
	private TutorialRewardCardPackItem[] items;
	private TutorialRewardCardPackItem curSelectiveItem;
	private bool isSelected;
	public event Action<int> OnPackSelectEvent;
	public void UpdateUI()
	{
		int[] array = this.OppositeFactionCardId();
		for (int i = 0; i < array.Length; i++)
		{
			this.items[i].CallbackCardPackItem += new TutorialRewardCardPackItem.Callback_CardPackItem(this.SetCurCardPack);
			this.items[i].Init(array[i]);
		}
	}
	/// <summary>
	/// Matching ids are packed from slot 0 in starterUnitID order and the remaining slots stay 0.
	/// All slots stay 0 when the leader card has no property. For example, with starters a, b, c
	/// where b shares the leader's faction, the result is a, c, 0.
	/// </summary>
	private int[] OppositeFactionCardId()
	{
		int[] array = new int[this.items.Length];
		CardProperty cardProperty = GameBridge.GetCardProperty(MainSystem.user.GetCurrentLeaderCardId());
		if (cardProperty == null)
		{
			return array;
		}
		int num = 0;
		for (int i = 0; i < this.starterUnitID.Length; i++)
		{
			if (GameBridge.GetCardProperty(this.starterUnitID[i]).FACTION.Value != cardProperty.FACTION.Value)
			{
				array[num] = this.starterUnitID[i];
				num++;
			}
		}
		return array;
	}
	public void SetCurCardPack(TutorialRewardCardPackItem selectiveitem)
	{
		// Clicking the selected item again does nothing; otherwise the previous item returns to
		// its unselected look.
		if (this.curSelectiveItem == selectiveitem)
		{
			return;
		}
		if (this.curSelectiveItem != null)
		{
			this.curSelectiveItem.SelectiveCardEffect(false);
		}
		this.curSelectiveItem = selectiveitem;
		this.curSelectiveItem.SelectiveCardEffect(true);
	}
	public void OnResultSelectiveCard()
	{
		if (this.curSelectiveItem == null)
		{
			return;
		}
		int cardID = this.curSelectiveItem.CardID;
		if (this.OnPackSelectEvent != null)
		{
			this.OnPackSelectEvent(cardID);
		}
		this.isSelected = true;
		this.Close();
	}
	/// <summary>
	/// Until a pack is confirmed, this returns true without calling the base Close.
	/// </summary>
	public override bool Close()
	{
		return !this.isSelected || base.Close();
	}
}
