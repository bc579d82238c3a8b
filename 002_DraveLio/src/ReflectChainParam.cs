using UnityEngine;

/// <summary>
/// A projectile chain that counts as valid while its caster has a reflect for the origin skill
/// instance.
/// </summary>
public class ReflectChainParam : ProjectileChainParam
{
	private bool isValid;

	public ReflectChainParam(ProjectileChainType chainType, int chainCasterEntityID, int originSkillInstanceID, int targetEntityID, Transform beforeTargetTransform)
		: base(chainType, chainCasterEntityID, originSkillInstanceID, targetEntityID, beforeTargetTransform)
	{
		isValid = false;
	}

	public override bool IsValid()
	{
		// Once true, the result is cached and not checked again; a missing caster leaves it false,
		// so it is retried on the next call.
		if (!isValid)
		{
			Unit unit = UnitManager.GetUnit(chainCasterEntityID);
			if (unit != null)
			{
				isValid = unit.HasReflect(originSkillInstanceID);
			}
		}
		return isValid;
	}
}
