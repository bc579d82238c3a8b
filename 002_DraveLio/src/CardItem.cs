/*
 * Drives one card tile in a deck or collection UI. UpdateUI loads the card's CardProperty and the
 * CardInfoEnum flags that decide which overlays are shown. Call it before any other Update method,
 * because most properties read cardProp directly. UpdateLevelUI then loads the upgrade row that
 * NeedCount reads, so it must run before UpdateCountUI. Era highlight effects are built from
 * prefabs once, cached, and re-scaled to the tile's world scale; the star effect waits on a shared
 * delay so that tiles light up one after another. Press, drag and long-press input reaches
 * listeners through the public events.
 */
using System;
using System.Collections;
using DG.Tweening;
using TordeVia;
using UnityEngine;

public class CardItem : MonoBehaviour
{
	[SerializeField]
	private FoilCardItem infoFoilCard;

	[SerializeField]
	private GameObject infoToggle;

	[SerializeField]
	private UISprite[] infoFactionSprite;

	[SerializeField]
	private UISprite infoEnergySprite;

	[SerializeField]
	private UISprite infoEnergyGrayScaleSprite;

	[SerializeField]
	private GameObject infoRestrictToggle;

	[SerializeField]
	private GameObject infoSelectToggle;

	[SerializeField]
	private GameObject infoLeaderToggle;

	[SerializeField]
	private UISprite infoGradeEmbossSprite;

	[SerializeField]
	private GameObject infoAvailableUniqueToggle;

	[SerializeField]
	private GameObject disableToggle;

	[SerializeField]
	private GameObject infoAvailableEraToggle;

	/// <summary>
	/// Cached star effect instance, created on first use by UpdateAvailableEraStarUI and reused
	/// after that.
	/// </summary>
	private GameObject infoAvailableEraEffect;

	/// <summary>
	/// Cached glow effect instance, created on first use by UpdateAvailableBaseEraUIProc.
	/// </summary>
	private GameObject infoAvailableEraEffect2;

	[SerializeField]
	private GameObject costToggle;

	[SerializeField]
	private UILabel costLabel;

	[SerializeField]
	private GameObject levelToggle;

	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UILabel levelLabel_LV;

	[SerializeField]
	private GameObject countToggle;

	[SerializeField]
	private GameObject wildCountToggle;

	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UISprite countSlider;

	[SerializeField]
	private GameObject countUpgradeToggle;

	[SerializeField]
	private GameObject badgeToggle;

	[SerializeField]
	private UILabel badgeLabel;

	[SerializeField]
	private GameObject notfoundToggle;

	[SerializeField]
	private UIToggle notfoundLeaderToggle;

	[SerializeField]
	private UILabel notfoundLabel;

	[SerializeField]
	private GameObject lockRoot;

	[SerializeField]
	private UISprite lockTierImg;

	[SerializeField]
	private UILabel lockDesc;

	[SerializeField]
	private GameObject lockBg;

	[SerializeField]
	private UISprite trainingFrame;

	[SerializeField]
	private UISprite trainingStep;

	/// <summary>
	/// Null until UpdateUI runs; every property below except CardId dereferences it without a
	/// check.
	/// </summary>
	private CardProperty cardProp;

	/// <summary>
	/// Set only by UpdateLevelUI; while it is null, NeedCount is 0.
	/// </summary>
	private CardUpgradeProperty upgradeProp;

	/// <summary>
	/// Bit flags from the last UpdateUI; later calls such as UpdateLockUI and UpdateDragUI test
	/// them again.
	/// </summary>
	private CardInfoEnum info;

	private int foilId;

	private Coroutine longPressCoroutine;

	private bool isPressed;

	/// <summary>
	/// Seconds the star effect still waits. PlayIntroTween and UpdateAvailableStartEraUIProc add to
	/// it, and the coroutine sets it back to 0 only when it runs to the end.
	/// </summary>
	private float deckSetEffectDelay;

	/// <summary>
	/// Handle to a coroutine that runs on MainSystem rather than on this component, so disabling
	/// this object does not stop it by itself.
	/// </summary>
	private SWCoroutine AvailableEraUICoroutine;

	public int DeckId { get; set; }

	public int SlotId { get; set; }

	public int CardId
	{
		get
		{
			if (cardProp == null)
			{
				return 0;
			}
			return (int)(TORRALOR.NmValue<int, long>)cardProp.CARD_ID;
		}
	}

	public int FactionId => (int)(TORRALOR.NmValue<int, long>)cardProp.FACTION;

	public int EraId => (int)(TORRALOR.NmValue<int, long>)cardProp.ERA;

	public int FoilId => foilId;

	public int Level { get; private set; }

	public int Count { get; private set; }

	public int Grade => (int)(TORRALOR.NmValue<int, long>)cardProp.GRADE;

	public int Cost => (int)(TORRALOR.NmValue<int, long>)cardProp.UNIT_COST;

	public int Bound => (int)(TORRALOR.NmValue<int, long>)cardProp.BOUND;

	public int UnlockTier => (int)(TORRALOR.NmValue<int, long>)cardProp.UNLOCK_TIER;

	/// <summary>
	/// Cards needed for the next level. It is 0 at max level or when no upgrade row is loaded, and
	/// UpdateCountUI treats 0 as nothing needed.
	/// </summary>
	public int NeedCount
	{
		get
		{
			if (IsLevelMaximum || upgradeProp == null)
			{
				return 0;
			}
			return (int)(TORRALOR.NmValue<int, long>)upgradeProp.COST_CARD;
		}
	}

	public bool IsInDeck => DeckId == MainSystem.user.CurrentDeckId;

	public bool IsLeader => cardProp.IsLeader;

	public bool IsUnique => cardProp.IsUnique;

	public bool IsLevelMaximum => Level >= cardProp.MaxLevel;

	public bool IsWildCard => cardProp.IsWildCard;

	public int Type => (int)(TORRALOR.NmValue<int, long>)cardProp.TYPE;

	public event Action<CardItem> OnClickEvent;

	public event Action<CardItem> OnReleaseEvent;

	public event Action<CardItem> OnPressEvent;

	public event Action<CardItem> OnLongPressEvent;

	public event Action<CardItem, Vector2> OnDragEvent;

	private void Awake()
	{
		// Clears the selection, not-found and unique overlays so a new tile starts unhighlighted.
		UpdateSelectUI(false);
		UpdateNotFoundUI(false);
		UpdateAvailableUniqueUI(false);
		UpdateAvailableEraStarUI(false);
	}

	/// <summary>
	/// Stops the delayed star coroutine, which would otherwise keep running on MainSystem after
	/// this tile is disabled.
	/// </summary>
	public void OnDisable()
	{
		if (AvailableEraUICoroutine != null)
		{
			MainSystem.KillSystemCoroutine(AvailableEraUICoroutine);
		}
	}

	/// <summary>
	/// Shows the tile as an empty slot. UpdateUI switches infoToggle back on and disableToggle off.
	/// </summary>
	public void DisableUI()
	{
		infoToggle.SetActive(false);
		infoFoilCard.SetActive(false);
		costToggle.SetActive(false);
		levelToggle.SetActive(false);
		countToggle.SetActive(false);
		if (wildCountToggle != null)
		{
			wildCountToggle.SetActive(false);
		}
		infoLeaderToggle.SetActive(false);
		badgeToggle.SetActive(false);
		infoRestrictToggle.SetActive(false);
		infoAvailableUniqueToggle.SetActive(false);
		disableToggle.SetActive(true);
	}

	public void UpdateUI(int _cardId, int _foilId = 0, CardInfoEnum _info = CardInfoEnum.NONE)
	{
		cardProp = GameBridge.GetCardProperty(_cardId);
		info = _info;
		foilId = _foilId;
		// Each overlay needs its flag in info. For example, with info = COST|LEVEL and Cost 3, the
		// cost and level overlays show and the count overlay stays hidden; a Cost of 0 hides the
		// cost overlay even when COST is set.
		costToggle.SetActive(Cost != 0 && (info & CardInfoEnum.COST) == CardInfoEnum.COST);
		costLabel.text = Cost.ToString();
		levelToggle.SetActive((info & CardInfoEnum.LEVEL) == CardInfoEnum.LEVEL);
		// Wild cards never show the count overlay.
		countToggle.SetActive(!IsWildCard && (info & CardInfoEnum.COUNT) == CardInfoEnum.COUNT);
		if (wildCountToggle != null)
		{
			wildCountToggle.SetActive(false);
		}
		infoLeaderToggle.SetActive(cardProp.IsFrame);
		// All faction sprites get the same era sprite.
		for (int i = 0; i < infoFactionSprite.Length; i++)
		{
			infoFactionSprite[i].spriteName = StringTable.GetEraSprite2(EraId);
		}
		infoFoilCard.SetPortraitA(CardId, _foilId);
		if (IsWildCard)
		{
			infoFoilCard.SetGray(false);
			((Behaviour)infoGradeEmbossSprite).enabled = false;
		}
		// Integer division: with CurrentHighTier 350 the reached tier is 3. An UNLOCK_TIER of 3
		// gives the not-found text, and 4 gives the unlock text with the tier filled in.
		notfoundLabel.text = ((MainSystem.user.CurrentHighTier / 100 >= (int)(TORRALOR.NmValue<int, long>)cardProp.UNLOCK_TIER) ? StringTable.Get("DECK_NOTFOUND") : string.Format(StringTable.Get("DECK_CARD_UNLOCK"), cardProp.UNLOCK_TIER));
		notfoundLeaderToggle.value = IsLeader;
		infoToggle.SetActive(true);
		disableToggle.SetActive(false);
	}

	public void UpdateUI(int _cardId, CardData _data, CardInfoEnum _info)
	{
		// A null CardData falls back to foil 0.
		UpdateUI(_cardId, (_data != null) ? _data.GetFoilId() : 0, _info);
	}

	public void UpdateTrainingUI(int training = 0)
	{
	}

	/// <summary>
	/// Needs cardProp, because the upgrade row is looked up by the card's grade together with the
	/// new level.
	/// </summary>
	public void UpdateLevelUI(int _level = 1)
	{
		Level = _level;
		upgradeProp = GameBridge.GetCardUpgrade((int)(TORRALOR.NmValue<int, long>)cardProp.GRADE, Level);
		levelLabel.text = Level.ToString();
		// The LV label is optional; when it is present its anchors are recalculated after the
		// level text changes.
		if ((null != levelLabel_LV))
		{
			levelLabel_LV.ResetAndUpdateAnchors();
		}
	}

	public void UpdateLevelUI(CardData _data)
	{
		UpdateLevelUI((_data != null) ? _data.GetLevel() : 1);
	}

	/// <summary>
	/// Example: Count 3 with NeedCount 10 gives a fill of 0.3 and no upgrade marker, while Count 12
	/// shows the marker. With NeedCount 0 the fill is set to 1 with no division, and the marker
	/// stays hidden.
	/// </summary>
	public void UpdateCountUI(int _count = 0)
	{
		Count = _count;
		countLabel.text = string.Format("{0} / {1}", Count, StringTable.GetCardNeedCount(NeedCount));
		countSlider.fillAmount = ((NeedCount != 0) ? ((float)Count / (float)NeedCount) : 1f);
		countUpgradeToggle.SetActive(NeedCount != 0 && Count >= NeedCount);
	}

	public void UpdateCountUI(CardData _data)
	{
		UpdateCountUI((_data != null) ? _data.GetCount() : 0);
	}

	/// <summary>
	/// The three IsArea checks return false when the toggle is not assigned, and otherwise return
	/// its own active flag.
	/// </summary>
	public bool IsAreaRestrictToggle()
	{
		if (infoRestrictToggle == null)
		{
			return false;
		}
		return infoRestrictToggle.activeSelf;
	}

	public bool IsAreaAvailableEraToggle()
	{
		if (infoAvailableEraToggle == null)
		{
			return false;
		}
		return infoAvailableEraToggle.activeSelf;
	}

	public bool IsAreaAvailableUniqueToggle()
	{
		if (infoAvailableUniqueToggle == null)
		{
			return false;
		}
		return infoAvailableUniqueToggle.activeSelf;
	}

	public void UpdateRestrictUI(bool _isActive)
	{
		infoRestrictToggle.SetActive(_isActive);
	}

	public void UpdateSelectUI(bool _isActive)
	{
		infoSelectToggle.SetActive(_isActive);
	}

	/// <summary>
	/// The label object is always turned on here, whatever _isActive is; only the overlay and the
	/// graying follow it.
	/// </summary>
	public void UpdateNotFoundUI(bool _isActive, bool useGrayScale = true)
	{
		if ((null != notfoundToggle))
		{
			notfoundToggle.SetActive(_isActive);
		}
		if ((null != notfoundLabel))
		{
			((Component)notfoundLabel).gameObject.SetActive(true);
		}
		UpdateGrayUI(_isActive, useGrayScale);
	}

	/// <summary>
	/// When active, swaps the colored energy sprite for the grayscale one if useGrayScale is true.
	/// When inactive, restores the colored look.
	/// </summary>
	public void UpdateGrayUI(bool _isActive, bool useGrayScale = true)
	{
		if (_isActive)
		{
			infoFoilCard.SetGray(useGrayScale);
			if ((null != infoEnergySprite))
			{
				((Behaviour)infoEnergySprite).enabled = !useGrayScale;
			}
			if ((null != infoEnergyGrayScaleSprite))
			{
				((Behaviour)infoEnergyGrayScaleSprite).enabled = useGrayScale;
			}
			// Without grayscale, the label is reset to the plain not-found text, replacing any
			// unlock text set by UpdateUI.
			if (!useGrayScale)
			{
				notfoundLabel.text = StringTable.Get("DECK_NOTFOUND");
			}
			return;
		}
		infoFoilCard.SetGray(false);
		if ((null != infoEnergySprite))
		{
			((Behaviour)infoEnergySprite).enabled = true;
		}
		if ((null != infoEnergyGrayScaleSprite))
		{
			((Behaviour)infoEnergyGrayScaleSprite).enabled = false;
		}
	}

	/// <summary>
	/// The label's visibility is the opposite of the overlay's.
	/// </summary>
	public void UpdateGrayLeaderUI(bool _isActive)
	{
		if (notfoundToggle != null)
		{
			notfoundToggle.SetActive(_isActive);
		}
		if (notfoundLabel != null)
		{
			((Component)notfoundLabel).gameObject.SetActive(!_isActive);
		}
	}

	/// <summary>
	/// Shows the lock only if the LOCK_TIER flag was passed to the last UpdateUI.
	/// </summary>
	public void UpdateLockUI(bool _isActive)
	{
		if (_isActive && (info & CardInfoEnum.LOCK_TIER) == CardInfoEnum.LOCK_TIER)
		{
			lockRoot.SetActive(_isActive);
			lockTierImg.spriteName = StringTable.GetTierSprite(UnlockTier);
			lockDesc.text = string.Format(StringTable.Get("CARD_INFO_SCHEDULE_POPUP_UNLOCK"), UnlockTier);
			lockBg.SetActive(true);
		}
		else
		{
			lockRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Same check as UpdateLockUI, but hides the tier image and background and leaves only the
	/// text.
	/// </summary>
	public void UpdateLock2UI(bool _isActive)
	{
		if (_isActive && (info & CardInfoEnum.LOCK_TIER) == CardInfoEnum.LOCK_TIER)
		{
			lockRoot.SetActive(_isActive);
			((Component)lockTierImg).gameObject.SetActive(false);
			lockDesc.text = string.Format(StringTable.Get("CARD_INFO_SCHEDULE_POPUP_UNLOCK"), UnlockTier);
			lockBg.SetActive(false);
		}
		else
		{
			lockRoot.SetActive(false);
		}
	}

	/// <summary>
	/// The label text is set even when the badge is hidden, for example for a count of 0.
	/// </summary>
	public void UpdateBadgeUI(int _count)
	{
		badgeToggle.SetActive(_count > 0);
		badgeLabel.text = _count.ToString();
	}

	public void UpdateBadgeUI(string _text)
	{
		badgeToggle.SetActive(!string.IsNullOrEmpty(_text));
		badgeLabel.text = _text;
	}

	public void UpdateAvailableUniqueUI(bool _isActive)
	{
		if ((null != infoAvailableUniqueToggle))
		{
			infoAvailableUniqueToggle.SetActive(_isActive);
		}
	}

	/// <summary>
	/// Loads FX/UiFx/{name}.prefab and returns null if it does not load. The copy stays inactive
	/// while it is parented under the era toggle and scaled, and is then activated and registered
	/// with a SetParticleRenderQueue found in a parent, if any.
	/// </summary>
	public GameObject AddEffectPrefab(string name)
	{
		GameObject gameObject = ResourceManager.Load($"FX/UiFx/{name}.prefab");
		GameObject gameObject2 = null;
		if ((null != gameObject))
		{
			gameObject2 = ResourceManager.Instantiate(gameObject);
			NGUITools.SetActiveSelf(gameObject2, false);
			if ((null != gameObject2))
			{
				gameObject2.SetParent(infoAvailableEraToggle.transform);
				float num = 0.2f;
				while (true)
				{
					if (gameObject2 != null)
					{
						ScalingEffectSize(gameObject2);
					}
					if (num <= 0f)
					{
						break;
					}
					num -= Time.unscaledDeltaTime;
				}
				NGUITools.SetActiveSelf(gameObject2, true);
				SetParticleRenderQueue componentInParent = infoAvailableEraToggle.GetComponentInParent<SetParticleRenderQueue>();
				if ((null != componentInParent))
				{
					infoAvailableEraToggle.GetComponentInParent<SetParticleRenderQueue>().AddParticleObject(gameObject2);
				}
			}
		}
		return gameObject2;
	}

	private void UpdateAvailableEraStarUI(bool _isActive)
	{
		// The Unity null check on this matters because the call can come from a coroutine on
		// MainSystem after this tile has been destroyed.
		if (!(this == null) && _isActive && cardProp != null)
		{
			// An existing effect is turned off, rescaled and turned back on rather than rebuilt.
			// Otherwise leader cards get the big star and others the small star.
			if (infoAvailableEraEffect != null)
			{
				NGUITools.SetActiveSelf(infoAvailableEraEffect, false);
				ScalingEffectSize(infoAvailableEraEffect);
				NGUITools.SetActiveSelf(infoAvailableEraEffect, true);
			}
			else if (cardProp.IsLeader)
			{
				infoAvailableEraEffect = AddEffectPrefab("Deck_Effect_Big_Star");
			}
			else
			{
				infoAvailableEraEffect = AddEffectPrefab("Deck_Effect_Small_Star");
			}
		}
	}

	/// <summary>
	/// Shows or hides the era toggle at once. The glow effect is created once (big for leaders,
	/// small otherwise) and is rescaled every time it is shown again.
	/// </summary>
	public void UpdateAvailableBaseEraUIProc(bool _isActive)
	{
		if ((null != infoAvailableEraToggle))
		{
			infoAvailableEraToggle.SetActive(_isActive);
		}
		if (_isActive && cardProp != null)
		{
			if (infoAvailableEraEffect2 != null)
			{
				NGUITools.SetActiveSelf(infoAvailableEraEffect2, false);
				ScalingEffectSize(infoAvailableEraEffect2);
				NGUITools.SetActiveSelf(infoAvailableEraEffect2, true);
			}
			else if (infoAvailableEraEffect2 == null)
			{
				if (cardProp.IsLeader)
				{
					infoAvailableEraEffect2 = AddEffectPrefab("Deck_Effect_Big_Glow");
				}
				else
				{
					infoAvailableEraEffect2 = AddEffectPrefab("Deck_Effect_Small_Glow");
				}
				ScalingEffectSize(infoAvailableEraEffect2);
			}
		}
	}

	/// <summary>
	/// Cancels any pending star coroutine first, so only one runs per tile.
	/// </summary>
	public void UpdateAvailableStartEraUIProc(bool _isActive)
	{
		if (AvailableEraUICoroutine != null)
		{
			MainSystem.KillSystemCoroutine(AvailableEraUICoroutine);
		}
		if (_isActive)
		{
			// Adds a random 0 to 0.7 s to the delay so that tiles do not all light up together.
			// With 0.3 s from PlayIntroTween plus 0.5 s here, the coroutine waits about eight 0.1
			// s steps.
			deckSetEffectDelay += UnityEngine.Random.Range(0f, 0.7f);
			AvailableEraUICoroutine = MainSystem.RunSystemCoroutine(CoUpdateAvailableEraUI(_isActive));
		}
		else
		{
			UpdateAvailableEraStarUI(_isActive);
		}
	}

	/// <summary>
	/// Uses up the delay in 0.1 s steps and then shows the star. The delay is reset to 0 only when
	/// this coroutine finishes; if it is killed early, the remaining delay carries over.
	/// </summary>
	private IEnumerator CoUpdateAvailableEraUI(bool _isActive)
	{
		while (deckSetEffectDelay > 0f)
		{
			yield return SWCoroutineManager.WaitSWCoroutine(this, 0.1f);
			deckSetEffectDelay -= 0.1f;
		}
		UpdateAvailableEraStarUI(_isActive);
		deckSetEffectDelay = 0f;
	}

	/// <summary>
	/// The scale factor is the ratio of the tile's world X scale to 0.0025 when the tile is under a
	/// UIRoot, and 1 otherwise. For example, a lossyScale.x of 0.00125 gives 0.5.
	/// </summary>
	private void ScalingEffectSize(GameObject effectObj)
	{
		UIRoot uIRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		float num = 1f;
		float num2 = 1f;
		num2 = ((!(null != uIRoot)) ? num : (base.transform.lossyScale.x / 0.0025f * num));
		// Inactive children are included (true), so effects that have not been switched on yet are
		// also scaled.
		ParticleSystem[] componentsInChildren = effectObj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			Transform transform = ((Component)particleSystem).transform;
			transform.localScale = new Vector3(num2, num2, num2);
			for (int j = 0; j < transform.childCount; j++)
			{
				Transform child = transform.GetChild(j);
				// A child named "_origin" moves its particle system to that child's local position
				// times the scale.
				if (string.Equals(child.name, "_origin"))
				{
					transform.localPosition = child.localPosition * num2;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Example: Grade 3 and CardId 125 give "96_0125". Sorted as strings, higher grades come first,
	/// then lower ids; this holds while Grade is 0 to 99 and CardId fits in four digits.
	/// </summary>
	public string MakePriorityForUnlock()
	{
		int arg = 99 - Grade;
		return string.Format("{0:00}_{1:0000}", arg, CardId);
	}

	/// <summary>
	/// Both this tile and _leader need UpdateUI first, because their cardProp values are compared.
	/// </summary>
	public bool IsAvailable(CardItem _leader)
	{
		return cardProp.IsAvailable(_leader.cardProp);
	}

	public void SetActive(bool _isActive)
	{
		((Component)this).gameObject.SetActive(_isActive);
	}

	/// <summary>
	/// Records the era toggle state, hides the effects and flips the card 90° around Y. The card
	/// then turns back to face front over 0.3 s, and the saved state is restored when the turn
	/// completes.
	/// </summary>
	public void PlayIntroTween()
	{
		bool prevState = infoAvailableEraToggle.activeSelf;
		UpdateAvailableBaseEraUIProc(false);
		UpdateAvailableStartEraUIProc(false);
		((Component)this).transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
		// Delays the star effect of a later UpdateAvailableStartEraUIProc(true) by the length of
		// the flip.
		deckSetEffectDelay += 0.3f;
		((Component)this).transform.DORotate(Vector3.zero, 0.3f).SetEase(Ease.OutSine).OnComplete(delegate
		{
			UpdateAvailableBaseEraUIProc(prevState);
		});
	}

	/// <summary>
	/// Hides the count while dragging and brings it back only if the COUNT flag was set.
	/// </summary>
	public void UpdateDragUI(bool _isActive)
	{
		if (_isActive)
		{
			countToggle.SetActive(false);
		}
		else
		{
			countToggle.SetActive((info & CardInfoEnum.COUNT) == CardInfoEnum.COUNT);
		}
	}

	public void OnClick()
	{
		if (this.OnClickEvent != null)
		{
			this.OnClickEvent(this);
		}
	}

	/// <summary>
	/// Every press or release first stops any running long-press timer, so releasing before the
	/// tooltip delay cancels the long press.
	/// </summary>
	public void OnPress(bool _isPressed)
	{
		isPressed = _isPressed;
		if (longPressCoroutine != null)
		{
			StopCoroutine(longPressCoroutine);
		}
		if (_isPressed)
		{
			if (this.OnPressEvent != null)
			{
				this.OnPressEvent(this);
			}
			longPressCoroutine = StartCoroutine(LongPressAsync());
		}
		else if (this.OnReleaseEvent != null)
		{
			this.OnReleaseEvent(this);
		}
	}

	/// <summary>
	/// Dragging cancels the long-press timer but still reports the drag delta.
	/// </summary>
	public void OnDrag(Vector2 _delta)
	{
		if (longPressCoroutine != null)
		{
			StopCoroutine(longPressCoroutine);
		}
		if (this.OnDragEvent != null)
		{
			this.OnDragEvent(this, _delta);
		}
	}

	/// <summary>
	/// Waits for the NGUI camera's tooltipDelay, then raises the long-press event.
	/// </summary>
	private IEnumerator LongPressAsync()
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(UICamera.current.tooltipDelay));
		if (this.OnLongPressEvent != null)
		{
			this.OnLongPressEvent(this);
		}
	}

	/// <summary>
	/// A force touch raises the long press at once, and clearing isPressed limits this to once per
	/// press.
	/// </summary>
	private void Update()
	{
		if (isPressed && TooltipUtil.CheckForceTouch())
		{
			isPressed = false;
			if (this.OnLongPressEvent != null)
			{
				this.OnLongPressEvent(this);
			}
		}
	}
}
