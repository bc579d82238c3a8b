/// <summary>
/// Holds game setting values, mostly as NmIntImpl and NmFloatImpl fields read through explicit
/// casts, plus plain int caps for friendly-battle card levels. GetMaximumLevel maps a card grade to
/// its friendly-battle level cap. GetMissionCardLevelByDifficulity maps a dungeon difficulty to a
/// mission card level. The two tutorial helpers apply a bit mask to the integer value of
/// TUTORIAL_END_ID.
/// </summary>
public class SettingProperty
{
	public int REPLAY_AVAILABLE_PERIOD = 604800; //초단위. default 7일
	public NmIntImpl TIMER_FREE_PACK;
	public NmIntImpl LEVEL_MAX;
	public NmFloatImpl TIER_BONUS_CASH_RATE;
	public NmFloatImpl STORAGE_BOOSTER_1;
	public NmIntImpl TIP_NUM;
	public NmIntImpl WIN_CREDIT_LIMIT;
	public NmIntImpl MATCH_CHANGE_LEADER_TIME;
	public NmIntImpl CLAN_OPEN_TIER;
	public NmIntImpl CLAN_CREATION_CREDIT;
	public NmIntImpl CLAN_JOIN_COOLTIME;
	public NmIntImpl DAILY_POINT_MAX;
	public NmIntImpl OPEN_2VS2;
	public NmIntImpl TUTORIAL_END_ID;
	
	public NmIntImpl PREMIUM_EXTEND_ALERT;
	public NmIntImpl PREMIUM_EXTEND_MAX;
	public NmIntImpl LOCALPUSH_PREMIUM_TIME;

	public NmIntImpl DONATION_COOLTIME;
	public NmIntImpl DONATION_EXPIRE_TIME;

	public NmIntImpl RANKING_REQUIRE_GAME;
	public NmIntImpl TV_TIER_MIN;
	public NmIntImpl TV_RESET_TIME;

	public NmIntImpl REPLAY_SHARE_NUM_MAX;
	public NmIntImpl MSG_NUM_MAX;
	public NmIntImpl MSG_NUM_ALERT;

	public NmIntImpl TIER_SEASON_RESET;

	public NmIntImpl THREE_GRADE_CHECK;
	public NmIntImpl ARCADE_OPEN_TIER;

	public NmIntImpl GUILD_FIRE_PENALTY_TIME;

	public NmFloatImpl MISSION_ALERT_VALUE;

	public int SHOP_ARRIVAL_BEFORE_TIME = 720; // 기본값 720

	public string START_ID;

	public NmIntImpl REMATCH_LIMIT_COUNT;

	public NmIntImpl RUNE_PAGE_MAX;
	public NmIntImpl RUNE_PAGE_ADD_PRICE;
	public NmIntImpl RUNE_UNEQUIP_PRICE_TYPE;
	public NmIntImpl RUNE_UNEQUIP_PRICE;
	public NmIntImpl RUNE_INVENTORY_SIZE_MIN;
	public NmIntImpl RUNE_INVENTORY_SIZE_MAX;
	public NmIntImpl RUNE_INVENTORY_SIZE_ADD;
	public NmIntImpl RUNE_INVENTORY_ADD_PRICE;

    public NmIntImpl DUNGEON_CONTENTS_OPEN_TIER;
	public NmIntImpl DUNGEON_PLAY_AMOUNT;
	public NmIntImpl DUNGEON_PLAY_ADD_BASE;
	public NmIntImpl DUNGEON_PLAY_ADD;
	public NmIntImpl DUNGEON_MISSION_LEVEL_1;
	public NmIntImpl DUNGEON_MISSION_LEVEL_2;
	public NmIntImpl DUNGEON_MISSION_LEVEL_3;
    public NmIntImpl DUNGEON_REWARD_MAX;

    public NmIntImpl BANNER_PAGE_MAX;
    public NmIntImpl BANNER_ROLLING_TIMER;
	public NmIntImpl BANNER_DEFAULT_LINK;

	public NmIntImpl RANKBATTLE_FREE_BUTTON_ON;
	public NmIntImpl RANKBATTLE_FREE_MATCHING_READY;

	/*new card level cap*/
	public int FRIENDLY_BATTLE_CARD_LV_NORMAL;
	public int FRIENDLY_BATTLE_CARD_LV_RARE;
	public int FRIENDLY_BATTLE_CARD_LV_EPIC;
	public int FRIENDLY_BATTLE_CARD_LV_UNIQUE;
	public int FRIENDLY_BATTLE_CARD_LV_LEGEND;
	public int FRIENDLY_BATTLE_PLAYER_LV;

	public int GetEndStepID()
	{
		// ANDs the integer value of TUTORIAL_END_ID with a fixed mask, keeping only the bits set
		// in that mask.
		return (int)TUTORIAL_END_ID & 1879052287;
	}

	public int GetEndInvokeID()
	{
		// Reads the same TUTORIAL_END_ID value as GetEndStepID but applies a different fixed mask,
		// so the two can return different results from one field.
		return (int)TUTORIAL_END_ID & 2147479552;
	}

	
	/*new card level cap*/
	public int GetMaximumLevel(int grade)
	{
		// Compares the int against the CardGradeEnum values cast to int. LEADER reads the LEGEND
		// cap, and any int outside the five listed grades returns -1.
		switch (grade)
		{
			case (int)CardGradeEnum.COMMON:
				return FRIENDLY_BATTLE_CARD_LV_NORMAL;
			case (int)CardGradeEnum.RARE:
				return FRIENDLY_BATTLE_CARD_LV_RARE;
			case (int)CardGradeEnum.EPIC:
				return FRIENDLY_BATTLE_CARD_LV_EPIC;
			case (int)CardGradeEnum.UNIQUE:
				return FRIENDLY_BATTLE_CARD_LV_UNIQUE;
			case (int)CardGradeEnum.LEADER:
				return FRIENDLY_BATTLE_CARD_LV_LEGEND;
		}

		return -1;
	}
	
	public int GetMaximumLevel(CardGradeEnum grade)
	{
		// Uses the same mapping as the int overload but takes the enum directly; a grade other
		// than the five listed returns -1.
		switch (grade)
		{
			case CardGradeEnum.COMMON:
				return FRIENDLY_BATTLE_CARD_LV_NORMAL;
			case CardGradeEnum.RARE:
				return FRIENDLY_BATTLE_CARD_LV_RARE;
			case CardGradeEnum.EPIC:
				return FRIENDLY_BATTLE_CARD_LV_EPIC;
			case CardGradeEnum.UNIQUE:
				return FRIENDLY_BATTLE_CARD_LV_UNIQUE;
			case CardGradeEnum.LEADER:
				return FRIENDLY_BATTLE_CARD_LV_LEGEND;
		}
		
		return -1;
	}
	
	public int GetMissionCardLevelByDifficulity(int difficulity)
	{
		// Difficulty 1 to 3 selects the matching DUNGEON_MISSION_LEVEL field. Any other value,
		// such as 0 or 4, keeps this level 1 value set before the switch.
		int cardlevel = (int)DUNGEON_MISSION_LEVEL_1;
		switch(difficulity)
		{
			case 1: cardlevel = (int)DUNGEON_MISSION_LEVEL_1; break;
			case 2: cardlevel = (int)DUNGEON_MISSION_LEVEL_2; break;
			case 3: cardlevel = (int)DUNGEON_MISSION_LEVEL_3; break;
		}

		return cardlevel;
	}

}
