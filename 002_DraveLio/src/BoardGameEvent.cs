/*
 * Runs a board-game event screen where the user spends fuel or cash to move a plane around
 * stations. Stations come from the event's reward rows and sit on two circular tracks, with one
 * base station after them. A play locks input, asks the server for a move, and writes the returned
 * step, completion count and fuel into the user state. It then animates the movement gauge and
 * steps the plane one station at a time, waiting for each tween callback. After that it handles a
 * warp jump or the base-attack sequence and shows the reward. Coroutines wait on flags
 * (isTweenFinished, hyperspaceTweenFinished, deathstarAttackTweenFinished) that only the public
 * OnFinished callbacks set. LockButtonClick gates input, and reward toast and popup callbacks are
 * what release it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using TordeVia;

/// <summary>
/// Scene root for the event. Inspector references below are wired in the scene, and the two station
/// lists are built at start from event data.
/// </summary>
public class BoardGameEvent : SceneUIRoot
{
    /// <summary>
    /// Values are the board group ids used in reward rows and the quotient that GetStationGroup
    /// takes from a board id: 105 / 100 gives STATION_1 and 312 / 100 gives STAR_KILLER_BASE. An id
    /// under 100 casts to 0, which names no member, so the switches in this class send it to their
    /// default branch.
    /// </summary>
    public enum STATION_GROUP : int
    {
        STATION_1 = 1,
        STATION_2 = 2,
        STAR_KILLER_BASE = 3
    }

    [SerializeField]
    [Header("-EventInfo")]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel timeLabel = null;
    [SerializeField]
    private CommonTooltip eventTooltip = null;

    [SerializeField]
    [Header("-MissionProgress")]
    private BoardGameMissionItem[] missionItem = null;

    [SerializeField]
    private UILabel missionTimeLabel = null;
    [SerializeField]
    private UILabel materialCountLabel = null;
    [SerializeField]
    private GameObject fuelInfoObject = null;
    [SerializeField]
    private AudioClip clipMissionChanged = null;

    [SerializeField]
    [Header("-AttackInfo")]
    private UILabel attackInfoLabel = null;
    [SerializeField]
    private UILabel attackChangedEffect = null;
    [SerializeField]
    private TweenAlpha attackInfoLabelTween = null;
    [SerializeField]
    private UIScrollView completeScrollView = null;
    [SerializeField]
    private UIGrid completeGrid = null;
    [SerializeField]
    private BoardGameCompleteReward prefab = null;
    [SerializeField]
    private float missionLightSpeed = 0.5f;

    [SerializeField]
    [Header("-BoardGame")]
    private BoardGamePlane boardGamePlane = null;

    [SerializeField]
    private Transform stationsPivot = null;
    [SerializeField]
    private BoardGameStation stationsPrefab = null;
    /// <summary>
    /// Indexed by BOARD_GROUP_ID - 1 when stations are spawned, so element 0 scales group 1
    /// stations and element 1 scales group 2 stations.
    /// </summary>
    [SerializeField]
    private Vector3[] stationsScales = null;

    /// <summary>
    /// Scene-placed station that becomes index 0 of stationList_1. Its local position also sets the
    /// radius of that track in UpdatePosition.
    /// </summary>
    [SerializeField]
    private BoardGameStation warpStation1 = null;
    [SerializeField]
    private BoardGameStation warpStation2 = null;
    /// <summary>
    /// Single station for group 3 rows. The GetStation overloads and SetShipPositionFromIndex fall
    /// back to it for any group other than 1 or 2.
    /// </summary>
    [SerializeField]
    private BoardGameStation destStation = null;

    [SerializeField]
    private float explosionEffectTime = 5.1f;
    [SerializeField]
    private float waitTime = 0.7f;

    [SerializeField]
    private AudioClip clipStarKillerAttack = null;
    [SerializeField]
    private AudioClip clipAttackComplete = null;

    [SerializeField]
    private AudioClip clipMoveComplete = null;

    [SerializeField]
    [Header("-Movement")]
    private GameObject movementObj = null;
    [SerializeField]
    private TweenAlpha[] movementGauge = null;
    [SerializeField]
    private GameObject movementExplainToggle = null;
    [SerializeField]
    private UILabel movementExplainText = null;

    [SerializeField]
    private AudioClip clipMovement = null;
    [SerializeField]
    private AudioClip clipMovementCount = null;
    [SerializeField]
    private AudioClip clipMovementComplete = null;

    /// <summary>
    /// Extra gauge flashes added on top of the move count. With the default 6, a move of 3 flashes
    /// the gauge 9 times.
    /// </summary>
    [SerializeField]
    private int movementAnimCount = 6;
    [SerializeField]
    private float movementAnimIntervalTime = 3.0f;

    [SerializeField]
    private GameObject moveButton = null;
    [SerializeField]
    private GameObject[] moveButtons = null;
    [SerializeField]
    private UISprite[] moveButtonSprites = null;
    [SerializeField]
    private UILabel moveLabel = null;
    [SerializeField]
    private UILabel[] moveLabels = null;

    [SerializeField]
    private GameObject moveCashButton = null;
    [SerializeField]
    private GameObject[] moveCashButtons = null;
    [SerializeField]
    private UILabel moveCashLabel = null;
    [SerializeField]
    private UILabel[] moveCashLabels = null;
    [SerializeField]
    private UISprite moveDirectSprite = null;

    /// <summary>
    /// Sampled at each flash's fraction of the run, from 0 up to just under 1, to scale
    /// movementAnimIntervalTime.
    /// </summary>
    [SerializeField]
    private AnimationCurve movementAnimCurve = null;

    [SerializeField]
    [Header("-Hyperspace")]
    private GameObject hyperspaceToggle = null;
    [SerializeField]
    private TweenAlpha[] hyperspaceFadeTweener = null;
    [SerializeField]
    private GameObject hyperspaceTweenerRoot = null;
    [SerializeField]
    private Transform hyperspaceEffectRoot = null;
    [SerializeField]
    private Transform hyperspaceEffectRoot2 = null;
    [SerializeField]
    private GameObject hyperspaceEffectPrefab = null;
    [SerializeField]
    private GameObject hyperspaceEffectPrefab2 = null;
    [SerializeField]
    private UISprite hyperspaceSprite = null;
    [SerializeField]
    private AudioClip clipHyperspaceIn = null;
    /// <summary>
    /// Set only by OnFinishedHyperspace and polled by PlayHyperspaceOut after clearing it.
    /// </summary>
    private bool hyperspaceTweenFinished = false;
    [SerializeField]
    private float hyperspace_WaitTitme = 0.3f;

    /// <summary>
    /// Filled on the first PlayHyperspaceIn call and reused afterwards. PlayHyperspaceOut resets
    /// the same array.
    /// </summary>
    private UITweener[] hyperspaceTweenerList = null;

    [SerializeField]
    [Header("-DEATH STAR ATTACK")]
    private GameObject deathstarAttackToggle = null;
    [SerializeField]
    private TweenAlpha deathstarAttackFadeTweener = null;

    [SerializeField]
    private GameObject deathstarTweenerRoot = null;
    [SerializeField]
    private Transform deathstarTransform = null;
    [SerializeField]
    private UISprite deathstarSprite = null;
    /// <summary>
    /// Filled on the first PlayStarkillerbaseAttack call and reset by StopStarkillerbaseAttack at
    /// the end of each attack.
    /// </summary>
    private UITweener[] deathstarTweenerList = null;
    private bool deathstarAttackTweenFinished = false;

    /// <summary>
    /// Track lists in row order with the warp station at index 0. UpdatePosition later sets each
    /// station's Index to its list position.
    /// </summary>
    private List<BoardGameStation> stationList_1 = new List<BoardGameStation>();
    private List<BoardGameStation> stationList_2 = new List<BoardGameStation>();

    [SerializeField]
    private GameObject effSuccessPrefab = null;       //스타킬러 폭파 이펙트

    [SerializeField]
    private GameObject effArrivePrefab = null;

    /// <summary>
    /// Cleared before each plane move and each banner, then polled until OnFinished sets it again.
    /// </summary>
    private bool isTweenFinished = false;

    /// <summary>
    /// Reward entries are instantiated once on the first UpdateCompleteRewardList call and reused
    /// on later calls.
    /// </summary>
    private List<BoardGameCompleteReward> completeList = new List<BoardGameCompleteReward>();

    [SerializeField]
    private GameObject AttackComplete = null;

    [SerializeField]
    private GameObject effAreaTrail = null;
    [SerializeField]
    private float effAreaEaseTime = 0.5f;
    [SerializeField]
    private Ease effAreaMoveEaseType = Ease.OutCubic;

    /// <summary>
    /// Mission and play data are refreshed together in UpdateData. UpdateMissionList reads both, so
    /// UpdateData must run first.
    /// </summary>
    private Mission.DailyMissionWrapper eventMission = null;
    private BoardGameEventPlayData boardGamePlayData = null;

    private Coroutine timerCoroutine = null;

    /// <summary>
    /// End times are assigned in UpdateUI. isEventEnd reads the event timer to block moves and
    /// mission rewards after the event ends.
    /// </summary>
    private LeftTimer leftEventTimer = default;
    private LeftTimer leftMissionTimer = default;

    /// <summary>
    /// Mirrors the lock state set by LockButtonClick. IsMoving exposes it.
    /// </summary>
    private bool isMoving = false;

    /// <summary>
    /// Raised when a wild-card reward opens its popup. MoveXWing consumes it to add a delay once
    /// popups close.
    /// </summary>
    private bool IsWildCardMenuOpen = false;

    /// <summary>
    /// Set by UpdateData and used for every reward and completion lookup in this class.
    /// </summary>
    private int curEventId = 0;

    [SerializeField]
    private UISprite fuel = null;

    public BoardGameStation WarpStation2 { get { return warpStation2; } }

    public bool IsMoving { get { return isMoving; } }

    /// <summary>
    /// Tween callback that lets PlayHyperspaceOut continue.
    /// </summary>
    public void OnFinishedHyperspace()
    {
        hyperspaceTweenFinished = true;
    }

    /// <summary>
    /// Tween callback reused for both the fade-in and the fade-out of the attack overlay.
    /// </summary>
    public void OnFinishedDeathstarAttack()
    {
        deathstarAttackTweenFinished = true;
    }

    private bool isEventEnd
    {
        get
        { return leftEventTimer.IsComplete; }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Opening is ignored during a move, but OnClickTooltipClose is not gated.
    /// </summary>
    public void OnClickTooltipOpen()
    {
        if (IsMoving)
        {
            return;
        }

        eventTooltip.Open();
    }

    public void OnClickTooltipClose()
    {
        eventTooltip.Close();
    }

    /// <summary>
    /// Start:
    /// </summary>
    protected override IEnumerator Start()
    {
        // Builds the stations and, through UpdateData, loads the play and mission data before
        // anything below reads stationList_1, stationList_2 or boardGamePlayData.
        InitializeBoardGameStation();

        yield return StartCoroutine(base.Start());

        // Step 0 and any group-1 board id start the plane on the group-1 warp station. Every other
        // step, including a base id, starts it on the group-2 warp station.
        if (MainSystem.user.GameEvent.BoardGame.Step == 0 || GetStationGroup(MainSystem.user.GameEvent.BoardGame.Step) == STATION_GROUP.STATION_1)
        {
            // OnFinished is handed to the plane here. It is the only setter of isTweenFinished,
            // and every wait in MoveXWing depends on it being called.
            boardGamePlane.SetStartPosition(stationList_1[0], OnFinished);
            warpStation1.SetWarpState(false, false);
            warpStation2.DisableWarpState(true);
        }
        else
        {
            boardGamePlane.SetStartPosition(stationList_2[0], OnFinished);
            warpStation2.SetWarpState(false, false);
            warpStation2.DisableWarpState(false);
        }

        // Places the plane again from Step without effects, then fills missions, rewards, icons
        // and timers.
        UpdateUI();

        // Input stays locked until the fade-out finishes and camera events are re-enabled.
        var transition = Loading.FadeOutTransition(0, 0.5f);
        while (!transition.IsDone)
            yield return null;

        DisableCameraEventScope.Clear();

        LockButtonClick(false);
    }

    /// <summary>
    /// BackButtonScope.Use is the inverse of the lock. The move, cash, tooltip-open, mission-reward
    /// and back handlers all check isMoving, so this call gates them all, and mission items get the
    /// same lock.
    /// </summary>
    public void LockButtonClick(bool isLock)
    {
        BackButtonScope.Use = !isLock;

        isMoving = isLock;

        for (int i = 0; i < missionItem.Length; ++i)
        {
            missionItem[i].isButtonLock = isLock;
        }
    }

    protected override bool OnBackButton()
    {

        // While a fade is visible, the back key is not consumed. During a move it is consumed but
        // does nothing.
        if (Loading.IsVisibleFade)
            return false;

        if (IsMoving)
            return true;

        OnClickBackBtn();

        return true;
    }

    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        // The scope keeps camera events disabled through the fade and the level change, and
        // releases them when the using block ends after ChangeLevel completes.
        using (DisableCameraEventScope disableCameraEventScope =
            DisableCameraEventScope.Lock())
        {
            yield return Loading.FadeInTransition(0, 0.5f, true);

            MainSystem.ShowBackground(true, false);

            MainSystem.ui.main.Popup.ClearPopup();

            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby), null);
        }
    }

    public override void Fadein()
    {
        base.Fadein();

        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
    }

    /// <summary>
    /// Rebuilds every part of the screen from the current user state, and restarts the timer
    /// coroutine.
    /// </summary>
    void UpdateUI()
    {
        if (MainSystem.user.GameEvent.BoardGame.Step == 0)
        {
            SetShipPositionFromIndex(STATION_GROUP.STATION_1, 0, false);
        }
        else
        {
            SetShipPositionFromBoardId(MainSystem.user.GameEvent.BoardGame.Step);
        }

        UpdateMissionList();

        UpdateCompleteRewardList(MainSystem.user.GameEvent.BoardGame.CompleteCount);

        UpdateAttackScrollPostion();

        UpdateSpriteIcon();

        // Only one TimerAsync runs at a time; a previous one is stopped before the new start.
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }

        // Both end times are reread on every UpdateUI, so the labels follow the latest event and
        // mission data.
        leftEventTimer.EndTime = MainSystem.user.GameEvent.BoardGame.EndTime;
        leftMissionTimer.EndTime = MainSystem.mission.CurrentDailyMission.DisplayTime_End;

        timerCoroutine = StartCoroutine(TimerAsync(leftEventTimer));
    }

    /// <summary>
    /// Scrolls the completion list to the last entry whose COMPLETE_COUNT is at or below the
    /// current count. The loop never reaches the final two entries.
    /// </summary>
    void UpdateAttackScrollPostion()
    {
        if (completeList != null && completeList.Count > 0)
        {
            int attackCount = MainSystem.user.GameEvent.BoardGame.CompleteCount;

            BoardGameCompleteReward postionReward = null;

            for (int i = 0; i < completeList.Count; ++i)
            {
                // Example: with five entries at counts 1, 3, 5, 10, 20 and a count of 6, indices
                // 0–2 match and the loop stops at index 3, so entry 2 is used. With two or fewer
                // entries, it stops at index 0.
                if (i >= completeList.Count - 2)
                {
                    break;
                }

                if (completeList[i].COMPLETE_COUNT <= attackCount)
                {
                    postionReward = completeList[i];
                }
                else
                {
                    break;
                }
            }

            // No match, such as a count of 0 below the first threshold, scrolls to the first
            // entry.
            if (postionReward == null)
            {
                postionReward = completeList[0];
            }

            MathUtil.ScrollPositionToLeft(completeScrollView, postionReward.Pivot.position, 5);
        }
    }

    /// <summary>
    /// Keeps curEventId, mission and play data in step with the user's current event.
    /// </summary>
    private void UpdateData()
    {
        curEventId = MainSystem.user.GameEvent.BoardGame.EventId;
        eventMission = MainSystem.mission.CurrentBoardDailyMission;
        boardGamePlayData = GameBridge.GetBoardGameEventPlayData(curEventId);
    }

    /// <summary>
    /// Sprite names come from the event's resource fields. The fuel icon name is reused for the
    /// fuel icon, every move button and each mission item.
    /// </summary>
    void UpdateSpriteIcon()
    {
        Util.SetSpriteName(moveDirectSprite, MainSystem.user.GameEvent.BoardGame.RESOURCE_DIRECT_MOVE);

        boardGamePlane.SetSprite();

        Util.SetSpriteName(hyperspaceSprite, MainSystem.user.GameEvent.BoardGame.RESOURCE_HYPER_PLANE);
        Util.SetSpriteName(deathstarSprite, MainSystem.user.GameEvent.BoardGame.RESOURCE_DEATH_STAR);
        Util.SetSpriteName(fuel, MainSystem.user.GameEvent.BoardGame.RESOURCE_FUEL_ICON);

        // Move buttons show the fuel icon because they cost fuel.
        for (int i = 0; i < moveButtonSprites.Length; i++)
        {
            Util.SetSpriteName(moveButtonSprites[i], MainSystem.user.GameEvent.BoardGame.RESOURCE_FUEL_ICON);
        }

        for (int i = 0; i < missionItem.Length; ++i)
        {
            missionItem[i].SetFuelSpriteIcon();
        }
    }

    /// <summary>
    /// Refreshes both labels once per second. The body runs before the first check, so labels fill
    /// at once even after the event ended.
    /// </summary>
    private IEnumerator TimerAsync(LeftTimer _timer)
    {
        // The loop ends on the event timer only. The mission label keeps refreshing as long as the
        // event timer runs.
        do
        {
            timeLabel.text = _timer.LeftTimeText;
            missionTimeLabel.text = leftMissionTimer.LeftTimeText;

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));
        } while (!_timer.IsComplete);

        // After the event timer completes, both labels show the same end text and the coroutine
        // clears its handle.
        timeLabel.text = StringTable.Get("COIN_EVENT_END");
        missionTimeLabel.text = StringTable.Get("COIN_EVENT_END");

        timerCoroutine = null;
    }

    /// <summary>
    /// XWing Move Button:
    /// </summary>
    public void OnClickMoveXWing()
    {
        // Ignored during a move. After the event ends, it shows an alert whose OK returns to the
        // lobby.
        if (isMoving)
        {
            return;
        }

        if (isEventEnd)
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END", true, OnClickBackBtn);
            return;
        }

        // With no fuel, nothing happens here. UpdateMissionList shows the cash buttons instead of
        // the move buttons when fuel is 0.
        if (MainSystem.user.GameEvent.BoardGame.FuelCount > 0)
        {
            SendBoardGamePlay();
            UpdateMissionList();
        }
    }

    /// <summary>
    /// XWing CashMove Button:
    /// </summary>
    public void OnClickCashMove()
    {
        // Same guards as the fuel move. Input is not locked until SendBoardGamePlay starts inside
        // the purchase callback.
        if (isMoving)
        {
            return;
        }

        if (isEventEnd)
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END", true, OnClickBackBtn);
            return;
        }

        // The price is CRYSTAL_TO_MOVE from the play data loaded in UpdateData. Missions are
        // redrawn before the play is sent.
        MainSystem.user.IsPurchasable(ProductPriceEnum.Cash, boardGamePlayData.CRYSTAL_TO_MOVE, () =>
        {
            UpdateMissionList();

            SendBoardGamePlay();
        });
    }

    /// <summary>
    /// Predicts the landing station from the current step and move count, for logging only. Returns
    /// the REWARD_VALUE when that station's reward is a Ticket, otherwise 0.
    /// </summary>
    private int GetCardPackID(int curStep, int moveCount)
    {
        var targetStationItem = GetNextStationItem(curStep, moveCount);
        // Landing on a warp counts as arriving where the warp leads: group 1's warp leads to group
        // 2's first station, and group 2's warp leads to the base.
        if (targetStationItem.IsWarp)
        {
            if (targetStationItem.StationGroup == STATION_GROUP.STATION_1)
            {
                targetStationItem = stationList_2[0];
            }
            else if (targetStationItem.StationGroup == STATION_GROUP.STATION_2)
            {
                targetStationItem = destStation;
            }
        }

        if (targetStationItem == null)
        {
            return 0;
        }

        // Only Ticket rewards carry a card pack id. Any other type logs 0.
        if (targetStationItem.Data.REWARD_TYPE != (int)ProductEnum.Ticket)
        {
            return 0;
        }

        return targetStationItem.Data.REWARD_VALUE;
    }

    /// <summary>
    /// Sends one play. On success, it applies item rewards, logs, and starts the move animation
    /// that ends in the reward and unlock path.
    /// </summary>
    private void SendBoardGamePlay()
    {
        // Locked before the request, so no second play, mission claim or back navigation can start
        // while it is pending.
        LockButtonClick(true);

        WWWHelper.BoardGamePlay(_response =>
        {
            if (WWWError.IsSuccess(_response))
            {
                int curStep = MainSystem.user.GameEvent.BoardGame.Step;
                var cardPackId = GetCardPackID(curStep, _response.move_count);

                if (_response.RewardCommonItemList != null)
                {
                    // Common items enter the inventory as soon as the play succeeds, before any
                    // movement animation.
                    InventorySystem.Common.AddList(_response.RewardCommonItemList);
                }

                // Logged before MoveXWing writes the response into the user state, so fuel and
                // currency here are the values held before this play.
                NMLogSender.BoardGameEventPlay(MainSystem.user.GameEvent.BoardGame.EventId,
                                               MainSystem.user.GameEvent.BoardGame.FuelCount,
                                               MainSystem.user.Cash,
                                               MainSystem.user.Gold,
                                               MainSystem.user.Mileage,
                                               cardPackId,
                                               _response);

                if (curStep == 0)
                {
                    var stationItem = GetStation(STATION_GROUP.STATION_1, 0);
                    if (stationItem)
                    {
                        curStep = stationItem.Data.BOARD_ID;
                    }
                }

                // The response overload reads Step before the inner coroutine overwrites it, so
                // the walk starts from the pre-move station.
                StartCoroutine(MoveXWing(_response));
                return true;
            }

            return false;
        });
    }

    /// <summary>
    /// Silent placement by board id, used by UpdateUI. The plane sitting on a warp station sets
    /// that warp's state to false; any other station on the track sets it to true.
    /// </summary>
    private void SetShipPositionFromBoardId(int boardId)
    {
        var stationGroup = GetStationGroup(boardId);
        switch (stationGroup)
        {
            // Group 1 lookup matches on Data.BOARD_ID, so a board id not in the list leaves the
            // plane where it is.
            case STATION_GROUP.STATION_1:
                {
                    var count = stationList_1.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_1, i))
                        {
                            if (stationList_1[i].Data.BOARD_ID == boardId)
                            {
                                if (stationList_1[i] == warpStation1)
                                {
                                    warpStation1.SetWarpState(false, false);
                                }
                                else
                                {
                                    warpStation1.SetWarpState(true, false);
                                }

                                boardGamePlane.MoveTo(stationList_1[i], false);
                                break;
                            }
                        }
                    }
                }
                break;
            case STATION_GROUP.STATION_2:
                {
                    var count = stationList_2.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_2, i))
                        {
                            if (stationList_2[i].Data.BOARD_ID == boardId)
                            {
                                // Reaching group 2 means the group-1 warp has been passed, so it
                                // is set and disabled for the rest of the lap.
                                warpStation1.SetWarpState(true, false);
                                warpStation1.DisableWarpState(true);

                                if (stationList_2[i] == warpStation2)
                                {
                                    warpStation2.SetWarpState(false, false);
                                }
                                else
                                {
                                    warpStation2.SetWarpState(true, false);
                                }

                                boardGamePlane.MoveTo(stationList_2[i], false);
                                break;
                            }
                        }
                    }
                }
                break;
            // Any other group, including STAR_KILLER_BASE and the 0 an id under 100 yields, puts
            // the plane on the base.
            default:
                {
                    warpStation1.SetWarpState(true, false);
                    boardGamePlane.MoveTo(destStation, false);
                }
                break;
        }
    }

    /// <summary>
    /// Moves the plane to a list position. An index outside the list moves nothing, while any group
    /// other than 1 or 2 goes to the base whatever the index. Effects play unless the caller passes
    /// false, as UpdateUI does for the initial placement.
    /// </summary>
    private void SetShipPositionFromIndex(STATION_GROUP group, int index, bool isShowEffect = true)
    {
        switch (group)
        {
            case STATION_GROUP.STATION_1:
                {
                    var count = stationList_1.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_1, i))
                        {
                            if (i == index)
                            {
                                boardGamePlane.MoveTo(stationList_1[i], isShowEffect);
                                break;
                            }
                        }
                    }
                }
                break;
            case STATION_GROUP.STATION_2:
                {
                    var count = stationList_2.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_2, i))
                        {
                            if (i == index)
                            {
                                boardGamePlane.MoveTo(stationList_2[i], isShowEffect);
                                break;
                            }
                        }
                    }
                }
                break;
            default:
                {
                    boardGamePlane.MoveTo(destStation, isShowEffect);
                }
                break;
        }
    }

    /// <summary>
    /// Returns the station's own Index, which UpdatePosition sets to its list position. Group 1 is
    /// searched before group 2.
    /// </summary>
    private int GetStationIndex(int boardId)
    {
        for (int i = 0; i < stationList_1.Count; ++i)
        {
            if (ContainerExtension.Valid(stationList_1, i))
            {
                if (stationList_1[i].Data != null && stationList_1[i].Data.BOARD_ID == boardId)
                {
                    return stationList_1[i].Index;
                }
            }
        }

        for (int i = 0; i < stationList_2.Count; ++i)
        {
            if (ContainerExtension.Valid(stationList_2, i))
            {
                if (stationList_2[i].Data != null && stationList_2[i].Data.BOARD_ID == boardId)
                {
                    return stationList_2[i].Index;
                }
            }
        }

        // A board id in neither list, such as a base id, gives 0, which is also each group's warp
        // station index.
        return 0;
    }


    /// <summary>
    /// Returns null for an index outside group 1 or 2. Any other group value returns the base
    /// station for any index.
    /// </summary>
    private BoardGameStation GetStation(STATION_GROUP group, int index)
    {
        switch (group)
        {
            case STATION_GROUP.STATION_1:
                {
                    var count = stationList_1.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_1, i))
                        {
                            if (i == index)
                            {
                                return stationList_1[i];
                            }
                        }
                    }
                }
                break;
            case STATION_GROUP.STATION_2:
                {
                    var count = stationList_2.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (ContainerExtension.Valid(stationList_2, i))
                        {
                            if (i == index)
                            {
                                return stationList_2[i];
                            }
                        }
                    }
                }
                break;
            default:
                {
                    return destStation;
                }
        }

        return null;
    }

    /// <summary>
    /// Finds a station by board id in group 1 and then group 2, falling back to the base station
    /// when neither list holds it.
    /// </summary>
    private BoardGameStation GetStation(int boardGameId)
    {
        for (int i = 0; i < stationList_1.Count; ++i)
        {
            if (ContainerExtension.Valid(stationList_1, i) && (stationList_1[i].Data.BOARD_ID == boardGameId))
            {
                return stationList_1[i];
            }
        }

        for (int i = 0; i < stationList_2.Count; ++i)
        {
            if (ContainerExtension.Valid(stationList_2, i) && (stationList_2[i].Data.BOARD_ID == boardGameId))
            {
                return stationList_2[i];
            }
        }

        return destStation;
    }

    /// <summary>
    /// Example: 207 / 100 = 2, STATION_2. The cast does not check range, so a quotient of 0 or
    /// above 3 passes through as an unnamed value.
    /// </summary>
    private STATION_GROUP GetStationGroup(int boardId)
    {
        return (STATION_GROUP)(boardId / 100); //board id is ======   Station_group(3자리)   +    position_index(2자리)
    }

    /// <summary>
    /// Step 0 stands for a plane not yet placed and is replaced by the board id of the group-1 warp
    /// station.
    /// </summary>
    private IEnumerator MoveXWing(WWWResponse.BoardGamePlay _response)
    {
        int curBoardId = MainSystem.user.GameEvent.BoardGame.Step;
        if (curBoardId == 0)
        {
            var stationItem = GetStation(STATION_GROUP.STATION_1, 0);
            if (stationItem)
            {
                curBoardId = stationItem.Data.BOARD_ID;
            }
        }

        // The inner overload does the whole move, so this coroutine ends only when the reward
        // sequence is done.
        yield return StartCoroutine(MoveXWing(curBoardId, _response));
    }

    /// <summary>
    /// Tween completion callback for plane moves and the completion banner.
    /// </summary>
    public void OnFinished()
    {
        isTweenFinished = true;
    }

    /// <summary>
    /// Works out the station reached after count steps from a board id, wrapping around the
    /// starting group's track.
    /// </summary>
    private BoardGameStation GetNextStationItem(int prevBoardId, int count)
    {
        STATION_GROUP stationGroup = GetStationGroup(prevBoardId);
        var prevStationIndex = GetStationIndex(prevBoardId);

        // Example: group 1 with 8 stations, starting at index 6, moving 3: 9 % 8 = 1, so
        // stationList_1[1] is returned.
        prevStationIndex += count;

        switch (stationGroup)
        {
            case STATION_GROUP.STATION_1:
                // Only groups 1 and 2 wrap. Any other group reaches GetStation's default branch
                // and yields the base.
                prevStationIndex %= stationList_1.Count;
                break;
            case STATION_GROUP.STATION_2:
                prevStationIndex %= stationList_2.Count;
                break;
        }

        var stationItem = GetStation(stationGroup, prevStationIndex);
        return stationItem;
    }

    /// <summary>
    /// Plays out one server-confirmed move: gauge, step-by-step walk, warp or arrival, then either
    /// the full attack and lap reset or the station reward. Input is unlocked by the reward
    /// callbacks.
    /// </summary>
    IEnumerator MoveXWing(int prevBoardId, WWWResponse.BoardGamePlay _response)
    {
        // Captured before the response overwrites it. The success path hands this old count to
        // UpdateCompleteRewardList so the change effect plays.
        int prevCompleteCount = MainSystem.user.GameEvent.BoardGame.CompleteCount;

        // User state is written from the response before any animation, so everything read later
        // already sees the new step, completion count and fuel.
        MainSystem.user.GameEvent.BoardGame.Step = _response.location;
        MainSystem.user.GameEvent.BoardGame.CompleteCount = _response.completion_count;
        MainSystem.user.GameEvent.BoardGame.FuelCount = _response.fuel_count;

        isTweenFinished = false;

        int curBoardId = MainSystem.user.GameEvent.BoardGame.Step;
        int count = _response.move_count;

        // The gauge animation finishes before the plane starts moving.
        yield return StartCoroutine(UpdateBoardGameMovement(count));

        // The walk stays inside the starting group. Crossing to another group happens only in the
        // warp handling further down.
        STATION_GROUP stationGroup = GetStationGroup(prevBoardId);
        var prevStationIndex = GetStationIndex(prevBoardId);
        // A server location found in neither list maps to index 0, the warp station, so a base
        // location also resolves to the warp here.
        var curStationIndex = GetStationIndex(curBoardId);

        // The landing station is the one at the server location's index within the starting group.
        // Its IsWarp decides between the warp and arrival branches.
        var curStationItem = GetStation(stationGroup, curStationIndex);

        int position = prevStationIndex;
        bool isSuccess = false;

        // Short pause between the gauge and the first plane step.
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(waitTime));

        // Leaving from index 0, the warp station, updates its warp state with the second argument
        // true. Silent placements by board id pass false.
        if (stationGroup == BoardGameEvent.STATION_GROUP.STATION_1)
        {
            if (prevStationIndex <= 0)
            {
                warpStation1.SetWarpState(true, true);
            }
        }

        if (stationGroup == BoardGameEvent.STATION_GROUP.STATION_2)
        {
            if (prevStationIndex <= 0)
            {
                warpStation2.SetWarpState(true, true);
            }
        }

        // One movement sound is started for the whole walk, sized by the step count.
        boardGamePlane.PlayMovementSount(count);

        // Each step moves one station and waits for the plane tween. isTweenFinished is cleared
        // before each MoveTo so a stale true from the last step cannot skip the wait.
        for (int i = 0; i < count; ++i)
        {
            isTweenFinished = false;

            int prevPosition = position;

            // Example: with 8 stations, starting at index 6 and moving 3, the plane visits 7, 0
            // and 1.
            position = prevPosition + 1;

            switch (stationGroup)
            {
                case STATION_GROUP.STATION_1:
                    position %= stationList_1.Count;
                    break;
                case STATION_GROUP.STATION_2:
                    position %= stationList_2.Count;
                    break;
            }

            SetShipPositionFromIndex(stationGroup, position);

            do
            {
                yield return null;
            } while (!isTweenFinished);
        }

        // Landing on a warp waits one second, then jumps out of the track.
        if (curStationItem.IsWarp)
        {
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));

            isTweenFinished = false;

            // Group 1's warp jumps to group 2's first station and swaps which warp is disabled.
            // Group 2's warp flies to the base and marks the lap as a success.
            switch (stationGroup)
            {
                case STATION_GROUP.STATION_1:
                    {
                        var nextStationItem = GetStation(STATION_GROUP.STATION_2, 0);
                        warpStation1.DisableWarpState(true);
                        warpStation2.DisableWarpState(false);
                        SetShipPositionFromIndex(BoardGameEvent.STATION_GROUP.STATION_2, 0);
                        if (stationList_1[0].Data.REWARD_ID == 0)        //미션지역 도착시 보상이 없는 경우만
                        {
                            LockButtonClick(false);
                        }
                    }
                    break;
                case STATION_GROUP.STATION_2:
                    {
                        var stationItem = destStation;
                        SetShipPositionFromIndex(BoardGameEvent.STATION_GROUP.STAR_KILLER_BASE, 0);
                        isSuccess = true;
                    }
                    break;
            }

            // Waits for the jump's tween to finish before rewards or the attack start.
            do
            {
                yield return null;
            } while (!isTweenFinished);
        }
        else
        {
            // A normal landing plays the arrival effect on the station itself, removes it after
            // 1.1 seconds, and holds for one second before rewards.
            GameObject effArrive = ResourceManager.Instantiate(effArrivePrefab, curStationItem.transform);
            effArrive.transform.localScale = Vector3.one;
            effArrive.transform.localPosition = Vector3.zero;
            Destroy(effArrive, 1.1f);

            AudioManager.PlaySFX2D(clipMoveComplete);

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));
        }

        // The attack plays and fades before the hyperspace layer fades out, and the completion
        // banner runs only after both.
        if (isSuccess)  //게임 골인
        {
            yield return StartCoroutine(PlayStarkillerbaseAttack());

            yield return StartCoroutine(StopStarkillerbaseAttack());

            yield return StartCoroutine(PlayHyperspaceOut());

            isTweenFinished = false;

            var tweeners = AttackComplete.GetComponentsInChildren<UITweener>();     //하이퍼스페이스 아웃되고 하이퍼스페이스 관련 이미지가 나타나면 흉함 UITweener 초기화 후 ON/OFF 사용
            for (int i = 0; i < tweeners.Length; ++i)
            {
                tweeners[i].ResetToBeginning();
                tweeners[i].enabled = true;
            }

            AudioManager.PlaySFX2D(clipAttackComplete);

            AttackComplete.SetActive(true);     //게임 골인 UI
            // The banner stays until isTweenFinished is set again. Only OnFinished sets it, so the
            // banner's tween must call OnFinished for the sequence to go on.
            do
            {
                yield return null;
            } while (!isTweenFinished);
            AttackComplete.SetActive(false);

            // Rewards appear only after the banner closes, and their toast or popup callbacks
            // unlock input.
            GetDestinationReward(_response);      //게임 성공 시 보상 처리

            while (!MainSystem.ui.main.Popup.IsEmpty)     // 팝업이 사라질 때 까지 기다림
            {
                yield return null;
            }

            if (IsWildCardMenuOpen)                       //전략 와일드카드를 보상으로 받았을 시 메뉴창 닫히고 플레이
            {
                IsWildCardMenuOpen = false;
                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(2));
            }

            // Warp disable flags go back to the start-of-lap state before the plane returns to
            // group 1.
            warpStation2.DisableWarpState(true);
            warpStation1.DisableWarpState(false);
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.5f));

            isTweenFinished = false;
            SetShipPositionFromIndex(BoardGameEvent.STATION_GROUP.STATION_1, 0);    //역 초기화 하면서 BOARD_ID 는 서버에서 알아서 초기화 되게 되어있음

            do
            {
                yield return null;
            } while (!isTweenFinished);

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));

            // The plane now sits on the group-1 warp station, so that warp's state is set to
            // false, as for a plane sitting on it elsewhere in this class.
            warpStation1.SetWarpState(false, true);

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));

            UpdateCompleteRewardList(prevCompleteCount);        //공격 횟수 한번 체크 해주고

            UpdateAttackScrollPostion();

            // The fuel panel hidden by the gauge animation is shown again.
            fuelInfoObject.SetActive(true);

            UpdateMissionList();        //역 초기화 하지만 원래 처음 보드로 감.

            // On the success path, resources from the response are applied last, after rewards,
            // the return trip and the list refresh.
            MainSystem.user.ApplyResource(_response);

        }
        else
        {
            // Normal landing: after a short pause, the fuel panel returns, the station reward
            // runs, and the coroutine waits for every popup to close.
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.5f));

            fuelInfoObject.SetActive(true);

            //일반적인 성공 처리
            GetStationReward(_response);

            while (!MainSystem.ui.main.Popup.IsEmpty)     // 팝업이 사라질 때 까지 기다림
            {
                yield return null;
            }

            if (IsWildCardMenuOpen)                       //전략 와일드카드를 보상으로 받았을 시 메뉴창 닫히고 플레이
            {
                IsWildCardMenuOpen = false;
                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1.2f));
            }

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.5f));
            // Missions are redrawn from the new fuel count only after the reward toasts have been
            // shown.
            UpdateMissionList();

            // Applied after the reward toasts.
            MainSystem.user.ApplyResource(_response);
        }
    }

    /// <summary>
    /// Shows the attack overlay, plays its child tweeners, then the sound and explosion effect on
    /// the base.
    /// </summary>
    public IEnumerator PlayStarkillerbaseAttack()
    {
        deathstarAttackToggle.SetActive(true);
        deathstarAttackFadeTweener.tweenFactor = 0.0f;
        deathstarAttackFadeTweener.PlayForward();

        deathstarAttackTweenFinished = false;
        // The child tweeners are collected once and reused. StopStarkillerbaseAttack resets the
        // same array, so it has to follow this method.
        if (deathstarTweenerList == null)
        {
            deathstarTweenerList = deathstarTweenerRoot.GetComponentsInChildren<UITweener>();
        }

        for (int i = 0; i < deathstarTweenerList.Length; ++i)
        {
            deathstarTweenerList[i].ResetToBeginning();
            deathstarTweenerList[i].PlayForward();

            deathstarTweenerList[i].enabled = true;
        }

        // The flag is set only by OnFinishedDeathstarAttack, which the overlay's tween has to
        // call.
        do
        {
            yield return null;
        } while (!deathstarAttackTweenFinished);

        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.4f));

        AudioManager.PlaySFX2D(clipStarKillerAttack);

        // The explosion is parented to the base transform with local scale and position reset, so
        // it plays at the base.
        GameObject fx = ResourceManager.Instantiate(effSuccessPrefab, deathstarTransform);
        fx.transform.localScale = Vector3.one;
        fx.transform.localPosition = Vector3.zero;
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(explosionEffectTime));
        // Destroy is scheduled only after the wait, so with the default 5.1 seconds the effect
        // lives about 5.1 + 5.61 = 10.71 seconds.
        Destroy(fx, explosionEffectTime * 1.1f);

        yield return null;
    }

    /// <summary>
    /// Fades the attack overlay out, hides it, and resets its tweeners for the next lap.
    /// </summary>
    public IEnumerator StopStarkillerbaseAttack()
    {
        deathstarAttackTweenFinished = false;

        deathstarAttackFadeTweener.tweenFactor = 1.0f;
        // Starting from factor 1 and playing in reverse fades the overlay out. The same completion
        // flag as the fade-in is cleared and awaited.
        deathstarAttackFadeTweener.PlayReverse();

        do
        {
            yield return null;
        } while (!deathstarAttackTweenFinished);

        deathstarAttackToggle.SetActive(false);

        // Resetting leaves every tweener at its start, ready for the next
        // PlayStarkillerbaseAttack.
        for (int i = 0; i < deathstarTweenerList.Length; ++i)
        {
            deathstarTweenerList[i].ResetToBeginning();
        }

        yield return null;
    }

    /// <summary>
    /// Shows the hyperspace layer: fade tweeners run forward from 0, child tweeners restart, and
    /// after a short delay two effects spawn.
    /// </summary>
    public IEnumerator PlayHyperspaceIn()
    {
        hyperspaceToggle.SetActive(true);

        // Each fade tweener is enabled and forced to factor 0 so the fade starts fully transparent
        // whatever state it was left in.
        for (int i = 0; i < hyperspaceFadeTweener.Length; ++i)
        {
            hyperspaceFadeTweener[i].enabled = true;
            hyperspaceFadeTweener[i].tweenFactor = 0.0f;
            hyperspaceFadeTweener[i].PlayForward();
        }

        // Cached on first use. PlayHyperspaceOut resets this same array.
        if (hyperspaceTweenerList == null)
        {
            hyperspaceTweenerList = hyperspaceTweenerRoot.GetComponentsInChildren<UITweener>();
        }

        AudioManager.PlaySFX2D(clipHyperspaceIn);

        for (int i = 0; i < hyperspaceTweenerList.Length; ++i)
        {
            hyperspaceTweenerList[i].ResetToBeginning();
            hyperspaceTweenerList[i].PlayForward();

            hyperspaceTweenerList[i].enabled = true;
        }

        // hyperspace_WaitTitme separates the start of the tweens from the effect spawns.
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(hyperspace_WaitTitme));

        {
            var fx = ResourceManager.Instantiate(hyperspaceEffectPrefab, hyperspaceEffectRoot);
            // When a SetParticleRenderQueue sits above the first effect root, the new effect is
            // registered with it. The second effect gets no such registration.
            var rqSetter = hyperspaceEffectRoot.GetComponentInParent<SetParticleRenderQueue>();
            if (null != rqSetter)
            {
                hyperspaceEffectRoot.GetComponentInParent<SetParticleRenderQueue>().AddParticleObject(fx);
            }
            fx.transform.localScale = Vector3.one;
            fx.transform.localPosition = Vector3.zero;

            // Both effects are destroyed 4.2 seconds after spawning, independent of the waits in
            // this coroutine.
            Destroy(fx, 4.2f);
        }

        {
            var fx = ResourceManager.Instantiate(hyperspaceEffectPrefab2, hyperspaceEffectRoot2);
            fx.transform.localScale = Vector3.one;
            fx.transform.localPosition = Vector3.zero;

            Destroy(fx, 4.2f);
        }

        //떠나가는 모션 완료까지 대기
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1.3f));

        yield return null;
    }

    /// <summary>
    /// Reverses the hyperspace fades from factor 1, waits for OnFinishedHyperspace, hides the
    /// layer, and resets its cached tweeners.
    /// </summary>
    public IEnumerator PlayHyperspaceOut()
    {
        for (int i = 0; i < hyperspaceFadeTweener.Length; ++i)
        {
            hyperspaceFadeTweener[i].enabled = true;
            hyperspaceFadeTweener[i].tweenFactor = 1.0f;
            hyperspaceFadeTweener[i].PlayReverse();
        }

        // Cleared here and set only by OnFinishedHyperspace, so the fade's tween has to call it
        // for the loop below to end.
        hyperspaceTweenFinished = false;

        do
        {
            yield return null;
        } while (!hyperspaceTweenFinished);

        hyperspaceToggle.SetActive(false);

        // Resets the array cached by PlayHyperspaceIn so the next run starts from the beginning.
        for (int i = 0; i < hyperspaceTweenerList.Length; ++i)
        {
            hyperspaceTweenerList[i].ResetToBeginning();
        }

        yield return null;
    }

    /// <summary>
    /// Shows the base reward. Apart from a missing base, every path that shows nothing unlocks the
    /// buttons at once; otherwise unlocking happens in popup or toast callbacks.
    /// </summary>
    private void GetDestinationReward(WWWResponse.BoardGamePlay _response)
    {
        // The same toast instance serves both toast branches below and supplies rewardRoot to the
        // fly-in effects.
        var toast = MainSystem.ui.main.Popup.toastMission;

        if (destStation == null)
        {
            return;
        }

        // A row whose type, id and value are all zero counts as no reward.
        if (destStation.Data.REWARD_TYPE == 0 && destStation.Data.REWARD_ID == 0 && destStation.Data.REWARD_VALUE == 0)
        {
            LockButtonClick(false);
            return;
        }

        // Cards from the response are added to the user before anything is shown. A wild card goes
        // to WildCardPopup instead of the toast and unlocks when that popup's callback runs.
        if (destStation.Data.REWARD_TYPE == (int)ProductEnum.Card)
        {
            var cardProperty = GameBridge.GetCardProperty(destStation.Data.REWARD_ID);

            //카드 와일드 카드 받으면 메뉴창 닫히는데 바로 실행됨. 연출과 지연될 필요가 있음.
            MainSystem.user.AddCardList(_response.RewardCardList);

            // IsWildCardMenuOpen makes MoveXWing wait two more seconds after the popups close.
            if (cardProperty.IsWildCard)
            {
                IsWildCardMenuOpen = true;

                StartCoroutine(WildCardPopup.ShowAsync(destStation.Data.REWARD_ID, delegate ()
                {
                    LockButtonClick(false);
                }));
                return;
            }

            toast.ShowMessage(destStation.Data.REWARD_TYPE
                              , destStation.Data.REWARD_VALUE
                              , destStation.Data.REWARD_ID
                              , false
                              , delegate ()
                              {
                                  MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Card, Util.ToFloating(Util.ToCopy(toast.rewardRoot)));

                                  LockButtonClick(false);
                              });
        }
        else
        {
            // Ticket and None rewards show no toast and unlock at once. Every other non-card type
            // shows a toast whose callback plays the fly-in effect and then unlocks.
            if (destStation.Data.REWARD_TYPE != (int)ProductEnum.Ticket && destStation.Data.REWARD_TYPE != (int)ProductEnum.None)
            {
                toast.ShowMessage(destStation.Data.REWARD_TYPE
                                 , destStation.Data.REWARD_VALUE
                                 , destStation.Data.REWARD_ID
                                 , false
                                 , delegate ()
                                 {
                                     ReceiveRewardEffect(destStation.Data.REWARD_TYPE, toast.rewardRoot, destStation.Data.REWARD_VALUE);

                                     LockButtonClick(false);
                                 });
            }
            else
            {
                LockButtonClick(false);
            }
        }
    }

    /// <summary>
    /// Same branching as the base reward but for the landed station, read by the server location. A
    /// missing row unlocks the buttons at once.
    /// </summary>
    private void GetStationReward(WWWResponse.BoardGamePlay _response)
    {
        var toast = MainSystem.ui.main.Popup.toastMission;

        // The server's landing location is the board id used to look up the reward row.
        int stepId = _response.location;
        var data = GameBridge.GetBoardGameEventRewardData(curEventId, stepId);
        if (data != null)
        {
            // A row with type, id and value all zero unlocks at once without a toast.
            if (data.REWARD_TYPE == 0 && data.REWARD_ID == 0 && data.REWARD_VALUE == 0)
            {
                LockButtonClick(false);
            }
            else
            {
                if (data.REWARD_TYPE == (int)ProductEnum.Card)
                {
                    var cardProperty = GameBridge.GetCardProperty(data.REWARD_ID);

                    //카드 와일드 카드 받으면 메뉴창 닫히는데 바로 실행됨. 연출과 지연될 필요가 있음.
                    MainSystem.user.AddCardList(_response.RewardCardList);

                    if (cardProperty.IsWildCard)
                    {
                        IsWildCardMenuOpen = true;

                        StartCoroutine(WildCardPopup.ShowAsync(data.REWARD_ID, delegate ()
                        {
                            LockButtonClick(false);
                        }));
                    }
                    else
                    {
                        toast.ShowMessage(data.REWARD_TYPE
                                          , data.REWARD_VALUE
                                          , data.REWARD_ID
                                          , false
                                          , delegate ()
                                          {
                                              MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Card, Util.ToFloating(Util.ToCopy(toast.rewardRoot)));

                                              LockButtonClick(false);
                                          });
                    }
                }
                else
                {
                    if (data.REWARD_TYPE != (int)ProductEnum.Ticket && data.REWARD_TYPE != (int)ProductEnum.None)
                    {
                        toast.ShowMessage(data.REWARD_TYPE
                                          , data.REWARD_VALUE
                                          , data.REWARD_ID
                                          , false
                                          , delegate ()
                                          {
                                              ReceiveRewardEffect(data.REWARD_TYPE, toast.rewardRoot, data.REWARD_VALUE);

                                              LockButtonClick(false);
                                          });
                    }
                    else
                    {
                        LockButtonClick(false);
                    }
                }
            }
        }
        else
        {
            LockButtonClick(false);
        }

        // Passed the current count, so the previous and current counts match and the change effect
        // does not play on a normal landing; only the list and label refresh.
        UpdateCompleteRewardList(MainSystem.user.GameEvent.BoardGame.CompleteCount);

        UpdateAttackScrollPostion();
    }


    /// <summary>
    /// Redraws the title, fuel count, move costs and mission progress from user and play data.
    /// </summary>
    public void UpdateMissionList()
    {
        titleLabel.text = MainSystem.user.GameEvent.BoardGame.Title;

        var fuelCount = MainSystem.user.GameEvent.BoardGame.FuelCount;

        // Exactly one button set is visible: with fuel 0, only the cash move buttons show; with
        // any fuel, only the fuel move buttons show.
        bool isMove = fuelCount > 0;
        for (int i = 0; i < moveButtons.Length; i++)
        {
            moveButtons[i].SetActive(isMove);
        }
        for (int i = 0; i < moveCashButtons.Length; i++)
        {
            moveCashButtons[i].SetActive(!isMove);
        }

        materialCountLabel.text = string.Format(StringTable.Get("BOARD_EVENT_CURRENT_FUEL"), fuelCount);

        for (int i = 0; i < moveLabels.Length; i++)
        {
            // Every move label shows FUEL_TO_MOVE and every cash label shows CRYSTAL_TO_MOVE from
            // the play data loaded in UpdateData.
            moveLabels[i].text = string.Format(StringTable.Get("{0}"), boardGamePlayData.FUEL_TO_MOVE);
        }

        for (int i = 0; i < moveCashLabels.Length; i++)
        {
            moveCashLabels[i].text = string.Format(StringTable.Get("{0}"), boardGamePlayData.CRYSTAL_TO_MOVE);
        }

        // Each mission index that has a matching item gets its info, state, progress and maximum,
        // with OnClickGetMissionReward as the click handler.
        for (int i = 0; i < eventMission.MissionCount; ++i)
        {
            if (ContainerExtension.Valid(missionItem, i))
            {
                missionItem[i].SetData(eventMission.GetAtInfo(i), eventMission.GetAtState(i), OnClickGetMissionReward);
                missionItem[i].SetProcess(eventMission.GetAtProceed(i), eventMission.GetAtMaximum(i));
            }
        }
    }

    public void OnFinishedMovementAnim()
    {

    }

    /// <summary>
    /// Hides the fuel panel and plays the movement gauge: count + movementAnimCount flashes cycling
    /// over the gauge objects, then the move count text for 1.5 seconds.
    /// </summary>
    private IEnumerator UpdateBoardGameMovement(int count)
    {
        fuelInfoObject.SetActive(false);
        movementObj.SetActive(true);

        AudioManager.PlaySFX2D(clipMovement);

        // Every gauge is hidden first, one per frame.
        for (int i = 0; i < movementGauge.Length; ++i)
        {
            if (ContainerExtension.Valid(movementGauge, i))
            {
                movementGauge[i].gameObject.SetActive(false);
            }

            yield return null;
        }

        // Example: a move of 3 with the default 6 gives 9 flashes.
        int animCount = count + movementAnimCount;

        for (int i = 0; i < animCount; ++i)
        {
            // Flashes cycle over the gauges. With 4 gauges, the indices run 0, 1, 2, 3, 0, 1 and
            // so on.
            int index = i % movementGauge.Length;

            if (ContainerExtension.Valid(movementGauge, index))
            {
                movementGauge[index].gameObject.SetActive(true);

                movementGauge[index].ResetToBeginning();
                movementGauge[index].PlayForward();
                movementGauge[index].enabled = true;

                AudioManager.PlaySFX2D(clipMovementCount);

                // The delay is the interval scaled by the curve at this flash's fraction of the
                // run. With 9 flashes, flash 0 uses curve(0) and flash 8 uses curve(8/9).
                float delayedTime = movementAnimIntervalTime * movementAnimCurve.Evaluate(((float)(i)) / animCount);

                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(delayedTime));

                //마지막 모션은 사라지지 않음.
                if (i == animCount - 1)
                {
                    break;
                }

                // A flash that is not the last fades out over the same delay, so it takes twice
                // the delay in all.
                movementGauge[index].PlayReverse();
                movementGauge[index].enabled = true;

                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(delayedTime));

                movementGauge[index].gameObject.SetActive(false);
            }
        }

        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.6f));

        AudioManager.PlaySFX2D(clipMovementComplete);

        // The move count is shown in the explain text for 1.5 seconds before the whole movement
        // panel hides.
        movementExplainText.text = string.Format(StringTable.Get("BOARD_EVENT_MOVE"), count);
        movementExplainToggle.SetActive(true);
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1.5f));
        movementExplainToggle.SetActive(false);

        movementObj.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Sets the movement panel and fuel panel to opposite visibility and hides every gauge without
    /// animation.
    /// </summary>
    private void UpdateBoardGameMovement(bool moving)
    {
        fuelInfoObject.SetActive(!moving);

        movementObj.SetActive(moving);
        for (int i = 0; i < movementGauge.Length; ++i)
        {
            if (ContainerExtension.Valid(movementGauge, i))
            {
                movementGauge[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Claims one mission reward. Guards match the move buttons: nothing happens during a move, and
    /// an ended event shows the alert.
    /// </summary>
    private void OnClickGetMissionReward(DailyMissionInfoData data)
    {
        if (isMoving)
        {
            return;
        }

        if (isEventEnd)
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END", true, OnClickBackBtn);
            return;
        }

        var toast = MainSystem.ui.main.Popup.toastMission;

        WWWHelper.MissionReward(data.DAILY_MISSION_ID, data.MISSION_Type, 1, 0, _response =>
        {
            // Input is locked when the response arrives. A failed response unlocks it again at
            // once.
            LockButtonClick(true);

            if (WWWError.IsSuccess(_response))
            {
                var curEventId = MainSystem.user.GameEvent.BoardGame.EventId;
                var fuelCount = MainSystem.user.GameEvent.BoardGame.FuelCount;

                NMLogSender.BoardGameEventMission(curEventId, fuelCount, data.DAILY_MISSION_ID, data.DAILY_GROUP_ID, _response);

                // Resources, the ticket count from mission_point, fuel and cards are all applied
                // before the toast appears.
                MainSystem.user.ApplyResource(_response);
                MainSystem.user.Ticket = _response.mission_point;
                MainSystem.user.GameEvent.BoardGame.FuelCount = _response.fuel_count;
                MainSystem.user.AddCardList(_response.RewardCardList);

                toast.ShowMessage(data.REWARD_TYPE
                                  , data.REWARD_VALUE
                                  , data.REWARD_ID
                                  , false
                                  , delegate ()
                                  {
                                      ReceiveRewardEffect(data.REWARD_TYPE, toast.rewardRoot, data.REWARD_VALUE);

                                      // Fuel rewards skip this step. ReceiveRewardEffect sends
                                      // them through ShowRewardEffect, whose delayed
                                      // CheckEffectEnd refreshes missions and unlocks once the
                                      // icon reaches the fuel counter.
                                      if (data.REWARD_TYPE != (int)ProductEnum.Fuel)
                                      {
                                          UpdateMissionList();
                                          LockButtonClick(false);
                                      }
                                  });

                // The alarm check runs right after the toast starts, without waiting for its
                // callback.
                MainSystem.alarm.CheckBoardGameMission();

                return true;
            }

            LockButtonClick(false);
            return false;
        });
    }

    /// <summary>
    /// Syncs the completion reward entries with the event's data and shows the count. When the
    /// count differs from prevCompleteCount, it plays the change sound and effect.
    /// </summary>
    private void UpdateCompleteRewardList(int prevCompleteCount)
    {
        var completeDataArray = GameBridge.GetBoardGameEventCompleteData(curEventId);
        if (completeDataArray != null)
        {
            // The first call instantiates one entry per data row under the grid.
            if (completeList.Count == 0)
            {
                BoardGameCompleteReward tmpObj = null;
                for (int i = 0; i < completeDataArray.Count; i++)
                {
                    tmpObj = UnityEngine.Object.Instantiate<BoardGameCompleteReward>(prefab);
                    tmpObj.transform.parent = completeGrid.transform;
                    tmpObj.transform.localPosition = Vector3.zero;
                    tmpObj.transform.localScale = Vector3.one;

                    tmpObj.SetData(completeDataArray[i]);
                    tmpObj.gameObject.SetActive(true);

                    completeList.Add(tmpObj);
                }
            }
            else
            {
                // Later calls reuse the existing entries: each one with a matching row is
                // refreshed and shown, and any without a row is hidden.
                for (int i = 0; i < completeList.Count; i++)
                {
                    if (ContainerExtension.Valid(completeDataArray, i))
                    {
                        completeList[i].SetData(completeDataArray[i]);
                        completeList[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        completeList[i].gameObject.SetActive(false);
                    }
                }
            }

            completeGrid.Reposition();
        }

        // Only a changed count plays the sound and effect. The normal-landing path passes the
        // current count, so there only the label updates.
        if (prevCompleteCount != MainSystem.user.GameEvent.BoardGame.CompleteCount)
        {
            AudioManager.PlaySFX2D(clipMissionChanged);

            attackInfoLabelTween.enabled = true;
            attackInfoLabelTween.ResetToBeginning();
            attackInfoLabelTween.PlayForward();

            // The effect label copies the text from before the update. Example: going from 2 to 3,
            // the effect shows 2 and the main label then shows 3.
            attackChangedEffect.text = attackInfoLabel.text;
            attackChangedEffect.gameObject.SetActive(true);
            var tweeners = attackChangedEffect.GetComponents<UITweener>();
            for (int i = 0; i < tweeners.Length; ++i)
            {
                tweeners[i].ResetToBeginning();
                tweeners[i].PlayForward();
                tweeners[i].enabled = true;
            }
        }

        // The main label always ends on the current completion count.
        attackInfoLabel.text = MainSystem.user.GameEvent.BoardGame.CompleteCount.ToString();
    }

    /// <summary>
    /// 미션지역에서 나오면서 Fuel Count 는 갱신하지 않고 보여주는 현상 방지
    /// </summary>
    /// <param name="rewardType"></param>
    /// <param name="rewardIcon"></param>
    /// <param name="amount"></param>
    public void ReceiveRewardEffect(int rewardType, GameObject rewardIcon, int amount)
    {
        if (rewardIcon == null)
        {
            return;
        }

        // A null icon does nothing. Fuel flies to this screen's fuel icon, the listed currency and
        // item types use the menu's effect, and every other type shows nothing.
        switch ((ProductEnum)rewardType)
        {
            case ProductEnum.Attendance:
            case ProductEnum.Resupply:
            case ProductEnum.MileageShop:
                break;
            case ProductEnum.Fuel:
                {
                    ShowRewardEffect(Util.ToFloating(Util.ToCopy(rewardIcon)));
                }
                break;
            case ProductEnum.Crystal:
            case ProductEnum.Gold:
            case ProductEnum.MissionToken:
            case ProductEnum.Mileage:
            case ProductEnum.Card:
            case ProductEnum.TicketPiece:
            case ProductEnum.Time:
            case ProductEnum.Enhance:
            case ProductEnum.CardTicket:
            case ProductEnum.Leader:
                {
                    MainSystem.ui.main.Menu.ShowRewardEffect((ProductEnum)rewardType, Util.ToFloating(Util.ToCopy(rewardIcon)));
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Flies a reward icon copy onto the fuel sprite. The icon moves and shrinks to zero over
    /// effAreaEaseTime, and missions refresh and input unlocks once it arrives.
    /// </summary>
    public void ShowRewardEffect(GameObject rewardIcon)
    {
        var targetPos = fuel.worldCenter;

        // The added panel with depth 9999 draws the flying icon above the screen's other panels.
        var viewUI = rewardIcon.AddComponent<UIPanel>();
        viewUI.depth = 9999;
        Transform _trans = rewardIcon.transform;
        // Reparented to the main UI root so the flight is not clipped by the toast it was copied
        // from.
        _trans.parent = MainSystem.ui.main.transform;
        _trans.localScale = Vector3.one;

        var eff = ResourceManager.Instantiate(effAreaTrail, _trans.transform);
        eff.transform.localPosition = new Vector3(0, 0, -1.0f);

        // Both tweens share the time and ease, so the icon reaches zero scale as it arrives at the
        // fuel sprite's world center.
        _trans.DOMove(targetPos, effAreaEaseTime).SetEase(effAreaMoveEaseType);
        _trans.DOScale(0, effAreaEaseTime).SetEase(effAreaMoveEaseType);
        // With the default 0.5 seconds, the icon is destroyed and the end check fires 0.55 seconds
        // after launch.
        UnityEngine.Object.Destroy(_trans.gameObject, effAreaEaseTime * 1.1f);

        CheckEffectEnd(effAreaEaseTime * 1.1f);
    }

    /// <summary>
    /// Handle for the pending end check, used so that only one check is pending at a time.
    /// </summary>
    private Coroutine reviceDelayed = null;

    /// <summary>
    /// Restarting replaces any pending check. Two fuel rewards in quick succession lead to one
    /// refresh and unlock, timed from the later one.
    /// </summary>
    public void CheckEffectEnd(float _delay)
    {
        if (reviceDelayed != null)
            StopCoroutine(reviceDelayed);
        reviceDelayed = StartCoroutine(ChechEffectEnd(_delay));
    }

    /// <summary>
    /// After the delay, missions are redrawn with the updated fuel and input is unlocked.
    /// </summary>
    IEnumerator ChechEffectEnd(float _delay)
    {
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(_delay));

        UpdateMissionList();
        LockButtonClick(false);
    }

    /// <summary>
    /// Ignored during a move. Otherwise, returns to the lobby through a system coroutine.
    /// </summary>
    public void OnClickBackBtn()
    {
        if (isMoving)
        {
            return;
        }

        MainSystem.RunSystemCoroutine(PrevLoadLevel(), null);
    }

    /// <summary>
    /// Builds both tracks and the base from the event's reward rows, then lays the tracks out in
    /// circles.
    /// </summary>
    private void InitializeBoardGameStation()
    {
        UpdateData();

        var rewardItems = GameBridge.GetBoardGameEventRewardData(curEventId);

        // The first row of group 1 and the first row of group 2, in returned order, fill the
        // scene's warp stations as index 0. Later rows of those groups get spawned stations.
        for (int i = 0; i < rewardItems.Count; ++i)
        {
            if (rewardItems[i].BOARD_GROUP_ID == 1)
            {
                if (stationList_1.Count <= 0)
                {
                    stationList_1.Add(warpStation1);
                    stationList_1[0].SetData(rewardItems[i], false);
                    continue;
                }
            }

            if (rewardItems[i].BOARD_GROUP_ID == 2)
            {
                if (stationList_2.Count <= 0)
                {
                    stationList_2.Add(warpStation2);
                    stationList_2[0].SetData(rewardItems[i], false);
                    continue;
                }
            }

            // Every group 3 row is written into the single base station, so the last such row is
            // the one kept.
            if (rewardItems[i].BOARD_GROUP_ID == 3)
            {
                destStation.SetData(rewardItems[i], true);
                continue;
            }

            // Spawned stations are scaled by group, given their row, and tagged with the group so
            // warp and card-pack lookups can read StationGroup.
            var station = ResourceManager.Instantiate(stationsPrefab, stationsPivot);
            station.transform.localPosition = Vector3.zero;
            station.transform.localScale = Vector3.one;
            station.scaling.localScale = stationsScales[rewardItems[i].BOARD_GROUP_ID - 1];
            station.SetData(rewardItems[i], false);
            station.StationGroup = (STATION_GROUP)rewardItems[i].BOARD_GROUP_ID;

            if (station.StationGroup == STATION_GROUP.STATION_1)
            {
                stationList_1.Add(station);
            }
            else if (station.StationGroup == STATION_GROUP.STATION_2)
            {
                stationList_2.Add(station);
            }
        }

        UpdatePosition(stationList_1);
        UpdatePosition(stationList_2);
    }

    /// <summary>
    /// Places the stations evenly on a circle whose radius is the distance of the first station
    /// from the pivot, starting at -90 degrees and stepping clockwise. Each station's Index is set
    /// to its list position.
    /// </summary>
    private void UpdatePosition(List<BoardGameStation> stations)
    {
        // Example: 4 stations are spaced 90 degrees apart at -90, -180, -270 and -360 degrees,
        // that is bottom, left, top and right.
        var angle = 360.0f / stations.Count;

        // The radius is taken before the loop, because the first station is itself moved to the
        // -90-degree point at the same distance.
        var dir = (stations[0].transform.localPosition - Vector3.zero);
        var radius = dir.magnitude;

        dir.Normalize();

        var curAngle = -90.0f;

        for (int i = 0; i < stations.Count; i++)
        {
            var radian = curAngle * Mathf.Deg2Rad;
            Debug.LogWarning(string.Format("{0}, {1}, {2}, {3}", i, curAngle, Mathf.Cos(radian), Mathf.Sin(radian)));

            var newDir = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0);
            newDir *= radius;

            stations[i].transform.localPosition = newDir;
            stations[i].Index = i;
            stations[i].gameObject.SetActive(true);

            // The angle decreases, so positions run clockwise in the x-y plane.
            curAngle -= angle;
        }
    }

    /// <summary>
    /// The base loading step runs only when a non-empty parameter is passed.
    /// </summary>
    public override IEnumerator LoadingProcess(string parameter)
    {
        if (parameter != string.Empty)
        {
            yield return base.LoadingProcess(parameter);
        }
    }
}
