/// <summary>
/// 시대 효과 데이터
/// </summary>
public class EraSkillData : IProperty<int>
{
	public NmIntImpl ERA;
	public NmIntImpl SET_NUM;
	public NmIntImpl SKILL_ID;
	public NmIntImpl FACTION;

	/// <summary>
	/// Looked up from GameBridge on every access, not cached.
	/// </summary>
	public SkillProperty SKILL_PROPERTY
	{
		get
		{
			return GameBridge.GetSkillProperty((int)SKILL_ID);
		}
	}

	public string Title
	{
		get
		{
			return SkillDef.GetEraSkillTitle((int)ERA, (int)SET_NUM);
		}
	}

	/// <summary>
	/// Empty when the skill has no info entry; otherwise the set-count label built from
	/// ERA_SKILL_SET_NUM, a colon, and the era skill description.
	/// </summary>
	public string Explain
	{
		get
		{
			SkillInfoProperty skillInfo = GameBridge.GetSkillInfo((int)SKILL_ID);
			if (skillInfo == null)
			{
				return string.Empty;
			}
			string desc = SkillDef.GetEraSkillDesc((int)SKILL_ID, (int)ERA, skillInfo.ERA_SKILL, skillInfo.ERA_SKILL_F, 1, null);
			string setNum = string.Format(StringTable.Get("ERA_SKILL_SET_NUM"), SET_NUM);
			return string.Format("{0} : {1}", setNum, desc);
		}
	}

	/// <summary>
	/// Entries are keyed by era.
	/// </summary>
	public int GetKey()
	{
		return (int)ERA;
	}
}
