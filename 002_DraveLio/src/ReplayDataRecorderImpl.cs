/*
 * Base class for replay recorders. It owns one PacketCapture that Record_Start and Record_End
 * switch on and off. It declares one record method per packet type, and each method takes its
 * values as positional boxed arguments that subclasses unpack and write in order.
 */
using Nettention.Proud;

public abstract class ReplayDataRecorderImpl
{
	protected readonly PacketCapture packetCapture = new PacketCapture();

	public void Record_Start()
	{
		packetCapture.StartCapture();
	}

	public void Record_End()
	{
		packetCapture.StopCapture();
	}

	public abstract bool Record_LoadLevel(params object[] datas);
	public abstract bool Record_DemoStartGame(params object[] datas);

	public abstract bool Record_AiCreateEntity(params object[] datas);
	public abstract bool Record_AiUpdateEntity(params object[] datas);
	public abstract bool Record_AiDestroyEntity(params object[] datas);
	public abstract bool Record_LevelResourceData(params object[] datas);
	public abstract bool Record_PingAlarm(params object[] datas);
    public abstract bool Record_EmotionAlarm(params object[] datas);

    public abstract bool Record_UserInfo_byClient(params object[] datas);
	public abstract bool Record_GameOver_byClient(params object[] datas);
}
