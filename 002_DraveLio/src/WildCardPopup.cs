/*
 * Lets the user trade an owned wildcard for another owned card of matching faction and grade.
 * ShowAsync first calls CheckNeedToAsync. When no other eligible card is owned, that call sends
 * the change request itself. Otherwise ShowAsync creates this popup, and UpdateUI fills the grid
 * with one item per eligible card. Clicking an item opens CardInfoPopup with a callback that gets
 * the change response, runs the after-action, resets ChangingWildCard to -1 and closes. A static
 * isDone flag is shared by the coroutine, both callbacks and Close, and Close refuses to close
 * until it is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildCardPopup : BasePopup
{
	public delegate void AfterAsyncProc();

	public delegate void afterActionProc(int cardID, int addedCount);

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private WildCardItem prefab;

	[SerializeField]
	private UILabel title;

	private readonly string TITEL_FORMAT = "{0} x {1}";

	private afterActionProc afterAction;

	private int addedCount;

	private bool isConsumed;

	/// <summary>
	/// Static so the static ShowAsync, the request callback in CheckNeedToAsync and the popup
	/// instance all read and write one flag; only one wildcard change is tracked at a time.
	/// </summary>
	private static bool isDone;

	public void UpdateUI(CardProperty wildCardProp, bool _isConsumed = false, afterActionProc after = null)
	{
		// Returns before any state is touched when the property is null, its TYPE is not 100, or
		// the wildcard is not in inventory.
		if (wildCardProp == null || wildCardProp.TYPE.Value != 100 || !MainSystem.user.IsCardInInventory((int)wildCardProp.CARD_ID))
		{
			return;
		}
		CardData card = MainSystem.user.GetCard((int)wildCardProp.CARD_ID);
		MainSystem.user.ChangingWildCard = (int)wildCardProp.CARD_ID;
		title.text = string.Format(TITEL_FORMAT, StringTable.GetCardName((int)wildCardProp.CARD_ID), card.GetCount());
		// The wildcard's owned count at open time, later passed to CardInfoPopup.
		addedCount = card.GetCount();
		// Pushes the popup 2000 depth steps up and puts its panel one step above that new parent
		// depth, so it draws over the layers below it.
		parent.Depth += 2000;
		panel.depth = parent.Depth + 1;
		afterAction = after;
		isConsumed = _isConsumed;
		IListMap<int, CardProperty> cardContainer = GameBridge.GetCardContainer();
		for (int i = 0; i < cardContainer.Count; i++)
		{
			CardProperty at = cardContainer.GetAt(i);
			// A faction or grade of 0 on the wildcard matches any value. For example, a wildcard
			// with FACTION 0 and GRADE 3 lists every owned, enabled grade-3 card except itself.
			if (at.CARD_ID != wildCardProp.CARD_ID && ((int)wildCardProp.FACTION == 0 || at.FACTION.Value == wildCardProp.FACTION.Value) && ((int)wildCardProp.GRADE == 0 || at.GRADE.Value == wildCardProp.GRADE.Value) && !at.IsDisabled && MainSystem.user.IsCardInInventory((int)at.CARD_ID))
			{
				WildCardItem wildCardItem = ResourceManager.Instantiate(prefab);
				wildCardItem.transform.parent = grid.transform;
				wildCardItem.transform.localScale = Vector3.one;
				wildCardItem.gameObject.SetActive(value: true);
				wildCardItem.UpdateUI((int)at.CARD_ID, (int)wildCardProp.CARD_ID);
			}
		}
		// Blocks Close until a choice completes.
		isDone = false;
	}

	public void OnClickCardItem(WildCardItem item)
	{
		CardInfoPopup.Show(item.changeCardID, CardInfoEnum.WILD_CARD).UpdateWildCardUI(item.wildCardID, addedCount, isConsumed, delegate(WWWResponse.WildCardChange res)
		{
			// The response can arrive after the popup is destroyed; Unity's overloaded == treats a
			// destroyed object as null, so nothing runs then.
			if (!(this == null))
			{
				if (WWWError.IsSuccess(res))
				{
					if (afterAction != null)
					{
						afterAction(res.obtain_card_id, res.obtain_card_count);
					}
					MainSystem.user.ChangingWildCard = -1;
					if (MainSystem.ui.current is DeckEdit)
					{
						MainSystem.ui.Get<DeckEdit>().UpdateUI(false, false);
					}
				}
				// Set even on failure, so Close succeeds and the waiting coroutine ends.
				isDone = true;
				Close();
			}
		});
	}

	public static IEnumerator ShowAsync(int cardId, AfterAsyncProc beforeProc = null, AfterAsyncProc afterProc = null)
	{
		// Reset first because the direct request made by CheckNeedToAsync sets it back to true in
		// its callback.
		isDone = false;
		if (!CheckNeedToAsync(cardId))
		{
			WildCardPopup wcPopup2 = MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>();
			CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
			wcPopup2.UpdateUI(cardProperty, _isConsumed: true, delegate(int code, int count)
			{
				if (beforeProc != null)
				{
					beforeProc();
				}
				OpenPopup.Show(0, new CustomRewardCardPack(code, count), ProductEnum.Pack, null);
				isDone = true;
				if (afterProc != null)
				{
					afterProc();
				}
			});
		}
		// Waits one frame per pass until the popup's choice or the server callback, on success or
		// error, sets isDone.
		while (!isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns false when the user owns at least one other enabled non-wildcard card with a matching
	/// grade and faction, so a choice popup is needed. Otherwise it sends a change request with 0 as
	/// the second argument and returns true at once, before any response arrives.
	/// </summary>
	public static bool CheckNeedToAsync(int cardId)
	{
		CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
		ListMap<int, CardData> cardList = MainSystem.user.CardList;
		for (int i = 0; i < cardList.Count; i++)
		{
			CardProperty cardProp = cardList.GetAt(i).CardProp;
			if (cardProp != null && cardProperty.CARD_ID.Value != cardProp.CARD_ID.Value && (int)cardProp.TYPE != 100 && !cardProp.IsDisabled && (((int)cardProperty.GRADE == 0 || cardProperty.GRADE.Value == cardProp.GRADE.Value) && ((int)cardProperty.FACTION == 0 || cardProperty.FACTION.Value == cardProp.FACTION.Value)))
			{
				return false;
			}
		}
		// On failure, codes -100, -101 and -102 show an alert and return true, and other codes
		// return false. On success the wildcard's count drops by obtain_card_count, and the card
		// leaves CardList at zero or below. For example, owning 3 and obtaining 3 removes it.
		WWWHelper.WildCardChange(cardId, 0, delegate(WWWResponse.WildCardChange response)
		{
			if (!WWWError.IsSuccess(response))
			{
				isDone = true;
				switch (response.resultCode)
				{
				case -100:
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_100");
					return true;
				case -101:
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_101");
					return true;
				case -102:
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_102");
					return true;
				default:
					return false;
				}
			}
			NMLogSender.ChangeWildCard(response, 1);
			CardData card = MainSystem.user.GetCard(response.wild_card_id);
			if (card != null)
			{
				card.AddCount(-response.obtain_card_count);
				if (card.GetCount() <= 0)
				{
					MainSystem.user.CardList.Remove(card.GetCardId());
				}
			}
			MainSystem.user.ChangingWildCard = -1;
			OpenPopup.Show(0, new CustomRewardCardPack(response.obtain_card_id, response.obtain_card_count), ProductEnum.Pack, null);
			isDone = true;
			return true;
		});
		return true;
	}

	public override bool Close()
	{
		// Returns false without closing while no change has finished.
		if (!isDone)
		{
			return false;
		}
		return base.Close();
	}
}
