public class TipProperty : IProperty<int>
{
	public int TIP_GROUP_ID;	// 팁 그룹 ID
	public int TIP_ID;			// 팁 ID

	/// <summary>
	/// Keyed by group ID, so several tips in one group share a key.
	/// </summary>
	public int GetKey() { return TIP_GROUP_ID; }
}
