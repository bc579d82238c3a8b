/// <summary>
/// Adds path recomputation, killing and stopping an entity, and passes every other type to V6.
/// These updates carry no payload.
/// </summary>
public class UnitStateUpdator_V8 : UnitStateUpdator_V6
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			switch ((EntityUpdateStateType)updatState)
			{
			case EntityUpdateStateType.Update_RecomputePath:
				// Only the local path finder of a network game keeps a path to recompute; it is
				// asked the same way the position update asks it.
				if (Util.IsNetworkGame() && Util.UseLocalPathFinding() && UnitManager.GetUnit(entityId) != null)
				{
					GameBridge.UpdateEntity(0, entityId, updatState, null);
				}
				break;
			case EntityUpdateStateType.Update_KillEntity:
			{
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit != null && !unit.IsDeath)
				{
					unit.ForcedDeath(false);
				}
				break;
			}
			case EntityUpdateStateType.Update_StopMove:
			{
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit != null)
				{
					unit.StopMove();
				}
				break;
			}
			default:
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
				break;
			}
		}
	}
}
