/*
 * Ability that keeps an assigned shield unit on its owner: OnEnter clears the shield when the
 * owner exists, SetShield assigns it, and each OnUpdate moves the shield to the owner's position,
 * returning false once the owner unit is gone.
 */
using UnityEngine;

public class CreateShieldAbility : DynamicAbility
{
	public CreateShieldAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		if ( UnitManager.GetUnit (OwnerID) == null)
			return;

		shield = null;
	}
	protected override void OnExit()
	{
		base.OnExit();
	}
	protected override bool OnUpdate()
	{
		Unit target = UnitManager.GetUnit ( OwnerID );

		if ( target == null)
		{
			return false;
		}

		if (shield != null)
		{
			shield.SetPosition(target.position);
		}

		return true;
	}

	public void SetShield(Unit unit)
	{
		shield = unit;
	}

	public Unit GetShield()
	{
		return shield;
	}

	private Unit shield;
};
