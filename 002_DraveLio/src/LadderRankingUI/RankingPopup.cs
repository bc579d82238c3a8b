/*
 * Shows the ladder ranking popup: the player's own tier, points and rank, a scrollable ranking
 * list, the season timer, the play-count progress and the ranking reward. It can show the 1v1
 * board or, when ranked team play is on, the 2v2 board. Show checks the season window and then
 * calls UpdateUI, which wires the list and region dropdown, starts the timer and calls
 * LoadRanking. LoadRanking restarts LoadCurrentRankingAsync, which requests a list through
 * LoadRankingAsync only when pageDataTable has no entry for the active page key, region and
 * season. It then refreshes the labels, reward and list from that cache, and tab, region and board
 * clicks reload the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace LadderRankingUI
{
	public class RankingPopup : BasePopup
    {
        /// <summary>
        /// Values are the page keys sent to the server for the 1v1 board; the tab index is derived
        /// as (value - 100) / 10, so ENTIRE, DARK and LIGHT map to tabs 0, 1 and 2.
        /// </summary>
        public enum PageEnum
        {
			ENTIRE  = 100,
            DARK    = 110,
            LIGHT   = 120,
        }

        public enum RegionEnum
        {
            GLOBAL  = 0,
            LOCAL   = 1,
        }

		public enum SeasonEnum
		{
			PREVIOUS	= 0,
			CURRENT		= 1,
		}

        [SerializeField] UILabel infoTimeLabel;
        [SerializeField] UILabel[] infoTierLabel;
        [SerializeField] UISprite[] infoTierSprite;
        [SerializeField] UILabel infoPointLabel;
        [SerializeField] UILabel infoRankingLabel;
        [SerializeField] UILabel infoTooltipLabel;
        [SerializeField] UISprite infoCountrySprite;
        [SerializeField] UILabel infoCountryNameLabel;

        [SerializeField] UIToggle listToggle;
        [SerializeField] PlayerItem listPrefab;
        [SerializeField] UIPanel listPanel;
        [SerializeField] UIPanel scrollOverPanel;
        [SerializeField] UIScrollView listScroll;
        [SerializeField] UIWrapContent listGrid;
        /// <summary>
        /// Number of pooled PlayerItem rows created in Awake; for longer lists UIWrapContent
        /// recycles these rows while scrolling.
        /// </summary>
        [SerializeField] int listCount;
        [SerializeField] GameObject[] tabToggle;
        [SerializeField] DropdownItem tabDropdown;

        [SerializeField] UILabel playCountLabel;
        [SerializeField] UISprite playCountProgress;

        [SerializeField] UISprite[] rewardIcons;
        [SerializeField] UILabel[] rewardAmounts;

        PageEnum pageType = PageEnum.ENTIRE;
        RegionEnum regionType;
        PlayerItem[] itemList;
        /// <summary>
        /// Country shown in the info panel; set from my_info.country_emblem after each
        /// current-season load and from the country option popup.
        /// </summary>
        int countryId;

        /// <summary>
        /// Handles of the running coroutines, kept so a new request can stop the one still running
        /// before it starts again.
        /// </summary>
        Coroutine loadCurrentRankingCoroutine = null;
        Coroutine loadPrevRankingCoroutine = null;
        Coroutine updateTimeCoroutine = null;

        // Board state. When twoVsTwo is set the popup reuses the same layout
        // but shifts every page key by 2 into the 2-vs-2 range.
        bool twoVsTwo;
        GameObject[] boardOn;      // highlight backings of the 1v1 / 2v2 selector

        // page-type offset that switches every page key to its 2v2 twin
        int BoardOffset
        {
            get
            {
                return twoVsTwo ? 2 : 0;
            }
        }

        // data key of the page currently shown on the active board
        PageEnum DataKey
        {
            get
            {
                // Example: DARK (110) on the 2v2 board gives key 112, while on the 1v1 board it
                // stays 110; ENTIRE becomes 102 on 2v2.
                return (PageEnum)((int)pageType + BoardOffset);
            }
        }

        // data key of the combined TOTAL page of the active board
        PageEnum EntireKey
        {
            get
            {
                return (PageEnum)((int)PageEnum.ENTIRE + BoardOffset);
            }
        }

        // peeks a cached board ranking list (network refresh stays in LoadRankingAsync)
        WWWResponse.LadderRankingList Peek(PageEnum _page, RegionEnum _region, SeasonEnum _season)
        {
            Dictionary<RegionEnum, Dictionary<SeasonEnum, WWWResponse.LadderRankingList>> region;
            Dictionary<SeasonEnum, WWWResponse.LadderRankingList> season;
            WWWResponse.LadderRankingList data;
            // Unlike GetCurrentList this never adds empty nested dictionaries, and it returns null
            // as soon as any of the three levels is missing.
            return pageDataTable.TryGetValue(_page, out region)
                && region.TryGetValue(_region, out season)
                && season.TryGetValue(_season, out data) ? data : null;
        }

        // play count of the active board that the ranking reward requires
        int BoardPlayCount
        {
            get
            {
                // On 2v2 the count is the sum of TeamPlay.LadderGames for 1 and 2; on 1v1 it is
                // the user's dark plus light games.
                return twoVsTwo
                   ? TeamPlay.LadderGames(1) + TeamPlay.LadderGames(2)
                   : MainSystem.user.DarkPlayCount + MainSystem.user.LightPlayCount;
            }
        }

        // <summary>Adds a 1v1 / 2v2 board selector. Reuses the existing OuterTab/All
        // pill cloned twice; not built when ranked team play is off.</summary>
        void BuildBoardSwitch()
        {
            // Built at most once per popup: a later UpdateUI call returns here because boardOn is
            // already set.
            if (boardOn != null || !TeamPlay.RankedOn) return;

            Transform proto = transform.Find("OuterTab/All");
            if (proto == null) return;

            GameObject anchor = new GameObject("BoardTab");
            anchor.layer = gameObject.layer;
            anchor.transform.SetParent(transform, false);
            anchor.transform.localPosition = new Vector3(0, 392, 0);

            boardOn = new GameObject[2];
            string[] boards = new string[] {
                TeamPlay.Text("TEAMPLAY_BOARD_1V1", "1 VS 1"),
                TeamPlay.Text("TEAMPLAY_BOARD_2V2", "2 VS 2")
            };

            for (int i = 0; i < 2; i++)
            {
                // Each pill is a clone of the All tab, scaled down and placed at x -86 for 1v1 and
                // x 86 for 2v2 under the new anchor.
                GameObject tab = Instantiate(proto.gameObject, anchor.transform);
                tab.name = (i == 0) ? "1vs1" : "2vs2";
                tab.transform.localScale = Vector3.one * 0.85f;
                tab.transform.localPosition = new Vector3((i == 0) ? -86 : 86, 0, 0);
                TeamPlayUi.StripLocalize(tab);
                TeamPlayUi.SetText(tab, boards[i]);

                // Copied into a local inside the loop so each click lambda keeps its own board;
                // capturing i instead would see its final value in every lambda.
                bool board = i == 1;
                TeamPlayUi.SetClick(tab, () => { OnBoardClick(board); });

                Transform on = tab.transform.Find("On");
                // A pill without an On child leaves a null slot, which ShowBoardSwitch skips.
                boardOn[i] = on != null ? on.gameObject : null;
            }
            ShowBoardSwitch();
        }

        // <summary>Highlights the pill of the active board only (1v1 = index 0, 2v2 = index 1).</summary>
        void ShowBoardSwitch()
        {
            if (boardOn == null) return;
            for (int i = 0; i < boardOn.Length; i++)
            {
                // Index 1 is lit only when twoVsTwo is true, and index 0 only when it is false.
                if (boardOn[i] != null)
                    boardOn[i].SetActive((i == 1) == twoVsTwo);
            }
        }

        // <summary>Switches the visible board (1v1 / 2v2), reusing the Global/All/Faction tabs.</summary>
        void OnBoardClick(bool _twoVsTwo)
        {
            // Clicking the board already shown does nothing, so the labels and loaded data stay as
            // they are.
            if (twoVsTwo == _twoVsTwo) return;

            twoVsTwo = _twoVsTwo;
            ShowBoardSwitch();

            // the reward is re-applied once the board's ranking has loaded
            for (int i = 0; i < rewardAmounts.Length; i++)
                rewardAmounts[i].text = "-";

            infoRankingLabel.text = "-";
            // pageType is kept, so the same tab reloads under the other board's key range; the
            // play-count bar then switches to the new board's games.
            LoadRanking();
            UpdateFactionPlayCountUI();
        }

        void Awake()
        {
            // Clears the labels before any data arrives.
            InitializeUI();

            // Rows start inactive; UpdateListUI activates only as many as there are players, so
            // with 10 rows and 4 players rows 0 to 3 are shown.
            itemList = new PlayerItem[listCount];
            for (int i = 0; i < itemList.Length; ++i)
            {
                var item = listPrefab.Instantiate();
                item.name = string.Format("Item_{0:00}", i);
                item.transform.parent = listGrid.transform;
                item.transform.localScale = Vector3.one;
                item.gameObject.SetActive(false);
                itemList[i] = item;
            }
        }

        void InitializeUI()
        {
            for (int i = 0; i < infoTierLabel.Length; ++i)
                infoTierLabel[i].text = string.Empty;

            for (int i = 0; i < infoTierSprite.Length; ++i)
                infoTierSprite[i].spriteName = string.Empty;

            infoPointLabel.text = string.Empty;
            infoRankingLabel.text = "-";
            infoTimeLabel.text = string.Empty;

            NGUITools.SetActiveSelf(infoCountrySprite.gameObject, false);
            NGUITools.SetActiveSelf(infoCountryNameLabel.gameObject, false);

            // The tooltip shows the same RANKING_REQUIRE_GAME threshold that the reward and
            // play-count bar are checked against.
            infoTooltipLabel.text = string.Format(StringTable.Get("TIER_GUIDE_10"), GameBridge.Setting.RANKING_REQUIRE_GAME);

            for (int i = 0; i < rewardAmounts.Length; ++i)
                rewardAmounts[i].text = "-";

            // Default reward icons, which need at least two entries in rewardIcons;
            // UpdateRankingRewardUI replaces them once reward data is found.
            rewardIcons[0].spriteName = "Price_Type_1";
            rewardIcons[1].spriteName = "Price_Type_4";
        }

        WWWResponse.LadderRankingList GetCurrentList(SeasonEnum _seasonType)
        {
            Dictionary<RegionEnum, Dictionary<SeasonEnum, WWWResponse.LadderRankingList>> region;
            // Missing region and season dictionaries are created here, so after any call the slot
            // for DataKey and regionType exists. LoadRankingAsync relies on this when it stores a
            // reply through the indexers. Returns null until that season has been cached.
            if (pageDataTable.TryGetValue(DataKey, out region) == false)
                pageDataTable.Add(DataKey, region = new Dictionary<RegionEnum, Dictionary<SeasonEnum, WWWResponse.LadderRankingList>>());

            Dictionary<SeasonEnum, WWWResponse.LadderRankingList> season;
            if (region.TryGetValue(regionType, out season) == false)
                region.Add(regionType, season = new Dictionary<SeasonEnum, WWWResponse.LadderRankingList>());

            WWWResponse.LadderRankingList data;
            season.TryGetValue(_seasonType, out data);
            return data;
        }

        public void UpdateUI()
        {
            // The list panel is drawn one depth above the nearest UIPanel found from this object
            // upward, and the scroll overlay one above that.
            listPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
            scrollOverPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 2;

            // The wrap content calls UpdatePlayerUI for each row it positions, passing the pooled
            // index and the negative real index.
            listGrid.onInitializeItem += UpdatePlayerUI;
            tabDropdown.OnOptionSelectedEvent += (item) =>
            {
                int value = (item as RegionItem).Value;
                // An option value other than 0 or 1 keeps the current region but still reloads.
                switch (value)
                {
                    case 0: regionType = RegionEnum.GLOBAL; break;
                    case 1: regionType = RegionEnum.LOCAL; break;
                }
                LoadRanking();
            };

            if (updateTimeCoroutine != null)
                StopCoroutine(updateTimeCoroutine);
            // Any earlier timer coroutine is stopped so only one updates the time label; the popup
            // closes when the season timer completes.
            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(MainSystem.user.LadderResetTime));

            // 1v1 / 2v2 board selector; not built when ranked team play is off
            BuildBoardSwitch();

            LoadRanking();
            UpdateFactionPlayCountUI();
        }

        void UpdateMyRankingLabel()
        {
            // Tier and points follow the active board. On a faction page the index is (pageType -
            // 100) / 10, so DARK gives 1 and LIGHT 2. On ENTIRE the 2v2 board takes the higher
            // tier of the two and the sum of their points, while the 1v1 board uses the user's
            // high tier and total points.
            int tier = 0;
            int ptRank = 0;
            if (twoVsTwo)
            {
                if (pageType != PageEnum.ENTIRE)
                {
                    int f = ((int)pageType - (int)PageEnum.ENTIRE) / 10;
                    tier = TeamPlay.LadderTier(f);
                    ptRank = TeamPlay.LadderPoints(f);
                }
                else
                {
                    tier = Mathf.Max(TeamPlay.LadderTier(1), TeamPlay.LadderTier(2));
                    ptRank = TeamPlay.LadderPoints(1) + TeamPlay.LadderPoints(2);
                }
            }
            else
            {
                if (pageType != PageEnum.ENTIRE)
                {
                    int f = ((int)pageType - (int)PageEnum.ENTIRE) / 10;
                    tier = MainSystem.user.GetTier(f);
                    ptRank = MainSystem.user.GetRankingPoint(f);
                }
                else
                {
                    tier = MainSystem.user.CurrentHighTier;
                    ptRank = MainSystem.user.TotalRankingPoint;
                }
            }

            // Tier holds two parts: tier / 100 selects the tier text and sprites and tier % 100
            // the grade sprite, so 305 gives 3 and 5.
            infoTierLabel[0].text = StringTable.GetTier(tier / 100);
            infoTierLabel[1].text = StringTable.GetTierName(tier / 100);
            infoTierSprite[0].spriteName = StringTable.GetTierSprite(tier / 100);
            infoTierSprite[1].spriteName = StringTable.GetTierGradeSprite((tier / 100), tier % 100);
            infoPointLabel.text = ptRank.ToString();

            // rank follows the active board's cached list
            WWWResponse.LadderRankingList list = GetCurrentList(SeasonEnum.CURRENT);
            // No cached list, or a rank of 0 or less, shows a dash.
            infoRankingLabel.text = (list != null) && (list.my_info.rank > 0)
               ? list.my_info.rank.ToString() : "-";
        }

        void UpdateListUI()
        {
            WWWResponse.LadderRankingList list = GetCurrentList(SeasonEnum.CURRENT);
            // With no cached list or an empty one, the list toggle turns off and the rows are left
            // as they were.
            bool toggle = (list != null) && (list.list.Length > 0);

            listToggle.value = toggle;
            if (toggle)
            {
                WWWResponse.LadderRankingList.Player[] players = list.list;

                for (int i = 0; i < itemList.Length; ++i)
                    itemList[i].gameObject.SetActive(i < players.Length);

                // The wrap content counts rows with negative indices: 50 players give minIndex
                // -49, and UpdatePlayerUI turns real index -k back into player k.
                listGrid.minIndex = -(players.Length - 1);
                listGrid.SortAlphabetically();

                // When all players fit in the pool, no wrapping is needed, so the scroll is
                // clamped to the panel and the clip-move handler removed; otherwise each clip move
                // re-wraps the rows.
                if (players.Length < itemList.Length)
                {
                    listScroll.restrictWithinPanel = true;
                    listPanel.onClipMove = null;
                }
                else
                {
                    listPanel.onClipMove = OnClipMove;
                }
                listScroll.ResetPosition();
            }
        }

        void UpdatePlayerUI(GameObject _object, int _wrap, int _real)
        {
            WWWResponse.LadderRankingList list = GetCurrentList(SeasonEnum.CURRENT);
            if (list != null)
            {
                WWWResponse.LadderRankingList.Player[] players = list.list;
                // Negated to a player index from 0; an index outside the list leaves the row
                // untouched.
                _real = -_real;
                if (_real >= 0 && _real < players.Length)
                {
                    itemList[_wrap].UpdateUI(players[_real], true);
                    // Even player indices get the false background and odd ones the true
                    // background, so the rows alternate.
                    itemList[_wrap].UpdateBackGround(((_real % 2) < 1) ? false : true);
                }
            }
        }

        public void UpdateCountryUI()
        {
            // When no country matches countryId, the flag and name stay hidden or keep showing the
            // previous country.
            var country = GameBridge.GetCountry(countryId);
            if (country != null)
            {
                infoCountrySprite.spriteName = country.COUNTRY_RESOURCE;
                NGUITools.SetActiveSelf(infoCountrySprite.gameObject, true);

                infoCountryNameLabel.text = country.GetCountryName();
                NGUITools.SetActiveSelf(infoCountryNameLabel.gameObject, true);
            }
        }

        void LoadRanking()
        {
            infoRankingLabel.text = "-";

            // Stopping this coroutine also stops its nested LoadRankingAsync, because that
            // enumerator is stepped by hand inside it rather than started as its own coroutine.
            if (loadCurrentRankingCoroutine != null)
                StopCoroutine(loadCurrentRankingCoroutine);
            loadCurrentRankingCoroutine = StartCoroutine(LoadCurrentRankingAsync());
        }

        void OnClipMove(UIPanel _panel)
        {
            // Called while the list scrolls and repositions the pooled rows.
            listGrid.WrapContent();
        }

        public void OnEntireClick()
        {
            // Tab handlers change only pageType; the board and region stay, and a page that is
            // already cached reloads without a request.
            pageType = PageEnum.ENTIRE;
            LoadRanking();
        }

        public void OnDarkClick()
        {
            pageType = PageEnum.DARK;
            LoadRanking();
        }

        public void OnLightClick()
        {
            pageType = PageEnum.LIGHT;
            LoadRanking();
        }

        public void OnPrevSeasonRanking()
        {
            // The previous season uses the same page key and region; once loaded, its list is
            // shown in a PrevRankingPopup.
            if (loadPrevRankingCoroutine != null)
                StopCoroutine(loadPrevRankingCoroutine);
            loadPrevRankingCoroutine = StartCoroutine(LoadPrevRankingAsync());
        }

        public void OnCountrySetting()
        {
            CountryOptionPopup.Show(countryId,
                (int _countryId) =>
                {
                    // The chosen country only updates the display here.
                    countryId = _countryId;
                    UpdateCountryUI();
                });
        }

        IEnumerator LoadRankingAsync(SeasonEnum _seasonType)
        {
            // Requests data only on a cache miss; this GetCurrentList call also creates the nested
            // slots used by the store at the end.
            WWWResponse.LadderRankingList _pageData = GetCurrentList(_seasonType);
            if (_pageData == null)
            {
                // Key and region are captured before the request, so the reply is stored under the
                // page it was asked for even if the tab, board or region changes while waiting.
                PageEnum _key = DataKey;
                RegionEnum _region = regionType;

                var _request = WWWHelper.LadderRankingList(
                    (int)_key,
                    (int)_seasonType,
                    (int)_region,
                    (_arg0) =>
                    {
                        if (WWWError.IsSuccess(_arg0))
                        {
                            _pageData = _arg0;
                            return true;
                        }
                        else if (WWWError.IsError(_arg0, WWWError.SeasonBreakTime))
                        {
                            // During the season break the popup closes and an alert replaces it;
                            // _pageData stays null, so nothing is cached.
                            Close();
                            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TIER_LAST_SEASON_CALCULATE_DESC");
                            return true;
                        }
                        return false;
                    });

                // Polls once per frame until the request finishes.
                while (_request.IsDone == false)
                    yield return null;

                if (_pageData == null) yield break;
                // Null arrays become empty so later code can read Length, and both arrays are
                // sorted by ascending rank, so rank 1 comes first.
                if (_pageData.list == null) _pageData.list = new WWWResponse.LadderRankingList.Player[0];
                System.Array.Sort(_pageData.list, (_a, _b) => _a.rank.CompareTo(_b.rank));
                if (_pageData.top_user == null) _pageData.top_user = new WWWResponse.LadderRankingList.Player[0];
                System.Array.Sort(_pageData.top_user, (_a, _b) => _a.rank.CompareTo(_b.rank));

                // Indexing directly works because the GetCurrentList call above created these
                // levels for the same key and region.
                pageDataTable[_key][_region][_seasonType] = _pageData;
            }
        }

        IEnumerator LoadCurrentRankingAsync()
        {
            // Lights only the tab for the current page: ENTIRE gives 0, DARK 1 and LIGHT 2. The
            // 2v2 offset is not included, so both boards share the same tabs.
            int index = ((int)pageType - (int)PageEnum.ENTIRE) / 10;
            for (int i = 0; i < tabToggle.Length; ++i)
                tabToggle[i].SetActive(i == index);

            SeasonEnum _seasonType = SeasonEnum.CURRENT;
            var _enumerator = LoadRankingAsync(_seasonType);
            // Steps the loader by hand, one frame per step, so the code below runs only after the
            // request and cache write finish.
            while (_enumerator.MoveNext())
                yield return null;

            // Read back from the cache; this is null when the request failed or hit the season
            // break.
            WWWResponse.LadderRankingList _pageData = GetCurrentList(_seasonType);
            if (_pageData == null) yield break;

            countryId = _pageData.my_info.country_emblem;

            // Refresh order: country, own tier and rank, reward, then list.
            UpdateCountryUI();
            UpdateMyRankingLabel();
            UpdateRankingRewardUI();
            UpdateListUI();
        }

        IEnumerator LoadPrevRankingAsync()
        {
            SeasonEnum _seasonType = SeasonEnum.PREVIOUS;
            var _enumerator = LoadRankingAsync(_seasonType);
            while (_enumerator.MoveNext())
                yield return null;

            WWWResponse.LadderRankingList _pageData = GetCurrentList(_seasonType);
            if (_pageData == null) yield break;

            var _popup = MainSystem.ui.main.Popup.CreatePopup<PrevRankingPopup>();
            _popup.UpdateUI(_pageData.list);
        }

        void UpdateRankingRewardUI()
        {
            int faction = (int)GameBridge.Setting.RANKING_REQUIRE_GAME;
            // reward follows the total ranking of the active board
            WWWResponse.LadderRankingList list = Peek(EntireKey, RegionEnum.GLOBAL, SeasonEnum.CURRENT);

            // Only the global, current-season TOTAL entry is read, whatever region or tab is
            // shown, so on a faction or local page the reward appears only if that entry was
            // loaded earlier; otherwise the labels are left unchanged.
            if (list == null) return;

            // Below the required play count the amounts stay as dashes. The count and type lists
            // are written index by index into rewardAmounts and rewardIcons.
            if (BoardPlayCount >= faction)
            {
                var rewardData = GameBridge.GetRankingRewardData(list.my_info.rank, (float)list.my_info.GetReadablePercentage());
                if (rewardData == null) return;
                for (int i = 0; i < rewardData.ITEM_COUNT_LIST.Length; i++)
                    rewardAmounts[i].text = rewardData.ITEM_COUNT_LIST[i].ToString();

                for (int i = 0; i < rewardData.ITEM_TYPE_LIST.Length; i++)
                    rewardIcons[i].spriteName = rewardData.GetRewardIconName(i);
            }
        }

        void UpdateFactionPlayCountUI()
        {
            int request = (int)GameBridge.Setting.RANKING_REQUIRE_GAME;
            int totalPlayCount = BoardPlayCount; // the board in view

            // Example: with 10 required games and 4 played, the label reads 4/10 and the bar 0.4;
            // with 15 played it reads 10/10 and the bar is full.
            playCountLabel.text = string.Format("{0}/{1}", Mathf.Min(totalPlayCount, request), request);
            playCountProgress.fillAmount = Mathf.Clamp01(((float)totalPlayCount / (float)request));
        }

		IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            // The label refreshes every frame; IsComplete is read before the yield, so the popup
            // closes one frame after the timer reports complete.
            bool _isComplete;
            do
            {
                infoTimeLabel.text = string.Format("{0} {1}", _timer.LeftTimeText, StringTable.Get("TIME_LEFT"));
                _isComplete = _timer.IsComplete;
                yield return null;

            } while (_isComplete == false);

            Close();
        }

        public static void Show()
        {
            // opens the 1v1 board
            Show(false);
        }

        // <summary>Opens the ranking on the chosen board: 1 VS 1, or 2 VS 2 when
        // requested and ranked team play is on.</summary>
        public static void Show(bool _twoVsTwo)
        {
            // There are three windows around the ladder reset. Before LadderResetTime the popup
            // opens, from the reset until reset plus LadderBreakTime only a toast appears, and
            // after that the menu info is refreshed and no popup opens. With reset 1000 and break
            // 60: popup before 1000, toast from 1000 to 1060, refresh after.
            long timer = TimerManager.currServerTime;
            if (timer > MainSystem.user.LadderResetTime + MainSystem.user.LadderBreakTime)
            {
                // the season has ended - refresh the menu info
                if (MainSystem.ui.main.Menu != null)
                    MainSystem.ui.main.Menu.RefreshInfo();
            }
            else if (timer >= MainSystem.user.LadderResetTime)
            {
                MainSystem.ui.main.Popup.CreateToast("TIER_LAST_SEASON_CALCULATE_DESC");
            }
            else
            {
                RankingPopup ranking = MainSystem.ui.main.Popup.CreatePopup<RankingPopup>();
                // The board is set before UpdateUI so the first load already uses the chosen key
                // range; 2v2 is ignored when ranked team play is off.
                ranking.twoVsTwo = _twoVsTwo && TeamPlay.RankedOn;
                ranking.UpdateUI();
            }
        }

        public void OpenRankingList()
        {
            // reward popup for the total ranking of the board in view
            WWWResponse.LadderRankingList list = Peek(EntireKey, RegionEnum.GLOBAL, SeasonEnum.CURRENT);
            // Nothing opens until that global, current-season total list is cached.
            if (list != null)
            {
                var popup = MainSystem.ui.main.Popup.CreatePopup<RankingRewardPopup>();
                popup.UpdateUI(list.my_info.rank, list.my_info.percentage);
            }
        }

        public override IEnumerator OpenPopupAsync(string parameter)
        {
            UpdateUI();
            return base.OpenPopupAsync(parameter);
        }

        /// <summary>
        /// Cache of ranking lists by page key, region and season, owned by this popup instance. It
        /// is only ever added to, so revisiting a page reuses the first reply.
        /// </summary>
        Dictionary<PageEnum, Dictionary<RegionEnum, Dictionary<SeasonEnum, WWWResponse.LadderRankingList>>>
            pageDataTable = new Dictionary<PageEnum, Dictionary<RegionEnum, Dictionary<SeasonEnum, WWWResponse.LadderRankingList>>>();
    }
}
