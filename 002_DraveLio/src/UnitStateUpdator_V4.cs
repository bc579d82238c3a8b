using System;

/// <summary>
/// Adds the team kill and death points and passes every other type to V3.
/// </summary>
public class UnitStateUpdator_V4 : UnitStateUpdator_V3
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			if (updatState == (int)EntityUpdateStateType.Update_KillDeathPoint_4U)
			{
				// Payload: team id, group id (the player's slot in the team), kill point and death
				// point, four ints.
				TeamType team = (TeamType)BitConverter.ToInt32(buf, 0);
				int groupId = BitConverter.ToInt32(buf, 4);
				int killPoint = BitConverter.ToInt32(buf, 8);
				int deathPoint = BitConverter.ToInt32(buf, 12);
				foreach (PlayerData playerData in UnitManager.PlayerDatas)
				{
					if (playerData != null && playerData.team == team && playerData.slotIndex == groupId)
					{
						playerData.score.KillCount = killPoint;
						playerData.score.DeathCount = deathPoint;
					}
				}
			}
			else
			{
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
			}
		}
	}
}
