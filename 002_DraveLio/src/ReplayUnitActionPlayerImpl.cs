/*
 * Abstract base for replay readers. Init stores the shared loader and packet buffer and always
 * returns true. Subclasses supply one Parse method per packet type, each given the packet's
 * occurrence time, plus client-side variants for user info and game over.
 */
using UnityEngine;
using Nettention.Proud;

public abstract class ReplayUnitActionPlayerImpl
{
	protected ReplayDataLoader loader;
	protected IngamePacketData packetData;
    /// <summary>
    /// Left for subclasses to set; nothing here writes it.
    /// </summary>
    protected bool loadedLevelResPacket = false;

    public bool Init(ReplayDataLoader _loader, IngamePacketData _packetData)
	{
		loader = _loader;
		packetData = _packetData;

		return true;
	}

	public abstract bool Parse_UserInfo(int occurTime);
	public abstract bool Parse_LoadLevel(int occurTime);
	public abstract bool Parse_DemoStartGame(int occurTime);
	public abstract bool Parse_AiCreateEntity(int occurTime);
	public abstract bool Parse_AiUpdateEntity(int occurTime);
	public abstract bool Parse_AiDestroyEntity(int occurTime);
	public abstract bool Parse_LevelResourceData(int occurTime);
	public abstract bool Parse_GameOver(int occurTime);
	public abstract bool Parse_PingAlarm(int occurTime);
    public abstract bool Parse_EmotionAlarm(int occurTime);

	public abstract bool Parse_UserInfo_byClient(int occurTime);
	public abstract bool Parse_GameOver_byClient(int occurTime);

	protected abstract bool LoadUserInfo(int occurTime);
}
