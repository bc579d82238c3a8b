/*
 * Holds two port features. PortOpenStart.Apply(true) sets a static flag, lowers four tier gates in
 * the game settings to 1 and opens all rune dungeons. PortTeamPlayTour is started by Begin with a
 * mode string and lives on a persistent object. Once the lobby appears it drives the UI as a
 * script: either the host sequence or the guest polling loop. Both rely on WaitFor, which polls a
 * condition once a second and only logs on timeout, so a missed step never stops the script and
 * later steps still run. Buttons and friend rows are found by their paths and names in the Friends
 * scene hierarchy and clicked through their event delegates.
 */
using System;
using System.Linq;
using FriendsUI;
using LadderRankingUI;
using UnityEngine;
using static Util;

namespace SWFA.Port
{
    // Opens the tier-gated content from the start.
    public static class PortOpenStart
    {
        /// <summary>
        /// Becomes true on the first Apply(true) and is never reset here, so it stays on for the
        /// rest of the run.
        /// </summary>
        public static bool Active { get; private set; }

        public static void Apply(bool on)
        {
            // Apply(false) changes neither Active nor the settings, so it cannot turn off an
            // earlier Apply(true).
            if (!on)
            {
                return;
            }
            Active = true;
            SettingProperty setting = GameBridge.Setting;
            // With no settings object yet, only the tier values are skipped; Active is already set
            // and the rune dungeons still open below.
            if (setting != null)
            {
                // Each of the four gates is overwritten with 1 in place; the earlier values are
                // not kept anywhere.
                setting.ARCADE_OPEN_TIER.Value = 1;
                setting.OPEN_2VS2.Value = 1;
                setting.CLAN_OPEN_TIER.Value = 1;
                setting.DUNGEON_CONTENTS_OPEN_TIER.Value = 1;
            }
            GameBridge.OpenAllRuneDungeons();
            Debug.Log("[SWFA] everything open from the start");
        }
    }

    // Test harness for the Team VS mode: the host befriends the guest, plays a
    // friend battle in a room, then teams up for a ranked 2 vs 2; the guest
    // accepts friend requests and readies up in the room.
    public sealed class PortTeamPlayTour : MonoBehaviour
    {
        /// <summary>
        /// True only for the exact mode "teamplay-host"; every other mode string runs the guest
        /// loop.
        /// </summary>
        private bool host;
        /// <summary>
        /// Nickname taken from the -swfaTourFriend=... argument, or empty when that argument is
        /// absent; the host searches for it and finds the friend's row by it.
        /// </summary>
        private string friend;
        /// <summary>
        /// Time the guest first saw a result screen, or -1 while none is showing; LeaveResult uses
        /// it to hold the screen for 10 seconds before pressing OK.
        /// </summary>
        private float resultSince = -1f;

        public static void Begin(string _mode)
        {
            // DontDestroyOnLoad keeps this object, and with it the running coroutines, alive
            // across the FadeLevel scene loads that both scripts trigger.
            GameObject o = new GameObject("SWFA.TeamPlayTour");
            DontDestroyOnLoad(o);
            PortTeamPlayTour tour = o.AddComponent<PortTeamPlayTour>();
            tour.host = _mode == "teamplay-host";
            tour.friend = Arg("-swfaTourFriend") ?? string.Empty;
            Debug.Log("[SWFA tour] " + _mode + (tour.host ? " friend=" + tour.friend : string.Empty));
        }

        /// <summary>
        /// Returns the value of the first argument of the form name=value, e.g.
        /// "-swfaTourFriend=Player2" gives "Player2". Matching is ordinal and case-sensitive, and a
        /// bare name without "=" does not match. Null means no such argument.
        /// </summary>
        private static string Arg(string _name)
        {
            string[] args = Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                if (arg.StartsWith(_name + "=", StringComparison.Ordinal))
                {
                    return arg.Substring(_name.Length + 1);
                }
            }
            return null;
        }

        private static void Log(string _text)
        {
            // Stamps each line with whole seconds of real time since startup, truncated by the int
            // cast.
            Debug.Log("[SWFA tour] t=" + ((int)Time.realtimeSinceStartup) + "s " + _text);
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine. WaitFor only logs a timeout, so the
        /// 12-second pause and the chosen script follow even if the lobby never shows within 600
        /// seconds.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            yield return WaitFor(delegate { return InLobby(); }, 600f, "lobby");
            yield return Wait(12f);
            // Set before either script and not cleared here, so it stays on for the rest of the
            // run.
            PortAutopilot.HoldPopups = true;
            if (host)
            {
                yield return Host();
            }
            else
            {
                yield return Guest();
            }
        }

        private System.Collections.IEnumerator Host()
        {
            // The host needs both ranked play and parties switched on before it begins.
            yield return WaitFor(
                delegate { return TeamPlay.RankedOn && TeamPlay.PartiesOn; },
                60f,
                "team play offered");
            Log("lobby: 1 VS 1 and 2 VS 2 halves, 2 VS 2 tier " + TeamPlay.LadderTier(MainSystem.user.CurrentFactionId));
            yield return Wait(6f);
            yield return Leaderboard();
            // The Friends screen is opened on MainSystem's coroutine runner, so the next wait
            // polls until Friends becomes the current scene.
            MainSystem.RunSystemCoroutine(Friends.OpenAsync());
            yield return WaitFor(
                delegate { return Scene<Friends>() != null; },
                30f,
                "friends screen");
            yield return Wait(6f);
            Log("friends: Add Friends tab, search " + friend);
            Scene<Friends>().OnAddFriendsClick();
            yield return Wait(4f);
            // The search field and the page are the first active instances found. The search runs
            // only when both exist; otherwise the script goes on, and Press below logs that there
            // is no row.
            CustomInput input = FindObjectsByType<CustomInput>(FindObjectsSortMode.None).FirstOrDefault(
                delegate(CustomInput i) { return i.isActiveAndEnabled; });
            AddFriendsPage page = FindObjectsByType<AddFriendsPage>(FindObjectsSortMode.None).FirstOrDefault(
                delegate(AddFriendsPage p) { return p.isActiveAndEnabled; });
            if (input != null && page != null)
            {
                input.value = friend;
                page.OnSearchClick();
            }
            yield return Wait(5f);
            // Press clicks the first Action_ button of the first search result, which after the
            // search should be the friend's row.
            if (Press("Add_Friends", "Action_"))
            {
                Log("friends: friend request sent");
            }
            yield return Wait(4f);
            Log("friends: Requests tab");
            Scene<Friends>().OnRequestListClick();
            yield return Wait(5f);
            Log("friends: Friends tab, waiting for the guest to accept");
            Scene<Friends>().OnFriendsListClick();
            // While waiting, the extra action re-clicks the Friends tab to refresh the list. It
            // runs once a second but only fires when the whole-second clock is a multiple of 8,
            // e.g. at 96 s and 104 s.
            yield return WaitFor(
                delegate { return RowOf("Friends_List", friend) != null; },
                120f,
                "the guest in the friend list",
                delegate
                {
                    Friends f = Scene<Friends>();
                    if (f != null && ((int)Time.realtimeSinceStartup) % 8 == 0)
                    {
                        f.OnFriendsListClick();
                    }
                });
            yield return WaitFor(
                delegate { return RowOnline("Friends_List", friend); },
                60f,
                "the guest online");
            yield return Wait(4f);
            Log("friends: BATTLE");
            // The button child's name is "Action_" plus TeamPlay.Text's result, with "BATTLE"
            // passed as the default, e.g. "Action_BATTLE".
            PressOnRow("Friends_List", friend, "Action_" + TeamPlay.Text("TEAMPLAY_BATTLE", "BATTLE"));
            yield return WaitFor(
                delegate { return FriendRoomPopup.IsOpen; },
                90f,
                "the room");
            yield return Wait(6f);
            Log("room: the host's level switch");
            // SendMessage reaches a handler by name on any component of the room object, whether
            // or not it is public.
            Room().SendMessage("OnLevelSwitch");
            yield return Wait(5f);
            Log("room: Ready");
            Room().SendMessage("OnReady");
            // Battle returns once the UI is back in the menus, after which the room is expected to
            // reopen.
            yield return Battle("friend battle");
            yield return WaitFor(
                delegate { return FriendRoomPopup.IsOpen; },
                60f,
                "the room again after the battle");
            yield return Wait(6f);
            Log("room: Leave");
            // Leaves the party both locally and on the server before the Friends screen is
            // reopened for TEAM UP.
            PartyLeave();
            yield return Wait(6f);
            MainSystem.RunSystemCoroutine(Friends.OpenAsync());
            yield return WaitFor(
                delegate { return Scene<Friends>() != null; },
                30f,
                "friends screen");
            yield return Wait(6f);
            Log("friends: TEAM UP");
            PressOnRow("Friends_List", friend, "Action_" + TeamPlay.Text("TEAMPLAY_TEAM_UP", "TEAM UP"));
            // The team counts as formed only when the party kind is "ranked_2v2" and it lists
            // exactly two members.
            yield return WaitFor(
                delegate
                {
                    return TeamPlay.Party != null && TeamPlay.Party.kind == "ranked_2v2"
                        && TeamPlay.Party.members != null && TeamPlay.Party.members.Length == 2;
                },
                60f,
                "the team");
            yield return Wait(8f);
            // Reloads the lobby scene so the lobby is entered fresh, with the team, before the 2
            // VS 2 start.
            MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Lobby));
            yield return WaitFor(delegate { return InLobby(); }, 30f, "lobby");
            yield return Wait(8f);
            Log("lobby: 2 VS 2 ARENA with the team");
            TeamPlay.StartTwoVsTwo();
            yield return Battle("ranked 2 vs 2");
            yield return WaitFor(delegate { return InLobby(); }, 60f, "lobby");
            yield return Wait(10f);
            // Tier and points after the ranked match, for comparison with the tier logged on
            // arrival.
            Log("lobby after ranked 2 vs 2: tier " + TeamPlay.LadderTier(MainSystem.user.CurrentFactionId)
                + " points " + TeamPlay.LadderPoints(MainSystem.user.CurrentFactionId));
            yield return Leaderboard();
            PartyLeave();
            Log("done");
        }

        /// <summary>
        /// Opens the ranking popup, switches it to the 2 VS 2 board by sending OnBoardClick with
        /// true, then closes it. The popup is looked up again after each pause because it may have
        /// closed meanwhile. A missing popup just skips that step.
        /// </summary>
        private System.Collections.IEnumerator Leaderboard()
        {
            Log("leaderboard: 1 VS 1");
            RankingPopup.Show();
            yield return WaitFor(
                delegate { return Popup<RankingPopup>() != null; },
                20f,
                "leaderboard");
            yield return Wait(6f);
            Log("leaderboard: 2 VS 2");
            RankingPopup popup = Popup<RankingPopup>();
            if (popup != null)
            {
                popup.SendMessage("OnBoardClick", true);
            }
            yield return Wait(6f);
            popup = Popup<RankingPopup>();
            if (popup != null)
            {
                popup.OnCloseClick();
            }
            yield return Wait(3f);
        }

        /// <summary>
        /// Picks the first deck whose leader card id divided by 1000 is 1. For example, 1005 gives
        /// 1 and is chosen, while 2005 gives 2 and is skipped. With no such deck the current deck
        /// stays. The loop then runs forever, every 2 seconds, handling an open room, then a result
        /// screen, then friend requests in the lobby.
        /// </summary>
        private System.Collections.IEnumerator Guest()
        {
            // This account plays the Dark side; pick one of its own decks.
            foreach (int id in MainSystem.user.DeckIdList)
            {
                if (MainSystem.user.GetLeaderCardId(id) / 1000 == 1)
                {
                    MainSystem.user.CurrentDeckId = id;
                    Log("guest deck: Dark side, leader " + MainSystem.user.GetLeaderCardId(id));
                    break;
                }
            }
            float nextRequests = 0f;
            float roomSince = -1f;
            float readySince = -1f;
            while (true)
            {
                yield return Wait(2f);
                if (FriendRoomPopup.IsOpen)
                {
                    // roomSince only marks the first tick with the room open, for the log line.
                    if (roomSince < 0f)
                    {
                        roomSince = Time.realtimeSinceStartup;
                        Log("room open");
                    }
                    WWWResponse.RoomSeat seat = MySeat();
                    // Readying is timed across ticks. A seat marked ready clears the timer, and
                    // the first not-ready tick starts it. A later tick more than 5 seconds on
                    // presses Ready once and clears the timer. With 2-second ticks starting at 0,
                    // the press comes at 6 s.
                    if (seat != null && seat.ready == 1)
                    {
                        readySince = -1f;
                    }
                    else if (readySince < 0f)
                    {
                        readySince = Time.realtimeSinceStartup;
                    }
                    else if (Time.realtimeSinceStartup - readySince > 5f)
                    {
                        Log("room: Ready");
                        Room().SendMessage("OnReady");
                        readySince = -1f;
                    }
                    // While the room is open, nothing else is checked on this tick.
                    continue;
                }
                roomSince = -1f;
                // A visible result screen blocks the lobby work until LeaveResult presses OK.
                if (LeaveResult())
                {
                    continue;
                }
                if (!InLobby())
                {
                    continue;
                }
                // Accept incoming friend requests.
                if (Time.realtimeSinceStartup < nextRequests || !MainSystem.ui.main.Popup.IsEmpty)
                {
                    continue;
                }
                // Requests are fetched at most once every 8 seconds, and only while the main UI's
                // popup list is empty.
                nextRequests = Time.realtimeSinceStartup + 8f;
                bool waiting = false;
                bool answered = false;
                // The callback sets both flags; waiting is true only for a successful reply with
                // at least one entry in rbox_list. If no reply comes within the silent 20-second
                // wait below, answered stays false, waiting stays false and the pass ends.
                WWWHelper.GetRequestedBuddyList(
                    delegate (WWWResponse.GetRequestedBuddyList _response)
                    {
                        waiting = WWWError.IsSuccess(_response) && _response.rbox_list != null && _response.rbox_list.Length > 0;
                        answered = true;
                        return true;
                    });
                yield return WaitFor(delegate { return answered; }, 20f, null);
                if (!waiting)
                {
                    continue;
                }
                Log("friend request waiting: Friends, Requests tab");
                MainSystem.RunSystemCoroutine(Friends.OpenAsync());
                yield return WaitFor(
                    delegate { return Scene<Friends>() != null; },
                    30f,
                    "friends screen");
                yield return Wait(4f);
                Scene<Friends>().OnRequestListClick();
                yield return Wait(5f);
                // Only the first request row is accepted per pass; any further requests are found
                // on a later pass at least 8 seconds on.
                if (Press("Request_List", "Action_"))
                {
                    Log("friend request accepted");
                }
                yield return Wait(5f);
                // Returning to the lobby lets the InLobby check pass again on the next loop.
                MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Lobby));
                yield return WaitFor(delegate { return InLobby(); }, 30f, "lobby");
            }
        }

        /// <summary>
        /// Waits in three stages: up to 90 seconds to leave the menus, then up to 600 for a visible
        /// result screen. After a 10-second pause it presses OK and waits up to 90 seconds to be
        /// back in the menus. A timed-out stage does not stop the next one.
        /// </summary>
        private System.Collections.IEnumerator Battle(string _what)
        {
            // When no UI root is current, InMenus is false, so this first wait also ends then.
            yield return WaitFor(
                delegate { return !InMenus(); },
                90f,
                _what + ": leaving the menus");
            Log(_what + ": matching / battle");
            yield return WaitFor(
                delegate { return Result() != null; },
                600f,
                _what + ": result screen",
                delegate { });
            yield return Wait(10f);
            Log(_what + ": result screen -> OK");
            IngameResultPopup result = Result();
            if (result != null)
            {
                result.OnOk();
            }
            yield return WaitFor(delegate { return InMenus(); }, 90f, _what + ": back in the menus");
        }

        // The guest leaves a ranked result the same way.
        private bool LeaveResult()
        {
            // Non-blocking counterpart of Battle's result step for the polling loop. It returns
            // true while a result screen is visible, so the caller skips other work. On the first
            // call more than 10 seconds after the screen was first seen, it presses OK and resets
            // the timer.
            IngameResultPopup result = Result();
            if (result == null)
            {
                resultSince = -1f;
                return false;
            }
            if (resultSince < 0f)
            {
                resultSince = Time.realtimeSinceStartup;
                Log("result screen");
            }
            else if (Time.realtimeSinceStartup - resultSince > 10f)
            {
                Log("result screen -> OK");
                resultSince = -1f;
                result.OnOk();
            }
            return true;
        }

        /// <summary>
        /// A result screen counts only when a popup is both active and reports IsVisible; otherwise
        /// the result is null.
        /// </summary>
        private static IngameResultPopup Result()
        {
            return FindObjectsByType<IngameResultPopup>(FindObjectsSortMode.None).FirstOrDefault(
                delegate(IngameResultPopup p) { return p.isActiveAndEnabled && p.IsVisible; });
        }

        /// <summary>
        /// Requires both an enabled Lobby object and the Lobby as MainSystem's current UI root, so
        /// an enabled Lobby that is not the current root does not count.
        /// </summary>
        private static bool InLobby()
        {
            Lobby lobby = FindFirstObjectByType<Lobby>();
            return lobby != null && lobby.isActiveAndEnabled && MainSystem.ui != null && MainSystem.ui.current is Lobby;
        }

        /// <summary>
        /// "In the menus" means any current UI root except a Match or a SingleModeGame; it is false
        /// while no root is current.
        /// </summary>
        private static bool InMenus()
        {
            SceneUIRoot ui = MainSystem.ui != null ? MainSystem.ui.current : null;
            return ui != null && !(ui is Match) && !(ui is SingleModeGame);
        }

        /// <summary>
        /// Null unless the current root is of type T, e.g. Scene&lt;Friends&gt;() is null while the
        /// lobby is current.
        /// </summary>
        private static T Scene<T>() where T : SceneUIRoot
        {
            return MainSystem.ui == null ? null : MainSystem.ui.current as T;
        }

        /// <summary>
        /// First active instance of the popup type, or null.
        /// </summary>
        private static T Popup<T>() where T : BasePopup
        {
            return FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(
                delegate(T p) { return p.isActiveAndEnabled; });
        }

        /// <summary>
        /// With no room popup, a new empty object is returned so that the SendMessage calls always
        /// have a target.
        /// </summary>
        private static GameObject Room()
        {
            FriendRoomPopup room = FindFirstObjectByType<FriendRoomPopup>();
            return room != null ? room.gameObject : new GameObject("no room");
        }

        /// <summary>
        /// The seat whose usn equals this user's Usn, or null when there is no room state or no
        /// seat list.
        /// </summary>
        private static WWWResponse.RoomSeat MySeat()
        {
            WWWResponse.PartyState room = TeamPlay.Room;
            if (room == null || room.room.seats == null)
            {
                return null;
            }
            return room.room.seats.FirstOrDefault(
                delegate(WWWResponse.RoomSeat s) { return s.usn == MainSystem.user.Usn; });
        }

        /// <summary>
        /// Closes the room popup locally first, then asks the server to leave the party and
        /// refreshes party info when the reply arrives.
        /// </summary>
        private static void PartyLeave()
        {
            FriendRoomPopup.CloseIfOpen();
            TeamPlay.PartyCall(WWWPacket.partyleave, 0L, delegate { TeamPlay.RequestInfo(null); });
        }

        /// <summary>
        /// Pages are looked up by a fixed path under the Friends screen; the result is null when
        /// Friends is not current or the path is missing.
        /// </summary>
        private static Transform Page(string _page)
        {
            Friends friends = Scene<Friends>();
            return friends == null ? null : friends.transform.Find("Center (Anchor)/_Fade/" + _page);
        }

        /// <summary>
        /// Returns the first grid row whose name label matches the nickname after
        /// NickName.WithoutGuestWord, ignoring case. Rows without a name label are skipped. Null
        /// when the page, the grid or a match is missing.
        /// </summary>
        private static Transform RowOf(string _page, string _nick)
        {
            Transform page = Page(_page);
            Transform grid = page == null ? null : page.Find("Scroll/Grid");
            if (grid == null)
            {
                return null;
            }
            foreach (Transform child in grid)
            {
                Transform nameTr = child.Find("Master_Name (Label)");
                UILabel label = nameTr != null ? nameTr.GetComponent<UILabel>() : null;
                if (label != null && string.Equals(label.text, NickName.WithoutGuestWord(_nick), StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// A row is online when its first child whose name, trimmed of quotes and spaces, starts
        /// with "Online" is itself active; a child named "'Online'" counts. No such child, or no
        /// row, gives false.
        /// </summary>
        private static bool RowOnline(string _page, string _nick)
        {
            Transform row = RowOf(_page, _nick);
            if (row == null)
            {
                return false;
            }
            foreach (Transform child in row)
            {
                if (child.name.Trim('\'', ' ').StartsWith("Online"))
                {
                    return child.gameObject.activeSelf;
                }
            }
            return false;
        }

        // Press the first matching button on the first row.
        private static bool Press(string _page, string _prefix)
        {
            // Logs and returns false when the page or grid is missing or empty, or when the first
            // row has no active child whose name starts with the prefix.
            Transform page = Page(_page);
            Transform grid = page == null ? null : page.Find("Scroll/Grid");
            if (grid == null || grid.childCount == 0)
            {
                Log(_page + ": no row");
                return false;
            }
            foreach (Transform child in grid.GetChild(0))
            {
                if (child.name.StartsWith(_prefix) && child.gameObject.activeInHierarchy)
                {
                    return Click(child.gameObject);
                }
            }
            Log(_page + ": no " + _prefix + " button");
            return false;
        }

        /// <summary>
        /// The button must be a direct child of the friend's row with exactly this name; otherwise
        /// the method logs and returns false.
        /// </summary>
        private static bool PressOnRow(string _page, string _nick, string _button)
        {
            Transform row = RowOf(_page, _nick);
            Transform button = row == null ? null : row.Find(_button);
            if (button == null)
            {
                Log(_page + ": no " + _button + " for " + _nick);
                return false;
            }
            return Click(button.gameObject);
        }

        /// <summary>
        /// Tries the UIEventTrigger's onClick list first, then the UIButton's, and executes only
        /// the first non-empty one. Otherwise it sends OnClick with DontRequireReceiver and still
        /// returns true, whether or not anything handled it.
        /// </summary>
        private static bool Click(GameObject _button)
        {
            UIEventTrigger trigger = _button.GetComponent<UIEventTrigger>();
            if (trigger != null && trigger.onClick.Count > 0)
            {
                EventDelegate.Execute(trigger.onClick);
                return true;
            }
            UIButton button = _button.GetComponent<UIButton>();
            if (button != null && button.onClick.Count > 0)
            {
                EventDelegate.Execute(button.onClick);
                return true;
            }
            _button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>
        /// Waits in real time, so pauses and a changed timeScale do not stretch it.
        /// </summary>
        private static System.Collections.IEnumerator Wait(float _seconds)
        {
            yield return new WaitForSecondsRealtime(_seconds);
        }

        /// <summary>
        /// Polls _done once a second until it is true or the deadline set on entry passes. An
        /// exception from _done counts as not done, and one from _each is swallowed. The condition
        /// is checked before the deadline, so a late success still logs "reached". _each runs after
        /// each failed check that is not yet past the deadline. On timeout it only logs, when _what
        /// is given, and ends normally, so the caller cannot tell the two outcomes apart.
        /// </summary>
        private static System.Collections.IEnumerator WaitFor(Func<bool> _done, float _timeout, string _what, Action _each = null)
        {
            float until = Time.realtimeSinceStartup + _timeout;
            while (true)
            {
                bool done;
                try
                {
                    done = _done();
                }
                catch (Exception)
                {
                    done = false;
                }
                if (done)
                {
                    if (_what != null)
                    {
                        Log("reached: " + _what);
                    }
                    yield break;
                }
                if (Time.realtimeSinceStartup > until)
                {
                    if (_what != null)
                    {
                        Log("TIMEOUT: " + _what);
                    }
                    yield break;
                }
                if (_each != null)
                {
                    try
                    {
                        _each();
                    }
                    catch (Exception)
                    {
                    }
                }
                yield return new WaitForSecondsRealtime(1f);
            }
        }
    }
}
