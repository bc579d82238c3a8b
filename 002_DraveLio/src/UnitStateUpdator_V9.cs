using System;

/// <summary>
/// Adds triggered ability cooldowns and entity removal, and passes every other type to V8.
/// </summary>
public class UnitStateUpdator_V9 : UnitStateUpdator_V8
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			switch ((EntityUpdateStateType)updatState)
			{
			case EntityUpdateStateType.Update_TriggeredAbilityCooltime_3U1F:
			{
				// Payload: skill id, ability group id and trigger count (three ints), then the
				// cooldown. The skill's cooldown starts over; like other cooldowns it is shown
				// only for the local player, in replays and to observers.
				int skillId = BitConverter.ToInt32(buf, 0);
				float coolTime = BitConverter.ToSingle(buf, 12);
				if (UnitManager.playerEntityID != entityId && !(singleModeGame is Replay) && !MainSystem.IsObserver)
				{
					break;
				}
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit != null && unit.skillInfos.ContainsKey(skillId) && singleModeGame.GetSkillControlSystem(entityId) != null)
				{
					singleModeGame.GetSkillControlSystem(entityId).StartCoolTime(unit.skillInfos[skillId], coolTime);
				}
				break;
			}
			case EntityUpdateStateType.Update_DestroyEntity:
			{
				// Removed without the death sequence a kill plays.
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit != null)
				{
					unit.ForcedDestory();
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
