/*
 * Records a block pair through Projectile.InsertBlockData during a running single-player game and
 * passes every other update to UnitStateUpdator_V2.
 */
using System;

public class UnitStateUpdator_V3 : UnitStateUpdator_V2
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			if (updatState == (int)EntityUpdateStateType.Update_BlockSkill_3U)
			{
				// Of three ints, the first is discarded; then come the source and target.
				BitConverter.ToInt32(buf, 0);
				int sourceId = BitConverter.ToInt32(buf, 4);
				int targetId = BitConverter.ToInt32(buf, 8);
				Projectile.InsertBlockData(sourceId, targetId);
			}
			else
			{
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
			}
		}
	}
}
