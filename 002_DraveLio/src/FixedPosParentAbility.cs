/*
 * Keeps a unit at a fixed horizontal distance and bearing from its parent unit, turning with the
 * parent's facing. OnEnter records the flat distance and the angle between the parent's forward
 * and the direction from the unit to the parent. Each OnUpdate rebuilds the position from the
 * parent's current position and forward. An update with a missing owner or parent returns false.
 */
using UnityEngine;

public class FixedPosParentAbility : DynamicAbility
{
	private Unit parentUnit;

	private float initDegree;

	private float radius;

	private float angle;

	private Vector3 initDir = Vector3.one;

	public FixedPosParentAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
		_ = UnitManager.GetUnit(base.OwnerID) == null;
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit == null)
		{
			return;
		}
		parentUnit = UnitManager.GetUnit(unit.parentEntityId);
		if (!(parentUnit == null))
		{
			Vector3 vector = parentUnit.position - unit.position;
			vector.y = 0f;
			radius = vector.magnitude;
			// Radians become degrees (57.29578 ≈ 180/π), and Dark-team parents add 180; e.g.
			// forward along +x and direction along +z give π/2, so 90 degrees.
			angle = GetAngle(parentUnit.forward, vector.normalized) * 57.29578f + ((parentUnit.team == TeamType.Dark) ? 180 : 0);
		}
	}

	public float GetAngle(Vector3 v1, Vector3 v2)
	{
		// Gives the signed difference of the two XZ headings in radians, without wrapping, so the
		// result lies between -2π and 2π.
		return Mathf.Atan2(v2.z, v2.x) - Mathf.Atan2(v1.z, v1.x);
	}

	protected override void OnExit()
	{
		_ = UnitManager.GetUnit(base.OwnerID) != null;
		base.OnExit();
	}

	protected override bool OnUpdate()
	{
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit == null)
		{
			return false;
		}
		if (parentUnit == null)
		{
			return false;
		}
		// Negating the angle maps atan2's counterclockwise XZ angle onto AngleAxis's
		// clockwise-from-above turn about up.
		Vector3 position = Quaternion.AngleAxis(angle * -1f, Vector3.up) * parentUnit.forward * radius;
		unit.SetPosition(parentUnit.position + position, true);
		return true;
	}
}
