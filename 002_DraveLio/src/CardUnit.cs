/*
 * Runs one card slot in the battle HUD. It loads a card's portrait, grade and cost, draws a
 * cooldown overlay from the regen gauge, flips the card between back and face with tweens, and
 * turns press, drag and release into selecting, dragging or summoning through SelectCardSystem.
 * SetCardUnit must run first, because cost, SearchType, the input handlers and the fill loop all
 * read the managers and property it stores. DeselectCard resolves a release: it either creates the
 * unit at once or stores one summon reservation in static data shared by every card.
 * UpdateReservedSummon later carries out that reservation once the reported cost is high enough.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CardUnit : MonoBehaviour
{
	[SerializeField]
	private UISprite faceSprite;

	[SerializeField]
	private UISprite faceGraySprite;

	[SerializeField]
	private GameObject faceSpriteObj;

	[SerializeField]
	private GameObject faceGraySpriteObj;

	[SerializeField]
	private UISprite gradeSprite;

	[SerializeField]
	private GameObject summonCostRoot;

	[SerializeField]
	private UILabel summonCostLabel;

	[SerializeField]
	private UILabel originSummonCostLabel;

	[SerializeField]
	private UITweener[] reduceUITweeners;

	[SerializeField]
	private UISprite black;

	[SerializeField]
	private GameObject m_EffectObject;

	[SerializeField]
	private GameObject m_CardObject;

	[SerializeField]
	private GameObject m_CardBackObject;

	[SerializeField]
	private TweenRotation cardObjectTween;

	[SerializeField]
	private TweenRotation cardBackObjectTween;

	[SerializeField]
	private UISprite m_FocusSprite;

	[SerializeField]
	private GameObject CoolTimeEndEffect;

	[SerializeField]
	private TweenScale tweenScale;

	private SelectCardSystem cardManager;

	private RegenGauageSystem regenGauageSystem;

	private SkillControlSystem skillControlSystem;

	private BetterList<Material> skillEffectMaterials;

	private bool isFullCharge;

	private UIWidget widget;

	private Vector3 backupPosition;

	private Transform mTrans;

	/// <summary>
	/// Charge value where the current cooldown started. UpdateFill measures fill progress from here
	/// up to the cost.
	/// </summary>
	private float StartCharge;

	/// <summary>
	/// Last value passed to SetState. It is compared against cost to decide between summoning and
	/// reserving.
	/// </summary>
	private float m_remainCost;

	/// <summary>
	/// Set the first time the back is shown and never cleared, so SetCardBack resets the back's
	/// rotation only once.
	/// </summary>
	private bool IsShowCardBack;

	private TordeVia.SWCoroutine pressEnumerator;

	private TordeVia.SWCoroutine updateRoutine;

	private TordeVia.SWCoroutine cardRotationRoutine;

	/// <summary>
	/// Press state used by the tap test. hudCardDragged stays true for the rest of a press once
	/// movement has passed the tap tolerance.
	/// </summary>
	private bool hudCardPress;

	private bool hudCardDragged;

	private Vector2 hudCardPressPosition;

	/// <summary>
	/// Static, so at most one reserved summon exists at a time across every CardUnit.
	/// IsCanReserveSummon refuses a new one while it is set.
	/// </summary>
	private static CardUnit.ReservedSummonData reservedSummonData = new CardUnit.ReservedSummonData();

	/// <summary>
	/// Handle of the pending delayed flush. It is non-null only between StartFlushReservedSummon
	/// and EndFlushReservedSummon, which stops a second flush from starting.
	/// </summary>
	private static TordeVia.SWCoroutine flush_reserved_summon_coroutine = null;

	/// <summary>
	/// Caches the Transform on first access so later reads skip base.transform.
	/// </summary>
	public new Transform transform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = base.transform;
			}
			return mTrans;
		}
	}

	public UIWidget GetWidget
	{
		get
		{
			return this.widget;
		}
	}

	/// <summary>
	/// Reads and writes the alpha of the UIWidget on the card object when it has one, and otherwise
	/// the alpha of this object's widget.
	/// </summary>
	public float alpha
	{
		get
		{
			UIWidget component = this.m_CardObject.GetComponent<UIWidget>();
			if (component != null)
			{
				return component.alpha;
			}
			return this.widget.alpha;
		}
		set
		{
			UIWidget component = this.m_CardObject.GetComponent<UIWidget>();
			if (component != null)
			{
				component.alpha = value;
			}
			else
			{
				this.widget.alpha = value;
			}
		}
	}

	public CardProperty property
	{
		get;
		private set;
	}

	/// <summary>
	/// Base unit cost minus the owner's reduction for this card, or zero reduction when there is no
	/// owner data. For example, UNIT_COST 5 with a reduction of 2 gives 3.
	/// </summary>
	public int cost
	{
		get
		{
			int num = (cardManager.OwnerPlayerData == null) ? 0 : cardManager.OwnerPlayerData.GetReduceCost(property.CARD_ID);
			return property.UNIT_COST - num;
		}
	}

	public int LandingType
	{
		get
		{
			return property.LANDING_TYPE;
		}
	}

	/// <summary>
	/// Maps LANDING_TYPE to the tile categories searched when placing the unit. Types 1, 2 and 3
	/// get their own flag sets, and any other value gives NONE.
	/// </summary>
	public Tile.SearchEnum SearchType
	{
		get
		{
			switch (this.LandingType)
			{
			case 1:
				return Tile.SearchEnum.BITMAP | Tile.SearchEnum.UNIT | Tile.SearchEnum.STRUCTURE | Tile.SearchEnum.TOWERAREA;
			case 2:
				return Tile.SearchEnum.TERRAIN;
			case 3:
				return Tile.SearchEnum.BITMAP | Tile.SearchEnum.TERRAIN;
			default:
				return Tile.SearchEnum.NONE;
			}
		}
	}

	/// <summary>
	/// A card the manager reports as private starts face-down with its cost hidden. Any other card
	/// hides the back. Every card starts with no effect, no focus and an empty overlay.
	/// </summary>
	private void Start()
	{
		if (this.cardManager != null && this.cardManager.IsUsingPrivateCard(this.property.CARD_ID.Value))
		{
			this.SetCardBack(true);
			this.ShowCost(false);
		}
		else
		{
			this.m_CardBackObject.SetActive(false);
		}
		this.cardBackObjectTween.enabled = false;
		this.m_EffectObject.SetActive(false);
		this.m_FocusSprite.gameObject.SetActive(false);
		this.black.fillAmount = 0f;
		this.SetColorFaceSprite(true);
	}

	private void OnDestroy()
	{
		if (this.cardRotationRoutine != null)
		{
			MainSystem.KillSceneCoroutine(this.cardRotationRoutine);
			this.cardRotationRoutine = null;
		}
		if (this.updateRoutine != null)
		{
			MainSystem.KillSceneCoroutine(this.updateRoutine);
			this.updateRoutine = null;
		}
		this.StopCoroutinePress();
	}

	/// <summary>
	/// Lowers the skill effect's render queue while a popup is open and restores it when the popup
	/// closes or a loading fade ends. OnDisable removes the same handlers so a disabled card stops
	/// reacting.
	/// </summary>
	private void OnEnable()
	{
		Loading.fadeOutEnd += new Loading.CallbackFadeOut(this.EffectParticleDepthUp);
		if (MainSystem.ui != null && MainSystem.ui.main != null)
		{
			MainSystem.ui.main.Popup.OpenAction += new Action(this.EffectParticleDepthDown);
			MainSystem.ui.main.Popup.CloseAction += new Action(this.EffectParticleDepthUp);
		}
		// A render queue of -1 makes the materials use their shader's own queue.
		this.SetSkillEffectRenderQueue(-1);
	}

	private void OnDisable()
	{
		Loading.fadeOutEnd -= new Loading.CallbackFadeOut(this.EffectParticleDepthUp);
		if (MainSystem.ui != null && MainSystem.ui.main != null)
		{
			MainSystem.ui.main.Popup.OpenAction -= new Action(this.EffectParticleDepthDown);
			MainSystem.ui.main.Popup.CloseAction -= new Action(this.EffectParticleDepthUp);
		}
	}

	public void SetScaleCardUI(float _resizeValue, bool _isFocus)
	{
		this.m_FocusSprite.gameObject.SetActive(!_isFocus);
		this.m_CardObject.transform.localScale = Vector3.one * _resizeValue;
	}

	/// <summary>
	/// Stores the available value and starts the fill loop if it is not already running. The chime
	/// scale tween runs while the value is 10 or more.
	/// </summary>
	public void SetState(int _value)
	{
		this.m_remainCost = (float)_value;
		if (this.updateRoutine == null)
		{
			this.updateRoutine = MainSystem.RunSceneCoroutine(this.UpdateFill(), null);
		}
		this.SetChimeState(_value >= 10);
	}

	public bool IsEnoughSummonCost()
	{
		return this.m_remainCost >= (float)this.cost;
	}

	/// <summary>
	/// Each frame it darkens the overlay by the share of cost still to charge. With StartCharge 2,
	/// cost 6 and charge 4, per is 0.5 and fillAmount is 0.5. While no gauge system is set it just
	/// keeps waiting.
	/// </summary>
	private IEnumerator UpdateFill()
	{
		while (true)
		{
			yield return null;
			if (this.regenGauageSystem)
			{
				float fill = this.regenGauageSystem.CurCharge();
				float cost = (float)this.cost;
				// The loop ends once the charge exceeds the cost, when the cooldown already
				// started at or above the cost, or in observer mode. Checking StartCharge >= cost
				// first keeps the division below off a zero or negative span.
				if (fill > cost || this.StartCharge >= cost || MainSystem.IsObserver)
				{
					break;
				}
				this.isFullCharge = false;
				float per = (fill - this.StartCharge) / (cost - this.StartCharge);
				this.black.fillAmount = 1f - per;
			}
		}
		// The end effect plays only when the card was not already marked full, so a loop that ends
		// while full does not play it again.
		if (!this.isFullCharge)
		{
			GraphicsUtil.EffectUtil.PlayRecursive(this.CoolTimeEndEffect);
		}
		this.isFullCharge = true;
		this.black.fillAmount = 0f;
		// Clearing the handle lets the next SetState start a new fill loop.
		this.updateRoutine = null;
	}

	public void SetUnitPosition(bool _isSetOriginPos, Vector3 _position)
	{
		if (_isSetOriginPos)
		{
			this.cardManager.cardGrid.repositionNow = true;
		}
		else
		{
			this.transform.localPosition = _position;
		}
	}

	private void SetUI()
	{
		StringTable.GetPortraitA(this.faceSprite, this.property.CARD_ID, -1);
		StringTable.GetPortraitA(this.faceGraySprite, this.property.CARD_ID, -1);
		this.summonCostLabel.text = this.cost.ToString();
		StringTable.GetGradeSprite(this.gradeSprite, this.property.GRADE);
		this.SetColorFaceSprite(true);
	}

	public void SetCardUnit(int unitId, SelectCardSystem _cardManager, RegenGauageSystem _regenGauageSystem, SkillControlSystem _skillControlSystem)
	{
		this.cardManager = _cardManager;
		this.regenGauageSystem = _regenGauageSystem;
		this.skillControlSystem = _skillControlSystem;
		this.SetCardUnit(unitId);
	}

	/// <summary>
	/// The this == null test uses Unity's check for a destroyed object, so calls made after
	/// destruction do nothing.
	/// </summary>
	public void SetCardUnit(int unitId)
	{
		if (this == null)
		{
			return;
		}
		if (this.widget == null)
		{
			this.widget = base.GetComponent<UIWidget>();
		}
		// The card property is looked up by unitId / 100, so unitId 12345 loads card 123.
		this.property = GameBridge.GetCardProperty(unitId / 100);
		this.SetUI();
	}

	public void StartSelectCardEffect()
	{
		this.m_EffectObject.SetActive(false);
		// Turning the effect off and on again restarts it even when it is already active.
		this.m_EffectObject.SetActive(true);
	}

	/// <summary>
	/// Kills any flip that is still running so two rotations never drive the same objects.
	/// </summary>
	public void PlayOpenProcess()
	{
		if (this.cardRotationRoutine != null)
		{
			MainSystem.KillSceneCoroutine(this.cardRotationRoutine);
			this.cardRotationRoutine = null;
		}
		this.cardRotationRoutine = MainSystem.RunSceneCoroutine(this.OpenCardProcess(), null);
	}

	public void SetCardObject(bool isActive)
	{
		this.m_CardObject.SetActive(isActive);
	}

	public void SetCardBack(bool isActive)
	{
		this.m_CardBackObject.SetActive(isActive);
		if (isActive && !this.IsShowCardBack)
		{
			this.IsShowCardBack = true;
			this.m_CardBackObject.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Flips the back, then loads the new card once the tween stops or the back is deactivated.
	/// </summary>
	public IEnumerator BackToSetCard(int unitId)
	{
		this.m_CardBackObject.SetActive(true);
		this.m_CardBackObject.transform.localRotation = Quaternion.identity;
		this.PlayTween(this.cardBackObjectTween);
		while (this.cardBackObjectTween != null && this.cardBackObjectTween.enabled && this.m_CardBackObject.activeSelf)
		{
			yield return null;
		}
		this.SetCardUnit(unitId);
		yield break;
	}

	public void PlayTween(UITweener target)
	{
		target.ResetToBeginning();
		target.PlayForward();
	}

	public void SetStartCharge(float start)
	{
		this.StartCharge = start;
	}

	private void StopCoroutinePress()
	{
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
			this.pressEnumerator = null;
		}
	}

	/// <summary>
	/// Counts a press as a tap only while it is still captured, has not been marked dragged, and
	/// has moved no more than max(8, 0.8% of screen height) pixels. On a 1080-pixel screen that
	/// limit is 8.64 pixels, and on 720 it is 8.
	/// </summary>
	private static bool CardTapGesture(bool captured, bool dragged, Vector2 start, Vector2 current, float height)
	{
		return captured && !dragged && Vector2.Distance(start, current) <= Mathf.Max(8f, height * 0.008f);
	}

	private bool HudCardTap()
	{
		return CardUnit.CardTapGesture(this.hudCardPress, this.hudCardDragged, this.hudCardPressPosition, TouchHelper.GetPosition(), (float)Screen.height);
	}

	/// <summary>
	/// Ignored in observer mode and while auto-card is on. Any earlier long-press timer is stopped
	/// before the new press or release is handled.
	/// </summary>
	public void OnPress(bool isPressed)
	{
		if (MainSystem.IsObserver || AutoPlayUI.isEnableAutoCard)
		{
			return;
		}
		this.StopCoroutinePress();
		if (isPressed)
		{
			this.hudCardPress = true;
			this.hudCardDragged = false;
			this.hudCardPressPosition = TouchHelper.GetPosition();
			// Starts the long-press timer that shows the card tooltip after the tooltip delay.
			this.pressEnumerator = TordeVia.SWCoroutineManager.StartSWCoroutine(this, this.CheckLongPressProc(), null);
			this.SelectCard();
		}
		else
		{
			this.DeselectCard();
		}
	}

	private void OnDrag(Vector2 _delta)
	{
		// Movement inside the tap tolerance is ignored. The first movement beyond it marks the
		// press as dragged.
		if (this.hudCardPress && !this.hudCardDragged)
		{
			if (this.HudCardTap())
			{
				return;
			}
			this.hudCardDragged = true;
		}
		if (!this.cardManager.isEnabledButton || MainSystem.IsObserver || AutoPlayUI.isEnableAutoCard)
		{
			return;
		}
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		// While the player unit has status 31, dragging cancels the selection instead of making
		// the card draggable.
		if (playerUnit.statusList.Contains(31))
		{
			this.cardManager.DeselectSlot(this);
			UnitManager.ResetFollowExhibit();
			this.regenGauageSystem.HideUseCost();
		}
		else
		{
			this.cardManager.DraggableSlot(this);
			this.SetSkillEffectRenderQueue(0);
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
			{
				TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
				if (tutorialGame != null)
				{
					tutorialGame.SendCardDragProgress();
				}
			}
		}
	}

	/// <summary>
	/// Collects the shared materials of every renderer under the skill effect once, skipping empty
	/// slots, and then sets their render queue. Because these are shared materials, the change
	/// reaches every renderer that uses them. No list is built until skillControlSystem has been
	/// set.
	/// </summary>
	public void SetSkillEffectRenderQueue(int queue)
	{
		if (this.skillEffectMaterials == null && this.skillControlSystem != null)
		{
			this.skillEffectMaterials = new BetterList<Material>();
			Renderer[] componentsInChildren = this.skillControlSystem.skillEffect.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				for (int j = 0; j < componentsInChildren[i].sharedMaterials.Length; j++)
				{
					if (!(componentsInChildren[i].sharedMaterials[j] == null))
					{
						this.skillEffectMaterials.Add(componentsInChildren[i].sharedMaterials[j]);
					}
				}
			}
		}
		if (this.skillEffectMaterials != null)
		{
			for (int k = 0; k < this.skillEffectMaterials.size; k++)
			{
				this.skillEffectMaterials[k].renderQueue = queue;
			}
		}
	}

	/// <summary>
	/// A ping being sent on the minimap gets the touch trace before the other checks, so it still
	/// happens when selection is blocked.
	/// </summary>
	public void SelectCard()
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame.minimapHandler != null && singleModeGame.minimapHandler.isSendingPing)
		{
			singleModeGame.minimapHandler.SetTouchTrace();
		}
		if (!this.cardManager.isEnabledButton || MainSystem.IsObserver || AutoPlayUI.isEnableAutoCard || CardUnit.IsReservedSummon())
		{
			return;
		}
		this.cardManager.SelectSlot(this);
		this.regenGauageSystem.ShowUseCost(this.cost);
	}

	public void DeselectCard()
	{
		// The tap result is read before the press flags are reset, because HudCardTap depends on
		// them.
		bool flag = this.HudCardTap();
		this.hudCardPress = false;
		this.hudCardDragged = false;
		UnitManager.LinkArrowExhibitToTouchPos(false);
		if (this.IsForbidSlotIndex())
		{
			this.ResetCard();
			return;
		}
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		// A tap, or a release inside the return area, summons at a position chosen automatically
		// for this card. Any other release of a selected card summons where it was dragged.
		if (this.cardManager.IsSelectCard && (flag || this.cardManager.IsTouchInReturnArea()))
		{
			Vector3 vector;
			// Status 30, a drag that ended out of bounds or moved, or the card-use time limit
			// cancels the selection. A tap skips the drag and boundary checks.
			if (playerUnit.statusList.Contains(30) || (!flag && (this.cardManager.IsOutBoundary || this.cardManager.isDragged)) || this.cardManager.IsLimitUseCardTime())
			{
				this.cardManager.DeselectBackCard(this);
				this.cardManager.DeselectSlot(this);
				if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
				{
					TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
					if (tutorialGame != null)
					{
						tutorialGame.SendCardDragFail();
					}
				}
			}
			else if (UnitManager.GetAutoCreationPosition(this.property, out vector, this.cardManager))
			{
				if (this.IsEnoughSummonCost())
				{
					this.cardManager.CreateEntity(vector, Tile.PositionEnum.WORLD);
					if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
					{
						TutorialGame tutorialGame2 = MainSystem.ui.Get<TutorialGame>();
						if (tutorialGame2 != null)
						{
							tutorialGame2.UpdateMissionValue(TutorialMissionCheck.MissionType.UsePressCard, 1);
							tutorialGame2.UpdateMissionValue(TutorialMissionCheck.MissionType.UseCard, 1);
						}
					}
					else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
					{
						PVEBaseGame pVEBaseGame = MainSystem.ui.Get<PVEBaseGame>();
						if (pVEBaseGame != null)
						{
							pVEBaseGame.MissionState.OnUsingCardEvent(this.property);
						}
					}
				}
				else
				{
					// Without enough cost, a reservation is stored when allowed. It returns early
					// so the exhibit stays shown at the reserved spot until the reservation is
					// flushed or cleared.
					if (this.IsCanReserveSummon())
					{
						if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
						{
							TutorialGame tutorialGame3 = MainSystem.ui.Get<TutorialGame>();
							if (tutorialGame3 != null)
							{
								tutorialGame3.UpdateMissionValue(TutorialMissionCheck.MissionType.UsePressCard, 1);
								tutorialGame3.UpdateMissionValue(TutorialMissionCheck.MissionType.UseCard, 1);
							}
						}
						else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
						{
							PVEBaseGame pVEBaseGame2 = MainSystem.ui.Get<PVEBaseGame>();
							if (pVEBaseGame2 != null)
							{
								pVEBaseGame2.MissionState.OnUsingCardEvent(this.property);
							}
						}
						this.ReserveSummon(vector);
						this.cardManager.tooltip.Hide();
						return;
					}
					this.cardManager.DeselectBackCard(this);
					this.cardManager.DeselectSlot(this);
					// Neither summon nor reservation is possible, so the card goes back and a
					// message is shown.
					MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage("INGAME_MSG_09", false, true, 1f, NoticePosition.Bottom);
				}
			}
			else
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage("#target not found", false, true, 1f, NoticePosition.Bottom);
				this.cardManager.DeselectSlot(this);
			}
			UnitManager.ResetFollowExhibit();
			this.regenGauageSystem.HideUseCost();
		}
		else if (this.cardManager.IsSelectCard)
		{
			if (playerUnit.statusList.Contains(31))
			{
				this.cardManager.DeselectSlot(this);
			}
			else if (this.IsEnoughSummonCost())
			{
				// When CreateEntity fails, the card is put back and its alpha restored to full.
				if (!this.cardManager.CreateEntity())
				{
					this.cardManager.DeselectBackCard(this);
					this.cardManager.DeselectSlot(this);
					this.alpha = 1f;
				}
				if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
				{
					TutorialGame tutorialGame4 = MainSystem.ui.Get<TutorialGame>();
					if (tutorialGame4 != null)
					{
						tutorialGame4.UpdateMissionValue(TutorialMissionCheck.MissionType.UseDragCard, 1);
						tutorialGame4.UpdateMissionValue(TutorialMissionCheck.MissionType.UseCard, 1);
						tutorialGame4.SendCardDragSuccess();
					}
				}
				else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
				{
					PVEBaseGame pVEBaseGame3 = MainSystem.ui.Get<PVEBaseGame>();
					if (pVEBaseGame3 != null)
					{
						pVEBaseGame3.MissionState.OnUsingCardEvent(this.property);
					}
				}
			}
			else
			{
				if (this.IsCanReserveSummon())
				{
					if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
					{
						TutorialGame tutorialGame5 = MainSystem.ui.Get<TutorialGame>();
						if (tutorialGame5 != null)
						{
							tutorialGame5.UpdateMissionValue(TutorialMissionCheck.MissionType.UseDragCard, 1);
							tutorialGame5.UpdateMissionValue(TutorialMissionCheck.MissionType.UseCard, 1);
						}
					}
					else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
					{
						PVEBaseGame pVEBaseGame4 = MainSystem.ui.Get<PVEBaseGame>();
						if (pVEBaseGame4 != null)
						{
							pVEBaseGame4.MissionState.OnUsingCardEvent(this.property);
						}
					}
					this.ReserveSummon();
					return;
				}
				this.cardManager.DeselectBackCard(this);
				this.cardManager.DeselectSlot(this);
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage("INGAME_MSG_09", false, true, 1f, NoticePosition.Bottom);
			}
			UnitManager.ResetFollowExhibit();
			this.regenGauageSystem.HideUseCost();
		}
		if (this.cardManager.tooltip.IsShow)
		{
			this.cardManager.tooltip.Hide();
		}
		// The effect queue is left at 0 while the cached loading object is visible and is returned
		// to the shader queue otherwise.
		if (Loading.IsVisibleCachedGameObject)
		{
			this.SetSkillEffectRenderQueue(0);
		}
		else
		{
			this.SetSkillEffectRenderQueue(-1);
		}
	}

	private void ResetCard()
	{
		this.cardManager.DeselectBackCard(this);
		this.cardManager.DeselectSlot(this);
		UnitManager.ResetFollowExhibit();
		this.regenGauageSystem.HideUseCost();
		this.cardManager.tooltip.Hide();
	}

	/// <summary>
	/// Only in tutorial mode: true when the manager's current slot index is in the tutorial's
	/// forbidden list.
	/// </summary>
	private bool IsForbidSlotIndex()
	{
		if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
		{
			TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
			if (tutorialGame != null && tutorialGame.ForbidSlotIndexs != null)
			{
				for (int i = 0; i < tutorialGame.ForbidSlotIndexs.Length; i++)
				{
					if (tutorialGame.ForbidSlotIndexs[i] == this.cardManager.CurSlotIndex)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the scale tween only when it is not already running, so repeated SetState calls do
	/// not restart it. Turning it off puts the scale back to the tween's start value.
	/// </summary>
	private void SetChimeState(bool isActive)
	{
		if (this.tweenScale == null)
		{
			return;
		}
		if (isActive)
		{
			if (!this.tweenScale.enabled)
			{
				this.tweenScale.ResetToBeginning();
				this.tweenScale.PlayForward();
			}
		}
		else if (this.tweenScale.enabled)
		{
			this.tweenScale.transform.localScale = this.tweenScale.from;
			this.tweenScale.enabled = false;
		}
	}

	public void BackupPosition()
	{
		this.backupPosition = this.transform.localPosition;
	}

	public void RestorePosition()
	{
		this.transform.localPosition = this.backupPosition;
	}

	/// <summary>
	/// Shows the back and flips it, then hides it and plays the face rotation. The m_CardBackObject
	/// test skips the second step if the object was destroyed during the wait.
	/// </summary>
	private IEnumerator OpenCardProcess()
	{
		this.SetColorFaceSprite(true);
		this.cardObjectTween.ResetToBeginning();
		this.SetCardBack(true);
		this.m_CardObject.SetActive(false);
		this.PlayTween(this.cardBackObjectTween);
		while (this.cardBackObjectTween != null && this.cardBackObjectTween.enabled && this.m_CardBackObject.activeSelf)
		{
			yield return null;
		}
		if (this.m_CardBackObject)
		{
			this.m_CardBackObject.transform.localRotation = Quaternion.identity;
			this.SetCardBack(false);
			this.m_CardObject.SetActive(true);
			this.PlayTween(this.cardObjectTween);
		}
		yield break;
	}

	private IEnumerator CheckLongPressProc()
	{
		// Waits the UI camera's tooltip delay. OnPress or CancleLogPressProc stops this coroutine
		// first if the press ends early.
		yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, UICamera.current.tooltipDelay);
		CardProperty obj = this.property;
		if (obj != null)
		{
			this.cardManager.tooltip.ShowCardInfo(obj.CARD_ID, 0f);
		}
		this.pressEnumerator = null;
		yield break;
	}

	public void CancleLogPressProc()
	{
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
		}
		this.pressEnumerator = null;
	}

	/// <summary>
	/// Allows a reservation when at most one point is missing and the second gauge passes the whole
	/// points by at least half of one point's share. With a capacity of 10, a value of 4 and a cost
	/// of 5, fillAmount must be at least 0.45.
	/// </summary>
	private bool IsEnoughReserveSummonCost()
	{
		return (float)this.m_remainCost >= (float)this.cost - 1f && this.regenGauageSystem.secondGauage.fillAmount - 1f / MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity * (float)this.m_remainCost >= 1f / MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity * 0.5f;
	}

	private bool IsCanReserveSummon()
	{
		return !this.IsEnoughSummonCost() && this.IsEnoughReserveSummonCost() && !CardUnit.IsReservedSummon();
	}

	public static bool IsReservedSummon()
	{
		return CardUnit.reservedSummonData.isReservedSummon;
	}

	private void ReserveSummon()
	{
		// Casts a ray from the touch point onto the ground plane y = 0. An origin of (0,10,0) with
		// direction (0,-1,1) gives (0,0,10).
		Ray ray = Camera.main.ScreenPointToRay(TouchHelper.GetPosition());
		Vector3 vector = ray.origin - ray.direction * ray.origin.y / ray.direction.y;
		CardUnit.reservedSummonData.reserve(vector, this, this.cardManager, this.property);
		this.cardManager.DeselectBackCard(this);
		this.cardManager.DeselectSlot(this);
	}

	private void ReserveSummon(Vector3 position)
	{
		UnitManager.LinkExhibitToTouchPos(false);
		UnitManager.ShowExhibit(1);
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		// The ground point is snapped with the search type and unit size of the card in the
		// player's current slot.
		SelectCardSystem selectCardSystem = singleModeGame.GetSelectCardSystem(UnitManager.playerEntityID);
		CardUnit cardUnit = selectCardSystem.GetSlotList[selectCardSystem.CurSlotIndex];
		Vector3 vector;
		singleModeGame.Ground.GetNearestPoint(position, Tile.PositionEnum.WORLD, cardUnit.SearchType, out vector, (float)cardUnit.property.UNIT_SIZE, true);
		UnitManager.SetExhibitPos(vector);
		CardUnit.reservedSummonData.reserve(vector, this, this.cardManager, this.property);
		this.cardManager.DeselectBackCard(this);
		this.cardManager.DeselectSlot(this);
	}

	/// <summary>
	/// Hides the exhibit and the cost preview only when a reservation exists, but always resets the
	/// data and stops any pending flush.
	/// </summary>
	public static void ClearReservedSummon()
	{
		if (CardUnit.IsReservedSummon())
		{
			UnitManager.ResetFollowExhibit();
			SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
			if (singleModeGame && singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID) != null)
			{
				singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
			}
		}
		CardUnit.reservedSummonData.clear();
		CardUnit.EndFlushReservedSummon();
	}

	/// <summary>
	/// Starts the flush once the reported cost reaches the reserved card's current cost.
	/// StartFlushReservedSummon does nothing if a flush is already pending.
	/// </summary>
	public static void UpdateReservedSummon(int cost)
	{
		if (CardUnit.IsReservedSummon() && cost >= CardUnit.reservedSummonData.cardUnit.cost)
		{
			CardUnit.StartFlushReservedSummon();
		}
	}

	private static bool StartFlushReservedSummon()
	{
		if (CardUnit.flush_reserved_summon_coroutine != null)
		{
			return false;
		}
		CardUnit.flush_reserved_summon_coroutine = MainSystem.RunSceneCoroutine(CardUnit.FlushReservedSummonCoroutineImpl(), null);
		return true;
	}

	private static bool EndFlushReservedSummon()
	{
		if (CardUnit.flush_reserved_summon_coroutine == null)
		{
			return false;
		}
		MainSystem.KillSceneCoroutine(CardUnit.flush_reserved_summon_coroutine);
		CardUnit.flush_reserved_summon_coroutine = null;
		return true;
	}

	/// <summary>
	/// After half a second it reselects the reserved card in its manager, creates the unit at the
	/// stored position, and clears the reservation.
	/// </summary>
	private static IEnumerator FlushReservedSummonCoroutineImpl()
	{
		yield return MainSystem.WaitSystemCoroutine(0.5f);
		UnitManager.ResetFollowExhibit();
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID) != null)
		{
			singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
		}
		CardUnit.reservedSummonData.cardManager.SelectSlot(CardUnit.reservedSummonData.cardUnit);
		CardUnit.reservedSummonData.cardManager.CreateEntity(CardUnit.reservedSummonData.summonPosition, Tile.PositionEnum.WORLD);
		CardUnit.ClearReservedSummon();
		CardUnit.EndFlushReservedSummon();
		yield break;
	}

	public void SetColorFaceSprite(bool active)
	{
		this.faceSpriteObj.SetActive(active);
		this.faceGraySpriteObj.SetActive(!active);
	}

	public void EffectParticleDepthUp()
	{
		this.SetSkillEffectRenderQueue(-1);
	}

	public void EffectParticleDepthDown()
	{
		this.SetSkillEffectRenderQueue(0);
	}

	public void ShowCost(bool isActive)
	{
		if (this.summonCostRoot == null)
		{
			return;
		}
		this.summonCostRoot.SetActive(isActive);
	}

	/// <summary>
	/// Updates the label only when this card has a positive reduction. With resetTween it also
	/// shows the original cost and replays the reduction tweens.
	/// </summary>
	[ContextMenu("Test")]
	public void UpdateReduceCost(bool resetTween)
	{
		int num = UnitManager.GetPlayerData().GetReduceCost(this.property.CARD_ID);
		if (num <= 0)
		{
			return;
		}
		this.summonCostLabel.text = this.cost.ToString();
		if (resetTween)
		{
			this.originSummonCostLabel.text = this.property.UNIT_COST.ToString();
			int num2 = this.reduceUITweeners.Length;
			for (int i = 0; i < num2; i++)
			{
				this.reduceUITweeners[i].ResetToBeginning();
				this.reduceUITweeners[i].PlayForward();
			}
		}
	}

	private class ReservedSummonData
	{
		public bool isReservedSummon
		{
			get;
			set;
		}

		public Vector3 summonPosition
		{
			get;
			set;
		}

		public CardUnit cardUnit
		{
			get;
			set;
		}

		public SelectCardSystem cardManager
		{
			get;
			set;
		}

		public CardProperty cardProperty
		{
			get;
			set;
		}

		public ReservedSummonData()
		{
			this.clear();
		}

		public void clear()
		{
			this.isReservedSummon = false;
			this.summonPosition = Vector3.zero;
			this.cardUnit = null;
			this.cardManager = null;
			this.cardProperty = null;
		}

		/// <summary>
		/// Clears the data before filling it, so a reserve never keeps fields from an earlier
		/// reservation.
		/// </summary>
		public void reserve(Vector3 position, CardUnit cardUnit, SelectCardSystem cardSystem, CardProperty property)
		{
			this.clear();
			this.isReservedSummon = true;
			this.summonPosition = position;
			this.cardUnit = cardUnit;
			this.cardManager = cardSystem;
			this.cardProperty = property;
		}
	}
}
