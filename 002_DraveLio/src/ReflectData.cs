/// <summary>
/// Data for one reflect; every id field starts at -1 and the hit count at 0.
/// </summary>
public class ReflectData
{
	public int remain_hit_count;

	public int attacker_id = -1;

	public int reflector_id = -1;

	public int victim_id = -1;

	public int projectile_skill_instance_id = -1;

	public int reflect_skill_instance_id = -1;
}
