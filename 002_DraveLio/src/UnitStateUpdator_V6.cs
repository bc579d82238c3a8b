using System;
using UnityEngine;

/// <summary>
/// Adds bound skills and orbiting and passes every other type to V5. Data versions 6 and 7 both
/// use this layout.
/// </summary>
public class UnitStateUpdator_V6 : UnitStateUpdator_V5
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			switch ((EntityUpdateStateType)updatState)
			{
			case EntityUpdateStateType.Update_BindSkill_1U_1F:
			{
				// Payload: skill id and its cooldown. Bound skills are shown only for the local
				// player, or for any leader in a replay or while observing.
				int skillId = BitConverter.ToInt32(buf, 0);
				float coolTime = BitConverter.ToSingle(buf, 4);
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit == null || !unit.skillInfos.ContainsKey(skillId) || unit.UnitType != GameEntityMajorType.Entity_Leader)
				{
					break;
				}
				if (unit.EntityID != UnitManager.playerEntityID && !(singleModeGame is Replay) && !MainSystem.IsObserver)
				{
					break;
				}
				SkillControlSystem skillControlSystem = singleModeGame.GetSkillControlSystem(unit.EntityID);
				GameSkillProperty gameSkillProperty = unit.skillInfos[skillId];
				if (skillControlSystem == null || gameSkillProperty == null)
				{
					break;
				}
				// Subtype 2 adds a skill icon with cooldown; subtypes 3, 11 and 12 become the
				// double-tap skill.
				if (gameSkillProperty.SubType == 2)
				{
					skillControlSystem.AddIcon(gameSkillProperty);
					skillControlSystem.StartCoolTime(gameSkillProperty, coolTime);
				}
				else if (gameSkillProperty.SubType == 3 || gameSkillProperty.SubType == 11 || gameSkillProperty.SubType == 12)
				{
					singleModeGame.DoubleTabSkillID = skillId;
				}
				break;
			}
			case EntityUpdateStateType.Update_Oribit_1U_4F:
			{
				// Payload: a running flag, the orbit centre (navigation coordinates) and the
				// angular speed. When the orbit ends the centre field carries the end position.
				bool running = BitConverter.ToInt32(buf, 0) != 0;
				Vector3 center = Vector3Extension.FromNav(BitConverter.ToSingle(buf, 4), BitConverter.ToSingle(buf, 8), BitConverter.ToSingle(buf, 12));
				float speed = BitConverter.ToSingle(buf, 16);
				Unit unit = UnitManager.GetUnit(entityId);
				OribitAbility orbit = unit != null && unit.abilityContainer.ContainsKey((int)AbilityType.Oribit)
					? unit.abilityContainer.Get((int)AbilityType.Oribit) as OribitAbility : null;
				if (orbit == null)
				{
					break;
				}
				if (running)
				{
					orbit.Start(center, speed);
				}
				else
				{
					orbit.Stop(center);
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
