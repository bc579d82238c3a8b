/*
 * Runs the spectator view of a battle. Awake hides the scene's own camera, registers with the Game
 * UI and parks every card group offscreen, and Init then swaps the player's in-game widgets for
 * the observer ones and sets up the follow camera. Entities are given slots in the order
 * AddEntityIdMap sees them, and that slot index picks the card group and the per-slot systems.
 * Static coroutines load and unload the observer scene additively, and SetMatchingInfo builds
 * match-user records from the game settings. ObserverInfo holds the watched target and resolves
 * its entity from gameTargetUsn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Observer : MonoBehaviour
{
	/// <summary>
	/// Both maps are filled only by AddEntityIdMap and emptied only by ClearEntityIdMap, so the two
	/// stay mirror images for distinct entity ids.
	/// </summary>
	public ListMap<int, int> slotIndexToEntityId = new ListMap<int, int>();
	public ListMap<int, int> entityIdToSlotIndex = new ListMap<int, int>();
	
	public ListMap<int, int> GetSlotIndexToEntityId() { return slotIndexToEntityId; }
	
    public IngameObserverResult resultPopup;
    public IngameObserverMenu buttonMenu;

    public IngameDetailBattleReport detailBattleReport;

    public GameObject cardGroupRoot;
    public GameObject[] cardGroup;

    public SelectCardSystem[] selectCardSystems;
    
    public RegenGauageSystem[] regenGauageSystem;
    public LeadershipSystem[] leadershipSystem;
    public SkillControlSystem[] skillControlSystem;
    public EnergyBoostIcon[] energyBoostIcon;

    public FollowCamera.CameraData cameraData;

    private bool useFollowCamera = true;
    public bool UseFollowCamera
    {
        get { return useFollowCamera; }
        set { useFollowCamera = value; }
    }

    private Game game;
	
    /// <summary>
    /// Awake runs before Init, which relies on the game reference set here.
    /// </summary>
    private void Awake()
    {
        Camera cam = GetComponentInChildren<Camera>();
        if (cam != null)
        {
            cam.gameObject.SetActive(false);
        }

        // Game must already be registered in MainSystem.ui, and SetObserver gives Game a handle
        // back to this component.
        game = MainSystem.ui.Get<Game>();
        game.SetObserver(this);
		
		detailBattleReport.gameObject.SetActive(false);

        DeactiveAllCardGroup();
    }

    /// <summary>
    /// Hides the player's own battle report, emotion buttons and card group, and shows the observer
    /// result popup and button menu in their place.
    /// </summary>
    public void Init()
    {
        game.ingameBattleReport.gameObject.SetActive(false);

        UIButton[] btns = game.EmotionRoot.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].gameObject.SetActive(false);
        }

        game.cardGroupRoot.SetActive(false);

        resultPopup.gameObject.SetActive(true);
        buttonMenu.gameObject.SetActive(true);
        buttonMenu.SetActiveButtonGroup(true);

        if (MainSystem.ui.current != null)
        {
            BackButtonScope.Use = true;
        }

        // The detail report is only opened when a PlayerData exists for gameTargetUsn.
        if (MainSystem.observerInfo.targetPlayer != null)
        {
            detailBattleReport.gameObject.SetActive(true);
            detailBattleReport.Init(MainSystem.observerInfo.targetPlayer.team);
        }

        // The dark-team conversion runs before SetCameraData, so the converted data is what gets
        // applied.
        if (UnitManager.MyTeam == TeamType.Dark)
        {
            FollowCamera.Active.ConvertDarkCamera(cameraData);
        }
        FollowCamera.Active.SetCameraData(FollowCamera.eMode.All, cameraData);
    }

    /// <summary>
    /// The camera-event lock is held until the additive load finishes. Back-button handling is
    /// turned off here and turned back on in Init.
    /// </summary>
    public static IEnumerator LoadLevelAttachToScene()
    {
        using (var disable_camera_event_scope = DisableCameraEventScope.Lock())
        {
            if (MainSystem.ui.current != null)
            {
                BackButtonScope.Use = false;
            }

            AsyncOperation _async = SceneManager.LoadSceneAsync(SceneEnum.Observer, LoadSceneMode.Additive);
            while (!_async.isDone)
            {
                yield return null;
            }
        }
    }

    public static IEnumerator UnloadLevel()
    {
        var async = SceneManager.UnloadSceneAsync(SceneEnum.Observer);
        while (!async.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The slot is the current map size, so the first entity gets slot 0 and the next gets slot 1.
    /// A repeated entity id still takes a new forward slot, but the reverse map keeps its first
    /// slot.
    /// </summary>
    public void AddEntityIdMap(int entityId)
    {
        int slotIdx = slotIndexToEntityId.Count;
        if (!slotIndexToEntityId.ContainsKey(slotIdx))
        {
            slotIndexToEntityId.Add(slotIdx, entityId);
        }

        if (!entityIdToSlotIndex.ContainsKey(entityId))
        {
            entityIdToSlotIndex.Add(entityId, slotIdx);
        }
    }

    /// <summary>
    /// Clearing both maps together restarts slot numbering at 0 for the next registrations.
    /// </summary>
    public void ClearEntityIdMap()
    {
        slotIndexToEntityId.Clear();
        entityIdToSlotIndex.Clear();
    }

    public void UsingCard(int entityId, int cardId)
    {
        detailBattleReport.UsingCard(entityId, cardId);
    }

    /// <summary>
    /// A null unit detaches the camera and audio target and sets the report selection to -1. It
    /// also turns the follow-camera flag off, whereas a real unit turns it back on.
    /// </summary>
    public void ChangePlayerHero(Unit unit)
    {
        if (unit != null)
        {
            MainSystem.observerInfo.gameTargetUsn = unit.playerData.usn;
            UnitManager.ChangePlayerHero(unit);
            UnitManager.SetActiveTracer(unit.playerData.usn);

            FollowCamera.Active.SetTarget(unit.transform);
            AudioManager.SetFollowTransform(unit.transform);
            detailBattleReport.SetSelectItem(unit.playerData.usn);

            useFollowCamera = true;
        }
        else
        {
            UnitManager.ChangePlayerHero(null);

            FollowCamera.Active.SetTarget(null);
            detailBattleReport.SetSelectItem(-1);
            useFollowCamera = false;
        }
    }

    /// <summary>
    /// An unmapped entity returns early and leaves the visible group as it was. Otherwise every
    /// group is pushed to Y -1000 and only this slot's group is brought back to Y 0.
    /// </summary>
    public void ActiveCardGroup(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == false)
        {
            return;
        }

        DeactiveAllCardGroup();

        int i = entityIdToSlotIndex[entityID];
        cardGroup[i].transform.SetLocalPositionY(0);
    }

    /// <summary>
    /// Needs both a report item and a slot mapping. It removes from that slot's card selector each
    /// card whose IsUsePrivateCard is false.
    /// </summary>
    public void SyncPrivateCard(int entityID)
    {
        DetailBattleReportItem item = detailBattleReport.GetItem(entityID);
        if (item == null)
            return;

        if (entityIdToSlotIndex.ContainsKey(entityID) == false)
        {
            return;
        }

        int index = entityIdToSlotIndex[entityID];
        for (int ii = 0; ii < item.cardItemList.Count; ++ii)
        {
            if (!item.cardItemList[ii].IsUsePrivateCard)
            {
                selectCardSystems[index].RemovePrivateCard(item.cardItemList[ii].CardId);
            }
        }
    }

    /// <summary>
    /// Groups are hidden by moving them offscreen rather than deactivating their GameObjects.
    /// </summary>
    private void DeactiveAllCardGroup()
    {
        for (int i = 0; i < cardGroup.Length; ++i)
        {
            cardGroup[i].transform.SetLocalPositionY(-1000);
        }
    }

    /// <summary>
    /// Checks run in order: first the result popup's OK during game over, then closing an open
    /// menu, and otherwise opening the menu.
    /// </summary>
    public void OnBackButton()
    {
        if (resultPopup.IsVisible && game.isGameOver)
        {
            resultPopup.OnOk();
        }
        else if (buttonMenu.IsActivePopup)
        {
            buttonMenu.Close();
        }
        else
        {
            buttonMenu.Open();
        }
    }

    /// <summary>
    /// Shuts the menu popup, button group, card groups and detail report once the match ends.
    /// </summary>
    public void GameOverInActiveObject()
    {
        if (buttonMenu.IsActivePopup)
        {
            buttonMenu.Close();
        }

        buttonMenu.SetActiveButtonGroup(false);
        cardGroupRoot.SetActive(false);

        detailBattleReport.gameObject.SetActive(false);
    }

    /// <summary>
    /// An unmapped entity, or a slot beyond the array, falls back to element 0. For example, slot 3
    /// with a two-element array returns element 0. The four getters below follow the same rule.
    /// </summary>
    public SelectCardSystem GetSelectCardSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            int idx = entityIdToSlotIndex[entityID];
            if (selectCardSystems.Length > idx)
            {
                return selectCardSystems[idx];
            }
        }
        return selectCardSystems[0];
    }

    public RegenGauageSystem GetRegenGauageSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            int idx = entityIdToSlotIndex[entityID];
            if (regenGauageSystem.Length > idx)
                return regenGauageSystem[idx];
        }
        return regenGauageSystem[0];
    }

    public LeadershipSystem GetLeadershipSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            int idx = entityIdToSlotIndex[entityID];
            if (leadershipSystem.Length > idx)
                return leadershipSystem[idx];
        }
        return leadershipSystem[0];
    }

    public SkillControlSystem GetSkillControlSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            int idx = entityIdToSlotIndex[entityID];
            if (skillControlSystem.Length > idx)
                return skillControlSystem[idx];
        }
        return skillControlSystem[0];
    }

    public EnergyBoostIcon GetEnergyBoostIcon(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            int idx = entityIdToSlotIndex[entityID];
            if (energyBoostIcon.Length > idx)
                return energyBoostIcon[idx];
        }
        return energyBoostIcon[0];
    }

    /// <summary>
    /// Returns without change if the settings or either array is null. Otherwise existing match
    /// users are cleared before rebuilding.
    /// </summary>
    public static void SetMatchingInfo(GameSettingInfo gameInfo)
    {
        if (gameInfo == null || gameInfo.deckinfo == null || gameInfo.userinfo == null)
        {
            return;
        }

        MainSystem.ClearMatchUser();

        DeckSettingInfo[] deckInfo = gameInfo.deckinfo;
        UserSettingInfo[] userInfo = gameInfo.userinfo;

        foreach (DeckSettingInfo deckData in deckInfo)
        {
            string nickname = string.Empty;
            string clanname = string.Empty;
            int tier_code = 0;
            int faction_code = 0;
            int elo = 0;
            int ladder = 0;

            // A deck with no matching usn keeps empty names and zero codes.
            for (int ii = 0; ii < userInfo.Length; ++ii)
            {
                if (userInfo[ii].usn == deckData.usn)
                {
                    nickname = userInfo[ii].nickname;
                    clanname = userInfo[ii].clanname;
                    tier_code = userInfo[ii].tier_code;
                    faction_code = userInfo[ii].faction;
                    elo = userInfo[ii].elo;
                    ladder = userInfo[ii].ladder;
                    break;
                }
            }

            MatchUserData? data;
            // A usn is added only once. If it appears in a second deck entry, that entry is
            // skipped.
            if (MainSystem.GetMatchUserData(deckData.usn, out data) == false)
            {
                PktMatchUserSimpleInfo pkData = new PktMatchUserSimpleInfo();
                pkData.usn = deckData.usn;
                // The leader is cards[0], so each deck needs at least one card. Zero entries are
                // left out of deckinfo.
                pkData.leaderCardId = deckData.cards[0];
                pkData.foilID = deckData.foil_id;
                pkData.nick = WWWHelper.UrlDecode(nickname);
                pkData.faction = faction_code;
                pkData.tierCode = tier_code;
                pkData.ladder_rank = ladder;
                pkData.clanName = WWWHelper.UrlDecode(clanname);
                pkData.elo = elo;
                for (int ii = 0; ii < deckData.cards.Length; ++ii)
                {
                    if(deckData.cards[ii] != 0)
                        pkData.deckinfo.Add(deckData.cards[ii]);
                }
                MainSystem.AddMatchUser(new MatchUserData(pkData));
            }
        }
    }

	/// <summary>
	/// True only in observer mode and only for the entity currently being watched.
	/// </summary>
	public static bool IsCheckEntity(int entityId)
	{
		if(MainSystem.IsObserver == false)
			return false;
		
		if(MainSystem.observerInfo.targetEntityId != entityId)
			return false;
		
		return true;
	}
}

public class ObserverInfo
{
	public long joinRoomTargetUsn = 0;
	public long gameTargetUsn = 0;

    public long battleKey = 0;
    public string hash;
    public string timeStamp;
    public uint roomNumber = 0;

	public GameSettingInfo targetGameInfo = null;

	/// <summary>
	/// Falls back to UnitManager.playerEntityID when gameTargetUsn has no player data or that data
	/// has no unit.
	/// </summary>
	public int targetEntityId
	{
		get 
		{ 
			var data = UnitManager.GetPlayerData(gameTargetUsn);
			if (data == null || data.unit == null)
			{
				return UnitManager.playerEntityID;
			}
			else
			{
				return data.unit.EntityID;
			}
		}
	}
	
	public PlayerData targetPlayer
	{
		get
		{
			return UnitManager.GetPlayerData(gameTargetUsn);
		}
	}
	
	/// <summary>
	/// Resets every field. hash and timeStamp become empty strings rather than null.
	/// </summary>
	public void Clear()
	{
		joinRoomTargetUsn = 0;
		gameTargetUsn = 0;
		battleKey = 0;
		hash = string.Empty;
		timeStamp = string.Empty;
		roomNumber = 0;
		targetGameInfo = null;
	}
}
