/*
 * Drives the matchmaking wait screen. OnEnable builds a shuffled tip order and starts
 * ObserveMatchingServer, a per-frame coroutine that runs while the match client stays valid. That
 * coroutine ticks the elapsed clock, announces and applies timed map rotations, preloads map
 * prefabs and offers a leader change after a set time. Update flips the tip label on a timer
 * through OnChangeTip. Deck slot clicks, the leader notice panel, the server wait-time countdown,
 * the found-match message and the free-matching suggestion are driven from UI callbacks, and they
 * share flags such as visibleNotice, changeLeader and noticeTweenAnimEnd.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class WaitMatching : MonoBehaviour
{
    [SerializeField]
    private Match root;

    [SerializeField]
    private UILabel matchTitle;

    [SerializeField]
    private UILabel matchLabel;

    [SerializeField]
    private UILabel matchTime;

    [SerializeField]
    private GameObject standbytimeObject;

    [SerializeField]
    private UILabel matchWaitTime;

    [SerializeField]
    private UILabel tip;

    [SerializeField]
    private GameObject foundObject;

    [SerializeField]
    private UILabel foundLabel;

    [SerializeField]
    private GameObject foundExplain;

    [SerializeField]
    private UITexture mapScreenShot;

    [SerializeField]
    private UILabel mapTitle;

    [SerializeField]
    private UILabel mapChangeNotice;

    [SerializeField]
    private float slotWidth = 128f;

    [SerializeField]
    private LeaderSelectGroup[] factionGroups;

    /// <summary>
    /// Leader card id seen on the previous UpdateOtherLeaderCard call. It stays -1 until the first
    /// call, so that call only records the id and never flags a change.
    /// </summary>
    private int lastLeaderCard = -1;

    /// <summary>
    /// False while PlayNoticeTweener's tweens run. OnFinishedNoticeTweener sets it back, and
    /// OnLeaderNoticeClick ignores clicks until then.
    /// </summary>
    private bool noticeTweenAnimEnd = true;

    [SerializeField]
    private TweenPosition noticeTweenerPos;

    [SerializeField]
    private TweenScale noticeTweenerScale;

    [SerializeField]
    private GameObject noticeBackground;

    [SerializeField]
    private UISprite tierSimbol;

    [SerializeField]
    private UISprite tierSimbolGrade;

    [SerializeField]
    private UILabel tierName;

    [SerializeField]
    private UILabel tierRankName;

    [SerializeField]
    private GameObject leaderChangeNotice;

    [SerializeField]
    private GameObject leaderChangeUI;

    [SerializeField]
    private GameObject leaderChangeUIBtn;

    [SerializeField]
    private TweenPosition leaderChangeUIBtnTween;

    [SerializeField]
    private GameObject suggestFreeMactchingUIBtn;

    [SerializeField]
    private TweenPosition suggestFreeMactchingTweener;

    [SerializeField]
    private TweenPosition confirmFreeMactchingTweener;

    [SerializeField]
    private UILabel labelFreeMactchInfo;

    public TweenAlpha tweenChangeNoticeText;

    /// <summary>
    /// Flipped on each OnFreeMatchingSuggestTweener call, so alternate calls show and hide the info
    /// label.
    /// </summary>
    private bool suggestFreeMatchTweenToggle;

    /// <summary>
    /// Alternates on each OnCompleteConfirmTweener call; the confirm text is shown only on the
    /// calls that set it to true.
    /// </summary>
    private bool confirmFreeMatchTweenToggle;

    public GameObject CloseButton;

    [SerializeField]
    private float tipChangeTime = 3f;

    [SerializeField]
    private float tipRotationSpeed = 3f;

    private int tipIndex;

    /// <summary>
    /// Tip numbers in display order. It is rebuilt on each OnEnable and walked cyclically through
    /// tipIndex.
    /// </summary>
    private int[] tipShuffle;

    /// <summary>
    /// Seconds counted toward the leader-change suggestion. Unlike elapsedWaitTime, it is zeroed
    /// again by ResetForChangeLeader.
    /// </summary>
    private float observingTime;

    /// <summary>
    /// Set once the leader-change suggestion has been shown, so it appears only once until
    /// ResetForChangeLeader clears it.
    /// </summary>
    private bool recommandOtherLeader;

    /// <summary>
    /// Set by UpdateOtherLeaderCard when the leader differs from the last one;
    /// ObserveMatchingServer clears it and preloads map prefabs.
    /// </summary>
    private bool changeLeader;

    private bool visibleNotice;

    private Coroutine OnObserveMatchingServerProc;

    private Coroutine OnWaitTimerProc;

    private Coroutine OnGameFoundProc;

    private Coroutine OnSuggestFreeMatchingProc;

    /// <summary>
    /// Elapsed seconds shown on the match clock, advanced by ObserveMatchingServer after each
    /// frame.
    /// </summary>
    [HideInInspector]
    [System.NonSerialized]
    public float elapsedWaitTime;

    /// <summary>
    /// Seconds until Update triggers the next tip change. OnChangeTip resets it to tipChangeTime on
    /// every call, even when it skips the flip.
    /// </summary>
    private float tipRemainTime;

    /// <summary>
    /// Handle of the running tip flip. While it is non-null, OnChangeTip starts no other flip, and
    /// OnUpdateChangeTip nulls it when done.
    /// </summary>
    private TordeVia.SWCoroutine tipCoroutine;

    [SerializeField]
    private GameObject tipTweener;

    private UITweener[] tipTweenerList;

    private void Awake()
    {
        matchTitle.text = StringTable.Get(string.Format("MODE_TITLE_{0}", (int)MainSystem.level.mode));
        matchLabel.text = StringTable.Get("MATCH_SEARCH");
        HideWaitTime();
        tip.text = string.Empty;

        foundLabel.text = StringTable.Get("MATCH_FIND");
        foundObject.SetActive(false);
        foundExplain.SetActive(false);

        mapChangeNotice.text = string.Empty;
        SetTierLevelInfo();
    }

    /// <summary>
    /// The tier code packs tier and grade as tier*100+grade; for example, 305 gives tier 3, grade
    /// 5. Arcade uses the selected Dark or Light faction's tier, 2vs2 uses the ladder tier of the
    /// current faction, and all other modes use CurrentTier.
    /// </summary>
    private void SetTierLevelInfo()
    {
        var currentTier = MainSystem.user.CurrentTier;
        if (GameLevel.IsArcadeMode(MainSystem.level.mode) && (MainSystem.user.arcade.selectFaction == TeamType.Dark ||
            MainSystem.user.arcade.selectFaction == TeamType.Light))
        {
            currentTier = MainSystem.user.arcade.selectFaction == TeamType.Dark
                ? MainSystem.user.DarkTier
                : MainSystem.user.LightTier;
        }
        else if (MainSystem.level.mode == BattleEnum.On_2vs2)
        {
            currentTier = TeamPlay.LadderTier(MainSystem.user.CurrentFactionId);
        }

        var tier = currentTier / 100;
        var grade = currentTier % 100;
        tierName.text = StringTable.GetTier(tier);
        tierRankName.text = StringTable.GetTierName(tier);
        tierSimbol.spriteName = StringTable.GetTierSprite(tier);
        tierSimbolGrade.spriteName = StringTable.GetTierGradeSprite(tier, grade);
    }

    private void OnEnable()
    {
        Initialize();
        // Probes TIP_2, TIP_3 and so on until a key is missing; TIP_1 itself is not probed. With
        // TIP_2 and TIP_3 present and TIP_4 absent, index ends at 4 and tipShuffle becomes
        // {1,2,3}.
        var index = 1;
        var tipString = new System.Text.StringBuilder();
        while (true)
        {
            ++index;
            tipString.AppendFormat("TIP_{0}", index);
            if (!StringTable.Has(tipString.ToString()))
            {
                break;
            }

            tipString.Clear();
        }
        
        if (index > 1)
        {
            tipShuffle = new int[index - 1];
            for (var i = 1; i < index; i++)
            {
                tipShuffle[i - 1] = i;
            }
            
            if (tipShuffle.Length > 1)
            {
                // One hundred random pair swaps. Random.Range with int bounds excludes index, so
                // both picks fall in 1..index-1 and map to array slots 0..index-2.
                for (var i = 0; i < 100; i++)
                {
                    var shuffle1 = Random.Range(1, index);
                    var shuffle2 = Random.Range(1, index);
                    if (shuffle1 != shuffle2)
                    {
                        var a = tipShuffle[shuffle1 - 1];
                        tipShuffle[shuffle1 - 1] = tipShuffle[shuffle2 - 1];
                        tipShuffle[shuffle2 - 1] = a;
                    }
                }

                // Starts from the second shuffled tip if the first equals the one stored under
                // Tip_Last, so consecutive visits don't open on the same tip.
                if (DraveLioDK.GetInt("Tip_Last", 0) == tipShuffle[0])
                {
                    tip.text = StringTable.Get(string.Format("TIP_{0}", tipShuffle[1]));
                    DraveLioDK.SetInt("Tip_Last", tipShuffle[1]);
                    tipIndex = 1;
                }
                else
                {
                    tip.text = StringTable.Get(string.Format("TIP_{0}", tipShuffle[0]));
                    DraveLioDK.SetInt("Tip_Last", tipShuffle[0]);
                    tipIndex = 0;
                }
            }
            else
            {
                tip.text = StringTable.Get(string.Format("TIP_{0}", tipShuffle[0]));
                DraveLioDK.SetInt("Tip_Last", tipShuffle[0]);
                tipIndex = 0;
            }
        }

        // Includes inactive children, so tweeners under disabled objects are replayed on each flip
        // too.
        tipTweenerList = tipTweener.GetComponentsInChildren<UITweener>(true);
        OnObserveMatchingServerProc = StartCoroutine(ObserveMatchingServer());
    }

    private void Start()
    {
        leaderChangeUIBtn.SetActive(true);
        Vector3 leaderChangeUIBtnPos = leaderChangeUIBtn.transform.localPosition;
        // Parks the leader-change button at x 1000 while keeping its y and z. The recommendation
        // tween in ObserveMatchingServer later copies this y into its from and to values.
        leaderChangeUIBtn.transform.localPosition = new Vector3(1000.0f, leaderChangeUIBtnPos.y, leaderChangeUIBtnPos.z);

        tipRemainTime = tipChangeTime;

        // The free-matching suggestion is scheduled only in 1vs1 and only while the option is not
        // yet stored as true; OnConfirmFreeMatchingClick stores it.
        if (!DraveLioDK.GetBool("Option.FreeMatching", false) && MainSystem.level.mode == BattleEnum.On_1vs1)
        {
            if (!ReferenceEquals(OnSuggestFreeMatchingProc, null))
            {
                StopCoroutine(OnSuggestFreeMatchingProc);
            }
            Debug.LogWarning("Option FreeMatchConfig:" + DraveLioDK.GetBool("Option.FreeMatching", false), null, LogFilter.SYSTEM);
            OnSuggestFreeMatchingProc = StartCoroutine(SuggestFreeMatching());
            suggestFreeMatchTweenToggle = false;
            confirmFreeMatchTweenToggle = false;
        }
    }

    private void Update()
    {
        tipRemainTime -= TimerManager.deltaTime;
        // OnChangeTip restores tipRemainTime on each call, so a flip is attempted every
        // tipChangeTime seconds of TimerManager time.
        if (tipRemainTime <= 0)
        {
            OnChangeTip();
        }
    }

    private void OnDisable()
    {
        // Drops the coroutine handles so the null checks in ShowWaitTime, HideWaitTime and
        // PlayFoundMessage find none after re-enabling.
        OnObserveMatchingServerProc = null;
        OnWaitTimerProc = null;
        OnGameFoundProc = null;
    }

    private void Initialize()
    {
        visibleNotice = false;
        noticeTweenerPos.ResetToBeginning();
        noticeTweenerPos.gameObject.SetActive(false);
        noticeTweenerScale.ResetToBeginning();
        noticeTweenerScale.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts the leader-change countdown without touching the visible elapsed clock.
    /// </summary>
    public void ResetForChangeLeader()
    {
        observingTime = 0f;
        recommandOtherLeader = false;
    }

    private void ClearLeaderList()
    {
    }

    /// <summary>
    /// Clears every faction group, then places each deck by its leader's FACTION. Faction 1 goes to
    /// group 0 with its own slot counter, and any other faction N goes to group N-1 with a second,
    /// shared counter. For example, leaders of faction 1, 2, 1 land in group 0 slots 0 and 1 and in
    /// group 1 slot 0.
    /// </summary>
    public void UpdateDeckUI()
    {
        var deckIdList = MainSystem.user.DeckIdList;

        int humanIndex = 0;
        int monsterIndex = 0;
        
        for (int i = 0; i < factionGroups.Length; i++)
        {
            // The callback given to ClearDeckUI only shows the DECK_LOCK_DESC toast.
            factionGroups[i].ClearDeckUI(item =>
            {
                MainSystem.ui.main.Popup.CreateToast("DECK_LOCK_DESC");
            });
        }

        for (var i = 0; i < deckIdList.Count; ++i)
        {
            var deckId = deckIdList[i];
            var selected = deckId == MainSystem.user.CurrentDeckId;
            var leaderCardId = MainSystem.user.GetLeaderCardId(deckId);
            var leaderCard = MainSystem.user.GetCard(leaderCardId);

            if ((int)leaderCard.CardProp.FACTION == 1)
            {
                factionGroups[ (int)leaderCard.CardProp.FACTION - 1].UpdateDeckUI(monsterIndex, deckId, selected,
                    leaderCardId, OnLeaderSlotClick);
                monsterIndex++;
            }
            else
            {
                factionGroups[(int)leaderCard.CardProp.FACTION - 1].UpdateDeckUI(humanIndex, deckId, selected,
                    leaderCardId, OnLeaderSlotClick);
                humanIndex++;
            }
        }

        SetTierLevelInfo();
    }

    private void CreateLeaderSlot()
    {
        ClearLeaderList();
        UpdateDeckUI();
    }

    /// <summary>
    /// Skips the flip when there are fewer than two tips or a flip is already running.
    /// </summary>
    public void OnChangeTip()
    {
        tipRemainTime = tipChangeTime;
        if (tipShuffle == null || tipShuffle.Length <= 1 || !ReferenceEquals(tipCoroutine, null))
        {
            return;
        }

        var prevTip = tipIndex;
        // The completion callback levels the label again. If tipIndex still matches prevTip, the
        // text swap inside OnUpdateChangeTip did not happen, so it is done here.
        tipCoroutine = TordeVia.SWCoroutineManager.StartSWCoroutine(this, OnUpdateChangeTip(), () =>
        {
            tip.cachedTransform.eulerAngles = new Vector3(0, 0);
            if (prevTip == tipIndex)
            {
                _OnChangeTipImpl();
            }
        });
    }

    /// <summary>
    /// Advances cyclically and records the shown tip under Tip_Last; for example, with three tips,
    /// index 2 wraps to 0.
    /// </summary>
    private void _OnChangeTipImpl()
    {
        tipIndex++;
        if (tipIndex == tipShuffle.Length)
        {
            tipIndex = 0;
        }

        tip.text = StringTable.Get(string.Format("TIP_{0}", tipShuffle[tipIndex]));
        DraveLioDK.SetInt("Tip_Last", tipShuffle[tipIndex]);
    }

    /// <summary>
    /// Plays the tip tweeners and flips the label around X: from 0 to 90 degrees, then the text
    /// swaps at -270 (the same angle), then the label turns on to 0. Each frame moves
    /// 90*deltaTime*tipRotationSpeed degrees, so with speed 3 each half takes about a third of a
    /// second.
    /// </summary>
    IEnumerator OnUpdateChangeTip()
    {
        for (var i = 0; i < tipTweenerList.Length; i++)
        {
            tipTweenerList[i].ResetToBeginning();
            tipTweenerList[i].PlayForward();
        }

        var target = 90f;
        var value = 0f;
        while (!MathExtension.Approximately(value, target))
        {
            value = Mathf.MoveTowardsAngle(value, target, 90 * TimerManager.deltaTime * tipRotationSpeed);
            tip.cachedTransform.eulerAngles = new Vector3(value, 0);

            yield return null;
        }

        tip.cachedTransform.eulerAngles = new Vector3(-270, 0);
        _OnChangeTipImpl();

        target = 0;
        value = -270;

        while (!MathExtension.Approximately(value, target))
        {
            value = Mathf.MoveTowardsAngle(value, target, 90 * TimerManager.deltaTime * tipRotationSpeed);
            tip.cachedTransform.eulerAngles = new Vector3(value, 0);

            yield return null;
        }

        tipCoroutine = null;
    }

    /// <summary>
    /// Closes an open leader notice first, then restarts a one-second timer that ends in
    /// OnFinishedFoundMessage. Any earlier timer is stopped, so only the latest message's timer
    /// fires.
    /// </summary>
    public void PlayFoundMessage(string message)
    {
        if (visibleNotice)
        {
            OnLeaderNoticeBackButtonClick();
        }

        foundLabel.text = message;

        foundObject.SetActive(true);
        if (!ReferenceEquals(OnGameFoundProc, null))
        {
            StopCoroutine(OnGameFoundProc);
            OnGameFoundProc = null;
        }
        OnGameFoundProc = StartCoroutine(OnGameFoundTimer(1f));
    }

    /// <summary>
    /// Both the stage id for the screenshot path and the RESOURCE_LEVEL for the MAP_TITLE key come
    /// from the same stage entry.
    /// </summary>
    private void SetMapInformation(int mapId)
    {
        var stageId = (int)GameBridge.GetStageList(mapId).STAGE_ID;
        var level = (int)GameBridge.GetStageList(mapId).RESOURCE_LEVEL;
        var texture =
            ResourceManager.Load<Texture2D>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceImage), true);
        mapScreenShot.mainTexture = texture;
        mapTitle.text = StringTable.Get(string.Format("MAP_TITLE_{0}", level));
    }

    /// <summary>
    /// Does nothing until the match client has waiting times. Otherwise it refreshes the deck UI
    /// and flags changeLeader when the current leader differs from the one recorded last time.
    /// </summary>
    public void UpdateOtherLeaderCard()
    {
        if (ReferenceEquals(MainSystem.matchClient.waitingTimes, null))
        {
            return;
        }

        var curLeaderCardId = MainSystem.user.GetCurrentLeaderCardId();

        UpdateDeckUI();

        var deckIdList = MainSystem.user.DeckIdList;
        for (var i = 0; i < deckIdList.Count; ++i)
        {
            var deckId = deckIdList[i];
            var leaderCardId = MainSystem.user.GetLeaderCardId(deckId);

            if (curLeaderCardId != leaderCardId)
            {
                MainSystem.matchClient.waitingTimes.ContainsKey(leaderCardId);
            }
        }

        if (lastLeaderCard != -1 && lastLeaderCard != curLeaderCardId)
        {
            changeLeader = true;
        }
        lastLeaderCard = curLeaderCardId;
    }

    private DeckItem GetDeck(int _deckId)
    {
        var deckInfo = MainSystem.user.GetDeckInfo(_deckId);

        if (factionGroups == null)
            return null;

        if ((int)deckInfo.LeaderCardProp.FACTION - 1 < factionGroups.Length)
            return factionGroups[(int)deckInfo.LeaderCardProp.FACTION - 1].GetContainDeckItem(_deckId);

        return null;
    }

    /// <summary>
    /// Maps clan modes to their On_ equivalent for the stage lookup and hides CloseButton for
    /// friendly matches or a 1vs1 rematch. With a practice preview stage set, nextMapId and the
    /// return value are both its RESOURCE_LEVEL, so ObserveMatchingServer sees no pending map
    /// change. Otherwise the stage is chosen from the current server time.
    /// </summary>
    public int UpdateMapInfo(out int nextMapId)
    {
        var mode = MainSystem.level.mode;
        switch (MainSystem.level.mode)
        {
            case BattleEnum.Clan_Friendly_1vs1:
                mode = BattleEnum.On_1vs1;
                CloseButton.SetActive(false);
                break;
            case BattleEnum.Clan_Friendly_2vs2:
                mode = BattleEnum.On_2vs2;
                CloseButton.SetActive(false);
                break;
            case BattleEnum.On_1vs1:
                if (!ReferenceEquals(MainSystem.user.reMatchInfo, null))
                {
                    CloseButton.SetActive(false);
                }
                break;
            case BattleEnum.Clan_Other_2vs2:
                mode = BattleEnum.On_2vs2;
                break;
        }

        var previewStage = TeamPlay.PracticePreviewStage;
        if (previewStage != 0)
        {
            // 현재 맵
            SetMapInformation(previewStage);
            // 다음 맵
            nextMapId = (int)GameBridge.GetStageList(previewStage).RESOURCE_LEVEL;
            return nextMapId;
        }

        var mapId = GameBridge.FindStageId(mode, TimerManager.currServerTime, out nextMapId);
        SetMapInformation(mapId);

        return (int)(GameBridge.GetStageList(mapId).RESOURCE_LEVEL);
    }

    /// <summary>
    /// Runs once per frame while client.IsValid. The timers advance after the yield, so the first
    /// frame shows 00:00.
    /// </summary>
    private IEnumerator ObserveMatchingServer()
    {
        observingTime = 0f;
        elapsedWaitTime = 0f;
        var prevTime = -1;

        var client = MainSystem.matchClient;
        CloseButton.SetActive(true);
        var equivalentMode = MainSystem.level.mode;
        // Same mode mapping and CloseButton rule as UpdateMapInfo; equivalentMode is needed here
        // for the next-stage time lookups.
        switch (MainSystem.level.mode)
        {
            case BattleEnum.Clan_Friendly_1vs1:
                equivalentMode = BattleEnum.On_1vs1;
                CloseButton.SetActive(false);
                break;
            case BattleEnum.Clan_Friendly_2vs2:
                equivalentMode = BattleEnum.On_2vs2;
                CloseButton.SetActive(false);
                break;
            case BattleEnum.On_1vs1:
                if (!ReferenceEquals(MainSystem.user.reMatchInfo, null))
                {
                    CloseButton.SetActive(false);
                }
                break;
            case BattleEnum.Clan_Other_2vs2:
                equivalentMode = BattleEnum.On_2vs2;
                break;
        }

        int nextMapId;
        var mapId = UpdateMapInfo(out nextMapId);
        var isNoticeChangeMap = false;
        var changeMapPrefab = false;
        var firstLoadingMapPrefab = false;

        var next = GameBridge.FindNextStageTime(equivalentMode, TimerManager.currServerTime);

        while (client.IsValid)
        {
            // Rewrites the clock only when the whole second changes; for example, 125 seconds
            // shows 02:05.
            if (prevTime != (int)elapsedWaitTime)
            {
                prevTime = (int)elapsedWaitTime;
                matchTime.text = string.Format("{0:00}:{1:00}", prevTime / 60, prevTime % 60);
            }

            // diff is the number of seconds left until the scheduled stage switch. The notice
            // appears once within the last 60 seconds. At zero or below, the new stage is loaded,
            // a message is shown unless a game is connecting, prefabs are reloaded and the next
            // switch time is fetched.
            var diff = next - TimerManager.currServerTime;
            if (nextMapId != mapId)
            {
                if (!isNoticeChangeMap && diff > 0 && diff <= 60)
                {
                    mapChangeNotice.text = string.Format("{0}\n{1}", StringTable.Get("MATCH_MSG_MAP_CHANGE_1"), string.Format(StringTable.Get("MATCH_MAP_NEXT"), StringTable.Get(string.Format("MAP_TITLE_{0}", nextMapId))));
                    isNoticeChangeMap = true;
                }
                else if (diff <= 0)
                {
                    mapId = GameBridge.FindStageId(equivalentMode, TimerManager.currServerTime, out nextMapId);
                    SetMapInformation(mapId);
                    mapChangeNotice.text = string.Empty;
                    isNoticeChangeMap = false;
                    if (!root.IsConnectGame)
                    {
                        PlayFoundMessage(StringTable.Get("MATCH_MSG_MAP_CHANGE_2"));
                    }

                    changeMapPrefab = true;
                    next = GameBridge.FindNextStageTime(equivalentMode, TimerManager.currServerTime);
                }
            }

            // A leader change triggers a prefab preload, and so does the first full second of
            // waiting in 2vs2. firstLoadingMapPrefab limits that early 2vs2 preload to once.
            if (changeLeader)
            {
                changeLeader = false;
                changeMapPrefab = true;
            }
            else if (!firstLoadingMapPrefab && elapsedWaitTime >= 1.0f
                                                  && MainSystem.level.mode == BattleEnum.On_2vs2)
            {
                // 듀얼 같은 경우 추가적으로 맵 스폰하면서 약 1.5초 정도 멈추는 이슈가 있음. 출발하자 마자 미리 스폰하도록 조정함.
                changeMapPrefab = true;
            }

            if (changeMapPrefab)
            {
                var tribeType = (TeamType)MainSystem.user.CurrentFactionId;
                MainSystem.level.StartPreloadingPrefab(mapId, nextMapId, tribeType);
                changeMapPrefab = false;
                firstLoadingMapPrefab = true;
            }

            if (MainSystem.level.mode == BattleEnum.On_1vs1 || MainSystem.level.mode == BattleEnum.On_2vs2)
            {
                if (ReferenceEquals(MainSystem.user.reMatchInfo, null))
                {
                    // Shown once per cycle after MATCH_CHANGE_LEADER_TIME seconds in 1vs1 or 2vs2
                    // without a rematch; the free-matching controls are hidden while it shows.
                    if (!recommandOtherLeader && observingTime >= (int)GameBridge.Setting.MATCH_CHANGE_LEADER_TIME)
                    {
                        recommandOtherLeader = true;
                        leaderChangeNotice.SetActive(true);
                        leaderChangeUIBtnTween.enabled = true;
                        // from.y and to.y both take the button's current y, so the tween leaves y
                        // unchanged.
                        leaderChangeUIBtnTween.from.y =
                            leaderChangeUIBtnTween.to.y = leaderChangeUIBtn.transform.localPosition.y;
                        leaderChangeUIBtnTween.ResetToBeginning();
                        leaderChangeUIBtnTween.PlayForward();

                        confirmFreeMactchingTweener.gameObject.SetActive(false);
                        suggestFreeMactchingTweener.gameObject.SetActive(false);
                        labelFreeMactchInfo.gameObject.SetActive(false);
                    }
                }
            }
            
            yield return null;

            elapsedWaitTime += TimerManager.deltaTime;
            observingTime += TimerManager.deltaTime;
        }
        // Cleared on exit so the handle no longer points at the finished observer.
        OnObserveMatchingServerProc = null;
    }

    #region wait time

    /// <summary>
    /// Restarts the countdown from the server's waiting time for the current leader card. If there
    /// is no waiting time for that leader, it clears matchTime and returns.
    /// </summary>
    public void ShowWaitTime()
    {
        if (!ReferenceEquals(OnWaitTimerProc, null))
        {
            StopCoroutine(OnWaitTimerProc);
            OnWaitTimerProc = null;
        }
        standbytimeObject.SetActive(true);

        var leaderCardId = MainSystem.user.GetCurrentLeaderCardId();
        var waitingTimes = MainSystem.matchClient.waitingTimes;

        if (waitingTimes == null || waitingTimes.Count == 0 || !waitingTimes.ContainsKey(leaderCardId))
        {
            matchTime.text = string.Empty;
            return;
        }
        else
        {
            OnWaitTimerProc = StartCoroutine(OnWaitTimer(waitingTimes[leaderCardId]));
        }
    }

    public void HideWaitTime()
    {
        matchWaitTime.text = string.Empty;
        standbytimeObject.SetActive(false);
        if (!ReferenceEquals(OnWaitTimerProc, null))
        {
            StopCoroutine(OnWaitTimerProc);
        }
        OnWaitTimerProc = null;
    }

    /// <summary>
    /// Counts down inclusively: a waitTime of 5 shows 5, 4, 3, 2, 1, 0 one second apart, about six
    /// seconds in all, then hides itself.
    /// </summary>
    private IEnumerator OnWaitTimer(int waitTime)
    {
        for (var t = waitTime; t >= 0; t--)
        {
            matchWaitTime.text = string.Format(StringTable.Get("TIME_SEC"), t);
            yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(1));
        }
        HideWaitTime();
    }

    #endregion

    #region leader notice

    public void OnLeaderNoticeBackButtonClick()
    {
        noticeBackground.SetActive(false);
        PlayNoticeTweener(false);
        visibleNotice = false;
    }

    /// <summary>
    /// Ignores the already-current deck. Otherwise it records the deck on root, asks the match
    /// server to switch, drops the old countdown, closes the notice and refreshes tier and map.
    /// </summary>
    private void OnLeaderSlotClick(DeckItem _slot)
    {
        if (MainSystem.user.CurrentDeckId != _slot.DeckId)
        {
            root.chanedDeckId = _slot.DeckId;
            MainSystem.matchClient.SendChangeDeck(_slot.DeckId);
            HideWaitTime();
            OnLeaderNoticeBackButtonClick();
            SetTierLevelInfo();
            int nextMapId = -1;
            int mapId = UpdateMapInfo(out nextMapId);
        }
    }

    /// <summary>
    /// Clicks during a notice tween are ignored, and a closed notice opens only while no game
    /// connection is under way.
    /// </summary>
    public void OnLeaderNoticeClick()
    {
        if (noticeTweenAnimEnd)
        {
            if (visibleNotice)
            {
                OnLeaderNoticeBackButtonClick();
            }
            else
            {

                if (root.IsConnectGame == false)
                {
                    PlayNoticeTweener(true);
                    visibleNotice = true;
                    CreateLeaderSlot();
                    leaderChangeUI.SetActive(true);
                }
            }
        }
    }

    #endregion

    private IEnumerator OnGameFoundTimer(float waitTime)
    {
        yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(waitTime));
        OnFinishedFoundMessage();
    }

    /// <summary>
    /// When a game is connecting, shows the explanation and hands over to root.ConnectGame;
    /// otherwise it just hides the found message.
    /// </summary>
    public void OnFinishedFoundMessage()
    {
        if (root.IsConnectGame)
        {
            foundExplain.SetActive(true);
            root.ConnectGame();
        }
        else
        {
            foundObject.SetActive(false);
        }
    }

    /// <summary>
    /// After opening, the background appears; after closing, the leader-change UI is hidden.
    /// </summary>
    public void OnFinishedNoticeTweener()
    {
        noticeTweenAnimEnd = true;
        if (visibleNotice)
        {
            noticeBackground.SetActive(true);
        }
        else
        {
            leaderChangeUI.SetActive(false);
        }
    }

    private void PlayNoticeTweener(bool forward)
    {
        noticeTweenAnimEnd = false;

        noticeTweenerPos.enabled = true;
        // Starts the move from the button's current y.
        noticeTweenerPos.from.y = leaderChangeUIBtn.transform.localPosition.y;
        noticeTweenerScale.enabled = true;
        if (forward)
        {
            noticeTweenerPos.PlayForward();
            noticeTweenerScale.PlayForward();
        }
        else
        {
            noticeTweenerPos.PlayReverse();
            noticeTweenerScale.PlayReverse();
        }
    }

    /// <summary>
    /// Waits RANKBATTLE_FREE_BUTTON_ON seconds before showing the suggestion.
    /// </summary>
    public IEnumerator SuggestFreeMatching()
    {
        yield return TordeVia.SWCoroutineManager.WaitForSeconds(GameBridge.Setting.RANKBATTLE_FREE_BUTTON_ON.Value);
        OnSuggestFreeMatching();
    }

    /// <summary>
    /// Clears its own handle, then shows the suggestion tweener if the button exists.
    /// </summary>
    public void OnSuggestFreeMatching()
    {
        StopCoroutine(OnSuggestFreeMatchingProc);
        OnSuggestFreeMatchingProc = null;

        if (suggestFreeMactchingUIBtn != null)
        {
            suggestFreeMactchingTweener.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps the suggestion for the confirm prompt and hides the info label.
    /// </summary>
    public void OnSuggestFreeMatchingClick()
    {
        if (suggestFreeMactchingTweener != null)
        {
            suggestFreeMactchingTweener.gameObject.SetActive(false);
            if (labelFreeMactchInfo.gameObject.activeSelf)
            {
                labelFreeMactchInfo.gameObject.SetActive(false);
            }
            confirmFreeMactchingTweener.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each call flips suggestFreeMatchTweenToggle: one call shows MATCH_FREE_MATCH_MSG, and the
    /// next hides it.
    /// </summary>
    public void OnFreeMatchingSuggestTweener()
    {
        if (suggestFreeMatchTweenToggle == true)
        {
            if (labelFreeMactchInfo.gameObject.activeSelf)
            {
                labelFreeMactchInfo.gameObject.SetActive(false);
            }
            suggestFreeMatchTweenToggle = false;
        }
        else
        {
            if (!labelFreeMactchInfo.gameObject.activeSelf)
            {
                labelFreeMactchInfo.text = StringTable.Get("MATCH_FREE_MATCH_MSG");
                labelFreeMactchInfo.gameObject.SetActive(true);
            }
            suggestFreeMatchTweenToggle = true;
        }
    }

    /// <summary>
    /// Hides all free-matching controls, stores the option so Start won't suggest it again, and
    /// asks the match server to enable it.
    /// </summary>
    public void OnConfirmFreeMatchingClick()
    {
        suggestFreeMactchingUIBtn.SetActive(false);
        confirmFreeMactchingTweener.gameObject.SetActive(false);
        if (labelFreeMactchInfo.gameObject.activeSelf)
        {
            labelFreeMactchInfo.gameObject.SetActive(false);
        }

        DraveLioDK.SetBool("Option.FreeMatching", true);
        Debug.LogWarning("Click Option FreeMatchConfig:" + DraveLioDK.GetBool("Option.FreeMatching", false), null, LogFilter.SYSTEM);

        MainSystem.matchClient.SendRequestFreeMatchingOption();
    }

    public void OnCancelFreeMatchingClick()
    {
        confirmFreeMactchingTweener.gameObject.SetActive(false);
        if (labelFreeMactchInfo.gameObject.activeSelf)
        {
            labelFreeMactchInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Alternate calls show the confirm text; the calls in between only flip the toggle and leave
    /// the label as it is.
    /// </summary>
    public void OnCompleteConfirmTweener()
    {
        if (confirmFreeMatchTweenToggle == true)
        {
            confirmFreeMatchTweenToggle = false;
        }
        else
        {
            if (!labelFreeMactchInfo.gameObject.activeSelf)
            {
                labelFreeMactchInfo.text = StringTable.Get("MATCH_FREE_MATCH_MSG_CONFIRM");
                labelFreeMactchInfo.gameObject.SetActive(true);
            }
            confirmFreeMatchTweenToggle = true;
        }
    }
}
