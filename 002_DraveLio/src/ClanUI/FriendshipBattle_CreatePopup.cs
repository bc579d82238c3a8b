/*
 * Popup for clan friendly battles with two pages. The create page (UpdateUI()) lets the user pick
 * a mode and a deck, then send a create request. The enter page (UpdateUI(info, team)) shows an
 * existing battle, disables decks whose leader is not allowed, picks an allowed deck if needed,
 * then joins. Decks are grouped by leader faction into factionGroupList. Start saves the current
 * deck id and OnCloseClick restores it. The tooltip toggles and hooks UICamera.onPress so that a
 * press elsewhere closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
	public class FriendshipBattle_CreatePopup : BasePopup
	{
		public FriendshipBattleMode[] battleModes;
		[SerializeField] private LeaderSelectGroup[] factionGroupList;

		public GameObject tooltipBtn;
		public BoxCollider2D boxCollider;
		public GameObject tooltip;
		private bool isTooltipOpen;
		public UILabel[] tooltipExplains;
		public UILabel tooltipExplains_Tower;

		public UILabel title;
		public UILabel explain;

		public GameObject createPage;
		public GameObject enterPage;
		/// <summary>
		/// Tells OnDeckClick which page is active.
		/// </summary>
		private GameObject curentPage;

		public GameObject[] modes;

		private ClanBattleInfo battleInfo;
		private int battleTeam;

		private BattleEnum gameMode = BattleEnum.Clan_Friendly_1vs1;

		private Dictionary<int, DeckItem> deckDic = new Dictionary<int, DeckItem>();
		/// <summary>
		/// When set, deck clicks go only to this callback and change nothing else.
		/// </summary>
		public Action<int> SelectRoomDeck { get; set; }

		/// <summary>
		/// Deck that was current before the popup opened; it stays -1 until Start runs.
		/// </summary>
		private int prevDeckId = -1;
		public override void OnCloseClick()
		{
			base.OnCloseClick();

			MainSystem.user.CurrentDeckId = prevDeckId;
		}

		public override void Start()
		{
			prevDeckId = MainSystem.user.CurrentDeckId;

			var level = 0;
			// Tooltip label i gets the maximum level for index i, and the tower label uses
			// FRIENDLY_BATTLE_PLAYER_LV; all of them share one format string.
			var locked = StringTable.Get("CLAN_MSG_BATTLE_FRIENDLY_GUIDE_LEGENDARY");

			for ( var i = 0; i < tooltipExplains.Length; ++i )
			{
				level = GameBridge.Setting.GetMaximumLevel(i);
				tooltipExplains[i].text = string.Format(locked, level);
			}

			level = GameBridge.Setting.FRIENDLY_BATTLE_PLAYER_LV;
			tooltipExplains_Tower.text = string.Format(locked, level);
	    }

		public void UpdateDeckUI()
		{
			var ids = MainSystem.user.DeckIdList;
			int demonIndex = 0;
			int demiIndex = 0;
			for(int i = 0; i < factionGroupList.Length; ++i)
			{
				// Groups are cleared first; tapping a cleared slot shows the deck-lock toast.
				factionGroupList[i].ClearDeckUI((item) => { MainSystem.ui.main.Popup.CreateToast("DECK_LOCK_DESC"); });
			}

			for (int i = 0; i < ids.Count; ++i)
			{
				var deckId = ids[i];
				var isCurrentDeck = deckId == MainSystem.user.CurrentDeckId;
				var leaderCardId = MainSystem.user.GetLeaderCardId(deckId);
				var leaderCardData = MainSystem.user.GetCard(leaderCardId);
				int faction = leaderCardData.CardProp.FACTION;

				// Faction 1 goes to group 0 with its own running slot index. Any other faction f
				// goes to group f-1 with a second shared index, so decks of factions 1,2,1 fill
				// group0 slot0, group1 slot0, then group0 slot1.
				if (faction == 1)
				{
					factionGroupList[faction - 1].UpdateDeckUI(demonIndex, deckId, isCurrentDeck, leaderCardId, OnDeckClick, OnDeckLongPress);
					demonIndex++;
				}
				else
				{
					factionGroupList[faction - 1].UpdateDeckUI(demiIndex, deckId, isCurrentDeck, leaderCardId, OnDeckClick, OnDeckLongPress);
					demiIndex++;
				}
			}

			for (int i = 0; i < factionGroupList.Length; ++i)
			{
				factionGroupList[i].UpdateGroupUI(true);
			}
		}

		public void UpdateUI()
		{
			createPage.SetActive(true);
			enterPage.SetActive(false);
			curentPage = enterPage;
			curentPage = createPage;

			for (var i = 0; i < battleModes.Length; ++i)
			{
				// Each mode button gets the current gameMode so it can mark itself.
				battleModes[i].SetSelect(gameMode);
			}

			UpdateDeckUI();


			title.text = StringTable.Get("CLAN_ALL_BATTLE");
			explain.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_GUIDE");
		}

		public void UpdateUI(ClanBattleInfo info, int team)
		{
			createPage.SetActive(false);
			enterPage.SetActive(true);
			curentPage = enterPage;

			battleInfo = info;
			battleTeam = team;

			switch (battleInfo.mode)
			{
				case BattleEnum.Clan_Friendly_1vs1:
					title.text = StringTable.Get("CLAN_ALL_BATTLE");
					explain.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_GUIDE");
					modes[0].SetActive(true);
					break;
				case BattleEnum.Clan_Friendly_2vs2:
					title.text = StringTable.Get("CLAN_ALL_BATTLE");
					explain.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_GUIDE");
					modes[1].SetActive(true);
					break;
				// Arcade and other-clan 2vs2 share the normal-battle texts, and they also hide the
				// tooltip button.
				case BattleEnum.Clan_Other_2vs2:
				case BattleEnum.Arcade_2vs2:
					title.text = StringTable.Get("CLAN_ALL_BATTLE_NORMAL");
					explain.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_GUIDE_NORMAL");
					modes[2].SetActive(true);
					tooltipBtn.SetActive(false);
					break;
			}

			UpdateDeckUI();


			// The first pass enables allowed decks and notes whether the current deck is among
			// them; disallowed decks are also unselected.
			var hasSelected = false;
			var ids = MainSystem.user.DeckIdList;
			for (int i = 0; i < ids.Count; ++i)
			{
				var deckId = ids[i];
				var deckItem = GetDeck(deckId);
				var isCurrentDeck = deckId == MainSystem.user.CurrentDeckId;
				var leaderCardId = MainSystem.user.GetLeaderCardId(deckId);
				var leaderCardData = MainSystem.user.GetCard(leaderCardId);
				deckItem.UpdateLeaderUI(leaderCardId, leaderCardData);
				if (EnableJoinLeader(deckId))
				{
					if(isCurrentDeck)
					{
						hasSelected = true;
					}

					deckItem.UpdateEnableUseUI(true);
				}
				else
				{
					deckItem.UpdateEnableUseUI(false);
					deckItem.UpdateSelectedUI(false);
				}
			}

			// If the current deck is not allowed, the first allowed deck in DeckIdList becomes
			// current and selected. If no deck is allowed, the join button stays hidden.
			if (hasSelected == false)
			{
				for (int i = 0; i < ids.Count; ++i)
				{
					var deckId = ids[i];
					var deckItem = GetDeck(deckId);
					if (EnableJoinLeader(deckId))
					{
						MainSystem.user.CurrentDeckId = deckId;
						hasSelected = true;
						deckItem.UpdateSelectedUI(true);
						break;
					}
				}
			}

			joinBattleButton.SetActive(hasSelected);
		}

		public GameObject joinBattleButton;
		/// <summary>
		/// Finds the item in the group for its leader's faction (faction f maps to index f-1).
		/// Returns null if the group array is null or the faction index is past its end.
		/// </summary>
		DeckItem GetDeck(int _deckId)
		{
			DeckInfo deckInfo = MainSystem.user.GetDeckInfo(_deckId);

			if (factionGroupList == null)
			{
				return null;
			}

			if ((int)deckInfo.LeaderCardProp.FACTION - 1 >= factionGroupList.Length)
			{
				return null;
			}

			return factionGroupList[(int)deckInfo.LeaderCardProp.FACTION - 1].GetContainDeckItem(_deckId);

		}

		/// <summary>
		/// Requires battleInfo to be set. In 1vs1, leaderId/1000 must equal battleTeam. In every
		/// mode, a leader is rejected when it equals some nonzero participant leaderId divided by
		/// 100, for example leader 12 against participant 1234.
		/// </summary>
		private bool EnableJoinLeader(int deckId)
		{
			var leaderId = MainSystem.user.GetLeaderCardId(deckId);
			var team = leaderId / 1000;

			var mode = battleInfo.mode;
			var members = battleInfo.participants;
			if (mode == BattleEnum.Clan_Friendly_1vs1)
			{
				if (team != battleTeam)
				{
					return false;
				}
			}

			for (var idx = 0; idx < members.Count; ++idx)
			{
				var memberLeader = members[idx].leaderId;
				if (memberLeader == 0)
				{
					continue;
				}

				var memberTeam = memberLeader / 100;
				if (leaderId == memberTeam)
				{
					return false;
				}
			}

			return true;
		}

		public void OnClickGameMode(FriendshipBattleMode mode)
		{
			// Rebuilds the create page only when the mode actually changes.
			if (gameMode != mode.gameMode)
			{
				gameMode = mode.gameMode;
				UpdateUI();
			}
		}

		private void OnDeckClick(DeckItem _deck)
		{
			if (SelectRoomDeck != null)
			{
				SelectRoomDeck(_deck.DeckId);
				return;
			}

			// On the enter page only allowed decks can be chosen, and choosing one rebuilds that
			// page.
			if (curentPage == enterPage)
			{
				if (EnableJoinLeader(_deck.DeckId))
				{
					MainSystem.user.CurrentDeckId = _deck.DeckId;
					UpdateUI(battleInfo, battleTeam);
					return;
				}
				else
				{
					return;
				}
			}

			MainSystem.user.CurrentDeckId = _deck.DeckId;
			UpdateUI();
		}

		private void OnDeckLongPress(DeckItem _deck)
		{
			var summary = Summary.Show(_deck);
			// The summary is reparented next to the deck and placed 160 units above the parent's
			// origin.
			summary.transform.parent = _deck.transform.parent;
			summary.transform.localScale = Vector3.one;
			summary.transform.localPosition = Vector3.up * 160;
		}

		public void CreateFrindShpBattle()
		{
			// Sends gameMode as an int, then closes.
			MainSystem.clanClient.SendCreateBattle((int)gameMode);

			Close();
		}

		public void EnterFrindShpBattle()
		{
			// Sends the stored battle and team, then closes.
			MainSystem.clanClient.SendJoinBattle(battleInfo, battleTeam);

			Close();
		}

		public void OnClickTooltip()
		{
			isTooltipOpen = !isTooltipOpen;
			tooltip.SetActive(isTooltipOpen);

			// Removing before the conditional add keeps at most one subscription from this method.
			UICamera.onPress -= OnFallbackPress;
			if (isTooltipOpen)
			{
				UICamera.onPress += OnFallbackPress;
			}
		}

		public void OnDestroy()
		{
			// Unsubscribes only while the tooltip is open, which matches the subscription state
			// that OnClickTooltip keeps.
			if (isTooltipOpen)
			{
				UICamera.onPress -= OnFallbackPress;
			}
		}

		private void OnFallbackPress(GameObject _object, bool _isPressed)
		{
			// Only subscribed while the tooltip is open, so any press outside boxCollider's object
			// toggles the tooltip closed.
			if (_isPressed && _object != boxCollider.gameObject)
			{
				OnClickTooltip();
			}
		}
	}
}
