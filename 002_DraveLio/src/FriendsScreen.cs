/// <summary>
/// Runs a friends screen with three pages: the friend list, incoming requests, and an add page that
/// shows either one search result or players from the last match. Setup binds the scene and must
/// run first, since Open returns early while no scene is bound. Open and Setup increment a
/// generation counter, and every server callback compares the value it captured against it, so
/// replies for a page that was left, or a screen that was rebuilt, are dropped. Replies flow into
/// Show, which rebuilds grid rows from a prefab unless a signature of the data matches what is
/// already drawn. Decorate then adds per-row action buttons whose clicks call TeamPlay and end in
/// Changed, which reloads the current page.
/// </summary>
public static class FriendsScreen
{
    private const string ROW_PREFAB = "UI/friends/Friends_Item.prefab";
    /// <summary>
    /// Only used as the denominator of the friend-list title, so 37 friends shows "( 37 / 100 )";
    /// nothing here limits the list to it.
    /// </summary>
    private const int MAX_FRIENDS = 100;

    private const float ROW_RIGHT = 553f;

    /// <summary>
    /// Last-match players found by nick lookups in LoadRecent, kept to one entry per usn and shown
    /// on the add page while no search result is held in found.
    /// </summary>
    private static readonly System.Collections.Generic.List<WWWResponse.BuddyPlayer> recent =
        new System.Collections.Generic.List<WWWResponse.BuddyPlayer>();

    /// <summary>
    /// Bound by Setup and null until then; IsOpen, Open and PageRoot all depend on it.
    /// </summary>
    private static FriendsUI.Friends scene;
    /// <summary>
    /// The page last passed to Open; callbacks and ApplyPendingFriends compare against it so a
    /// reply never paints a page the user has left.
    /// </summary>
    private static FriendsUI.PageEnum page;
    /// <summary>
    /// Signature of the rows currently in the grid; null forces Show to rebuild and also marks that
    /// rebuild as a first build, which resets the scroll position.
    /// </summary>
    private static string shown;
    /// <summary>
    /// A sorted friend list waiting to be painted by ApplyPendingFriends once the scroll view is
    /// still; null when nothing is waiting.
    /// </summary>
    private static System.Collections.Generic.List<WWWResponse.BuddyPlayer> pendingFriends;
    /// <summary>
    /// Result of the last successful Search; while set, the add page shows only this player. Setup
    /// clears it, Open does not, so returning to the add page shows the same result again.
    /// </summary>
    private static WWWResponse.BuddyPlayer? found;
    /// <summary>
    /// Incremented by Setup and Open; each request captures it in a local and ignores its reply
    /// once the two differ, so stale replies cannot overwrite a newer page.
    /// </summary>
    private static int generation;

    /// <summary>
    /// Online dot colour for a friend who is not busy; Busy replaces it when busy is 1, and Grey
    /// tints the passive status labels on the add page.
    /// </summary>
    private static readonly UnityEngine.Color Green = new UnityEngine.Color(0f, 0.65f, 0.32f);
    private static readonly UnityEngine.Color Busy = new UnityEngine.Color(0.97f, 0.56f, 0.06f);
    private static readonly UnityEngine.Color Grey = new UnityEngine.Color(0.65f, 0.64f, 0.65f);

    /// <summary>
    /// Binds the scene and clears all per-screen state, then restyles the three tabs and hides the
    /// invite tab.
    /// </summary>
    public static void Setup(FriendsUI.Friends _scene)
    {
        scene = _scene;
        // Raising the counter here makes any request still in flight from an earlier scene ignore
        // its reply.
        FriendsScreen.generation++;
        FriendsScreen.shown = null;
        FriendsScreen.pendingFriends = null;
        FriendsScreen.found = null;
        FriendsScreen.recent.Clear();
        // Tabs are looked up under this fixed path; if it is missing, the tab layout and the
        // invite hiding are both skipped.
        UnityEngine.Transform tabs = Find(_scene.transform, "Center (Anchor)/_Fade/Tap");
        if (tabs != null)
        {
            Tab(tabs, "Friend_List", 0, TeamPlay.Text("TEAMPLAY_TAB_FRIENDS", "FRIENDS"));
            Tab(tabs, "Add_Friends", 1, TeamPlay.Text("TEAMPLAY_TAB_ADD", "ADD FRIENDS"));
            Tab(tabs, "Request_List", 2, TeamPlay.Text("TEAMPLAY_TAB_REQUESTS", "REQUESTS"));
            UnityEngine.Transform invite = tabs.Find("Invite_Friends");
            if (invite != null)
            {
                invite.gameObject.SetActive(false);
            }
        }

        TeamPlay.RefreshFriendRequestCountOnEntry();
    }

    /// <summary>
    /// True only while a scene is bound and that component is active and enabled; most loaders and
    /// painters return early when it is false.
    /// </summary>
    public static bool IsOpen
    {
        get { return FriendsScreen.scene != null && FriendsScreen.scene.isActiveAndEnabled; }
    }

    /// <summary>
    /// Places a tab at a fixed slot and sets its caption. Slots are 371 apart starting at -153, so
    /// index 0 goes to -153, 1 to 218 and 2 to 589.
    /// </summary>
    private static void Tab(UnityEngine.Transform _tabs, string _name, int _index, string _text)
    {
        UnityEngine.Transform tab = _tabs.Find(_name);
        if (tab == null)
        {
            return;
        }

        UnityEngine.Vector3 local = tab.localPosition;
        float x = -153f + (_index * 371f);
        // Delta is how far the tab moved; for a tab at -100 moved to -153 it is -53.
        float delta = x - local.x;
        tab.localPosition = new UnityEngine.Vector3(x, local.y, local.z);

        UnityEngine.Transform line = tab.Find("Line (Sprite)");
        if (line != null)
        {
            // Shifting the child line by the opposite amount cancels the tab's move for it, so the
            // line keeps its place relative to the tab container.
            line.localPosition -= new UnityEngine.Vector3(delta, 0f, 0f);
        }

        foreach (UISprite sprite in tab.GetComponentsInChildren<UISprite>(true))
        {
            // Only sprites exactly 271 wide are widened to 363, and their collider is refitted so
            // the tap area matches the new size; other sprites keep their size.
            if (sprite.width == 271)
            {
                sprite.width = 363;
                NGUITools.UpdateWidgetCollider(sprite.gameObject);
            }
        }

        foreach (UILabel label in tab.GetComponentsInChildren<UILabel>(true))
        {
            // Labels whose parent name starts with Badge are skipped so the request-count badge
            // keeps its own number instead of the tab caption.
            if (label.transform.parent == null || !label.transform.parent.name.StartsWith("Badge"))
            {
                label.width = 339;
                label.overflowMethod = UILabel.Overflow.ShrinkContent;
                label.text = _text;
            }
        }

        TeamPlayUi.StripLocalize(tab.gameObject);

        UnityEngine.Transform badge = tab.Find("Badge (Root)");
        if (badge != null)
        {
            // Pins the badge to x 147.5 inside the tab, keeping its y and z.
            badge.localPosition = new UnityEngine.Vector3(
                147.5f,
                badge.localPosition.y,
                badge.localPosition.z);
        }
    }

    private static UnityEngine.Transform Find(UnityEngine.Transform _root, string _path)
    {
        // Null-tolerant lookup: returns null when the root is null, otherwise a child by relative
        // path.
        return _root == null ? null : _root.Find(_path);
    }

    /// <summary>
    /// Public entry that reloads the current page as a background request; it does nothing while
    /// the screen is closed or TeamPlay.RoomOpen is true.
    /// </summary>
    public static void Refresh()
    {
        if (!FriendsScreen.IsOpen || TeamPlay.RoomOpen)
        {
            return;
        }

        FriendsScreen.Reload(false);
    }

    /// <summary>
    /// A reset is used after a user action (Changed, Research): list loads then run in the
    /// foreground, and the add page is forced to rebuild. Without a reset, list loads run in the
    /// background and silently. The generation is not changed here, so earlier replies for the same
    /// page still count.
    /// </summary>
    private static void Reload(bool _reset)
    {
        if (!FriendsScreen.IsOpen)
        {
            return;
        }

        // Only the add page clears its signature; the other pages rebuild only if their fetched
        // data differs from what is shown.
        if (_reset && FriendsScreen.page == FriendsUI.PageEnum.AddFriends)
        {
            FriendsScreen.shown = null;
        }

        switch (FriendsScreen.page)
        {
            case FriendsUI.PageEnum.FriendsList:
                FriendsScreen.LoadFriends(!_reset);
                return;
            case FriendsUI.PageEnum.RequestList:
                FriendsScreen.LoadRequests(!_reset);
                return;
            case FriendsUI.PageEnum.AddFriends:
                FriendsScreen.ShowAdd();
                return;
        }
    }

    /// <summary>
    /// Switches to a page: records it, invalidates pending replies by raising the generation,
    /// clears the signature so the next paint is a first build, and drops any unpainted friend
    /// list.
    /// </summary>
    public static void Open(FriendsUI.BasePage _page, FriendsUI.PageEnum _type)
    {
        // Without Setup there is no scene, so nothing is switched or loaded.
        if (FriendsScreen.scene == null)
        {
            return;
        }

        FriendsScreen.page = _type;
        FriendsScreen.generation++;
        FriendsScreen.shown = null;
        FriendsScreen.pendingFriends = null;

        UnityEngine.Transform root = _page.transform;

        UnityEngine.Transform fb = root.Find("Facebook");
        if (fb != null)
        {
            fb.gameObject.SetActive(false);
        }

        switch (_type)
        {
            case FriendsUI.PageEnum.FriendsList:
                // The count part of the title stays empty until the list reply fills it in.
                SetTitle(root, TeamPlay.Text("TEAMPLAY_FRIENDS", "Friends"), string.Empty);
                FriendsScreen.LoadFriends();
                return;
            case FriendsUI.PageEnum.RequestList:
                SetTitle(root, TeamPlay.Text("TEAMPLAY_REQUESTS", "Friend Requests"), string.Empty);
                FriendsScreen.LoadRequests();
                return;
            case FriendsUI.PageEnum.AddFriends:
                // The add page first prepares the search field, then starts the last-match
                // lookups, and paints at once with whatever is already known; each lookup reply
                // repaints again.
                FriendsScreen.SetupSearch(root);
                FriendsScreen.LoadRecent();
                FriendsScreen.ShowAdd();
                return;
        }
    }

    /// <summary>
    /// Maps a page to its container under Center (Anchor)/_Fade; any value other than AddFriends or
    /// FriendsList resolves to Request_List. Returns null when no scene is bound.
    /// </summary>
    private static UnityEngine.Transform PageRoot(FriendsUI.PageEnum _type)
    {
        if (FriendsScreen.scene == null)
        {
            return null;
        }

        string name;
        switch (_type)
        {
            case FriendsUI.PageEnum.AddFriends:
                name = "Add_Friends";
                break;
            case FriendsUI.PageEnum.FriendsList:
                name = "Friends_List";
                break;
            default:
                name = "Request_List";
                break;
        }

        return FriendsScreen.Find(
            FriendsScreen.scene.transform,
            "Center (Anchor)/_Fade/" + name);
    }

    /// <summary>
    /// Sets the title and count texts and places the count just after the title's printed text.
    /// </summary>
    private static void SetTitle(UnityEngine.Transform _root, string _title, string _count)
    {
        UnityEngine.Transform titleTransform = _root.Find("Title (Label)");
        UnityEngine.Transform numberTransform = _root.Find("Number (Label)");

        UILabel title = titleTransform == null ? null : titleTransform.GetComponent<UILabel>();
        if (title != null)
        {
            TeamPlayUi.StripLocalize(title.gameObject);
            // ResizeFreely lets the label grow to its text, so printedSize.x below is the width of
            // the text itself.
            title.overflowMethod = UILabel.Overflow.ResizeFreely;
            title.text = _title;
        }

        UILabel count = numberTransform == null ? null : numberTransform.GetComponent<UILabel>();
        if (count != null)
        {
            TeamPlayUi.StripLocalize(count.gameObject);
            count.overflowMethod = UILabel.Overflow.ResizeFreely;
            count.text = _count;

            if (title != null)
            {
                UnityEngine.Vector3 local = count.transform.localPosition;
                // The count starts 16 units past the title's end: a title at x 20 printing 180
                // wide puts the count at x 216.
                count.transform.localPosition = new UnityEngine.Vector3(
                    title.transform.localPosition.x + title.printedSize.x + 16f,
                    local.y,
                    local.z);
            }
        }
    }

    /// <summary>
    /// Shows the empty-state label only for a non-empty text; null or empty hides it and leaves its
    /// text empty.
    /// </summary>
    private static void SetNone(UnityEngine.Transform _root, string _text)
    {
        UnityEngine.Transform none = _root.Find("None (Label)");
        if (none == null)
        {
            return;
        }

        none.gameObject.SetActive(!string.IsNullOrEmpty(_text));
        UILabel label = none.GetComponent<UILabel>();
        if (label != null)
        {
            TeamPlayUi.StripLocalize(none.gameObject);
            label.text = _text ?? string.Empty;
        }
    }

    /// <summary>
    /// Fetches the friend list. The callback ignores the reply if the generation moved on, the page
    /// changed or the screen closed.
    /// </summary>
    private static void LoadFriends(bool _background = false)
    {
        int bound = FriendsScreen.generation;
        FriendsScreen.RequestList(
            WWWHelper.Create<WWWResponse.GetBuddyList>(
                WWWPacket.getbuddylist,
                TeamPlay.Bind<WWWResponse.GetBuddyList>(
                    delegate(WWWResponse.GetBuddyList _response)
                {
                    if (bound != FriendsScreen.generation
                        || FriendsScreen.page != FriendsUI.PageEnum.FriendsList
                        || !FriendsScreen.IsOpen)
                    {
                        return true;
                    }

                    if (!WWWError.IsSuccess(_response))
                    {
                        // On failure the callback returns the background flag instead of true, so
                        // foreground and background loads report a failed reply differently to the
                        // request layer.
                        return _background;
                    }

                    // A missing buddy_list becomes an empty list, which leads to the "No friends
                    // yet" text.
                    System.Collections.Generic.List<WWWResponse.BuddyPlayer> friends =
                        new System.Collections.Generic.List<WWWResponse.BuddyPlayer>(
                            _response.buddy_list ?? new WWWResponse.BuddyPlayer[0]);
                    // Online players come first (the larger online value sorts earlier), then
                    // names compare case-insensitively: an online "bob" precedes an offline "Amy",
                    // and two online players "amy" and "Bob" sort amy first.
                    friends.Sort(delegate(WWWResponse.BuddyPlayer _a, WWWResponse.BuddyPlayer _b)
                    {
                        if (_a.online != _b.online)
                        {
                            return _b.online.CompareTo(_a.online);
                        }

                        return string.Compare(_a.GetUserName(), _b.GetUserName(), System.StringComparison.OrdinalIgnoreCase);
                    });

                    // Large lists rebuild a hundred rows at once. Draw them when no
                    // scrolling is in flight, and never after leaving the page.
                    FriendsScreen.pendingFriends = friends;
                    // A newer reply overwrites any list still waiting, so only the latest one is
                    // painted; if the view is scrolling, a later call to ApplyPendingFriends must
                    // finish the job.
                    FriendsScreen.ApplyPendingFriends();
                    return true;
                },
                _background))
                .AddSid(),
            _background);
    }

    /// <summary>
    /// Paints the friend list once scrolling has settled.
    /// </summary>
    public static void ApplyPendingFriends()
    {
        // Any failed condition leaves the list pending rather than dropping it, so a later call
        // can still paint it.
        if (FriendsScreen.pendingFriends == null || !FriendsScreen.IsOpen
            || FriendsScreen.page != FriendsUI.PageEnum.FriendsList
            || TeamPlay.RoomOpen)
        {
            return;
        }

        UnityEngine.Transform root = FriendsScreen.PageRoot(FriendsUI.PageEnum.FriendsList);
        if (root == null)
        {
            return;
        }

        UnityEngine.Transform scrollTransform = root.Find("Scroll");
        UIScrollView scroll = scrollTransform == null ? null : scrollTransform.GetComponent<UIScrollView>();
        // While the view is moving, nothing is rebuilt; the list stays in pendingFriends.
        if (scroll != null && scroll.isScrolling)
        {
            return;
        }

        System.Collections.Generic.List<WWWResponse.BuddyPlayer> friends = FriendsScreen.pendingFriends;
        // Taking the list and clearing the field before painting ensures each fetched list is
        // painted at most once.
        FriendsScreen.pendingFriends = null;

        FriendsScreen.SetTitle(
            root,
            TeamPlay.Text("TEAMPLAY_FRIENDS", "Friends"),
            string.Format("( {0} / {1} )", friends.Count, MAX_FRIENDS));
        FriendsScreen.Show(
            root,
            FriendsUI.PageEnum.FriendsList,
            friends,
            friends.Count == 0 ? TeamPlay.Text("TEAMPLAY_NO_FRIENDS", "No friends yet. Search for a player name.") : null);
    }

    /// <summary>
    /// Fetches incoming friend requests, with the same stale-reply guard as the friend list.
    /// </summary>
    private static void LoadRequests(bool _background = false)
    {
        int bound = FriendsScreen.generation;
        FriendsScreen.RequestList(
            WWWHelper.Create<WWWResponse.GetRequestedBuddyList>(
                WWWPacket.getrequestedbuddylist,
                TeamPlay.Bind<WWWResponse.GetRequestedBuddyList>(
                    delegate(WWWResponse.GetRequestedBuddyList _response)
                {
                    if (bound != FriendsScreen.generation
                        || FriendsScreen.page != FriendsUI.PageEnum.RequestList
                        || !FriendsScreen.IsOpen)
                    {
                        return true;
                    }

                    if (!WWWError.IsSuccess(_response))
                    {
                        return _background;
                    }

                    System.Collections.Generic.List<WWWResponse.BuddyPlayer> requests =
                        new System.Collections.Generic.List<WWWResponse.BuddyPlayer>(
                            _response.rbox_list ?? new WWWResponse.BuddyPlayer[0]);

                    // The request count is pushed to TeamPlay before the page root is checked, so
                    // it updates even if the page container cannot be found.
                    TeamPlay.SetFriendRequestCount(requests.Count);

                    UnityEngine.Transform root = FriendsScreen.PageRoot(FriendsUI.PageEnum.RequestList);
                    if (root == null)
                    {
                        return true;
                    }

                    // Requests have no cap, so the title shows just the count, e.g. "( 3 )".
                    FriendsScreen.SetTitle(
                        root,
                        TeamPlay.Text("TEAMPLAY_REQUESTS", "Friend Requests"),
                        string.Format("( {0} )", requests.Count));
                    FriendsScreen.Show(
                        root,
                        FriendsUI.PageEnum.RequestList,
                        requests,
                        requests.Count == 0 ? TeamPlay.Text("TEAMPLAY_NO_REQUESTS", "No friend requests right now.") : null);
                    return true;
                },
                _background))
                .AddSid(),
            _background);
    }

    /// <summary>
    /// Background loads get BACKGROUND priority and are marked silent; foreground loads keep the
    /// request defaults. The request is sent in both cases.
    /// </summary>
    private static void RequestList(WWWRequest _request, bool _background)
    {
        if (_background)
        {
            _request.SetPriority(PriorityEnum.BACKGROUND).SetSilent();
        }

        _request.Request();
    }

    /// <summary>
    /// Sets the hint text of the search field and, if the field has no collider of either kind,
    /// adds a 2D box so it can receive taps.
    /// </summary>
    private static void SetupSearch(UnityEngine.Transform _root)
    {
        UnityEngine.Transform inputTransform = _root.Find("Input (Input)");
        CustomInput input = inputTransform == null ? null : inputTransform.GetComponent<CustomInput>();
        if (input == null)
        {
            return;
        }

        input.defaultText = TeamPlay.Text("TEAMPLAY_SEARCH_HINT", "Player name");

        // Checking for an existing collider keeps repeated opens of the add page from stacking
        // colliders.
        if (input.GetComponent<UnityEngine.Collider2D>() == null
            && input.GetComponent<UnityEngine.Collider>() == null)
        {
            UnityEngine.BoxCollider2D box = input.gameObject.AddComponent<UnityEngine.BoxCollider2D>();
            UnityEngine.Transform background = inputTransform.Find("BTN_BG (Sprite)");
            UIWidget widget = background == null ? null : background.GetComponent<UIWidget>();
            // The box follows the BTN_BG sprite's offset and size; without that widget it falls
            // back to 630 by 61 centred on the field.
            box.offset = background == null ? UnityEngine.Vector2.zero : (UnityEngine.Vector2)background.localPosition;
            box.size = widget == null
                ? new UnityEngine.Vector2(630f, 61f)
                : new UnityEngine.Vector2(widget.width, widget.height);
        }
    }

    /// <summary>
    /// Clears recent and sends one nick lookup for every last-match player with a non-empty nick.
    /// Each reply that finds a real user other than the local player is added and triggers a
    /// repaint, so the list grows in the order replies arrive.
    /// </summary>
    private static void LoadRecent()
    {
        FriendsScreen.recent.Clear();
        int bound = FriendsScreen.generation;
        for (int i = 0; i < TeamPlay.LastPlayers.Count; i++)
        {
            string nick = TeamPlay.LastPlayers[i].nick;
            if (string.IsNullOrEmpty(nick))
            {
                continue;
            }

            WWWHelper.Create<WWWResponse.BuddySearch>(
                WWWPacket.searchplayerbynick,
                TeamPlay.Bind<WWWResponse.BuddySearch>(
                    delegate(WWWResponse.BuddySearch _response)
                    {
                        // Only the generation is checked, not the page; ShowAdd itself returns
                        // when the add page is not current.
                        if (bound != FriendsScreen.generation)
                        {
                            return true;
                        }

                        if (WWWError.IsSuccess(_response)
                            && _response.user_info.usn != 0L
                            && _response.user_info.usn != MainSystem.user.Usn)
                        {
                            // Replies from an earlier LoadRecent in the same generation are still
                            // accepted, so removing by usn first keeps one entry per player.
                            FriendsScreen.recent.RemoveAll(
                                delegate(WWWResponse.BuddyPlayer _p) { return _p.usn == _response.user_info.usn; });
                            FriendsScreen.recent.Add(_response.user_info);
                            // Clearing the signature makes ShowAdd rebuild even though the add
                            // page never compares signatures for unchanged data.
                            FriendsScreen.shown = null;
                            FriendsScreen.ShowAdd();
                        }

                        return true;
                    },
                    false))
                    .AddSid()
                    .Add("nick", nick)
                    .Request();
        }
    }

    /// <summary>
    /// Looks up one player by nick. The input is trimmed first, so " Bob " searches "Bob", and
    /// blank input only shows a toast without sending any request.
    /// </summary>
    public static void Search(string _nick)
    {
        string nick = (_nick ?? string.Empty).Trim();
        if (nick.Length == 0)
        {
            TeamPlay.Toast("TEAMPLAY_ERR_NICK", "Enter a player name.");
            return;
        }

        int bound = FriendsScreen.generation;
        WWWHelper.Create<WWWResponse.BuddySearch>(
            WWWPacket.searchplayerbynick,
            TeamPlay.Bind<WWWResponse.BuddySearch>(
                delegate(WWWResponse.BuddySearch _response)
            {
                if (bound != FriendsScreen.generation)
                {
                    return true;
                }

                // A failed reply and a usn of 0 are both reported as "not found".
                if (!WWWError.IsSuccess(_response) || _response.user_info.usn == 0L)
                {
                    TeamPlay.Toast("TEAMPLAY_NOT_FOUND", "No player with that name.");
                    return true;
                }

                if (_response.user_info.usn == MainSystem.user.Usn)
                {
                    TeamPlay.Toast("TEAMPLAY_ERR_SELF", "That is you.");
                    return true;
                }

                // Storing the result makes the add page switch from last-match players to this
                // single player until Setup clears it.
                FriendsScreen.found = _response.user_info;
                FriendsScreen.shown = null;
                FriendsScreen.ShowAdd();
                return true;
            },
            false))
            .AddSid()
            .Add("nick", nick)
            .Request();
    }

    /// <summary>
    /// Paints the add page from found if it is set, otherwise from a copy of recent; it returns
    /// while another page is current or the container is missing.
    /// </summary>
    private static void ShowAdd()
    {
        UnityEngine.Transform root = FriendsScreen.PageRoot(FriendsUI.PageEnum.AddFriends);
        if (root == null || FriendsScreen.page != FriendsUI.PageEnum.AddFriends)
        {
            return;
        }

        System.Collections.Generic.List<WWWResponse.BuddyPlayer> list =
            new System.Collections.Generic.List<WWWResponse.BuddyPlayer>();
        string title;
        if (FriendsScreen.found != null)
        {
            list.Add(FriendsScreen.found.Value);
            title = TeamPlay.Text("TEAMPLAY_SEARCH_RESULT", "Search result");
        }
        else
        {
            list.AddRange(FriendsScreen.recent);
            title = TeamPlay.Text("TEAMPLAY_RECENT", "Players from your last match");
        }

        FriendsScreen.SetTitle(root, title, string.Empty);
        FriendsScreen.Show(
            root,
            FriendsUI.PageEnum.AddFriends,
            list,
            list.Count == 0 ? TeamPlay.Text("TEAMPLAY_SEARCH_NONE", "Search for a player by name to send a friend request.") : null);
    }

    /// <summary>
    /// Shows or hides the empty-state text, then rebuilds the grid rows unless the signature equals
    /// the drawn one and the grid already holds as many children as the list.
    /// </summary>
    private static void Show(UnityEngine.Transform _root, FriendsUI.PageEnum _type, System.Collections.Generic.List<WWWResponse.BuddyPlayer> _list, string _none)
    {
        SetNone(_root, _none);

        UnityEngine.Transform gridTransform = _root.Find("Scroll/Grid");
        UIGrid grid = gridTransform == null ? null : gridTransform.GetComponent<UIGrid>();
        if (grid == null)
        {
            return;
        }

        string signature = FriendsScreen.Signature(_type, _list);
        if (signature == FriendsScreen.shown && gridTransform.childCount == _list.Count)
        {
            return;
        }

        // Read before shown is overwritten: a null signature means this is the first paint since
        // Open or a reset, which later picks ResetPosition over clamping.
        bool firstBuild = FriendsScreen.shown == null;
        FriendsScreen.shown = signature;

        UnityEngine.Transform scrollTransform = _root.Find("Scroll");
        UIScrollView scroll = scrollTransform == null ? null : scrollTransform.GetComponent<UIScrollView>();
        if (scroll == null)
        {
            UnityEngine.Debug.LogWarning("[friends] scroll view not found");
        }

        for (int i = gridTransform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Transform existing = gridTransform.GetChild(i);
            // Destroy only takes effect at the end of the frame, so rows are detached first;
            // otherwise childCount and Reposition below would still count the old rows.
            existing.SetParent(null, false);
            UnityEngine.Object.Destroy(existing.gameObject);
        }

        UnityEngine.GameObject template = ResourceManager.Load<UnityEngine.GameObject>(FriendsScreen.ROW_PREFAB, false);
        if (template == null)
        {
            return;
        }

        for (int i = 0; i < _list.Count; i++)
        {
            UnityEngine.GameObject go = NGUITools.AddChild(grid.gameObject, template);
            // Zero-padded names such as Row_009 and Row_010 sort correctly under the alphabetic
            // grid sorting set below, which keeps rows in list order.
            go.name = string.Format("Row_{0:000}", i);
            go.SetActive(true);

            FriendsUI.FriendsItem row = go.GetComponent<FriendsUI.FriendsItem>();
            WWWResponse.BuddyPlayer data = _list[i];
            try
            {
                // A row whose UpdateUI throws is logged and still decorated, so one bad entry does
                // not stop the rest of the list.
                row.UpdateUI(_type, data);
            }
            catch (System.Exception _e)
            {
                UnityEngine.Debug.LogWarning("[friends] row " + data.usn + ": " + _e.Message);
            }

            FriendsScreen.Decorate(go, _type, data);

            // Make every child a drag handle too. Colliders without UIDragScrollView
            // swallow the touch and stop the list from moving.
            UnityEngine.Transform bg = go.transform.Find("Master_Name (Label)/BG (Sprite)");
            if (scroll != null)
            {
                if (bg != null)
                {
                    // The name background gets a collider so dragging on the empty part of a row
                    // also moves the list.
                    NGUITools.AddWidgetCollider(bg.gameObject);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[friends] row background not found; scrolling may be limited");
                }

                foreach (UnityEngine.Collider2D collider in go.GetComponentsInChildren<UnityEngine.Collider2D>(true))
                {
                    // Both 2D and 3D colliders are covered, since prefab and added parts may use
                    // either kind.
                    FriendsScreen.ForwardScroll(collider.gameObject, scroll);
                }

                foreach (UnityEngine.Collider collider in go.GetComponentsInChildren<UnityEngine.Collider>(true))
                {
                    FriendsScreen.ForwardScroll(collider.gameObject, scroll);
                }
            }
        }

        grid.sorting = UIGrid.Sorting.Alphabetic;
        grid.Reposition();
        if (scroll != null)
        {
            // Let UIScrollView recount its content before it clamps.
            scroll.InvalidateBounds();

            // A first paint of a smaller list must not strand the view above it.
            if (firstBuild)
            {
                scroll.ResetPosition();
            }
            else
            {
                scroll.RestrictWithinBounds(true);
            }
        }
    }

    /// <summary>
    /// Reuses an existing UIDragScrollView or adds one, then points it at the list's scroll view;
    /// repeat calls on the same object add nothing.
    /// </summary>
    private static void ForwardScroll(UnityEngine.GameObject _target, UIScrollView _scroll)
    {
        UIDragScrollView forwarder = _target.GetComponent<UIDragScrollView>();
        if (forwarder == null)
        {
            forwarder = _target.AddComponent<UIDragScrollView>();
        }

        forwarder.scrollView = _scroll;
    }

    /// <summary>
    /// Builds a string of every value that changes how rows look: the page, the party id and kind,
    /// and for each row usn, online, busy, relation, tier, level and both outgoing invite ids, e.g.
    /// "42,1,0,friend,…,0,0;". A change in any of them forces Show to rebuild; changes to other
    /// fields, such as the name, do not.
    /// </summary>
    private static string Signature(FriendsUI.PageEnum _type, System.Collections.Generic.List<WWWResponse.BuddyPlayer> _list)
    {
        System.Text.StringBuilder signature = new System.Text.StringBuilder();
        signature.Append((int)_type).Append(';');

        WWWResponse.PartyState party = TeamPlay.Party;
        if (party != null)
        {
            // Party id and kind are appended with no separator between them.
            signature.Append(party.party_id).Append(party.kind).Append(';');
        }

        for (int i = 0; i < _list.Count; i++)
        {
            WWWResponse.BuddyPlayer row = _list[i];
            signature.Append(row.usn).Append(',')
                .Append(row.online).Append(',')
                .Append(row.busy).Append(',')
                .Append(row.relation).Append(',')
                .Append(row.tier_code).Append(',')
                .Append(row.lv).Append(',')
                .Append(FriendsScreen.OutgoingInvite(row.usn, "friendly_1v1")).Append(',')
                .Append(FriendsScreen.OutgoingInvite(row.usn, "ranked_2v2")).Append(';');
        }

        return signature.ToString();
    }

    /// <summary>
    /// Returns the id of the first invite of this kind sent by the local player to the given usn,
    /// or 0 when there is none or no party info is loaded; callers treat 0 as "not invited".
    /// </summary>
    private static long OutgoingInvite(long _usn, string _kind)
    {
        WWWResponse.PartyInfo info = TeamPlay.Info;
        if (info == null || info.invites == null)
        {
            return 0L;
        }

        for (int i = 0; i < info.invites.Length; i++)
        {
            WWWResponse.PartyInviteInfo invite = info.invites[i];
            if (invite.sender == MainSystem.user.Usn
                && invite.recipient == _usn
                && invite.kind == _kind)
            {
                return invite.invite_id;
            }
        }

        return 0L;
    }

    /// <summary>
    /// True only while the local party is of the ranked_2v2 kind and its member list contains the
    /// usn.
    /// </summary>
    private static bool TeamedWith(long _usn)
    {
        WWWResponse.PartyState party = TeamPlay.Party;
        if (party == null || party.kind != "ranked_2v2" || party.members == null)
        {
            return false;
        }

        return System.Array.IndexOf(party.members, _usn) >= 0;
    }

    /// <summary>
    /// Restyles one built row and adds the buttons for its page. The prefab's own buttons are all
    /// hidden; the first one whose name starts with 03_Battle is kept as the template for new
    /// buttons.
    /// </summary>
    private static void Decorate(UnityEngine.GameObject _row, FriendsUI.PageEnum _type, WWWResponse.BuddyPlayer _data)
    {
        UnityEngine.Transform row = _row.transform;
        UnityEngine.Transform buttonTransform = row.Find("Button (Table)");
        UnityEngine.GameObject battleTemplate = null;
        if (buttonTransform != null)
        {
            UITable prefabTable = buttonTransform.GetComponent<UITable>();
            if (prefabTable != null)
            {
                // The table is disabled so its layout does not move the buttons that are placed by
                // hand at the end of this method.
                prefabTable.enabled = false;
            }

            foreach (UnityEngine.Transform child in buttonTransform)
            {
                if (battleTemplate == null && child.name.StartsWith("03_Battle"))
                {
                    battleTemplate = child.gameObject;
                }
                child.gameObject.SetActive(false);
            }
        }

        UnityEngine.Transform tier = row.Find("Tier (Sprite)");
        if (tier != null)
        {
            // Tier icon is drawn at 80% size.
            tier.localScale = UnityEngine.Vector3.one * 0.8f;
        }

        UnityEngine.Transform nameRow = row.Find("Master_Name (Label)");
        if (nameRow != null)
        {
            nameRow.GetComponent<UILabel>().width = 300;
            nameRow.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ShrinkContent;

            UnityEngine.Transform clan = nameRow.Find("Clan_name (Label)");
            if (clan != null)
            {
                clan.GetComponent<UILabel>().width = 230;
                clan.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ShrinkContent;
            }

            UnityEngine.Transform line = nameRow.Find("Line (Sprite)");
            if (line != null)
            {
                // The separator line shows only when the player has a clan name.
                line.gameObject.SetActive(!string.IsNullOrEmpty(_data.GetClanName()));
            }
        }

        FriendsScreen.Move(row.Find("Rank_Point (Sprite)"), -20f);

        // Matched by prefix because these child names may carry quote or space characters around
        // them.
        UnityEngine.Transform online = FriendsScreen.FindPrefix(row, "Online");
        UnityEngine.Transform offline = FriendsScreen.FindPrefix(row, "Offline");
        FriendsScreen.Move(online, 100f);
        FriendsScreen.Move(offline, 100f);

        UILabel onlineLabel = FriendsScreen.Label(online);
        UILabel offlineLabel = FriendsScreen.Label(offline);

        // Only online equal to 1 counts as online; busy equal to 1 selects the orange dot and the
        // "In a match" text.
        bool isOnline = _data.online == 1;
        if (online != null)
        {
            online.gameObject.SetActive(isOnline);
            UISprite dot = online.GetComponent<UISprite>();
            if (dot != null)
            {
                dot.color = _data.busy == 1 ? FriendsScreen.Busy : FriendsScreen.Green;
            }
        }

        if (onlineLabel != null)
        {
            TeamPlayUi.StripLocalize(onlineLabel.gameObject);
            onlineLabel.width = 120;
            onlineLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            onlineLabel.text = _data.busy == 1
                ? TeamPlay.Text("TEAMPLAY_STATUS_BUSY", "In a match")
                : TeamPlay.Text("TEAMPLAY_STATUS_ONLINE", "Online");
        }

        if (offline != null)
        {
            offline.gameObject.SetActive(!isOnline);
        }

        if (offlineLabel != null)
        {
            TeamPlayUi.StripLocalize(offlineLabel.gameObject);
            offlineLabel.width = 120;
            offlineLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            offlineLabel.text = TeamPlay.Text("TEAMPLAY_STATUS_OFFLINE", "Offline");
        }

        // Without a button template or an online label to copy text style from, the row keeps only
        // its status and gets no actions.
        if (battleTemplate == null || onlineLabel == null)
        {
            return;
        }

        long usn = _data.usn;
        string nick = _data.GetUserName();
        System.Collections.Generic.List<UnityEngine.GameObject> actions = new System.Collections.Generic.List<UnityEngine.GameObject>();

        switch (_type)
        {
            case FriendsUI.PageEnum.FriendsList:
                // The battle slot shows INVITED, which cancels the pending friendly invite, when
                // one exists; otherwise it shows BATTLE, drawn light for offline friends. The
                // invite id is captured when the row is built, and a rebuild follows every change
                // because the signature includes it.
                if (TeamPlay.RoomsOn)
                {
                    long outgoing = FriendsScreen.OutgoingInvite(usn, "friendly_1v1");
                    if (outgoing != 0L)
                    {
                        actions.Add(FriendsScreen.Button(
                            battleTemplate,
                            onlineLabel,
                            row,
                            TeamPlay.Text("TEAMPLAY_INVITED_MARK", "INVITED"),
                            "button_new_light",
                            112,
                            delegate()
                            {
                                TeamPlay.PartyCall(WWWPacket.partycancelinvite, outgoing, FriendsScreen.Changed);
                            }));
                    }
                    else
                    {
                        actions.Add(FriendsScreen.Button(
                            battleTemplate,
                            onlineLabel,
                            row,
                            TeamPlay.Text("TEAMPLAY_BATTLE", "BATTLE"),
                            isOnline ? "button_new_01" : "button_new_light",
                            112,
                            delegate()
                            {
                                // The status checked is the one loaded with the row, so a friend
                                // who went offline since the last load still passes here.
                                if (!FriendsScreen.Available(_data))
                                {
                                    return;
                                }

                                TeamPlay.Invite(usn, "friendly_1v1", FriendsScreen.Changed);
                            }));
                    }
                }

                // The team slot needs both ranked play and parties: LEAVE TEAM when already
                // teamed, INVITED to cancel a pending ranked invite, otherwise TEAM UP.
                if (TeamPlay.RankedOn && TeamPlay.PartiesOn)
                {
                    long outgoing = FriendsScreen.OutgoingInvite(usn, "ranked_2v2");
                    if (FriendsScreen.TeamedWith(usn))
                    {
                        actions.Add(FriendsScreen.Button(
                            battleTemplate,
                            onlineLabel,
                            row,
                            TeamPlay.Text("TEAMPLAY_LEAVE_TEAM", "LEAVE TEAM"),
                            "button_new_dark",
                            112,
                            delegate()
                            {
                                FriendsScreen.AskLeaveTeam(nick);
                            }));
                    }
                    else if (outgoing != 0L)
                    {
                        actions.Add(FriendsScreen.Button(
                            battleTemplate,
                            onlineLabel,
                            row,
                            TeamPlay.Text("TEAMPLAY_INVITED_MARK", "INVITED"),
                            "button_new_light",
                            112,
                            delegate()
                            {
                                TeamPlay.PartyCall(WWWPacket.partycancelinvite, outgoing, FriendsScreen.Changed);
                            }));
                    }
                    else
                    {
                        actions.Add(FriendsScreen.Button(
                            battleTemplate,
                            onlineLabel,
                            row,
                            TeamPlay.Text("TEAMPLAY_TEAM_UP", "TEAM UP"),
                            isOnline ? "button_new_yellow" : "button_new_light",
                            112,
                            delegate()
                            {
                                if (!FriendsScreen.Available(_data))
                                {
                                    return;
                                }

                                TeamPlay.Invite(usn, "ranked_2v2", FriendsScreen.Changed);
                            }));
                    }
                }

                // Every friend row gets a narrow X button whose removal waits for a confirmation
                // popup.
                actions.Add(FriendsScreen.Button(
                    battleTemplate,
                    onlineLabel,
                    row,
                    "X",
                    "button_new_dark",
                    56,
                    delegate()
                    {
                        FriendsScreen.AskRemove(usn, nick);
                    }));
                break;

            // Request rows get Accept and a narrow X for reject; both end in Changed, which
            // reloads the requests.
            case FriendsUI.PageEnum.RequestList:
                actions.Add(FriendsScreen.Button(
                    battleTemplate,
                    onlineLabel,
                    row,
                    TeamPlay.Text("TEAMPLAY_ACCEPT", "Accept"),
                    "button_new_01",
                    112,
                    delegate()
                    {
                        TeamPlay.FriendCall(WWWPacket.acceptbuddy, usn, delegate()
                        {
                            TeamPlay.Toast("TEAMPLAY_FRIEND_ADDED", "You are now friends.");
                            FriendsScreen.Changed();
                        });
                    }));
                actions.Add(FriendsScreen.Button(
                    battleTemplate,
                    onlineLabel,
                    row,
                    "X",
                    "button_new_dark",
                    56,
                    delegate()
                    {
                        TeamPlay.FriendCall(WWWPacket.rejectbuddy, usn, FriendsScreen.Changed);
                    }));
                break;

            case FriendsUI.PageEnum.AddFriends:
                // A missing relation is treated as empty, so that player gets the Add button.
                string relation = _data.relation ?? string.Empty;
                if (relation == "friend")
                {
                    actions.Add(FriendsScreen.Status(onlineLabel, row, TeamPlay.Text("TEAMPLAY_ALREADY", "Friend")));
                }
                else if (relation == "sent")
                {
                    actions.Add(FriendsScreen.Status(onlineLabel, row, TeamPlay.Text("TEAMPLAY_PENDING", "Request sent")));
                }
                else if (relation == "received")
                {
                    actions.Add(FriendsScreen.Button(
                        battleTemplate,
                        onlineLabel,
                        row,
                        TeamPlay.Text("TEAMPLAY_ACCEPT", "Accept"),
                        "button_new_01",
                        112,
                        delegate()
                        {
                            TeamPlay.FriendCall(WWWPacket.acceptbuddy, usn, delegate()
                            {
                                TeamPlay.Toast("TEAMPLAY_FRIEND_ADDED", "You are now friends.");
                                // After accepting from the add page, the player is looked up again
                                // so the row shows the new relation.
                                FriendsScreen.Research(usn);
                            });
                        }));
                }
                else
                {
                    // The last room is sent with the request only when this player was in the last
                    // match; otherwise the room is null.
                    bool fromLastMatch = TeamPlay.LastPlayers.Exists(
                        delegate(TeamPlayPlayer _p) { return _p.usn == usn; });
                    string room = fromLastMatch ? TeamPlay.LastRoom : null;
                    actions.Add(FriendsScreen.Button(
                        battleTemplate,
                        onlineLabel,
                        row,
                        TeamPlay.Text("TEAMPLAY_ADD", "Add"),
                        "button_new_01",
                        112,
                        delegate()
                        {
                            TeamPlay.FriendRequest(usn, room, delegate()
                            {
                                FriendsScreen.Research(usn);
                            });
                        }));
                }
                break;
        }

        // Actions are laid out from right to left, ending at x 539 with 8 units between them. For
        // widths 112, 112, 56 the X is centred at 511, the next at 419 and the first at 299. A
        // widget-less action counts as 112 wide, and status labels count as their width of 160.
        float right = 539f;
        for (int i = actions.Count - 1; i >= 0; i--)
        {
            UIWidget widget = actions[i].GetComponent<UIWidget>();
            int width = widget == null ? 112 : widget.width;
            actions[i].transform.localPosition = new UnityEngine.Vector3(right - (width * 0.5f), 0f, 0f);
            right -= width + 8;
        }
    }

    /// <summary>
    /// Returns the first direct child whose name, after trimming quotes and spaces from both ends,
    /// starts with the prefix, or null.
    /// </summary>
    private static UnityEngine.Transform FindPrefix(UnityEngine.Transform _root, string _prefix)
    {
        foreach (UnityEngine.Transform child in _root)
        {
            if (child.name.Trim(new[] { '\'', ' ' }).StartsWith(_prefix))
            {
                return child;
            }
        }

        return null;
    }

    private static UILabel Label(UnityEngine.Transform _root)
    {
        // Finds the first label on the object or its children, inactive ones included; null for a
        // null root.
        return _root == null ? null : _root.GetComponentInChildren<UILabel>(true);
    }

    /// <summary>
    /// Sets only the local x, keeping y and z; a null transform is ignored.
    /// </summary>
    private static void Move(UnityEngine.Transform _transform, float _x)
    {
        if (_transform == null)
        {
            return;
        }

        UnityEngine.Vector3 local = _transform.localPosition;
        _transform.localPosition = new UnityEngine.Vector3(_x, local.y, local.z);
    }

    /// <summary>
    /// Clones the button template under the row, strips its copied children, restyles its sprite as
    /// a sliced background of the given width and height 60, and adds a centred text label cloned
    /// from the row's online label.
    /// </summary>
    private static UnityEngine.GameObject Button(UnityEngine.GameObject _template, UILabel _labelTemplate, UnityEngine.Transform _row, string _text, string _sprite, int _width, System.Action _onClick)
    {
        UnityEngine.GameObject button = NGUITools.AddChild(_row.gameObject, _template);
        button.name = "Action_" + _text;
        button.SetActive(true);

        // Copying the template also copied its old child.
        for (int i = button.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(button.transform.GetChild(i).gameObject);
        }

        UISprite background = button.GetComponent<UISprite>();
        if (background != null)
        {
            background.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            background.spriteName = _sprite;
            background.type = UIBasicSprite.Type.Sliced;
            background.color = UnityEngine.Color.white;
            background.width = _width;
            background.height = 60;
            // The collider is refitted after resizing so the tap area matches the new width.
            NGUITools.UpdateWidgetCollider(button);
        }

        UnityEngine.GameObject labelObject = NGUITools.AddChild(button, _labelTemplate.gameObject);
        labelObject.name = "Text";
        UILabel label = labelObject.GetComponent<UILabel>();
        TeamPlayUi.StripLocalize(labelObject);
        label.pivot = UIWidget.Pivot.Center;
        labelObject.transform.localPosition = UnityEngine.Vector3.zero;
        label.alignment = NGUIText.Alignment.Center;
        label.overflowMethod = UILabel.Overflow.ShrinkContent;
        // Text gets 8 units of padding on each side: a 112 wide button has a 96 wide label, a 56
        // wide one a 40 wide label.
        label.width = _width - 16;
        label.height = 30;
        label.fontSize = 24;
        label.color = UnityEngine.Color.white;
        label.effectStyle = UILabel.Effect.Shadow;
        // The label sits two depth steps above the background, or at 6 when the button has no
        // sprite, so the text draws over it.
        label.depth = (background != null ? background.depth : 4) + 2;
        label.text = _text;

        TeamPlayUi.SetClick(button, _onClick);
        return button;
    }

    /// <summary>
    /// Adds a grey, non-clickable label 160 wide in the action slot, used on the add page for
    /// players who are already friends or already requested.
    /// </summary>
    private static UnityEngine.GameObject Status(UILabel _labelTemplate, UnityEngine.Transform _row, string _text)
    {
        UnityEngine.GameObject labelObject = NGUITools.AddChild(_row.gameObject, _labelTemplate.gameObject);
        labelObject.name = "Status";
        UILabel label = labelObject.GetComponent<UILabel>();

        TeamPlayUi.StripLocalize(labelObject);
        label.pivot = UIWidget.Pivot.Center;
        labelObject.transform.localPosition = UnityEngine.Vector3.zero;
        label.alignment = NGUIText.Alignment.Center;
        label.overflowMethod = UILabel.Overflow.ShrinkContent;
        label.width = 160;
        label.height = 30;
        label.fontSize = 24;
        label.color = FriendsScreen.Grey;
        label.text = _text;
        return labelObject;
    }

    /// <summary>
    /// Checks online status before busy, so an offline player only gets the offline toast.
    /// </summary>
    private static bool Available(WWWResponse.BuddyPlayer _data)
    {
        if (_data.online != 1)
        {
            TeamPlay.Toast("TEAMPLAY_ERR_OFFLINE", "Your friend is offline.");
            return false;
        }

        if (_data.busy == 1)
        {
            TeamPlay.Toast("TEAMPLAY_ERR_BUSY", "Your friend is in a match or searching.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Asks for confirmation first; only the Remove choice sends removebuddy, and on completion the
    /// page is reloaded through Changed.
    /// </summary>
    private static void AskRemove(long _usn, string _nick)
    {
        MainSystem.ui.main.Popup.CreatePopup(
            AlertEnum.YES_NO,
            string.Format(TeamPlay.Text("TEAMPLAY_REMOVE_CONFIRM", "Remove {0} from your friends?"), _nick),
            false,
            TeamPlay.Bind(delegate()
            {
                TeamPlay.FriendCall(WWWPacket.removebuddy, _usn, FriendsScreen.Changed);
            }),
            null,
            null,
            null).SetButtonLabels(
                TeamPlay.Text("TEAMPLAY_REMOVE", "Remove"),
                TeamPlay.Text("TEAMPLAY_CANCEL", "Cancel"));
    }

    /// <summary>
    /// After confirmation, leaves the party with id 0, refreshes party info, and then reloads, so
    /// team buttons reflect the new party state; the nick is only used in the prompt.
    /// </summary>
    private static void AskLeaveTeam(string _nick)
    {
        MainSystem.ui.main.Popup.CreatePopup(
            AlertEnum.YES_NO,
            string.Format(TeamPlay.Text("TEAMPLAY_LEAVE_TEAM_ASK", "Stop teaming up with {0}?"), _nick),
            false,
            TeamPlay.Bind(delegate()
            {
                TeamPlay.PartyCall(WWWPacket.partyleave, 0L, delegate()
                {
                    TeamPlay.RequestInfo(delegate(WWWResponse.PartyInfo _info)
                    {
                        FriendsScreen.Changed();
                    });
                });
            }),
            null,
            null,
            null).SetButtonLabels(
                TeamPlay.Text("TEAMPLAY_LEAVE", "Leave"),
                TeamPlay.Text("TEAMPLAY_STAY", "Stay"));
    }

    /// <summary>
    /// Reloads the current page with a reset. When parties are enabled, party info is refreshed
    /// first, so the signature and the invite and team checks already see the new party state when
    /// rows are rebuilt.
    /// </summary>
    private static void Changed()
    {
        if (!TeamPlay.PartiesOn)
        {
            FriendsScreen.Reload(true);
            return;
        }

        TeamPlay.RequestInfo(delegate(WWWResponse.PartyInfo _info)
        {
            FriendsScreen.Reload(true);
        });
    }

    /// <summary>
    /// Refreshes the row for one player after a friend action on the add page.
    /// </summary>
    private static void Research(long _usn)
    {
        if (FriendsScreen.found != null && FriendsScreen.found.Value.usn == _usn)
        {
            // If that player is the held search result, the same nick is searched again, passed
            // through WWWHelper.UrlDecode first, to fetch the new relation.
            FriendsScreen.Search(WWWHelper.UrlDecode(FriendsScreen.found.Value.nick));
            return;
        }

        FriendsScreen.recent.RemoveAll(
            delegate(WWWResponse.BuddyPlayer _p) { return _p.usn == _usn; });
        // Otherwise all last-match lookups are restarted; LoadRecent empties the list, so the
        // reload paints whatever is present and later replies fill the rest in.
        FriendsScreen.LoadRecent();
        FriendsScreen.Reload(true);
    }
}
