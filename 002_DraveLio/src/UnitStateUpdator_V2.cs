/*
 * Handles push updates by building a PushParameter and driving the pushed unit's hit state, and
 * passes other state types to the V1 updater. A unit already in HitState is given the new
 * parameter instead of restarting the hit action.
 */
using UnityEngine;

public class UnitStateUpdator_V2 : UnitStateUpdator_V1
{
  public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
  {
    SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
    if ((UnityEngine.Object) ui == (UnityEngine.Object) null || ui.isGameOver)
      return;
    if (updatState == (int)EntityUpdateStateType.Update_Push_1U_2F_1U)
    {
      // Payload layout: target id int at 0, force at 4, a navigation-space direction in the floats
      // at 8 to 16, duration at 20 and a property group id at 24.
      int targetId = System.BitConverter.ToInt32(buf, 0);
      float force = System.BitConverter.ToSingle(buf, 4);
      float num1 = System.BitConverter.ToSingle(buf, 8);
      float num2 = System.BitConverter.ToSingle(buf, 12);
      float z = System.BitConverter.ToSingle(buf, 16);
      float duration = System.BitConverter.ToSingle(buf, 20);
      int propertyGroupId = System.BitConverter.ToInt32(buf, 24);
      Vector3 direction = Vector3Extension.FromNav(num1, num2, z);
      Unit unit1 = UnitManager.GetUnit(targetId);
      Unit unit2 = UnitManager.GetUnit(entityId);
      // The pushed unit (entityId) and the target must both exist, or the update is dropped.
      if ((UnityEngine.Object) unit2 != (UnityEngine.Object) null && (UnityEngine.Object) unit1 != (UnityEngine.Object) null)
      {
        AnimationCurve speedRatio = (AnimationCurve) null;
        SingleModeGame ui1 = MainSystem.ui.Get<SingleModeGame>();
        if (speedRatio == null)
          speedRatio = ui1.GetCommonCurveByAbilityGroupID(propertyGroupId);
        if (speedRatio == null)
          speedRatio = ui1.GetCommonCurveByAbilityID(propertyGroupId / 100);
        PushParameter parameter = new PushParameter(targetId, force, duration, direction, speedRatio, true);
        if (!(unit2.actor.curFSM is HitState))
          unit2.PlayAction(Parameter.hit, 0, (IFSMParameter) parameter);
        else
          (unit2.actor.curFSM as HitState).SetParameter((IFSMParameter) parameter);
      }
    }
    else
      base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
  }
}
