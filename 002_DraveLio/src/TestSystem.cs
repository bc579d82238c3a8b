/*
 * Scene-wide settings for test battles, reachable through the static instance from Awake until
 * OnDestroy. The test setup reads its decks, AI IDs, levels and flags when a match starts. It can
 * also spawn a state machine prefab and broadcast events to state machines, including one for each
 * unit death.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestSystem : MonoBehaviour
{
	public static TestSystem instance
	{
		get;
		private set;
	}

#region Variables
	[HideInInspector]
	public bool isVisibleTestGUI = true;

	[HideInInspector]
	public bool isVisibleUI = true;

	[HideInInspector]
	public bool isVisualNavBitmapGizmos = false;

	[HideInInspector]
	public int navBitmapGizmosCount = 31;

	[HideInInspector]
	public float navBitmapGizmosResolution = 0.25f;

	/// <summary>
	/// Test replaces this with its own static stageId when that value is non-zero.
	/// </summary>
	[HideInInspector]
	public int stageId = 10101;

	/// <summary>
	/// Only the last two digits reach the game start, so 10307 passes 7.
	/// </summary>
	[HideInInspector]
	public int trainingID = 0;
	
	[HideInInspector]
	public int foilTrainingID = 0;

	[HideInInspector]
	public int[] equipSkillList = new int[0];

	/// <summary>
	/// The length of one lets startHero read and write index 0; an empty array would make that
	/// property throw.
	/// </summary>
	[HideInInspector]
	public int[] startDeck = new int[1];
	[HideInInspector]
	public int[] allyDeck_2 = new int[0];
	[HideInInspector]
	public int[] allyDeck_3 = new int[0];
	/// <summary>
	/// Each deck is used only when its first card is non-zero, and that card becomes the AI leader.
	/// </summary>
	[HideInInspector]
	public int[] enemyDeck_1 = new int[0];
	[HideInInspector]
	public int[] enemyDeck_2 = new int[0];
	[HideInInspector]
	public int[] enemyDeck_3 = new int[0];

	/// <summary> true일경우 위의 스타트덱에  들어간 카드 하나를 AI가 사용, false면 아무도 조작 안함 </summary>
	[HideInInspector]
	public bool useOtherDeck = false;

	/// <summary>
	/// Passed to the game in slot order even when the matching deck is empty.
	/// </summary>
	[HideInInspector]
	public int ally_2_AiId = 0;
	[HideInInspector]
	public int ally_3_AiId = 0;
	[HideInInspector]
	public int enemy_1_AiId = 0;	
	[HideInInspector]
	public int enemy_2_AiId = 0;
	[HideInInspector]
	public int enemy_3_AiId = 0;

	/// <summary> 소환후 유닛 활성화 까지 걸리는 시간 적용 여부 </summary>
	[HideInInspector]
	public bool isWakeupActive = true;

	/// <summary> 전장 스킬 쿨타임 적용 여부 </summary>
	[HideInInspector]
	public bool isSkillCooltime = true;

    /// <summary> 전장 타입 </summary>
	[HideInInspector]
	public BattleEnum battleEnum = BattleEnum.Off_None;

	public Dictionary<int, CardData> deck = new Dictionary<int, CardData>();

	[HideInInspector]
	public UnitExtraSetting.flag unitAiMode = UnitExtraSetting.flag.ENABLE_AI_ATTACK | UnitExtraSetting.flag.ENABLE_AI_MOVE;

	/// <summary>Play Maker prefab</summary>
	[HideInInspector]
	public Object playMakerSFM;
    public string playMakerEvent = string.Empty;

	public int RedTeamLevel = 1;
    public int BlueTeamLevel = 1;
    public int BattlePointMultile = 1;
    public int GameSpeedValue = 3;
    public int HandCardCount = 4;
    #region 영웅 스타트덱
    [HideInInspector]
	public int startHero
	{
		get { return startDeck[0]; }
		set { startDeck[0] = value; }
	}
    #endregion

    #endregion

    #region Treatment

    private void Awake()
	{
		instance = this;
		
		// Reassigning here overwrites any serialized value with both AI flags.
		unitAiMode = UnitExtraSetting.flag.ENABLE_AI_ATTACK | UnitExtraSetting.flag.ENABLE_AI_MOVE;
	}

	private void Start()
	{
			
	}

	public void startPlayMaker()
	{
		if (playMakerSFM)
		{
			GameObject sfmInstance = (playMakerSFM as GameObject);
			PlayMakerFSM sfmComp = sfmInstance.GetComponent<PlayMakerFSM>();
			// Instantiating the component clones its whole GameObject, which is activated before
			// any event is sent.
			Object.Instantiate(sfmComp).gameObject.SetActive(true);

			// An empty event name skips the broadcast.
			if (playMakerEvent.Length > 0)
			{
				PlayMakerFSM.BroadcastEvent(playMakerEvent);
			}
		}
	}

	public void SendEventUnitDeath(Unit unit)
	{
		int cardid = unit.property.CardId;	
		// Card 3001 produces the event name "DestoryUnitType_3001".
		string message = string.Format("DestoryUnitType_{0}", cardid);
		PlayMakerFSM.BroadcastEvent(message); 
	}
    
	private void OnDestroy()
	{	
		// Clearing the instance makes later reads see null instead of a destroyed object.
		instance = null;
	}
    #endregion


}
