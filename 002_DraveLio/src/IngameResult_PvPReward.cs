/*
 * Runs the reward part of a PvP result screen. UpdateUI takes a snapshot of the earlier
 * victory-reward progress, either from the 2vs2 team data or from the user's reward data. It then
 * builds the current progress from the server reward info, draws the status board from the earlier
 * state, starts a daily reset countdown and stores the new state. It also sets isInit, so the next
 * Update starts the win or lose presentation once. On a win, the earned item is shown through the
 * resource panel or a card or pack popup. An item flown into the reward table by
 * MoveToRewardTableAsync then advances or rebuilds the status board and finally calls the finish
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class IngameResult_PvPReward : MonoBehaviour
{
	[Header("Status")]
	public Transform statusRoot;

	public UILabel gradeLabel;

	public UIGrid rewardGrid;

	public UICenterOnChild centerOnGrid;

	public UIScrollView scrollView;

	public VictoryRewardStatusItem rewardItemPrefab;

	public GameObject statusEffectPrefab;

	public AudioClip statusEffectSfx;

	[Header("Reward")]
	public UILabel rewardTitle;

	public UIScrollView rewardScroll;

	public Transform rewardRoot_Single;

	public Transform rewardRoot_Multi;

	public AddedCardItem rewardCardPrefab;

	public GameObject limitWinGroup;

	public UILabel limitLoseGroup;

	public IngameResult_RewardResource rewardResource;

	public GameObject[] cardEffects;

	public AudioClip rewardGetSfx;

	[Header("ToolTip")]
	[SerializeField]
	private LadderRankingUI.CardPackTooltip tooltip;

	/// <summary>
	/// Presentation delays in seconds. Step 1 runs before the reached step is marked complete
	/// (addedDelay is added to it), step 2 before the reward is shown, step 3 after an item lands
	/// in the table, and step 4 before the finish callback.
	/// </summary>
	[Header("Present Time")]
	public float duringStep1 = 1f;

	public float duringStep2 = 0.5f;

	public float duringStep3 = 0.5f;

	public float duringStep4 = 0.5f;

	/// <summary>
	/// Called when the presentation ends; several paths reach it and any of them may find it null.
	/// </summary>
	private Action onFinishPresent;

	/// <summary>
	/// Set by UpdateUI and cleared by Update, so each UpdateUI call starts exactly one presentation
	/// coroutine.
	/// </summary>
	private bool isInit;

	private bool isWin;

	private Game.GameOverPlayerData myResultData;

	private List<VictoryRewardStatusItem> rewardItems = new List<VictoryRewardStatusItem>();

	private List<AddedCardItem> cardItemList = new List<AddedCardItem>();

	private VictoryRewardStatusItem tailItem;

	private int parentSortOrder;

	private float addedDelay;

	/// <summary>
	/// Progress before this match. It is compared with curVictoryData to decide whether to advance
	/// one step or rebuild the whole board.
	/// </summary>
	private UserRewardData.VictoryReward prevVictoryData;

	private UserRewardData.VictoryReward curVictoryData;

	/// <summary>
	/// Runs on MainSystem's coroutine runner rather than on this behaviour, so it has to be killed
	/// explicitly in OnDestroy.
	/// </summary>
	private TordeVia.SWCoroutine remainTimerProc;

	private void Start()
	{
		ResetTooltip();
	}

	private void Update()
	{
		// The flag is cleared after the coroutine starts; without that, a new presentation would
		// start every frame.
		if (isInit)
		{
			if (isWin)
			{
				StartCoroutine(UpdateWinProc());
			}
			else
			{
				StartCoroutine(UpdateLoseProc());
			}
			isInit = false;
		}
	}

	private void OnDestroy()
	{
		if (remainTimerProc != null)
		{
			MainSystem.KillSystemCoroutine(remainTimerProc);
			remainTimerProc = null;
		}
	}

	public void UpdateUI(bool _win, Game.GameOverPlayerData _gopd, int _sortOrder, float _addedDelay, Action _finishCallback)
	{
		isWin = _win;
		myResultData = _gopd;
		parentSortOrder = _sortOrder;
		addedDelay = _addedDelay;
		onFinishPresent = _finishCallback;
		// The flag marks 2vs2 mode. There, earlier progress comes from the team data and falls
		// back to the user's own reward data when that is null.
		bool flag = MainSystem.level != null && MainSystem.level.mode == BattleEnum.On_2vs2;
		prevVictoryData = ((!flag) ? MainSystem.user.RewardData.victoryReward : (TeamPlay.Victory2v2 ?? MainSystem.user.RewardData.victoryReward));
		ResetTooltip();
		// Sort orders are relative to the parent: popups use +1, this tooltip +2 and cards in
		// flight +3.
		tooltip.SetSortOrder(parentSortOrder + 2);
		UserRewardData userRewardData = new UserRewardData();
		userRewardData.SetData(_gopd.reward.reward_info);
		curVictoryData = userRewardData.victoryReward;
		// With no earlier data, earlier equals current, so the later count and step comparisons
		// see no change.
		if (prevVictoryData == null)
		{
			prevVictoryData = curVictoryData;
		}
		limitWinGroup.SetActive(false);
		limitLoseGroup.gameObject.SetActive(false);
		// The board is first drawn from the earlier state; the win path later advances it to the
		// current one.
		UpdateStatusUI(prevVictoryData.groupId, prevVictoryData.step, prevVictoryData.count);
		UpdateRemainTimerUI();
		// The new state is stored only after the earlier snapshot was taken; storing it first
		// would make both snapshots equal.
		if (flag)
		{
			TeamPlay.SetLadderRewards(_gopd.reward.reward_info);
		}
		else
		{
			MainSystem.user.RewardData.victoryReward = curVictoryData;
		}
		isInit = true;
	}

	/// <summary>
	/// Rebuilds the status board. The board count is clamped to REWARD_BOARD_COUNT_MAX. The grade
	/// label shows groupId / 1000, so 3005 shows 3. The tier divided by 100 picks the gacha list,
	/// so tier 1250 uses 12.
	/// </summary>
	private void UpdateStatusUI(int _groupId, int _step, int _boardCount)
	{
		int num = (int)GameBridge.GetRewardConfig().REWARD_BOARD_COUNT_MAX;
		_boardCount = Math.Min(_boardCount, num);
		gradeLabel.text = string.Format("{0}", _groupId / 1000);
		int num2 = ((MainSystem.level == null || MainSystem.level.mode != BattleEnum.On_2vs2) ? MainSystem.user.GetTier(MainSystem.user.CurrentFactionId) : TeamPlay.LadderTier(MainSystem.user.CurrentFactionId));
		List<RewardData.BattleGacha> rewardBattleGacha = GameBridge.GetRewardBattleGacha(_groupId, MainSystem.user.CurrentFactionId, num2 / 100);
		rewardGrid.RemoveAllChild();
		rewardItems.Clear();
		scrollView.SetDragAmount(0f, 0f, updateScrollbars: false);
		VictoryRewardStatusItem victoryRewardStatusItem = null;
		Transform transform = null;
		for (int i = 0; i < rewardBattleGacha.Count; i++)
		{
			victoryRewardStatusItem = UnityEngine.Object.Instantiate<VictoryRewardStatusItem>(rewardItemPrefab);
			victoryRewardStatusItem.transform.parent = rewardGrid.transform;
			victoryRewardStatusItem.transform.localScale = Vector3.one;
			victoryRewardStatusItem.transform.localPosition = Vector3.zero;
			victoryRewardStatusItem.OnShowTooltipEvent = OnShowTooltip;
			victoryRewardStatusItem.OnHideTooltipEvent = OnHideTooltip;
			RewardData.BattleGacha battleGacha = rewardBattleGacha[i];
			// Item i is current when _step == i and complete when _step > i. For example, with
			// _step 2, items 0 and 1 are complete and item 2 is current.
			victoryRewardStatusItem.UpdateUI((int)battleGacha.ITEM_TYPE, (int)battleGacha.ITEM_VALUE, (int)battleGacha.ITEM_COUNT, (int)battleGacha.STEP, _step == i, _step > i, i == rewardBattleGacha.Count - 1);
			rewardItems.Add(victoryRewardStatusItem);
			// Only a step above 1 gets a scroll target. Smooth animation is turned off so the grid
			// places its items directly.
			if (_step > 1 && _step == i)
			{
				transform = victoryRewardStatusItem.transform;
				rewardGrid.animateSmoothly = false;
			}
		}
		// The tail item follows the gacha items. It shows whether the board count hit the maximum,
		// the next board number capped at 3 (count 1 gives 2, count 3 stays 3), and whether every
		// step is done.
		tailItem = UnityEngine.Object.Instantiate<VictoryRewardStatusItem>(rewardItemPrefab);
		tailItem.transform.parent = rewardGrid.transform;
		tailItem.transform.localScale = Vector3.one;
		tailItem.transform.localPosition = Vector3.zero;
		tailItem.UpdateTailUI(_boardCount == num, Math.Min(_boardCount + 1, 3), rewardBattleGacha.Count <= _step);
		// Once all steps are done, the scroll target becomes the tail.
		if (_step >= rewardBattleGacha.Count)
		{
			transform = tailItem.transform;
		}
		rewardGrid.Reposition();
		if (transform != null)
		{
			// A one-shot handler: it clears itself and turns centering off. If the target's
			// SpringPosition is still moving, scrolling waits until it finishes so the final
			// position is used.
			centerOnGrid.onCenter = delegate
			{
				centerOnGrid.onCenter = null;
				centerOnGrid.enabled = false;
				SpringPosition component = transform.GetComponent<SpringPosition>();
				if (component != null && component.enabled)
				{
					component.onFinished = (SpringPosition.OnFinished)Delegate.Combine(component.onFinished, (SpringPosition.OnFinished)delegate
					{
						MathUtil.ScrollPositionToLeft(scrollView, transform.position, 25f);
					});
				}
				else
				{
					MathUtil.ScrollPositionToLeft(scrollView, transform.position, 25f);
				}
			};
		}
		else
		{
			scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Any running countdown is killed first, so only one timer ever updates the tail item.
	/// </summary>
	private void UpdateRemainTimerUI()
	{
		if (remainTimerProc != null)
		{
			MainSystem.KillSystemCoroutine(remainTimerProc);
			remainTimerProc = null;
		}
		remainTimerProc = MainSystem.RunSystemCoroutine(RemainTimeProc());
	}

	/// <summary>
	/// Refreshes the tail item's reset countdown once per second until the time left reaches zero
	/// or less, then drops its own handle.
	/// </summary>
	private IEnumerator RemainTimeProc()
	{
		long totalSecond;
		do
		{
			totalSecond = TimeUtil.GetRemainNextDay();
			tailItem.UpdateResetTime(totalSecond);
			yield return new WaitForSeconds(1f);
		}
		while (totalSecond > 0);
		if (remainTimerProc != null)
		{
			MainSystem.KillSystemCoroutine(remainTimerProc);
			remainTimerProc = null;
		}
	}

	private IEnumerator UpdateWinProc()
	{
		rewardTitle.text = StringTable.Get("RESULT_REWARD_VICTORY");
		WWWResponse.RewardValue reward_value = myResultData.reward.reward_value;
		// When the reward item type is 0, a completion message is shown, but the presentation
		// still continues.
		if (reward_value.reward_item_type == 0)
		{
			limitLoseGroup.gameObject.SetActive(true);
			limitLoseGroup.text = StringTable.Get("REWARD_MSG_DONE");
		}
		yield return new WaitForSeconds(duringStep1 + addedDelay);
		// The index of the step just reached; a negative step is clamped to 0, and an index past
		// the list skips the effect.
		int a = Mathf.Max(0, prevVictoryData.step);
		if (a < rewardItems.Count)
		{
			rewardItems[a].PlayCompleteEffect();
		}
		yield return new WaitForSeconds(duringStep2);
		// Gold and cash go through the resource panel, whose callback flies the card into the
		// single table with grade 1. Card and pack rewards open popups, and this coroutine does
		// not call the finish callback for them. A card reward with no cards, or any other type,
		// finishes at once.
		switch ((ProductEnum)reward_value.reward_item_type)
		{
		case ProductEnum.Gold:
		{
			WWWResponse.RewardItem reward_item4 = myResultData.reward.reward_item;
			rewardResource.UpdateUI(StringTable.Get("RESULT_REWARD_VICTORY"), reward_value.reward_item_type, reward_value.reward_item_value, reward_item4.added_gold, delegate(AddedCardItem _cardItem)
			{
				StartCoroutine(MoveToRewardTableAsync(_cardItem.gameObject, rewardRoot_Single, 1));
			});
			break;
		}
		case ProductEnum.Cash:
		{
			WWWResponse.RewardItem reward_item3 = myResultData.reward.reward_item;
			rewardResource.UpdateUI(StringTable.Get("RESULT_REWARD_VICTORY"), reward_value.reward_item_type, reward_value.reward_item_value, reward_item3.added_cash, delegate(AddedCardItem _cardItem)
			{
				StartCoroutine(MoveToRewardTableAsync(_cardItem.gameObject, rewardRoot_Single, 1));
			});
			break;
		}
		case ProductEnum.Card:
		case ProductEnum.OneGradeCard:
		{
			WWWResponse.RewardItem reward_item = myResultData.reward.reward_item;
			if (reward_item.card_list != null && reward_item.card_list.Length > 0)
			{
				CardOpenPopup cardOpenPopup = CardOpenPopup.Show(reward_value.reward_item_type, reward_item.card_list[0].card_id, reward_item.card_list[0].added_cnt);
				cardOpenPopup.SortOrder = parentSortOrder + 1;
				// Every nested panel is given the popup's sort order so that none of them draws
				// beneath the result screen.
				UIPanel[] componentsInChildren = cardOpenPopup.gameObject.GetComponentsInChildren<UIPanel>();
				foreach (UIPanel uIPanel in componentsInChildren)
				{
					uIPanel.sortingOrder = parentSortOrder + 1;
				}
			}
			else if (onFinishPresent != null)
			{
				onFinishPresent();
			}
			break;
		}
		case ProductEnum.Pack:
		{
			WWWResponse.RewardItem reward_item2 = myResultData.reward.reward_item;
			List<CustomRewardCard> list = new List<CustomRewardCard>();
			// A null card list gives a pack with no cards.
			if (reward_item2.card_list != null)
			{
				for (int j = 0; j < reward_item2.card_list.Length; j++)
				{
					list.Add(new CustomRewardCard(reward_item2.card_list[j].card_id, reward_item2.card_list[j].added_cnt, 0));
				}
			}
			OpenPopup openPopup = OpenPopup.Show(reward_value.reward_item_value, new CustomRewardCardPack(reward_item2.added_gold, reward_item2.added_cash, reward_item2.added_mileage, reward_item2.added_coin, reward_item2.added_coin_id, list), ProductEnum.Pack);
			openPopup.SortOrder = parentSortOrder + 1;
			UIPanel[] componentsInChildren = openPopup.gameObject.GetComponentsInChildren<UIPanel>();
			foreach (UIPanel uIPanel2 in componentsInChildren)
			{
				uIPanel2.sortingOrder = parentSortOrder + 1;
			}
			break;
		}
		default:
		{
			if (onFinishPresent != null)
			{
				onFinishPresent();
			}
			break;
		}
		}
		yield return null;
	}

	/// <summary>
	/// Defeat shows only gold, with no fly animation, and finishes after one frame. With no gold it
	/// shows the out-of-credit message instead.
	/// </summary>
	private IEnumerator UpdateLoseProc()
	{
		rewardTitle.text = StringTable.Get("RESULT_REWARD_DEFEAT");
		WWWResponse.RewardItem reward_item = myResultData.reward.reward_item;
		if (reward_item.added_gold > 0)
		{
			AddedCardItem rewardCard = GetRewardCard(rewardRoot_Single.transform);
			rewardCard.UpdateGoldUI(reward_item.added_gold);
			rewardCard.FinishRotateCard();
		}
		else
		{
			limitLoseGroup.gameObject.SetActive(true);
			limitLoseGroup.text = StringTable.Get("RESULT_MSG_CREDIT_OUT");
		}
		yield return null;
		if (onFinishPresent != null)
		{
			onFinishPresent();
		}
	}

	private AddedCardItem GetRewardCard(Transform _parent)
	{
		AddedCardItem obj = ResourceManager.Instantiate(rewardCardPrefab);
		obj.transform.parent = _parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		return obj;
	}

	/// <summary>
	/// Public entry for external callers: hides the cost UI, then flies the object into the single
	/// reward table.
	/// </summary>
	public void MoveToSingleRewardTable(GameObject _obj, int _grade = 1)
	{
		AddedCardItem component = _obj.GetComponent<AddedCardItem>();
		if (component != null)
		{
			component.ToggleCostUI(_active: false);
		}
		StartCoroutine(MoveToRewardTableAsync(_obj, rewardRoot_Single, _grade));
	}

	/// <summary>
	/// _lastItem is passed through, so only the final item of a batch updates the status board and
	/// calls the finish callback.
	/// </summary>
	public void MoveToMultiRewardTable(GameObject _obj, int _grade = 1, bool _lastItem = true)
	{
		AddedCardItem component = _obj.GetComponent<AddedCardItem>();
		if (component != null)
		{
			component.ToggleCostUI(_active: false);
		}
		StartCoroutine(MoveToRewardTableAsync(_obj, rewardRoot_Multi, _grade, _lastItem));
	}

	/// <summary>
	/// Reparents the object under this behaviour with a temporary panel (sort +3, depth 9999) so it
	/// draws above everything while tweening for 0.25 s toward the target at scale 0.6. Afterwards
	/// the panel is swapped for a widget and the object is placed at the target root at unit scale.
	/// </summary>
	private IEnumerator MoveToRewardTableAsync(GameObject _Obj, Transform _targetRoot, int _grade = 1, bool _latsItem = true)
	{
		float scale = 0.6f;
		_Obj.transform.parent = base.transform;
		UIPanel uIPanel = _Obj.gameObject.AddComponent<UIPanel>();
		uIPanel.sortingOrder = parentSortOrder + 3;
		uIPanel.depth = 9999;
		NGUITools.MarkParentAsChanged(_Obj.gameObject);
		AudioManager.PlaySFX2D(rewardGetSfx, AudioLoopType.NonLoop);
		float during = 0.25f;
		_Obj.transform.DOMove(_targetRoot.position, during).SetEase(Ease.InQuad);
		_Obj.transform.DOScale(scale, during).SetEase(Ease.InQuad);
		yield return new WaitForSeconds(during);
		UnityEngine.Object.DestroyImmediate(uIPanel);
		UIWidget uIWidget = _Obj.AddComponent<UIWidget>();
		_Obj.transform.parent = _targetRoot;
		_Obj.transform.localScale = Vector3.one;
		_Obj.transform.localPosition = Vector3.zero;
		// Grade n uses cardEffects[n - 1]; a grade beyond the array length plays no effect.
		if (cardEffects != null && cardEffects.Length >= _grade)
		{
			int num = _grade - 1;
			GameObject original = cardEffects[num];
			Vector3 localPosition = original.transform.localPosition;
			Vector3 localScale = original.transform.localScale;
			GameObject gameObject = UnityEngine.Object.Instantiate(original, _Obj.transform);
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localScale = localScale;
			// The forced scale is the lossy scale divided by 2 / UI.height. With a height of 720
			// the divisor is about 0.00278, so a lossy scale of that size gives 1. The z value
			// copies y.
			FXScaleByResolution componentInChildren = gameObject.GetComponent<FXScaleByResolution>();
			if (componentInChildren != null)
			{
				float num2 = 2f / (float)UI.height;
				Vector3 one = new Vector3(1f, 1f, 1f);
				Vector3 lossyScale = base.transform.lossyScale;
				one.x = lossyScale.x / num2;
				one.y = lossyScale.y / num2;
				one.z = one.y;
				componentInChildren.SetForceScale(one);
			}
		}
		// The drag component must find its scroll view again after the reparent.
		UIDragScrollView component = _Obj.GetComponent<UIDragScrollView>();
		if (component != null)
		{
			component.scrollView = null;
			component.FindScrollView();
		}
		UITable component2 = _targetRoot.GetComponent<UITable>();
		if (component2 != null)
		{
			component2.repositionNow = true;
			// Once the table holds more children than one row of columns, the reward scroll jumps
			// to its bottom.
			component2.onReposition = delegate
			{
				if (component2.GetChildList().Count > component2.columns)
				{
					rewardScroll.SetDragAmount(0f, 1f, updateScrollbars: false);
				}
			};
		}
		yield return new WaitForSeconds(duringStep3);
		// Items that are not last stop here.
		if (!_latsItem)
		{
			yield break;
		}
		// The same board count means the board did not roll over, so only the progress mark moves
		// (clamped to a valid item). A different count plays the effect and rebuilds the board
		// from the current data.
		if (prevVictoryData.count == curVictoryData.count)
		{
			if (prevVictoryData.step != curVictoryData.step)
			{
				int num3 = Mathf.Max(0, Mathf.Min(rewardItems.Count - 1, curVictoryData.step));
				rewardItems[num3].UpdateUI_Progress();
			}
		}
		else
		{
			Vector3 localPosition2 = statusEffectPrefab.transform.localPosition;
			Vector3 localScale2 = statusEffectPrefab.transform.localScale;
			GameObject gameObject2 = UnityEngine.Object.Instantiate(statusEffectPrefab, statusRoot);
			gameObject2.transform.localPosition = localPosition2;
			gameObject2.transform.localScale = localScale2;
			AudioManager.PlaySFX2D(statusEffectSfx, AudioLoopType.NonLoop);
			UpdateStatusUI(curVictoryData.groupId, curVictoryData.step, curVictoryData.count);
		}
		yield return new WaitForSeconds(duringStep4);
		if (onFinishPresent != null)
		{
			onFinishPresent();
		}
	}

	/// <summary>
	/// Turns off the effects on every status item, for example before leaving the screen.
	/// </summary>
	public void ExitGame()
	{
		for (int i = 0; i < rewardItems.Count; i++)
		{
			rewardItems[i].EnableEffect(_active: false);
		}
	}

	/// <summary>
	/// Uses the premium boost as the tooltip ratio when term 1 is active, otherwise 1. The offset
	/// and the UpdateUI overload are chosen per item type; a pack first looks up its pack data.
	/// </summary>
	private void OnShowTooltip(Vector3 _pos, int _itemType, int _itemValue, int _itemCount)
	{
		float revisionRatio = 1f;
		if (MainSystem.user.IsTermActivated(1))
		{
			revisionRatio = GameBridge.GetRewardConfig().PREMIUM_BOOST_1.Value;
		}
		switch ((ProductEnum)_itemType)
		{
		case ProductEnum.Gold:
		case ProductEnum.Cash:
		case ProductEnum.Card:
			tooltip.SetOffset(new Vector2(280f, 30f));
			tooltip.UpdateUI(_pos, _itemType, _itemCount, revisionRatio);
			break;
		case ProductEnum.OneGradeCard:
			tooltip.SetOffset(new Vector2(220f, 30f));
			tooltip.UpdateUI(_pos, _itemType, _itemValue, _itemCount, revisionRatio);
			break;
		case ProductEnum.Pack:
		{
			tooltip.SetOffset(new Vector2(330f, 70f));
			PackProperty pack = GameBridge.GetPack(_itemValue, true);
			tooltip.UpdateUI(_pos, pack, revisionRatio, false, true);
			break;
		}
		default:
			Debug.LogError("Invalid type");
			break;
		}
		tooltip.gameObject.SetActive(value: true);
	}

	private void OnHideTooltip()
	{
		tooltip.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Called from both Start and UpdateUI, so the tooltip always begins hidden and unflipped.
	/// </summary>
	private void ResetTooltip()
	{
		tooltip.gameObject.SetActive(value: false);
		tooltip.SetUseFlip(_enable: false);
	}
}
