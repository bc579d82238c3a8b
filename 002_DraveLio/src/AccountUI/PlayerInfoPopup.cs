/*
 * Shows a player's profile popup, for another player or the local one: nickname, clan, top
 * ranking, and per-faction level, experience, ladder stats, base and tower stats and deck. Show
 * fetches the user info from the server and, on success, creates the popup and calls UpdateUI,
 * which stores the response and switches to the requested faction. ChangeFaction is the single
 * path that refreshes the faction half of the view, and the left and right tab handlers reuse it.
 * Deck card views are pooled in two cached lists, so repeated faction switches reuse earlier
 * instances instead of creating new ones.
 */
using System;
using System.Collections.Generic;
using ClanUI;
using LadderRankingUI;
using UnityEngine;
using WWWResponse;

namespace AccountUI
{
	public class PlayerInfoPopup : BasePopup
	{
		[SerializeField]
		private UILabel infoNameLabel;

		[SerializeField]
		private BoxCollider2D NickLabel_ChangeBtnCollider;

		[SerializeField]
		private GameObject[] infoNameChangeIconToggle;

		[SerializeField]
		private UITable infoNameTable;

		[SerializeField]
		private UILabel infoClanLabel;

		[SerializeField]
		private GameObject infoClanToggle;

		[SerializeField]
		private TopRankingUI infoTopRanking;

		[SerializeField]
		private UILabel infoExpLabel;

		[SerializeField]
		private UISprite infoExpSlider;

		[SerializeField]
		private UILabel[] tabLeftLevel;

		[SerializeField]
		private UIToggle tabLeftToggle;

		[SerializeField]
		private UILabel[] tabRightLevel;

		[SerializeField]
		private UIToggle tabRightToggle;

		[SerializeField]
		private UISprite[] ladderTierSprite;

		[SerializeField]
		private UILabel[] ladderPointLabel;

		[SerializeField]
		private UILabel ladderWinLabel;

		[SerializeField]
		private UILabel ladderRankLabel;

		[SerializeField]
		private UILabel baseHpLabel;

		[SerializeField]
		private UILabel towerHpLabel;

		[SerializeField]
		private UILabel towerAtkLabel;

		[SerializeField]
		private UIToggle deckToggle;

		[SerializeField]
		private CardItem deckPrefab;

		[SerializeField]
		private CardLockItem deckPrefab2;

		[SerializeField]
		private UIGrid deckGrid;

		[SerializeField]
		private UILabel deckCostLabel;

		/// <summary>
		/// Starts at -1 so the first ChangeFaction call always passes its equality check and draws
		/// the faction data.
		/// </summary>
		private int factionId = -1;

		/// <summary>
		/// User number of the shown player. It is compared with the local user to decide whether
		/// the nickname can be changed and which card info mode to open.
		/// </summary>
		private long usn;

		private UserInfo data;

		/// <summary>
		/// Pools of instantiated deck views, indexed by slot; entries beyond the current deck are
		/// hidden rather than destroyed.
		/// </summary>
		private List<CardItem> cachedCardList = new List<CardItem>();

		private List<CardLockItem> cachedUnlockCardList = new List<CardLockItem>();

		private bool isRankingEnabled;

		public void UpdateUI(long _usn, int _factionId, bool _isRankingEnabled, UserInfo _data)
		{
			usn = _usn;
			data = _data;
			isRankingEnabled = _isRankingEnabled;
			// A null or empty clan name means no clan: the label shows the no-clan text and the
			// clan toggle is hidden.
			bool flag = !string.IsNullOrEmpty(data.clan_name);
			string _nick = WWWHelper.UrlDecode(data.nick);
			SetNickname(_usn, _nick);
			infoTopRanking.UpdateUI(data.ranking);
			infoClanLabel.text = ((!flag) ? StringTable.Get("CLAN_NOT") : WWWHelper.UrlDecode(data.clan_name));
			infoClanToggle.SetActive(flag);
			for (int i = 0; i < tabLeftLevel.Length; i++)
			{
				tabLeftLevel[i].text = StringTable.GetNumber("G", data.light_faction.lv);
			}
			for (int j = 0; j < tabRightLevel.Length; j++)
			{
				tabRightLevel[j].text = StringTable.GetNumber("G", data.dark_faction.lv);
			}
			// A faction id of 0 falls back to the local user's current faction.
			if (_factionId == 0)
			{
				_factionId = MainSystem.user.CurrentFactionId;
			}
			ChangeFaction(_factionId);
		}

		private void SetNickname(long _usn, string _nick)
		{
			// IsGuest takes the nickname by ref, so the label below shows whatever value it leaves
			// in _nick. The change button is enabled only for a guest nickname that belongs to the
			// local user.
			if (Util.NickName.IsGuest(ref _nick) && MainSystem.user.Usn == _usn)
			{
				infoNameLabel.text = _nick;
				NickLabel_ChangeBtnCollider.enabled = true;
				int i = 0;
				for (int num = infoNameChangeIconToggle.Length; i < num; i++)
				{
					infoNameChangeIconToggle[i].SetActive(true);
				}
				// Collider width follows the label's rendered width plus 60, with a fixed height
				// of 50; for example, a 200-wide label gives a 260 by 50 hit area.
				Vector2 size = NickLabel_ChangeBtnCollider.size;
				size.Set((float)(infoNameLabel.width + 60), 50f);
				NickLabel_ChangeBtnCollider.size = size;
			}
			else
			{
				infoNameLabel.text = _nick;
				NickLabel_ChangeBtnCollider.enabled = false;
				int j = 0;
				for (int num2 = infoNameChangeIconToggle.Length; j < num2; j++)
				{
					infoNameChangeIconToggle[j].SetActive(false);
				}
			}
			// Asks the table to lay out the name row again, since the label width and icon
			// visibility may have changed.
			infoNameTable.repositionNow = true;
		}

		private void UpdateFactionUI(int _factionId, UserInfo.Faction _data)
		{
			long currentUserExp = GameBridge.GetCurrentUserExp(_data.lv, _data.exp);
			long currentUserExpMax = GameBridge.GetCurrentUserExpMax(_data.lv);
			infoExpLabel.text = string.Format("{0} / {1}", currentUserExp, currentUserExpMax);
			// Fill is the ratio within the current level; for example, 450 of 1000 gives 0.45.
			infoExpSlider.fillAmount = (float)currentUserExp / (float)currentUserExpMax;
			// Tier packs two values: the hundreds give the tier and the remainder gives the grade,
			// so 305 means tier 3, grade 5.
			ladderTierSprite[0].spriteName = StringTable.GetTierSprite(_data.tier / 100);
			ladderTierSprite[1].spriteName = StringTable.GetTierGradeSprite(_data.tier / 100, _data.tier % 100);
			ladderPointLabel[0].text = StringTable.GetNumber("G", _data.ranking_point);
			ladderPointLabel[1].text = StringTable.GetNumber("G", _data.highest_ranking_point);
			ladderWinLabel.text = StringTable.GetNumber("G", _data.win);
			// A highest ranking of 0 shows a dash instead of a number.
			ladderRankLabel.text = ((_data.highest_ranking != 0) ? StringTable.GetNumber("G", _data.highest_ranking) : "-");
			// Base stats always use the card id built from faction 3 and Nexus slot 1, whatever
			// faction is shown. Tower stats below use the shown faction and slot 2. Both scale by
			// the faction level.
			EntityProperty entity = GameBridge.GetEntity((int)GameBridge.GetCardProperty(MakeCardId(3, GameEntityMajorType.Entity_Nexus, 1)).CARD_ID);
			baseHpLabel.text = MathUtil.DisplayStat(0, MathUtil.GetStat0((float)entity.HP, (float)entity.LV_GROWTH, _data.lv));
			EntityProperty entity2 = GameBridge.GetEntity((int)GameBridge.GetCardProperty(MakeCardId(_factionId, GameEntityMajorType.Entity_Tower, 2)).CARD_ID);
			towerHpLabel.text = MathUtil.DisplayStat(0, MathUtil.GetStat0((float)entity2.HP, (float)entity2.LV_GROWTH, _data.lv));
			towerAtkLabel.text = MathUtil.DisplayStat(0, MathUtil.GetStat0((float)entity2.UNIT_ATK, (float)entity2.LV_GROWTH, _data.lv));
			// Without a deck the toggle is switched off and the return comes before any card view
			// is touched, so they stay as they were.
			bool flag = _data.deck != null && _data.deck.Length != 0;
			deckToggle.value = flag;
			if (!flag)
			{
				return;
			}
			// num sums the cost of non-leader cards; num2 counts the pool slots used so far.
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < _data.deck.Length; i++)
			{
				UserInfo.Deck deck = _data.deck[i];
				CardItem card = GetCard(num2++);
				card.SetActive(true);
				card.name = string.Format("{0:00}", i);
				card.UpdateUI(deck.card_id, deck.foil_id, CardInfoEnum.PLAYERINFO_CARD);
				card.UpdateLevelUI(deck.lv);
				card.UpdateCountUI(0);
				if (!card.IsLeader)
				{
					num += card.Cost;
				}
			}
			// Hides pooled cards left over from a larger deck drawn earlier.
			for (int j = num2; j < cachedCardList.Count; j++)
			{
				cachedCardList[j].SetActive(false);
			}
			num2 = 0;
			// Fills the remaining slots up to the deck maximum with locked placeholders, numbered
			// from the deck length plus one.
			for (int k = _data.deck.Length; k < MainSystem.CARD_IN_DECK_MAX_COUNT; k++)
			{
				CardLockItem unlockCard = GetUnlockCard(num2++);
				unlockCard.gameObject.SetActive(true);
				unlockCard.name = string.Format("{0:00}", k);
				unlockCard.UpdateSimpleUI(k + 1);
			}
			for (int l = num2; l < cachedUnlockCardList.Count; l++)
			{
				cachedUnlockCardList[l].gameObject.SetActive(false);
			}
			deckGrid.Reposition();
			// Shows the average cost of non-leader cards rounded to one decimal; the divisor
			// Length - 1 matches a deck with one leader. For example, costs totalling 37 in a
			// 10-card deck give 37 * 10 / 9 = 41.1, which rounds to 41, times 0.1 = 4.1.
			deckCostLabel.text = StringTable.GetNumber("N1", Mathf.RoundToInt((float)num * 10f / (float)(_data.deck.Length - 1)) * 0.1f);
		}

		private void ChangeFaction(int _factionId)
		{
			if (_factionId != factionId)
			{
				factionId = _factionId;
				// Dark maps to the right tab; every other id selects the left tab and the light
				// faction data.
				bool flag = factionId == TeamType.Dark.ToInt();
				tabLeftToggle.value = !flag;
				tabRightToggle.value = flag;
				UpdateFactionUI(factionId, GetFactionData());
			}
		}

		private UserInfo.Faction GetFactionData()
		{
			if (factionId == TeamType.Dark.ToInt())
			{
				return data.dark_faction;
			}
			return data.light_faction;
		}

		/// <summary>
		/// Builds a card id as faction * 1000 + type * 100 + index; for example, faction 1, a type
		/// value of 2 and index 2 give 1202.
		/// </summary>
		private int MakeCardId(int _factionId, GameEntityMajorType _type, int _index)
		{
			return _factionId * 1000 + (int)_type * 100 + _index;
		}

		/// <summary>
		/// Returns the pooled card at the index, or creates one under the deck grid. The click
		/// handler is subscribed only at creation, so reused items are not subscribed twice.
		/// Callers ask for indexes in order from 0, so a new item lands at the requested index.
		/// </summary>
		private CardItem GetCard(int _index)
		{
			CardItem cardItem = null;
			if (_index < cachedCardList.Count)
			{
				return cachedCardList[_index];
			}
			cardItem = ResourceManager.Instantiate(deckPrefab);
			cardItem.transform.parent = deckGrid.transform;
			cardItem.transform.localScale = Vector3.one;
			cardItem.OnClickEvent += OnCardClick;
			cachedCardList.Add(cardItem);
			return cardItem;
		}

		private CardLockItem GetUnlockCard(int _index)
		{
			CardLockItem cardLockItem = null;
			if (_index < cachedUnlockCardList.Count)
			{
				return cachedUnlockCardList[_index];
			}
			cardLockItem = ResourceManager.Instantiate(deckPrefab2);
			cardLockItem.transform.parent = deckGrid.transform;
			cardLockItem.transform.localScale = Vector3.one;
			cachedUnlockCardList.Add(cardLockItem);
			return cardLockItem;
		}

		public void OnClanClick()
		{
			// When the guild content is off, only a toast is shown and this popup stays open.
			if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD))
			{
				MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1);
				return;
			}
			// Closes this popup before opening the clan popup.
			Close();
			ClanInfoPopup.Show(data.clan_no, false);
		}

		public void OnLeftClick()
		{
			ChangeFaction(TeamType.Light.ToInt());
		}

		public void OnRightClick()
		{
			ChangeFaction(TeamType.Dark.ToInt());
		}

		public void OnTierClick()
		{
			if (isRankingEnabled)
			{
				Close();
				RankingPopup.Show();
			}
		}

		private void OnCardClick(CardItem _item)
		{
			// Opens card info in the 'other' mode unless the shown player is the local user.
			CardInfoPopup.Show(_item, (usn != MainSystem.user.Usn) ? CardInfoEnum.PLAYERINFO_CARDINFO_OTHER : CardInfoEnum.PLAYERINFO_CARDINFO_MY);
		}

		public void OnNicknameChangeBtnClick()
		{
			MainSystem.ui.main.Popup.CreatePopup<NicknameChangePopup>().OnConfirmedEvent += OnNicknameConfirmed;
		}

		private void OnNicknameConfirmed(string _nickname)
		{
			// Keeps the old nickname for the log, then reads the property back so the label and
			// the log use the value the user object stores.
			string nick = MainSystem.user.Nick;
			MainSystem.user.Nick = _nickname;
			string nick2 = MainSystem.user.Nick;
			SetNickname(usn, nick2);
			NMLogSender.NicknameChange(nick, nick2);
		}

		public static void Show(long _usn, int _factionId, int sortOrder, bool recursive, bool _isRankingEnable)
		{
			// The callback returns true when it handled the response, either on success or after
			// showing an error popup for result code -1. Other failures return false.
			WWWHelper.GetUserInfo(_usn, delegate(UserInfo _response)
			{
				if (WWWError.IsSuccess(_response))
				{
					PlayerInfoPopup playerInfoPopup = MainSystem.ui.main.Popup.CreatePopup<PlayerInfoPopup>();
					playerInfoPopup.UpdateUI(_usn, _factionId, _isRankingEnable, _response);
					// -9999 is the value the shorter overload passes to keep the popup's default
					// sort order. With recursive set, every child panel also gets the order, not
					// just the popup.
					if (sortOrder > -9999)
					{
						if (recursive)
						{
							UIPanel[] componentsInChildren = playerInfoPopup.GetComponentsInChildren<UIPanel>();
							foreach (UIPanel uIPanel in componentsInChildren)
							{
								uIPanel.sortingOrder = sortOrder;
							}
						}
						playerInfoPopup.SortOrder = sortOrder;
					}
					return true;
				}
				if (_response.resultCode == -1)
				{
					MainSystem.ui.main.Popup.CreateErrorPopup(_response);
					return true;
				}
				return false;
			});
		}

		public static void Show(long _usn, int _factionId, bool _isRankingEnable = true)
		{
			Show(_usn, _factionId, -9999, false, _isRankingEnable);
		}

		public static void Show(long _usn)
		{
			Show(_usn, MainSystem.user.CurrentFactionId, true);
		}
	}
}
