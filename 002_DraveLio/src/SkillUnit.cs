/*
 * Drives one in-battle skill button: it binds a skill definition, shows its cooldown,
 * remaining-time and silence state, and turns press, drag and release on the button into a skill
 * cast aimed at a unit, a point or a direction. UpdateUI must run first, because almost every
 * other method reads the bound property. OnPress and OnDrag lead to PressedSkill, DraggedSkill and
 * DroppedSkill, which share state across one gesture: useSkill decides on press whether drag and
 * drop may act, isDragStarted tells DroppedSkill how the gesture ended, and targetBeforeAim lets
 * EndAim restore the previous target. A non-null cooltimeEnumerator marks the skill as cooling
 * down, and DroppedSkill hands isUse and notFoundSkillTarget over to the next DoStartCoolTime.
 */
using System;
using UnityEngine;

public class SkillUnit : MonoBehaviour
{
	/// <summary>
	/// True only for skills bound with more than one charge; such skills use chargeActiveSkill
	/// charges instead of a single cooldown.
	/// </summary>
	public bool IsChargeActiveSkill
	{
		get
		{
			return this.property != null && this.property.MaximumChargeCount > 1;
		}
	}

	/// <summary>
	/// Returns 0 when no skill is bound, so UpdateUI's sprite names still format before binding.
	/// </summary>
	public int SkillId
	{
		get
		{
			if (this.property == null)
			{
				return 0;
			}
			return this.property.SkillId;
		}
	}

	public bool isValid
	{
		get
		{
			return this.property != null;
		}
	}

	/// <summary>
	/// Extra seconds added to the bound skill's CoolTime in DoStartCoolTime, CooltimeCoroutine and
	/// the long-press tooltip; OnDestroy resets it to 0.
	/// </summary>
	public float AdditionalCooltime
	{
		get
		{
			return this.additionalCooltime;
		}
		set
		{
			this.additionalCooltime = value;
		}
	}

	/// <summary>
	/// Set after a successful cast in DroppedSkill; DoStartCoolTime reads it to spend one charge
	/// and then clears it.
	/// </summary>
	public bool IsUse
	{
		get
		{
			return this.isUse;
		}
		set
		{
			this.isUse = value;
		}
	}

	/// <summary>
	/// Multiplier on how fast CooltimeCoroutine counts down; Awake sets it to 1, and a value of 2
	/// would finish a 10 s cooldown in 5 s.
	/// </summary>
	public float coolTimeSpeed
	{
		get;
		set;
	}

	/// <summary>
	/// Starts the button with an empty cooldown label, an empty remaining-time mask and normal
	/// cooldown speed.
	/// </summary>
	private void Awake()
	{
		if (this.coolTimeLabel != null)
		{
			this.coolTimeLabel.text = string.Empty;
		}
		this.startDragPix = Vector3.zero;
		this.coolTimeSpeed = 1f;
		if (this.remainTimeMaskSprite != null)
		{
			this.remainTimeMaskSprite.fillAmount = 0f;
		}
	}

	/// <summary>
	/// The cooldown, remaining-time, charge and click-effect routines run through MainSystem
	/// instead of this component, so each one is killed here by hand; the press routine is stopped
	/// through SWCoroutineManager with this component as its owner.
	/// </summary>
	public void OnDestroy()
	{
		if (this.clickEffectEnumerator != null)
		{
			MainSystem.KillSystemCoroutine(this.clickEffectEnumerator);
			this.clickEffectEnumerator = null;
		}
		if (this.remainTimeEnumerator != null)
		{
			MainSystem.KillSystemCoroutine(this.remainTimeEnumerator);
			this.remainTimeEnumerator = null;
		}
		if (this.cooltimeEnumerator != null)
		{
			MainSystem.KillSystemCoroutine(this.cooltimeEnumerator);
			this.cooltimeEnumerator = null;
		}
		if (this.chargeActiveEnumer != null)
		{
			MainSystem.KillSystemCoroutine(this.chargeActiveEnumer);
			this.chargeActiveEnumer = null;
		}
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
			this.pressEnumerator = null;
		}
		this.additionalCooltime = 0f;
	}

	/// <summary>
	/// Binds a skill definition and refreshes the button. _property must be non-null, because its
	/// inner property is read right away. All three icon sprites get the same name built from the
	/// skill id.
	/// </summary>
	public void UpdateUI(GameSkillProperty _property, bool setInfoId = true)
	{
		this.property = _property;
		this.onIconSprite.spriteName = string.Format("SKILL_{0}_BTN", this.SkillId);
		this.offIconSprite.spriteName = string.Format("SKILL_{0}_BTN", this.SkillId);
		this.defaultIconSprite.spriteName = string.Format("SKILL_{0}_BTN", this.SkillId);
		this.skillProp = this.property.property;
		// A positive AI PlayerSkillDistance in the config overrides the skill's own range; with a
		// config value of 0 and SKILL_RANGE 8, the sight distance is 8.
		this.SkillSightDistance = ((MainSystem.config.Ai.PlayerSkillDistance <= 0f) ? ((float)this.skillProp.SKILL_RANGE) : MainSystem.config.Ai.PlayerSkillDistance);
		base.gameObject.SetActive(true);
		if (this.chargeActiveSkill != null)
		{
			// The charge widget is only set up for multi-charge skills and is hidden otherwise.
			if (this.IsChargeActiveSkill)
			{
				this.chargeActiveSkill.UpdateUI(_property, this);
			}
			else
			{
				this.chargeActiveSkill.Show(false);
			}
		}
		// cachedSkillInfoId is written on the first bind even when setInfoId is false, because it
		// starts at -1.
		if (setInfoId || this.cachedSkillInfoId == -1)
		{
			this.cachedSkillInfoId = _property.SkillId;
		}
	}

	/// <summary>
	/// Shows a remaining-time mask that empties over remainTime seconds. It does nothing in unit
	/// preview mode.
	/// </summary>
	public void DoStartRemainTime(float remainTime, float delay = 0f)
	{
		if (MainSystem.level.mode == BattleEnum.Off_PreviewUnit)
		{
			return;
		}
		// With no time left, one MoveNext runs the coroutine body straight through: the skill
		// becomes active, the cooldown is cleared and the loop is skipped, so no routine is
		// registered.
		if (remainTime <= 0f)
		{
			if (this.remainTimeEnumerator != null)
			{
				MainSystem.KillSystemCoroutine(this.remainTimeEnumerator);
			}
			this.remainTimeEnumerator = null;
			this.RemainTimeCoroutine(remainTime, 0f).MoveNext();
			this.SkillButtionActive(true);
			return;
		}
		if (this.remainTimeEnumerator != null)
		{
			MainSystem.KillSystemCoroutine(this.remainTimeEnumerator);
		}
		// Any running remaining-time routine is killed first, so only one drives the mask.
		this.remainTimeEnumerator = MainSystem.RunSystemCoroutine(this.RemainTimeCoroutine(remainTime, delay), null);
		this.isUse = false;
	}

	/// <summary>
	/// Starts the cooldown after a cast. initRatio is the share already elapsed, between 0 and 1,
	/// and delay postpones the countdown.
	/// </summary>
	public void DoStartCoolTime(float initRatio = 0f, float delay = 0f)
	{
		if (MainSystem.level.mode == BattleEnum.Off_PreviewUnit)
		{
			return;
		}
		// A drag still in progress is cancelled so aiming UI does not linger while the skill cools
		// down.
		if (this.isDragStarted)
		{
			this.DropCancel();
		}
		float num = this.additionalCooltime + this.property.CoolTime;
		// Remaining time is total cooldown times (1 - initRatio); with CoolTime 10, additional 2
		// and initRatio 0.5, 6 s remain and a coroutine runs. When at most one frame's delta
		// remains, single-cooldown skills finish right away, while charge skills still fall
		// through to the charge logic.
		if (initRatio >= 1f || num * Mathf.Clamp(1f - initRatio, 0f, 1f) <= TimerManager.deltaTime)
		{
			if (!this.IsChargeActiveSkill)
			{
				if (this.cooltimeEnumerator != null)
				{
					MainSystem.KillSystemCoroutine(this.cooltimeEnumerator);
				}
				this.cooltimeEnumerator = null;
				// A single MoveNext runs CooltimeCoroutine up to its first yield; with zero time
				// left that resets the mask, sets the button active and clears cooltimeEnumerator
				// before returning.
				this.CooltimeCoroutine(initRatio, 0f).MoveNext();
				this.SkillButtionActive(true);
				return;
			}
		}
		// In the tutorial this counts one UseSkill mission step after a cast that found a target,
		// then sets the flag back to true so the same cast is not counted again.
		if (MainSystem.level.mode == BattleEnum.Off_Tutorial && !this.notFoundSkillTarget)
		{
			TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
			if (tutorialGame != null)
			{
				tutorialGame.UpdateMissionValue(TutorialMissionCheck.MissionType.UseSkill, 1);
			}
			this.notFoundSkillTarget = true;
		}
		if (this.IsChargeActiveSkill && this.chargeActiveSkill != null)
		{
			if (this.pressEnumerator != null)
			{
				TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
				this.pressEnumerator = null;
			}
			// The charge timer starts once and keeps running; it is only restarted below when a
			// cast has just spent a charge.
			if (this.chargeActiveEnumer == null)
			{
				this.chargeActiveEnumer = MainSystem.RunSystemCoroutine(this.chargeActiveSkill.ChargeTimeCoroutine(delay), null);
			}
			if (this.isUse)
			{
				if (this.chargeActiveSkill.ActiveSkillCount > 0)
				{
					this.chargeActiveSkill.UseActiveSkill();
				}
				MainSystem.KillSystemCoroutine(this.chargeActiveEnumer);
				this.chargeActiveEnumer = MainSystem.RunSystemCoroutine(this.chargeActiveSkill.ChargeTimeCoroutine(delay), null);
			}
		}
		else
		{
			if (this.cooltimeEnumerator != null)
			{
				MainSystem.KillSystemCoroutine(this.cooltimeEnumerator);
			}
			this.cooltimeEnumerator = MainSystem.RunSystemCoroutine(this.CooltimeCoroutine(initRatio, delay), null);
		}
		// Clears the cast marker on every path that gets past the early exits, so one cast never
		// spends two charges.
		this.isUse = false;
	}

	/// <summary>
	/// Reports false while a cooldown routine exists, while the player unit is missing or dead, or
	/// before a skill is bound.
	/// </summary>
	public bool IsReady()
	{
		if (this.cooltimeEnumerator != null)
		{
			return false;
		}
		Unit playerUnit = UnitManager.GetPlayerUnit(UnitManager.playerEntityID, false);
		if (playerUnit == null || playerUnit.IsDeath)
		{
			return false;
		}
		if (this.property == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets the button active, cancels any cooldown, tooltip and pending long-press, then empties
	/// the remaining-time mask in proportion to the time left; with remainTime 4, after 1 s the
	/// fill is 0.75.
	/// </summary>
	private System.Collections.IEnumerator RemainTimeCoroutine(float remainTime = 0f, float delay = 0f)
	{
		this.SkillButtionActive(true);
		if (this.cooltimeEnumerator != null)
		{
			MainSystem.KillSystemCoroutine(this.cooltimeEnumerator);
		}
		this.cooltimeEnumerator = null;
		this.skillControl.tooltip.Hide();
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
			this.pressEnumerator = null;
		}
		if (delay > 0f)
		{
			yield return MainSystem.WaitSystemCoroutine(delay);
		}
		float procTime = remainTime;
		while (procTime > 0f)
		{
			procTime -= TimerManager.deltaTime;
			this.remainTimeMaskSprite.fillAmount = procTime / remainTime;
			yield return null;
		}
		this.remainTimeEnumerator = null;
		yield break;
	}

	/// <summary>
	/// Disables the button, waits the optional delay, then counts down each frame while updating
	/// the mask fill and label. It reads the cooldown after the delay, so AdditionalCooltime
	/// changes made during the delay still count.
	/// </summary>
	private System.Collections.IEnumerator CooltimeCoroutine(float initRatio = 0f, float delay = 0f)
	{
		this.SkillButtionActive(false);
		if (this.coolTimeLabel != null)
		{
			this.coolTimeLabel.text = string.Empty;
		}
		this.skillControl.tooltip.Hide();
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
			this.pressEnumerator = null;
		}
		if (delay > 0f)
		{
			yield return MainSystem.WaitSystemCoroutine(delay);
		}
		float cooltime = this.additionalCooltime + this.property.CoolTime;
		float currTime = cooltime * Mathf.Clamp(1f - initRatio, 0f, 1f);
		while (true)
		{
			this.m_CoolTimeMaskSprite.fillAmount = currTime / cooltime;
			if (this.coolTimeLabel != null)
			{
				// The "00" custom format rounds to a whole number with at least two digits, so 7.6
				// s shows as "08".
				this.coolTimeLabel.text = string.Format("{0:00}", currTime);
			}
			if (currTime <= 0f)
			{
				break;
			}
			yield return null;
			// Decrement happens after the yield, so the first frame always shows the full
			// remaining time.
			currTime -= TimerManager.deltaTime * this.coolTimeSpeed;
		}
		this.SkillButtionActive(true);
		this.cooltimeEnumerator = null;
		yield break;
	}

	/// <summary>
	/// Swaps the on and off icons; the on-effect and the cooldown counter also depend on IsCanUse,
	/// so a silenced skill shows no glow even when ready.
	/// </summary>
	private void SkillButtionActive(bool active)
	{
		this.onIcon.SetActive(active);
		this.offIcon.SetActive(!active);
		if (this.onEffect != null)
		{
			this.onEffect.SetActive(active && this.IsCanUse());
		}
		if (this.coolTimeCount != null)
		{
			this.coolTimeCount.SetActive(this.IsCanUse());
		}
	}

	/// <summary>
	/// silenceType selects which silence icon to toggle; an index past the array end toggles
	/// nothing. The cooldown counter is only updated for type 0, while the on-effect is refreshed
	/// for every type.
	/// </summary>
	public void UpdateCanUse(bool canUse, int silenceType = 0)
	{
		GameObject gameObject = (this.silenceIcon.Length <= silenceType) ? null : this.silenceIcon[silenceType];
		if (gameObject != null)
		{
			gameObject.SetActive(!canUse);
		}
		if (this.onEffect != null)
		{
			this.onEffect.SetActive(this.IsCanUse());
		}
		if (this.coolTimeCount != null && silenceType == 0)
		{
			this.coolTimeCount.SetActive(this.IsCanUse());
		}
	}

	/// <summary>
	/// Any active silence icon blocks use; an empty array means the skill can be used.
	/// </summary>
	private bool IsCanUse()
	{
		int i = 0;
		int num = this.silenceIcon.Length;
		while (i < num)
		{
			if (this.silenceIcon[i].activeSelf)
			{
				return false;
			}
			i++;
		}
		return true;
	}

	/// <summary>
	/// Resolves the unit under the current touch by raycasting up to 1000 units against terrain,
	/// the enemy team layer and Ignore Raycast. A hit on Ignore Raycast blocks the pick.
	/// </summary>
	private Unit FindTarget(Unit unit = null)
	{
		Ray ray = Camera.main.ScreenPointToRay(UICamera.currentTouch.pos);
		LayerMask mask = 1 << LayerMask.NameToLayer("Terrain");
		// The enemy layer is "Light" when this team is Dark and "Dark" otherwise.
		LayerMask mask2 = 1 << LayerMask.NameToLayer((UnitManager.MyTeam != TeamType.Dark) ? "Dark" : "Light");
		LayerMask mask3 = 1 << LayerMask.NameToLayer("Ignore Raycast");
		RaycastHit raycastHit;
		if (!Physics.Raycast(ray, out raycastHit, 1000f, mask | mask2 | mask3))
		{
			return null;
		}
		if (raycastHit.transform.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
		{
			return null;
		}
		Vector3 point = raycastHit.point;
		point.y = 0f;
		Unit component = raycastHit.transform.GetComponent<Unit>();
		if (component != null)
		{
			if (!component.wasWakeUp || !component.IsCanBeTarget())
			{
				return null;
			}
		}
		// When the ray lands on terrain, the first awake, targetable enemy inside CorrectRadius of
		// the hit point (with height set to 0) is taken, in the order the overlap returns them,
		// not the nearest.
		if (component == null)
		{
			Collider[] array = Physics.OverlapSphere(point, MainSystem.config.CorrectRadius, mask2);
			for (int i = 0; i < array.Length; i++)
			{
				Collider collider = array[i];
				component = collider.GetComponent<Unit>();
				if (component.wasWakeUp && component.IsCanBeTarget())
				{
					break;
				}
				component = null;
			}
		}
		// Units whose HUD reports Sensored are never returned.
		if (component != null && component.HUD != null && component.HUD.Sensored)
		{
			component = null;
		}
		return component;
	}

	/// <summary>
	/// Returns the nearest enemy within radius of position that passes every target check,
	/// including the skill's own filters. Passing unit widens the radius by its size, so radius 8
	/// with size 1 searches 9. On equal distance the first one found wins.
	/// </summary>
	public Unit FindTarget(Vector3 position, float radius, Unit unit = null)
	{
		if (unit != null)
		{
			radius += unit.property.UnitSize;
		}
		int mask = 1 << LayerMask.NameToLayer((UnitManager.MyTeam != TeamType.Dark) ? "Dark" : "Light");
		Collider[] array = Physics.OverlapSphere(position, radius, mask);
		Unit unit2 = null;
		float num = 0f;
		for (int i = 0; i < array.Length; i++)
		{
			Unit component = array[i].GetComponent<Unit>();
			float magnitude = (position - component.position).magnitude;
			if (component.wasWakeUp && !component.reserveDeath && component.IsCanBeTarget() && this.IsTargetValid(component) && (unit2 == null || magnitude < num))
			{
				unit2 = component;
				num = magnitude;
			}
		}
		if (unit2 != null && unit2.HUD != null && unit2.HUD.Sensored)
		{
			unit2 = null;
		}
		return unit2;
	}

	/// <summary>
	/// Applies the skill's three target filters in turn: unit class, defense type and defense
	/// sub-type. Object entities are always rejected, 0 in a filter accepts everything, and any
	/// code not listed leaves the flag false and rejects the unit.
	/// </summary>
	private bool IsTargetValid(Unit _unit)
	{
		SkillProperty skillProperty = this.property.property;
		GameEntityMajorType unitType = _unit.property.UnitType;
		EntityDefType defType = _unit.property.DefType;
		EntityDefSubType defSubType = _unit.property.DefSubType;
		if (unitType == GameEntityMajorType.Entity_Object)
		{
			return false;
		}
		bool flag = false;
		switch (skillProperty.CAST_TARGET_UNIT.Value)
		{
		case 0:
			flag = true;
			break;
		case 1:
			flag = (unitType != GameEntityMajorType.Entity_UniqueSupport && unitType != GameEntityMajorType.Entity_Support && unitType != GameEntityMajorType.Entity_Structure && unitType != GameEntityMajorType.Entity_Nexus && unitType != GameEntityMajorType.Entity_Tower);
			break;
		case 2:
			flag = (unitType == GameEntityMajorType.Entity_Leader);
			break;
		case 3:
			flag = (unitType == GameEntityMajorType.Entity_UniqueSquad);
			break;
		case 4:
			flag = (unitType == GameEntityMajorType.Entity_Squad);
			break;
		case 5:
			flag = (unitType == GameEntityMajorType.Entity_Structure || unitType == GameEntityMajorType.Entity_Nexus || unitType == GameEntityMajorType.Entity_Tower);
			break;
		case 6:
			flag = (unitType == GameEntityMajorType.Entity_UniqueSquad || unitType == GameEntityMajorType.Entity_Squad);
			break;
		case 7:
			flag = (unitType == GameEntityMajorType.Entity_UniqueSupport || unitType == GameEntityMajorType.Entity_Support);
			break;
		case 8:
			flag = (unitType == GameEntityMajorType.Entity_Support);
			break;
		case 9:
			flag = (unitType == GameEntityMajorType.Entity_UniqueSupport);
			break;
		case 10:
			flag = (unitType == GameEntityMajorType.Entity_UniqueSquad || unitType == GameEntityMajorType.Entity_Squad || unitType == GameEntityMajorType.Entity_Structure || unitType == GameEntityMajorType.Entity_Nexus || unitType == GameEntityMajorType.Entity_Tower);
			break;
		}
		if (!flag)
		{
			return false;
		}
		bool flag2 = false;
		switch (skillProperty.CAST_TARGET_DEFENSE.Value)
		{
		case 0:
			flag2 = true;
			break;
		case 1:
			flag2 = (defType == EntityDefType.DefType_Bionic);
			break;
		case 2:
			flag2 = (defType == EntityDefType.DefType_Mechanic);
			break;
		}
		if (!flag2)
		{
			return false;
		}
		bool flag3 = false;
		switch (skillProperty.CAST_TARGET_SUB_DEFENSE.Value)
		{
		case 0:
			flag3 = true;
			break;
		case 1:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Placement);
			break;
		case 2:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Vehicle);
			break;
		case 3:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Placement || defSubType == EntityDefSubType.DefSubType_Vehicle);
			break;
		case 4:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Placement || defSubType == EntityDefSubType.DefSubType_Vehicle || defSubType == EntityDefSubType.DefSubType_Building);
			break;
		case 5:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Jedi);
			break;
		case 6:
			flag3 = (defSubType == EntityDefSubType.DefSubType_Placement || defSubType == EntityDefSubType.DefSubType_Vehicle || defSubType == EntityDefSubType.DefSubType_Building || defSubType == EntityDefSubType.DefSubType_HeavyArmor);
			break;
		}
		if (!flag3)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ends any aiming: clears the drag flag, hides the leader's skill indicator, notifies the
	/// skill control and possibly restores the target saved on press.
	/// </summary>
	public void CancelSkill()
	{
		this.isDragStarted = false;
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		if (playerUnit && playerUnit.LeaderIndicator)
		{
			playerUnit.LeaderIndicator.DeactiveSkill();
		}
		this.skillControl.DroppedSkill(this);
		this.EndAim();
	}

	/// <summary>
	/// targetBeforeAim is reset before any check, so a second call does nothing. The saved target
	/// is restored only if the player is alive, has no current target and the saved unit is still
	/// awake, alive and targetable.
	/// </summary>
	private void EndAim()
	{
		int num = this.targetBeforeAim;
		this.targetBeforeAim = -1;
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		if (num < 0 || playerUnit == null || playerUnit.IsDeath || playerUnit.selectTarget != -1)
		{
			return;
		}
		Unit unit = UnitManager.GetUnit(num);
		if (unit != null && unit.wasWakeUp && !unit.IsDeath && !unit.reserveDeath && unit.IsCanBeTarget())
		{
			playerUnit.selectTarget = num;
		}
	}

	/// <summary>
	/// Asks the player's leader indicator to display this skill's range.
	/// </summary>
	public void SetSkillRange()
	{
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		if (playerUnit)
		{
			if (playerUnit.LeaderIndicator)
			{
				playerUnit.LeaderIndicator.CastActiveSkill(this);
			}
		}
	}

	public void CancleLogPressProc()
	{
		if (this.pressEnumerator != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
			this.pressEnumerator = null;
		}
	}

	/// <summary>
	/// Shows the skill tooltip once the touch has been held for the UI tooltip delay. The info id
	/// is the card id times 100 plus 10, so card 37 gives 3710, and the cooldown shown includes
	/// AdditionalCooltime.
	/// </summary>
	private System.Collections.IEnumerator CheckLongPressProc()
	{
		yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, UICamera.current.tooltipDelay);
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		if (playerUnit == null)
		{
			this.pressEnumerator = null;
			yield break;
		}
		float num = playerUnit.property.SkillCoolTime + this.additionalCooltime;
		this.skillControl.tooltip.ShowSkillInfo(playerUnit.property.CardId * 100 + 10, playerUnit.property.CardId, playerUnit.property.Level, num);
		this.pressEnumerator = null;
		yield break;
	}

	/// <summary>
	/// Press and release are ignored for observers, during auto control and in modes without a
	/// leader. Any pending long-press is stopped first, so only one can be waiting.
	/// </summary>
	public void OnPress(bool isPressed)
	{
		if (!MainSystem.IsObserver && !AutoPlayUI.isEnableAutoControl && !BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
		{
			if (this.pressEnumerator != null)
			{
				TordeVia.SWCoroutineManager.StopSWCoroutine(this, this.pressEnumerator);
				this.pressEnumerator = null;
			}
			if (isPressed)
			{
				this.pressEnumerator = TordeVia.SWCoroutineManager.StartSWCoroutine(this, this.CheckLongPressProc(), null);
				this.PressedSkill();
			}
			else
			{
				this.skillControl.tooltip.Hide();
				this.DroppedSkill();
			}
		}
	}

	public void DropCancel()
	{
		this.skillControl.tooltip.Hide();
		this.CancelSkill();
	}

	/// <summary>
	/// Takes the camera's ground position and snaps it to the nearest walkable point on the ground
	/// bitmap; the return value says whether a point was found, and callers here ignore it.
	/// </summary>
	public bool IsRegenArea(out Vector3 _position)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		Vector3 position;
		singleModeGame.followCamera.GetPositionWithTerrain(out position);
		return singleModeGame.Ground.GetNearestPoint(position, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out _position, 0f, false);
	}

	/// <summary>
	/// Same as the other overload, but also returns the unsnapped camera ground point that
	/// DroppedSkill uses for directional skills.
	/// </summary>
	public bool IsRegenArea(out Vector3 _position, out Vector3 _oriPosition)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		singleModeGame.followCamera.GetPositionWithTerrain(out _oriPosition);
		return singleModeGame.Ground.GetNearestPoint(_oriPosition, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out _position, 0f, false);
	}

	/// <summary>
	/// Updates aiming while dragging and hides the tooltip once the touch has moved DragCheckRange,
	/// scaled by the screen's horizontal resolution factor, from where the press began.
	/// </summary>
	private void OnDrag(Vector2 _delta)
	{
		if (!MainSystem.IsObserver && !AutoPlayUI.isEnableAutoControl)
		{
			this.DraggedSkill();
			if (Vector3.Distance(TouchHelper.GetPosition(), this.startDragPix) >= MainSystem.config.DragCheckRange * MainSystem.SCREEN_RESOLUTION_SCALE.x && this.skillControl.tooltip.IsShow)
			{
				this.skillControl.tooltip.Hide();
			}
		}
	}

	/// <summary>
	/// Does nothing unless the press allowed the skill and no cooldown is running. Over the object
	/// named "TouchArea" it previews the unit under the finger as the selected target, or -1;
	/// anywhere else it clears the target and tells the control that no area is aimed at.
	/// </summary>
	public void DraggedSkill()
	{
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		Unit playerUnit2 = UnitManager.GetPlayerUnit(playerUnit.EntityID, false);
		if (playerUnit2 == null || playerUnit2.IsDeath || !this.useSkill || this.cooltimeEnumerator != null)
		{
			return;
		}
		this.isDragStarted = true;
		Vector3 vector;
		this.IsRegenArea(out vector);
		this.touchPosition = vector;
		if (UICamera.currentTouch.current.name.Equals("TouchArea", StringComparison.Ordinal))
		{
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
			{
				TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
				if (tutorialGame != null)
				{
					tutorialGame.SetStopMoveCollider(false);
				}
			}
			this.CancleLogPressProc();
			if (this.skillControl.tooltip.IsShow)
			{
				this.skillControl.tooltip.Hide();
			}
			Unit unit = this.FindTarget(null);
			playerUnit.selectTarget = ((!(unit != null)) ? -1 : unit.EntityID);
			if (unit != null)
			{
				playerUnit.selectTarget = playerUnit.selectTarget;
			}
			this.skillControl.DraggedSkill(this, unit, true);
		}
		else
		{
			this.skillControl.DraggedSkill(this, null, false);
			playerUnit.selectTarget = -1;
		}
	}

	/// <summary>
	/// Runs on press-down. The checks run in order: dead player or running cooldown, no charges
	/// left, silenced. Each failure sets useSkill false; only cooldown and empty charges show an
	/// alert.
	/// </summary>
	public void PressedSkill()
	{
		this.startDragPix = TouchHelper.GetPosition();
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		Unit playerUnit2 = UnitManager.GetPlayerUnit(playerUnit.EntityID, false);
		int selectTarget = playerUnit.selectTarget;
		this.targetBeforeAim = selectTarget;
		if (playerUnit2 == null || playerUnit2.IsDeath || this.cooltimeEnumerator != null)
		{
			if (this.cooltimeEnumerator != null)
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
			}
			this.useSkill = false;
		}
		else if (this.IsChargeActiveSkill && this.chargeActiveSkill != null && this.chargeActiveSkill.ActiveSkillCount <= 0)
		{
			MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
			this.useSkill = false;
		}
		else if (!this.IsCanUse())
		{
			this.useSkill = false;
		}
		else
		{
			this.useSkill = true;
			// While status 3 is present this alerts and stops before aiming starts; useSkill stays
			// true, and DroppedSkill repeats the same check.
			if (playerUnit2.statusList.Contains(3))
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
				return;
			}
			Vector3 vector;
			this.IsRegenArea(out vector);
			this.touchPosition = vector;
			// CancelSkill clears targetBeforeAim through EndAim, so it is set again on the next
			// line to keep the target saved at press time.
			this.CancelSkill();
			this.targetBeforeAim = selectTarget;
			this.skillControl.PressedSkill();
			SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
			if (singleModeGame != null && singleModeGame.minimapHandler != null && singleModeGame.minimapHandler.isSendingPing)
			{
				singleModeGame.minimapHandler.SetTouchTrace();
			}
			this.SetSkillRange();
		}
	}

	/// <summary>
	/// Resolves the cast when the touch is released. A drag ending over "TouchArea" aims at the
	/// touched unit or ground point; a tap released on this button picks a target by itself. Any
	/// other release, or a failed lookup, keeps notFoundSkillTarget true and shows the "no target"
	/// alert.
	/// </summary>
	public void DroppedSkill()
	{
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		Unit playerUnit2 = UnitManager.GetPlayerUnit(playerUnit.EntityID, false);
		if (playerUnit2 == null || playerUnit2.IsDeath || !this.useSkill)
		{
			this.CancelSkill();
		}
		else if (playerUnit2.statusList.Contains(3))
		{
			MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
			this.CancelSkill();
		}
		else
		{
			int num = -1;
			Vector3 position = Vector3.zero;
			Vector3 vector;
			Vector3 vector2;
			this.IsRegenArea(out vector, out vector2);
			this.touchPosition = vector;
			this.notFoundSkillTarget = true;
			bool flag = false;
			if (this.isDragStarted && UICamera.currentTouch.current.name.Equals("TouchArea", StringComparison.Ordinal))
			{
				SkillProperty skillProperty = this.property.property;
				// For unit-target skills, the unit under the finger is used; with nothing there,
				// only CAST_TARGET_TYPE 0 may still cast without a target.
				if (!skillProperty.IsRequirePositionTarget())
				{
					Unit unit = this.FindTarget(null);
					if (unit != null)
					{
						// A unit whose type matches skillControl.IgnoreTargetType ends the drop at
						// this point, before any cast.
						if (this.skillControl.IgnoreTargetType == unit.UnitType)
						{
							return;
						}
						this.notFoundSkillTarget = false;
						playerUnit.selectTarget = unit.EntityID;
						num = unit.EntityID;
					}
					else if ((int)skillProperty.CAST_TARGET_TYPE == 0)
					{
						this.notFoundSkillTarget = false;
					}
				}
				else
				{
					this.notFoundSkillTarget = false;
					int num2 = (int)skillProperty.CAST_TARGET_TYPE;
					// Position skills of type 5 use the snapped touch point, type 9 uses the unit
					// vector from the player to the raw camera ground point, and any other type
					// keeps Vector3.zero.
					if (num2 != 5)
					{
						if (num2 == 9)
						{
							position = Vector3.Normalize(vector2 - playerUnit.position);
						}
					}
					else
					{
						position = this.touchPosition;
					}
				}
			}
			else if (!this.isDragStarted && UICamera.currentTouch.current == base.gameObject)
			{
				SkillProperty skillProperty2 = this.property.property;
				if (!skillProperty2.IsRequirePositionTarget())
				{
					// On a tap, type 0 and type 10 cast without a target. Type 1 keeps the current
					// target, or else searches SKILL_RANGE and then the config's
					// PlayerSkillDistance around the player. Any other type fails.
					int num3 = (int)skillProperty2.CAST_TARGET_TYPE;
					if (num3 != 0)
					{
						if (num3 != 1)
						{
							if (num3 == 10)
							{
								this.notFoundSkillTarget = false;
							}
						}
						else if (playerUnit.selectTarget == -1)
						{
							Unit unit2 = this.FindTarget(UnitManager.GetPlayerUnit(true).position, (float)this.skillProp.SKILL_RANGE, playerUnit);
							if (unit2 == null && MainSystem.config.Ai.PlayerSkillDistance > 0f)
							{
								unit2 = this.FindTarget(UnitManager.GetPlayerUnit(true).position, MainSystem.config.Ai.PlayerSkillDistance, playerUnit);
							}
							if (unit2 != null)
							{
								if (this.skillControl.IgnoreTargetType == unit2.UnitType)
								{
									return;
								}
								this.notFoundSkillTarget = false;
								playerUnit.selectTarget = unit2.EntityID;
								num = unit2.EntityID;
							}
						}
						else
						{
							num = playerUnit.selectTarget;
							this.notFoundSkillTarget = false;
						}
					}
					else
					{
						this.notFoundSkillTarget = false;
					}
				}
				else
				{
					this.notFoundSkillTarget = false;
					// Tapped position skills use the player's own position for type 5 and its
					// facing for type 9; flag tells UseSkill the cast came from a tap.
					int num4 = (int)skillProperty2.CAST_TARGET_TYPE;
					if (num4 != 5)
					{
						if (num4 == 9)
						{
							position = playerUnit.transform.forward;
						}
					}
					else
					{
						position = playerUnit.position;
					}
					flag = true;
				}
				if (!this.notFoundSkillTarget)
				{
					Unit unit3 = UnitManager.GetUnit(num);
					if (unit3 != null && unit3.UnitType == this.skillControl.IgnoreTargetType)
					{
						return;
					}
					if (this.clickEffectEnumerator != null)
					{
						MainSystem.KillSystemCoroutine(this.clickEffectEnumerator);
						this.clickEffectEnumerator = null;
					}
					// The click effect plays only for taps that found what they need, and any
					// effect already playing is replaced.
					this.clickEffectEnumerator = GraphicsUtil.EffectUtil.PlayByActive(this.ClickEffect);
				}
			}
			if (!this.notFoundSkillTarget)
			{
				if (!this.property.property.IsRequirePositionTarget())
				{
					// A cast with id -1 still goes ahead; if the player's current target fails
					// this skill's filters, the "cannot use" alert is only shown next to it.
					if (num == -1)
					{
						if (playerUnit.selectTarget != -1)
						{
							Unit unit4 = UnitManager.GetUnit(playerUnit.selectTarget);
							if (unit4 != null && !this.IsTargetValid(unit4))
							{
								MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
							}
						}
						UnitManager.UseSkill(this.property.SkillId, -1);
					}
					else
					{
						UnitManager.UseSkill(this.property.SkillId, num);
					}
				}
				else
				{
					UnitManager.UseSkill(this.property.SkillId, position, flag);
				}
				if (this.skillControl.IsSkillUseCheck)
				{
					PlayMakerFSM.BroadcastEvent("UseSkill");
					this.skillControl.IsSkillUseCheck = false;
				}
				// Marks the cast so the next DoStartCoolTime spends a charge.
				this.isUse = true;
			}
			else
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_21"), false, true, 1f, NoticePosition.Bottom);
			}
			if (this.skillControl.tooltip.IsShow)
			{
				this.skillControl.tooltip.Hide();
			}
			this.CancelSkill();
			// In the tutorial, movement stays blocked after a cast until the UseDragCard mission
			// is complete.
			if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
			{
				return;
			}
			TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
			if (tutorialGame != null)
			{
				if (tutorialGame.IsCompleteMission(TutorialMissionCheck.MissionType.UseDragCard))
				{
					tutorialGame.SetStopMoveCollider(false);
				}
				else
				{
					tutorialGame.SetStopMoveCollider(true);
				}
			}
		}
	}

	/// <summary>
	/// Casts without touch input, using the same target rules as a tap, and needs useSkill to be
	/// true. Type 1 searches SkillSightDistance when nothing is selected; with a target already
	/// selected it casts with id -1. Types other than 0 and 1 fail.
	/// </summary>
	public void ForceUseSkill()
	{
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		Unit playerUnit2 = UnitManager.GetPlayerUnit(playerUnit.EntityID, false);
		if (playerUnit2 == null || playerUnit2.IsDeath || !this.useSkill)
		{
			return;
		}
		if (playerUnit2.statusList.Contains(3))
		{
			MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_20"), false, true, 1f, NoticePosition.Bottom);
		}
		else
		{
			int num = -1;
			Vector3 position = Vector3.zero;
			Vector3 vector;
			this.IsRegenArea(out vector);
			this.touchPosition = vector;
			this.notFoundSkillTarget = true;
			SkillProperty skillProperty = this.property.property;
			if (!skillProperty.IsRequirePositionTarget())
			{
				int num2 = (int)skillProperty.CAST_TARGET_TYPE;
				if (num2 != 0)
				{
					if (num2 != 1)
					{
						this.notFoundSkillTarget = true;
					}
					else if (playerUnit.selectTarget == -1)
					{
						Unit unit = this.FindTarget(UnitManager.GetPlayerUnit(true).position, this.SkillSightDistance, playerUnit);
						if (unit != null)
						{
							this.notFoundSkillTarget = false;
							num = unit.EntityID;
						}
					}
					else
					{
						this.notFoundSkillTarget = false;
					}
				}
				else
				{
					this.notFoundSkillTarget = false;
				}
			}
			else
			{
				this.notFoundSkillTarget = false;
				// Position skills use the player's position for type 5 or its facing for type 9,
				// and are always flagged as a tap cast.
				int num3 = (int)skillProperty.CAST_TARGET_TYPE;
				if (num3 != 5)
				{
					if (num3 == 9)
					{
						position = playerUnit.transform.forward;
					}
				}
				else
				{
					position = playerUnit.position;
				}
			}
			if (!this.notFoundSkillTarget)
			{
				// Skills that require a position cast at the computed position or direction.
				// Every other skill goes through the unit-id path.
				if (!this.property.property.IsRequirePositionTarget())
				{
					if (num == -1)
					{
						UnitManager.UseSkill(this.property.SkillId, -1);
					}
					else
					{
						UnitManager.UseSkill(this.property.SkillId, num);
					}
				}
				else
				{
					UnitManager.UseSkill(this.property.SkillId, position, true);
				}
				if (this.skillControl.IsSkillUseCheck)
				{
					PlayMakerFSM.BroadcastEvent("UseSkill");
					this.skillControl.IsSkillUseCheck = false;
				}
			}
			else
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.AddMessage(StringTable.Get("INGAME_MSG_21"), false, true, 1f, NoticePosition.Bottom);
			}
			this.skillControl.tooltip.Hide();
			this.CancelSkill();
		}
	}

	/// <summary>
	/// Shared skill panel that provides the tooltip, the ignored target type and the use-check
	/// flag.
	/// </summary>
	public SkillControlSystem skillControl;

	public UISprite remainTimeMaskSprite;

	public UILabel remainTimeLabel;

	public UISprite m_CoolTimeMaskSprite;

	public UILabel coolTimeLabel;

	public UISprite onIconSprite;

	public UISprite offIconSprite;

	public UISprite defaultIconSprite;

	/// <summary>
	/// One icon per silence kind, indexed by UpdateCanUse's silenceType; any active one makes
	/// IsCanUse false.
	/// </summary>
	public GameObject[] silenceIcon;

	public GameObject onEffect;

	public GameObject onIcon;

	public GameObject offIcon;

	public GameObject coolTimeCount;

	public GameObject ClickEffect;

	public ChargeActiveSkill chargeActiveSkill;

	/// <summary>
	/// Snapped ground point from the latest IsRegenArea call; type 5 drags cast here.
	/// </summary>
	private Vector3 touchPosition = Vector3.zero;

	/// <summary>
	/// Screen position where the current press began; OnDrag measures drag distance from it.
	/// </summary>
	private Vector2 startDragPix;

	private TordeVia.SWCoroutine remainTimeEnumerator;

	/// <summary>
	/// Non-null exactly while a cooldown routine runs; press, drag and IsReady treat that as "not
	/// ready".
	/// </summary>
	private TordeVia.SWCoroutine cooltimeEnumerator;

	private TordeVia.SWCoroutine chargeActiveEnumer;

	private TordeVia.SWCoroutine pressEnumerator;

	private TordeVia.SWCoroutine clickEffectEnumerator;

	/// <summary>
	/// Set once a drag has started aiming, and cleared by CancelSkill; DroppedSkill uses it to tell
	/// a drag from a tap.
	/// </summary>
	private bool isDragStarted;

	/// <summary>
	/// Decided on press and read by drag, drop and ForceUseSkill; false blocks the rest of the
	/// gesture.
	/// </summary>
	private bool useSkill = true;

	private bool isUse;

	private GameSkillProperty property;

	private SkillProperty skillProp;

	/// <summary>
	/// Starts true on every drop and is cleared once a usable target or position is found;
	/// DoStartCoolTime reads it for the tutorial mission count.
	/// </summary>
	private bool notFoundSkillTarget = true;

	/// <summary>
	/// Search radius for ForceUseSkill, computed in UpdateUI.
	/// </summary>
	private float SkillSightDistance;

	private float additionalCooltime;

	/// <summary>
	/// Target selected before aiming began, or -1; EndAim restores it.
	/// </summary>
	private int targetBeforeAim = -1;

	/// <summary>
	/// Skill id set by UpdateUI on first bind, and on later binds when setInfoId is true.
	/// </summary>
	private int cachedSkillInfoId = -1;
}
