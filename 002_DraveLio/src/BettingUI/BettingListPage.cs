/*
 * Lists betting events with one title per event type, filled from the parent's data or shown empty
 * when there is none. Clicking a title records it as current and asks the parent for view 1.
 * SetParent must run before UpdateUI or any click.
 */
using UnityEngine;

namespace BettingUI
{
	public class BettingListPage : MonoBehaviour
	{
		[SerializeField]
		private BettingTitle[] titles;

		private Betting parent;

		private BettingTitle currentItem;

		private void Awake()
		{
			for (int i = 0; i < titles.Length; i++)
			{
				// Subscribed once in Awake, so repeated UpdateUI calls add no handlers.
				titles[i].OnClickEvent += OnEventClick;
			}
		}

		public void UpdateUI()
		{
			for (int i = 0; i < titles.Length; i++)
			{
				BettingTitle bettingTitle = titles[i];
				BettingWrapper eventData = parent.GetEventData(titles[i].GetEventType());
				if (eventData == null)
				{
					bettingTitle.UpdateEmptyUI();
				}
				else
				{
					bettingTitle.UpdateUI(eventData);
				}
			}
		}

		public void SetParent(Betting _parent)
		{
			parent = _parent;
		}

		public BettingTitle GetCurrentItem()
		{
			return currentItem;
		}

		public void OnEventClick(BettingTitle _item)
		{
			currentItem = _item;
			parent.ChangeView(1);
		}

		public void OnBattleLogClick()
		{
			// A toast shows when battle-log content is closed; otherwise the popup opens through
			// the battle-status check.
			if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.BATTLE_LOG))
			{
				MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1);
			}
			else
			{
				PopupManager.OpenPopupWithCheckBattleStatus(delegate
				{
					MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.BattleLogPopup>().UpdateUI(null, -1);
				});
			}
		}
	}
}
