namespace TrainingPvE
{
	/// <summary>
	/// A PvE stage's GAME_MODE, also sent with gamestartforpve.
	/// </summary>
	public enum BattleMode
	{
		PveMode_Training = 1,
		PveMode_Tactial = 2,
	}
}
