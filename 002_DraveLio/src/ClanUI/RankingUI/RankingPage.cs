/*
 * Shows a Unity clan ranking page with page tabs and current or previous season tabs. Fetched
 * ranking lists are cached by page type and then by season. A missing entry is fetched over HTTP,
 * sorted by rank and stored, and then drives the scroll list, the player's own clan row, an empty
 * message and a countdown to the season's end. UpdateUI must run first: it sets the page and
 * season, subscribes OnClanChange and starts the first load. After that, tab clicks, a change of
 * the user's clan or the end of the countdown clear the cache or switch the view, and each
 * restarts the single load coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI.RankingUI
{
    public class RankingPage : MonoBehaviour
    {
        #region Variable
        [SerializeField] private PageTabItem[] pageTabList;
        [SerializeField] private UIToggle[] seasonTabToggle;
        [SerializeField] private PlayerItem listPrefab;
        [SerializeField] private Transform listParent;
        [SerializeField] private UIScrollView listScroll;
        [SerializeField] private UIPanel listPanel;
        [SerializeField] private GameObject myToggle;
        [SerializeField] private PlayerItem myItem;
        [SerializeField] private GameObject emptyToggle;
        [SerializeField] private UILabel emptyLabel;
        [SerializeField] private GameObject timeToggle;
        [SerializeField] private UILabel timeLabel;
        [SerializeField] private float listSpace = 5f;
        [SerializeField] private int myHeight = 101;
        /// <summary>
        /// Outer key is page type and inner key is season. A missing inner entry means the list has
        /// not been fetched yet.
        /// </summary>
        private Dictionary<PageEnum, Dictionary<SeasonEnum, WWWResponse.ClanRankingList>> pageDataTable = new Dictionary<PageEnum, Dictionary<SeasonEnum, WWWResponse.ClanRankingList>>();
        private ScrollController<PlayerItem> listScrollCtrl = new ScrollController<PlayerItem>();
        private long clanId;
        private PageEnum pageType;
        private SeasonEnum seasonType;
        private long seasonEndTime;
        private Coroutine changeViewCoroutine;
        private Coroutine updateTimeCoroutine;
        #endregion
        #region Event
        public event Action<long> OnClanChangeEvent;
        #endregion
        #region Method
        private void Awake()
        {
            for (int i = 0;i < pageTabList.Length;i++)
            {
                pageTabList[i].OnTabClickEvent += OnTabClick;
            }

            listScrollCtrl.CreateItem += CreatePageItem;
            listScrollCtrl.UpdateItem += UpdatePageItem;
        }
        private void Update()
        {
            // The event has a subscriber only between UpdateUI and OnDisable. OnClanChange copies
            // the new ID into clanId, so it fires once per change and not every frame.
            long _clanId = MainSystem.user.ClanId;
            if (_clanId != clanId && OnClanChangeEvent != null)
            {
                OnClanChangeEvent(_clanId);
            }
        }
        public void UpdateUI()
        {
            for (int i = 0;i < pageTabList.Length;i++)
            {
                pageTabList[i].UpdateUI();
            }

            pageType = pageTabList[0].GetPageType();
            seasonType = SeasonEnum.CURRENT;

            // Removing before adding keeps one subscription when UpdateUI is called several times.
            OnClanChangeEvent -= OnClanChange;
            OnClanChangeEvent += OnClanChange;
            clanId = MainSystem.user.ClanId;

            ClearCache();
            ChangeView();
        }
        public void ClearCache()
        {
            pageDataTable.Clear();
        }
        public void SetActive(bool _isActive)
        {
            gameObject.SetActive(_isActive);
        }
        private WWWResponse.ClanRankingList GetPageData()
        {
            Dictionary<SeasonEnum, WWWResponse.ClanRankingList> typeToCache;
            // Creating the inner dictionary here means the store at the end of ChangeViewAsync can
            // index pageDataTable[pageType] without a missing-key error.
            if (pageDataTable.TryGetValue(pageType, out typeToCache) == false)
            {
                typeToCache = new Dictionary<SeasonEnum, WWWResponse.ClanRankingList>();
                pageDataTable.Add(pageType, typeToCache);
            }

            WWWResponse.ClanRankingList list;
            typeToCache.TryGetValue(seasonType, out list);

            return list;
        }
        private void ChangeView()
        {
            // Only one load runs at a time. Stopping the old coroutine means a slow earlier
            // request can no longer fill the view after the user has switched tabs.
            if (changeViewCoroutine != null)
            {
                StopCoroutine(changeViewCoroutine);
            }
            changeViewCoroutine = StartCoroutine(ChangeViewAsync());
        }
        private void ChangeView(PageEnum _pageType, SeasonEnum _seasonType)
        {
            // Clicking the tab that is already shown does nothing and triggers no reload.
            if (_pageType != pageType || _seasonType != seasonType)
            {
                pageType = _pageType;
                seasonType = _seasonType;

                ChangeView();
            }
        }
        private PlayerItem CreatePageItem()
        {
            return ResourceManager.Instantiate(listPrefab);
        }
        private void UpdatePageItem(int _index, PlayerItem _item)
        {
            WWWResponse.ClanRankingList pageData = GetPageData();

            // Reads the list for the current page and season. An index outside the list leaves the
            // item unchanged.
            if (pageData.list != null && _index >= 0 && _index < pageData.list.Length)
            {
                _item.UpdateUI(pageData.list[_index], seasonType == SeasonEnum.CURRENT);
            }
        }
        private IEnumerator ChangeViewAsync()
        {
            emptyToggle.SetActive(false);
            myToggle.SetActive(false);
            // Before the load, the timer row shows only if the last fetched season end is still in
            // the future.
            timeToggle.SetActive(seasonEndTime > TimerManager.currServerTime);

            listScrollCtrl.Clear(true);

            for (int i = 0; i < pageTabList.Length; i++)
            {
                pageTabList[i].SetActive(pageTabList[i].GetPageType() == pageType);
            }
            for (int i = 0;i < seasonTabToggle.Length;i++)
            {
                // Toggle i is on when i equals the season's integer value, so the toggle array
                // must follow the SeasonEnum order.
                seasonTabToggle[i].value = i == (int)seasonType;
            }

            WWWResponse.ClanRankingList pageData = GetPageData();
            // On a failed request the callback returns false and pageData stays null. The load
            // stops after the wait in that case.
            if (pageData == null)
            {
                WWWRequest request = WWWHelper.ClanRankingList((int)pageType, (int)seasonType, _arg0 =>
                {
                    if (WWWError.IsSuccess(_arg0))
                    {
                        pageData = _arg0;
                        return true;
                    }
                    return false;
                });

                while(request.IsDone == false)
                {
                    yield return null;
                }

                if (pageData == null)
                {
                    yield break;
                }

                if(pageData.list == null)
                {
                    // An empty array stands in for a missing list so the later Length checks work.
                    pageData.list = new WWWResponse.ClanRankingList.Player[0];
                }

                // Sorts ascending by rank, so ranks 3, 1, 2 display as 1, 2, 3.
                Array.Sort(pageData.list, (_a, _b) =>
                {
                    return _a.rank.CompareTo(_b.rank);
                });

                // Set only on a fetch. A cache hit keeps the end time from the most recent fetch.
                seasonEndTime = pageData.expire_time;
            }

            pageDataTable[pageType][seasonType] = pageData;

            // The own-clan row is hidden when the list is empty, the clan info is absent or the
            // clan ID is 0. The list panel's top anchor then gets myHeight (101 by default), and 0
            // when the row is shown.
            if (pageData.list.Length == 0 || pageData.my_info == null || pageData.my_info.ClanId == 0)
            {
                listPanel.topAnchor.absolute = myHeight;
            }
            else
            {
                myToggle.SetActive(true);
                myItem.UpdateUI(pageData.my_info, false);

                listPanel.topAnchor.absolute = 0;
            }
            listPanel.UpdateAnchors();

            if (pageData.list.Length == 0)
            {
                emptyToggle.SetActive(true);

                // Only CURRENT and PREVIOUS have messages. Any other season leaves the label text
                // unchanged.
                if (seasonType == SeasonEnum.CURRENT)
                {
                    emptyLabel.text = StringTable.Get("GUILD_RANK_MSG_SEASON_NOW_EMPTY");
                }
                else if(seasonType == SeasonEnum.PREVIOUS)
                {
                    emptyLabel.text = StringTable.Get("GUILD_RANK_MSG_SEASON_LAST_EMPTY");
                }
            }
            else
            {
                // Binds the controller to the panel and scroll view, sizes it to the list length,
                // then refreshes the rows. Each row is then filled through UpdatePageItem.
                listScrollCtrl.Initialize(listParent, listPanel, listScroll, listSpace);
                listScrollCtrl.SetDataCount(pageData.list.Length);
                listScrollCtrl.Update(null);
            }

            timeToggle.SetActive(true);

            if (updateTimeCoroutine != null)
            {
                StopCoroutine(updateTimeCoroutine);
            }
            // The old countdown is stopped first, so only one timer ever updates timeLabel.
            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync((LeftTimer)seasonEndTime));
        }
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            bool isComplete;
            do
            {
                // The text is written before the completion check, so the label shows the final
                // value once more before the loop ends.
                timeLabel.text = _timer.LeftTimeText;
                isComplete = _timer.IsComplete;
                yield return null;
            }
            while (isComplete == false);

            // When the season runs out, every cached list may be stale. The cache is cleared and
            // the current view reloaded, which starts a new countdown.
            ClearCache();
            ChangeView();
        }
        #endregion
        #region UI_Event
        public void OnTabClick(PageEnum _pageType)
        {
            ChangeView(_pageType, seasonType);
        }
        public void OnCurrentClick()
        {
            ChangeView(pageType, SeasonEnum.CURRENT);
        }
        public void OnPreviousClick()
        {
            ChangeView(pageType, SeasonEnum.PREVIOUS);
        }
        private void OnClanChange(long _clanId)
        {
            // Storing the ID stops Update from firing the event again for the same clan.
            clanId = _clanId;
            ClearCache();
            ChangeView();
        }
        public void OnCloseClick()
        {
            Clan clan = MainSystem.ui.Get<Clan>();
            if(clan != null)
            {
                // If the Clan UI is found, control goes back to it with the user's stored clan
                // page. Otherwise the click does nothing.
                clan.GetClanProc(MainSystem.user.ClanPage);
            }
        }
        #endregion
        private void OnDisable()
        {
            // After disabling, clan changes are ignored and any load and countdown stop. UpdateUI
            // must be called again to resubscribe and reload.
            OnClanChangeEvent -= OnClanChange;
            StopAllCoroutines();
        }
    }
}
