/*
 * Makes a decoy unit look like its parent: on enter it builds the decoy's HUD from the parent's
 * team, type, mass and HP, and for the local team it plays effects, material and sound, which
 * OnExit turns off.
 */
using UnityEngine;
using TordeVia;

public class DecoyAbility : Ability
{
	public DecoyAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	protected override void OnEnter()
	{
		var target = UnitManager.GetUnit(OwnerID);
		if (target == null)
			return;

		// The parent may be a regular unit or a player unit.
		var parent = UnitManager.GetUnit(target.parentEntityId);
		if (parent == null)
			parent = UnitManager.GetPlayerUnit(target.parentEntityId, true);

		if (target == null || parent == null)
			return;

		target.InitHUD(parent.team, parent.UnitType, parent.property.Mass, parent.property.MaxHp, parent.property.MaxSecondHp, 0, (target.team == UnitManager.MyTeam));
		if (target.HUD != null)
			target.HUD.UpdateVisiblity(target, HUDItem.enumUpdateVisiblity.UV_Create, false);

		if (target.team == UnitManager.MyTeam)
		{
			OnEffect(true);
			OnMaterial(true);
			OnSound();
		}

		var battleUI = MainSystem.ui.Get<SingleModeGame>();
		if (battleUI != null)
			battleUI.minimapHandler.UpdateMinimapEntity(target);

		// A leader mark appears only in modes with leaders, when the parent is a leader and the
		// group ability's ABIL_PARAM1 is 0.
		if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == false && parent.UnitType == GameEntityMajorType.Entity_Leader)
		{
			var abilitiy = GameBridge.GetAbility(GROUP_ID);
            if (abilitiy != null && abilitiy.ABIL_PARAM1.Value == 0f)
				target.createLeaderMark();
		}
	}

	protected override void OnExit()
	{
		var target = UnitManager.GetUnit(OwnerID);
		if (target != null && target.team == UnitManager.MyTeam)
		{
			OnEffect(false);
			OnMaterial(false);
		}
	}
}
