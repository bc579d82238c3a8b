/*
 * Shows one pick-the-winner event: each faction's portrait and deck, a split bar of pick
 * percentages, the entry fee, the reward cards, and bottom buttons that depend on whether a pick
 * exists and which time window is open. The public UpdateUI stores the event and redraws it. Each
 * redraw reuses pooled card widgets: it resets two cursors, hands widgets out through GetCard and
 * GetUnlockCard, then hides the unused tail. A bet goes from a card-select popup to a confirm
 * popup to RequestPickWinnerChoose, and claiming goes through RequestPickWinnerReward to a replay
 * or the result popup. SetParent must run first, because back navigation, clearing and list
 * refreshes all go through the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BettingUI
{
	public class BettingInfoPage : MonoBehaviour
	{
		[SerializeField]
		private UILabel titleLabel;

		/// <summary>
		/// Indexed 0 to 2 by GetEventTimeColor, so it needs at least three entries.
		/// </summary>
		[SerializeField]
		private Color[] timeColor;

		[SerializeField]
		private UITweener eventTimeTween;

		[SerializeField]
		private UILabel eventTimeLabel;

		[SerializeField]
		private UISprite eventTimeSprite;

		/// <summary>
		/// Index 0 is the left faction and 1 the right; portraitPickToggle, deckGrid,
		/// bottomBettingLabel and ratioLabel use the same indexing.
		/// </summary>
		[SerializeField]
		private FoilCardItem[] portraitSprite;

		[SerializeField]
		private GameObject[] portraitPickToggle;

		[SerializeField]
		private UISprite ratioSlider;

		[SerializeField]
		private UILabel[] ratioLabel;

		/// <summary>
		/// Smallest fill kept on either side of the bar when both percentages are nonzero, so a
		/// small share stays visible.
		/// </summary>
		[SerializeField]
		private float ratioMin;

		[SerializeField]
		private GameObject goldToggle;

		[SerializeField]
		private UILabel goldLabel;

		[SerializeField]
		private UISprite[] entrySprite;

		[SerializeField]
		private UILabel[] entryLabel;

		[SerializeField]
		private UIGrid[] deckGrid;

		[SerializeField]
		private UILabel rewardLabel;

		[SerializeField]
		private UIGrid rewardGrid;

		[SerializeField]
		private CardItem cardPrefab;

		[SerializeField]
		private CardLockItem cardPrefab2;

		[SerializeField]
		private GameObject[] bottomBettingToggle;

		[SerializeField]
		private UILabel[] bottomBettingLabel;

		[SerializeField]
		private GameObject bottomPlayToggle;

		[SerializeField]
		private GameObject bottomWaitingToggle;

		/// <summary>
		/// One pool serves both deck cards and reward cards; cachedCardIndex counts how many have
		/// been handed out in the current redraw.
		/// </summary>
		private List<CardItem> cachedCardList = new List<CardItem>();

		private List<CardLockItem> cachedUnlockCardList = new List<CardLockItem>();

		private Coroutine updateEventTimeCoroutine;

		private Coroutine updateRewardTimeCoroutine;

		private Betting parent;

		private BettingWrapper data;

		/// <summary>
		/// Two descending thresholds in the units of LeftTimer.LeftTime; below the second one the
		/// colour turns to timeColor[2] and the tween starts.
		/// </summary>
		private float[] eventTimeRange;

		private int cachedCardIndex;

		private int cachedUnlockCardIndex;

		/// <summary>
		/// Public entry point; it must be called after SetParent, because the redraw and its
		/// coroutines use the parent.
		/// </summary>
		public void UpdateUI(BettingWrapper _data, float[] _timeRange, string _titleText, Color _titleColor)
		{
			data = _data;
			eventTimeRange = _timeRange;
			titleLabel.text = _titleText;
			titleLabel.color = _titleColor;
			UpdateUI();
		}

		public void SetParent(Betting _parent)
		{
			parent = _parent;
		}

		/// <summary>
		/// Each player goes to column 0 if its faction is the left one and to column 1 otherwise.
		/// The portrait uses the first deck card, and it is greyed while waiting on a result for
		/// the faction not picked. Empty slots up to CARD_IN_DECK_MAX_COUNT get lock items: a
		/// 6-card deck with a maximum of 8 adds two lock items, passed 7 and 8. The button label
		/// uses the faction of that first card's property.
		/// </summary>
		private void UpdateBattleLogUI(WWWResponse.BattleLog _ldata)
		{
			int leftFactionId = data.GetLeftFactionId();
			for (int i = 0; i < _ldata.battle_detail.Length; i++)
			{
				WWWResponse.BattleLog.Player player = _ldata.battle_detail[i];
				int cardId = player.GetCardId(0);
				CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
				int num = ((player.faction != leftFactionId) ? 1 : 0);
				bool flag = data.IsWaitingResult() && player.faction != data.PickFactionId;
				portraitSprite[num].SetPortraitD(cardId, player.foil_id);
				portraitSprite[num].SetGray(flag);
				portraitPickToggle[num].SetActive(data.IsWaitingResult() && player.faction == data.PickFactionId);
				for (int j = 0; j < player.cardDeck.Length; j++)
				{
					CardItem card = GetCard();
					card.name = j.ToString();
					card.SetActive(true);
					card.transform.parent = deckGrid[num].transform;
					card.transform.localScale = Vector3.one;
					card.UpdateUI(player.GetCardId(j), player.foil_id, CardInfoEnum.LEVEL);
					card.UpdateLevelUI(player.GetCardLevel(j));
					card.UpdateCountUI(0);
				}
				for (int k = player.cardDeck.Length; k < MainSystem.CARD_IN_DECK_MAX_COUNT; k++)
				{
					CardLockItem unlockCard = GetUnlockCard();
					unlockCard.name = k.ToString();
					unlockCard.gameObject.SetActive(true);
					unlockCard.transform.parent = deckGrid[num].transform;
					unlockCard.transform.localScale = Vector3.one;
					unlockCard.UpdateSimpleUI(k + 1);
				}
				bottomBettingLabel[num].text = string.Format(StringTable.Get("PICK_WINNER_BTN_PICK_2"), StringTable.GetFaction((int)cardProperty.FACTION));
			}
		}

		private void UpdateUI()
		{
			// Cursors restart at zero so this pass reuses pooled widgets from the front.
			cachedCardIndex = 0;
			cachedUnlockCardIndex = 0;
			// flag means the event is still open; flag2 means the event has closed but the reward
			// window is still open.
			bool flag = TimerManager.currServerTime < data.EventExpireTime;
			bool flag2 = !flag && TimerManager.currServerTime < data.RewardExpireTime;
			for (int i = 0; i < bottomBettingToggle.Length; i++)
			{
				bottomBettingToggle[i].SetActive(!data.IsWaitingResult());
			}
			// With a pick made, "waiting" shows while the event is open and "play" shows in the
			// reward window; after the reward window neither shows.
			bottomWaitingToggle.SetActive(data.IsWaitingResult() && flag);
			bottomPlayToggle.SetActive(data.IsWaitingResult() && flag2);
			for (int j = 0; j < entrySprite.Length; j++)
			{
				entrySprite[j].spriteName = StringTable.GetGradeIconSprite(data.EntryCardGrade);
				entrySprite[j].color = MainSystem.config.GetGradeColor(data.EntryCardGrade).Basic;
			}
			for (int k = 0; k < entryLabel.Length; k++)
			{
				entryLabel[k].text = $"x{data.EntryCardCount}";
			}
			// Deck cards are drawn from the pool first, then reward cards continue from the same
			// cursor; the hide loops below must come after every GetCard call.
			UpdateBattleLogUI(data.BattleLog);
			UpdateRatioUI();
			rewardLabel.text = string.Format(StringTable.Get("PICK_WINNER_REWARD_LIST_DESC"), data.RewardCardCount, StringTable.GetNumber("N0", data.RewardGoldCount));
			IList<IRewardCard> rewardList = data.RewardList;
			for (int l = 0; l < rewardList.Count; l++)
			{
				CardItem card = GetCard();
				int rewardCardId = rewardList[l].RewardCardId;
				card.name = l.ToString();
				card.SetActive(true);
				card.transform.parent = rewardGrid.transform;
				card.transform.localScale = Vector3.one;
				card.UpdateUI(rewardList[l].RewardCardId, 0, CardInfoEnum.NONE);
				card.UpdateLevelUI(MainSystem.user.GetCard(rewardCardId));
				card.UpdateCountUI(0);
			}
			goldLabel.text = StringTable.GetNumber("N0", data.RewardGoldCount);
			// Named with the reward count, one past the last reward card name, because reward
			// cards are named 0 to Count-1.
			goldToggle.name = rewardList.Count.ToString();
			// Hides pooled items not handed out this pass; the pools never shrink.
			for (int m = cachedCardIndex; m < cachedCardList.Count; m++)
			{
				cachedCardList[m].SetActive(false);
			}
			for (int n = cachedUnlockCardIndex; n < cachedUnlockCardList.Count; n++)
			{
				cachedUnlockCardList[n].SetActive(false);
			}
			for (int myIndex = 0; myIndex < deckGrid.Length; myIndex++)
			{
				deckGrid[myIndex].Reposition();
			}
			rewardGrid.Reposition();
			eventTimeLabel.gameObject.SetActive(flag);
			eventTimeSprite.gameObject.SetActive(flag);
			// Stops the previous countdown so only one runs per timer.
			if (updateEventTimeCoroutine != null)
			{
				StopCoroutine(updateEventTimeCoroutine);
			}
			if (flag)
			{
				updateEventTimeCoroutine = StartCoroutine(UpdateEventTimeAsync((LeftTimer)data.EventExpireTime));
			}
			if (updateRewardTimeCoroutine != null)
			{
				StopCoroutine(updateRewardTimeCoroutine);
			}
			if (flag2)
			{
				updateRewardTimeCoroutine = StartCoroutine(UpdateRewardTimeAsync((LeftTimer)data.RewardExpireTime));
			}
		}

		private void UpdateRatioUI()
		{
			// Percentages map to fill: left 97 and right 3 with ratioMin 0.1 gives 0.97, clamped
			// to 0.9. When one side is 0, no clamp applies and the bar shows a single colour.
			data.GetRatio(out var _left, out var _right);
			ratioSlider.fillAmount = (float)_left * 0.01f;
			if (_left != 0 && _right != 0)
			{
				ratioSlider.fillAmount = Mathf.Clamp(ratioSlider.fillAmount, ratioMin, 1f - ratioMin);
			}
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(ratioSlider.transform);
			float x = bounds.min.x;
			float x2 = bounds.max.x;
			// The split point in world space; each label is centred in its own segment, and a 0
			// percent side gets an empty label.
			float num = x + bounds.size.x * ratioSlider.fillAmount;
			ratioLabel[0].text = ((_left != 0) ? $"{_left}%" : string.Empty);
			ratioLabel[0].transform.position = new Vector3((x + num) * 0.5f, bounds.center.y);
			ratioLabel[1].text = ((_right != 0) ? $"{_right}%" : string.Empty);
			ratioLabel[1].transform.position = new Vector3((num + x2) * 0.5f, bounds.center.y);
		}

		/// <summary>
		/// Returns the next pooled item or creates one. The click handler is added only when an
		/// item is created, so reused items never get duplicate handlers. The caller must activate
		/// the item and parent it.
		/// </summary>
		private CardItem GetCard()
		{
			CardItem cardItem = null;
			if (cachedCardIndex < cachedCardList.Count)
			{
				cardItem = cachedCardList[cachedCardIndex];
			}
			else
			{
				cardItem = ResourceManager.Instantiate(cardPrefab);
				cardItem.OnClickEvent += OnCardClick;
				cachedCardList.Add(cardItem);
			}
			cachedCardIndex++;
			return cardItem;
		}

		private CardLockItem GetUnlockCard()
		{
			CardLockItem cardLockItem = null;
			if (cachedUnlockCardIndex < cachedUnlockCardList.Count)
			{
				cardLockItem = cachedUnlockCardList[cachedUnlockCardIndex];
			}
			else
			{
				cardLockItem = ResourceManager.Instantiate(cardPrefab2);
				cachedUnlockCardList.Add(cardLockItem);
			}
			cachedUnlockCardIndex++;
			return cardLockItem;
		}

		/// <summary>
		/// Keeps owned cards with a count of at least the entry count and the event's grade. With
		/// an entry fee of grade 2 x3, a grade-2 card held 5 times qualifies and one held 2 times
		/// does not.
		/// </summary>
		private List<int> GetCandidateCardIdList()
		{
			List<int> list = new List<int>();
			ListMap<int, CardData> cardList = MainSystem.user.CardList;
			for (int i = 0; i < cardList.Count; i++)
			{
				CardData at = cardList.GetAt(i);
				if (at.GetCount() >= data.EntryCardCount)
				{
					int cardId = at.GetCardId();
					CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
					if ((int)cardProperty.GRADE == data.EntryCardGrade)
					{
						list.Add((int)cardProperty.CARD_ID);
					}
				}
			}
			return list;
		}

		private void Bet(int _factionId)
		{
			// Local checks run before any popup: an existing pick or an expired event shows an
			// error and leaves the page.
			if (data.IsWaitingResult())
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ERROR_2", _isCloseable: true);
				OnErrorOccur();
			}
			else if (TimerManager.currServerTime >= data.EventExpireTime)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ERROR_3", _isCloseable: true);
				OnErrorOccur();
			}
			else
			{
				MissionSelectCardPack _popup = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
				_popup.UpdateUI(GetCandidateCardIdList(), data.EntryCardCount);
				_popup.UpdateTitleUI($"{StringTable.Get("PICK_WINNER_ENTRY_FEE_CHOICE")} ({StringTable.GetGrade(data.EntryCardGrade)} X {data.EntryCardCount})");
				_popup.UpdateDescUI("PICK_WINNER_ENTRY_FEE_CHOICE_GUIDE");
				_popup.UpdateEmptyUI();
				// Each selection opens a new confirm popup, and the request uses the card id that
				// popup confirms.
				_popup.OnReceiveClickEvent = delegate(MissionSelectCardItem selected)
				{
					BettingEntryConfirmPopup bettingEntryConfirmPopup = MainSystem.ui.main.Popup.CreatePopup<BettingEntryConfirmPopup>();
					bettingEntryConfirmPopup.OnConfirmClickEvent += delegate(int _cardId)
					{
						_popup.Close();
						RequestPickWinnerChoose(_factionId, _cardId);
					};
					bettingEntryConfirmPopup.UpdateUI(data, selected.currentCardID);
				};
			}
		}

		/// <summary>
		/// On success, focuses the picked faction's team, prepares the replay, clears menus and
		/// popups, and loads the match scene. On failure, an error popup shows only if a reward
		/// response is stored, and both of its callbacks open the result popup.
		/// </summary>
		private void PlayReplay(WWWResponse.BattleLog _ldata)
		{
			WWWHelper.DownloadReplay(_ldata.ReplayUrl, _ldata.ReplayKey, _ldata.ReplayIV, delegate(WWWHelper.DownloadReplayResultEnum _code)
			{
				if (_code == WWWHelper.DownloadReplayResultEnum.Success)
				{
					MainSystem.FocusUsn = _ldata.GetFirstUsnOfTeam(data.PickFactionId);
					Replay.PrepareReplay(_ldata.replay_id, Replay.PlayType.Betting, 0, _ldata.play_utc_time, _ldata.mode);
					MainSystem.ui.main.UnloadMenu();
					MainSystem.ui.main.Model.Hide();
					MainSystem.ui.main.Popup.ClearPopup();
					Replay.IsEnableMatchUI = true;
					MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match), null);
				}
				else
				{
					if (MainSystem.user.LastBettingReward.Response != null)
					{
						MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_REPLAY_ERROR", true, ShowResultPopup, ShowResultPopup);
					}
				}
			});
		}

		/// <summary>
		/// Clears the parent before showing the result. On close, it plays the reward effect,
		/// restores the parent's BGM if a path is set, and returns to the list.
		/// </summary>
		private void ShowResultPopup()
		{
			parent.Clear();
			BettingResultPopup _popup = MainSystem.ui.main.Popup.CreatePopup<BettingResultPopup>();
			_popup.OnCloseEvent += delegate
			{
				parent.ShowRewardEffect();
				if (!string.IsNullOrEmpty(parent.bgmPath))
				{
					AudioManager.PlayBGM(ResourceManager.Load<AudioClip>(parent.bgmPath, false), true);
				}
				OnBackClick();
			};
			_popup.UpdateUI();
		}

		private void RequestPickWinnerChoose(int _factionId, int _cardId)
		{
			// Returns true for each case it handles with its own popup and false for any other
			// response. Expired and Duplicated also clear the parent and leave the page.
			// InvalidParameter and Lack keep the page open so the user can choose again.
			WWWHelper.PickWinnerChoose(data.EventKey, _factionId, _cardId, delegate(WWWResponse.PickWinnerChoose _response)
			{
				if (WWWError.IsSuccess(_response))
				{
					// Deducts the entry fee locally from the chosen card and then refreshes the
					// event from the response.
					MainSystem.user.GetCard(_cardId).AddCount(-data.EntryCardCount);
					data.ReadFromResposne(_response.pick_event);
					data.GetRatio(out var _left, out var _right);
					data.SetLocalNotification();
					NMLogSender.PickWinnerJoin(data.EventKey, data.EventId, data.EventType, _left, _right, _factionId, _cardId, data.EntryCardCount, data.RewardList);
					OnBackClick();
					return true;
				}
				if (WWWError.IsError(_response, WWWError.InvalidParameter))
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ENTRY_FEE_GRADE_ERROR", _isCloseable: true);
					return true;
				}
				if (WWWError.IsError(_response, WWWError.Expired))
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ERROR_3", _isCloseable: true);
					OnErrorOccur();
					return true;
				}
				if (WWWError.IsError(_response, WWWError.Lack))
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ENTRY_FEE_CHOICE_ERROR", _isCloseable: true);
					return true;
				}
				if (WWWError.IsError(_response, WWWError.Duplicated))
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ERROR_2", _isCloseable: true);
					OnErrorOccur();
					return true;
				}
				return false;
			});
		}

		private void RequestPickWinnerReward(bool _isSkip)
		{
			// Claiming is valid only with a pick made and with EventExpireTime <= now <
			// RewardExpireTime.
			if (!data.IsWaitingResult() || TimerManager.currServerTime < data.EventExpireTime || TimerManager.currServerTime >= data.RewardExpireTime)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "PICK_WINNER_ERROR_4", _isCloseable: true);
				OnErrorOccur();
				return;
			}
			BettingRewardWrapper _rdata = MainSystem.user.LastBettingReward;
			// Clears the stored reward so a failed request leaves Response null, which the replay
			// failure branch checks.
			_rdata.Response = null;
			_rdata.Log = null;
			WWWHelper.PickWinnerReward(data.EventKey, delegate(WWWResponse.PickWinnerReward _response)
			{
				if (WWWError.IsSuccess(_response))
				{
					_rdata.Response = _response;
					_rdata.Log = data.BattleLog;
					_rdata.PickFactionId = data.PickFactionId;
					_rdata.ResultFactionId = _response.win_faction;
					int leftFactionId = data.GetLeftFactionId();
					data.GetRatio(out var _left, out var _right);
					data.GetUsn(out var _leftUsn, out var _rightUsn);
					// Passes 0 when the stored reward reports success and 1 otherwise; the
					// winner's usn is picked by comparing win_faction with the left faction.
					NMLogSender.PickWinnerResultCheck(data.EventKey, data.EventId, data.EventType, _leftUsn, _rightUsn, _left, _right, _rdata.IsSuccess ? 0 : 1, (leftFactionId != _response.win_faction) ? _rightUsn : _leftUsn, _response.RewardGold, _response.RewardCardList, _rdata.Log.replay_id);
					if (_isSkip)
					{
						ShowResultPopup();
					}
					else
					{
						PlayReplay(_rdata.Log);
					}
					return true;
				}
				return false;
			});
		}

		/// <summary>
		/// Comparisons are strict: with a range of {3600, 600}, 4000 gives colour 0, 1000 gives
		/// colour 1, and 600 gives colour 2.
		/// </summary>
		private Color GetEventTimeColor(long _leftTime)
		{
			if (_leftTime > eventTimeRange[0])
			{
				return timeColor[0];
			}
			if (_leftTime > eventTimeRange[1])
			{
				return timeColor[1];
			}
			return timeColor[2];
		}

		/// <summary>
		/// Stops both countdowns before switching the parent to view 0, so a hidden page does not
		/// keep updating or trigger a refresh.
		/// </summary>
		public void OnBackClick()
		{
			if (updateEventTimeCoroutine != null)
			{
				StopCoroutine(updateEventTimeCoroutine);
			}
			if (updateRewardTimeCoroutine != null)
			{
				StopCoroutine(updateRewardTimeCoroutine);
			}
			parent.ChangeView(0);
		}

		private void OnErrorOccur()
		{
			parent.Clear();
			OnBackClick();
		}

		private void OnCardClick(CardItem _card)
		{
			CardInfoPopup.Show(_card, CardInfoEnum.SHOP_CARDINFO);
		}

		public void OnBettingLeftClick()
		{
			Bet(data.GetLeftFactionId());
		}

		public void OnBettingRightClick()
		{
			// Bets on the side other than the left faction: Light if the left faction is Dark,
			// otherwise Dark.
			Bet((data.GetLeftFactionId() != TeamType.Dark.ToInt()) ? TeamType.Dark.ToInt() : TeamType.Light.ToInt());
		}

		public void OnSkipClick()
		{
			RequestPickWinnerReward(_isSkip: true);
		}

		public void OnPlayClick()
		{
			RequestPickWinnerReward(_isSkip: false);
		}

		private IEnumerator UpdateEventTimeAsync(LeftTimer _timer)
		{
			// Snaps the tween to its end and disables it, so it starts from rest each time.
			eventTimeTween.Sample(1f, isFinished: true);
			eventTimeTween.enabled = false;
			while (true)
			{
				bool isComplete;
				Color color = GetEventTimeColor(_timer.LeftTime);
				eventTimeLabel.text = _timer.LeftTimeText;
				eventTimeLabel.color = color;
				eventTimeSprite.color = color;
				// Starts the tween once the time drops below the second threshold; the enabled
				// check keeps it from restarting every frame.
				if (_timer.LeftTime < eventTimeRange[1] && !eventTimeTween.enabled)
				{
					eventTimeTween.PlayForward();
				}
				// Completion is read before the yield, so the finished state is drawn for one more
				// frame before the loop exits.
				isComplete = _timer.IsComplete;
				yield return null;
				if (isComplete)
				{
					break;
				}
			}
			// After the event expires, it reloads the event list, takes fresh data for the same
			// event type and redraws, which moves the page into its reward state.
			yield return StartCoroutine(parent.RequestPickWinnerListAsync());
			data = parent.GetEventData(data.EventType);
			UpdateUI();
		}

		/// <summary>
		/// Only waits for the timer to finish; its handle lets UpdateUI and OnBackClick stop it.
		/// </summary>
		private IEnumerator UpdateRewardTimeAsync(LeftTimer _timer)
		{
			while (true)
			{
				bool isComplete = _timer.IsComplete;
				yield return null;
				if (isComplete)
				{
					break;
				}
			}
		}
	}
}
