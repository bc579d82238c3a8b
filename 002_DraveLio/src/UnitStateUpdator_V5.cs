using System;

/// <summary>
/// Adds the avoidance reservation and passes every other type to V4.
/// </summary>
public class UnitStateUpdator_V5 : UnitStateUpdator_V4
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			if (updatState == (int)EntityUpdateStateType.Update_Avoidance_2U)
			{
				// Payload: the entity id and how many avoidances it has reserved. With none left
				// the move skill gauge shows as unusable.
				int ownerEntityId = BitConverter.ToInt32(buf, 0);
				int reservationCount = BitConverter.ToInt32(buf, 4);
				Unit unit = UnitManager.GetUnit(ownerEntityId);
				if (unit != null && unit.HUD != null && unit.HUD.abilityStamina != null)
				{
					unit.HUD.abilityStamina.updateCanUse(reservationCount > 0);
				}
			}
			else
			{
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
			}
		}
	}
}
