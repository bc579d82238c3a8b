namespace HutongGames.PlayMaker.Actions
{
	public enum AiPlayType
	{
		PvEStage = 1,
	}

	public enum CardFaction
	{
		Friendly = 0,
		AllyPlayer = 1,
	}

	/// <summary>
	/// Compared with a card property's TYPE.
	/// </summary>
	public enum CardType
	{
		Hero = 1,
	}

	/// <summary>
	/// Update kinds the client sends through GameBridge.UpdateEntity beside EntityUpdateStateType.
	/// </summary>
	public enum PacketType
	{
		PT_Entity_PropertyNotify = 101,
	}

	public enum SessionState
	{
		ConnectedToGameServer = 1,
	}

	public enum TutorialStepID
	{
		Loading = 1,
	}

	/// <summary>
	/// The world argument of the PvE spawns: PvE battles run in world 0 (Game_PVEMode.LoadPVELevel).
	/// </summary>
	public enum UnitKind
	{
		Hero = 0,
	}
}
