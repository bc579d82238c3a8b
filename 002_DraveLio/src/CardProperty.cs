public partial class CardProperty : IProperty<int>
{
	public NmIntImpl CARD_ID;
	public NmIntImpl FACTION;
	public NmIntImpl ERA;
	public NmIntImpl TYPE;
	public NmIntImpl GRADE;
	public NmIntImpl BOUND;
	public NmIntImpl P_LINK;
	public NmIntImpl COUNT_PRESET;
	public NmFloatImpl OFFSET;
	public NmIntImpl CREATE_EFFECT;
	public NmIntImpl UNIT_COST;
	public NmIntImpl DISABLE;
	public NmIntImpl LANDING_TYPE;
	public NmIntImpl RELOAD_TYPE;
	public NmFloatImpl UNIT_SIZE;
	public NmIntImpl GRID_WIDTH;
	public NmIntImpl GRID_HEIGHT;
	public NmIntImpl UNIT_COUNT;
	public NmIntImpl MINIMAP_TYPE;
	public NmIntImpl UNLOCK_TIER;
	public string TOOLTIP_TITLE;
	public string TOOLTIP_SUBSTANCE;
	public NmIntImpl HP_BAR;
	public NmIntImpl DONATION_STACK_VALUE;
	public NmIntImpl DONATION_REWARD;
	public NmIntImpl DIFFICULTY;
	public string PREVIEW;
	public NmIntImpl COLLISION;

	/// <summary>
	/// Holds three category slots whose elements start as null. CATEGORY_1 to CATEGORY_3 read and
	/// write indexes 0 to 2 of the same array.
	/// </summary>
	public NmIntImpl[] CATEGORY = new NmIntImpl[3];
	public NmIntImpl CATEGORY_1 { get { return CATEGORY[0]; } set { CATEGORY[0] = value; } }
	public NmIntImpl CATEGORY_2 { get { return CATEGORY[1]; } set { CATEGORY[1] = value; } }
	public NmIntImpl CATEGORY_3 { get { return CATEGORY[2]; } set { CATEGORY[2] = value; } }

	public bool IsLeader       { get { return TYPE == 1; } }
	public bool IsUniqueSquad  { get { return TYPE == 2; } }
	public bool IsUniqueSupport{ get { return TYPE == 4; } }
	/// <summary>
	/// True for TYPE 2 or TYPE 4.
	/// </summary>
	public bool IsUnique       { get { return IsUniqueSquad || IsUniqueSupport; } }
	public bool IsWildCard     { get { return TYPE == 100; } }
	public bool IsDisabled     { get { return DISABLE != 0; } }
	public bool IsCollision    { get { return COLLISION == 1; } }
	/// <summary>
	/// Needs GRADE 9 and also excludes wildcard cards (TYPE 100), whatever their grade.
	/// </summary>
	public bool IsFrame        { get { return GRADE == 9 && !IsWildCard; } }
	/// <summary>
	/// The maximum level comes from GRADE alone, looked up through GameBridge.
	/// </summary>
	public int MaxLevel        { get { return GameBridge.GetCardLevelMax( ( CardGradeEnum )GRADE.Value ); } }

	/// <summary>
	/// CARD_ID is the key this property is stored under as an IProperty&lt;int&gt;.
	/// </summary>
	public int GetKey() { return CARD_ID; }

	/// <summary>
	/// FACTION 3 on this card matches any target. Otherwise the factions must be equal. The
	/// target's own FACTION 3 is not checked, so a.IsFriendly(b) and b.IsFriendly(a) can differ.
	/// </summary>
	public bool IsFriendly( CardProperty _target )
	{
		return FACTION == 3 || FACTION.Value == _target.FACTION.Value;
	}

	/// <summary>
	/// BOUND 0 means the card needs no partner. Any other value must equal the target's CARD_ID.
	/// </summary>
	public bool IsDependOn( CardProperty _target )
	{
		return BOUND == 0 || BOUND.Value == _target.CARD_ID.Value;
	}

	/// <summary>
	/// A card can join a leader's deck only when it passes both the faction check and the bound
	/// check against that leader.
	/// </summary>
	public bool IsAvailable( CardProperty _leader )
	{
		return IsFriendly( _leader ) && IsDependOn( _leader );
	}

	/// <summary>
	/// Ranks owned and available cards as 1, owned but unavailable cards as 2, and unowned cards as
	/// 3. Ascending order puts usable cards first.
	/// </summary>
	public static int CompareAvailable( CardProperty _a, CardProperty _b, CardProperty _leader )
	{
		var rank_a = 0;
		var rank_b = 0;

		rank_a = ( !MainSystem.user.IsCardInInventory( _a.CARD_ID ) ) ? 3 : ( _a.IsAvailable( _leader ) ? 1 : 2 );
		rank_b = ( !MainSystem.user.IsCardInInventory( _b.CARD_ID ) ) ? 3 : ( _b.IsAvailable( _leader ) ? 1 : 2 );

		return rank_a.CompareTo( rank_b );
	}

	/// <summary>
	/// Sorts by descending level, and unowned cards count as level 0. If a is level 3 and b is
	/// level 5, the result is 2, so b comes first.
	/// </summary>
	public static int CompareLevel( CardProperty _a, CardProperty _b )
	{
		var level_a = MainSystem.user.IsCardInInventory( _a.CARD_ID ) ? MainSystem.user.GetCard( _a.CARD_ID ).GetLevel() : 0;
		var level_b = MainSystem.user.IsCardInInventory( _b.CARD_ID ) ? MainSystem.user.GetCard( _b.CARD_ID ).GetLevel() : 0;

		return level_b - level_a;
	}

	/// <summary>
	/// Owned cards count as tier 0, so they come before unowned ones, which are ordered by
	/// ascending UNLOCK_TIER.
	/// </summary>
	public static int CompareUnlock( CardProperty _a, CardProperty _b )
	{
		var unlock_a = !MainSystem.user.IsCardInInventory( _a.CARD_ID ) ? _a.UNLOCK_TIER : 0;
		var unlock_b = !MainSystem.user.IsCardInInventory( _b.CARD_ID ) ? _b.UNLOCK_TIER : 0;

		return unlock_a.CompareTo( unlock_b );
	}

	/// <summary>
	/// b is compared to a, which puts higher grades first.
	/// </summary>
	public static int CompareGrade( CardProperty _a, CardProperty _b )
	{
		var grade_b = ( int )_b.GRADE;
		var grade_a = ( int )_a.GRADE;

		return grade_b.CompareTo( grade_a );
	}

	/// <summary>
	/// Ascending cost. ReverseCompareCost below is the descending form.
	/// </summary>
	public static int CompareCost( CardProperty _a, CardProperty _b )
	{
		var cost_a = ( int )_a.UNIT_COST;
		var cost_b = ( int )_b.UNIT_COST;

		return cost_a.CompareTo( cost_b );
	}

	public static int ReverseCompareCost( CardProperty _a, CardProperty _b )
	{
		var cost_a = ( int )_a.UNIT_COST;
		var cost_b = ( int )_b.UNIT_COST;

		return cost_b.CompareTo( cost_a );
	}

	public static int CompareType( CardProperty _a, CardProperty _b )
	{
		var type_a = ( int )_a.TYPE;
		var type_b = ( int )_b.TYPE;

		return type_a.CompareTo( type_b );
	}

	/// <summary>
	/// Ascending card id, which gives a stable last key when other comparers tie.
	/// </summary>
	public static int CompareCardId( CardProperty _a, CardProperty _b )
	{
		var id_a = ( int )_a.CARD_ID;
		var id_b = ( int )_b.CARD_ID;

		return id_a.CompareTo( id_b );
	}
}
