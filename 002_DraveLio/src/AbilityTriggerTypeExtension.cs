/// <summary>
/// Sorts trigger types into two groups. Event types are death, creation, attack, skill, shield
/// destruction and death moment. Signal types are HP, second HP, liveness and score. Any other type
/// belongs to neither group.
/// </summary>
public static class AbilityTriggerTypeExtension
{
	public static bool IsEventType(this AbilityTriggerType type)
	{
		return type == AbilityTriggerType.EntityDie ||
			type == AbilityTriggerType.EntityCreate ||
			type == AbilityTriggerType.EntityAttacked ||
			type == AbilityTriggerType.EntitySkill ||
			type == AbilityTriggerType.EntityDestroyShield ||
			type == AbilityTriggerType.EntityDieMoment;
	}

	public static bool IsSignalType(this AbilityTriggerType type)
	{
		return type == AbilityTriggerType.EntityHP ||
			type == AbilityTriggerType.EntityLive ||
			type == AbilityTriggerType.Score ||
			type == AbilityTriggerType.EntitySecondHP;
	}
}
