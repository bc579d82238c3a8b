using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nettention.Proud;
using TordeVia;
using static Game;

/// <summary>
/// Client-side state and flows for friends, online parties, and Ranked 2v2.
/// </summary>
public static class TeamPlay
{
    public const int RANKED = 102;
    public const int FRIEND_BATTLE = 301;
    public const string KIND_RANKED = "ranked_2v2", KIND_ROOM = "friendly_1v1";
    public const float POLL_SECONDS = 5f, ROOM_POLL_SECONDS = 1f;
    public const int START_WINDOW = 20, ROOM_START_WINDOW = 50;
    public const int ProtocolVersion = 2;

    private static WWWResponse.TeamPlayFeatures features = new WWWResponse.TeamPlayFeatures();
    private static TeamPlayAgent agent;
    private static readonly HashSet<long> answeredInvites = new HashSet<long>();
    private static long handledStart = 0, handledRoomStart = 0;
    private static bool searching = false;
    private static float searchingSince = 0f;
    public const float SEARCH_STALE_SECONDS = 10f; // a queue that never matches cannot lock this player out

    // Sessions, not merely logins: anything pinned by a callback is revoked when this changes.
    private static int generation = 0;
    private static long owner = 0L;
    public static bool FriendsOn { get { return features != null && features.friends == 1; } }
    public static bool PartiesOn { get { return FriendsOn && features.parties == 1; } }
    public static bool RankedOn { get { return features != null && features.ranked2v2 == 1; } }
    public static bool RoomsOn { get { return PartiesOn && features.friendrooms == 1; } }
    public static bool PracticeOn { get { return features != null && features.practice == 1; } }

    public static WWWResponse.PartyInfo Info;
    public static WWWResponse.Ladder2v2Standing Ladder = new WWWResponse.Ladder2v2Standing();
    public static string LastRoom = string.Empty;
    public static readonly List<TeamPlayPlayer> LastPlayers = new List<TeamPlayPlayer>();
    public static bool RoomOpen;
    private static long seenTeam = 0;
    public const int CLOSE_SAME_LEADER = 9101;
    private static int practicePreviewStage;
    private static long practicePreviewBattleKey;

    public static WWWResponse.PartyState Party
    { get { return Info != null && Info.party != null && Info.party.party_id != 0 ? Info.party : null; } }
    public static WWWResponse.PartyState Room
    {
        get
        { WWWResponse.PartyState party = Party; return party != null && party.kind == KIND_ROOM && party.room != null ? party : null; }
    }

    public static int Generation { get { return generation; } }
    /// <summary>False after logout (or during the next login). Every poll and session callback below
    /// checks this before touching state.</summary>
    public static bool IsCurrent(int _generation)
    { return _generation == generation && owner != 0 && MainSystem.user != null && MainSystem.user.Usn == owner; }

    public static void OnLogin(long _usn)
    {
        // Only a different player is a new session. The same player coming back keeps the state
        // this client already knows its invitations from.
        if (_usn != owner) Purge(); // the recorded state belongs to the previous player
        else
        {
            // The same player logging in again keeps answeredInvites and the handled start
            // markers, so old invitations and starts do not pop up twice. Bumping the generation
            // still drops every response from before the relogin.
            generation++; // the responses this flow started must not report after it anyway
            searching = false;
            if (agent != null) agent.Restart();
        }
        // owner is written only after Purge, because Purge sets it to 0. Until then IsCurrent and
        // IsInMenus treat the client as having no session.
        owner = _usn;
    }
    /// <summary>Forgets everything kept about the session that just ended and revokes every
    /// callback still in flight for it.</summary>
    public static void Purge()
    {
        // Bumped first, so any Bind or RequestInfo callback that arrives after this line fails
        // IsCurrent and drops its answer.
        generation++;
        owner = 0;
        SetFriendRequestCount(0);
        Info = null;
        Ladder = new WWWResponse.Ladder2v2Standing();
        LastRoom = string.Empty;
        LastPlayers.Clear();
        answeredInvites.Clear();
        handledStart = 0;
        handledRoomStart = 0;
        seenTeam = 0;
        searching = false;
        RoomOpen = false;
        if (agent != null) agent.Restart(); // cadence restarts with the next login
    }

    /// <summary>Binds a session callback to the session that was current when the request was made.
    /// An answer for a revoked session is dropped as handled; a session error is reported as
    /// unhandled; a transport error is handled only when _ignoreTransport is set.</summary>
    public static System.Func<T, bool> Bind<T>(System.Func<T, bool> _callback, bool _ignoreTransport = false) where T : WWWResponse.Empty
    {
        int bound = generation;
        return delegate (T _response)
        {
            // A callback bound to a session that has since ended reports itself handled, so the
            // helper neither retries nor raises anything for a player who is gone.
            if (!IsCurrent(bound)) return true;
            // Session errors go back as unhandled so the caller's own session-expiry handling
            // takes over; the callback never sees them.
            if (IsSessionError(_response)) return false;
            // Transport failures skip the callback and count as handled only for requests marked
            // to ignore them, such as background badge reads.
            return IsTransportError(_response) ? _ignoreTransport : _callback(_response);
        };
    }

    /// <summary>True when the session itself is no longer valid.</summary>
    public static bool IsSessionError(WWWResponse.Empty _response)
    {
        int code = _response.resultCode;
        return code == -995
            || code == 5034
            || WWWError.IsError(_response, WWWError.DuplicatedLogin)
            || WWWError.IsError(_response, WWWError.SessionExpired)
            || WWWError.IsError(_response, WWWError.ClosedServer)
            || WWWError.IsError(_response, WWWError.InvalidVersion)
            || WWWError.IsError(_response, WWWError.SecurityError)
            || WWWError.IsError(_response, WWWError.AlreadyInBattle);
    }

    /// <summary>True when the request itself did not reach the server.</summary>
    public static bool IsTransportError(WWWResponse.Empty _response)
    { return WWWError.IsSource(_response.resultCode, 2); }

    /// <summary>Binds a continuation to the session that was current when the request was made.</summary>
    public static System.Action Bind(System.Action _action)
    {
        int bound = generation;
        return delegate ()
        {
            if (IsCurrent(bound) && _action != null) _action();
        };
    }

    /// <summary>
    /// The switches live in the server config. The server's own senders enforce them,
    /// so the agent and the buttons only follow the same switches.
    /// </summary>
    public static void SetFeatures(WWWResponse.TeamPlayFeatures _features)
    {
        // A server that does not announce this protocol version gets every feature switched off.
        features = _features != null && _features.version == ProtocolVersion ? _features : new WWWResponse.TeamPlayFeatures();
        // The agent exists only while parties are on. It is created once and survives scene loads
        // through DontDestroyOnLoad, so the poll cadence is not reset by changing scenes.
        if (PartiesOn && agent == null)
        {
            GameObject gameObject = new GameObject("TeamPlayAgent");
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            agent = gameObject.AddComponent<TeamPlayAgent>();
        }
        else if (!PartiesOn)
        {
            // With parties off, the party snapshot and the invite and start bookkeeping are
            // dropped along with the agent. If parties come back, stale invitations cannot
            // reappear as already answered or pending.
            if (agent != null) { UnityEngine.Object.Destroy(agent.gameObject); agent = null; }
            Info = null;
            answeredInvites.Clear();
            handledStart = 0;
            handledRoomStart = 0;
        }
        // Turning friends off also clears the badge and the last-match players, because every
        // friend action that uses them is hidden.
        if (!FriendsOn) { SetFriendRequestCount(0); LastPlayers.Clear(); LastRoom = string.Empty; }
    }

    public static void SetFriendRequestCount(int _count)
    {
        // The badge is forced to 0 while friends are off, whatever count a response carries.
        if (MainSystem.alarm != null) MainSystem.alarm.SetFriendRequestCount(FriendsOn ? _count : 0);
    }

    /// <summary>
    /// Without parties there is no party poll carrying the count, so entering the lobby reads the
    /// pending friend requests once to set the badge.
    /// </summary>
    public static void RefreshFriendRequestCountOnEntry()
    {
        // With parties on, the party poll already carries friend_request_count, so this one-off
        // read is only for clients without parties.
        if (!FriendsOn || PartiesOn) return;
        WWWHelper.Create<WWWResponse.GetRequestedBuddyList>(WWWPacket.getrequestedbuddylist, Bind<WWWResponse.GetRequestedBuddyList>(delegate(WWWResponse.GetRequestedBuddyList _response)
        {
            if (WWWError.IsSuccess(_response)) SetFriendRequestCount(_response.rbox_list != null ? _response.rbox_list.Length : 0);
            return true;
        }, true))
        .AddSid().SetPriority(PriorityEnum.BACKGROUND).SetSilent().Request();
    }

    /// <summary>Fresh numbers replace the ladder shown.</summary>
    public static void SetLadder(WWWResponse.Ladder2v2Standing _ladder)
    { Ladder = _ladder != null ? _ladder : new WWWResponse.Ladder2v2Standing(); TeamPlayLobby.Refresh(); }

    public static UserRewardData DailyRewards2v2
    {
        get
        {
            if (Ladder == null || Ladder.reward_info == null) return null;
            UserRewardData rewards = new UserRewardData();
            rewards.SetData(Ladder.reward_info, false);
            return rewards;
        }
    }
    public static UserRewardData.VictoryReward Victory2v2
    { get { UserRewardData rewards = DailyRewards2v2; return rewards != null ? rewards.victoryReward : null; } }
    public static void SetLadderRewards(WWWResponse.RewardInfo[] _info) { if (_info != null) Ladder.reward_info = _info; }

    // Faction 1 is the dark side, every other value the light side.
    public static int LadderTier(int _faction)
    { int code = _faction == 1 ? Ladder.dark_tier_code : Ladder.light_tier_code; return code >= 101 ? code : 101; }
    public static int LadderPoints(int _faction)
    { return _faction == 1 ? Ladder.dark_ranking_point : Ladder.light_ranking_point; }
    public static int LadderRank(int _faction)
    { return _faction == 1 ? Ladder.dark_ranking : Ladder.light_ranking; }
    public static int LadderGames(int _faction)
    { return _faction == 1 ? Ladder.dark_play_count : Ladder.light_play_count; }

    /// <summary>Updates one side of the ladder standing shown.</summary>
    public static void SetLadderSide(int _faction, int _tierCode, int _points, int _rank)
    {
        if (_faction == 1)
        {
            Ladder.dark_tier_code = _tierCode;
            Ladder.dark_ranking_point = _points;
            Ladder.dark_ranking = _rank;
        }
        else
        {
            Ladder.light_tier_code = _tierCode;
            Ladder.light_ranking_point = _points;
            Ladder.light_ranking = _rank;
        }
    }

    /// <summary>Toasts a Ranked 2 vs 2 tier change.</summary>
    public static void ShowTierMove(DelayedData.TIER_MOVE _move, int _tierCode)
    {
        // NONE and any code below 101 show no toast.
        if (_move == DelayedData.TIER_MOVE.NONE || _tierCode < 101) return;
        string format = _move == DelayedData.TIER_MOVE.TIER_UP || _move == DelayedData.TIER_MOVE.GRADE_UP
            ? Text("TEAMPLAY_TIER_UP", "Ranked 2 vs 2: {0} {1} ▲")
            : Text("TEAMPLAY_TIER_DOWN", "Ranked 2 vs 2: {0} {1} ▼");
        MainSystem.ui.main.Popup.CreateToast(string.Format(format, StringTable.GetTier(_tierCode / 100), StringTable.GetTierName(_tierCode / 100)));
    }

    // The 2v2 mode title has its own tag; every other tag passes through unchanged.
    public static string StockFallback(string _tag)
    { return _tag == "MODE_TITLE_102" ? Text("TEAMPLAY_MODE_TITLE_102", "Ranked Match 2 vs 2") : _tag; }

    // Player-facing text; the second argument is the English fallback when a language has no row.
    public static string Text(string _key, string _english)
    { return StringTable.Get(_key, _english); }
    public static void Toast(string _key, string _english)
    { MainSystem.ui.main.Popup.CreateToast(_key, _english); }

    /// <summary>The other member of a 2v2 party; 0 when the party is not a 2v2 team.</summary>
    public static long RankedPartner()
    {
        WWWResponse.PartyState party = Party;
        if (party == null || party.kind != KIND_RANKED || party.members == null || MainSystem.user == null) return 0;
        for (int i = 0; i < party.members.Length; i++) if (party.members[i] != MainSystem.user.Usn) return party.members[i];
        return 0;
    }

    public static string NickOf(long _usn)
    {
        if (Info != null && Info.people != null) for (int i = 0; i < Info.people.Length; i++)
            if (Info.people[i].usn == _usn) return Info.people[i].GetUserName();
        return _usn.ToString();
    }
    /// <summary>The poll's entry for a player, exactly as decoded from it this tick.</summary>
    public static WWWResponse.PartyPerson PersonOf(long _usn)
    {
        if (Info != null && Info.people != null) for (int i = 0; i < Info.people.Length; i++)
            if (Info.people[i].usn == _usn) return Info.people[i];
        return null;
    }

    /// <summary>
    /// Pop-ups may wait, a running match may not be scolded. Also false when no session exists
    /// at all: every caller of this is presenting something to a logged-out client.
    /// </summary>
    public static bool IsInMenus()
    {
        if (MainSystem.ui == null || MainSystem.ui.main == null || MainSystem.user == null || MainSystem.user.IsInvalid) return false;
        if (owner == 0 || MainSystem.user.Usn != owner) return false; // mid-login: the manager still holds the previous player
        SceneUIRoot current = MainSystem.ui.current;
        if (current == null || current is Match || current is SingleModeGame) return false;
        if (Loading.IsVisibleCachedGameObject) return false;
        // A search flag older than SEARCH_STALE_SECONDS no longer counts. For example, a search
        // started at 100s stops blocking at 110s.
        return !searching || Time.realtimeSinceStartup - searchingSince >= SEARCH_STALE_SECONDS; // a queue that never matched cannot stop invitations forever
    }

    public static string ReasonText(string _reason)
    {
        switch (_reason)
        {
            case "target_offline": return Text("TEAMPLAY_ERR_OFFLINE", "Your friend is offline.");
            case "target_busy": return Text("TEAMPLAY_ERR_BUSY", "Your friend is in a match or searching.");
            case "target_in_party": return Text("TEAMPLAY_ERR_FULL", "Your friend is already in a party.");
            case "busy": return Text("TEAMPLAY_ERR_SELF_BUSY", "Finish your match or search first.");
            case "already_in_party": return Text("TEAMPLAY_ERR_IN_PARTY", "Leave your party first.");
            case "invite_cooldown":
            case "request_cooldown":
                return Text("TEAMPLAY_ERR_COOLDOWN", "Please wait a moment before trying again.");
            case "invite_limit":
            case "request_limit":
            case "friend_limit":
                return Text("TEAMPLAY_ERR_LIMIT", "Too many pending requests.");
            case "invite_expired": return Text("TEAMPLAY_ERR_EXPIRED", "That invitation has expired.");
            case "invite_withdrawn":
            case "invite_declined":
            case "invite_missing":
                return Text("TEAMPLAY_ERR_GONE", "That invitation is no longer available.");
            case "mode_disabled": return Text("TEAMPLAY_ERR_CLOSED", "This mode is not open right now.");
            case "not_friends": return Text("TEAMPLAY_ERR_NOT_FRIENDS", "You can only invite friends.");
            case "party_busy": return Text("TEAMPLAY_ERR_PARTY_BUSY", "Your party is already searching or playing.");
            case "account_unavailable": return Text("TEAMPLAY_ERR_UNAVAILABLE", "That player is not available.");
            case "invalid_nickname": return Text("TEAMPLAY_ERR_NICK", "Enter a player name.");
            case "deck_missing": return Text("TEAMPLAY_ERR_DECK", "Choose a deck first.");
            case "deck_invalid": return Text("TEAMPLAY_ERR_DECK_INVALID", "That deck can't be used.");
            case "not_host": return Text("TEAMPLAY_ERR_NOT_HOST", "Only the host can change this.");
            case "room_missing":
            case "party_missing": return Text("TEAMPLAY_ERR_ROOM_GONE", "The room is closed.");
            default: return Text("TEAMPLAY_ERR_GENERIC", "That did not work. Please try again.");
        }
    }

    /// <summary>A failed request shows its failure; a successful one reports nothing.</summary>
    public static bool HandleError(WWWResponse.Empty _response, string _reason)
    {
        if (WWWError.IsSuccess(_response)) return false;
        MainSystem.ui.main.Popup.CreateToast(ReasonText(_reason));
        return true;
    }

    public static void RequestInfo(Action<WWWResponse.PartyInfo> _done)
    {
        int bound = generation;
        WWWHelper.Create<WWWResponse.PartyInfo>(WWWPacket.partyinfo, delegate(WWWResponse.PartyInfo _response)
        {
            // A logout during the poll turns the answer into null. _done then receives null, and
            // Info is never overwritten with the previous player's data.
            WWWResponse.PartyInfo response = IsCurrent(bound) ? _response : null; // a logout while the poll was out wins
            if (response != null && WWWError.IsSuccess(response))
            { Info = response; SetFriendRequestCount(response.friend_request_count); } // the count rides the same poll
            if (_done != null) _done(response);
            // A null answer is reported as handled. Only a live session's session error is passed
            // back as unhandled.
            return response == null || !IsSessionError(response);
        })
        .AddSid().SetPriority(PriorityEnum.BACKGROUND).SetSilent().Request();
    }

    public static void Invite(long _usn, string _kind, Action _done)
    {
        WWWHelper.Create<WWWResponse.PartyCommand>(WWWPacket.partyinvite, Bind(delegate(WWWResponse.PartyCommand _response)
        {
            if (!HandleError(_response, _response.reason)) { Toast("TEAMPLAY_INVITE_SENT", "Invitation sent."); if (_done != null) _done(); }
            return true;
        }))
        .AddSid().Add("target_usn", _usn).Add("kind", _kind).Request();
    }

    public static void PartyCall(WWWPacket _command, long _inviteId, Action _done)
    {
        WWWRequest request = WWWHelper.Create<WWWResponse.PartyCommand>(_command, Bind(delegate(WWWResponse.PartyCommand _response)
        {
            if (!HandleError(_response, _response.reason)) if (_done != null) _done();
            return true;
        })).AddSid();
        if (_inviteId != 0) request.Add("invite_id", _inviteId);
        request.Request();
    }

    public static void RoomCall(WWWPacket _command, string _param, int _value, Action<bool> _done)
    {
        // The room id is captured before sending. The answer is applied only if the player is
        // still in that same room when it arrives.
        long partyId = Room != null ? Room.party_id : 0;
        int bound = generation;
        WWWHelper.Create<WWWResponse.RoomCommand>(_command, delegate(WWWResponse.RoomCommand _response)
        {
            if (!IsCurrent(bound)) return true; // logout wins over any callback
            WWWResponse.PartyState room = Room; // may have been replaced while the request was in flight
            if (room == null || room.party_id != partyId) return true; // left the room while this was in flight
            if (IsSessionError(_response)) { if (_done != null) _done(false); return false; }
            if (HandleError(_response, _response.reason)) { if (_done != null) _done(false); return true; }
            // If the answer has no room or names another party, the local copy cannot be patched.
            // The full state is polled instead, and _done runs only if the room is still the same
            // one.
            if (_response.room == null || _response.party_id != partyId)
            { RequestInfo(delegate (WWWResponse.PartyInfo info) { if (!IsCurrent(bound) || Room == null || Room.party_id != partyId) return; if (_done != null) _done(info != null && WWWError.IsSuccess(info)); OnPolled(info); }); return true; }
            room.room = _response.room;
            // now moves together with the room, so StartRoomIfReady measures the start's age
            // against the server clock of this same answer.
            Info.now = _response.now;
            if (_done != null) _done(true);
            // When the update itself starts the battle, the popup is not refreshed;
            // StartRoomIfReady has already closed it.
            if (!StartRoomIfReady(room, Info.now)) Safe(FriendRoomPopup.Refresh);
            return true;
        })
        .AddSid().Add(_param, _value).SetSilent().Request();
    }

    public static void FriendRequest(long _usn, string _room, Action _done)
    {
        WWWRequest request = WWWHelper.Create<WWWResponse.BuddyCommand>(WWWPacket.requestbuddy, Bind<WWWResponse.BuddyCommand>(delegate(WWWResponse.BuddyCommand _response)
        {
            // A cooldown with retry_after shows the exact wait in seconds instead of the generic
            // cooldown text.
            if (!WWWError.IsSuccess(_response) && _response.reason == "request_cooldown" && _response.retry_after > 0)
            { MainSystem.ui.main.Popup.CreateToast(string.Format(Text("TEAMPLAY_ERR_FRIEND_COOLDOWN", "Please wait {0} seconds before sending another friend request."), _response.retry_after)); return true; }
            if (!HandleError(_response, _response.reason)) { Toast("TEAMPLAY_FRIEND_SENT", "Friend request sent."); if (_done != null) _done(); }
            return true;
        }))
        .AddSid().Add("target_usn", _usn);
        if (!string.IsNullOrEmpty(_room)) request.Add("room_uuid", _room);
        request.Request();
    }

    public static void FriendCall(WWWPacket _command, long _usn, Action _done)
    {
        WWWHelper.Create<WWWResponse.BuddyCommand>(_command, Bind(delegate(WWWResponse.BuddyCommand _response)
        {
            if (!HandleError(_response, _response.reason))
            {
                // The answer carries the badge's new count too, so it is right now and not only
                // at the next party poll.
                if (_command == WWWPacket.acceptbuddy || _command == WWWPacket.rejectbuddy) SetFriendRequestCount(_response.friend_request_count);
                if (_done != null) _done();
            }
            return true;
        }))
        .AddSid().Add("target_usn", _usn).Request();
    }

    /// <summary>
    /// Snapshots carry the truth; every poll therefore starts from the newest one. Pop-ups and menu
    /// jumps are only initiated when the player is genuinely in a menu with nothing else open.
    /// </summary>
    public static void OnPolled(WWWResponse.PartyInfo _info)
    {
        // Nothing is presented unless the player is in a menu. The snapshot is still stored by
        // RequestInfo, so the next poll in a menu picks it up.
        if (_info == null || !WWWError.IsSuccess(_info) || !IsInMenus()) return;
        Safe(TeamPlayLobby.Refresh);
        if (_info.invites != null) for (int i = 0; i < _info.invites.Length; i++)
        {
            WWWResponse.PartyInviteInfo invite = _info.invites[i];
            // An invitation is shown at most once per session: its id is recorded before the popup
            // opens, whatever the player answers.
            if (invite.recipient != MainSystem.user.Usn || answeredInvites.Contains(invite.invite_id)) continue;
            // A busy popup stack or an open room defers the invite to a later poll without marking
            // it as answered.
            if (!MainSystem.ui.main.Popup.IsEmpty || RoomOpen) continue;
            answeredInvites.Add(invite.invite_id);
            ShowInvite(invite);
            // At most one invitation is shown per poll; the rest wait for the next tick.
            return;
        }
        WWWResponse.PartyState room = Room;
        if (room != null)
        {
            if (StartRoomIfReady(room, _info.now)) return;
            Safe(FriendRoomPopup.Refresh);
            if (!RoomOpen && MainSystem.ui.main.Popup.IsEmpty) FriendRoomPopup.Open();
            return;
        }
        Safe(FriendsScreen.Refresh);
        // Being in the room UI without a room in the snapshot means the other side closed it.
        if (RoomOpen) { FriendRoomPopup.CloseIfOpen(); Toast("TEAMPLAY_ROOM_CLOSED", "Your friend left the room."); }
        WWWResponse.PartyState partyNow = Party;
        NoticeTeam(partyNow);
        // A partner's search start is offered once, only while it is under START_WINDOW seconds
        // old by server time. It is not offered to the player who started it. For example, with
        // at=1000 and now=1019 it is offered; at now=1020 it is not.
        if (partyNow != null && partyNow.start != null && partyNow.start.at != 0 && partyNow.start.at != handledStart
            && partyNow.start.by != MainSystem.user.Usn && _info.now - partyNow.start.at < START_WINDOW && MainSystem.ui.main.Popup.IsEmpty)
        {
            handledStart = partyNow.start.at;
            ShowPartnerSearch(partyNow);
        }
    }

    // A room start moves every viewer once, while it is still fresh.
    private static bool StartRoomIfReady(WWWResponse.PartyState _room, long _now)
    {
        WWWResponse.RoomStart start = _room.room.start;
        // Keyed on battle_key, so each viewer starts a given room battle only once, even though
        // every poll repeats it.
        if (start == null || start.battle_key == 0 || start.battle_key == handledRoomStart) return false;
        // A start ROOM_START_WINDOW seconds old or more is ignored, so a client returning late
        // does not jump into a battle that is already running.
        if (_now - start.at >= ROOM_START_WINDOW || !IsInMenus()) return false;
        handledRoomStart = start.battle_key;
        Safe(FriendRoomPopup.CloseIfOpen);
        StartFriendBattle(start, MyRoomDeck(_room), 0);
        return true;
    }

    /// <summary>A team appearing announces itself once to its leader; a break-up says so too.</summary>
    private static void NoticeTeam(WWWResponse.PartyState _party)
    {
        // Only a ranked party with at least two members counts as a team; anything else records 0.
        long now = _party != null && _party.kind == KIND_RANKED && _party.members != null && _party.members.Length >= 2 ? _party.party_id : 0;
        if (now == seenTeam) return;
        // Only the leader gets the joined toast. The member who accepted already saw their own
        // toast in ShowInvite.
        if (now != 0 && _party.leader == MainSystem.user.Usn)
        {
            long other = 0;
            for (int i = 0; i < _party.members.Length; i++) if (_party.members[i] != MainSystem.user.Usn) other = _party.members[i];
            MainSystem.ui.main.Popup.CreateToast(string.Format(Text("TEAMPLAY_TEAM_JOINED", "{0} teamed up with you. Press 2 VS 2 ARENA to search together."), NickOf(other)));
        }
        else if (now == 0 && seenTeam != 0) Toast("TEAMPLAY_TEAM_LEFT", "Your Ranked 2 vs 2 team broke up.");
        seenTeam = now;
    }
    private static void Safe(Action _update)
    { try { _update(); } catch (Exception e) { UnityEngine.Debug.LogWarning("[TeamPlay] screen update failed: " + e); } }

    /// <summary>The deck this member sat down with in the room; 0 when not seated.</summary>
    public static int MyRoomDeck(WWWResponse.PartyState _room)
    {
        if (_room != null && _room.room != null && _room.room.seats != null) for (int i = 0; i < _room.room.seats.Length; i++) if (_room.room.seats[i].usn == MainSystem.user.Usn) return _room.room.seats[i].deck_id;
        return 0;
    }

    private static void ShowInvite(WWWResponse.PartyInviteInfo _invite)
    {
        string text = _invite.kind == KIND_ROOM
            ? string.Format(Text("TEAMPLAY_ROOM_INVITE", "{0} invites you to a friendly battle."), NickOf(_invite.sender))
            : string.Format(Text("TEAMPLAY_TEAM_INVITE", "{0} invites you to team up for Ranked 2 vs 2."), NickOf(_invite.sender));
        bool room = _invite.kind == KIND_ROOM;
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, text, false, Bind(delegate()
        {
            PartyCall(WWWPacket.partyaccept, _invite.invite_id, delegate()
            { if (!room) Toast("TEAMPLAY_PARTY_JOINED", "You teamed up. Press 2 VS 2 ARENA to search together."); RequestInfo(OnPolled); });
        }), Bind(delegate() { PartyCall(WWWPacket.partydecline, _invite.invite_id, null); }), null, null)
        .SetButtonLabels(Text("TEAMPLAY_ACCEPT", "Accept"), Text("TEAMPLAY_DECLINE", "Decline"));
    }

    private static void ShowPartnerSearch(WWWResponse.PartyState _party)
    {
        string text = string.Format(Text("TEAMPLAY_PARTNER_SEARCHING", "{0} started a Ranked 2 vs 2 search. Join now?"), NickOf(_party.start.by));
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, text, false, Bind(delegate() { BeginSearch(RANKED); }), null, null, null)
        .SetButtonLabels(Text("TEAMPLAY_JOIN", "Join"), Text("BTN_NO", "No"));
    }

    /// <summary>Players still in the tutorial cannot search; a 2v2 team searches together.</summary>
    public static void StartTwoVsTwo()
    {
        if (MainSystem.user.MenuGuide.IsTier0())
        { Toast("TEAMPLAY_ERR_TUTORIAL", "Finish the tutorial battles first."); return; }
        WWWResponse.PartyState party = Party;
        // Without a party the player searches solo. A room-kind party must be left first, because
        // it is not a 2v2 team.
        if (party == null || party.kind != KIND_RANKED) { if (party != null) Toast("TEAMPLAY_ERR_IN_ROOM", "Leave your friend battle room first."); else BeginSearch(RANKED); return; }
        WWWHelper.Create<WWWResponse.PartyCommand>(WWWPacket.partysearch, Bind(delegate(WWWResponse.PartyCommand _response)
        {
            if (!HandleError(_response, _response.reason))
            { handledStart = _response.start.at; Toast("TEAMPLAY_PARTY_SEARCH", "Searching with your friend. They have 20 seconds to join."); BeginSearch(RANKED); }
            return true;
        }))
        .AddSid().Request();
    }

    public static void BeginSearch(int _mode)
    {
        if (!IsInMenus()) return;
        // searching suppresses invitations through IsInMenus. SEARCH_STALE_SECONDS releases that
        // block even if the flag is never cleared.
        searching = true;
        searchingSince = Time.realtimeSinceStartup;
        MainSystem.RunSystemCoroutine(BeginSearchAsync(_mode));
    }

    // The mode must be selected before the match scene loads; the stock loader does everything after.
    private static System.Collections.IEnumerator BeginSearchAsync(int _mode)
    {
        try
        {
            MainSystem.level.SetMode((BattleEnum)_mode);
            BackButtonScope.Use = false;
            DisableCameraEventScope.Lock();
            try
            {
            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Model.Hide();
            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
            // The flag is cleared in finally once the load has started, so an exception or an
            // abandoned coroutine cannot leave searching set.
            yield return null;   // let the load start before the queue races it
            }
            finally { DisableCameraEventScope.Release(); }
        }
        finally { searching = false; }
    }

    /// <summary>The server refused the queued match because both players chose the same Leader:
    /// show the explanation instead of waiting out the queue for nothing.</summary>
    public static bool ExplainClose(int _reason)
    {
        if (_reason != CLOSE_SAME_LEADER) return false;
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, Text("TEAMPLAY_SAME_LEADER", "You and your teammate chose the same leader. Identical Leaders cannot be on the same team: pick decks with different leaders and search again."), true);
        return true;
    }

    /// <summary>The practice stage; 0 outside the practice match it was started for.</summary>
    public static int PracticePreviewStage { get { return MainSystem.level.mode == BattleEnum.Clan_Friendly_1vs1 && MainSystem.user.clanData.battleKey == practicePreviewBattleKey ? practicePreviewStage : 0; } }

    public static void StartFriendBattle(WWWResponse.RoomStart _start, int _deckId, int _practiceStage = 0)
    {
        if (!IsInMenus()) return;
        searching = true;
        searchingSince = Time.realtimeSinceStartup;
        MainSystem.ui.main.Popup.ClearPopup();
        MainSystem.level.SetMode(BattleEnum.Clan_Friendly_1vs1);
        MainSystem.user.clanData.battleHash = MainSystem.user.Hash;
        MainSystem.user.clanData.battleTimestamp = MainSystem.user.Timestamp;
        MainSystem.user.clanData.battleKey = _start.battle_key;
        // The practice stage is tied to this battle key. PracticePreviewStage reads 0 in any later
        // friendly match.
        practicePreviewStage = _practiceStage; practicePreviewBattleKey = _start.battle_key;
        MainSystem.user.clanData.battleTeam = 0;
        if (_deckId != 0) MainSystem.user.CurrentDeckId = _deckId;
        int bound = generation;
        WWWHelper.MatchingServerList(delegate(WWWResponse.MatchingServerList _response)
        {
            // The mode and clan data are already set. Only the connection is withheld if the
            // session changed.
            if (!IsCurrent(bound)) return true; // the session ended while it was in flight: starting now would start a battle for someone else
            if (!WWWError.IsSuccess(_response) || _response.matching_server_list == null || _response.matching_server_list.Length == 0)
            { searching = false; Toast("MATCH_MSG_FAIL", "Could not reach the battle server."); return true; }
            // Only the first server in the list is used.
            MainSystem.RunSystemCoroutine(ConnectFriendBattle(_response.matching_server_list[0].ip, _response.matching_server_list[0].port));
            return true;
        });
    }

    /// <summary>Solo private match against the server's scripted opponent.</summary>
    public static void StartPractice(string _kind, string _myDeck, string _botDeck, int _deckId, int _stageId = 0)
    {
        if (!IsInMenus()) return;
        WWWRequest request = WWWHelper.Create<WWWResponse.RoomCommand>(WWWPacket.practicestart, Bind(delegate(WWWResponse.RoomCommand _response)
        {
            if (!HandleError(_response, _response.reason) && _response.start != null && _response.start.battle_key != 0) StartFriendBattle(_response.start, 0, _stageId);
            return true;
        }))
        .AddSid().Add("kind", _kind);
        // Ranked practice sends a deck id; the other kinds send explicit deck strings for both
        // sides.
        if (_kind == PRACTICE_RANKED) request.Add("deck_id", _deckId);
        else request.Add("my_deck", _myDeck).Add("bot_deck", _botDeck);
        if (_stageId != 0) request.Add("stage_id", _stageId);
        request.Request();
    }

    private static System.Collections.IEnumerator ConnectFriendBattle(string _ip, int _port)
    {
        BackButtonScope.Use = false;
        using (DisableCameraEventScope.Lock())
        {
        MatchingClient client = MainSystem.matchClient;
        SWCoroutine loadLevel = null;
        client.Init();
        client.onConnect += delegate(ITCPClient _client)
        {
            if (client.state == TCPClientConnectState.Connected)
            {
                MainSystem.ui.main.UnloadMenu();
                MainSystem.ui.main.Model.Hide();
                loadLevel = MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
            }
            else
            {
                // Any connect result other than Connected drops the client and tells the player.
                // The load loop below then ends on the state the client reports.
                client.Disconnect();
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MATCH_MSG_FAIL", true);
            }
        };
        client.onLeaveServer += delegate(ITCPClient _client, ErrorInfo error)
        {
            if (client.state == TCPClientConnectState.LeftServer && MainSystem.ui.current is Match)
            { MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby)); MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("MATCH_MSG_CANCEL_6", "The opponent has left the game."), true); }
            client.Disconnect();
        };
        client.Connect(_ip, _port);
        bool isContinue = true;
        while (isContinue)
        {
            yield return null;
            if (!client.IsValid)
	            break;
            switch (client.state)
            {
            case TCPClientConnectState.NoServerList:
            case TCPClientConnectState.FailGetServerList:
            case TCPClientConnectState.LeftServer:
            case TCPClientConnectState.DontConnect:
            case TCPClientConnectState.DontLogin:
            // Login also ends the wait: from there the match scene drives the connection, and this
            // coroutine only waits for the level load it started.
            case TCPClientConnectState.Login:
                isContinue = false;
                break;
            }
        }
        // searching is cleared when the connection ends, whatever the outcome, before waiting out
        // the scene load.
        searching = false;
        if (loadLevel != null) yield return loadLevel;
        }
    }

    /// <summary>
    /// Records the room and the other players of the match that just ended.
    /// </summary>
    public static void OnGameOver(Game.GameOverData _data, Game.GameOverPlayerData _mine)
    {
        LastPlayers.Clear();
        // A missing game key stores an empty string rather than null.
        LastRoom = _mine == null || _mine.game_key == null ? string.Empty : _mine.game_key;
        if (_data == null || _data.userlist == null) return;
        for (int i = 0; i < _data.userlist.Length; i++)
        {
            long usn = (long)_data.userlist[i].usn;
            // The local player and any id of zero or below are left out of the recent-players
            // list.
            if (usn == MainSystem.usn || usn <= 0) continue;
            MatchUserData? user;
            string nickname = usn.ToString();
            // The id stands in as the name when no match data is known for that player.
            if (MainSystem.GetMatchUserData(usn, out user) && user.HasValue) nickname = user.Value.nickname;
            LastPlayers.Add(new TeamPlayPlayer(usn, nickname));
        }
    }

    public const string PRACTICE_HARD = "hard", PRACTICE_MEDIUM = "medium", PRACTICE_RANKED = "ranked";
}
