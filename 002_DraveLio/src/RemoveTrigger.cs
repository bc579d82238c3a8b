/*
 * Acts as a kill zone: any collider carrying a Unit that enters it is reported to GameBridge as a
 * fake entity and force-destroyed. It is then removed from UnitManager, hidden, and has its death
 * flags cleared. Its action is reset to wait and its effects stopped.
 */
using System.Collections.Generic;

using UnityEngine;

public class RemoveTrigger : TriggerEventBase
{
    protected override void OnColliderEnter(Collider other)
    {
        Unit unit = other.GetComponent<Unit>();

        if(null != unit)
        {
            // The entity is reported before the unit is removed from UnitManager and deactivated.
            GameBridge.UpdateEntity(0, unit.EntityID, LLAE_PROTODEF.LLAE_ENTITY_TYPE.EntityFake, null);

            unit.ForcedDestory(); //즉사
            UnitManager.Remove(unit.EntityID);
            unit.gameObject.SetActive(false);
            unit.Visible = false;
            unit.reserveDeath = false;
            unit.deathSequence = false;

            unit.PlayAction(Parameter.wait, 0, false);
            unit.actor.effectCtrl.StopAllEffect();
        }
    }

    protected override void OnColliderExit(Collider other)
    {
    }

    protected override void OnColliderStay(Collider other)
    {
    }
}
