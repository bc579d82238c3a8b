/*
 * Runs the expandable detailed battle report panel, building one item per player into a dark-side
 * grid and a light-side grid. When the mode has no leaders, it uses the no-leader prefabs and
 * grids instead. A coroutine refreshes every item every 0.5 s. A toggle button slides the panel in
 * and out, rotates its arrow, swaps backgrounds and, on narrower screens, moves the replay card
 * group aside. While the panel is open, a global press handler closes it on taps outside the
 * except areas, and SetTooltip keeps at most one tooltip active across all items. Init fills the
 * item list that every other method iterates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

public class IngameDetailBattleReport : MonoBehaviour
{
    [SerializeField] private UnityEngine.GameObject ItemPrefab_OwnSide;
    [SerializeField] private UnityEngine.GameObject ItemPrefab_OtherSide;
    [SerializeField] private UnityEngine.GameObject NoLearderItemPrefab_OwnSide;
    [SerializeField] private UnityEngine.GameObject NoLearderItemPrefab_OtherSide;
    /// <summary>
    /// Vertical step per pair of items, used to lift the dark-side grid above the light-side one in
    /// leader modes.
    /// </summary>
    [SerializeField] private float increaseDarkGrid = 132f;
    /// <summary>
    /// Fixed lift of the dark-side grid in no-leader modes, whatever the player count.
    /// </summary>
    [SerializeField] private float increaseNoLeaderDarkGrid =  227f;
    [SerializeField] private GameObject GridGroup;
    [SerializeField] private UIGrid DarkSideGrid;
    [SerializeField] private UIGrid LightSideGrid;

    [SerializeField] private GameObject NoLearderGridGroup;
    [SerializeField] private UIGrid NoLearderDarkSideGrid;
    [SerializeField] private UIGrid NoLearderLightSideGrid;

    [SerializeField] private UnityEngine.GameObject btnObj;
    [SerializeField] private UISprite btnSprite;
    [SerializeField] private UISprite noLearderBtnSprite;
    [SerializeField] private TweenPosition tweenButtonPos;
    [SerializeField] private TweenPosition noLearderTweenButtonPos; 
    [SerializeField] private TweenPosition[] tweenReplayCardGroup;
    [SerializeField] private UnityEngine.GameObject backgroundBig;
    [SerializeField] private UnityEngine.GameObject backgroundSmall;
    [SerializeField] private BoxCollider2D exceptArea1;
    [SerializeField] private BoxCollider2D exceptArea2;

    private bool showItem = false;
    /// <summary>
    /// Real time of the last close; OnBtnPress ignores presses within 0.5 s of it.
    /// </summary>
    private float closeBtnTime = 0f;
    private Vector3 orgButtonPos = Vector3.zero;
    /// <summary>
    /// Horizontal distance the toggle button tweens in leader modes; no-leader modes use
    /// HIDE_DIST_NOLEADER instead.
    /// </summary>
    public const float HIDE_DIST = 950f;
    public const float HIDE_DIST_NOLEADER = 980f; 
    private Vector3 tweenButtonPos_from;
    private Vector3 tweenButtonPos_to;
    private TweenPosition curTweenPos;
    List<DetailBattleReportItem> items = new List<DetailBattleReportItem>();
    private TordeVia.SWCoroutine procUpdateUI;

    private GameObject currentTooltip;

    /// <summary>
    /// Picks the button tween that matches the mode. It fixes the from point at the button's
    /// current position and the to point hideDist to the right, 950 units in leader modes.
    /// </summary>
    void Start()
    {
        curTweenPos = BattleEnumExtension.IsNoLeader(MainSystem.level.mode) ? noLearderTweenButtonPos : tweenButtonPos;
        orgButtonPos = curTweenPos.transform.localPosition;


        var hideDist = HIDE_DIST;
        if(BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
        {
            hideDist = HIDE_DIST_NOLEADER;
        }

        tweenButtonPos_from = new Vector3(orgButtonPos.x, orgButtonPos.y, orgButtonPos.z);
        tweenButtonPos_to = new Vector3(orgButtonPos.x + hideDist, orgButtonPos.y, orgButtonPos.z);

        backgroundBig.SetActive(false);
        backgroundSmall.SetActive(false);

    }

    void Destroy()
    {
        if (procUpdateUI != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, procUpdateUI);
            procUpdateUI = null;
        }
    }

    /// <summary>
    /// Clears all four grids and rebuilds one item per player. Players whose team equals mainTeam
    /// go to the dark-side grid and all others to the light-side grid.
    /// </summary>
    public void Init(TeamType mainTeam)
    {
        DarkSideGrid.RemoveAllChild();
        LightSideGrid.RemoveAllChild();

        NoLearderDarkSideGrid.RemoveAllChild();
        NoLearderLightSideGrid.RemoveAllChild();
        items.Clear();

        GameObject obj = null;

        int ownSideCount = 0;
        int othersSideCount = 0;
        for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
        {
            PlayerData data = UnitManager.PlayerDatas[i];
            if (data.team == mainTeam)
            {
                if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
                {
                    obj = ResourceManager.Instantiate(NoLearderItemPrefab_OwnSide);
                    obj.transform.parent = NoLearderDarkSideGrid.transform;
                }else
                {
                    obj = ResourceManager.Instantiate(ItemPrefab_OwnSide);
                    obj.transform.parent = DarkSideGrid.transform;
                }           
                ownSideCount++;
            }
            else
            {
                if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
                {
                    obj = ResourceManager.Instantiate(NoLearderItemPrefab_OtherSide);
                    obj.transform.parent = NoLearderLightSideGrid.transform;
                }
                else
                {
                    obj = ResourceManager.Instantiate(ItemPrefab_OtherSide);
                    obj.transform.parent = LightSideGrid.transform;
                }
                               
                othersSideCount++;
            }
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = Vector3.zero;

            DetailBattleReportItem detailItem = null;
            if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
                detailItem = obj.GetComponent<DetailBattleReportItem_TotalWar>();
            else
                detailItem = obj.GetComponent<DetailBattleReportItem>();

            // Slots are numbered by the team field itself, not by mainTeam. Dark players get 0, 1,
            // ... in order and others start at 2, so with two players per side the slots are 0, 1,
            // 2, 3.
            int slotIndex = (data.team == TeamType.Dark) ? (ownSideCount - 1) : (othersSideCount + 2 - 1);
            detailItem.InitData(slotIndex, data.usn, this);
            items.Add(detailItem);
        }
        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
        {
            GridGroup.SetActive(false);
            NoLearderGridGroup.SetActive(true);

            NoLearderDarkSideGrid.transform.localPosition = new Vector3(0, increaseNoLeaderDarkGrid, 0);
            NoLearderLightSideGrid.transform.localPosition = new Vector3(0, 0, 0);


            NoLearderDarkSideGrid.Reposition();
            NoLearderLightSideGrid.Reposition();

        }else
        {
            GridGroup.SetActive(true);
            NoLearderGridGroup.SetActive(false);

            // Raises the dark grid one step per two items using integer division: 4 items give 2 *
            // 132 = 264 with the default step, and 3 items give 132.
            DarkSideGrid.transform.localPosition = new Vector3(0, (items.Count / 2) * increaseDarkGrid, 0);
            LightSideGrid.transform.localPosition = new Vector3(0, 0, 0);


            DarkSideGrid.Reposition();
            LightSideGrid.Reposition();

            // With more than two players the toggle button moves to a fixed y of 180.
            if (UnitManager.PlayerDatas.Count > 2)
            {
                var p = btnObj.transform.localPosition;
                btnObj.transform.localPosition = new Vector3(p.x, 180, p.z);
            }
        }

        int count = UnitManager.PlayerDatas.Count;
        exceptArea1.enabled = true;
        // The second except area applies only with more than two players, the same case in which
        // the big background is shown.
        exceptArea2.enabled = count > 2;

        // Runs after both grids have been repositioned, so items are at their grid positions when
        // InitPosition is called.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].InitPosition();
        }

        // Starts the loop that calls UpdateUI on every item every 0.5 s.
        procUpdateUI = SWCoroutineManager.StartSWCoroutine(this, ProcUpdateUI());
    }

    public void UpdateData()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateUI();
        }
    }

    /// <summary>
    /// Toggles the panel. The press handler is removed first and re-added only when opening, so it
    /// is never registered twice. Because presses within 0.5 s of a close are ignored, a tap
    /// outside that closes the panel cannot immediately reopen it through the button.
    /// </summary>
    public void OnBtnPress()
    {
        if (Time.realtimeSinceStartup - closeBtnTime > 0.5f)
        {
            UICamera.onPress -= OnUICameraPress;

            UISprite sprite = BattleEnumExtension.IsNoLeader(MainSystem.level.mode) ? noLearderBtnSprite : btnSprite;

            showItem = !showItem;
            if (showItem)
            {
                UICamera.onPress += OnUICameraPress;

                // The arrow is turned 180 degrees while the panel is open and back to 0 when it
                // closes.
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 180);
                // With more than two players the big background is shown, otherwise the small one.
                backgroundBig.SetActive(UnitManager.PlayerDatas.Count > 2);
                backgroundSmall.SetActive(UnitManager.PlayerDatas.Count <= 2);
            }
            else
            {
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
                closeBtnTime = Time.realtimeSinceStartup;
                backgroundBig.SetActive(false);
                backgroundSmall.SetActive(false);
            }
            // Every toggle rebuilds each item's training and equipment data and clears any open
            // tooltip before the slide starts.
            for(int i = 0, maxI = items.Count; i < maxI; ++i)
            {
                items[i].InitTrainingData();
                items[i].InitEquipData();
            }
            SetTooltip(null);
            ShowItems(showItem);
        }
    }

    public void CloseUI()
    {
        if (showItem)
            OnBtnPress();
    }

    /// <summary>
    /// Opening tweens the button from its original position to hideDist right of it with no delay;
    /// closing plays it back after 0.1 s.
    /// </summary>
    void ShowItems(bool show)
    {
        curTweenPos.from = tweenButtonPos_from;
        curTweenPos.to = tweenButtonPos_to;
        if (show)
        {
            curTweenPos.delay = 0f;
            curTweenPos.PlayForward();
        }
        else
        {
            curTweenPos.delay = 0.1f;
            curTweenPos.PlayReverse();
        }

        // Only screens narrower than 1.7:1 move the replay card group: 4:3 is 1.33 and 16:10 is
        // 1.6, while 16:9 is 1.78. Opening plays the group in reverse, from x 0 to x 800, and
        // closing returns it to 0 after 0.1 s.
        if ((float)Screen.width / (float)Screen.height < 1.7f)
        {
            for (int i = 0; i < tweenReplayCardGroup.Length; i++)
            {
                tweenReplayCardGroup[i].from = new Vector3(800f, 0f, 0f);
                tweenReplayCardGroup[i].to = new Vector3(0f, 0f, 0f);

                if (show)
                {
                    tweenReplayCardGroup[i].delay = 0f;
                    tweenReplayCardGroup[i].duration = 0.25f;
                    tweenReplayCardGroup[i].PlayReverse();
                }
                else
                {
                    tweenReplayCardGroup[i].delay = 0.1f;
                    tweenReplayCardGroup[i].duration = 0.25f;
                    tweenReplayCardGroup[i].PlayForward();
                }
            }    
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].PlayModeSlideTween(show);
        }
    }

    /// <summary>
    /// Press handler that is active only while the panel is open. It ignores releases, presses on
    /// this object and presses inside exceptArea2. A press inside exceptArea1 only clears the
    /// current tooltip, and any other press closes the panel.
    /// </summary>
    void OnUICameraPress(GameObject _object, bool _isPressed)
    {
        if (_isPressed == false || showItem == false || _object == gameObject)
            return;

        if (exceptArea1 != null && exceptArea1.OverlapPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos)))
        {
            SetTooltip(null);
            return;
        }

        if (exceptArea2 != null && exceptArea2.enabled && exceptArea2.OverlapPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos)))
            return;

        OnBtnPress();
    }

    /// <summary>
    /// Runs until stopped; the first refresh happens immediately, then one every 0.5 s.
    /// </summary>
    private IEnumerator ProcUpdateUI()
    {
        while (true)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].UpdateUI();
            }

            yield return SWCoroutineManager.WaitSWCoroutine(this, 0.5f);
        }
    }

    public void SetSelectItem(long usn)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].PlayPortraitScaleTween(usn);
        }
    }

    public void UsingCard(int entityId, int cardId)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UsingCard(entityId, cardId);
        }
    }

    /// <summary>
    /// Returns the first item whose player's unit has the given entity id, or null when none
    /// matches.
    /// </summary>
    public DetailBattleReportItem GetItem(int entityId)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetPlayerData().unit.EntityID == entityId)
            {
                return items[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Removes the global press handler so it is not called after this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        UICamera.onPress -= OnUICameraPress;
    }

    /// <summary>
    /// Deactivates the current tooltip before activating the new one, so at most one is shown;
    /// passing null only hides the current one.
    /// </summary>
    public void SetTooltip(GameObject tooltip)
    {
        if (currentTooltip)
        {
            currentTooltip.SetActive(false);
            currentTooltip = null;
        }

        if(tooltip)
        {
            currentTooltip = tooltip;
            currentTooltip.SetActive(true);
        }
    }
}
