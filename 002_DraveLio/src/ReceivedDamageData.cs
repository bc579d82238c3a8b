using UnityEngine;

/// <summary>
/// One damage event: its sequence number, the damage taken and the server's HP value. All three are
/// set only by the constructor.
/// </summary>
public struct ReceivedDamageData
{
	public int sequence { get; private set; }

	public float damage { get; private set; }

	public float serverHP { get; private set; }

	public ReceivedDamageData(int sequence, float damage, float serverHP)
	{
		this.sequence = sequence;
		this.damage = damage;
		this.serverHP = serverHP;
	}
}
