/*
 * Wraps a SkillProperty and exposes its raw fields as int or float getters. Each getter reads
 * through the stored property on every access.
 */
using System;

public class GameSkillProperty
{
	public SkillProperty property { get; private set; }

	public int Type { get { return (int)property.SKILL_TYPE; } }
	public int SubType { get { return (int)property.SKILL_SUBTYPE; } }
	public int SkillId { get { return (int)property.SKILL_ID; } }
	public float CoolTime { get { return (float)property.COOLTIME; } }
	/// <summary>
	/// Only the first ability id (ABIL_ID_1) is exposed.
	/// </summary>
	public int AbilityId { get { return property.ABIL_ID_1; } }
	public int MaximumChargeCount { get { return (int)property.MAXIMUM_CHARGE_COUNT; } }

	/// <summary>
	/// The wrapped property is fixed at construction, because its setter is private.
	/// </summary>
	public GameSkillProperty(SkillProperty _property)
	{
		property = _property;
	}
}
