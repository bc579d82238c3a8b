/*
 * Moves the owning unit relative to param.position over param.time. OnEnter records the start
 * position, applies ability-specific facing and loads a motion curve. OnUpdate then moves the unit
 * each tick, either along the curve or at constant speed, and can stop moving early on collision
 * or arrival. It returns true while the ability keeps running and false once the time is up or
 * StopMove was called. isCurDrag on the actor's parent is raised on enter and lowered on exit or
 * stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveAbility : DynamicAbility
{
	private List<int> collisionUnit = new List<int>();

	private AnimationCurve curve;

	private PullParameter param;

	private Vector3 startPos;

	private bool done;

	private bool exit;

	private float elapsedTime;

	private Quaternion lookAtOrg;

	private bool lookAtInterpolation;

	private float collisionCheckTime;

	private Vector3 cachedPosition;

	public MoveAbility(int targetID, int casterID, int abilityID, int abilityGroupID, PullParameter param)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
		this.param = param;
	}

	public void SetLookAt()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (!(unit == null))
		{
			lookAtOrg = unit.transform.rotation;
			lookAtInterpolation = true;
		}
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		collisionUnit.Clear();
		collisionCheckTime = 0f;
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null)
		{
			startPos = unit.position;
			// IDs 115 and 125 face param.lookAt at once. IDs 106 and 133 instead turn gradually
			// toward the selected target when their ability parameter is nonzero. ID 138 faces +x,
			// or -x for the Dark team.
			if (ID == 115 || ID == 125)
			{
				unit.LookAt(param.lookAt);
			}
			if (ID == 106)
			{
				AbilityProperty ability = GameBridge.GetAbility(GROUP_ID);
				if (ability != null && ability.ABIL_PARAM5.Value != 0f && UnitManager.GetUnit(unit.selectTarget) != null)
				{
					SetLookAt();
				}
			}
			if (ID == 133)
			{
				AbilityProperty ability2 = GameBridge.GetAbility(GROUP_ID);
				if (ability2 != null && ability2.ABIL_PARAM3.Value != 0f && UnitManager.GetUnit(unit.selectTarget) != null)
				{
					SetLookAt();
				}
			}
			if (ID == 138)
			{
				unit.LookAt(unit.position + ((unit.team != TeamType.Dark) ? Vector3.right : Vector3.left));
			}
			unit.actor.parent.isCurDrag = true;
		}
		// The curve lookup tries the ability group first and then the ability ID; with no curve,
		// OnUpdate uses constant speed.
		if (curve == null)
		{
			SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
			AnimationCurve animationCurve = singleModeGame.GetCommonCurveByAbilityGroupID(GROUP_ID);
			if (animationCurve == null)
			{
				animationCurve = singleModeGame.GetCommonCurveByAbilityID(ID);
			}
			if (animationCurve != null)
			{
				curve = animationCurve;
			}
		}
	}

	protected override void OnExit()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null)
		{
			unit.actor.parent.isCurDrag = false;
		}
		curve = null;
		lookAtInterpolation = false;
		base.OnExit();
	}

	protected override bool OnUpdate()
	{
		elapsedTime += TimerManager.deltaTime;
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null && !done)
		{
			Vector3 vector;
			if (lookAtInterpolation)
			{
				Unit unit2 = UnitManager.GetUnit(unit.selectTarget);
				if (unit2 != null)
				{
					// The turn fraction is min(elapsed, time) / time, so the rotation completes at
					// param.time.
					unit.transform.rotation = Quaternion.Slerp(lookAtOrg, Quaternion.LookRotation(unit2.transform.position - unit.transform.position, unit.transform.up), Math.Min(elapsedTime, param.time) / param.time);
				}
			}
			if (curve != null)
			{
				cachedPosition.x = param.position.x;
				cachedPosition.y = startPos.y;
				cachedPosition.z = param.position.z;
				Vector3 direction = cachedPosition - startPos;
				float magnitude = direction.magnitude;
				direction = Vector3Extension.NormalizeWithoutY(direction);
				// Distance from the start is |speed| * time * curve(t/time), capped at the
				// horizontal distance to the target. For example, speed 5, time 2 and a curve
				// value of 0.5 give 5 units, unless the target is closer.
				vector = startPos + direction * Mathf.Min(magnitude, Math.Abs(param.speed) * param.time * curve.Evaluate(elapsedTime / param.time));
			}
			else
			{
				cachedPosition.x = param.position.x;
				cachedPosition.y = unit.position.y;
				cachedPosition.z = param.position.z;
				Vector3 vector2 = cachedPosition - unit.position;
				// Each tick's step is min(remaining distance, |speed * dt|). A nonnegative speed
				// moves away from the target and a negative one moves toward it; for example,
				// speed -4 with dt 0.05 steps 0.2 closer.
				float num = Math.Min(Math.Abs(vector2.magnitude), Math.Abs(param.speed * TimerManager.deltaTime));
				vector = unit.position + vector2.normalized * num * ((!(param.speed < 0f)) ? (-1f) : 1f);
			}
			// With collision on, a false bitmap value at the next position ends the move. On a
			// true value, nearby units are polled only after more than 0.01 s has accumulated, and
			// any overlap ends the move; between polls the move proceeds.
			bool flag = !param.collision;
			if (ID == 115 || ID == 125)
			{
				flag = true;
			}
			else if (!flag && MainSystem.level.map.Bitmap.GetValue(vector))
			{
				collisionCheckTime += TimerManager.deltaTime;
				if (collisionCheckTime > 0.01f)
				{
					collisionCheckTime = 0f;
					collisionUnit.Clear();
					UnitManager.CustomOverlapSphere(unit.position, unit.property.UnitSize, collisionUnit);
					if (collisionUnit.Count <= 0)
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			if (flag)
			{
				unit.SetPosition(vector);
				unit.actor.parent.SetPositionByClient(vector);
			}
			else
			{
				done = true;
			}
			cachedPosition.x = param.position.x;
			cachedPosition.y = unit.position.y;
			cachedPosition.z = param.position.z;
			if (Vector3.Distance(unit.position, cachedPosition) < 0.1f)
			{
				done = true;
			}
		}
		else
		{
			done = true;
		}
		if (elapsedTime >= param.time)
		{
			exit = true;
		}
		if (exit)
		{
			return false;
		}
		return true;
	}

	public void StopMove()
	{
		done = true;
		exit = true;
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null)
		{
			unit.actor.parent.isCurDrag = false;
		}
	}
}
