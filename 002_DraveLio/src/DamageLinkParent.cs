/*
 * An ability that, while active, can redirect damage aimed at its owner to the owner's parent
 * entity. OnEnter reads the link flag from the ability table and OnExit clears it. The static
 * Process maps a unit ID to the ID that should take the damage.
 */
using UnityEngine;

public class DamageLinkParent : Ability
{
	bool isTargetLink = false;
	public DamageLinkParent(int targetID, int casterID, int abilityID, int abilityGroupID)
	    : base(targetID, casterID, abilityID, abilityGroupID)
	{}

	protected override void OnEnter()
	{
		base.OnEnter();

		Unit unit = UnitManager.GetUnit(OwnerID);
		if(unit != null)
		{
			AbilityProperty ability = GameBridge.GetAbility(GROUP_ID);
			if(ability != null)
			{
				// The link is on only when ABIL_PARAM3 converts to exactly 1.
				isTargetLink = (float)(TORRALOR.NmValue<float, float>)ability.ABIL_PARAM3 == 1f;
			}
		}
	}

	protected override void OnExit()
	{
		isTargetLink = false;

		base.OnExit();
	}

	public static int Process(int id)
	{
		Unit unit = UnitManager.GetUnit(id);
		if(null != unit)
		{
			if(unit.abilityContainer.ContainsKey((int)AbilityType.DamageLinkParent))
			{
				DamageLinkParent parentAbilty = unit.abilityContainer[(int)AbilityType.DamageLinkParent] as DamageLinkParent;
				if(parentAbilty != null)
				{
					if(parentAbilty.isTargetLink)
					{
						return unit.parentEntityId;
					}
				}
			}
		}
		// Unknown units, units without this ability, and units whose flag is off keep their own
		// ID.
		return id;
	}
}
