/*
 * Sets up and runs the battle map scene. Start registers the map with MainSystem.level, loads map
 * info and the walk bitmap for the stage, initialises the minimap and tower UI, and loads the
 * mode-specific level data. For AR replays it builds a two-entry theme list, for network games
 * with local pathfinding it prepares world 0, and finally it activates the base objects that match
 * the teams' factions. The StartGame variants prepare and start the GameBridge world and spawn
 * entities, while StopGame and OnDestroy stop navigation. Static helpers build resource paths and
 * test polygons and segments on the x-z plane for the smart-area checks.
 */
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class Map : MonoBehaviour
{
	/// <summary>
	/// Groups a theme's root object and render components so that ApplyTheme can switch them
	/// together; mrs is set to null wherever an item is built here.
	/// </summary>
	private struct ThemeItem
	{
		public Transform transform;

		public Light light;

		public SetGlobalRenderENV sgre;

		public MapRenderSetting mrs;

		public MaterialChanger mc;
	}

	[HideInInspector]
	public MapInfo.RootData Info;

	public TowerArea TowerArea;

	/// <summary>
	/// Value of the world id that is passed as a literal 0 to the GameBridge world calls in this
	/// class.
	/// </summary>
	public const int SingleGameWorldID = 0;

	public Tile.Bitmap Bitmap = new Tile.Bitmap();

	/// <summary>
	/// The default of 40 is replaced in Start by the map width from GameBridge whenever a game UI
	/// other than UnitPreviewGame is present.
	/// </summary>
	public float MinimapSize = 40f;

	public GameObject RedLightBase;

	public GameObject RedDarkBase;

	public GameObject BlueLightBase;

	public GameObject BlueDarkBase;

	private AudioClip LevelBGM;

	/// <summary>
	/// Null unless Start ran as an AR replay; entry 1 keeps its default when the terrain prefab
	/// path is empty or fails to load.
	/// </summary>
	private ThemeItem[] themeList;

	public bool IsRunning { get; private set; }

	/// <summary>
	/// Returns 180 for the Dark team and 0 for any other team.
	/// </summary>
	public static float factionAngle
	{
		get
		{
			if (UnitManager.MyTeam == TeamType.Dark)
			{
				return 180f;
			}
			return 0f;
		}
	}

	/// <summary>
	/// Runs as a coroutine so that it can register the map, wait one frame and only then load data
	/// that depends on the level settings.
	/// </summary>
	private System.Collections.IEnumerator Start()
	{
		if (!MainSystem.IsCreated())
		{
			yield break;
		}
		MainSystem.level.map = this;
		yield return null;
		// Training and PVE modes load their levels later through their own UI classes, so only the
		// other single-player modes load through GameBridge here.
		if (MainSystem.config.isSingleMode && MainSystem.level.mode != BattleEnum.Off_Training && MainSystem.level.mode != BattleEnum.Off_PVE_Mode)
		{
			GameBridge.LoadLevel(MainSystem.level.stageId, MainSystem.level.id, singleMode: true);
		}
		Info = MapInfo.Import(MainSystem.level.stageId);
		_ = UnitManager.MyTeam;
		Bitmap.Load(MainSystem.level.stageId);
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame != null && !(singleModeGame is UnitPreviewGame))
		{
			MinimapSize = GameBridge.GetMapWide(MainSystem.level.id);
			// The minimap is initialised with the map size before the tower state, and its
			// rotation is set afterwards.
			if (singleModeGame.minimapHandler != null)
			{
				singleModeGame.minimapHandler.Initialize(MinimapSize);
			}
			if (singleModeGame.towerState != null)
			{
				singleModeGame.towerState.Initialize();
			}
			if (singleModeGame.minimapHandler != null)
			{
				singleModeGame.minimapHandler.SetRotation();
			}
			if (singleModeGame is Training)
			{
				if (PVEManyLeaderAiElement.IsMode())
				{
					PVEManyLeaderAiElement pVEManyLeaderAiElement = MainSystem.gameElement.Get<PVEManyLeaderAiElement>();
					if (pVEManyLeaderAiElement != null)
					{
						pVEManyLeaderAiElement.LoadLevel();
					}
				}
				else
				{
					(singleModeGame as Training).LoadTrainingLevel();
				}
			}
			else if (singleModeGame is Game_PVEMode)
			{
				(singleModeGame as Game_PVEMode).LoadPVELevel();
			}
			else if (singleModeGame is Replay)
			{
				Replay.PlayType replayType = Replay.GetReplayType();
				// Only these replay types sync the minimap zoom icon.
				if ((replayType == Replay.PlayType.Normal || replayType == Replay.PlayType.TvArena || replayType == Replay.PlayType.Betting || replayType == Replay.PlayType.LocalFile) && singleModeGame.minimapHandler != null)
				{
					singleModeGame.minimapHandler.SyncZoomIcon();
				}
				if (Replay.IsArEnabled())
				{
					MapInfoProperty stageTheme = GameBridge.GetStageTheme(MainSystem.level.id);
					// Theme 0 is this map's own child named "1"; theme 1 comes from the terrain
					// prefab for the stage's AR grid number.
					themeList = new ThemeItem[2];
					themeList[0] = new ThemeItem
					{
						transform = base.transform.Find("1"),
						light = GetComponentInChildren<Light>(),
						sgre = GetComponentInChildren<SetGlobalRenderENV>(),
						mrs = null,
						mc = GetComponent<MaterialChanger>()
					};
					string text = GetSimplePrefabPath(stageTheme.AR_GRID_NUM);
					if (!string.IsNullOrEmpty(text))
					{
						GameObject original = ResourceManager.Load(text);
						if (original != null)
						{
							GameObject gameObject = ResourceManager.Instantiate(original);
							gameObject.transform.localPosition = Vector3.zero;
							gameObject.transform.localRotation = Quaternion.identity;
							gameObject.transform.localScale = Vector3.one;
							themeList[1] = new ThemeItem
							{
								transform = gameObject.transform.Find("1"),
								light = gameObject.GetComponentInChildren<Light>(),
								sgre = gameObject.GetComponentInChildren<SetGlobalRenderENV>(),
								mrs = null,
								mc = gameObject.GetComponent<MaterialChanger>()
							};
						}
					}
				}
			}
			// In network games that use local pathfinding, world 0 is prepared and started here
			// with the enemy faction set to the other team; tileType stays 0 when no stage is
			// found for the level.
			if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
			{
				int unitFaction = TeamTypeExtension.ToInt(UnitManager.MyTeam);
				int enemyFaction = ((UnitManager.MyTeam != TeamType.Dark) ? TeamTypeExtension.ToInt(TeamType.Dark) : TeamTypeExtension.ToInt(TeamType.Light));
				int mode = (int)MainSystem.level.mode;
				int tileType = 0;
				StageListProperty stageListProperty = GameBridge.FindStageByLevelId(MainSystem.level.id);
				if (stageListProperty != null)
				{
					tileType = (int)stageListProperty.STAGE_ID;
				}
				GameBridge.PrepareWorld(0, MainSystem.level.id, tileType, 0, 0, enemyFaction, unitFaction, mode, 0, 1);
				GameBridge.StartNavigation();
				GameBridge.StartWorld(0);
				GameBridge.AiHelper_EnableGameStageTransition(0, enable: false);
			}
			// Marks map loading as done for the game UI.
			singleModeGame.isCompletedLoadMap = true;
		}
		// When the other faction is still unknown, it becomes the opposite of the local player's
		// faction.
		if (UnitManager.OtherFaction == TeamType.Unknown)
		{
			UnitManager.OtherFaction = ((UnitManager.MyFaction == TeamType.Light) ? TeamType.Dark : TeamType.Light);
		}
		// On the Light team, blue bases show the local faction and red bases the other faction;
		// the Dark team swaps this. For example, team Dark, faction Light and other faction Dark
		// activate BlueDarkBase and RedLightBase.
		if (UnitManager.MyTeam == TeamType.Light)
		{
			if (BlueLightBase != null)
			{
				BlueLightBase.SetActive(UnitManager.MyFaction == TeamType.Light);
			}
			if (BlueDarkBase != null)
			{
				BlueDarkBase.SetActive(UnitManager.MyFaction == TeamType.Dark);
			}
			if (RedLightBase != null)
			{
				RedLightBase.SetActive(UnitManager.OtherFaction == TeamType.Light);
			}
			if (RedDarkBase != null)
			{
				RedDarkBase.SetActive(UnitManager.OtherFaction == TeamType.Dark);
			}
			yield break;
		}
		if (UnitManager.MyTeam == TeamType.Dark)
		{
			if (BlueLightBase != null)
			{
				BlueLightBase.SetActive(UnitManager.OtherFaction == TeamType.Light);
			}
			if (BlueDarkBase != null)
			{
				BlueDarkBase.SetActive(UnitManager.OtherFaction == TeamType.Dark);
			}
			if (RedLightBase != null)
			{
				RedLightBase.SetActive(UnitManager.MyFaction == TeamType.Light);
			}
			if (RedDarkBase != null)
			{
				RedDarkBase.SetActive(UnitManager.MyFaction == TeamType.Dark);
			}
		}
	}

	public void StartBGM()
	{
		// The clip is loaded by name from the stage theme and is played only if loading returned a
		// clip.
		MapInfoProperty stageTheme = GameBridge.GetStageTheme(MainSystem.level.id);
		LevelBGM = ResourceManager.Load<AudioClip>($"sound/BGM/{stageTheme.BGM_THEME}.mp3");
		if (LevelBGM != null)
		{
			AudioManager.PlayBGM(LevelBGM);
		}
	}

	private void OnDestroy()
	{
		// Unloads the music, stops navigation, and ends the world in single mode or networked
		// local pathfinding, then unregisters the map from the level.
		ResourceManager.Unload(LevelBGM);
		GameBridge.StopNavigation();
		if (Util.IsSingleMode())
		{
			GameBridge.FinishWorld();
			MainSystem.BlockLocalPathFinding = true;
		}
		else if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
		{
			GameBridge.FinishWorld();
			MainSystem.BlockLocalPathFinding = true;
		}
		MainSystem.level.map = null;
	}

	public void StartGame(int redTeamLV, int blueTeamLV, int[] decks, int unitATId = 0)
	{
		IsRunning = true;
		int slotIndex = 0;
		PlayerData playerData = UnitManager.GetPlayerData(MainSystem.usn);
		if (playerData != null)
		{
			slotIndex = playerData.slotIndex;
		}
		if (MainSystem.config.isSingleMode && MainSystem.level.mode != BattleEnum.Replay)
		{
			// The enemy faction argument is the team opposite MyTeam, followed by the local team.
			GameBridge.PrepareWorld(0, MainSystem.level.id, MainSystem.level.stageId, redTeamLV, blueTeamLV, (UnitManager.MyTeam != TeamType.Dark) ? TeamTypeExtension.ToInt(TeamType.Dark) : TeamTypeExtension.ToInt(TeamType.Light), TeamTypeExtension.ToInt(UnitManager.MyTeam), (int)MainSystem.level.mode, 0, 1);
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_PreviewUnit || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
			{
				// Tutorial, unit preview and PVE modes send slot -1 instead of the player's slot.
				slotIndex = -1;
			}
			GameBridge.ReceiveEntityList(0, MainSystem.usn, slotIndex, 4, decks, 0, 0, TeamTypeExtension.ToInt(UnitManager.MyTeam), -1);
			GameBridge.StartNavigation();
			GameBridge.StartWorld(0);
		}
		// Reconnecting players and observers rebuild state from reconnect data, except in tutorial
		// and PVE modes.
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Off_PVE_Mode && (MainSystem.reConnectGame || MainSystem.IsObserver))
		{
			UnitManager.ProcessReconnectData();
		}
	}

	public void StartGame()
	{
		IsRunning = true;
		// The AI opponent's id is the local usn plus the training AI id.
		long num = MainSystem.usn + MainSystem.trainingInfo.aiID;
		if (MainSystem.config.isSingleMode)
		{
			GameBridge.StartNavigation();
		}
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Off_PVE_Mode)
		{
			if (MainSystem.reConnectGame || MainSystem.IsObserver)
			{
				UnitManager.ProcessReconnectData();
				// Reconnect data replaces the spawning below, so the method returns early.
				return;
			}
			TeamType myTeam = UnitManager.MyTeam;
			PlayerData playerData = UnitManager.GetPlayerData(MainSystem.usn);
			// Info.data is indexed by the team's enum value minus one, and the first spawn of the
			// player's slot is used.
			Vector3 position = Info.data[(int)(myTeam - 1)].slot_spawns[playerData.slotIndex].spawns[0].position;
			// The entity id keeps the team in the bits from 24 up and the unit id below; team 2
			// with unit 5 gives 33554437.
			UnitManager.CreateEntity(0, playerData.slotIndex, ((int)myTeam << 24) | playerData.unitId, position, Vector3.zero, MainSystem.usn);
			TeamType teamType = ((UnitManager.MyTeam != TeamType.Dark) ? TeamType.Dark : TeamType.Light);
			PlayerData playerData2 = UnitManager.GetPlayerData(num);
			Vector3 position2 = Info.data[(int)(teamType - 1)].slot_spawns[playerData2.slotIndex].spawns[0].position;
			UnitManager.CreateEntity(0, playerData2.slotIndex, ((int)teamType << 24) | playerData2.unitId, position2, Vector3.zero, num);
			AiInfoProperty aiInfo = GameBridge.GetAiInfo((int)MainSystem.trainingInfo.aiID);
			// The AI leader is switched on with the function type and difficulty stored for the
			// training AI.
			GameBridge.ActivateAiLeader_LevelofDifficulty(0, num, true, aiInfo.FUNCTION_TYPE, aiInfo.DIFFICULTY);
		}
	}

	public void StartGame_forTestMode(int redTeamLV, int blueTeamLV, int[] decks, int BPPointMultiple, int handSlotCount, BattleEnum battleEnum, List<List<int>> allyDecks = null, List<List<int>> enemyDecks = null, List<int> allyAiIds = null, List<int> enemyAiIds = null, int trainingIndex = 0, int foilTrainingID = 0, int[] equipSkillList = null)
	{
		IsRunning = true;
		int slotIndex = 0;
		long num = Test.PLAYER_USN;
		// num2 is the local team's number and num3 the other team's; both also index Info.data
		// after subtracting one.
		int num2 = TeamTypeExtension.ToInt(UnitManager.MyTeam);
		int num3 = ((UnitManager.MyTeam != TeamType.Dark) ? TeamTypeExtension.ToInt(TeamType.Dark) : TeamTypeExtension.ToInt(TeamType.Light));
		MainSystem.level.SetMode(battleEnum);
		GameBridge.PrepareWorld(0, MainSystem.level.id, MainSystem.level.stageId, redTeamLV, blueTeamLV, (UnitManager.MyTeam != TeamType.Dark) ? TeamTypeExtension.ToInt(TeamType.Dark) : TeamTypeExtension.ToInt(TeamType.Light), TeamTypeExtension.ToInt(UnitManager.MyTeam), (int)MainSystem.level.mode, 0, BPPointMultiple);
		// A missing equipSkillList is passed as an empty list.
		GameBridge.ReceiveEntityList(0, num++, slotIndex++, handSlotCount, decks, 0, 0, TeamTypeExtension.ToInt(UnitManager.MyTeam), -1, trainingIndex, foilTrainingID, (equipSkillList ?? new int[0]).Length, equipSkillList ?? new int[0]);
		// Each ally deck is copied into an array and registered with the next usn and slot after
		// the player.
		if (allyDecks != null)
		{
			for (int i = 0; i < allyDecks.Count; i++)
			{
				int[] array = new int[allyDecks[i].Count];
				for (int j = 0; j < allyDecks[i].Count; j++)
				{
					array[j] = allyDecks[i][j];
				}
				GameBridge.ReceiveEntityList(0, num++, slotIndex++, handSlotCount, array, 1, 0, num2, -1);
			}
		}
		// Enemy slots restart at 0, while usns keep counting from where the allies stopped.
		slotIndex = 0;
		if (enemyDecks != null)
		{
			for (int k = 0; k < enemyDecks.Count; k++)
			{
				int[] array2 = new int[enemyDecks[k].Count];
				for (int l = 0; l < enemyDecks[k].Count; l++)
				{
					array2[l] = enemyDecks[k][l];
				}
				GameBridge.ReceiveEntityList(0, num++, slotIndex++, handSlotCount, array2, 1, 0, num3, -1);
			}
		}
		GameBridge.StartNavigation();
		GameBridge.StartWorld(0);
		// After the world starts, allies take slots from 1 (slot 0 is the player) and enemies take
		// slots from 0. Null allyDecks or enemyDecks create no entities.
		slotIndex = 1;
		num = Test.PLAYER_USN + 1;
		for (int m = 0; allyDecks != null && m < allyDecks.Count; m++)
		{
			// The slot is wrapped by the number of spawn slots, so with 3 slots, slot 4 spawns at
			// slot 1.
			int num4 = Info.data[num2 - 1].slot_spawns.Length;
			Vector3 position = Info.data[num2 - 1].slot_spawns[slotIndex % num4].spawns[0].position;
			UnitManager.CreateEntity(0, slotIndex, (num2 << 24) | allyDecks[m][0], position, Vector3.zero, num);
			// AI settings are looked up from the first deck entry divided by 100.
			AiInfoProperty aiInfo = GameBridge.GetAiInfo(1, allyDecks[m][0] / 100, 2);
			GameBridge.ActivateAiLeader_LevelofDifficulty(0, num, true, aiInfo.FUNCTION_TYPE, aiInfo.DIFFICULTY);
			num++;
			slotIndex++;
		}
		slotIndex = 0;
		for (int n = 0; enemyDecks != null && n < enemyDecks.Count; n++)
		{
			int num5 = Info.data[num3 - 1].slot_spawns.Length;
			Vector3 position2 = Info.data[num3 - 1].slot_spawns[slotIndex % num5].spawns[0].position;
			UnitManager.CreateEntity(0, slotIndex, (num3 << 24) | enemyDecks[n][0], position2, Vector3.zero, num);
			AiInfoProperty aiInfo2 = GameBridge.GetAiInfo(1, enemyDecks[n][0] / 100, 2);
			GameBridge.ActivateAiLeader_LevelofDifficulty(0, num, true, aiInfo2.FUNCTION_TYPE, aiInfo2.DIFFICULTY);
			num++;
			slotIndex++;
		}
	}

	public void StopGame()
	{
		if (MainSystem.config.isSingleMode)
		{
			GameBridge.StopNavigation();
		}
		IsRunning = false;
	}

	/// <summary>
	/// Passes every point of every way in the map info to the bitmap movability check for the
	/// current stage.
	/// </summary>
	public void CheckReportLevelWayPoint()
	{
		for (int i = 0; i < Info.ways.Length; i++)
		{
			for (int j = 0; j < Info.ways[i].points.Length; j++)
			{
				GameBridge.CheckMovableBitmap(MainSystem.level.stageId, Info.ways[i].points[j]);
			}
		}
	}

	/// <summary>
	/// Turns on only the theme whose index equals _themeId and turns the rest off; an id outside
	/// the list turns all off. Returns false when no theme list was built.
	/// </summary>
	public bool ApplyTheme(int _themeId)
	{
		if (themeList == null)
		{
			return false;
		}
		for (int i = 0; i < themeList.Length; i++)
		{
			bool flag = i == _themeId;
			ThemeItem themeItem = themeList[i];
			if (themeItem.transform != null)
			{
				themeItem.transform.gameObject.SetActive(flag);
			}
			if (themeItem.light != null)
			{
				themeItem.light.enabled = flag;
			}
			if (themeItem.sgre != null & flag)
			{
				themeItem.sgre.InitRenderSetting();
			}
			if (themeItem.mrs != null & flag)
			{
				themeItem.mrs.SetSceneSettings();
			}
			if (themeItem.mc != null & flag)
			{
				themeItem.mc.SetMaterialENV(MaterialChanger.MaterialENV.AR);
			}
		}
		return true;
	}

	public int GetThemeCount()
	{
		return themeList.Length;
	}

	/// <summary>
	/// The normal Levels folder is used when high-quality assets are forced or quality is below 2,
	/// otherwise Levels_low; level 3 with asset "A" gives "Levels/Level3/A".
	/// </summary>
	public static string GetPrefabPath(int _level, string _asset)
	{
		if (SWFA.Port.PortConfig.HighQualityAssets || MainSystem.GetQuality() < 2)
		{
			return $"Levels/Level{_level}/{_asset}";
		}
		return $"Levels_low/Level{_level}/{_asset}";
	}

	/// <summary>
	/// Always points at the Terrain prefab in the normal Levels folder, whatever the quality
	/// setting.
	/// </summary>
	public static string GetSimplePrefabPath(int _level)
	{
		return $"Levels/Level{_level}/Terrain.prefab";
	}

	/// <summary>
	/// Maps a resource type to a file under Levels_data; ResourceNavi with NAVIDATA "n" gives
	/// "Levels_data/NaviData/n.NavData.txt", and an unlisted type gives "Levels_data/".
	/// </summary>
	public static string GetDataPathByStageId(int _stageId, LevelResourceType resType)
	{
		StageListProperty stageList = GameBridge.GetStageList(_stageId);
		if (stageList == null)
		{
			Debug.LogError("EmptyStage:" + _stageId, null);
		}
		string text = null;
		switch (resType)
		{
		case LevelResourceType.ResourceImage:
			text = $"Image/{stageList.WAIT_IMG}.png";
			break;
		case LevelResourceType.ResourceNavi:
			text = $"NaviData/{stageList.NAVIDATA}.NavData.txt";
			break;
		case LevelResourceType.ResourceBitmap:
			text = $"NaviData/{stageList.NAVIDATA}.Bitmap.txt";
			break;
		case LevelResourceType.ResourceProbs:
			text = $"Info/{stageList.JSON}";
			break;
		case LevelResourceType.ResourceMinimapRGB:
			text = $"Minimap/{GameBridge.GetMinimapSpriteName(stageList.RESOURCE_LEVEL.Value)}.png";
			break;
		case LevelResourceType.ResourceMinimapA:
			text = $"Minimap/{GameBridge.GetMinimapSpriteName(stageList.RESOURCE_LEVEL.Value)}_alpha.png";
			break;
		}
		return $"Levels_data/{text}";
	}

	public void ShowSpawnArea()
	{
		// The tower spawn area is shown or hidden through its IsActive flag.
		TowerArea.IsActive = true;
	}

	public void HideSpawnArea()
	{
		TowerArea.IsActive = false;
	}

	/// <summary>
	/// The incoming fixedDest, not dest, becomes the segment end. If current lies inside a smart
	/// area, fixedDest stays as it is and 0 is returned. Otherwise every edge crossing of current
	/// to end is counted, and each crossing sets a point 95% of the way to it, with the last
	/// crossing kept; a crossing 10 units away gives a point 9.5 units along. An odd count moves
	/// fixedDest to that point. Two or more crossings return 1, fewer return 0.
	/// </summary>
	public int TestSmartArea(Vector3 dest, Vector3 current, ref Vector3 fixedDest)
	{
		int num = 0;
		Vector3 vector = Vector3.zero;
		dest = fixedDest;
		for (int i = 0; i < Info.smartareas.Length; i++)
		{
			MapInfo.SmartAreaData smartAreaData = Info.smartareas[i];
			// Starting from the last point makes the first edge tested the closing edge back to
			// point 0.
			Vector3 vec3q = smartAreaData.points[smartAreaData.points.Length - 1];
			if (ContainsPoint(smartAreaData.points, current))
			{
				fixedDest = dest;
				return 0;
			}
			for (int j = 0; j < smartAreaData.points.Length; j++)
			{
				Vector3 vec3q2 = smartAreaData.points[j];
				Vector3 intersection = Vector3.zero;
				if (LineSegementsIntersect(current, dest, vec3q, vec3q2, out intersection))
				{
					float magnitude = (intersection - current).magnitude;
					vector = current + (intersection - current).normalized * magnitude * 0.95f;
					num++;
				}
				vec3q = vec3q2;
			}
		}
		if (num % 2 != 0)
		{
			fixedDest = vector;
		}
		if (num <= 1)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns the crossing of current to dest with the area's edges that lies closest to current,
	/// compared by squared distance, or dest when no edge is crossed.
	/// </summary>
	public Vector3 GetNearestDestination(MapInfo.SmartAreaData area, Vector3 current, Vector3 dest)
	{
		float num = float.MaxValue;
		Vector3 result = dest;
		Vector3 vec3q = area.points[area.points.Length - 1];
		// Every edge, including the closing edge from the last point to the first, is tested.
		for (int i = 0; i < area.points.Length; i++)
		{
			Vector3 vec3q2 = area.points[i];
			Vector3 intersection = Vector3.zero;
			if (LineSegementsIntersect(current, dest, vec3q, vec3q2, out intersection) && num > (current - intersection).sqrMagnitude)
			{
				num = (current - intersection).sqrMagnitude;
				result = intersection;
			}
			vec3q = vec3q2;
		}
		return result;
	}

	/// <summary>
	/// Even-odd ray test on the x-z plane, ignoring y. Each edge whose z range holds p.z (lower end
	/// included, upper excluded, so a shared vertex is counted once) and whose crossing x is right
	/// of p.x flips the result.
	/// </summary>
	public static bool ContainsPoint(Vector3[] polyPoints, Vector3 p)
	{
		int num = polyPoints.Length - 1;
		bool result = false;
		for (int i = 0; i < polyPoints.Length; num = i++)
		{
			if ((polyPoints[i].z <= p.z && p.z < polyPoints[num].z) || (polyPoints[num].z <= p.z && p.z < polyPoints[i].z))
			{
				float num2 = (polyPoints[num].x - polyPoints[i].x) * (p.z - polyPoints[i].z) / (polyPoints[num].z - polyPoints[i].z) + polyPoints[i].x;
				if (p.x < num2)
				{
					result = !result;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Works in 2D on the x and z of the inputs. A zero cross of the two directions means the lines
	/// are parallel; if they are also collinear, overlap counts only when the flag is set.
	/// Otherwise num3 and num4 are the fractions along each segment, and both must lie in [0, 1].
	/// The intersection is returned with y set to 0.
	/// </summary>
	public static bool LineSegementsIntersect(Vector3 vec3p, Vector3 vec3p2, Vector3 vec3q, Vector3 vec3q2, out Vector3 intersection, bool considerCollinearOverlapAsIntersect = false)
	{
		Vector p = new Vector(vec3p);
		Vector p2 = new Vector(vec3p2);
		Vector q = new Vector(vec3q);
		Vector q2 = new Vector(vec3q2);
		intersection = default(Vector3);
		Vector vector = p2 - p;
		Vector vector2 = q2 - q;
		float num = vector.Cross(vector2);
		float num2 = (q - p).Cross(vector);
		if (Extensions.IsZero(num) && Extensions.IsZero(num2))
		{
			if (considerCollinearOverlapAsIntersect && ((0f <= (q - p) * vector && (q - p) * vector <= vector * vector) || (0f <= (p - q) * vector2 && (p - q) * vector2 <= vector2 * vector2)))
			{
				return true;
			}
			return false;
		}
		if (Extensions.IsZero(num) && !Extensions.IsZero(num2))
		{
			return false;
		}
		float num3 = (q - p).Cross(vector2) / num;
		float num4 = (q - p).Cross(vector) / num;
		if (!Extensions.IsZero(num) && 0f <= num3 && num3 <= 1f && 0f <= num4 && num4 <= 1f)
		{
			intersection = new Vector3(p.X + num3 * vector.X, 0f, p.Y + num3 * vector.Y);
			return true;
		}
		return false;
	}

	public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		Vector3 lhs = linePoint2 - linePoint1;
		Vector3 vector = Vector3.Cross(lineVec1, lineVec2);
		Vector3 vector2 = Vector3.Cross(lhs, lineVec2);
		// The lines meet only if they are coplanar (dot product near zero) and not parallel (cross
		// product's squared length above 0.0001); d is then the parameter along the first line.
		if (Mathf.Abs(Vector3.Dot(lhs, vector)) < 0.0001f && vector.sqrMagnitude > 0.0001f)
		{
			float d = Vector3.Dot(vector2, vector) / vector.sqrMagnitude;
			intersection = linePoint1 + lineVec1 * d;
			return true;
		}
		intersection = Vector3.zero;
		return false;
	}

	public bool InsideSmartArea(MapInfo.SmartAreaData area, Vector3 dest)
	{
		// A bounding box over the area's x and z is built first so that points outside it are
		// rejected before the polygon test.
		float num = area.points[0].x;
		float num2 = area.points[0].x;
		float num3 = area.points[0].z;
		float num4 = area.points[0].z;
		for (int i = 1; i < area.points.Length; i++)
		{
			Vector3 vector = area.points[i];
			num = Mathf.Min(vector.x, num);
			num2 = Mathf.Max(vector.x, num2);
			num3 = Mathf.Min(vector.z, num3);
			num4 = Mathf.Max(vector.z, num4);
		}
		if (dest.x < num || dest.x > num2 || dest.z < num3 || dest.z > num4)
		{
			return false;
		}
		bool result = false;
		int num5 = 0;
		int num6 = area.points.Length - 1;
		while (num5 < area.points.Length)
		{
			// The edge-crossing x is compared with dest.x, the same even-odd test as
			// ContainsPoint.
			if (area.points[num5].z > dest.z != area.points[num6].z > dest.z && dest.x < (area.points[num6].x - area.points[num5].x) * (dest.z - area.points[num5].z) / (area.points[num6].z - area.points[num5].z) + area.points[num5].x)
			{
				result = !result;
			}
			num6 = num5++;
		}
		return result;
	}
}
