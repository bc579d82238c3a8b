/*
 * Acts as a closed set of scene identifiers. A static table maps each name to one shared instance
 * holding the scene asset path, the global menu it belongs to, an out-game flag and an optional
 * entry check. The static properties and GetEnum read from that table, so every lookup of a name
 * yields the same object, and identity comparison is enough to tell scenes apart. When a check is
 * present, it shows a toast and returns false to refuse entry to a scene whose content is locked
 * or has ended.
 */
using System.Collections.Generic;

public class SceneEnum
{
    /// <summary>
    /// Takes the caller's parameter string, which the clan and mission checks use to tell entry
    /// routes apart, and returns true to allow entry.
    /// </summary>
    public delegate bool CheckContentsState(string parameter);
    /// <summary>
    /// The keys here are the names the properties below look up, so a key renamed here but not
    /// there makes that property return null. Entries without a fourth argument leave IsPossible
    /// null, meaning the scene has no entry check.
    /// </summary>
    static readonly Dictionary<string, SceneEnum> dicScene = new Dictionary<string, SceneEnum>
    {
        { "Main", new SceneEnum("Assets/_Scenes/main.unity", GlobalMenuEnum.None, false)},
        { "Logo", new SceneEnum("Assets/_Scenes/logo.unity", GlobalMenuEnum.None, false)},
        { "Title", new SceneEnum("Assets/_Scenes/title.unity", GlobalMenuEnum.None, false)},
        { "Lobby", new SceneEnum("Assets/_Scenes/lobby3.unity", GlobalMenuEnum.Lobby, true)},
        { "LobbyMenu", new SceneEnum("Assets/_Scenes/LobbyMenu3.unity", GlobalMenuEnum.None, true)},
        { "Deck", new SceneEnum("Assets/_Scenes/deck.unity", GlobalMenuEnum.DeckEdit, true)},
        { "Reward", new SceneEnum("Assets/_Scenes/Reward4.unity", GlobalMenuEnum.Reward, true)},
        { "Shop", new SceneEnum("Assets/_Scenes/Shop_2.0.unity", GlobalMenuEnum.Shop, true)},
        { "Mission", new SceneEnum("Assets/_Scenes/Mission.unity", GlobalMenuEnum.Mission, true,(CheckMissionState))},
        { "Betting", new SceneEnum("Assets/_Scenes/Colosseum.unity", GlobalMenuEnum.More, true)},
        { "Match", new SceneEnum("Assets/_Scenes/match_1.unity", GlobalMenuEnum.None, false)},
        { "Game", new SceneEnum("Assets/_Scenes/game.unity", GlobalMenuEnum.None, false)},
        { "Clan", new SceneEnum("Assets/_Scenes/Clan.unity", GlobalMenuEnum.Clan, true,(CheckClanState))},
        { "More", new SceneEnum("Assets/_Scenes/More.unity", GlobalMenuEnum.More, true) },
        { "UnRankedMatch", new SceneEnum("Assets/_Scenes/UnRankedMatch.unity", GlobalMenuEnum.Lobby, true) },
        { "RuneDungeonLobby", new SceneEnum("Assets/_Scenes/RuneDungeonLobby.unity", GlobalMenuEnum.Lobby, true, CheckRuneDungeonState) },
        { "RuneDungeonDeckEdit", new SceneEnum("Assets/_Scenes/RuneDungeonDeckEdit.unity", GlobalMenuEnum.Lobby, true) },
        { "ArcadeModeLobby", new SceneEnum("Assets/_Scenes/ArcadeModeLobby.unity", GlobalMenuEnum.Lobby, true, CheckArcadeModeState)},
        { "Tutorial_1", new SceneEnum("Assets/_Scenes/Tutorial_step1.unity", GlobalMenuEnum.None, false) },
        { "Tutorial_2", new SceneEnum("Assets/_Scenes/Tutorial_step2.unity", GlobalMenuEnum.None, false)},
        { "Tutorial_3", new SceneEnum("Assets/_Scenes/Tutorial_step3.unity", GlobalMenuEnum.None, false) },
        { "TutorialUnit", new SceneEnum("Assets/_Scenes/TutorialSelectUnit.unity", GlobalMenuEnum.None, false) },
        { "TrainingModeLobby", new SceneEnum("Assets/_Scenes/TrainingModeLobby.unity", GlobalMenuEnum.Lobby, true) },
        { "TrainingDeckEdit", new SceneEnum("Assets/_Scenes/TrainingDeckEdit.unity", GlobalMenuEnum.Lobby, true) },
        { "TrainingPvEChapterList", new SceneEnum("Assets/_Scenes/Training_PvEChapterList.unity", GlobalMenuEnum.Lobby, true) },
        { "Training", new SceneEnum("Assets/_Scenes/Training.unity", GlobalMenuEnum.None, false) },  
        { "Replay", new SceneEnum("Assets/_Scenes/Replay.unity", GlobalMenuEnum.None, false) },
        { "UnitPreview", new SceneEnum("Assets/_Scenes/UnitPreview.unity", GlobalMenuEnum.None, false) },
        { "PVEMode", new SceneEnum("Assets/_Scenes/game_PVEMode.unity", GlobalMenuEnum.Lobby, false) },
        { "EventShop", new SceneEnum("Assets/_Scenes/EventShop.unity", GlobalMenuEnum.Lobby, true, CheckCoinEventState) },

        { "BoardGameEvent", new SceneEnum("Assets/_Scenes/EventGame.unity", GlobalMenuEnum.Lobby, true, CheckBoardGameState) },
        
        { "Observer", new SceneEnum("Assets/_Scenes/Observer.unity", GlobalMenuEnum.None, false) },
        { "CardBook", new SceneEnum("Assets/_Scenes/Card_Book.unity", GlobalMenuEnum.More, true) },
        { "Collection", new SceneEnum("Assets/_Scenes/Collection.unity", GlobalMenuEnum.More, true) },
        { "Friends", new SceneEnum("Assets/_Scenes/Friends.unity", GlobalMenuEnum.More, true) },
        { "RuneGrow", new SceneEnum("Assets/_Scenes/Rune_grow.unity", GlobalMenuEnum.DeckEdit, true) },
        { "RuneGame", new SceneEnum("Assets/_Scenes/RuneGame.unity", GlobalMenuEnum.None, false) },
        { "Consumption", new SceneEnum("Assets/_Scenes/Credits_Consumption.unity", GlobalMenuEnum.None, true, CheckConsumptionState) },

    };

    /// <summary>
    /// Each property does a dictionary lookup and returns the instance stored in the table, never a
    /// new one, so comparing two results with ReferenceEquals is reliable.
    /// </summary>
    public static SceneEnum Consumption { get { return GetEnum("Consumption"); } }
    public static SceneEnum Main { get { return GetEnum("Main"); } }
    public static SceneEnum Logo { get { return GetEnum("Logo"); } }
    public static SceneEnum Title { get { return GetEnum("Title"); } }
    public static SceneEnum Lobby { get { return GetEnum("Lobby"); } }
    public static SceneEnum LobbyMenu { get { return GetEnum("LobbyMenu"); } }
    public static SceneEnum Deck { get { return GetEnum("Deck"); } }
    public static SceneEnum Reward { get { return GetEnum("Reward"); } }
    public static SceneEnum Shop { get { return GetEnum("Shop"); } }
    public static SceneEnum Mission { get { return GetEnum("Mission"); } }
    public static SceneEnum Betting { get { return GetEnum("Betting"); } }
    public static SceneEnum Match { get { return GetEnum("Match"); } }
    public static SceneEnum Game { get { return GetEnum("Game"); } }
    public static SceneEnum Clan { get { return GetEnum("Clan"); } }
    public static SceneEnum More { get { return GetEnum("More"); } }
    public static SceneEnum UnRankedMatch { get { return GetEnum("UnRankedMatch"); } }
    // 묻힌 무덤
    public static SceneEnum RuneDungeonLobby { get { return GetEnum("RuneDungeonLobby"); } }
    public static SceneEnum RuneDungeonDeckEdit { get { return GetEnum("RuneDungeonDeckEdit"); } }
    public static SceneEnum ArcadeModeLobby { get { return GetEnum("ArcadeModeLobby"); } }

    //튜토리얼 관련
    public static SceneEnum Tutorial_1 { get { return GetEnum("Tutorial_1"); } }
    public static SceneEnum Tutorial_2 { get { return GetEnum("Tutorial_2"); } }
    public static SceneEnum Tutorial_3 { get { return GetEnum("Tutorial_3"); } }
    public static SceneEnum TutorialUnit { get { return GetEnum("TutorialUnit"); } }
    
    //훈련 관련
    public static SceneEnum TrainingModeLobby { get { return GetEnum("TrainingModeLobby"); } }
    public static SceneEnum TrainingDeckEdit { get { return GetEnum("TrainingDeckEdit"); } }
    public static SceneEnum TrainingPvEChapterList { get { return GetEnum("TrainingPvEChapterList"); } }    
    public static SceneEnum Training { get { return GetEnum("Training"); } }
    
    // Replay
    public static SceneEnum Replay { get { return GetEnum("Replay"); } }

    //유닛 프리뷰
    public static SceneEnum UnitPreview { get { return GetEnum("UnitPreview"); } }
    public static SceneEnum PVEMode { get { return GetEnum("PVEMode"); } }

    //이벤트 관련
    public static SceneEnum EventShop { get { return GetEnum("EventShop"); } }
    public static SceneEnum BoardGameEvent { get { return GetEnum("BoardGameEvent"); } }

    //관전
    public static SceneEnum Observer { get { return GetEnum("Observer"); } }

    public static SceneEnum CardBook { get { return GetEnum("CardBook"); } }                    // 카드북
    public static SceneEnum Collection { get { return GetEnum("Collection"); } }                // 컬렉션
    public static SceneEnum Friends { get { return GetEnum("Friends"); } }                      // 친구 

    //룬 키우기
    public static SceneEnum RuneGrow { get { return GetEnum("RuneGrow"); } }
    public static SceneEnum RuneGame { get { return GetEnum("RuneGame"); } }


    /// <summary>
    /// Null for scenes registered without a check; invoking a null delegate throws, so it has to be
    /// tested before use.
    /// </summary>
    public CheckContentsState IsPossible;
    private string scene;
    private GlobalMenuEnum includeMenuEnum;
    public string ScenePath { get { return scene; } }
    public GlobalMenuEnum IncludeMenuEnum { get { return includeMenuEnum; } }

    /// <summary>
    /// Public and writable, so it can be changed after construction; IsOutGameScene returns
    /// whatever value it holds at that moment.
    /// </summary>
    public bool isOutGameScene = false;

    /// <summary>
    /// Private, so the only instances are the ones in the table, which is what keeps reference
    /// comparison valid.
    /// </summary>
    private SceneEnum(string _scene, GlobalMenuEnum _enum, bool _isOutGame, CheckContentsState _check = null)
    {
        scene = _scene;
        includeMenuEnum = _enum;
        IsPossible = _check;

        isOutGameScene = _isOutGame;
    }

    /// <summary>
    /// Returns null for an unknown name rather than throwing; a null name makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public static SceneEnum GetEnum(string name)
    {
        if (dicScene.ContainsKey(name) == false)
            return null;
        
        return dicScene[name];
    }

    /// <summary>
    /// Refuses entry once GameEvent.Token reports it is no longer ongoing, showing the event-ended
    /// toast. The board game and consumption checks below follow the same pattern with their own
    /// event and the same message key.
    /// </summary>
    public static bool CheckCoinEventState(string parameter)
    {
        if (MainSystem.user.GameEvent.Token.IsOngoing() == false)
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
            return false;
        }
        return true;
    }

    public static bool CheckBoardGameState(string parameter)
    {
        if (!MainSystem.user.GameEvent.BoardGame.IsOngoing())
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
            return false;
        }
        return true;
    }

    public static bool CheckConsumptionState(string parameter)
    {
        if (MainSystem.user.GameEvent.Consume.IsOngoing() == false)
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
            return false;
        }
        return true;
    }

    /// <summary>
    /// First requires that the user may join clans, putting the clan open tier into the message.
    /// After that, an empty parameter allows entry. "ClanList" allows entry only when the user has
    /// no clan (ClanId 0), and any other non-empty value only when the user has one. A null
    /// parameter is not equal to string.Empty, so it takes the last branch and needs clan
    /// membership.
    /// </summary>
    public static bool CheckClanState(string parameter)
    {
        if (MainSystem.user.IsCanJoinClan() == false)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_110"), GameBridge.Setting.CLAN_OPEN_TIER));
            return false;
        }
        //클랜 리스트에서 들어올 경우 제외
        if (parameter != string.Empty)
        {
            if (parameter == "ClanList")
            {
                if (MainSystem.user.ClanId != 0)
                {
                    MainSystem.ui.main.Popup.CreateToast("CLAN_WEB_RESPONSE_ERROR_157");
                    return false;
                }
            }
            else
            {
                if (MainSystem.user.ClanId == 0)
                {
                    MainSystem.ui.main.Popup.CreateToast("TIER_DONATION_GUIDE_1");
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Only the "TimeLimit" route is gated, and it is refused when the time-limited mission count
    /// is 0 or below; every other parameter, including an empty one, allows entry.
    /// </summary>
    public static bool CheckMissionState(string parameter)
    {
        if (parameter != string.Empty)
        {
            if (parameter == "TimeLimit")
            {
                if (MainSystem.mission.TimelimitMissionsCount <= 0)
                {
                    MainSystem.ui.main.Popup.CreateToast("MISSION_MSG_EMPTY");
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Compares the user's highest tier with the arcade open tier. For example, with an open tier
    /// of 5, a highest tier of 4 is refused and the toast shows 5, while a highest tier of 5 is
    /// allowed.
    /// </summary>
    public static bool CheckArcadeModeState(string parameter)
    {
        if (MainSystem.user.HighestTier < GameBridge.Setting.ARCADE_OPEN_TIER)
        {
            MainSystem.ui.main.Popup.CreateToast( string.Format ( StringTable.Get( "LOCK_MSG_ARCADE" ), GameBridge.Setting.ARCADE_OPEN_TIER));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same rule as the arcade check, using the dungeon open tier and its own message.
    /// </summary>
    public static bool CheckRuneDungeonState(string parameter)
    {
        if (MainSystem.user.HighestTier < GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("DUNGEON_NOTICE_LIMIT_TIER_NEW"), GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER)); 
            return false;
        }
        return true;
    }


    /// <summary>
    /// Lets an instance be used where a string is expected and yields the asset path, not the table
    /// key. A null instance, such as GetEnum's result for an unknown name, throws
    /// NullReferenceException here.
    /// </summary>
    public static implicit operator string(SceneEnum _value)
    {        
        return _value.scene;
    }

    /// <summary>
    /// Identity comparison against the shared Logo and Title instances; only these two count as
    /// title scenes.
    /// </summary>
    public bool IsTitleScene()
    {
        if (object.ReferenceEquals(SceneEnum.Logo, this) || object.ReferenceEquals(SceneEnum.Title, this))
            return true;

        return false;
    }

    public bool IsOutGameScene()
    {
        return isOutGameScene;
    }

    /// <summary>
    /// Matches by table key, not by path: it returns true only when this is the very instance
    /// stored under that name, and false for unknown names. It overloads object.Equals rather than
    /// overriding it.
    /// </summary>
    public bool Equals(string _name)
    {
        if(dicScene.ContainsKey(_name) == false)
        {
            return false;           
        }

        SceneEnum item = dicScene[_name];
        return object.ReferenceEquals(this, item);                
    }
}
