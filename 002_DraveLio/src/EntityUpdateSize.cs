/// <summary>
/// Gives the byte length of an entity update payload for each update state, indexed by state
/// number; state 54 is computed per world instead of read from the table.
/// </summary>
public static class EntityUpdateSize
{
	/// <summary>
	/// Built when the type first initializes, so MainSystem.config must be loaded by then; two
	/// entries scale with the AI slot count.
	/// </summary>
	public static int[] DataLength = new int[65]
	{
		24,
		16,
		4,
		12,
		12,
		12,
		4,
		8,
		16,
		4,
		16,
		MainSystem.config.Ai.SlotCount * 6,
		MainSystem.config.Ai.SlotCount * 6,
		8,
		12,
		20,
		20,
		40,
		32,
		8,
		8,
		4,
		24,
		16,
		12,
		20,
		28,
		4,
		4,
		16,
		20,
		12,
		4,
		4,
		8,
		8,
		12,
		16,
		8,
		4,
		20,
		20,
		0,
		0,
		0,
		16,
		24,
		0,
		65,
		16,
		8,
		16,
		20,
		4,
		4,
		12,
		8,
		0,
		0,
		8,
		40,
		8,
		8,
		32,
		24
	};

	/// <summary>
	/// A state outside 0..64 throws IndexOutOfRangeException.
	/// </summary>
	public static int GetDataLength(int worldId, int UpdateState)
	{
		if (UpdateState == 54)
		{
			return GameBridge.GetSizeOfUpdateEntityMergePacket(worldId);
		}
		return DataLength[UpdateState];
	}
}
