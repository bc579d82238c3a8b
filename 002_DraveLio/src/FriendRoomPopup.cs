/*
 * Turns a friendship-battle creation popup into a two-seat room view and keeps it in step with
 * TeamPlay.Room. Open creates the popup, attaches this component and builds it, and the static
 * current field lets Refresh and CloseIfOpen reach that instance. Deck picks, ready presses and
 * level switches only record a wanted value and call PumpRoomActions, which sends at most one room
 * request at a time. Each reply clears the busy flags, re-renders and pumps again. Render combines
 * server state with the queued and in-flight values, so the popup shows a requested setting before
 * the server confirms it.
 */
using System;
using ClanUI;
using UnityEngine;

public class FriendRoomPopup : MonoBehaviour
{
    /// <summary>
    /// Level-setting indices shared by SelectedLevelSetting, Render and OnLevelSwitch;
    /// OnLevelSwitch steps through them in this order and wraps back to OwnLevels.
    /// </summary>
    const int OwnLevels = 0;
    const int EqualLevels = 1;
    const int MaxLevels = 2;

    /// <summary>
    /// The one open instance. Open refuses to build a second while this is set, and Close and
    /// OnDestroy clear it only if it still points at their own instance.
    /// </summary>
    static FriendRoomPopup current;
    FriendshipBattle_CreatePopup popup;
    Side mine;
    Side friend;
    GameObject readyButton;
    GameObject leaveButton;
    GameObject levelButton;
    /// <summary>
    /// -1 means nothing is queued; otherwise this is the value PumpRoomActions will send next for
    /// ready (0 or 1) or for the level setting.
    /// </summary>
    int pendingReady = -1;
    int pendingLevels = -1;
    /// <summary>
    /// Level value of the request now in flight, or -1. SelectedLevelSetting shows it until the
    /// reply arrives.
    /// </summary>
    int submittingLevels = -1;
    int selectedDeck;
    /// <summary>
    /// True while a RoomCall is outstanding; PumpRoomActions sends nothing while it is set.
    /// </summary>
    bool busy;
    /// <summary>
    /// True only while a ready request is in flight; it blocks deck selection, leaving and level
    /// switching, and disables the buttons.
    /// </summary>
    bool submittingReady;
    /// <summary>
    /// Deck whose change request failed while the server had no deck for this seat. PumpRoomActions
    /// does not resend it until SelectDeck or OnReady resets this to 0.
    /// </summary>
    int failedDeck;

    class Side
    {
        public UISprite leader;
        public UISprite ring;
        public UISprite tier;
        public UISprite grade;
        public UILabel name;
        public UILabel state;
    }

    public static bool IsOpen { get { return current != null; } }

    public static void Open()
    {
        // Does nothing when no room exists or a popup is already open.
        if (current != null || TeamPlay.Room == null) return;
        var created = MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>();
        // Background clicks no longer dismiss the popup, so leaving goes through OnLeave.
        created.GetParent().KeepOpenOnBackgroundClick();
        current = created.gameObject.AddComponent<FriendRoomPopup>();
        current.Build(created);
    }

    public static void CloseIfOpen()
    {
        if (current != null) current.Close();
    }

    public static void Refresh()
    {
        if (current != null) current.Render();
    }

    /// <summary>
    /// Hides the stock "Battle" content, builds the player panels, reuses OkButton as the ready
    /// button and clones it for Leave and the level switch. All three buttons must be assigned
    /// before UpdateSelection runs, because Render styles them.
    /// </summary>
    void Build(FriendshipBattle_CreatePopup _popup)
    {
        popup = _popup;
        TeamPlay.RoomOpen = true;
        popup.UpdateUI();
        Transform content = popup.transform;
        GameObject page = popup.createPage;
        GameObject original = TeamPlayUi.FindObject(page.transform, "Battle");
        if (original != null) original.SetActive(false);
        popup.title.text = TeamPlay.Text("TEAMPLAY_ROOM_TITLE", "Friendly Battle");
        TeamPlayUi.StripLocalize(popup.title.gameObject);
        BuildPlayers(content);

        GameObject ok = TeamPlayUi.FindObject(page.transform, "OkButton");
        readyButton = ok;
        TeamPlayUi.Rewire(ok, OnReady);
        TeamPlayUi.StripLocalize(ok);
        leaveButton = TeamPlayUi.CloneButton(ok, page, TeamPlay.Text("TEAMPLAY_LEAVE", "Leave"),
            OnLeave);
        TeamPlayUi.SetButtonStyle(leaveButton, "button_new_light", true);
        // Ready sits 150 right and Leave 150 left of the original OK position; with OK at x 0 they
        // end at 150 and -150.
        Vector3 okPosition = ok.transform.localPosition;
        ok.transform.localPosition = new Vector3(okPosition.x + 150f, okPosition.y, okPosition.z);
        leaveButton.transform.localPosition = new Vector3(okPosition.x - 150f, okPosition.y, okPosition.z);

        // Created with empty text; Render fills in the level name.
        levelButton = TeamPlayUi.CloneButton(ok, page, string.Empty, OnLevelSwitch);
        levelButton.transform.localScale = Vector3.one * 0.72f;
        // The OK label's y offset is scaled by the same 0.72 as the button. A label at y 10 puts
        // the button at -170 - 7.2 = -177.2 in content space.
        Place(levelButton.transform, content, 300f,
            -170f - (OkLabelOffset(ok) * 0.72f));
        if (popup.explain != null)
        {
            popup.explain.overflowMethod = UILabel.Overflow.ShrinkContent;
            popup.explain.width = 560;
            Vector3 explain = popup.explain.transform.localPosition;
            popup.explain.transform.localPosition = new Vector3(-150f, explain.y, explain.z);
        }
        // The close button also routes to OnLeave, so it asks for confirmation instead of closing
        // outright.
        GameObject close = TeamPlayUi.FindObject(content, "Btn/Btn_No_bg");
        if (close != null) TeamPlayUi.Rewire(close, OnLeave);
        // Starts from the user's current deck. Deck choices made in the popup come back through
        // SelectDeck.
        selectedDeck = MainSystem.user.CurrentDeckId;
        popup.SelectRoomDeck = SelectDeck;
        UpdateSelection();
        PumpRoomActions();
    }

    /// <summary>
    /// Height of the OK label inside its button, or 0 when that child is absent.
    /// </summary>
    static float OkLabelOffset(GameObject _ok)
    {
        Transform label = _ok.transform.Find("OK (Label)");
        return label == null ? 0f : label.localPosition.y;
    }

    /// <summary>
    /// Treats _x and _y as coordinates in _root's local space and sets the world position, so
    /// placement does not depend on the transform's own parent.
    /// </summary>
    static void Place(Transform _transform, Transform _root, float _x, float _y)
    {
        if (_transform != null)
            _transform.position = _root.TransformPoint(new Vector3(_x, _y, 0f));
    }

    /// <summary>
    /// Instantiates the prefab only to borrow its "Clan_Battle_1vs1" child. It removes the
    /// behaviours that would drive that child, hides unneeded parts, reparents the child under
    /// _root and destroys the rest of the instance. If the prefab or child is missing, mine and
    /// friend stay null, and ShowSeat returns early for a null side.
    /// </summary>
    void BuildPlayers(Transform _root)
    {
        GameObject prefab = ResourceManager.Load<GameObject>("UI/friends/Combat_Ready_Popup.prefab", false);
        if (prefab == null) return;
        GameObject source = Instantiate(prefab);
        Transform clone = source.transform.Find("Clan_Battle_1vs1");
        if (clone == null)
        {
            Destroy(source);
            return;
        }
        clone.gameObject.SetActive(true);
        foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            if (behaviour is ChatItem_Battle || behaviour is UIToggle || behaviour is UIToggledObjects ||
                behaviour is FriendshipBattle_EntryTeam || behaviour is FriendshipBattle_EntryPortrait)
                Destroy(behaviour);
        foreach (string unused in new[] {"Title (Sprite)", "Battle_Info (Label)", "Battle (Label)",
            "Views (Label)", "Views_Count (Label)", "Count", "Btn_Cancel", "Btn_Seeing", "Btn_Go"})
        {
            GameObject old = TeamPlayUi.FindObject(clone, unused);
            if (old != null) old.SetActive(false);
        }
        // Reparenting before Destroy(source) keeps the clone alive; only what is left under source
        // is destroyed.
        clone.SetParent(_root, false);
        clone.localScale = Vector3.one;
        Destroy(source);
        TeamPlayUi.StripLocalize(clone.gameObject);
        mine = MakeSide(clone.Find("Battle_L"), _root, -1f);
        friend = MakeSide(clone.Find("Battle_R"), _root, 1f);
        // Tier and grade sprites take the atlas of the friends-list tier sprite. When that atlas
        // cannot be found, they keep their own.
        UIAtlas tierAtlas = TierAtlas();
        foreach (Side side in new[] {mine, friend})
        {
            if (tierAtlas != null && side.tier != null) side.tier.atlas = tierAtlas;
            if (tierAtlas != null && side.grade != null) side.grade.atlas = tierAtlas;
        }
        Transform versus = clone.Find("Versus (Label)");
        if (versus != null)
        {
            UILabel label = versus.GetComponent<UILabel>();
            label.pivot = UIWidget.Pivot.Center;
            label.text = "VS";
            // Centres "VS" between the two sides at x 0, at the leaders' height.
            Place(versus, _root, 0f, 190f);
        }
        NGUITools.MarkParentAsChanged(clone.gameObject);
    }

    /// <summary>
    /// _dir mirrors the layout. -1 places the local player on the left (leader at x -235, tier at
    /// -385) and +1 places the friend on the right. A null _side yields a Side whose fields are all
    /// null, and every later use checks for that.
    /// </summary>
    static Side MakeSide(Transform _side, Transform _root, float _dir)
    {
        Side result = new Side();
        if (_side == null) return result;
        Transform portrait = _side.Find("Portrait");
        result.leader = Sprite(portrait, "Leader (Sprite)");
        result.ring = Sprite(portrait, "Round (Sprite)");
        result.tier = Sprite(portrait, "Rader (Sprite)");
        result.grade = Sprite(portrait, "Rader_star (Sprite)");
        result.name = Label(portrait, "Username (Label)");
        result.state = Label(_side, "Result (Label)");
        foreach (string unused in new[] {"Mark (Sprite)", "Score (Label)",
            "Portrait/Useerlevel (Label)", "Portrait/Userlevel (Label)"})
        {
            GameObject old = TeamPlayUi.FindObject(_side, unused);
            if (old != null) old.SetActive(false);
        }
        if (result.leader != null) Place(result.leader.transform, _root, _dir * 235f, 190f);
        if (result.ring != null) Place(result.ring.transform, _root, _dir * 235f, 188f);
        if (result.tier != null) Place(result.tier.transform, _root, _dir * 385f, 198f);
        if (result.grade != null) Place(result.grade.transform, _root, _dir * 385f, 164f);
        foreach (UILabel label in new[] {result.name, result.state})
            if (label != null)
            {
                label.pivot = UIWidget.Pivot.Center;
                label.alignment = NGUIText.Alignment.Center;
                label.overflowMethod = UILabel.Overflow.ShrinkContent;
                label.width = 260;
            }
        if (result.name != null) Place(result.name.transform, _root, _dir * 235f, 112f);
        if (result.state != null)
        {
            result.state.fontSize = 24;
            Place(result.state.transform, _root, _dir * 235f, 80f);
        }
        return result;
    }

    /// <summary>
    /// Returns null if the prefab, its "Tier (Sprite)" child or its UISprite is missing.
    /// </summary>
    static UIAtlas TierAtlas()
    {
        GameObject prefab = ResourceManager.Load<GameObject>("UI/friends/Friends_Item.prefab", false);
        Transform tier = prefab == null ? null : prefab.transform.Find("Tier (Sprite)");
        UISprite sprite = tier == null ? null : tier.GetComponent<UISprite>();
        return sprite == null ? null : sprite.atlas;
    }

    static UISprite Sprite(Transform _parent, string _name)
    {
        Transform child = _parent == null ? null : _parent.Find(_name);
        return child == null ? null : child.GetComponent<UISprite>();
    }

    static UILabel Label(Transform _parent, string _name)
    {
        Transform child = _parent == null ? null : _parent.Find(_name);
        return child == null ? null : child.GetComponent<UILabel>();
    }

    /// <summary>
    /// With _mine true, returns the first seat whose usn is the user's; with false, the first seat
    /// whose usn differs. Returns null when there is no room or no seat array.
    /// </summary>
    WWWResponse.RoomSeat Seat(bool _mine)
    {
        WWWResponse.PartyState state = TeamPlay.Room;
        if (state == null || state.room.seats == null) return null;
        for (int each = 0; each < state.room.seats.Length; each++)
            if ((state.room.seats[each].usn == MainSystem.user.Usn) == _mine)
                return state.room.seats[each];
        return null;
    }

    bool IsHost
    {
        get
        {
            WWWResponse.PartyState state = TeamPlay.Room;
            return state != null && state.room.host == MainSystem.user.Usn;
        }
    }

    /// <summary>
    /// Queued value first, then in-flight value, then server state. A level_mode above 0 maps to
    /// index level_mode - 1, so 3 gives MaxLevels. Otherwise the equal flag decides: 1 gives
    /// EqualLevels and anything else gives OwnLevels.
    /// </summary>
    int SelectedLevelSetting()
    {
        if (pendingLevels >= 0) return pendingLevels;
        if (submittingLevels >= 0) return submittingLevels;
        WWWResponse.RoomState room = TeamPlay.Room == null ? null : TeamPlay.Room.room;
        if (room == null) return OwnLevels;
        if (room.level_mode <= 0) return room.equal == 1 ? EqualLevels : OwnLevels;
        return room.level_mode - 1;
    }

    void Render()
    {
        if (TeamPlay.Room == null || popup == null) return;
        // The own seat is drawn through LocalSeat, so the selected deck's leader shows before the
        // server has it.
        WWWResponse.RoomSeat localSeat = Seat(true);
        WWWResponse.RoomSeat other = Seat(false);
        ShowSeat(mine, LocalSeat(localSeat),
            Util.NickName.WithoutGuestWord(MainSystem.user.Nick ?? string.Empty));
        ShowSeat(friend, other, other == null ? string.Empty : TeamPlay.NickOf(other.usn));
        // The button reads "Not Ready" only when the server holds this exact deck as ready, so
        // switching decks shows "Ready" again.
        bool ready = localSeat != null && localSeat.deck_id == selectedDeck &&
            localSeat.ready == 1;
        TeamPlayUi.SetText(readyButton, ready ? TeamPlay.Text("TEAMPLAY_UNREADY", "Not Ready") :
            TeamPlay.Text("TEAMPLAY_READY", "Ready"));
        // Enabled only when no ready request is in flight or queued, which prevents double
        // toggles.
        TeamPlayUi.SetButtonStyle(readyButton, ready ? "button_new_dark" : "button_new_01",
            !submittingReady && pendingReady < 0);
        TeamPlayUi.SetButtonStyle(leaveButton, "button_new_light", !submittingReady);
        int levelSetting = SelectedLevelSetting();
        string levelName;
        string levelText;
        if (levelSetting == MaxLevels)
        {
            levelName = TeamPlay.Text("TEAMPLAY_LEVELS_MAX", "Max Levels");
            levelText = TeamPlay.Text("TEAMPLAY_ROOM_MAX",
                "Max-level cards and towers. Leaders have all five perks and their foil. No rating points or rewards.");
        }
        else if (levelSetting == EqualLevels)
        {
            levelName = TeamPlay.Text("TEAMPLAY_LEVELS_EQUAL", "Equal Levels");
            levelText = TeamPlay.Text("TEAMPLAY_ROOM_EQUAL",
                "Both decks play at the friendly levels. No rating points, no rewards.");
        }
        else
        {
            levelName = TeamPlay.Text("TEAMPLAY_LEVELS_OWN", "Own Levels");
            levelText = TeamPlay.Text("TEAMPLAY_ROOM_OWN",
                "Both decks play at their own levels. No rating points, no rewards.");
        }
        TeamPlayUi.SetText(levelButton, levelName);
        TeamPlayUi.SetButtonStyle(levelButton, levelSetting == OwnLevels ? "button_new_light" :
            "button_new_01", !submittingReady);
        if (popup.explain != null)
        {
            TeamPlayUi.StripLocalize(popup.explain.gameObject);
            popup.explain.text = levelText;
        }
    }

    /// <summary>
    /// An empty nick shows the waiting text. Leader, tier and grade sprites are hidden unless the
    /// seat has a non-zero leader. Tiers below 101 are treated as 101. tier / 100 picks the tier
    /// and tier % 100 the grade, so 305 gives tier 3, grade 5. leader / 100 strips the level packed
    /// in by LocalSeat.
    /// </summary>
    static void ShowSeat(Side _side, WWWResponse.RoomSeat _seat, string _nick)
    {
        if (_side == null) return;
        if (_side.name != null)
            _side.name.text = string.IsNullOrEmpty(_nick) ? TeamPlay.Text("TEAMPLAY_ROOM_WAITING", "Waiting...") :
                _nick;
        bool active = _seat != null && _seat.leader != 0;
        if (_side.leader != null)
        {
            _side.leader.gameObject.SetActive(active);
            if (active) StringTable.GetPortraitC(_side.leader, _seat.leader / 100);
        }
        int tier = _seat == null || _seat.tier < 101 ? 101 : _seat.tier;
        if (_side.tier != null)
        {
            _side.tier.gameObject.SetActive(active);
            Util.SetSpriteName(_side.tier, StringTable.GetTierSprite(tier / 100));
        }
        if (_side.grade != null)
        {
            _side.grade.gameObject.SetActive(active);
            Util.SetSpriteName(_side.grade, StringTable.GetTierGradeSprite(tier / 100, tier % 100));
        }
        if (_side.state != null)
        {
            bool ready = _seat != null && _seat.ready == 1;
            // Shows green READY when ready. Otherwise it shows grey "Choosing..." when there is no
            // seat or deck, and grey "Not ready" when a deck is set.
            _side.state.text = ready ? TeamPlay.Text("TEAMPLAY_READY_MARK", "READY") :
                _seat == null || _seat.deck_id == 0 ? TeamPlay.Text("TEAMPLAY_ROOM_CHOOSING", "Choosing...") :
                TeamPlay.Text("TEAMPLAY_NOT_READY", "Not ready");
            _side.state.color = ready ? new Color(0.47f, 0.86f, 0.29f) :
                new Color(0.75f, 0.75f, 0.75f);
        }
    }

    /// <summary>
    /// Builds a local copy of the seat from the selected deck. leader packs card id × 100 + level,
    /// so card 1234 at level 7 gives 123407. kind = leaderCard / 1000 selects the level and tier,
    /// with kind 1 reading DarkTier. The confirmed ready flag is kept only when the deck matches.
    /// With no confirmed seat or no selected deck, the confirmed seat is returned as is.
    /// </summary>
    WWWResponse.RoomSeat LocalSeat(WWWResponse.RoomSeat _confirmed)
    {
        if (_confirmed == null || selectedDeck == 0) return _confirmed;
        int leaderCard = MainSystem.user.GetLeaderCardId(selectedDeck);
        int kind = leaderCard / 1000;
        CardData leader = MainSystem.user.GetCard(leaderCard);
        return new WWWResponse.RoomSeat
        {
            usn = _confirmed.usn, host = _confirmed.host, deck_id = selectedDeck,
            leader = (leaderCard * 100) + leader.GetLevel(), foil = leader.GetFoilId(),
            level = MainSystem.user.GetLevel(kind),
            tier = kind == 1 ? MainSystem.user.DarkTier : MainSystem.user.LightTier,
            ready = selectedDeck == _confirmed.deck_id ? _confirmed.ready : 0
        };
    }

    void SelectDeck(int _deckId)
    {
        // Ignored while a ready request is in flight. Clearing failedDeck lets a deck that failed
        // before be tried again.
        if (submittingReady) return;
        selectedDeck = _deckId;
        failedDeck = 0;
        UpdateSelection();
        PumpRoomActions();
    }

    void UpdateSelection()
    {
        // Writes CurrentDeckId only when it differs.
        if (MainSystem.user.CurrentDeckId != selectedDeck)
            MainSystem.user.CurrentDeckId = selectedDeck;
        popup.UpdateDeckUI();
        Render();
    }

    /// <summary>
    /// Sends at most one request and returns; RunRoomAction's reply handler calls this again for
    /// the next one. A deck mismatch is always sent first, so level and ready changes apply to the
    /// chosen deck. Nothing is sent while busy, without an own seat or deck, or for the deck that
    /// just failed.
    /// </summary>
    void PumpRoomActions()
    {
        WWWResponse.RoomSeat ownSeat = Seat(true);
        if (busy || ownSeat == null || selectedDeck == 0 || selectedDeck == failedDeck) return;
        if (selectedDeck != ownSeat.deck_id)
        {
            // The deck is captured so the callback can tell whether the user has picked another
            // deck in the meantime.
            int deck = selectedDeck;
            RunRoomAction(WWWPacket.roomdeck, "deck_id", deck, ok =>
            {
                // On failure for the still-selected deck, it falls back to the server's deck if
                // there is one. Otherwise it records failedDeck, so the pump does not resend the
                // same deck in a loop.
                if (!ok && selectedDeck == deck)
                {
                    int serverDeck = Seat(true) == null ? 0 : Seat(true).deck_id;
                    if (serverDeck != 0)
                    {
                        selectedDeck = serverDeck;
                        UpdateSelection();
                    }
                    else
                    {
                        failedDeck = deck;
                    }
                }
            });
            return;
        }
        if (pendingLevels >= 0)
        {
            int value = pendingLevels;
            // Cleared before sending; during the request, SelectedLevelSetting reads
            // submittingLevels instead.
            pendingLevels = -1;
            RunRoomAction(WWWPacket.roomequal, "equal", value);
            return;
        }
        // Ready goes last, after deck and level are settled.
        if (pendingReady >= 0)
        {
            int value = pendingReady;
            pendingReady = -1;
            RunRoomAction(WWWPacket.roomready, "ready", value);
        }
    }

    /// <summary>
    /// Toggles ready: it queues 0 when the server holds this deck as ready and 1 otherwise. If the
    /// deck differs, the pump sends the deck change first and the ready follows after that reply.
    /// </summary>
    void OnReady()
    {
        WWWResponse.RoomSeat mine = Seat(true);
        if (mine == null || submittingReady || pendingReady >= 0) return;
        failedDeck = 0;
        pendingReady = mine.deck_id == selectedDeck && mine.ready == 1 ? 0 : 1;
        Render();
        PumpRoomActions();
    }

    /// <summary>
    /// Sets busy and the submitting values before Render, so the buttons appear disabled for the
    /// whole request.
    /// </summary>
    void RunRoomAction(WWWPacket _command, string _parameter, int _value, Action<bool> _after = null)
    {
        busy = true;
        submittingReady = _command == WWWPacket.roomready;
        submittingLevels = _command == WWWPacket.roomequal ? _value : -1;
        Render();
        TeamPlay.RoomCall(_command, _parameter, _value, success =>
        {
            // A reply that arrives after this popup was closed or replaced is ignored.
            if (current != this) return;
            busy = false;
            submittingReady = false;
            submittingLevels = -1;
            // Any failed request drops a queued ready, so the user must press Ready again.
            if (!success) pendingReady = -1;
            if (_after != null) _after(success);
            Render();
            PumpRoomActions();
        });
    }

    /// <summary>
    /// Only the host may change levels. With level_mode above 0 the cycle is Own → Equal → Max →
    /// Own; otherwise it is Own → Equal → Own. Any setting at or above the limit wraps to Own. A
    /// queued ready is dropped so it is not sent with the old setting.
    /// </summary>
    void OnLevelSwitch()
    {
        if (submittingReady) return;
        if (!IsHost)
        {
            TeamPlay.Toast("TEAMPLAY_ROOM_HOST_SETS", "Only the host can change the levels.");
            return;
        }
        int limit = TeamPlay.Room.room.level_mode > 0 ? MaxLevels : EqualLevels;
        int setting = SelectedLevelSetting();
        pendingLevels = setting < limit ? setting + 1 : OwnLevels;
        pendingReady = -1;
        Render();
        PumpRoomActions();
    }

    /// <summary>
    /// Drops any queued ready and asks for confirmation. On yes, it sends partyleave, refreshes
    /// party info when that reply arrives and closes at once without waiting.
    /// </summary>
    void OnLeave()
    {
        if (submittingReady) return;
        pendingReady = -1;
        Render();
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO,
            TeamPlay.Text("TEAMPLAY_ROOM_LEAVE_ASK", "Leave the friendly battle room?"), true,
            TeamPlay.Bind(() =>
            {
                // Checked again because a ready request may have started while the dialog was
                // open.
                if (submittingReady) return;
                TeamPlay.PartyCall(WWWPacket.partyleave, 0L, () => TeamPlay.RequestInfo(null));
                Close();
            }), null, null, null)
            .SetButtonLabels(TeamPlay.Text("TEAMPLAY_LEAVE", "Leave"),
                TeamPlay.Text("TEAMPLAY_STAY", "Stay"));
    }

    /// <summary>
    /// Unhooks SelectRoomDeck before closing, so the popup stops calling into this component.
    /// </summary>
    void Close()
    {
        TeamPlay.RoomOpen = false;
        if (current == this) current = null;
        if (popup != null)
        {
            popup.SelectRoomDeck = null;
            popup.Close();
            popup = null;
        }
    }

    /// <summary>
    /// Covers destruction without Close. RoomOpen is reset only if this instance is still current.
    /// </summary>
    void OnDestroy()
    {
        if (popup != null) popup.SelectRoomDeck = null;
        if (current == this)
        {
            current = null;
            TeamPlay.RoomOpen = false;
        }
    }
}
