/*
 * A skill table record for equipment that keeps three ability parameters in NmFloat wrappers
 * created by the constructor, and builds display strings from them and from the string table.
 */
using System;

/// <summary>
/// 장비 스킬 속성
/// </summary>
public class EquipSkillProperty : SkillProperty
{
	public string DESCRIPTION_STRING;

	[NonSerialized]
	public readonly NmFloat[] abilityParam;

	public float ABIL_ID_1_PARAM
	{
		get
		{
			return abilityParam[0].Value;
		}
		set
		{
			abilityParam[0].Value = value;
		}
	}

	public float ABIL_ID_2_PARAM
	{
		get
		{
			return abilityParam[1].Value;
		}
		set
		{
			abilityParam[1].Value = value;
		}
	}

	public float ABIL_ID_3_PARAM
	{
		get
		{
			return abilityParam[2].Value;
		}
		set
		{
			abilityParam[2].Value = value;
		}
	}

	public string GetDescString
	{
		get
		{
			return StringTable.Get(DESCRIPTION_STRING);
		}
	}

	public string Abil1ParamString
	{
		get
		{
			// Shows the first parameter as a percentage with a plus sign and two decimals; for
			// example, 0.125 becomes "+12.50%".
			return string.Format("+{0:F2}%", ABIL_ID_1_PARAM * 100f);
		}
	}

	public EquipSkillProperty()
	{
		abilityParam = new NmFloat[] { new NmFloat(0f), new NmFloat(0f), new NmFloat(0f) };
	}
}
