/// <summary>
/// Record of text, title, attachment and notice-time fields, keyed by INDEX converted to int.
/// </summary>
public class PushProperty : IProperty<int> {
	public NmIntImpl INDEX;
	public string TEXTID;
	public NmByteImpl CHECKUSE;
	public NmInt64Impl NOTICE_TIME;
	public string TITLEID;
	public string ATTACHMENT;

	public int GetKey() {
		return (int)INDEX;
	}
}
