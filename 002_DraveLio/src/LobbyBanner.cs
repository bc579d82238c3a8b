/*
 * Runs the lobby banner carousel. UpdateUI pulls up to BANNER_PAGE_MAX in-progress banners from
 * MainSystem.banner and starts an image download on a pooled LobbyBannerItem for each, while a
 * timeout coroutine adds a default banner if downloads take too long. Each finished download moves
 * its item, plus a matching page icon, into the visible grids. Paging comes from drag gestures,
 * icon taps and a rolling coroutine that advances on a timer, and all of them end in OrderSelect,
 * which scrolls to the page, updates icons and labels, and restarts rolling. Clicking a banner
 * dispatches its link to a page view, an external URL behind a confirmation popup, or a scene
 * change and/or popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using DraveLio;
using UnityEngine;

public class LobbyBanner : MonoBehaviour
{
    [SerializeField] UIWidget widget;
    [SerializeField] UIScrollView scrollview;

    private float oriOffset = 0;
    private float curOffset = 0;
    /// <summary>
    /// Scroll x at drag start, compared with the x at drag end to pick a direction; reset to 0
    /// after each drag-driven page change.
    /// </summary>
    private float startOffset;
    /// <summary>
    /// True means step back to the previous page, false means advance.
    /// </summary>
    private bool isLeft;
    /// <summary>
    /// Current page index, shared by drag handling, icon selection and the rolling coroutine.
    /// </summary>
    private int select = 0;

    /// <summary>
    /// Seconds UpdateUI waits before TimerCoroutine gives up and adds the default banner.
    /// </summary>
    [SerializeField] float BannerImageDownlodTime = 15f;

    [SerializeField] LobbyBannerItem bannerPrefab;
    [SerializeField] UIGrid bannerItemGrid;
    [SerializeField] Transform disableItemRoot;
    [SerializeField] GameObject LoadingImageToggle;
    /// <summary>
    /// Pages whose images have loaded, in page order; a page's index here is also its item and icon
    /// name.
    /// </summary>
    List<LobbyBannerItem> enableBannerItems = new List<LobbyBannerItem>();
    /// <summary>
    /// Pooled spare items parked under disableItemRoot, reused by GetBannerItem before a new
    /// instance is made.
    /// </summary>
    List<LobbyBannerItem> disableBannerItems = new List<LobbyBannerItem>();

    [SerializeField] LobbyBannerIcon bannerIconPrefab;
    [SerializeField] UIGrid bannerIconGrid;
    /// <summary>
    /// Page icons kept parallel to the items, so icon i selects page i.
    /// </summary>
    List<LobbyBannerIcon> enableBannerIcons = new List<LobbyBannerIcon>();
    List<LobbyBannerIcon> disableBannerIcons = new List<LobbyBannerIcon>();

    /// <summary>
    /// Stored handles let each restart stop the previous run of the same coroutine first.
    /// </summary>
    SWCoroutine bannerRollingEnumerator = null;
    SWCoroutine timerEnumerator = null;
    SWCoroutine routine = null;
    float currentTime = 0;
    /// <summary>
    /// Downloads still outstanding from the last UpdateUI; each complete or fail callback
    /// decrements it, and reaching zero ends the loading phase.
    /// </summary>
    int pendingCount = 0;

    /// <summary>
    /// Touch positions at drag start and end, used for direction only when the current page is the
    /// first or last.
    /// </summary>
    Vector3 dragStartPix = Vector3.zero;
    Vector3 dragFinishedPix = Vector3.zero;

    /// <summary>
    /// Banner-data checksum recorded at the last UpdateUI.
    /// </summary>
    string checksum = string.Empty;

    public void Start()
    {
        scrollview.onDragStarted = OnDragStart;
        scrollview.onDragFinished = OnDragFinished;
        // The loading image stays visible until the first page or the default banner is shown.
        LoadingImageToggle.SetActive(true);
    }

    public void SetActive(bool _isActive)
    {
        // Hides only by alpha, so the GameObject and its coroutines stay active.
        widget.alpha = _isActive ? 1 : 0;
    }

    /// <summary>
    /// Moves every visible item and icon into the pools under disableItemRoot and empties both
    /// visible lists; the objects are reparented, not deactivated.
    /// </summary>
    public void DisableBanner()
    {
        for (var i = 0; i < enableBannerItems.Count; i++)
        {
            var item = enableBannerItems[i];
            disableBannerItems.Add(item);
            item.transform.parent = disableItemRoot;
            item.transform.localPosition = Vector3.zero;
        }
        enableBannerItems.Clear();

        for (var i = 0; i < enableBannerIcons.Count; i++)
        {
            var item = enableBannerIcons[i];
            disableBannerIcons.Add(item);
            item.transform.parent = disableItemRoot;
            item.transform.localPosition = Vector3.zero;
        }
        enableBannerIcons.Clear();
    }

    public void OnDragStart()
    {
        // Auto-rolling is paused for the drag so it cannot move the page while the user is
        // dragging.
        startOffset = scrollview.transform.localPosition.x;
        dragStartPix = TouchHelper.GetPosition();
        if (bannerRollingEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
        }
    }

    /// <summary>
    /// On an interior page, the scroll offset gives the direction: content that moved left or did
    /// not move (startOffset &gt;= curOffset) advances, otherwise the page goes back. On the first
    /// or last page the view may not move, so the swipe direction is used instead: a rightward
    /// swipe goes back. For example, with 3 pages on page 0, a right swipe sets isLeft, select
    /// becomes -1 and wraps to 2.
    /// </summary>
    public void OnDragFinished()
    {
        curOffset = scrollview.transform.localPosition.x;
        if (select > 0 && select < enableBannerIcons.Count)
        {
            if (startOffset >= curOffset)
            {
                isLeft = false;
            }
            else
            {
                isLeft = true;
            }
        }
        else
        {
            // At the first or last page, the direction comes from the normalized touch delta.
            dragFinishedPix = TouchHelper.GetPosition();
            isLeft = Vector3.Normalize(dragFinishedPix - dragStartPix).x > 0;
        }

        // With no icons there is no page to move to, so only the index is reset.
        if (enableBannerIcons.Count <= 0)
        {
            select = 0;
        }
        else if (isLeft)
        {
            select--;
            // Wraps backward, so from page 0 of 3 the previous page is 2.
            if (select < 0) select = enableBannerIcons.Count - 1;
            startOffset = 0;
            OrderSelect(select);
        }
        else
        {
            // Wraps forward, so from the last of 3 pages (select 2) the next is (2 + 1) % 3 = 0.
            // Only reached while at least one icon is enabled.
            select = (select + 1) % enableBannerIcons.Count;
            startOffset = 0;
            OrderSelect(select);
        }

        // Rolling is restarted in every branch, including when no icons exist and OrderSelect was
        // not called.
        if (bannerRollingEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
        }
        bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
    }

    /// <summary>
    /// Clamps the index into the item range, so -1 becomes 0 and 5 with 3 items becomes 2, then
    /// scrolls to that page and updates icons and labels.
    /// </summary>
    public void OrderSelect(int _select)
    {
        if (_select <= 0)
        {
            _select = 0;
        }
        if (_select >= enableBannerItems.Count)
        {
            _select = enableBannerItems.Count - 1;
        }

        var item = enableBannerItems[_select];
        if (item == null) return;

        // Centers the scroll view on the item's pivot.
        MathUtil.ScrollPosition_wide(scrollview, item.pivot.transform.position);
        Select(_select);

        // Restarting rolling here gives each selection, manual or automatic, a full interval
        // before the next advance.
        if (bannerRollingEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
        }
        bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
    }

    /// <summary>
    /// Clamps against the icon count, then lights only the icon at select and copies the selected
    /// item's title and description into the shared labels.
    /// </summary>
    void Select(int _select)
    {
        select = Mathf.Clamp(_select, 0, enableBannerIcons.Count - 1);
        for (var i = 0; i < enableBannerIcons.Count; i++)
        {
            enableBannerIcons[i].On = (i == select);
        }

        if (routine != null)
        {
            // Resets the elapsed time whenever a page is selected while routine is set.
            currentTime = 0;
        }

        var item = enableBannerItems[_select];
        if (item != null)
        {
            titleLabel.text = item.Title;
            descLabel.text = item.Desc;
        }
    }

    /// <summary>
    /// Records the checksum, cancels the previous timeout and pools all pages. With no banner data
    /// it shows the default banner at once. Otherwise it sorts the data and starts downloads for
    /// in-progress banners up to BANNER_PAGE_MAX; pages then appear only as downloads finish. For
    /// example, with 5 banners, a max of 3 and 4 in Progression, the first 3 in sorted order
    /// download and pendingCount becomes 3.
    /// </summary>
    public void UpdateUI()
    {
        checksum = MainSystem.banner.Checksum;

        if (timerEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, timerEnumerator);
        }

        LoadingImageToggle.SetActive(true);
        DisableBanner();

        if (MainSystem.banner.BannerListCount <= 0)
        {
            LoadingImageToggle.SetActive(false);
            AddDefaultBannerItem();
            select = 0;
            OrderSelect(select);
        }
        else
        {
            int openCount = 0;
            MainSystem.banner.BannerListSort();
            for (var i = 0; i < MainSystem.banner.BannerListCount; i++)
            {
                // The cap is checked before each fetch, so openCount never exceeds
                // BANNER_PAGE_MAX.
                if (GameBridge.Setting.BANNER_PAGE_MAX <= openCount)
                    break;

                var item = MainSystem.banner.GetBannerData(i);
                if (item.State == BannerState.Progression)
                {
                    // A pulled item stays out of enableBannerItems until its image loads, and only
                    // pooled spares are tracked in disableBannerItems. A fresh instance is never
                    // added there, so pendingCount, not the disable count, tracks pending downloads.
                    GetBannerItem().SetData(item);
                    openCount++;
                }
            }
            // Stays 0 when no banner is in Progression; in that case only the timer later adds the
            // default page.
            pendingCount = openCount;
            timerEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, TimerCoroutine(BannerImageDownlodTime));
        }
    }

    /// <summary>
    /// After the timeout, hides the loading image, appends the default page alongside any pages
    /// that did load, and selects page 0.
    /// </summary>
    IEnumerator TimerCoroutine(float _timer)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(gameObject, _timer);
        LoadingImageToggle.SetActive(false);
        AddDefaultBannerItem();
        select = 0;
        OrderSelect(select);
    }

    /// <summary>
    /// Loops forever, waiting BANNER_ROLLING_TIMER seconds and then advancing one page with
    /// wraparound. It idles a frame at a time while no page exists. Each advance goes through
    /// OrderSelect, which stops this run and starts a fresh one.
    /// </summary>
    IEnumerator BannerRollingCorutine()
    {
        float _timer = GameBridge.Setting.BANNER_ROLLING_TIMER;
        while (true)
        {
            if (enableBannerItems.Count > 0)
            {
                yield return SWCoroutineManager.WaitSWCoroutine(gameObject, _timer);
                // The count is checked again after the wait because the pages may have been pooled
                // meanwhile.
                if (enableBannerItems.Count > 0)
                {
                    // Wraps forward, so with 3 pages, page 2 advances to 0.
                    select = (select + 1) % enableBannerItems.Count;
                    OrderSelect(select);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Moves a downloaded item into the visible grid and pairs it with an icon. When the last
    /// pending download finishes, it cancels the timeout, reselects the current page and restarts
    /// rolling.
    /// </summary>
    void OnLoadingComplete(LobbyBannerItem item)
    {
        // Taken before the Add, so the new page's index equals its list position; the first loaded
        // page gets 0.
        int index = enableBannerItems.Count;
        disableBannerItems.Remove(item);
        pendingCount--;

        item.transform.parent = bannerItemGrid.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.name = index.ToString();
        enableBannerItems.Add(item);

        var icon = GetBannerIcon();
        // Tapping this icon calls OrderSelect with this page's index.
        icon.UpdateUI(index, OrderSelect);
        icon.gameObject.SetActive(true);
        icon.transform.parent = bannerIconGrid.transform;
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localScale = Vector3.one;
        icon.name = index.ToString();
        enableBannerIcons.Add(icon);

        // Both grids are repositioned so the new item and icon take their slots.
        bannerItemGrid.Reposition();
        bannerIconGrid.Reposition();

        LoadingImageToggle.SetActive(false);
        // Once no download is pending, the timer is cancelled, the current page is shown, and rolling
        // is restarted.
        if (pendingCount <= 0)
        {
            if (timerEnumerator != null)
            {
                SWCoroutineManager.StopSWCoroutine(gameObject, timerEnumerator);
            }
            OrderSelect(select);
            if (bannerRollingEnumerator != null)
            {
                SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
            }
            bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
        }
    }

    /// <summary>
    /// Drops a failed item from the pending count and passes it to Destroy. When the last pending
    /// download resolves, it cancels the timeout, adds the default page only if nothing loaded, and
    /// selects page 0.
    /// </summary>
    void OnLoadingFail(LobbyBannerItem item)
    {
        disableBannerItems.Remove(item);
        pendingCount--;
        Destroy(item);

        if (pendingCount <= 0)
        {
            if (timerEnumerator != null)
            {
                SWCoroutineManager.StopSWCoroutine(gameObject, timerEnumerator);
            }
            LoadingImageToggle.SetActive(false);
            if (enableBannerItems.Count <= 0)
            {
                AddDefaultBannerItem();
            }
            select = 0;
            OrderSelect(select);
        }
    }

    /// <summary>
    /// Stops Unity coroutines and every SWCoroutine on this GameObject, so no timer or rolling step
    /// runs against a destroyed banner.
    /// </summary>
    protected void OnDestroy()
    {
        StopAllCoroutines();
        if (timerEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, timerEnumerator);
        }

        if (bannerRollingEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
        }
        SWCoroutineManager.StopAllSWCoroutines(gameObject);
    }

    /// <summary>
    /// Appends the default banner page. The item may come from the pool, but the icon is always a
    /// fresh instance with index 0.
    /// </summary>
    void AddDefaultBannerItem()
    {
        var item = GetBannerItem();
        item.transform.SetParent(bannerItemGrid.transform);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        item.gameObject.SetActive(true);
        enableBannerItems.Add(item);
        item.SetDefaultData();

        var icon = bannerIconPrefab.Instantiate<LobbyBannerIcon>(bannerIconGrid.transform);
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localScale = Vector3.one;
        icon.UpdateUI(0, OrderSelect);
        icon.gameObject.SetActive(true);
        enableBannerIcons.Add(icon);
    }

    /// <summary>
    /// Uses the oldest pooled item when one exists. Otherwise it creates one under disableItemRoot
    /// and wires the download callbacks; pooled items keep the callbacks set when they were
    /// created.
    /// </summary>
    public LobbyBannerItem GetBannerItem()
    {
        LobbyBannerItem item = null;
        if (disableBannerItems.Count <= 0)
        {
            item = bannerPrefab.Instantiate<LobbyBannerItem>();
            item.transform.SetParent(disableItemRoot.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.LoadingComplete = OnLoadingComplete;
            item.LoadingFail = OnLoadingFail;
            item.gameObject.SetActive(true);
            return item;
        }

        item = disableBannerItems[0];
        disableBannerItems.Remove(item);
        return item;
    }

    public LobbyBannerIcon GetBannerIcon()
    {
        LobbyBannerIcon item = null;
        if (disableBannerIcons.Count <= 0)
        {
            // New icons get no callback here; OnLoadingComplete sets it through UpdateUI.
            item = bannerIconPrefab.Instantiate<LobbyBannerIcon>(disableItemRoot);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            return item;
        }

        item = disableBannerIcons[0];
        disableBannerIcons.Remove(item);
        return item;
    }

    /// <summary>
    /// Recenters the current page, which restarts rolling, then runs the link action through
    /// MainSystem's coroutine runner instead of this object.
    /// </summary>
    public void OnClickBannerItem(LobbyBannerItem item)
    {
        OrderSelect(select);
        MainSystem.RunSystemCoroutine(LinkedActionProc(item));
    }

    /// <summary>
    /// Returns false and shows a toast once server time reaches END_TIME; default banners always
    /// pass. For example, with END_TIME 1000 and server time 1000, the check fails.
    /// </summary>
    bool CheckTimeInvalid(LobbyBannerItem item)
    {
        if (TimerManager.currServerTime >= item.END_TIME && !item.IsDefault)
        {
            MainSystem.ui.main.Popup.CreateToast("BANNER_FAIL_MSG");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Passes when no scene is given or it is already the current scene, and fails for a scene name
    /// SceneEnum does not know. Otherwise the scene's IsPossible decides for the tab, or the check
    /// passes when IsPossible is unset.
    /// </summary>
    bool CheckSceneInvalid(string _sceneName, string _sceneTab)
    {
        if(_sceneName != string.Empty && !MainSystem.GetCurScene().Equals(_sceneName)) {
            var nextSceneEnum = SceneEnum.GetEnum(_sceneName);
            if (nextSceneEnum == null) return false;
            if (nextSceneEnum.IsPossible != null)
            {
                return nextSceneEnum.IsPossible(_sceneTab);
            }
            return true;
        }

        return true;
    }

    /// <summary>
    /// Passes when no popup is given and fails for an unknown popup name. Otherwise the popup's
    /// IsPossible decides, or the check passes when IsPossible is unset.
    /// </summary>
    bool CheckPopupInvalid(string _popup, string _sceneTab)
    {
        if (_popup != string.Empty)
        {
            var nextPopupEnum = PopupItem.GetEnum(_popup);
            if (nextPopupEnum == null) return false;
            if (nextPopupEnum.IsPossible != null)
            {
                return nextPopupEnum.IsPossible(_sceneTab);
            }
            return true;
        }

        return true;
    }

    /// <summary>
    /// Builds a link from banner parameter data; the URL is always empty on this path.
    /// </summary>
    IEnumerator LinkedActionProc(BannerParametersData parameters)
    {
        string sceneName = parameters.SCENE;
        string sceneTab = parameters.SCENE_TAB;
        string popup = parameters.POPUP;
        string popupTab = parameters.POPUP_TAB;
        int linkId = parameters.LINK_ID;
        string url = string.Empty;

        return LinkedActionProc(sceneName, sceneTab, popup, popupTab, linkId, url);
    }

    IEnumerator LinkedActionProc(LobbyBannerItem item)
    {
        // An expired banner yields null instead of a coroutine, so no link action runs.
        if (!CheckTimeInvalid(item)) return null;

        string sceneName = item.SceneName;
        string sceneTab = item.SceneTab;
        string popup = item.Popup;
        string popupTab = item.PopupTab;
        int linkId = item.LinkId;
        string url = item.URL;

        return LinkedActionProc(sceneName, sceneTab, popup, popupTab, linkId, url);
    }

    /// <summary>
    /// Dispatches by link id. PAGE parses the URL text as a page number and ignores non-numeric
    /// text. URL asks for confirmation before opening. Any other id loads the scene if it differs
    /// and is allowed, then opens the popup; a failed check ends the action there.
    /// </summary>
    IEnumerator LinkedActionProc(string _sceneName, string _sceneTab, string _popup, string _popupTab, int _linkId, string _url)
    {
        switch (_linkId)
        {
            case (int)LINK_ID.PAGE:
                int pageNum = 0;
                // For example, a URL of "12" shows page 12.
                if(int.TryParse(_url, out pageNum))
                {
                    UIView.Show(pageNum, (_result) => { });
                }
                break;
            case (int)LINK_ID.URL:
                // Rolling is paused while the confirmation popup is open.
                if (bannerRollingEnumerator != null)
                {
                    SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
                }
                // All three popup outcomes restart rolling; only the first one also opens the URL.
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "BANNER_LINK_MSG", true, 
                    ()=>{
                        if (bannerRollingEnumerator != null)
                        {
                            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
                        }
                        bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
                        Application.OpenURL(_url);
                    },
                    () =>
                    {
                        if (bannerRollingEnumerator != null)
                        {
                            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
                        }
                        bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
                    },
                    () =>
                    {
                        if (bannerRollingEnumerator != null)
                        {
                            SWCoroutineManager.StopSWCoroutine(gameObject, bannerRollingEnumerator);
                        }
                        bannerRollingEnumerator = SWCoroutineManager.StartSWCoroutine(gameObject, BannerRollingCorutine());
                    });
                break;
            default:
                if (_sceneName != string.Empty && !MainSystem.GetCurScene().Equals(_sceneName))
                {
                    if (!CheckSceneInvalid(_sceneName, _sceneTab)) yield break;
                    yield return MainSystem.RunSystemCoroutine(LoadNextSceneAync(_sceneName, _sceneTab));
                }
                if (_popup != string.Empty)
                {
                    if (!CheckPopupInvalid(_popup, _popupTab)) yield break;
                    yield return MainSystem.RunSystemCoroutine(OpenPopupAync(_popup, _popupTab));
                }
                break;
        }

        yield return null;
    }
    
    /// <summary>
    /// Locks camera events while opening, and keeps the popup root hidden until its async open
    /// finishes.
    /// </summary>
    IEnumerator OpenPopupAync(string name, string tab)
    {
        using (DisableCameraEventScope.Lock())
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup(name);
            popup.HidePopupRoot(true);
            yield return MainSystem.RunSystemCoroutine(popup.OpenPopupAsync(tab));
            popup.HidePopupRoot(false);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Locks camera events and the back button through the fade and scene load, then re-enables the
    /// back button once its scope is disposed.
    /// </summary>
    IEnumerator LoadNextSceneAync(string scene, string tab)
    {
        using (DisableCameraEventScope.Lock())
        {
            using (BackButtonScope.Lock())
            {
                yield return Loading.FadeInTransition(0, 0.5f);
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(scene, tab));
            }
            BackButtonScope.Use = true;
        }
    }

    /// <summary>
    /// Shared by all pages; Select fills them from the current item.
    /// </summary>
    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel descLabel;
}
