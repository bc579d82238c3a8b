using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DraveLio;
using Program.Tests.Clients;
using Program.Tests.Sdk;
using UnityEngine;
using Xunit;

namespace Program.Tests.Core {
// The scenes' UI roots as the game registers them (SceneUIRoot's Awake and OnDestroy) under the main UI that Main
// set, and looked up as the game looks them up (MainSystem.ui.current, Get<T>).
[Collection("Game")]
public class UITests : IClassFixture<StartedGame> {
    sealed class MenuRoot : SceneUIRoot { }
    sealed class BattleRoot : SceneUIRoot { }

    [Fact]
    public void SceneRootsRegisterOnAwakeTheLastIsCurrentAndADestroyedOneIsForgotten() {
        Assert.NotNull(MainSystem.ui.main);
        var menu = new GameObject("menu");
        var sceneCamera = new GameObject("camera");
        sceneCamera.AddComponent<UICamera>();
        sceneCamera.transform.parent = menu.transform;
        MenuRoot menuRoot = menu.AddComponent<MenuRoot>();
        BattleRoot battleRoot = new GameObject("battle").AddComponent<BattleRoot>();
        Main main = MainSystem.ui.main;
        try {
            Assert.Same(battleRoot, MainSystem.ui.current);
            Assert.Same(menuRoot, MainSystem.ui.Get<MenuRoot>());
            Assert.Same(battleRoot, MainSystem.ui.Get<SceneUIRoot>());
            // The scene's own UI camera gives way to the main UI's.
            Assert.False(sceneCamera.activeSelf);

            // OnDestroy clears the main UI's mission toast, a prefab the player stand-in does not make: the roots
            // are destroyed here as after the main UI has gone.
            MainSystem.ui.main = null;
            UnityEngine.Object.DestroyImmediate(battleRoot.gameObject);
            Assert.Same(menuRoot, MainSystem.ui.current);
            Assert.Null(MainSystem.ui.Get<BattleRoot>());
        }
        finally {
            if (battleRoot != null) UnityEngine.Object.DestroyImmediate(battleRoot.gameObject);
            UnityEngine.Object.DestroyImmediate(menu);
            MainSystem.ui.main = main;
        }
        Assert.Null(MainSystem.ui.Get<MenuRoot>());
    }
}

// The game's data tables as the server's CSV sync loads them (GameBridge.SyncCSVData -> CSV.Read): the header row
// names the columns, each later line is a row split on plain commas.
[Collection("Game")]
public class DataTableTests {
    static List<string> Errors(Action load) {
        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Application.logMessageReceived += onLog;
        try { load(); } finally { Application.logMessageReceived -= onLog; }
        return errors;
    }

    [Fact]
    public void TheSyncedTableIsReadByHeaderNameIntoTheGamesLookups() {
        List<string> errors = Errors(() => GameBridge.SyncCSVData(new WWWResponse.SyncClientCSV.ClientCSV {
            MISSION_LIST = "MISSION_Value,MISSION_List_ID,MISSION_Group_ID,MISSION_REWARD_TYPE\r\n7,301,30,0\r\n9,309,30,1\r\n",
        }));
        Assert.Empty(errors);
        Assert.Equal(7, GameBridge.GetMissionInfoData(301).MISSION_Value);
        Assert.Equal(309, GameBridge.GetGroupMissionID(30));
        Assert.Null(GameBridge.GetMissionInfoData(999));
    }

    [Fact]
    public void UnknownColumnsBlankLinesBadCellsAndRepeatedKeysAreReadAsTheGameMeans() {
        List<string> errors = Errors(() => GameBridge.SyncCSVData(new WWWResponse.SyncClientCSV.ClientCSV {
            MISSION_LIST = "MISSION_List_ID,NOTE,MISSION_Value,MISSION_Type\n\n401,x,abc,3\n\n402,y,,4\n402,z,6,5\n",
        }));
        // An unknown column is skipped; a blank line is no row; a cell that fails is logged and left at its
        // default, the rest of its row still read; an empty cell is 0; a repeated key keeps the last row.
        Assert.Single(errors);
        Assert.Contains("column: MISSION_Value", errors[0]);
        MissionInfoData bad = GameBridge.GetMissionInfoData(401);
        Assert.Equal((0, 3), (bad.MISSION_Value, bad.MISSION_Type));
        Assert.Equal((6, 5), (GameBridge.GetMissionInfoData(402).MISSION_Value, GameBridge.GetMissionInfoData(402).MISSION_Type));
        Assert.Equal(2, GameBridge.GetMissionInfos().Count);
    }

    [Fact]
    public void ARankPastEveryThresholdGetsTheLastRankingReward() {
        FieldInfo field = typeof(GameBridge).GetField("rankingRewardDic", BindingFlags.NonPublic | BindingFlags.Static);
        object old = field.GetValue(null);
        var table = new ListMap<int, RankingRewardData>();
        foreach (var (id, rank) in new[] { (1, 1), (2, 10), (3, 100) })
            table[id] = new RankingRewardData { REWARD_ID = id, RANK_TYPE = (int)RewardData.RankType.Number, RANK = rank };
        field.SetValue(null, table);
        try {
            Assert.Equal(2, GameBridge.GetRankingRewardID(7, 0f));
            Assert.Equal(3, GameBridge.GetRankingRewardID(500, 0f));
            Assert.Equal(3, GameBridge.GetRankingRewardData(500, 0f).REWARD_ID);
        }
        finally { field.SetValue(null, old); }
    }
}

// The extracted language file as Title loads it (StringTable.LoadLanguage): rows "TAG,text" indexed by byte
// offset and read on demand.
[Collection("Game")]
public class StringTableTests : IClassFixture<StartedGame> {
    [Fact]
    public void LoadedRowsAreReadByTagWithTheirWholeTextAndMissingTagsFallBack() {
        string file = Path.Combine(MainSystem.GetDataPath(), "string", "language", StringTable.GetLanguageCode(Language.English).ToLower() + ".csv");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, Encoding.UTF8.GetBytes("TIME_DAY,{0} days\r\nGREETING,안녕, 친구\\nwelcome\r\n\r\nTIME_DAY,again\nLAST,end"));
        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += onLog;
        try {
            StringTable.LoadLanguage(Language.English);
            Assert.Equal("안녕, 친구\nwelcome", StringTable.Get("GREETING"));
            Assert.Equal("end", StringTable.Get("LAST"));
            // A repeated tag keeps its first row and is logged.
            Assert.Equal("{0} days", StringTable.Get("TIME_DAY"));
            Assert.Single(errors);
            Assert.Equal("NO_SUCH_TAG", StringTable.Get("NO_SUCH_TAG"));
            Assert.Equal("fallback", StringTable.Get("NO_SUCH_TAG", "fallback"));
        }
        finally {
            Application.logMessageReceived -= onLog;
            StringTable.Close();
        }
    }

    // A switch to a language whose file is not extracted yet (Title loads the chosen language before it extracts the
    // file) keeps none of the earlier language's rows: lookups fall back instead of showing the earlier language.
    [Fact]
    public void SwitchingToALanguageWithoutAFileDropsTheEarlierLanguagesRows() {
        string dir = Path.Combine(MainSystem.GetDataPath(), "string", "language");
        string english = Path.Combine(dir, StringTable.GetLanguageCode(Language.English).ToLower() + ".csv");
        string german = Path.Combine(dir, StringTable.GetLanguageCode(Language.German).ToLower() + ".csv");
        Directory.CreateDirectory(dir);
        File.WriteAllText(english, "GREETING,Hello");
        File.Delete(german);
        try {
            StringTable.LoadLanguage(Language.English);
            Assert.Equal("Hello", StringTable.Get("GREETING"));
            StringTable.LoadLanguage(Language.German);
            Assert.Equal("GREETING", StringTable.Get("GREETING"));
        }
        finally {
            StringTable.LoadLanguage(Language.English);
            StringTable.Close();
        }
    }

    // An inbox ladder reward as NoticePopup shows it (MessageItem.UpdateUI): its title names the faction the
    // message's first parameter gives.
    [Fact]
    public void ALightFactionLadderRewardIsTitledWithTheFactionsName() {
        string file = Path.Combine(MainSystem.GetDataPath(), "string", "language", StringTable.GetLanguageCode(Language.English).ToLower() + ".csv");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "LADDER_TITLE,{0} season reward\nFACTION_2,Light Side\nLOBBY_MODE_CATEGORY_RANKED_BATTLE,Ranked battle");
        GameBridge.SyncCSVData(new WWWResponse.SyncClientCSV.ClientCSV { INBOX_LIST = "MSG_CATEGORY,MSG_TYPE,TITLE_KEY,DESC_KEY\n12,0,LADDER_TITLE,LADDER_DESC" });
        // The item's serialized parts, as its prefab holds them.
        var go = new GameObject("message");
        go.SetActive(false);
        var item = go.AddComponent<NoticeUI.MessageItem>();
        void Set(string field, object value) => typeof(NoticeUI.MessageItem).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, value);
        UILabel title = go.AddComponent<UILabel>();
        Set("titleLabel", title);
        foreach (string label in new[] { "messageLabel", "timeLabel", "itemLabel" }) Set(label, go.AddComponent<UILabel>());
        foreach (string toggle in new[] { "timeToggle", "itemToggle", "itemDefaultToggle", "itemCardToggle", "itemCardSelectToggle", "replayToggle" }) Set(toggle, new GameObject(toggle));
        Set("runeIconToggle", go.AddComponent<UIToggle>());
        var sprite = go.AddComponent<PackImgSetting>();
        sprite.SetSprite(go.AddComponent<UISprite>());
        Set("itemDefaultSprite", sprite);
        Set("timeColor", new Color[3]);
        go.SetActive(true);
        try {
            StringTable.LoadLanguage(Language.English);
            item.UpdateUI(new WWWResponse.GetMessageList.Message { category = 12, type = 0, parameter = "[\"2\",\"5\"]", expire_time = TimerManager.currServerTime + 3600 });
            Assert.Equal("Light Side season reward", title.text);
        }
        finally {
            StringTable.Close();
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}

// A table's numbers are kept in the secure holders (NmInt, NmFloat, ...) that CSV.Read fills: in the anti-cheat
// store when the server info had security on as they were made, else in the holder itself.
[Collection("Game")]
public class SecureValueTests : IClassFixture<StartedGame> {
    [Fact]
    public void ATableReadBeforeSecurityTurnsOnKeepsItsValues() {
        bool security = MainSystem.server.security_yn;
        try {
            MainSystem.server.security_yn = false;
            CSV.Read("FORM_ID,TIME_INTERVAL\n4,1.5\n", out FormationProperty[] rows);
            // The server info after login turns security on.
            MainSystem.server.security_yn = true;
            Assert.Equal(4, rows[0].GetKey());
            Assert.Equal(1.5f, rows[0].TIME_INTERVAL.Value);
            Assert.True(rows[0].FORM_ID.Add(1));
            Assert.Equal(5, rows[0].FORM_ID.Value);
        }
        finally { MainSystem.server.security_yn = security; }
    }
}

// Action codes are the animator hashes of the actions' animation names (Actor_Common compares codes, SimpleActor
// plays Parameter.ToString(code)); days turn at 00:00 UTC of the server time.
[Collection("Game")]
public class ParameterAndTimeTests {
    [Fact]
    public void AnActionCodeIsTheAnimatorHashOfItsNameAndTurnsBackIntoIt() {
        Assert.Equal(Animator.StringToHash("attack"), Parameter.attack);
        Assert.Equal("walk", Parameter.ToString(Parameter.walk));
        Assert.Equal("freeze", Parameter.ToString(Animator.StringToHash("freeze")));
        Assert.Null(Parameter.ToString(Animator.StringToHash("not an action")));
    }

    [Fact]
    public void TheRemainderOfTheDayRunsToTheNextMidnightUtcOfTheServerTime() {
        long saved = TimerManager.lastServerTime;
        try {
            long midnight = TimeUtil.ConvertToTimestamp(new DateTime(2027, 3, 1, 0, 0, 0, DateTimeKind.Utc));
            TimerManager.lastServerTime = midnight - 90;
            Assert.InRange(TimeUtil.GetRemainNextDay(), 89, 90);
            TimerManager.lastServerTime = midnight;
            Assert.InRange(TimeUtil.GetRemainNextDay(), 86399, 86400);
        }
        finally { TimerManager.lastServerTime = saved; }
    }

    // The attendance refresh (GameEventData.ReserverNextAttandanceRewardByCached) waits as long as
    // GetExpireTimeByCached says: a 7-day attendance that has ended, or never ends, has no expiry to wait for.
    [Fact]
    public void AnEndedOrEndlessAttendanceHasNoExpiryToRefreshAt() {
        long saved = TimerManager.lastServerTime;
        try {
            TimerManager.lastServerTime = 1800000000;
            var events = new GameEventData();
            foreach (var (end, min, max) in new[] { (1800000600L, 599L, 600L), (1799999940L, 31536000L, 31536000L), (-1L, 31536000L, 31536000L) }) {
                events.SevenDaysAttendance.ReadFromResponse(new WWWResponse.RefreshInfo.Event.Attendance {
                    exist_event = 1, event_end_time = end, title_text = "title", event_msg = "message" });
                Assert.InRange(events.GetExpireTimeByCached(), min, max);
            }
        }
        finally { TimerManager.lastServerTime = saved; }
    }

    // A time packet (UnitManager's time mode change) sets the server time in milliseconds; two within one second
    // leave the clock in that second.
    [Fact]
    public void TwoServerTimesWithinOneSecondKeepTheClockInThatSecond() {
        long saved = TimerManager.lastServerTime;
        try {
            TimerManager.updateLastServerTimeByMS(1800000000500L);
            TimerManager.updateLastServerTimeByMS(1800000000600L);
            Assert.Equal(1800000000L, TimerManager.currServerTime);
        }
        finally { TimerManager.lastServerTime = saved; }
    }
}

// Music as the screens change it (AudioManager.PlayBGM fades the playing track out, then the next one in); while a
// video is recorded the music's level is 0.
[Collection("Game")]
public class MusicTests : IClassFixture<StartedGame> {
    [Fact]
    public void ATrackChangedWhileAVideoIsRecordedStillPlaysTheNextTrack() {
        var manager = UnityEngine.Object.FindObjectOfType<AudioManager>();
        var bgm = (AudioSource)typeof(AudioManager).GetField("bgmPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        var lobby = new AudioClip { name = "lobby" };
        var battle = new AudioClip { name = "battle" };
        try {
            AudioManager.PlayBGM(lobby);
            for (int i = 0; i < 60; i++) UnityEngine.PlayerLoopHost.Step(1f / 30);
            Assert.Same(lobby, bgm.clip);
            // Recording starts and the screen changes before the music's level was polled down to 0.
            AudioManager.videoRecording = true;
            AudioManager.PlayBGM(battle);
            for (int i = 0; i < 60; i++) UnityEngine.PlayerLoopHost.Step(1f / 30);
            Assert.Same(battle, bgm.clip);
            Assert.True(bgm.isPlaying);
        }
        finally {
            AudioManager.videoRecording = false;
            AudioManager.StopBGM();
            for (int i = 0; i < 30; i++) UnityEngine.PlayerLoopHost.Step(1f / 30);
        }
    }
}

// In-game notices as a scripted PVE step posts them (Game_PVEMode.AddAletMessage -> AlertSystem): the messages show
// in turn, and when one's tween ends (EndTweener) the callback it was posted with runs, so the step can go on.
[Collection("Game")]
public class AlertTests : IClassFixture<StartedGame> {
    [Fact]
    public void EachQueuedMessageRunsItsOwnCallbackWhenItEnds() {
        var go = new GameObject("alert");
        var tween = new GameObject("tween");
        tween.transform.parent = go.transform;
        AlertSystem alert = go.AddComponent<AlertSystem>();
        alert.m_AlertLabel = go.AddComponent<UILabel>();
        alert.m_AlertTweener = tween.AddComponent<TweenAlpha>();
        var ended = new List<string>();
        try {
            alert.SetAlertMessage("STEP_GOAL", Color.white, 0, () => ended.Add("goal"));
            alert.SetAlertMessage("TOWER_HIT", Color.red, 1);
            alert.EndTweener();
            Assert.Equal(new[] { "goal" }, ended);
            alert.EndTweener();
            Assert.Equal(new[] { "goal" }, ended);
        }
        finally { UnityEngine.Object.DestroyImmediate(go); }
    }
}

// The alert popup as PopupManager.CreatePopup fills it (AlertPopup.UpdateUI): its button grid is laid out for the
// buttons the alert type shows, also when a shown alert is filled again with one button instead of two, or two
// instead of one.
[Collection("Game")]
public class AlertPopupTests : IClassFixture<StartedGame> {
    [Fact]
    public void TheButtonGridIsLaidOutForTheButtonsOfTheTypeShown() {
        var go = new GameObject("alert");
        AlertPopup alert = go.AddComponent<AlertPopup>();
        void Set(string field, object value) => typeof(AlertPopup).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(alert, value);
        UIGrid grid = NGUITools.AddChild<UIGrid>(go);
        grid.pivot = UIWidget.Pivot.Center;
        UILabel ok = NGUITools.AddChild<UILabel>(grid.gameObject), cancel = NGUITools.AddChild<UILabel>(grid.gameObject);
        Set("childPanelList", new UIPanel[0]);
        Set("defaultLabel", NGUITools.AddChild<UILabel>(go));
        Set("buttonGrid", grid);
        Set("okToggle", ok.gameObject);
        Set("okLabel", ok);
        Set("cancelToggle", cancel.gameObject);
        Set("cancelLabel", cancel);
        try {
            PlayerLoopHost.Step(0.02f);     // shown: the grid has laid out both buttons
            alert.UpdateUI(AlertEnum.OK, "MSG_OK", true);
            Assert.Equal(0f, ok.transform.localPosition.x);
            alert.UpdateUI(AlertEnum.YES_NO, "MSG_YES_NO", true);
            Assert.Equal((-100f, 100f), (ok.transform.localPosition.x, cancel.transform.localPosition.x));
        }
        finally { UnityEngine.Object.DestroyImmediate(go); }
    }
}

// A shop slot's product (CardProductData, as ShopData reads the card tab's slots): an extended card is shown by its
// card image, as a card is and as its name is read for both.
[Collection("Game")]
public class CardProductDataTests {
    [Fact]
    public void AnExtendedCardSlotShowsTheCardsImage() {
        var goods = new WWWResponse.Shop.Resource_ShopGoods();
        var card = new CardProductData(new WWWResponse.Shop.Product { goods_value = 2101, item_type = (int)ProductEnum.Card, item_qty = 3000 }, goods);
        var extended = new CardProductData(new WWWResponse.Shop.Product { goods_value = 2101, item_type = (int)ProductEnum.ExtendCard, item_qty = 3000 }, goods);
        Assert.Equal(card.ProductImage, extended.ProductImage);
    }
}

// The pool of game objects (GameObjectPool) as effects use it: an FX with a destroy delay (FX.cs) stays in use until
// its delayed delete has run, also when it was already inactive when deleted.
[Collection("Game")]
public class GameObjectPoolTests {
    [Fact]
    public void AnInactiveObjectDeletedWithADelayIsNotHandedOutAgainAtOnce() {
        var prefab = new GameObject("pooled fx");
        bool quitting = MainSystem.isDestroyingApplication;     // an earlier test's Stop leaves the game quitting
        MainSystem.isDestroyingApplication = false;
        try {
            GameObject fx = GameObjectPool.New(prefab);
            GameObjectPool.SetDestroyDelayTime(fx, 1f);
            fx.SetActive(false);
            GameObjectPool.Delete(fx);
            Assert.NotSame(fx, GameObjectPool.New(prefab));
        }
        finally {
            GameObjectPool.Clear(prefab);
            UnityEngine.Object.DestroyImmediate(prefab);
            MainSystem.isDestroyingApplication = quitting;
        }
    }
}

// Coroutines run by TordeVia.SWCoroutineManager as screens use them (IngameResultPopup stops one by its handle, and
// later all of its own): one stopped by its handle is still listed until the next Update, and stopping all skips it.
[Collection("Game")]
public class SWCoroutineTests {
    [Fact]
    public void StoppingAllAfterOneWasStoppedByItsHandleStopsTheRest() {
        IEnumerator<object> Forever() { while (true) yield return null; }
        var go = new GameObject("sw coroutines");
        try {
            TordeVia.SWCoroutine first = TordeVia.SWCoroutineManager.StartSWCoroutine(go, Forever());
            TordeVia.SWCoroutine second = TordeVia.SWCoroutineManager.StartSWCoroutine(go, Forever());
            TordeVia.SWCoroutineManager.StopSWCoroutine(go, first);
            TordeVia.SWCoroutineManager.StopAllSWCoroutines(go);
            Assert.True(second.IsDone);
        }
        finally { UnityEngine.Object.DestroyImmediate(go); }
    }
}

// A list that keeps a few row objects and hands each the index it shows (UICustomScrollView, as the clan pages use
// it): a list that starts empty and then gets its data (AddItem) makes rows only up to the view minus two lines, and
// UpdateItem refreshes the rows that exist, each with its own index.
[Collection("Game")]
public class CustomScrollViewTests {
    [Fact]
    public void RowsAddedToAnEmptyListAreRefreshedWithTheirOwnIndices() {
        var view = new GameObject("scroll", typeof(UIPanel), typeof(UICustomScrollView));
        var prefab = new GameObject("row");
        try {
            var scroll = view.GetComponent<UICustomScrollView>();
            scroll.Grid = NGUITools.AddChild<UIGrid>(view);
            scroll.Grid.cellWidth = 100f;       // 300 wide: 3 cells and 2 spare, rows made while fewer than 3
            scroll.TemplatePrefab = prefab;
            PlayerLoopHost.Step(0.02f);         // the panel starts
            var shown = new List<(int row, int index)>();
            scroll.Init(0, (node, index) => shown.Add((node.Index, index)));
            scroll.AddItem(4);
            shown.Clear();
            scroll.UpdateItem();
            Assert.Equal(3, shown.Count);
            Assert.All(shown, s => Assert.Equal(s.row, s.index));
        }
        finally {
            UnityEngine.Object.DestroyImmediate(view);
            UnityEngine.Object.DestroyImmediate(prefab);
        }
    }
}

// A bot's deck comes again after a game as packed entries, card id times 100 plus level (Game's game over,
// UnitManager.SyncBotUnitList -> MainSystem.ChangeUserDeckData): its leader card stays the plain card id.
[Collection("Game")]
public class MatchUserTests {
    [Fact]
    public void ABotsResentDeckKeepsItsPlainLeaderCard() {
        MainSystem.ClearMatchUser();
        try {
            // Listed as AddMatchUser lists it (its unit tables are not loaded here).
            MainSystem.matchUserList.Add(new MatchUserData(501, "bot", TeamType.Light, new[] { 210101 }));
            Assert.True(MainSystem.ChangeUserDeckData(501, new List<int> { 210125, 220301 }));
            Assert.True(MainSystem.GetMatchUserData(501, out MatchUserData? bot));
            Assert.Equal(2101, bot.Value.cardId);
        }
        finally { MainSystem.ClearMatchUser(); }
    }
}

// Reward toasts of a PvE chapter's missions (TrainingPvEChapterInfo.ShowReceiveMessage) on the popups' shared
// MissionToast: a reward that comes while a toast shows waits in the queue and shows when that toast ends.
[Collection("Game")]
public class TrainingPvEChapterInfoTests : IClassFixture<StartedGame> {
    [Fact]
    public void ARewardThatComesWhileAToastShowsIsShownWhenThatToastEnds() {
        var go = new GameObject("toast");
        var toast = go.AddComponent<Mission.MissionToast>();
        foreach (FieldInfo f in typeof(Mission.MissionToast).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            if (f.FieldType == typeof(GameObject)) f.SetValue(toast, new GameObject(f.Name));
        toast.rewardIcon_Goods = go.AddComponent<UISprite>();
        toast.rewardAmount = go.AddComponent<UILabel>();
        toast.alpha = go.AddComponent<TweenAlpha>();
        var popupRoot = new GameObject("Popup"); popupRoot.SetActive(false);
        PopupManager popup = MainSystem.ui.main.Popup;
        MainSystem.ui.main.Popup = popupRoot.AddComponent<PopupManager>();
        MainSystem.ui.main.Popup.toastMission = toast;
        var chapter = new GameObject("chapter").AddComponent<TrainingPvE.TrainingPvEChapterInfo>();
        try {
            chapter.ShowReceiveMessage(0, (int)ProductEnum.Gold, 100);
            chapter.ShowReceiveMessage(0, (int)ProductEnum.Gold, 200);
            toast.OnFinished();
            Assert.True(toast.Enable);
            toast.OnFinished();
            Assert.False(toast.Enable);
        }
        finally {
            UnityEngine.Object.DestroyImmediate(chapter.gameObject);
            MainSystem.ui.main.Popup = popup;
            UnityEngine.Object.DestroyImmediate(popupRoot);
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}

// A tutorial checklist row as TutorialGame counts its mission up (TutorialMissionCheck.UpdateMission): at the
// maximum the completion fade plays and, once it ends, completeEvent lets the tutorial go on. The completion effect
// object is optional (Initialize, SetRenderQueue), so a row made without one completes too.
[Collection("Game")]
public class TutorialMissionCheckTests : IClassFixture<StartedGame> {
    [Fact]
    public void ARowWithoutACompletionEffectStillFadesInAndReportsItsCompletion() {
        var go = new GameObject("mission row");
        var mark = new GameObject("complete mark");
        TutorialMissionCheck row = go.AddComponent<TutorialMissionCheck>();
        row.maxCount = 1;
        row.missionCount = go.AddComponent<UILabel>();
        row.completeMark = mark;
        row.completeAlpha = go.AddComponent<TweenAlpha>();
        row.completeAlpha.duration = 0.2f;
        row.updateEffect = go.AddComponent<TweenScale>();
        int completed = 0;
        row.completeEvent += () => completed++;
        try {
            row.Initialize();
            row.UpdateMission(1);
            PlayerLoopHost.Step(0.3f);
            Assert.True(mark.activeSelf);
            Assert.Equal(1, completed);
            Assert.True(row.IsComplete());
        }
        finally {
            UnityEngine.Object.DestroyImmediate(go);
            UnityEngine.Object.DestroyImmediate(mark);
        }
    }
}

// A lobby banner as LobbyBanner hands it a new image (LobbyBannerItem.SetData -> RawTextureDownloader.DownloadBanner):
// a request that comes while the last one still loads stops it, and no busy sprite of either stays on the banner,
// here when the CDN can't be reached and the second shows its failed marker.
[Collection("Game")]
public class RawTextureDownloaderTests : IClassFixture<StartedGame> {
    [Fact]
    public void ABannerRequestedWhileTheLastStillLoadsLeavesNoBusySprite() {
        // The start's change away from the main scene drops the loaded assets (MainSystem.ClearScene) in its first
        // frames; the indicator prefabs, which the bundles would hold, are loaded after it.
        for (int i = 0; i < 10; i++) PlayerLoopHost.Step();
        var prefabs = (ListMap<string, ResourceManager.IAsyncRequest>)typeof(ResourceManager).GetField("create_request_list", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var sprites = new[] { new GameObject("Downloading"), new GameObject("Failed") };
        foreach (GameObject sprite in sprites)
            prefabs.Add("UI/Downloader/" + sprite.name + ".prefab", new ResourceManager.ResourceSyncRequest(sprite.AddComponent<UISprite>()));
        string cdn = MainSystem.server.cdn_server;
        MainSystem.server.cdn_server = "http://127.0.0.1:" + GameRun.ClosedPort();
        var go = new GameObject("banner");
        UITexture banner = go.AddComponent<UITexture>();
        RawTextureDownloader downloader = go.AddComponent<RawTextureDownloader>();
        bool failed = false;
        try {
            downloader.DownloadBanner(banner, Guid.NewGuid().ToString("N") + ".png", null, null);
            downloader.DownloadBanner(banner, Guid.NewGuid().ToString("N") + ".png", null, () => failed = true);
            Assert.True(LocalServer.Until(() => failed));
            PlayerLoopHost.Step();
            var shown = new List<string>();
            foreach (Transform child in banner.transform) shown.Add(child.name);
            Assert.Equal(new[] { "Failed" }, shown.Select(n => n.Replace("(Clone)", "")));
        }
        finally {
            MainSystem.server.cdn_server = cdn;
            foreach (GameObject sprite in sprites) {
                prefabs.Remove("UI/Downloader/" + sprite.name + ".prefab");
                UnityEngine.Object.DestroyImmediate(sprite);
            }
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}

// A shop slot's unlock animation (Product.UpdateUI -> ProductCard_TierInfo.OpenEvent) holds the UI camera's input while
// its gauge fills; a card hidden before the gauge is full gives the input back.
[Collection("Game")]
public class ProductCardTierInfoTests : IClassFixture<StartedGame> {
    [Fact]
    public void ACardHiddenWhileItsGaugeFillsGivesTheCameraInputBack() {
        var go = new GameObject("tier info");
        var gauge = new GameObject("gauge");
        ProductCard_TierInfo info = go.AddComponent<ProductCard_TierInfo>();
        void Set(string field, object value) => typeof(ProductCard_TierInfo).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(info, value);
        Set("openTweener", go.AddComponent<TweenAlpha>());
        Set("unlockGaugeObject", gauge);
        Set("unlockGaugeImg", go.AddComponent<UISprite>());
        try {
            DisableCameraEventScope.Clear();     // no lock of the boot left, only the card's own
            info.OpenEvent(null);
            PlayerLoopHost.Step(0.1f);
            Assert.False(MainSystem.ui.camera.IsEnableEventMask());
            go.SetActive(false);
            Assert.True(MainSystem.ui.camera.IsEnableEventMask());
        }
        finally {
            UnityEngine.Object.DestroyImmediate(go);
            UnityEngine.Object.DestroyImmediate(gauge);
            DisableCameraEventScope.Clear();
        }
    }
}

// The rune dungeon's reward guide as RuneDungeonLobby.OnClick_Reward opens it (SetRewardGuideMode, UpdateUI): a reward
// table with no rows still gives the guide its text.
[Collection("Game")]
public class RuneDungeonAdditionalRewardPopupTests {
    [Fact]
    public void TheGuideOfAnEmptyRewardTableStillGetsItsText() {
        FieldInfo table = typeof(GameBridge).GetField("runeDungeonRewardList", BindingFlags.NonPublic | BindingFlags.Static);
        object old = table.GetValue(null);
        CSV.Read("DUNGEON_REWARD_ID,GOODS_TYPE,EQUIP_VALUE,DUNGEON_REWARD_AMOUNT\n", out RuneDungeonData.Reward[] rewards);
        table.SetValue(null, rewards);
        // The popup's serialized parts, as its prefab holds them.
        var go = new GameObject("reward popup");
        go.SetActive(false);
        var popup = go.AddComponent<RuneDungeonAdditionalRewardPopup>();
        void Set(string field, object value) => typeof(RuneDungeonAdditionalRewardPopup).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, value);
        UILabel label = go.AddComponent<UILabel>();
        Set("rewardInfoLabel", label);
        Set("rewardInfo", new GameObject("info"));
        Set("rewardResult", new GameObject("result"));
        try {
            popup.SetRewardGuideMode(true);
            popup.UpdateUI();
            Assert.Equal("DUNGEON_TEXT_ADDITIONAL_REWARD_DESC", label.text);
        }
        finally {
            table.SetValue(null, old);
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}

// The map selection screen (TestMenu): when the map data does not load, the list stays empty and the failure shows
// with the retry button.
[Collection("Game")]
public class TestMenuTests : IClassFixture<StartedGame> {
    [Fact]
    public void AFailedMapLoadOffersTheRetryButton() {
        var go = new GameObject("map menu");
        go.SetActive(false);
        TestMenu menu = go.AddComponent<TestMenu>();
        menu.popupList = go.AddComponent<UIPopupList>();
        menu.levelText = go.AddComponent<UILabel>();
        menu.statusMsg = go.AddComponent<UILabel>();
        menu.retryBtn = new GameObject("retry");
        try {
            go.SetActive(true);
            PlayerLoopHost.Step();
            Assert.Empty(menu.popupList.items);
            Assert.NotEqual(string.Empty, menu.statusMsg.text);
            Assert.True(menu.retryBtn.activeSelf);
        }
        finally {
            UnityEngine.Object.DestroyImmediate(go);
            UnityEngine.Object.DestroyImmediate(menu.retryBtn);
        }
    }
}

// The token event's lobby icon (TokenEventIcon.UpdateUI): when its countdown runs out it starts the next timer itself,
// and a later refresh of the icon replaces that timer instead of running a second one beside it.
[Collection("Game")]
public class TokenEventIconTests : IClassFixture<StartedGame> {
    // The icon's countdowns (TimerAsync) still running on the player loop.
    static int Countdowns(MonoBehaviour icon) {
        FieldInfo Field(string name) => typeof(Coroutine).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        var running = (System.Collections.IEnumerable)typeof(PlayerLoopHost).GetField("coroutines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return running.Cast<Coroutine>().Count(c => Field("owner").GetValue(c) == (object)icon && !(bool)Field("done").GetValue(c)
            && Field("root").GetValue(c).GetType().Name.StartsWith("<TimerAsync>"));
    }

    [Fact]
    public void ARefreshAfterTheCountdownRanOutLeavesOneTimer() {
        long saved = TimerManager.lastServerTime;
        var go = new GameObject("token icon");
        go.SetActive(false);
        TokenEventIcon icon = go.AddComponent<TokenEventIcon>();
        void Set(string field, object value) => typeof(TokenEventIcon).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(icon, value);
        Set("eventToggle", go.AddComponent<UIToggle>());
        Set("iconEnableToggle", go.AddComponent<UIToggle>());
        Set("iconImage", go.AddComponent<UISprite>());
        Set("iconTitleLabel", go.AddComponent<UILabel>());
        Set("iconTimeLabel", go.AddComponent<UILabel>());
        icon.bannerTitleLabel = new UILabel[0];
        go.SetActive(true);
        // The events as the login's answer leaves them (UserData.Init).
        PropertyInfo events = typeof(UserData).GetProperty("GameEvent");
        object loggedIn = events.GetValue(MainSystem.user);
        events.SetValue(MainSystem.user, new GameEventData());
        try {
            TimerManager.lastServerTime = 1800000000;
            GameEventData.TokenEvent token = MainSystem.user.GameEvent.Token.CurrentEvent;
            token.StartTime = 1800000000 - 100;
            token.EndTime = 1800000000 + 1;
            icon.UpdateUI();
            TimerManager.lastServerTime = 1800000010;       // the event has ended
            for (int i = 0; i < 10; i++) PlayerLoopHost.Step(0.5f);
            Assert.Equal(1, Countdowns(icon));
            icon.UpdateUI();
            Assert.Equal(1, Countdowns(icon));
        }
        finally {
            UnityEngine.Object.DestroyImmediate(go);
            events.SetValue(MainSystem.user, loggedIn);
            TimerManager.lastServerTime = saved;
        }
    }
}

// A rune upgrade's material list (RuneUpgradePopup fills each row with RuneListItem.UpdateMaterialUI and takes its
// clicks): a row filled with a plain material id reports that id when clicked.
[Collection("Game")]
public class RuneListItemTests : IClassFixture<StartedGame> {
    [Fact]
    public void AMaterialRowFilledWithItsIdReportsThatIdWhenClicked() {
        const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static, Instance = BindingFlags.NonPublic | BindingFlags.Instance;
        FieldInfo items = typeof(GameBridge).GetField("commonItemDic", Static), runes = typeof(GameBridge).GetField("runeInfoList", Static);
        object savedItems = items.GetValue(null), savedRunes = runes.GetValue(null);
        CSV.Read("ITEM_ID,GOODS_TYPE,TEXT_KEY\n20103,31,RUNE_UPGRADE_3", out CommonItemProperty[] rows);
        var table = new ListMap<int, CommonItemProperty>();
        table[20103] = rows[0];
        items.SetValue(null, table);
        runes.SetValue(null, new ListMap<int, RuneInfoProperty>());
        var go = new GameObject("material row");
        RuneListItem row = go.AddComponent<RuneListItem>();
        // The row's nested slot, with the widgets its prefab holds.
        RuneItem slot = new GameObject("slot").AddComponent<RuneItem>();
        foreach (FieldInfo f in typeof(RuneItem).GetFields(Instance))
            if (f.FieldType == typeof(GameObject)) f.SetValue(slot, new GameObject(f.Name));
            else if (f.FieldType == typeof(UISprite)) f.SetValue(slot, new GameObject(f.Name).AddComponent<UISprite>());
        typeof(RuneItem).GetField("gradeOn", Instance).SetValue(slot, new GameObject[0]);
        typeof(RuneListItem).GetField("slot", Instance).SetValue(row, slot);
        var clicked = new List<(int, long)>();
        row.OnClickEvent = (id, key) => clicked.Add((id, key));
        try {
            InventorySystem.Common.SetItem(20103, 2);
            row.UpdateMaterialUI(20103);
            go.SendMessage("OnClick");
            // The rune management list fills its rows with the id times 1000 plus an index (UpdateMaterialUI_WithIndex).
            row.UpdateMaterialUI_WithIndex(20103005, false);
            go.SendMessage("OnClick");
            Assert.Equal(new[] { (20103, 20103L), (20103, 20103005L) }, clicked);
        }
        finally {
            InventorySystem.Common[CommonInventory.Type.RuneUpgrade].Remove(20103);
            items.SetValue(null, savedItems);
            runes.SetValue(null, savedRunes);
            UnityEngine.Object.DestroyImmediate(go);
            UnityEngine.Object.DestroyImmediate(slot.gameObject);
        }
    }
}
}
