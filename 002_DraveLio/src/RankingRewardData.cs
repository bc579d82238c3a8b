/// <summary>
/// One ranking reward row, keyed by REWARD_ID, that stores three reward slots as parallel type,
/// value and count arrays. The named properties are views into those arrays, with slot 2 holding a
/// reward pack. Slot types default to 2, 14 and 7.
/// </summary>
public class RankingRewardData : IProperty<int>
{
	public int REWARD_ID;

	public int RANK_TYPE;

	public int RANK;

	public int ITEM_TYPE_1
	{
		get
		{
			return ITEM_TYPE_LIST[0];
		}
		set
		{
			ITEM_TYPE_LIST[0] = value;
		}
	}

	public int ITEM_TYPE_2
	{
		get
		{
			return ITEM_TYPE_LIST[1];
		}
		set
		{
			ITEM_TYPE_LIST[1] = value;
		}
	}

	public int ITEM_TYPE_3
	{
		get
		{
			return ITEM_TYPE_LIST[2];
		}
		set
		{
			ITEM_TYPE_LIST[2] = value;
		}
	}

	public int ITEM_VALUE_1
	{
		get
		{
			return ITEM_VALUE_LIST[0];
		}
		set
		{
			ITEM_VALUE_LIST[0] = value;
		}
	}

	public int ITEM_VALUE_2
	{
		get
		{
			return ITEM_VALUE_LIST[1];
		}
		set
		{
			ITEM_VALUE_LIST[1] = value;
		}
	}

	public int REWARD_PACK_ID
	{
		get
		{
			return ITEM_VALUE_LIST[2];
		}
		set
		{
			ITEM_VALUE_LIST[2] = value;
		}
	}

	public int ITEM_COUNT_1
	{
		get
		{
			return ITEM_COUNT_LIST[0];
		}
		set
		{
			ITEM_COUNT_LIST[0] = value;
		}
	}

	public int ITEM_COUNT_2
	{
		get
		{
			return ITEM_COUNT_LIST[1];
		}
		set
		{
			ITEM_COUNT_LIST[1] = value;
		}
	}

	public int PACK_COUNT
	{
		get
		{
			return ITEM_COUNT_LIST[2];
		}
		set
		{
			ITEM_COUNT_LIST[2] = value;
		}
	}

	public int[] ITEM_COUNT_LIST = new int[3];

	public int[] ITEM_VALUE_LIST = new int[3];

	public int[] ITEM_TYPE_LIST = new int[3] { 2, 14, 7 };

	public int GetKey()
	{
		return REWARD_ID;
	}

	/// <summary>
	/// Returns null for an index past either array and an empty string for a type with no icon.
	/// </summary>
	public string GetRewardIconName(int index)
	{
		if (index >= ITEM_TYPE_LIST.Length)
		{
			return null;
		}
		if (index >= ITEM_VALUE_LIST.Length)
		{
			return null;
		}
		return GetRewardIcon(ITEM_TYPE_LIST[index], ITEM_VALUE_LIST[index]);
	}

	/// <summary>
	/// Picks the sprite name from the type alone.
	/// </summary>
	public string GetRewardIcon(int type, int id)
	{
		return type switch
		{
			1 => "Price_Type_1", 
			2 => "Price_Type_2", 
			14 => "Price_Type_4", 
			3 => "Category_2_EXP", 
			10 => "Category_2_Select", 
			7 => "Category_2_Leader", 
			11 => "Ticket_Icon", 
			26 => "fuel_Icon", 
			_ => string.Empty, 
		};
	}
}
