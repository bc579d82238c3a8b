/*
 * A popup with two tabs, notices and inbox messages, built on NGUI. UpdateUI must run first: it
 * sets panel depths, resets counters and badges, and hooks the inbox ScrollController callbacks.
 * SelectView or OpenPopupAsync then picks a tab through ChangeView. Notices are loaded once in
 * full by LoadNoticeAsync, which creates one NoticeItem per entry. Inbox messages are loaded page
 * by page by LoadInboxAsync, appended to mdataList, and shown through MessageItems that the scroll
 * controller creates and fills. Both loaders share loadCoroutine, so only one request runs at a
 * time, and ChangeView ignores tab changes while it is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace NoticeUI
{
    public class NoticePopup : BasePopup
    {
        /// <summary>
        /// The tab arrays are indexed by the ViewEnum int value: 0 for the notice tab and 1 for the
        /// inbox tab.
        /// </summary>
        [SerializeField] private UIToggle[] tabAreaToggle;
        [SerializeField] private GameObject[] tabAreaBadgeToggle;
        [SerializeField] private UILabel[] tabAreaBadgeLabel;

        [SerializeField] private UIScrollView noticeAreaScroll;
        [SerializeField] private UIPanel noticeAreaPanel;
        [SerializeField] private UITable noticeAreaTable;
        [SerializeField] private NoticeItem noticeAreaPrefab;

        [SerializeField] private UILabel inboxAreaCountLabel;
        [SerializeField] private UIToggle inboxAreaTakeToggle;
        [SerializeField] private UIScrollView inboxAreaScroll;
        [SerializeField] private UIPanel inboxAreaPanel;
        [SerializeField] private Transform inboxAreaParent;
        [SerializeField] private MessageItem inboxAreaPrefab;
        [SerializeField] private GameObject inboxAreaAlertToggle;

        [SerializeField] private GameObject listAreaEmptyToggle;

        private ViewEnum viewType;

        /// <summary>
        /// Stays null until a successful notice response arrives; ChangeView treats null as "not
        /// loaded yet" and starts LoadNoticeAsync.
        /// </summary>
        private ListMap<int, NoticeData> ndataList;
        private List<WWWResponse.GetMessageList.Message> mdataList = new List<WWWResponse.GetMessageList.Message>();
        /// <summary>
        /// Set once a page request leaves the last unexpired message id unchanged; after that,
        /// drag-triggered paging stops.
        /// </summary>
        private bool isAllLoaded;
        private bool isGoodsExists;
        /// <summary>
        /// Holds -1 only until UpdateUI sets it to 0. Later it follows the server totals and local
        /// deletions.
        /// </summary>
        private int messageCount = -1;

        /// <summary>
        /// Non-null while either loader runs. Each loader clears it as its last step, which
        /// re-enables ChangeView and further page loads.
        /// </summary>
        private Coroutine loadCoroutine;
        /// <summary>
        /// The bound-checking coroutine started by the latest inbox drag; a new drag stops the
        /// previous one first.
        /// </summary>
        private Coroutine checkBoundCoroutine;

        private ScrollController<MessageItem> inboxScroll = new ScrollController<MessageItem>();

        #region 뷰 종류는 Enum처럼 쓰기 위해 임시로 구분해놓음

        /// <summary>
        /// Works like an enum: the only instances live in viewDic, and the implicit int conversion
        /// yields 0 or 1 for indexing the tab arrays.
        /// </summary>
        public class ViewEnum
        {
            public static ViewEnum NOTICE
            {
                get { return GetEnum("Notice"); }
            }

            public static ViewEnum INBOX
            {
                get { return GetEnum("Mail"); }
            }

            /// <summary>
            /// The constructor is private, so NOTICE and INBOX always return the same two objects,
            /// and two ViewEnum values compare equal only when they name the same view.
            /// </summary>
            private ViewEnum(int _value)
            {
                value = _value;
            }

            public static readonly Dictionary<string, ViewEnum> viewDic = new Dictionary<string, ViewEnum>()
            {
                { "Notice", new ViewEnum(0) },
                { "Mail", new ViewEnum(1) },
            };

            private int value;

            /// <summary>
            /// Returns null for any name other than "Notice" or "Mail".
            /// </summary>
            public static ViewEnum GetEnum(string name)
            {
                if (!viewDic.ContainsKey(name))
                {
                    return null;
                }

                return viewDic[name];
            }

            public static implicit operator int(ViewEnum _target)
            {
                return _target.value;
            }
        }

        #endregion

        //----------------------------------------------
        // 공통 기능
        //----------------------------------------------

        public void UpdateUI()
        {
            // Notice page
            noticeAreaPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
            // ResetPosition snaps each list back to its start after the panel depth is raised
            // above the popup's own panel.
            noticeAreaScroll.ResetPosition();

            // Inbox page
            inboxAreaPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
            inboxAreaScroll.ResetPosition();
            // Each drag start on the inbox list may begin a check that pages in more messages once
            // the user nears the bottom.
            inboxAreaScroll.onDragStarted += OnInboxScrollStart;

            listAreaEmptyToggle.SetActive(false);
            // The count label reads "0 / max" and the alert stays hidden until the first inbox
            // page reports the real total.
            UpdateMessageCount(0);
            UpdateGoodsExists(false);

            for (int i = 0; i < tabAreaBadgeToggle.Length; i++)
            {
                tabAreaBadgeToggle[i].SetActive(false);
            }

            for (int i = 0; i < tabAreaBadgeLabel.Length; i++)
            {
                tabAreaBadgeLabel[i].text = string.Empty;
            }

            // The controller is told where message rows live. CreateItem makes a MessageItem wired
            // to OnMessageDelete, and UpdateItem fills a row from mdataList by index.
            inboxScroll.Initialize(inboxAreaParent, inboxAreaPanel, inboxAreaScroll);
            inboxScroll.CreateItem += CreateMessageItem;
            inboxScroll.UpdateItem += UpdateMessageItem;

            // Both badges are refreshed from the alarm counters before any list data is loaded.
            UpdateNoticeBadge();
            UpdateInboxBadge();
        }

        /// <summary>
        /// An automatic open always starts on notices. A user open starts on the inbox only when
        /// the alarm system reports unread inbox news, and on notices otherwise.
        /// </summary>
        public void SelectView(bool _isAuto)
        {
            var count = MainSystem.alarm.GetNews(ALARM_CATEGORY.SubMenu, ALARM_DIVISION.SubMenu_Inbox);

            if (_isAuto)
            {
                viewType = ViewEnum.NOTICE;
            }
            else
            {
                if (count > 0)
                {
                    viewType = ViewEnum.INBOX;
                }
                else
                {
                    viewType = ViewEnum.NOTICE;
                }
            }

            ChangeView(viewType);
        }

        /// <summary>
        /// Shows the empty placeholder for the current tab. The notice tab counts the rows under
        /// the table, and the inbox tab counts the loaded messages in mdataList.
        /// </summary>
        private void UpdateEmpty()
        {
            if (viewType == ViewEnum.NOTICE)
            {
                listAreaEmptyToggle.SetActive(noticeAreaTable.transform.childCount <= 0);
            }
            else if (viewType == ViewEnum.INBOX)
            {
                listAreaEmptyToggle.SetActive(mdataList.Count <= 0);
            }
        }

        private void ChangeView(ViewEnum _viewType)
        {
            // While a load runs, the request is dropped entirely: neither viewType nor the toggles
            // change.
            if (loadCoroutine != null)
            {
                return;
            }

            viewType = _viewType;

            // Turns on only the toggle whose index equals the view's int value.
            for (int i = 0; i < tabAreaToggle.Length; i++)
            {
                tabAreaToggle[i].value = (i == viewType);
            }

            if (viewType == ViewEnum.NOTICE)
            {
                // Notices are fetched only once; switching back later just refreshes the empty
                // placeholder.
                if (ndataList == null)
                {
                    loadCoroutine = StartCoroutine(LoadNoticeAsync());
                    return;
                }

                UpdateEmpty();
            }
            else if (viewType == ViewEnum.INBOX)
            {
                var id = GetLastMessageId();
                // The first inbox page (id 0) is requested only while no unexpired message is
                // loaded and the list is not marked complete. Later pages come from
                // LoadInboxIfNecessary.
                if (id == 0 && !isAllLoaded)
                {
                    loadCoroutine = StartCoroutine(LoadInboxAsync(id));
                    return;
                }

                UpdateEmpty();
            }
        }

        //----------------------------------------------
        // 공지 페이지
        //----------------------------------------------

        private int CompareNoticeData(NoticeData _a, NoticeData _b)
        {
            // Notices whose reward was already claimed sort after the others, since false orders
            // before true. Ties go by StartTime, newest first. Example: an unclaimed notice from
            // yesterday comes before a claimed one from today.
            var result =
                (_a.IsRewardExist && _a.IsRewarded).CompareTo((_b.IsRewardExist && _b.IsRewarded));
            if (result == 0)
            {
                result =
                    _b.StartTime.CompareTo(_a.StartTime);
            }

            return result;
        }

        private void UpdateNoticeBadge()
        {
            // Notice news is recomputed before the count is read; the badge shows only for a
            // positive count.
            MainSystem.alarm.CheckNoticeNews();

            var count = MainSystem.alarm.GetNews(ALARM_CATEGORY.SubMenu, ALARM_DIVISION.SubMenu_Notice);
            tabAreaBadgeToggle[ViewEnum.NOTICE].SetActive(count > 0);
            tabAreaBadgeLabel[ViewEnum.NOTICE].text = StringTable.GetNumber("G", count);
        }

        public void OnNoticeClick()
        {
            if (viewType != ViewEnum.NOTICE)
            {
                ChangeView(ViewEnum.NOTICE);
            }
        }

        private void OnNoticeTimeEnd(NoticeItem _item)
        {
            // The row is deactivated at once because Destroy only takes effect at the end of the
            // frame.
            _item.gameObject.SetActive(false);
            Destroy(_item.gameObject);

            noticeAreaTable.Reposition();
            noticeAreaScroll.ResetPosition();
            UpdateEmpty();
        }

        private IEnumerator LoadNoticeAsync()
        {
            WWWHelper.GetNotice((_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    MainSystem.user.InitNoticeList(_response.notice);
                    ndataList = MainSystem.user.NoticeList;

                    return true;
                }

                return false;
            });

            // Waits one frame at a time until the success callback fills ndataList.
            while (ndataList == null)
            {
                yield return null;
            }

            ndataList.Sort(CompareNoticeData);

            // Adds one NoticeItem per frame in sorted order, repositioning the table after each,
            // so rows appear gradually.
            for (int i = 0; i < ndataList.Count; i++)
            {
                var data = ndataList.GetAt(i);
                var item = ResourceManager.Instantiate<NoticeItem>(noticeAreaPrefab);
                item.transform.parent = noticeAreaTable.transform;
                item.transform.localScale = Vector3.one;
                // When an item's time ends, its row is removed; badge changes on an item rerun
                // UpdateNoticeBadge.
                item.OnTimeEndEvent += OnNoticeTimeEnd;
                item.OnBadgeChangeEvent += UpdateNoticeBadge;
                item.UpdateUI(data);
                noticeAreaTable.Reposition();
                yield return null;
            }

            UpdateEmpty();
            noticeAreaScroll.ResetPosition();
            UpdateNoticeBadge();
            // Cleared only after every row is built, so tab switches stay blocked until then.
            loadCoroutine = null;
        }

        //----------------------------------------------
        // 쪽지함 페이지
        //----------------------------------------------

        private long GetLastMessageId()
        {
            // Scans from the end of the list and returns the message_no of the last message not
            // yet expired by server time. It returns 0 when the list is empty or all messages have
            // expired. Example: for ids [5, 9, 12] with 12 expired, it returns 9.
            for (int i = mdataList.Count - 1; i >= 0; i--)
            {
                var data = mdataList[i];

                if (TimerManager.currServerTime <= data.expire_time)
                {
                    return data.message_no;
                }
            }

            return 0;
        }

        private MessageItem CreateMessageItem()
        {
            var item = ResourceManager.Instantiate<MessageItem>(inboxAreaPrefab);
            item.OnDeleteEvent += OnMessageDelete;
            return item;
        }

        private void UpdateMessageItem(int _index, MessageItem _item)
        {
            // An index outside mdataList leaves the item unchanged.
            if (_index >= 0 && _index < mdataList.Count)
            {
                _item.UpdateUI(mdataList[_index]);
            }
        }

        private void UpdateMessageCount(int _value)
        {
            messageCount = _value;

            // With a maximum of 50, for example, 37 messages read "37 / 50". The alert shows once
            // the count reaches MSG_NUM_ALERT.
            inboxAreaCountLabel.text = string.Format(
                "{0} / {1}",
                messageCount,
                GameBridge.Setting.MSG_NUM_MAX);
            inboxAreaAlertToggle.SetActive(messageCount >= (int)GameBridge.Setting.MSG_NUM_ALERT);
        }

        private void UpdateGoodsExists(bool _value)
        {
            // Keeps the take-all toggle and isGoodsExists in step; OnInboxTakeAllClick checks the
            // flag before sending a request.
            inboxAreaTakeToggle.value = isGoodsExists = _value;
        }


        private void UpdateInboxBadge()
        {
            MainSystem.alarm.CheckInboxNews();

            var count = MainSystem.alarm.GetNews(ALARM_CATEGORY.SubMenu, ALARM_DIVISION.SubMenu_Inbox);
            tabAreaBadgeToggle[ViewEnum.INBOX].SetActive(count > 0);
            tabAreaBadgeLabel[ViewEnum.INBOX].text = StringTable.GetNumber("G", count);
        }

        private bool LoadInboxIfNecessary()
        {
            var bounds = inboxAreaScroll.bounds;

            // localCorners[0] is the panel's bottom-left corner. When the content's lower edge
            // comes within 10 units of it, or rises above it, the user is near the end. True is
            // returned even when a load is already running, which ends CheckInboxBoundAsync.
            if (inboxAreaPanel.localCorners[0].y - bounds.min.y < 10.0f)
            {
                if (loadCoroutine == null)
                {
                    loadCoroutine = StartCoroutine(LoadInboxAsync(GetLastMessageId()));
                }

                return true;
            }

            return false;
        }

        public void OnInboxClick()
        {
            if (viewType != ViewEnum.INBOX)
            {
                ChangeView(ViewEnum.INBOX);
            }
        }

        public void OnInboxTakeAllClick()
        {
            // With no loaded messages or no claimable goods, only a toast is shown and no request
            // is sent.
            if (mdataList.Count <= 0 || !isGoodsExists)
            {
                MainSystem.ui.main.Popup.CreateToast("INBOX_MSG_GET_ALL_NONE");
                return;
            }

            WWWHelper.ReceiptMessageAll((_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    // Balances are read before ApplyResource, so the log receives both the before
                    // and after values.
                    var bGold = MainSystem.user.Gold;
                    var bCash = MainSystem.user.Cash;
                    var bMileage = MainSystem.user.Mileage;
                    MainSystem.user.ApplyResource(_response);

                    NMLogSender.InboxRewardAll(
                        _response.last_message_no,
                        _response.receipt_message_count,
                        bGold,
                        MainSystem.user.Gold,
                        bCash,
                        MainSystem.user.Cash,
                        bMileage,
                        MainSystem.user.Mileage,
                        _response);

                    MainSystem.alarm.CheckInboxNews(0, _response.new_message_count);

                    // Whichever of these screens is current is refreshed so it shows the new
                    // balances.
                    if (MainSystem.ui.current is DeckEdit)
                    {
                        MainSystem.ui.Get<DeckEdit>().UpdateUI(false, false);
                    }
                    else if (MainSystem.ui.current is Reward_v2)
                    {
                        MainSystem.ui.Get<Reward_v2>().UpdateUI();
                    }

                    MainSystem.ui.main.Popup.CreatePopup<ReceivePopup>().UpdateUI(_response.added_gold, _response.added_cash, _response.added_mileage);

                    // Drops gold, cash and mileage messages from the local list. i advances only
                    // when nothing was removed, so the entry that shifts into slot i is checked
                    // too.
                    for (int i = 0; i < mdataList.Count;)
                    {
                        var type = (ProductEnum)mdataList[i].item_type;

                        if (type == ProductEnum.Gold ||
                            type == ProductEnum.Cash ||
                            type == ProductEnum.Mileage)
                        {
                            mdataList.RemoveAt(i);
                        }
                        else
                        {
                            ++i;
                        }
                    }

                    UpdateInboxBadge();
                    UpdateMessageCount(_response.message_count);
                    UpdateGoodsExists(false);
                    UpdateEmpty();

                    // Rebuilds the scroll controller over the shortened list; LoadInboxIfNecessary
                    // may then request more if the list no longer reaches the panel bottom.
                    inboxScroll.Clear();
                    inboxScroll.Initialize(inboxAreaParent, inboxAreaPanel, inboxAreaScroll);
                    inboxScroll.SetDataCount(mdataList.Count);
                    inboxScroll.Update();

                    LoadInboxIfNecessary();
                    return true;
                }
                else if (_response.resultCode == -101 ||
                         _response.resultCode == -102)
                {
                    UpdateGoodsExists(false);
                    MainSystem.ui.main.Popup.CreateToast("INBOX_MSG_GET_ALL_NONE");
                    return true;
                }

                return false;
            });
        }

        public void OnMessageDelete(long _id)
        {
            for (int i = 0; i < mdataList.Count; i++)
            {
                var data = mdataList[i];

                if (data.message_no == _id)
                {
                    // For categories other than 11, the inbox Old counter drops by one, never
                    // below 0.
                    if (data.category != 11) // NOTI 아닌 경우만
                    {
                        MainSystem.alarm.CheckInboxNews(0, Mathf.Max(MainSystem.alarm.Inbox.Old - 1, 0));
                    }
                    // The data and the row are removed at the same index, so rows stay aligned
                    // with mdataList.
                    mdataList.RemoveAt(i);
                    inboxScroll.RemoveItem(i);
                    break;
                }
            }

            UpdateInboxBadge();
            UpdateMessageCount(messageCount - 1);
            UpdateEmpty();

            // After the removal the rows are repositioned and lined up, and another page is
            // requested if the list now ends above the panel bottom.
            inboxScroll.SetDataCount(mdataList.Count);
            inboxScroll.Reposition();
            inboxAreaScroll.LineUpItem();
            LoadInboxIfNecessary();
        }

        private void OnInboxScrollStart()
        {
            // Each drag restarts a single bound-checking coroutine, unless all pages are loaded or
            // a load is already running.
            if (!isAllLoaded && loadCoroutine == null)
            {
                if (checkBoundCoroutine != null)
                {
                    StopCoroutine(checkBoundCoroutine);
                }

                checkBoundCoroutine = StartCoroutine(CheckInboxBoundAsync());
            }
        }

        private IEnumerator LoadInboxAsync(long _id)
        {
            // _request is polled below, so loadCoroutine clears only after the request finishes,
            // whatever its result.
            var _request = WWWHelper.GetMessageList(_id, (_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    TimerManager.lastServerTime = _response.now;
                    // Sets the inbox news from the server's count before the list is extended.
                    MainSystem.alarm.CheckInboxNews(0, _response.message_count);

                    if (_response.message_list == null)
                    {
                        // A null list is handled as an empty page.
                        _response.message_list = new WWWResponse.GetMessageList.Message[0];
                    }

                    for (int i = 0; i < _response.message_list.Length; i++)
                    {
                        var data = _response.message_list[i];
                        mdataList.Add(data);
                    }

                    // If the last unexpired id did not change, this page added nothing new, so
                    // paging stops. Example: a first request with id 0 that returns no messages
                    // leaves GetLastMessageId at 0 and sets isAllLoaded.
                    if (_id == GetLastMessageId())
                    {
                        isAllLoaded = true;
                    }

                    UpdateInboxBadge();
                    UpdateMessageCount(_response.total_message_count);
                    UpdateGoodsExists(_response.is_exist_wealth != 0);
                    UpdateEmpty();

                    inboxScroll.SetDataCount(mdataList.Count);
                    inboxScroll.Update();

                    return true;
                }
                else if (_response.resultCode == -100)
                {
                    return true;
                }

                return false;
            });

            while (!_request.IsDone)
            {
                yield return null;
            }

            loadCoroutine = null;
        }

        private IEnumerator CheckInboxBoundAsync()
        {
            // Checks once per frame until the content edge nears the panel bottom, which also
            // starts the next page load.
            while (!LoadInboxIfNecessary())
            {
                yield return null;
            }
        }

        #region static

        /// <summary>
        /// UpdateUI runs before SelectView so the scroll callbacks and badges exist before any load
        /// begins.
        /// </summary>
        public static void Show(bool _isAuto)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<NoticePopup>();
            popup.UpdateUI();
            popup.SelectView(_isAuto);
        }

        #endregion

        #region override

        public override IEnumerator OpenPopupAsync(string parameter)
        {
            // With no parameter the notice tab opens; otherwise the parameter names the view,
            // "Notice" or "Mail".
            var _viewType = ViewEnum.NOTICE;

            if (!string.IsNullOrEmpty(parameter))
            {
                _viewType = ViewEnum.GetEnum(parameter);
            }

            UpdateUI();
            ChangeView(_viewType);
            // The method does not yield, so UpdateUI and ChangeView run when it is called, before
            // the base enumerator is iterated.
            return base.OpenPopupAsync(parameter);
        }

        #endregion
    }
}
