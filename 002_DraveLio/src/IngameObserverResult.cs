/*
 * Builds the end-of-match result screen for an observer. OpenPopup makes one portrait per entry in
 * UnitManager.PlayerDatas, puts players on UnitManager.MyTeam in the left grid and all others in
 * the right, then plays each portrait's tween and tells the game UI's emotion controller that the
 * game is over. The portraits list is the state shared with ShowItems and OnSelectEmoticonOthers,
 * which finds a portrait by player usn to show an emoticon on it. OnOk stops this object's
 * coroutines and then starts loading the next level.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameObserverResult : PopupSystem
{
    [SerializeField]
    private UIGrid leftSidePortraitGrid;
    [SerializeField]
    private UIGrid rightSidePortraitGrid;

    // Items
    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitPrefab_Left;
    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitPrefab_Right;

    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitTotalWarPrefab_Left;
    [SerializeField]
    private GameResultPlayerPortrait_Type2 PortraitTotalWarPrefab_Right;

    private List<GameResultPlayerPortrait_Type2> portraits = new List<GameResultPlayerPortrait_Type2>();

    public override void OpenPopup()
    {
        int leftCount = 0;
        int rightCount = 0;
        GameResultPlayerPortrait_Type2 newPortrait = null;
        Transform parent = null;

        // Clamped to 1 so the popup can shrink to fit the screen aspect but is never scaled above
        // its authored size.
        float aspectScale = MathUtil.GetAspectScale(transform);
        transform.localScale = Vector3.one * Mathf.Min(aspectScale, 1f);

        m_ObjectRoot.SetActive(true);

        int resultIndex = 1;
        for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
        {
            PlayerData data = UnitManager.PlayerDatas[i];
            bool isAlly = data.team == UnitManager.MyTeam;

            if(isAlly)
            {
                // No-leader modes use the total-war prefab variant, and the left prefabs are used
                // for the viewer's own team.
                newPortrait = MainSystem.level.mode.IsNoLeader() ? ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(this.PortraitTotalWarPrefab_Left) : ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(this.PortraitPrefab_Left);
                parent = leftSidePortraitGrid.transform;
                ++leftCount;
            }
            else
            {
                newPortrait = MainSystem.level.mode.IsNoLeader() ? ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(this.PortraitTotalWarPrefab_Right) : ResourceManager.Instantiate<GameResultPlayerPortrait_Type2>(this.PortraitPrefab_Right);
                parent = rightSidePortraitGrid.transform;
                ++rightCount;
            }

            newPortrait.transform.SetTransform(parent, Vector3.zero, Quaternion.identity, Vector3.one);
            // The side counter has already been incremented, so subtracting 1 gives a zero-based
            // slot within that side: the first ally gets 0 and the third enemy gets 2. resultIndex
            // is 1 for every portrait.
            newPortrait.initData(data, (isAlly? leftCount : rightCount)-1, isAlly, resultIndex);

            portraits.Add(newPortrait);
        }

        // The grids are repositioned once, after every portrait is parented, so the layout is
        // computed over the full set.
        leftSidePortraitGrid.Reposition();
        rightSidePortraitGrid.Reposition();

        ShowItems();

        // 게임 오버연출 진행 처리
        Game gameUi = MainSystem.ui.Get<Game>();
        if (gameUi != null)
        {
            gameUi.emotionController.SetGameOver();
            
        }
    }

    void ShowItems()
    {
        for (int i = 0; i < portraits.Count; ++i)
        {
            portraits[i].PlayTween();
        }
    }

    public void OnOk()
    {
        // Coroutines tied to this popup are stopped before the level change starts.
        TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
        MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel(), null);
    }

    public void FinishTweenButton()
    {
        BackButtonScope.Use = true;
    }

    public void OnSelectEmoticonOthers(long uid, int iEmoticon)
    {
        GameResultPlayerPortrait_Type2 playerPortrait = null;

        for (int i = 0; i < portraits.Count; i++)
        {
            // The loop does not stop at a match, so if two portraits share a usn the last one gets
            // the emoticon, and an unknown id changes nothing.
            if (portraits[i].data.usn == uid)
            {
                playerPortrait = portraits[i];
            }
        }

        if (playerPortrait != null)
        {
            playerPortrait.SetEmoticonTo(uid, iEmoticon);
        }
    }
}
