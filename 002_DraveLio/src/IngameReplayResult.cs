/*
 * Shows the replay result: one portrait per player, the main team on the left and the others on
 * the right, each side ordered by ladder rank from highest. It also offers a one-time like button
 * for TV arena replays. OpenPopup builds the portraits and plays their tweens. OK sends views and
 * loads the next scene, Again reloads the replay, and both clear the portraits they created.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class IngameReplayResult : PopupSystem
{
    [SerializeField]
    private UIGrid leftSidePortraitGrid;

    [SerializeField]
    private UIGrid rightSidePortraitGrid;

    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitPrefab_Left;

    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitPrefab_Right;

    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitTotalWarPrefab_Left;

    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitTotalWarPrefab_Right;

    //tv like
    [SerializeField]
    private GameObject objLikeRoot;

    [SerializeField]
    private GameObject objLikeButton;

    [SerializeField]
    private GameObject objLikeDisable;

    [SerializeField]
    private GameObject objLikeEffect;

    /// <summary>
    /// Portraits made by OpenPopup; OK and Again clear this list together with the grids' children.
    /// </summary>
    private List<GameResultPlayerPortrait_Type2> portraits = new List<GameResultPlayerPortrait_Type2>();

    void Start()
    {
        this.m_ObjectRoot.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OpenPopup()
    {
        // Repeated opens while visible do nothing, so portraits are not added twice.
        if (IsVisible)
            return;

        float aspect = MathUtil.GetAspectScale(transform);
        transform.localScale = Vector3.one * Mathf.Min(aspect, 1f);

        m_ObjectRoot.SetActive(true);
        var scene = MainSystem.ui.Get<SingleModeGame>();
        scene.CloseNormalUI();

        Replay replayScene = scene as Replay;
        // The like area appears only in a Replay scene that allows likes and only for TV arena
        // replays, reset to the unpressed state.
        if (replayScene && replayScene.IsAbleSendLike())
        {
            objLikeRoot.SetActive(Replay.GetReplayType() == Replay.PlayType.TvArena);
            if (Replay.GetReplayType() == Replay.PlayType.TvArena)
            {
                objLikeButton.SetActive(true);
                objLikeDisable.SetActive(false);
                objLikeEffect.SetActive(false);
            }
        }
        else
        {
            objLikeRoot.SetActive(false);
        }

        // Sorts the shared player list in place by ladder rank, highest first, e.g. ranks 3, 7, 5
        // become 7, 5, 3.
        UnitManager.PlayerDatas.Sort(PlayerListSort);

        int count_left = 0;
        int count_right = 0;

        GameResultPlayerPortrait_Type2 portraitPrefab = null;
        Transform grid = null;

        for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
        {
            PlayerData player = UnitManager.PlayerDatas[i];
            bool isLeftSide = player.team == ReplaySystem.MainTeamType;

            if (isLeftSide)
            {
                // Modes where IsNoLeader is true use the total-war portrait prefabs.
                portraitPrefab = MainSystem.level.mode.IsNoLeader() ?
                    ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(PortraitTotalWarPrefab_Left) :
                    ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(PortraitPrefab_Left);
                grid = this.leftSidePortraitGrid.transform;
                count_left++;
            }
            else
            {
                portraitPrefab = MainSystem.level.mode.IsNoLeader() ?
                    ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(PortraitTotalWarPrefab_Right) :
                    ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(PortraitPrefab_Right);
                grid = this.rightSidePortraitGrid.transform;
                count_right++;
            }

            portraitPrefab.transform.SetTransform(grid, Vector3.zero, Quaternion.identity, Vector3.one);
            // Tier defaults to 1. When extra replay data exists and this player's usn is not in
            // it, the first dark-side user's tier is used instead.
            int tier = 1;
            if (ReplaySystem.Loader.exData != null
                && ReplaySystem.Loader.exData.FindUserData(player.usn) == null)
                tier = ReplaySystem.Loader.exData.userData_Dark[0].tier_code;
            // Passes a 0-based position within the player's own side, e.g. the third left-side
            // player gets 2.
            portraitPrefab.initData(player, (isLeftSide ? count_left : count_right) - 1, isLeftSide, tier);
            portraitPrefab.SetParentPopup(this);
            portraits.Add(portraitPrefab);
        }

        // Lays out both grids again after all portraits are added.
        this.leftSidePortraitGrid.Reposition();
        this.rightSidePortraitGrid.Reposition();

        ShowItems();

    }

    public void OnFinishButtonAnim()
    {
        GameBridge.StopRecording(false);
    }

    public override void ClosePopup()
    {
        // Closing only hides the like effect; the portraits stay until OK or Again clears them.
        objLikeEffect.SetActive(false);
    }
    private int PlayerListSort(PlayerData a, PlayerData b)
    {
        return b.ladder_rank.CompareTo(a.ladder_rank);
    }


    void ShowItems()
    {
        for (int i = 0; i < portraits.Count; ++i)
        {
            portraits[i].PlayTween(true);
        }
    }

    public void NextLevel()
    {
        MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel());
    }

    //Button Click Event
    #region Click Event
    public void OnClick_OK()
    {
        // Reports views before leaving and then clears the portraits so a later open starts empty.
        Replay scene = MainSystem.ui.Get<Replay>();
        if (scene)
            scene.SendViews();

        NextLevel();

        leftSidePortraitGrid.RemoveAllChild();
        rightSidePortraitGrid.RemoveAllChild();
        portraits.Clear();

    }

    public void OnClick_Again()
    {
        // Stops recording, resets the replay data and reloads the level, then clears the portraits
        // like OK does.
        GameBridge.StopRecording(false);
        Replay scene = MainSystem.ui.Get<Replay>();
        if (scene)
        {
            scene.ResetPlayDaya();
            MainSystem.RunSystemCoroutine(scene.ReLoadLevel());
        }

        leftSidePortraitGrid.RemoveAllChild();
        rightSidePortraitGrid.RemoveAllChild();
        portraits.Clear();
    }

    public void OnClick_Like()
    {
        Replay scene = MainSystem.ui.Get<Replay>();
        if (scene)
            scene.SendLike();

        // Swaps to the disabled button and plays the effect, so the like can be sent only once per
        // showing.
        objLikeButton.SetActive(false);
        objLikeDisable.SetActive(true);
        objLikeEffect.SetActive(true);
    }
    #endregion
}
