/*
 * Drives three arcade-lobby views: a base panel that slides and fades itself on or off screen, a
 * popup listing a deck's cards, and an info panel that shows a mode's rules, price and a live
 * countdown to the mode's end. The base transitions run two tweens when a position tween is
 * assigned and otherwise fall back to a full-screen fade coroutine. Each transition blocks
 * back-button and camera events first and lets them through again once it ends. The info panel's
 * InitUI reads the lobby scene's state, restarts the countdown, then hands off to the base InitUI,
 * which dispatches UpdateUI by mode type. Choosing free or paid play opens a reward popup whose
 * callback records new state data and moves the lobby to the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses fill content by overriding InitUI, UpdateUI and the per-mode hooks; the transition
/// methods here only move, fade and toggle the GameObject.
/// </summary>
public class ArcadeModeLobby_Base : MonoBehaviour
{
	[SerializeField]
	TweenPosition tweenPos;
	[SerializeField]
	TweenAlpha tweenAlpha;
	protected System.IDisposable disableCameraEventScope;

	/// <summary>
	/// Local-space distance between the resting y of 0 and the off-screen spots: +1000 for
	/// MoveToTop, -1000 for MoveToCenter.
	/// </summary>
	const float moveHeight = 1000.0f;
	/// <summary>
	/// One-shot flag: _FadeIn skips its opening fade once, then resets this to false.
	/// </summary>
	public bool SkipFadeInTransition = false;


	public virtual void Start() { }
	/// <summary>
	/// With reverse false the panel rises from y 0 to +1000 while fading out and is then
	/// deactivated. With reverse true it comes back down and stays active. Without a position
	/// tween, _FadeIn(reverse) gives the same final active state.
	/// </summary>
	public void MoveToTop(bool reverse, float addedDelay = 0.0f)
	{
		BackButtonScope.Use = false;
		DisableCameraEventScope.Lock();

		if (tweenPos) _MoveToTop(reverse, addedDelay);
		else MainSystem.RunSystemCoroutine(_FadeIn(reverse));
	}

	/// <summary>
	/// The earlier and later tween states are shared through the finish callback, which restores
	/// delays and releases the locks taken here.
	/// </summary>
	void _MoveToTop(bool reverse, float addedDelay = 0.0f)
	{
		tweenPos.enabled = true;
		tweenAlpha.enabled = true;

		BackButtonScope.Lock();
		disableCameraEventScope = DisableCameraEventScope.Lock();
		gameObject.SetActive(true);

		if (reverse)
			InitUI();

		// Base delays are saved so the extra delay affects only this run; for example, a 0.2 delay
		// with addedDelay 0.3 plays at 0.5, and the callback restores 0.2.
		var posDelay = tweenPos.delay;
		var alphaDelay = tweenAlpha.delay;

		if (addedDelay != 0.0f)
		{
			tweenPos.delay = posDelay + addedDelay;
			tweenAlpha.delay = alphaDelay + addedDelay;
		}

		// Only the position tween carries the finish callback, so deactivation and unlocking
		// follow its end.
		tweenPos.SetOnFinished(() =>
		{
			// Hidden after moving away, kept visible after returning.
			gameObject.SetActive(reverse);

			if (addedDelay != 0.0f)
			{
				tweenPos.delay = posDelay;
				tweenAlpha.delay = alphaDelay;
			}

			BackButtonScope.Release();

			// Disposes the scope stored by this method once and then drops it, so a second finish
			// call does nothing here.
			if (disableCameraEventScope != null)
			{
				disableCameraEventScope.Dispose();
				disableCameraEventScope = null;
			}
		});

		// Current x and z are kept; only y animates.
		var pos = gameObject.transform.localPosition;
		
		if(reverse == false)
		{
			tweenPos.from = new Vector3(pos.x, 0.0f, pos.z);
			tweenPos.to = new Vector3(pos.x, moveHeight, pos.z);
			tweenAlpha.from = 1.0f;
			tweenAlpha.to = 0.0f;
		}
		else
		{
			tweenPos.from = new Vector3(pos.x, moveHeight, pos.z);
			tweenPos.to = new Vector3(pos.x, 0.0f, pos.z);
			tweenAlpha.from = 0.0f;
			tweenAlpha.to = 1.0f;
		}

		// ResetToBeginning applies the new from values, even if the tween played before.
		tweenPos.ResetToBeginning();
		tweenPos.PlayForward();
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	/// <summary>
	/// The mirror of MoveToTop, from below: reverse false rises from -1000 to 0 while fading in;
	/// reverse true sinks and hides. The fallback passes !reverse because here reverse means hide.
	/// </summary>
	public void MoveToCenter(bool reverse, float addedDelay = 0.0f)
	{
		BackButtonScope.Use = false;
		DisableCameraEventScope.Lock();

		if (tweenPos) _MoveToCenter(reverse, addedDelay);
		else MainSystem.RunSystemCoroutine(_FadeIn(!reverse));
	}

	void _MoveToCenter(bool reverse, float addedDelay = 0.0f)
	{
		tweenPos.enabled = true;
		tweenAlpha.enabled = true;

		gameObject.SetActive(true);

		// Content is filled before the tween starts, only when showing, so it is ready as the
		// panel appears.
		if (reverse == false)
			InitUI();

		var posDelay = tweenPos.delay;
		var alphaDelay = tweenAlpha.delay;

		if (addedDelay != 0.0f)
		{
			tweenPos.delay = posDelay + addedDelay;
			tweenAlpha.delay = alphaDelay + addedDelay;
		}

		tweenPos.SetOnFinished(() =>
		{
			gameObject.SetActive(!reverse);

			if (addedDelay != 0.0f)
			{
				tweenPos.delay = posDelay;
				tweenAlpha.delay = alphaDelay;
			}

			// Back button and camera events come back once the slide ends.
			BackButtonScope.Use = true;
			DisableCameraEventScope.Clear();
		});

		var pos = gameObject.transform.localPosition;

		if (reverse == false)
		{
			tweenPos.from = new Vector3(pos.x, -moveHeight, pos.z);
			tweenPos.to = new Vector3(pos.x, 0.0f, pos.z);
			tweenAlpha.from = 0.0f;
			tweenAlpha.to = 1.0f;
		}
		else
		{
			tweenPos.from = new Vector3(pos.x, 0.0f, pos.z);
			tweenPos.to = new Vector3(pos.x, -moveHeight, pos.z);
			tweenAlpha.from = 1.0f;
			tweenAlpha.to = 0.0f;
		}

		tweenPos.ResetToBeginning();
		tweenPos.PlayForward();
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	/// <summary>
	/// Fades the screen, switches the panel's active state and fills its UI while covered, then
	/// fades back and re-enables the back button and camera events.
	/// </summary>
	IEnumerator _FadeIn(bool fadeIn)
	{
		if (SkipFadeInTransition == false)
			yield return Loading.FadeInTransition(0.0f, 0.5f, false);

		SkipFadeInTransition = false;
		gameObject.SetActive(fadeIn);
		if (fadeIn)
			InitUI();

		yield return Loading.FadeOutTransition(0.75f, 0.5f, false);
		BackButtonScope.Use = true;
		DisableCameraEventScope.Clear();
	}

	public virtual void InitUI()
	{
		UpdateUI();
	}

	/// <summary>
	/// Modes other than Fair2vs2 and Draft get no mode-specific update.
	/// </summary>
	public virtual void UpdateUI()
	{
		switch (MainSystem.ui.Get<ArcadeModeLobby>().GetModeType())
		{
			case Arcade.ModeType.Fair2vs2:
				UpdateUI_Fair2vs2();
				break;
			case Arcade.ModeType.Draft:
				UpdateUI_Draft();
				break;
		}
	}

	public virtual void UpdateUI_Fair2vs2()
	{

	}

	public virtual void UpdateUI_Draft()
	{

	}
}

/// <summary>
/// Shows a deck's faction, BP average and cards, padding the remaining slots with locked
/// placeholders.
/// </summary>
public class ArcadeModeLobby_DeckListPopup : BasePopup
{
	[SerializeField]
	UISprite factionImg;
	[SerializeField]
	UILabel BPPoint;
	[SerializeField]
	Transform[] cardSlot;
	[SerializeField] 
	CardItem cardPrefab;
	[SerializeField]
	CardLockItem unlockCardPrefab;

	[SerializeField]
	GameObject EraSkillToggle;
	[SerializeField]
	UILabel EraSkillText;
	[SerializeField]
	GameObject NoneEraSkillToggle;
	[SerializeField]
	UIPanel panel;

	Vector3 scale = Vector3.one;
	DeckInfo deckInfo = null;

	public void InitData(TeamType teamType, DeckInfo _deckInfo, float deckBPAverage)
	{
		EraSkillToggle.SetActive(false);
		NoneEraSkillToggle.SetActive(false);

		// Screens narrower than 1280 px shrink the popup in proportion; for example, a width of
		// 960 gives 0.75, and cards become 0.75 × 0.6 = 0.45.
		if (MainSystem.SCREEN_PIXEL_SIZE.x < 1280.0f)
		{
			var rate = MainSystem.SCREEN_PIXEL_SIZE.x / 1280.0f;
			scale = new Vector3(rate, rate, 1.0f);
			transform.localScale = scale;
		}
		
		// One above the parent's depth so the popup draws over it.
		panel.depth = parent.Depth + 1;
		deckInfo = _deckInfo;

		factionImg.spriteName = ArcadeModeLobby.GetFactionSpriteName(teamType);
		BPPoint.text = StringTable.GetNumber("N1", deckBPAverage);

		// Filled slots come first, then placeholders up to CARD_IN_DECK_MAX_COUNT, so cardSlot
		// needs at least that many entries.
		for (int i = 0; i < deckInfo.Count; i++)
			MakeCardItem(i, deckInfo[i]);

		for (int i = deckInfo.Count; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
			MakeUnlockCardItem(i);
	}

	public void OnClickEraSkillBtn()
	{
		var popup = MainSystem.ui.main.Popup.CreatePopup<EraSkillListPopup>();
		popup.UpdateUI(deckInfo);
	}

	CardItem MakeCardItem(int posIndex, DeckData data)
	{
		var card = ResourceManager.Instantiate(cardPrefab);
		card.SetActive(true);
		card.transform.parent = cardSlot[posIndex].transform;
		card.transform.localPosition = Vector3.zero;
		// Cards are 0.6 of the popup's screen scale, with z fixed at 0.6.
		card.transform.localScale = new Vector3(scale.x * 0.6f, scale.y * 0.6f, 0.6f);
		card.UpdateUI(data.CardId, MainSystem.user.GetCard(data.CardId), CardInfoEnum.COST);
		// Clicking any card closes the popup.
		card.OnClickEvent += (_card) => 
		{
			Close();
		};

		return card;
	}

	CardLockItem MakeUnlockCardItem(int posIndex)
	{
		var card = ResourceManager.Instantiate(unlockCardPrefab);
		card.SetActive(true);
		card.transform.parent = cardSlot[posIndex].transform;
		card.transform.localPosition = Vector3.zero;
		card.transform.localScale = new Vector3(scale.x * 0.6f, scale.y * 0.6f, 0.6f);
		// Placeholders are labelled with the 1-based slot number.
		card.UpdateSimpleUI(posIndex + 1);

		return card;
	}
}

/// <summary>
/// Info step of the lobby: rules, play price and the countdown until the mode closes.
/// </summary>
public class ArcadeModeLobby_Info : ArcadeModeLobby_Base
{
	[SerializeField]
	UILabel labelEndTime;

    [SerializeField]
    GameObject endTimer;

	[SerializeField]
	UILabel labelModeTitle;
	[SerializeField]
	List<UILabel> labelRuleDesc = new List<UILabel>();
	[SerializeField]
	List<GameObject> btnRule = new List<GameObject>();
	[SerializeField]
	UISprite imgCostType;
	[SerializeField]
	UILabel labelCostValue;
	[SerializeField]
	UITable tableTimes;
	[SerializeField]
	UISprite[] imgRule;

	[SerializeField]
	UISprite imgPaidReward;

	[SerializeField]
	RotateItemScrollView rotateItemsView;

	/// <summary>
	/// Running countdown; stopped on destroy and on pause, restarted on resume and in InitUI.
	/// </summary>
	Coroutine endTimeProc = null;

    ArcadeData.StateData stateData;

	public override void Start()
	{
		base.Start();
	}

	protected void OnDestroy()
	{
		if(endTimeProc != null)
		{
			StopCoroutine(endTimeProc);
			endTimeProc = null;
		}
	}

	/// <summary>
	/// Restarting on resume makes the countdown recompute the remaining time from server time.
	/// </summary>
	void OnApplicationPause(bool _isPaused)
	{
		if(_isPaused == true)
		{
			if(endTimeProc != null)
			{
				StopCoroutine(endTimeProc);
				endTimeProc = null;
			}
		}
		else
		{
			endTimeProc = StartCoroutine(EndTimeProc());
		}
	}

	/// <summary>
	/// Each second shows mode end minus server time in orange; at zero it shows the end text in
	/// red. Then it hides the timer, waits 5 seconds and until no popup is open, and sends the
	/// lobby back a level. With null StateData it skips straight to that exit.
	/// </summary>
	public IEnumerator EndTimeProc()
	{
        endTimer.SetActive(true);

        labelEndTime.gameObject.SetActive(true);
		labelEndTime.text = "";

		var scene = MainSystem.ui.Get<ArcadeModeLobby>();
		if(scene.StateData != null)
		{
            while (true)
            {
                var time = ArcadeModeLobby.GetModeEndTime(scene.StateData) - TimerManager.currServerTime;
                if (time <= 0)
                    break;

                labelEndTime.text = TimeUtil.GetTimeText(time);
				labelEndTime.color = new Color(1.0f, 0.476f, 0.0f);
				// Reposition on every tick because the label's width changes with its text.
				tableTimes.Reposition();

				yield return new WaitForSeconds(1);
            }

            labelEndTime.text = StringTable.Get("MODE_TIME_END");
			tableTimes.Reposition();
			labelEndTime.color = Color.red;
		}

		endTimer.SetActive(false);
		tableTimes.Reposition();

		yield return new WaitForSeconds(5);
		while (MainSystem.ui.main.Popup.IsEmpty == false)
			yield return null;

		MainSystem.RunSystemCoroutine(scene.PrevLoadLevel(false));
	}

	/// <summary>
	/// Does nothing once the mode has ended. With 600 or fewer server-time units left, it asks for
	/// yes/no confirmation first: 300 left shows the alert, while 601 starts directly.
	/// </summary>
	public void onClick_PaidMode()
	{
		var modeLobby = MainSystem.ui.Get<ArcadeModeLobby>();
		if ((ArcadeModeLobby.GetModeEndTime(modeLobby.StateData) - TimerManager.currServerTime) <= 0)
			return;

		if(ArcadeModeLobby.GetModeEndTime(modeLobby.StateData) - TimerManager.currServerTime <= 600)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, StringTable.Get("ARCADE_MSG_TIME_END_ALERT"), true, () =>
			{
				StartPaidMode();
			});
		}
		else
		{
			StartPaidMode();
		}
    }

	/// <summary>
	/// Rechecks the end time, since it may have passed while the alert was open.
	/// </summary>
	void StartPaidMode()
	{
		if (ArcadeModeLobby.GetModeEndTime(MainSystem.ui.Get<ArcadeModeLobby>().StateData) - TimerManager.currServerTime > 0)
		{
			var popup = MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_RewardInfoPopup>();
			popup.UpdateUI((int)stateData.uniqueId, Arcade.PaidType.Paid, StartMode);
		}
	}

	public void onClick_FreeMode()
    {
        if (ArcadeModeLobby.GetModeEndTime(MainSystem.ui.Get<ArcadeModeLobby>().StateData) - TimerManager.currServerTime > 0)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_RewardInfoPopup>();
            popup.UpdateUI((int)stateData.uniqueId, Arcade.PaidType.Free, StartMode);
        }
    }

    /// <summary>
    /// Builds fresh state data from the lobby's ids, with the challenge flag set to 1 for paid and
    /// 0 for free and the tier divided by 100. It appends this to the user's arcade state list,
    /// then routes by mode: Draft goes to deck building, TotalWar runs its own setup, and others go
    /// to progress info.
    /// </summary>
    private void StartMode(Arcade.PaidType _paidType)
	{
		var lobby = MainSystem.ui.Get<ArcadeModeLobby>();
		ArcadeData.StateData stateData = new ArcadeData.StateData();
		stateData.uniqueId = lobby.StateData.uniqueId;
		stateData.modeId = lobby.StateData.modeId;
		stateData.isChallenge.Value = (_paidType == Arcade.PaidType.Paid) ? 1 : 0;
		stateData.userTier.Value = MainSystem.user.CurrentTier / 100;
		
		MainSystem.user.arcade.stateDatas.Add(stateData);
		DraveLioDK.SetBool("TotalWar.CheckDeck", false);
		lobby.StateData.isChallenge.Value = (_paidType == Arcade.PaidType.Paid) ? 1 : 0;
		switch (lobby.GetModeType())
		{
            case Arcade.ModeType.Draft:
                lobby.ChangePanel(ArcadeModeLobby.StepPanel.Step3_MakeDeck, 0.0f);
                break;
			case Arcade.ModeType.TotalWar:
				lobby.InitTotalWarDeckAndProcess();
				break;
            default:
                lobby.ChangePanel(ArcadeModeLobby.StepPanel.Step4_ProgressInfo, 0.0f);
                break;
		}
    }

	/// <summary>
	/// Caches the lobby's state data, which UpdateUI later reads through base.InitUI, so the cache
	/// must be set first.
	/// </summary>
	public override void InitUI()
	{
		var uiScene = MainSystem.ui.Get<ArcadeModeLobby>();
		uiScene.selectedDeck.Clear();

		stateData = uiScene.StateData;

		labelModeTitle.text = StringTable.Get(string.Format("MODE_TITLE_{0}_SUBTITLE", (int)uiScene.GetModeType()));

		for (int i = 0; i < imgRule.Length; i++)
			imgRule[i].spriteName = string.Format("Main_BTN_{0}", (int)uiScene.GetModeType());

		// Counts the rule keys that exist among indices 1..labelRuleDesc.Count, without requiring
		// them to be consecutive. With three labels and two keys found, buttons 0 and 1 show.
		var ruleCount = 0;
		for (int i = 0; i < labelRuleDesc.Count; i++)
		{
			if (StringTable.Has(string.Format("MODE_DESC_{0}_{1}", (int)uiScene.GetModeType(), i + 1)))
				ruleCount++;
        }
		for (int i = 0; i < btnRule.Count; i++)
			btnRule[i].SetActive(i <= (ruleCount - 1));

		rotateItemsView.SetContetCount(ruleCount);
			
		// Every label gets text, including those whose key was not found.
		for (int i = 0; i < labelRuleDesc.Count; i++)
			labelRuleDesc[i].text = StringTable.Get(string.Format("MODE_DESC_{0}_{1}", (int)uiScene.GetModeType(), i + 1));

		labelEndTime.gameObject.SetActive(false);
        endTimer.SetActive(false);
        // InitUI stops any earlier countdown before starting a new one, so the countdown field
        // only tracks the latest run.
        if (endTimeProc != null)
            StopCoroutine(endTimeProc);
        endTimeProc = StartCoroutine(EndTimeProc());

		base.InitUI();
	}

	/// <summary>
	/// The price type and amount come from the mode's challenge-complete count; the paid-reward
	/// sprite depends only on whether the mode is TotalWar.
	/// </summary>
	public override void UpdateUI()
	{
		var modeData = MainSystem.user.arcade.GetModeData((int)stateData.uniqueId);
		if (modeData != null)
		{
			var challengeCheck = GameBridge.GetArcadeModeSuccessFailCheck((int)modeData.challengeComplete);

			imgCostType.spriteName = string.Format("Price_Type_{0}", challengeCheck.PLAY_PRICE_TYPE);
			labelCostValue.text = StringTable.GetNumber("N0", challengeCheck.PLAY_PRICE_COUNT);
		}

		if(MainSystem.ui.Get<ArcadeModeLobby>().GetModeType() == Arcade.ModeType.TotalWar)
			imgPaidReward.spriteName = "MODE_BTN_207_CHALLENGE";
		else
			imgPaidReward.spriteName = "MODE_BTN_203_CHALLENGE";

		base.UpdateUI();
	}

	/// <summary>
	/// Rewrites the rule texts keyed by the mode data's modeId instead of the lobby's mode type
	/// number.
	/// </summary>
	public override void UpdateUI_Fair2vs2()
	{
		var modeData = MainSystem.user.arcade.GetModeData((int)stateData.uniqueId);
		if (modeData != null)
		{
			for (int i = 0; i < labelRuleDesc.Count; i++)
				labelRuleDesc[i].text = StringTable.Get(string.Format("MODE_DESC_{0}_{1}", modeData.modeId, i + 1));
		}
	}

	/// <summary>
	/// Same as the Fair2vs2 hook: rule texts keyed by modeData.modeId, left unchanged when no mode
	/// data exists.
	/// </summary>
	public override void UpdateUI_Draft()
	{
		var modeData = MainSystem.user.arcade.GetModeData((int)stateData.uniqueId);
		if (modeData != null)
		{
			for (int i = 0; i < labelRuleDesc.Count; i++)
				labelRuleDesc[i].text = StringTable.Get(string.Format("MODE_DESC_{0}_{1}", modeData.modeId, i + 1));
		}
	}
}
