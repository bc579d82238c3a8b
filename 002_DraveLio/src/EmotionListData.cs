/// <summary>
/// Emote table row keyed by EMO_ID, giving a display type and a resource name.
/// </summary>
public class EmotionListData : IProperty<int>
{
	public int TYPE;

	public int EMO_ID;

	public int SERVER_EMO_ID;

	public string RES_NAME = string.Empty;

	public int GetKey()
	{
		return EMO_ID;
	}
}
