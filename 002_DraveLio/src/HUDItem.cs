/*
 * Runs one unit's overhead HUD: health and shield sliders, each with a trailing damage gauge that
 * catches up after a short delay, plus team colouring, panel depth order, a low-health blink, a
 * kill-bonus popup and HP segment marks. UpdateVisiblity decides whether the HUD shows in three
 * passes: an ability-based override, then rules per update state, then scene and unit overrides in
 * SetPostPass. SetPostPass writes the GameObject's active state and asks the unit to refresh its
 * HP display. The shield, shield slider, life-time slider and stamina pieces remember their
 * requested visibility in private flags, and onVisibleChanged re-applies those flags when the
 * follow target's visibility changes.
 */
using TordeVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class HUDItem : MonoBehaviour
{
	public enum enumUpdateVisiblity
	{
		UV_Create = 0,
		UV_Damage = 1,
		UV_Restore = 2,
		UV_Die = 3,
		UV_ReserverDie = 4,
		UV_Revive = 5,
		UV_Destroy = 6,
		UV_User_On = 7,
		UV_User_Off = 8
	}

	/// <summary>
	/// Health fraction at or below which the blink tween runs, when warningEnable is set; for
	/// example, 0.25 blinks and 0.35 does not.
	/// </summary>
	public readonly float warnningValue = 0.3f;

	/// <summary>
	/// Right edge, as a 0..1 fraction, of the damage gauge's draw region; it trails behind
	/// slider.value while OnAnimateGauge runs.
	/// </summary>
	private float _damageValue = 1f;

	private float _shieldDamageValue = 1f;

	/// <summary>
	/// Depth offsets summed by AddDepthCorrection and added to a base panel depth of -100, so
	/// higher sums draw above.
	/// </summary>
	private readonly int CORRECTION_LEADER = 20;

	private readonly int CORRECTION_TOWER = 10;

	private readonly int CORRECTION_ME = 3;

	private readonly int CORRECTION_ALLIANCE = 2;

	private readonly int CORRECTION_ENEMY = 1;

	public UIFollowTarget uiFollowTarget;

	public UISprite gauge;

	public UISlider slider;

	public UISprite BG;

	public ParticleSystem MoveSkillFillEffect;

	public UISprite damageGauge;

	public UILabel entituLevel;

	public TweenAlpha alphaTweener;

	public TweenColor colorTweener;

	private bool warningEnable;

	public UISprite OutCircle;

	public GameObject Shield;

	public UISlider ShieldSlider;

	public UISprite ShieldDamageGauge;

	public UISlider lifeTimeSlider;

	/// <summary>
	/// Rebuilt from zero on every AddDepthCorrection call; nothing accumulates across calls.
	/// </summary>
	private int depthCorrection;

	public List<UIWidget> widgets;

	public bool noApplyTeamColor;

	public GameObject killBonus;

	public List<UITweener> killBonusTweener = new List<UITweener>();

	public List<EffectData> killBonusEff = new List<EffectData>();

	public SoundData killBonusSound = new SoundData();

	public UILabel killBonusLabel;

	public GameObject abilityStaminaObject;

	public AbilityStamina abilityStamina;

	/// <summary>
	/// HP covered by one segment mark; GetInterval divides by it.
	/// </summary>
	public float hpPerSegment;

	public UISprite gaugeBar;

	public GameObject gaugeBarParent;

	public UISprite levelBG;

	private List<GameObject> segmentObject = new List<GameObject>();

	private List<UISprite> segmentSprite = new List<UISprite>();

	public GameObject[] hpRoots;

	public DebuggingGameInfo debuggingGameInfo;

	[SerializeField]
	private UISprite segment;

	public UITable abilityTable;

	/// <summary>
	/// Cleared together with the ability table's children in SetTeam.
	/// </summary>
	public ListMap<string, int> abilityTableDic = new ListMap<string, int>();

	private float _maxHp;

	private float _maxSecondHp;

	/// <summary>
	/// Set when a reposition was requested, so the table is repositioned again the next time the
	/// follow target becomes visible.
	/// </summary>
	private bool dirtyAbilityTable;

	/// <summary>
	/// Handle of the running damage-trail animation; it is stopped before a new one starts, so at
	/// most one runs through this field.
	/// </summary>
	private SWCoroutine procAnimateGauge;

	private SWCoroutine procAnimateShieldGauge;

	private SWCoroutine procAbilityBuff;

	/// <summary>
	/// While true, UpdateVisiblity leaves the current visibility unchanged.
	/// </summary>
	private bool _sensored;

	/// <summary>
	/// The last requested state for each piece; the piece's real active state also depends on
	/// uiFollowTarget.IsVisible at the time of the call.
	/// </summary>
	private bool abilityStaminaVisible;

	private bool shieldVisible;

	private bool shieldSliderVisible;

	private bool lifeTimeVisible;

	public float DamageValue
	{
		get
		{
			return _damageValue;
		}
		set
		{
			// Redraws only on an actual change, so assigning the same fraction every frame costs
			// nothing.
			if (_damageValue != value)
			{
				_damageValue = value;
				OnUpdateDamageGauge();
			}
		}
	}

	public float ShieldDamageValue
	{
		get
		{
			return _shieldDamageValue;
		}
		set
		{
			if (_shieldDamageValue != value)
			{
				_shieldDamageValue = value;
				OnUpdateShieldDamageGauge();
			}
		}
	}

	/// <summary>
	/// Shows or hides this HUD's whole GameObject; the animation coroutines also hide it when a
	/// gauge reaches zero.
	/// </summary>
	private bool Visible
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			if (base.gameObject != null && base.gameObject.activeSelf != value)
			{
				base.gameObject.SetActive(value);
			}
		}
	}

	public bool Sensored
	{
		get
		{
			return _sensored;
		}
		set
		{
			_sensored = value;
		}
	}

	public float Value
	{
		get
		{
			return slider.value;
		}
		set
		{
			// Each change restarts the trail animation, so the damage gauge always starts easing
			// toward the newest value.
			if (slider.value != value)
			{
				slider.value = value;
				if (procAnimateGauge != null)
				{
					SWCoroutineManager.StopSWCoroutine(this, procAnimateGauge);
				}
				procAnimateGauge = SWCoroutineManager.StartSWCoroutine(this, OnAnimateGauge());
			}
		}
	}

	public float ShieldValue
	{
		get
		{
			return ShieldSlider.value;
		}
		set
		{
			if (ShieldSlider.value != value)
			{
				ShieldSlider.value = value;
				if (procAnimateShieldGauge != null)
				{
					SWCoroutineManager.StopSWCoroutine(this, procAnimateShieldGauge);
				}
				procAnimateShieldGauge = SWCoroutineManager.StartSWCoroutine(this, OnAnimateShieldGauge());
			}
		}
	}

	public bool AbilityStaminaVisible
	{
		get
		{
			return abilityStaminaObject != null && abilityStaminaObject.activeSelf;
		}
		set
		{
			// The remembered flag is updated only when the active state differs, and the object is
			// activated only if the follow target is visible at that moment.
			if (abilityStaminaObject != null && abilityStaminaObject.activeSelf != value)
			{
				abilityStaminaVisible = value;
				abilityStaminaObject.SetActive(value && uiFollowTarget != null && uiFollowTarget.IsVisible());
			}
		}
	}

	public bool ShieldVisible
	{
		get
		{
			return !(Shield == null) && Shield.activeSelf;
		}
		set
		{
			if (Shield != null && Shield.activeSelf != value)
			{
				// Switches the segment marks to the second-HP maximum while the shield shows and
				// back to max HP when it hides; both come from SetHpData.
				if (value)
				{
					InitHpSegment(_maxSecondHp);
				}
				else
				{
					InitHpSegment(_maxHp);
				}
				shieldVisible = value;
				Shield.SetActive(value && uiFollowTarget != null && uiFollowTarget.IsVisible());
			}
		}
	}

	public bool ShieldSliderVisible
	{
		get
		{
			return !(ShieldSlider == null) && ShieldSlider.gameObject.activeSelf;
		}
		set
		{
			if (ShieldSlider != null && ShieldSlider.gameObject.activeSelf != value)
			{
				shieldSliderVisible = value;
				ShieldSlider.gameObject.SetActive(value && uiFollowTarget != null && uiFollowTarget.IsVisible());
			}
		}
	}

	public bool LifeTimeVisible
	{
		get
		{
			return !(lifeTimeSlider == null) && lifeTimeSlider.gameObject.activeSelf;
		}
		set
		{
			if (lifeTimeSlider != null && lifeTimeSlider.gameObject.activeSelf != value)
			{
				lifeTimeVisible = value;
				lifeTimeSlider.gameObject.SetActive(value && uiFollowTarget != null && uiFollowTarget.IsVisible());
			}
		}
	}

	public float LifeTimeValue
	{
		get
		{
			if (lifeTimeSlider == null)
			{
				// With no life-time slider, reads return 0 and writes are ignored.
				return 0f;
			}
			return lifeTimeSlider.value;
		}
		set
		{
			if (!(lifeTimeSlider == null) && lifeTimeSlider.value != value)
			{
				lifeTimeSlider.value = value;
			}
		}
	}

	private void Awake()
	{
		if (uiFollowTarget != null)
		{
			// Assigns the handler rather than adding it, replacing any earlier callback on the
			// follow target.
			uiFollowTarget.onVisibleChanged = onVisibleChanged;
		}
	}

	public void onUpdateAbilityTable()
	{
		if (!(abilityTable == null))
		{
			// The table is repositioned now and again on the next visible change, because layout
			// done while hidden may be off.
			abilityTable.repositionNow = true;
			dirtyAbilityTable = true;
		}
	}

	/// <summary>
	/// Re-applies each piece's remembered visibility against the new follow-target state and always
	/// hides the kill-bonus popup.
	/// </summary>
	public void onVisibleChanged(bool isVisible)
	{
		ShieldVisible = shieldVisible;
		ShieldSliderVisible = shieldSliderVisible;
		LifeTimeVisible = lifeTimeVisible;
		AbilityStaminaVisible = abilityStaminaVisible;
		if (killBonus != null)
		{
			killBonus.SetActive(false);
		}
		if (isVisible && dirtyAbilityTable)
		{
			abilityTable.repositionNow = true;
			dirtyAbilityTable = false;
		}
	}

	/// <summary>
	/// Snaps the damage trail to the current value so a re-enabled HUD does not animate from a
	/// stale fraction.
	/// </summary>
	private void OnEnable()
	{
		SetWarning(Value <= warnningValue && warningEnable);
		_damageValue = Value;
		OnUpdateDamageGauge();
	}

	private void OnDisable()
	{
		if (Shield != null)
		{
			Shield.SetActive(false);
		}
		colorTweener.enabled = false;
		SetWarning(false);
		// colorTweener.to holds the team colour set by SetTeamColor, so stopping the burn tween
		// restores that colour.
		gauge.color = colorTweener.to;
		if (procAnimateGauge != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAnimateGauge);
			procAnimateGauge = null;
		}
	}

	/// <summary>
	/// Uses an absolute tolerance of 0.1; Hp 99.95 of MaxHp 100 counts as full, and 99.8 does not.
	/// </summary>
	public bool IsNotFull_HP_SecondHP(Unit unit)
	{
		if (Mathf.Abs(unit.property.Hp - unit.property.MaxHp) > 0.1f || Mathf.Abs(unit.property.SecondHp - unit.property.MaxSecondHp) > 0.1f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false to force the HUD hidden, true to force it shown, or null to leave the decision
	/// to UpdateUnitPass.
	/// </summary>
	private bool? UpdateAbilityPass(Unit unit)
	{
		TargetOffAbility targetOffAbility = null;
		if (unit.abilityContainer.ContainsKey(111))
		{
			targetOffAbility = (unit.abilityContainer.Get(111) as TargetOffAbility);
		}
		// Checked after 111, so when both abilities exist the one under 171 is used.
		if (unit.abilityContainer.ContainsKey(171))
		{
			targetOffAbility = (unit.abilityContainer.Get(171) as TargetOffAbility);
		}
		if (targetOffAbility != null && targetOffAbility.IsHideUI())
		{
			return false;
		}
		// With ability 114 present, enemy units outside Replay are hidden; otherwise the 140 and
		// icon checks are skipped and null is returned.
		if (unit.abilityContainer.ContainsKey(114))
		{
			if (!unit.IsSameTeam() && MainSystem.GetCurScene() != SceneEnum.Replay)
			{
				return false;
			}
		}
		else
		{
			if (unit.abilityContainer.ContainsKey(140))
			{
				return true;
			}
			// Any ability that has an icon forces the HUD shown, so its icon has somewhere to
			// appear.
			for (int i = 0; i < unit.abilityContainer.Count; i++)
			{
				Ability ability = unit.abilityContainer.GetAt(i) as Ability;
				if (ability != null && ability.HAS_ICON)
				{
					return true;
				}
			}
		}
		return default(bool?);
	}

	/// <summary>
	/// Maps the update state to a visibility; states and unit types with no rule here keep the
	/// current Visible value.
	/// </summary>
	private bool UpdateUnitPass(Unit unit, enumUpdateVisiblity state, bool ani = true)
	{
		bool? flag = default(bool?);
		switch (state)
		{
		case enumUpdateVisiblity.UV_User_On:
			flag = true;
			break;
		case enumUpdateVisiblity.UV_User_Off:
			flag = false;
			break;
		case enumUpdateVisiblity.UV_Damage:
			flag = true;
			break;
		case enumUpdateVisiblity.UV_Restore:
			// A unit that is not at full HP or second HP always shows; a full enemy shows only for
			// movable units while AlwaysShowHUD is set, and a full ally shows only if it is a
			// leader.
			if (IsNotFull_HP_SecondHP(unit))
			{
				flag = true;
				break;
			}
			if (!unit.IsSameTeam())
			{
				if (UnitManager.AlwaysShowHUD && unit.property.UnitType.IsMovableUnit())
				{
					flag = true;
				}
				break;
			}
			if (unit.UnitType == GameEntityMajorType.Entity_Leader)
			{
				flag = true;
			}
			break;
		// Units not listed in the inner switch fall through to keeping the current visibility.
		case enumUpdateVisiblity.UV_Create:
		case enumUpdateVisiblity.UV_Revive:
			switch (unit.UnitType)
			{
			case GameEntityMajorType.Entity_Leader:
			case GameEntityMajorType.Entity_Nexus:
			case GameEntityMajorType.Entity_Tower:
				flag = false;
				if (!unit.IsSameTeam())
				{
					if (UnitManager.AlwaysShowHUD && unit.property.UnitType.IsMovableUnit())
					{
						flag = true;
					}
				}
				else if (unit.UnitType == GameEntityMajorType.Entity_Leader)
				{
					flag = true;
				}
				break;
			case GameEntityMajorType.Entity_Structure:
			case GameEntityMajorType.Entity_Object:
				flag = false;
				break;
			}
			break;
		}
		if (!flag.HasValue)
		{
			flag = Visible;
		}
		return flag.Value;
	}

	/// <summary>
	/// Returns the final visibility; when Sensored it reports the current state and changes
	/// nothing.
	/// </summary>
	public bool UpdateVisiblity(Unit unit, enumUpdateVisiblity state, bool ani = true)
	{
		bool? flag;
		if (!Sensored)
		{
			flag = UpdateAbilityPass(unit);
			if (!flag.HasValue)
			{
				flag = UpdateUnitPass(unit, state, ani);
			}
			flag = SetPostPass(unit, state, flag.Value, ani);
		}
		else
		{
			flag = Visible;
		}
		return flag.Value;
	}

	/// <summary>
	/// Each check below overrides the ones before it, so Replay forces the HUD shown unless HP_BAR
	/// is 0, the unit is an Object, or the state is ReserverDie or Destroy.
	/// </summary>
	public bool SetPostPass(Unit unit, enumUpdateVisiblity state, bool visible, bool ani = true)
	{
		bool? flag = visible;
		if (MainSystem.GetCurScene() == SceneEnum.UnitPreview)
		{
			flag = false;
		}
		if (MainSystem.GetCurScene() == SceneEnum.Replay)
		{
			flag = true;
		}
		if (unit.cardProperty.HP_BAR == 0)
		{
			flag = false;
		}
		if (unit.UnitType == GameEntityMajorType.Entity_Object)
		{
			flag = false;
		}
		if (state == enumUpdateVisiblity.UV_ReserverDie)
		{
			flag = false;
		}
		if (state == enumUpdateVisiblity.UV_Destroy)
		{
			flag = false;
		}
		Visible = flag.Value;
		bool? flag2 = flag;
		bool? flag3 = true;
		// Refreshes the unit's HP display when the result is shown, and also for units that
		// UnitManager.IsAT_Unit accepts even while hidden.
		if (flag2.GetValueOrDefault() == flag3 && flag2.HasValue || UnitManager.IsAT_Unit(unit.property.UnitLevelId))
		{
			unit.UpdateHpHUD(ani);
		}
		return flag.Value;
	}

	public void InitValue()
	{
		// Setting Value can start a trail animation, which is stopped just below so the gauge is
		// left full and still.
		Value = 1f;
		DamageValue = 1f;
		if (procAnimateGauge != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAnimateGauge);
			procAnimateGauge = null;
		}
		if (procAbilityBuff != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAbilityBuff);
			procAbilityBuff = null;
		}
		if (abilityStamina != null)
		{
			abilityStamina.clear();
		}
	}

	private void OnUpdateDamageGauge()
	{
		if (!(damageGauge == null))
		{
			// Draw region x runs from 0 to DamageValue; the gauge is disabled below 0.001 so a
			// near-zero sliver is not drawn.
			damageGauge.drawRegion = new Vector4(0f, 0f, DamageValue, 1f);
			damageGauge.enabled = DamageValue >= 0.001f;
		}
	}

	private void OnUpdateShieldDamageGauge()
	{
		if (!(ShieldDamageGauge == null))
		{
			ShieldDamageGauge.drawRegion = new Vector4(0f, 0f, ShieldDamageValue, 1f);
			ShieldDamageGauge.enabled = ShieldDamageValue >= 0.001f;
		}
	}

	private IEnumerator OnAnimateGauge()
	{
		// When health rose or stayed level, the trail jumps to the new value with no animation.
		if (Value >= DamageValue)
		{
			DamageValue = Value;
			procAnimateGauge = null;
			yield break;
		}
		float damageElapsedTime = 0f;
		float start = DamageValue;
		// Waits 0.2 s so the lost chunk stays visible before it shrinks.
		yield return SWCoroutineManager.WaitSWCoroutine(this, 0.2f);
		while (Value < DamageValue)
		{
			damageElapsedTime += TimerManager.deltaTime;
			// Eases over 0.5 s: from start 0.8 toward Value 0.5, 0.25 s in gives 0.65. Value is
			// read each frame, but any change to it restarts this coroutine.
			DamageValue = Mathf.Lerp(start, Value, Mathf.Clamp01(damageElapsedTime * 2f));
			yield return null;
		}
		if (Value == 0f)
		{
			// A fully drained gauge hides the whole HUD once the trail has caught up.
			Visible = false;
		}
		procAnimateGauge = null;
	}

	/// <summary>
	/// Same timing as OnAnimateGauge, applied to the shield slider; an empty shield hides only the
	/// shield slider.
	/// </summary>
	private IEnumerator OnAnimateShieldGauge()
	{
		if (ShieldValue >= ShieldDamageValue)
		{
			ShieldDamageValue = ShieldValue;
			procAnimateShieldGauge = null;
			yield break;
		}
		float damageElapsedTime = 0f;
		float start = ShieldDamageValue;
		yield return SWCoroutineManager.WaitSWCoroutine(this, 0.2f);
		while (ShieldValue < ShieldDamageValue)
		{
			damageElapsedTime += TimerManager.deltaTime;
			ShieldDamageValue = Mathf.Lerp(start, ShieldValue, Mathf.Clamp01(damageElapsedTime * 2f));
			yield return null;
		}
		if (ShieldValue == 0f)
		{
			ShieldSliderVisible = false;
		}
		procAnimateShieldGauge = null;
	}

	private void AddDepthCorrection(Unit unit)
	{
		depthCorrection = 0;
		// Example: the player's own leader gets -100+20+3 = -77, an enemy tower -89, and any other
		// unit type -100.
		if (unit.IsLeader)
		{
			depthCorrection += CORRECTION_LEADER;
			if (UnitManager.playerEntityID == unit.EntityID)
			{
				depthCorrection += CORRECTION_ME;
			}
			else if (unit.IsSameTeam())
			{
				depthCorrection += CORRECTION_ALLIANCE;
			}
			else
			{
				depthCorrection += CORRECTION_ENEMY;
			}
		}
		else if (unit.UnitType == GameEntityMajorType.Entity_Nexus || unit.UnitType == GameEntityMajorType.Entity_Tower || unit.UnitType == GameEntityMajorType.Entity_Structure)
		{
			depthCorrection += CORRECTION_TOWER;
			// Structures are matched to the player through parentEntityId, leaders through their
			// own EntityID.
			if (unit.parentEntityId == UnitManager.playerEntityID)
			{
				depthCorrection += CORRECTION_ME;
			}
			else if (unit.IsSameTeam())
			{
				depthCorrection += CORRECTION_ALLIANCE;
			}
			else
			{
				depthCorrection += CORRECTION_ENEMY;
			}
		}
		(GetComponent<UIPanel>() ?? base.gameObject.AddComponent<UIPanel>()).depth = -100 + depthCorrection;
	}

	/// <summary>
	/// Cached for ShieldVisible, which switches the segment marks between these two maxima.
	/// </summary>
	public void SetHpData(float maxHp, float maxSecondHp)
	{
		_maxHp = maxHp;
		_maxSecondHp = maxSecondHp;
	}

	public void SetTeam(Unit unit)
	{
		// Reads the warningEnable left from the previous call; it is reassigned for this unit
		// further down.
		SetWarning(Value <= warnningValue && warningEnable);
		AddDepthCorrection(unit);
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		AbilityStaminaVisible = false;
		// Stamina shows for the original player's unit, for leaders in replay or observer mode,
		// and for units with HP_BAR 4.
		if (unit.EntityID == UnitManager.originPlayerEntityID)
		{
			AbilityStaminaVisible = true;
		}
		else if (singleModeGame as Replay != null || MainSystem.IsObserver)
		{
			if (unit.IsLeader)
			{
				AbilityStaminaVisible = true;
			}
		}
		entituLevel.text = unit.property.Level.ToString();
		SetTeamColor(unit);
		// The life-time slider shows only for same-team units with HP_BAR 2.
		if (unit.cardProperty.HP_BAR != 2 || !unit.IsSameTeam())
		{
			LifeTimeVisible = false;
		}
		else
		{
			LifeTimeVisible = true;
		}
		if (unit.cardProperty.HP_BAR == 4)
		{
			AbilityStaminaVisible = true;
		}
		// Only the unit matching playerEntityID gets the low-health blink.
		warningEnable = (unit.EntityID == UnitManager.playerEntityID);
		if (abilityTable != null)
		{
			NGUITools.DestroyChildren(abilityTable.transform);
		}
		if (abilityTableDic != null)
		{
			abilityTableDic.Clear();
		}
	}

	/// <summary>
	/// Colours come from the SingleModeGame preset; without that UI nothing is recoloured, but the
	/// plugin hook still runs unless noApplyTeamColor is set.
	/// </summary>
	public void SetTeamColor(Unit unit)
	{
		if (noApplyTeamColor)
		{
			return;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		Color color = Color.white;
		if (!(singleModeGame == null))
		{
			if (unit.EntityID != UnitManager.originPlayerEntityID)
			{
				if (unit.IsSameTeam())
				{
					// Allied units parented to or owned by the original player use the player's
					// colour, except Nexus and Tower units.
					if ((unit.parentEntityId == UnitManager.originPlayerEntityID || unit.ownerEntityId == UnitManager.originPlayerEntityID) && unit.UnitType != GameEntityMajorType.Entity_Nexus && unit.UnitType != GameEntityMajorType.Entity_Tower)
					{
						color = singleModeGame.preset.MinimapSquadMy;
					}
					else
					{
						color = singleModeGame.preset.MinimapSquadAlliance;
					}
				}
				else
				{
					color = singleModeGame.preset.MinimapEnemy;
				}
			}
			else
			{
				color = singleModeGame.preset.MinimapSquadMy;
			}
			if ((bool)OutCircle)
			{
				OutCircle.color = color;
			}
			gauge.color = color;
			// Stored as the burn tween's end colour so that OnDisable and the tween both finish on
			// the team colour.
			colorTweener.to = color;
			BG.color = color;
			if (levelBG != null)
			{
				levelBG.color = color;
			}
		}
		GalacticDisplay.GalacticDisplayPlugin.AfterNativeHealthTeamColor(this);
	}

	public DebuggingGameInfo LoadDebuggingGameInfo(Unit unit)
	{
		// Returns null if the prefab fails to load; otherwise the instance sits 120 units above
		// this HUD at unit scale.
		GameObject gameObject = ResourceManager.Load("UI/DebuggingGameInfo.prefab", false);
		if (gameObject == null)
		{
			return null;
		}
		GameObject gameObject2 = ResourceManager.Instantiate(gameObject, base.transform);
		gameObject2.transform.SetLocalPositionY(120f);
		gameObject2.transform.SetLocalScale(1f, 1f, 1f);
		return gameObject2.GetComponent<DebuggingGameInfo>();
	}

	public void Test(float maxHP)
	{
		if (!(segment == null))
		{
			segment.gameObject.SetActive(maxHP > hpPerSegment);
			if (!(maxHP <= hpPerSegment))
			{
				// Example with hpPerSegment 100 and maxHP 400: interval 4, x scale 0.25, width
				// 200, so the drawn width stays 50 units.
				float interval = GetInterval(maxHP);
				segment.transform.SetLocalScaleX(1f / interval);
				segment.width = (int)(50f * interval);
				SetSprite(1f / interval);
			}
		}
	}

	/// <summary>
	/// Picks a sprite by scale: above 0.9 uses _03, above 0.22 uses _02, and anything smaller uses
	/// _01; 0.25 gives _02 and 0.1 gives _01.
	/// </summary>
	public void SetSprite(float scale)
	{
		if (scale > 0.9f)
		{
			segment.spriteName = "Test_Box_Sim_03";
		}
		else if (scale > 0.22f)
		{
			segment.spriteName = "Test_Box_Sim_02";
		}
		else
		{
			segment.spriteName = "Test_Box_Sim_01";
		}
	}

	public float GetInterval(float maxHP)
	{
		return maxHP / hpPerSegment;
	}

	/// <summary>
	/// Hides the marks when maxHP fits in one segment; otherwise it sizes them as in the 400-HP
	/// example, where width times scale stays 50.
	/// </summary>
	public void InitHpSegment(float maxHP)
	{
		if (!(segment == null))
		{
			segment.gameObject.SetActive(maxHP > hpPerSegment);
			if (!(maxHP <= hpPerSegment))
			{
				float interval = GetInterval(maxHP);
				segment.transform.SetLocalScaleX(1f / interval);
				segment.width = (int)(50f * interval);
				SetSprite(1f / interval);
			}
		}
	}

	public void SetWarning(bool flag)
	{
		// Acts only on a change; switching the blink off also rewinds the alpha tween to its
		// start.
		if (flag != alphaTweener.enabled)
		{
			alphaTweener.enabled = flag;
			if (!flag)
			{
				InitWarning();
			}
		}
	}

	public void InitWarning()
	{
		alphaTweener.enabled = false;
		alphaTweener.MoveToStart();
	}

	public void BurnGauge()
	{
		// Rewinds first so every burn plays the full colour tween from the beginning.
		colorTweener.MoveToStart();
		colorTweener.enabled = true;
	}

	public void OnEndedBurnGauge()
	{
		colorTweener.enabled = false;
	}

	public void OnFillMoveSkill()
	{
		// The fill effect is suppressed while the life-time slider shows.
		if ((bool)MoveSkillFillEffect && !LifeTimeVisible)
		{
			MoveSkillFillEffect.Play();
		}
	}

	public void KillBonus(int bonus = 0)
	{
		if (!(killBonus == null))
		{
			killBonus.SetActive(true);
			// With bonus 0 or less the label keeps its previous text.
			if (killBonusLabel != null && bonus > 0)
			{
				killBonusLabel.text = "+" + bonus.ToString();
			}
			// Each tweener is re-enabled and restarted from its beginning so repeated bonuses
			// replay fully.
			for (int i = 0; i < killBonusTweener.Count; i++)
			{
				killBonusTweener[i].enabled = true;
				killBonusTweener[i].ResetToBeginning();
				killBonusTweener[i].PlayForward();
			}
		}
	}

	public void OnEndKillBonus()
	{
		killBonus.SetActive(false);
	}

	public void ShowHp(bool isActive)
	{
		if (hpRoots == null)
		{
			return;
		}
		// Null entries are skipped.
		for (int i = 0; i < hpRoots.Length; i++)
		{
			if (!(hpRoots[i] == null))
			{
				hpRoots[i].SetActive(isActive);
			}
		}
	}

	public void ShowAbility(bool isActive)
	{
		if (abilityTable != null)
		{
			abilityTable.gameObject.SetActive(isActive);
		}
	}
}
