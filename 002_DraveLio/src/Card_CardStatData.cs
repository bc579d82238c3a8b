/*
 * Builds the stat rows shown for a card. CardStatListData reads the card's info rows from
 * GameBridge.GetCardInfo and turns each into a CardStatData by its SLOT_TYPE, then gives it a name
 * and icon and keeps it in a private list exposed through IList. Level-based types work out one
 * value at levelFrom and one at levelTo, so the UI can show the current and next values. When a
 * training list is given, each entry adjusts base values through GameBridge training properties,
 * in list order. CardStatData holds the display strings from MathUtil.DisplayStat and a flag for a
 * rising value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardStatData
{
	public string Key     { get; private set; }
	public string Icon    { get; private set; }
	public string Current { get; private set; }
	public string Next    { get; private set; }

	public bool IsIncreased { get; private set; }

	/// <summary>
	/// The setters return this so calls can be chained after an Init.
	/// </summary>
	public CardStatData SetName( string _value ) { Key  = _value; return this; }
	public CardStatData SetIcon( string _value ) { Icon = _value; return this; }

	/// <summary>
	/// Clears Next and IsIncreased so a reused instance drops an earlier comparison.
	/// </summary>
	public CardStatData Init( int _type, double _current )
	{
		Current     = MathUtil.DisplayStat( _type, _current );
		Next        = string.Empty;
		IsIncreased = false;
		return this;
	}

	/// <summary>
	/// IsIncreased is set only in upgrade mode and only when the two values differ beyond
	/// MathUtil.Approximately. A value going from 10 to 10 stays false.
	/// </summary>
	public CardStatData Init( int _type, double _current, double _next, bool _isUpgrade )
	{
		Current     = MathUtil.DisplayStat( _type, _current );
		Next        = MathUtil.DisplayStat( _type, _next );
		IsIncreased = _isUpgrade && !MathUtil.Approximately( _current, _next );
		return this;
	}

	/// <summary>
	/// Takes text that is already formatted and shows no next value.
	/// </summary>
	public CardStatData Init( string _current )
	{
		Current     = _current;
		Next        = string.Empty;
		IsIncreased = false;
		return this;
	}
}

public class CardStatListData : IList<CardStatData>
{
    private List<CardStatData> list = new List<CardStatData>();

    /// <summary>
    /// Add reads these fields, so they must be set before Initialize runs.
    /// </summary>
    private int levelFrom;
	private int levelTo;
	private bool isUpgrade;
	private int cardID;
	private List<LeaderTraining.TrainingProperty> trainingList;

	public int Count                 { get { return list.Count; } }
	public bool IsReadOnly           { get { return ((ICollection<CardStatData>)list).IsReadOnly; } }
	public CardStatData this[ int index ] { get { return list[ index ]; } set { list[ index ]=value; } }

	public CardStatListData( int _cardId, int _levelFrom, int _levelTo, bool _isUpgrade, List<LeaderTraining.TrainingProperty> _trainingList = null )
	{
		levelFrom = _levelFrom;
		levelTo = _levelTo;
		isUpgrade = _isUpgrade;
		cardID = _cardId;
		trainingList = _trainingList;

		Initialize( _cardId );
	}

	/// <summary>
	/// An unknown card leaves the list empty. Rows for which Add returns null are skipped, and
	/// types that add their own rows (type 6) go in directly instead.
	/// </summary>
	private void Initialize( int _cardId )
	{
		var prop = GameBridge.GetCardInfo( _cardId );
		if( prop == null ) { return; }
		for( var i = 0; i < prop.Count; ++i ) {
			var card = prop[ i ];
			var data = Add( card );
			if( data != null ) {
				data.SetName( card.SLOT_KEY_01 );
				data.SetIcon( card.ICON_RESOURCE );
				list.Add( data );
			}
		}
	}

	/// <summary>
	/// Builds one row from one info row. Apart from type 6 it does not insert anything itself; it
	/// differs from the public Add(CardStatData) overload below. stat0 gets training applied with
	/// ADD_VALUE as the kind, while stat1 stays raw.
	/// </summary>
	private CardStatData Add( CardInfoProperty _property )
	{
		var type   = _property.SLOT_TYPE;
		var unit   = _property.SLOT_VALUE_TYPE;
		var stat0  = ApplyTrainingSlotValue_Unit( _property.CARD_ID, _property.SLOT_VALUE_01, _property.ADD_VALUE );
		var stat1  = _property.SLOT_VALUE_02;
		float level0 = _property.LV_GROWTH_01;
		var level1 = _property.LV_GROWTH_02;

		if(  type == 1 ) { // 일반
			return new CardStatData().Init( unit, stat0 );
		}

		// Integer growth: GetStat0 applies growth level0 at each end level. Type 3 below uses
		// GetStat1 for exponential growth instead.
		if( type == 2 ) { // 레벨 - 정수
			var stat0_from = MathUtil.GetStat0( stat0, level0, levelFrom );
			var stat0_to   = MathUtil.GetStat0( stat0, level0, levelTo );
			return new CardStatData().Init( unit, stat0_from, stat0_to, isUpgrade );
		}

		if( type == 3 ) { // 레벨 - 지수
			var stat0_from = MathUtil.GetStat1( stat0, level0, levelFrom );
			var stat0_to   = MathUtil.GetStat1( stat0, level0, levelTo );
			return new CardStatData().Init( unit, stat0_from, stat0_to, isUpgrade );
		}

		// Adds each training's SUMMON_GROWTH_VALUE to the growth rate, then works out the from and
		// to values with GetStat2. stat0 is rounded and passed as the first argument to
		// CardMinionLevelStatData.
		if( type == 4 ) { // 레벨 - 소환체 강화단계 적용
			if( trainingList != null )
			{
				for (int i = 0, max = trainingList.Count; i < max; ++i)
					level0 += GameBridge.GetTrainingProperty(trainingList[i].TRAINING_ID).SUMMON_GROWTH_VALUE.Value;
			}

			var stat1_from = MathUtil.GetStat2( level0, level1, levelFrom );
			var stat1_to   = MathUtil.GetStat2( level0, level1, levelTo );
			return new CardMinionLevelStatData().Init( Mathf.RoundToInt( stat0 ), unit, stat1_from, stat1_to, isUpgrade );
		}

		// Type 5 shows the string-table text for stat1.
		if( type == 5 ) { return new CardStatData().Init( StringTable.Get( stat1 ) ); }
		// Builds a nested list for the card id in stat0, with no training, and appends its rows
		// here. The method then goes on to return null, so no extra row is added for this info
		// row.
		if( type == 6 ) { list.AddRange( new CardStatListData( Mathf.RoundToInt( stat0 ), levelFrom, levelTo, isUpgrade, null ) ); } // minion info

		// When the skill has a width, it shows radius and width with the row's unit. Otherwise it
		// shows the radius alone with display type 1.
		if( type == 7 ) { // skill
			var skill = GameBridge.GetSkillProperty( Mathf.RoundToInt( stat0 ) );
			if( !Mathf.Approximately( skill.DAMAGE_WIDTH, 0f ) ) { return new CardStatData().Init( MathUtil.DisplayStat( unit, skill.DAMAGE_RADIUS, skill.DAMAGE_WIDTH ) ); }
			else                          { return new CardStatData().Init( MathUtil.DisplayStat( 1, skill.DAMAGE_RADIUS, 0 ) ); }
		}

		// Unit attack of the entity for this list's card, with training applied and grown to each
		// level, times the skill's DAMAGE and HIT_COUNT, each also trained. Attack 100 with damage
		// 1.5 and 2 hits gives 300.
		if( type == 8 ) {
			var skill = ( int )stat0;

			var ability_0   = ApplyTrainingSlotValue_Unit( _property.CARD_ID, GameBridge.GetEntity( cardID ).UNIT_ATK, "UNIT_ATK");
			var ability_0from = ( float )MathUtil.GetStat0( ability_0, level0, levelFrom );
			var ability_0to   = ( float )MathUtil.GetStat0( ability_0, level0, levelTo);

			var skillDmg   = ApplyTrainingSlotValue_Skill(skill, GameBridge.GetSkillProperty(skill).DAMAGE, "DAMAGE");
			var skillCount = ApplyTrainingSlotValue_Skill(skill, GameBridge.GetSkillProperty(skill).HIT_COUNT, "HIT_COUNT");
			return new CardStatData().Init( unit, ability_0from * skillDmg * skillCount, ability_0to * skillDmg * skillCount, isUpgrade );
		}

		// Same as type 8 but based on STRUCTURE_ATK.
		if( type == 9 ) {
			var skill = ( int )stat0;

			var ability_0     = ApplyTrainingSlotValue_Unit( _property.CARD_ID, GameBridge.GetEntity( cardID ).STRUCTURE_ATK, "STRUCTURE_ATK");
			var ability_0from = ( float )MathUtil.GetStat0( ability_0, level0, levelFrom );
			var ability_0to   = ( float )MathUtil.GetStat0( ability_0, level0, levelTo );

			var skillDmg   = ApplyTrainingSlotValue_Skill(skill, GameBridge.GetSkillProperty(skill).DAMAGE, "DAMAGE");
			var skillCount = ApplyTrainingSlotValue_Skill(skill, GameBridge.GetSkillProperty(skill).HIT_COUNT, "HIT_COUNT");
			return new CardStatData().Init( unit, ability_0from * skillDmg * skillCount, ability_0to * skillDmg * skillCount, isUpgrade );
		}

		// Walks the skills with consecutive ids from stat0, up to ten, adding up each one's damage
		// as in type 8. At the first missing id, it divides both the damage total and the cooldown
		// total by the number found, rounds the mean cooldown (floor at 3 decimals, then ceil at
		// 2), and divides the mean damage by it. Two skills dealing 300 and 500 with cooldowns 2.0
		// and 3.0 give 400 / 2.5 = 160.
		if( type == 10 ) {
			var skill = ( int )stat0;
			var ability_0Sum     = 0f;
			var ability_0SumTo   = 0f;
			var skillCooltimeSum = 0.0;
			for( var i = 0; i < 10; ++i ) {
				var skillProperty = GameBridge.GetSkillProperty(skill + i);
				if(skillProperty == null) {
					skillCooltimeSum /= i;
					skillCooltimeSum = MathUtil.Floor(skillCooltimeSum, 3);
					skillCooltimeSum = MathUtil.Ceil(skillCooltimeSum, 2);
					ability_0Sum     = ability_0Sum / i / ( float )skillCooltimeSum;
					ability_0SumTo   = ability_0SumTo / i / ( float )skillCooltimeSum;
					break;
				}

				var ability_0   = ApplyTrainingSlotValue_Unit( _property.CARD_ID, GameBridge.GetEntity( cardID ).UNIT_ATK, "UNIT_ATK");
				var ability_0from = ( float )MathUtil.GetStat0( ability_0, level0, levelFrom );
				var ability_0to   = ( float )MathUtil.GetStat0( ability_0, level0, levelTo);

				var skillDmg   = ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.DAMAGE, "DAMAGE");
				var skillCount = ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.HIT_COUNT, "HIT_COUNT");

				ability_0Sum += ability_0from * skillDmg * skillCount;
				ability_0SumTo += ability_0to * skillDmg * skillCount;

				skillCooltimeSum += ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.COOLTIME, "COOLTIME");
			}

			return new CardStatData().Init( unit, ability_0Sum, ability_0SumTo, isUpgrade );
		}

		// Same as type 10 but based on STRUCTURE_ATK.
		if( type == 11 ) {
			var skill = ( int )stat0;
			var ability_1Sum     = 0f;
			var ability_1SumTo   = 0f;
			var skillCooltimeSum = 0.0;
			for( var i = 0; i < 10; ++i ) {
				var skillProperty = GameBridge.GetSkillProperty(skill + i);
				if(skillProperty == null) {
					skillCooltimeSum /= i;
					skillCooltimeSum = MathUtil.Floor(skillCooltimeSum, 3);
					skillCooltimeSum = MathUtil.Ceil(skillCooltimeSum, 2);
					ability_1Sum     = ability_1Sum / i / ( float )skillCooltimeSum;
					ability_1SumTo   = ability_1SumTo / i / ( float )skillCooltimeSum;
					break;
				}

				var ability_0   = ApplyTrainingSlotValue_Unit( _property.CARD_ID, GameBridge.GetEntity( cardID ).STRUCTURE_ATK, "STRUCTURE_ATK");
				var ability_0from = ( float )MathUtil.GetStat0( ability_0, level0, levelFrom );
				var ability_0to   = ( float )MathUtil.GetStat0( ability_0, level0, levelTo);

				var skillDmg   = ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.DAMAGE, "DAMAGE");
				var skillCount = ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.HIT_COUNT, "HIT_COUNT");

				ability_1Sum += ability_0from * skillDmg * skillCount;
				ability_1SumTo += ability_0to * skillDmg * skillCount;

				skillCooltimeSum += ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.COOLTIME, "COOLTIME");
			}

			return new CardStatData().Init( unit, ability_1Sum, ability_1SumTo, isUpgrade );
		}

		// Mean cooldown of the consecutive skills, rounded as in type 10. The same value is passed
		// as both current and next, so IsIncreased stays false.
		if( type == 12 ) {
			var skill = ( int )stat0;
			var ability_0Sum     = 0d;
			for( var i = 0; i < 10; ++i ) {
				var skillProperty = GameBridge.GetSkillProperty(skill + i);
				if(skillProperty == null) {
					ability_0Sum /= i;
					break;
				}

				ability_0Sum += ApplyTrainingSlotValue_Skill(skillProperty.SKILL_ID, skillProperty.COOLTIME, "COOLTIME");
			}
			ability_0Sum = MathUtil.Floor(ability_0Sum, 3);
			ability_0Sum = MathUtil.Ceil(ability_0Sum, 2);

			return new CardStatData().Init( unit, ability_0Sum, ability_0Sum, isUpgrade );
		}

		// Unlisted slot types give no row.
		return null;
	}

	/// <summary>
	/// Returns the value unchanged when there is no training list or the kind string is empty.
	/// Otherwise each training's output feeds the next, so the order of trainingList can change the
	/// result.
	/// </summary>
	private float ApplyTrainingSlotValue_Unit(int cardID, float value, string add_type)
	 	{
	 		if (null == trainingList)
	 			return value;
	 		if (0 >= add_type.Length)
	 			return value;

	 		for (int i = 0, max = trainingList.Count; i < max; ++i)
	 		{
	 			value = GameBridge.GetTrainingProperty(trainingList[i].TRAINING_ID).ApplyTraining_Unit(cardID, value, add_type);
	 		}

	 		return value;
	 	}

	 	private float ApplyTrainingSlotValue_Skill(int skillID, float value, string add_type)
	 	{
	 		if (null == trainingList)
	 			return value;
	 		if (0 >= add_type.Length)
	 			return value;

	 		for (int i = 0, max = trainingList.Count; i < max; ++i)
	 		{
	 			value = GameBridge.GetTrainingProperty(trainingList[i].TRAINING_ID).ApplyTraining_Skill(skillID, value, add_type);
	 		}

	 		return value;
	 	}

	 	/// <summary>
	 	/// Works the same way as the unit and skill helpers, but for abilities.
	 	/// </summary>
	 	private float ApplyTrainingSlotValue_Ability(int abilityID, float value, string add_type)
	 	{
	 		if (null == trainingList)
	 			return value;
	 		if (0 >= add_type.Length)
	 			return value;

	 		for (int i = 0, max = trainingList.Count; i < max; ++i)
	 		{
	 			value = GameBridge.GetTrainingProperty(trainingList[i].TRAINING_ID).ApplyTraining_Ability(abilityID, value, add_type);
	 		}

	 		return value;
	 	}

	/// <summary>
	/// The IList members pass straight through to the private list.
	/// </summary>
	public int IndexOf( CardStatData item )                 { return list.IndexOf( item ); }
	public void Insert( int index, CardStatData item )      { list.Insert( index, item ); }
	public void RemoveAt( int index )                       { list.RemoveAt( index ); }
	public void Add( CardStatData item )                    { list.Add( item ); }
	public void Clear()                                     { list.Clear(); }
	public bool Contains( CardStatData item )               { return list.Contains( item ); }
	public void CopyTo( CardStatData[] array, int arrayIndex ) { list.CopyTo( array, arrayIndex ); }
	public bool Remove( CardStatData item )                 { return list.Remove( item ); }
	public IEnumerator<CardStatData> GetEnumerator()           { return list.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator()                      { return list.GetEnumerator(); }
}
