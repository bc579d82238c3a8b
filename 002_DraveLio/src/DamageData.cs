/*
 * Records one damage event: who dealt it, to whom, with which skill, the amounts, and the real
 * time it was created. Each instance takes a new damageID from a static counter that all instances
 * share.
 */
using UnityEngine;

public class DamageData
{
	private static int accumulatedIDs = 0;

	public int instanceID { get; private set; }
	public int damageID { get; private set; }
	public int attackID { get; private set; }
	public int targetID { get; private set; }
	public int skillID { get; private set; }

	public float damage { get; private set; }
	public float secondHpDamage { get; private set; }
	public bool needCalcSecondHP { get; private set; }
	public int index { get; private set; }
	public float time { get; private set; }

	public DamageData(int instance, int attack, int target, int skill, float damage, float secondHpDamage, bool needCalcSecondHP, int index)
	{
		instanceID = instance;
		damageID = GetDamageProcessInstanceID();
		attackID = attack;
		targetID = target;
		skillID = skill;

		this.damage = damage;
		this.secondHpDamage = secondHpDamage;
		this.needCalcSecondHP = needCalcSecondHP;
		this.index = index;
		// Uses realtimeSinceStartup, so the timestamp is not affected by game time scale.
		this.time = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Pre-increments the shared counter. When the counter reaches int.MaxValue, that value is
	/// returned once and the counter drops to 0, so the next ID is 1 again.
	/// </summary>
	public static int GetDamageProcessInstanceID()
	{
		int id = ++accumulatedIDs;
		if (accumulatedIDs == int.MaxValue)
		{
			accumulatedIDs = 0;
		}
		return id;
	}
}
