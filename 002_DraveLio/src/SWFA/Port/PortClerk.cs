/*
 * Runs Google account linking, sign-in, unlinking and sign-out against the server's clerk
 * commands, from one persistent component created on first use. The static entry points take taps
 * from the setup and start screens, check the busy flags and the current Phase, and start
 * coroutines that send commands through Post. Post adds the session and player ids and hands back
 * parsed JSON, or null on any failure. A start answer carries a challenge, a secret and a browser
 * address. PollAsync then redeems them until the server reports a final state, and Finish returns
 * to Ready and asks for fresh status. Every coroutine shares the generation counter, so a late
 * answer to an abandoned step is dropped; state changes go through Set, which raises Changed.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace SWFA.Port
{
    /// <summary>
    /// Google account linking and sign-in, offered on the setup and start screens.
    ///
    /// When the server does not support it, the entry shows as unavailable and
    /// the game keeps working as before.
    ///
    /// Flow: ask the clerk for an address -> open it in the system browser
    /// -> keep asking "done yet?" -> finish. A finished sign-in or sign-out
    /// restarts the game so it loads the account it now plays.
    /// </summary>
    public class PortClerk : MonoBehaviour
    {
        /// <summary>
        /// Unknown lasts until the first status answer is applied, Unavailable covers every failed
        /// or negative status, and Waiting lasts from a started request until Finish.
        /// </summary>
        public enum Phase { Unknown, Unavailable, Ready, Waiting }

        /// <summary>
        /// PollSeconds is the gap between redeem requests unless focus returns first;
        /// RequestTimeout is truncated to whole seconds for UnityWebRequest; MaxNetworkFailures
        /// counts consecutive null answers within one wait.
        /// </summary>
        const float PollSeconds = 3f;
        const float RequestTimeout = 15f;
        const int MaxNetworkFailures = 5;

        static PortClerk instance;

        /// <summary>
        /// Raised on every Set, even when no value actually changed.
        /// </summary>
        public static event System.Action Changed;

        public static Phase State { get; private set; } = Phase.Unknown;
        public static bool Linked { get; private set; }
        public static bool SignedInHere { get; private set; }
        /// <summary>"link", "signin", or null when not waiting.</summary>
        public static string WaitingFor { get; private set; }

        /// <summary>
        /// The challenge and secret go with every redeem and cancel and are cleared by Finish;
        /// deadline is measured in realtimeSinceStartup seconds.
        /// </summary>
        string challenge, secret;
        float deadline;
        /// <summary>
        /// pollNow cuts the current wait between redeems short; busyShown limits the busy popup to
        /// once per started request.
        /// </summary>
        bool pollNow, busyShown;
        int generation;          // bumped when a request is abandoned, so stale answers are ignored
        /// <summary>
        /// starting, cancelling and changing mark the three kinds of request in flight; refreshing
        /// and refreshAgain fold overlapping Refresh calls into one extra status request.
        /// </summary>
        bool starting, cancelling, changing, refreshing, refreshAgain;

        /// <summary>
        /// The object survives scene loads, so the static state and any running poll outlive screen
        /// changes; the Unity null check also recreates it if it was destroyed.
        /// </summary>
        static PortClerk Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("SWFA Clerk");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<PortClerk>();
                }
                return instance;
            }
        }

        // ------------------------------------------------------------ entry points

        public static void Refresh()
        {
            // A Refresh during one in flight only marks that another is needed, and RefreshAsync
            // starts it once its own answer is back instead of applying that older answer.
            if (Instance.refreshing) { Instance.refreshAgain = true; return; }
            Instance.StartCoroutine(Instance.RefreshAsync());
        }

        /// <summary>Tapping "Link Google account" on the setup screen.</summary>
        public static void OnLinkEntryClick()
        {
            // Taps during any request in flight are ignored rather than queued.
            if (Instance.starting || Instance.cancelling || Instance.changing) return;
            // While waiting for the browser, the same entry offers to stop instead.
            if (State == Phase.Waiting) { AskCancel(); return; }
            // The Refresh lets a later tap succeed once the server answers again.
            if (State != Phase.Ready) { Popup("Google sign-in is not available on this server right now."); Refresh(); return; }

            // When both flags are set, sign-out is offered rather than unlink; both ask first,
            // while linking starts directly.
            if (SignedInHere)
                Confirm("This device plays a Google-signed-in account. Sign out on this " +
                        "device? The game restarts with this device's own account; nothing is deleted.",
                    () => Instance.StartCoroutine(Instance.SimpleAsync("clerksignout")));
            else if (Linked)
                Confirm("This account is linked to a Google account. Remove the link? " +
                        "Devices signed in with it go back to their own accounts; your " +
                        "progress stays.",
                    () => Instance.StartCoroutine(Instance.SimpleAsync("clerkunlink")));
            else
                Instance.StartCoroutine(Instance.BeginAsync("link"));
        }

        /// <summary>Tapping "Sign in with Google" on the start screen.</summary>
        public static void OnSignInEntryClick()
        {
            if (Instance.starting || Instance.cancelling || Instance.changing) return;
            if (State == Phase.Waiting) { AskCancel(); return; }
            if (State != Phase.Ready) { Popup("Google sign-in is not available on this server right now."); Refresh(); return; }

            // Already on a Google account: behave exactly like the setup screen.
            if (SignedInHere) { OnLinkEntryClick(); return; }

            Instance.StartCoroutine(Instance.BeginAsync("signin"));
        }

        static void AskCancel()
        {
            // CancelAsync repeats its own busy check, since the confirmation can be answered after
            // another request has started.
            Confirm("Waiting for the browser. Stop signing in?",
                () => Instance.StartCoroutine(Instance.CancelAsync()));
        }

        // ------------------------------------------------------------ requests

        IEnumerator RefreshAsync()
        {
            refreshing = true; refreshAgain = false;
            // A start, cancel or finish bumps generation while this request is out, and the answer
            // is then dropped.
            int mine = generation;
            JsonData answer = null;
            yield return Post("clerkstatus", null, r => answer = r);
            refreshing = false;
            if (refreshAgain) { Refresh(); yield break; }
            // Applying a status here would overwrite Phase.Waiting or race a request being started
            // or cancelled, so the answer is discarded.
            if (State == Phase.Waiting || starting || cancelling || mine != generation) yield break;

            // A null answer, a missing code (Int gives -1), a non-zero code, or available not
            // being true all give Unavailable and clear both flags.
            if (answer == null || Int(answer, "code") != 0 || !Bool(answer, "available"))
                Set(Phase.Unavailable, false, false);
            else
                Set(Phase.Ready, Bool(answer, "linked"), Bool(answer, "signed_in_here"));
        }

        IEnumerator BeginAsync(string kind)
        {
            // No request is sent unless Ready and no start or cancel is running.
            if (starting || cancelling || State != Phase.Ready) yield break;
            starting = true;
            // This bump drops any status answer still on its way.
            generation++;
            JsonData answer = null;
            yield return Post("clerkstart", new[] { "kind", kind }, r => answer = r);
            starting = false;

            // Str accepts a null answer and gives an empty string, so reading state before the
            // null check is harmless.
            string state = Str(answer, "state");
            if (answer == null || Int(answer, "code") != 0)
            {
                Popup("Could not reach the server. Please try again.");
                yield break;
            }
            // The Refresh brings Linked up to date so the entry offers unlinking next time.
            if (state == "already_linked") { Popup("This account is already linked to a Google account."); Refresh(); yield break; }
            // A started state without a url is treated as a failure to start.
            if (state != "started" || string.IsNullOrEmpty(Str(answer, "url")))
            {
                Popup(state == "unavailable" ? "Google sign-in is not available on this server right now."
                                             : Str(answer, "reason", "Google sign-in could not be started."));
                yield break;
            }

            challenge = Str(answer, "challenge");
            secret = Str(answer, "secret");
            // expires_in is clamped to 30..600 seconds plus 5 of margin: 300 at time 100 gives a
            // deadline of 405, and a missing value (-1) clamps to 30, giving 135.
            deadline = Time.realtimeSinceStartup + Mathf.Clamp(Int(answer, "expires_in"), 30, 600) + 5f;
            busyShown = false;
            // The second bump gives this wait its own generation, so Finish, CancelAsync or a
            // later start end its loop.
            var mine = ++generation;
            WaitingFor = kind;
            Set(Phase.Waiting, Linked, SignedInHere);

            Debug.Log("[SWFA port] Clerk " + kind + ": opening the system browser");
            // Phase is Waiting before the browser opens, so the focus handler can trigger an early
            // poll on return.
            Application.OpenURL(Str(answer, "url"));
            Toast("Finish in your browser, then come back to Force Arena.");
            // BeginAsync stays running, nested, for the whole poll.
            yield return PollAsync(mine);
        }

        IEnumerator PollAsync(int mine)
        {
            int failures = 0;
            // The loop ends as soon as generation moves or the phase leaves Waiting.
            while (mine == generation && State == Phase.Waiting)
            {
                // Waits frame by frame up to PollSeconds, ending early when pollNow is set.
                float next = Time.realtimeSinceStartup + PollSeconds;
                while (!pollNow && Time.realtimeSinceStartup < next) yield return null;
                pollNow = false;
                if (mine != generation) yield break;                 // abandoned (cancelled)

                // Checked before each redeem, so no redeem is sent past the deadline.
                if (Time.realtimeSinceStartup > deadline)
                { Finish("Sign-in timed out. Check your account status before trying again."); yield break; }

                JsonData answer = null;
                yield return Post("clerkredeem", new[] { "challenge", challenge, "secret", secret }, r => answer = r);
                // A cancel or finish during the request makes this answer stale.
                if (mine != generation) yield break;

                if (answer == null)
                {
                    // Could not reach the server. The redeem may still have gone
                    // through, so stop asking after a few tries and leave the next
                    // launch to say how the account ended up.
                    if (++failures >= MaxNetworkFailures)
                    { Finish("The connection was lost. The server may have completed the request. Restart the game to check your account."); yield break; }
                    continue;
                }
                // Any answer resets the count, so only consecutive failures end the wait.
                failures = 0;

                // A non-zero code ends the wait and asks for a restart; the popup's OK calls
                // MainSystem.ReturnToLogo.
                if (Int(answer, "code") != 0)
                {
                    // The session ended or the account changed.
                    Finish(null);
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,
                        "Your session ended or the account changed. Restart the game to load its current state.",
                        false, MainSystem.ReturnToLogo, null, null, null);
                    yield break;
                }

                string state = Str(answer, "state");
                if (state == "waiting") continue;
                // Busy keeps polling with the same challenge, exactly like waiting.
                if (state == "busy")
                {
                    // Transient: do not cancel, do not discard. Say so once.
                    if (!busyShown)
                    { busyShown = true; Popup("One of these accounts is playing or searching for a battle, or the battle server is busy. Signing in finishes by itself when it is free."); }
                    continue;
                }
                // Finish first sets Ready with the old flags and asks for status; Set then marks
                // the account linked straight away.
                if (state == "linked") { Finish("Your Google account is now linked to this commander."); Set(Phase.Ready, true, SignedInHere); yield break; }
                // A successful sign-in ends with a restart so the game loads the account it now
                // plays.
                if (state == "signed_in")
                {
                    Finish(null);
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,
                        "Signed in as " + Str(answer, "nick", "your account") + ". The game restarts to load it.",
                        false, MainSystem.ReturnToLogo, null, null, null);
                    yield break;
                }
                // Any other state ends the wait, with the server's reason when it gives one.
                Finish(state == "cancelled" ? "Signing in was cancelled. Nothing was changed."
                     : state == "expired" ? "The sign-in took too long and was stopped. Nothing was changed."
                     : Str(answer, "reason", "This request has finished. Check your account status before trying again."));
                yield break;
            }
        }

        IEnumerator CancelAsync()
        {
            if (cancelling || starting) yield break;
            cancelling = true;
            // The copies are taken before the bump, which makes PollAsync stop at its next
            // generation check and drops a redeem answer already on its way.
            string c = challenge, s = secret;
            generation++;                                  // stop polling before sending the cancel
            JsonData answer = null;
            // Without a challenge no request is sent, answer stays null, and the unconfirmed
            // branch runs.
            if (!string.IsNullOrEmpty(c))
                yield return Post("clerkcancel", new[] { "challenge", c, "secret", s }, r => answer = r);
            cancelling = false;

            // Only an explicit cancelled state counts as confirmation.
            if (answer != null && Int(answer, "code") == 0 && Str(answer, "state") == "cancelled")
                Finish("Signing in was cancelled.");
            else
            {
                // Could not confirm it. Do not claim cancellation, and do not leave
                // the entry as if nothing happened.
                Finish(null);
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,
                    "Cancellation could not be confirmed. Restart the game to check the current account.",
                    false, MainSystem.ReturnToLogo, null, null, null);
            }
        }

        /// <summary>
        /// Sends sign-out or unlink with no fields beyond the session and player ids.
        /// </summary>
        IEnumerator SimpleAsync(string command)
        {
            if (changing || starting || cancelling) yield break;
            changing = true;
            JsonData answer = null;
            yield return Post(command, null, r => answer = r);
            changing = false;

            // With no answer the outcome is unknown, so the player is sent to restart rather than
            // shown a guess.
            if (answer == null)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,
                    "The server did not answer. Restart the game to see the account's current state.",
                    false, MainSystem.ReturnToLogo, null, null, null);
                yield break;
            }
            string st = Str(answer, "state");
            if (Int(answer, "code") == 0 && (st == "signed_out" || st == "unlinked"))
            {
                // The server decides whether a restart is needed, as with a device signed in
                // through Google.
                if (Bool(answer, "restart"))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "Done. The game restarts.",
                        false, MainSystem.ReturnToLogo, null, null, null);
                    yield break;
                }
                Popup("The Google link was removed.");
                // Without a restart, both flags are cleared locally at once.
                Set(Phase.Ready, false, false);
            }
            else
            {
                // On failure the server's reason is shown and status is read again, since the
                // account may have changed anyway.
                Popup(Str(answer, "reason", "That did not work. Please try again."));
                Refresh();
            }
        }

        void Finish(string message)
        {
            // The bump ends any running poll and drops late answers to it.
            generation++;
            challenge = secret = null;
            WaitingFor = null;
            Set(Phase.Ready, Linked, SignedInHere);
            if (message != null) Popup(message);
            // Phase is already Ready, so this status answer is applied rather than discarded by
            // RefreshAsync.
            Refresh();
        }

        // Coming back from the browser: ask now instead of waiting for the next tick.
        void OnApplicationFocus(bool focus)
        {
            // Only sets the flag; PollAsync notices it within a frame and sends its redeem at
            // once.
            if (focus && State == Phase.Waiting) pollNow = true;
        }

        static void Set(Phase phase, bool linked, bool signedInHere)
        {
            State = phase; Linked = linked; SignedInHere = signedInHere;
            Changed?.Invoke();
        }

        // ------------------------------------------------------------ transport

        static IEnumerator Post(string command, string[] pairs, System.Action<JsonData> done)
        {
            // SecureUrl upgrades http to https only when this build uses plain http and no
            // override is set.
            string server = SecureUrl(MainSystem.server != null ? MainSystem.server.web_server : null);
            // Without https, or an override, nothing is sent and the caller gets null.
            if (!SecureServer(server))
            {
                // Never send an id or token over plaintext.
                Debug.LogWarning("[SWFA port] Clerk " + command + ": not sent, the server is not https");
                done(null); yield break;
            }
            string sid = MainSystem.user != null ? MainSystem.user.Sid : null;
            // Without a server or a session there is nothing to send, and the caller gets null.
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(sid)) { done(null); yield break; }

            var form = new WWWForm();
            form.AddField("sid", sid);
            form.AddField("pid", DraveLioDK.PlayerID ?? "");
            if (pairs != null)
                for (int i = 0; i + 1 < pairs.Length; i += 2) form.AddField(pairs[i], pairs[i + 1] ?? "");

            using (var req = UnityWebRequest.Post(server.TrimEnd('/') + "/SW/" + command, form))
            {
                req.timeout = (int)RequestTimeout;
                yield return req.SendWebRequest();

                // A request left over from a previous session must not drive this one.
                if (MainSystem.user == null || MainSystem.user.Sid != sid)
                { done(null); yield break; }

                // Every path below ends in a done call, so the caller sees parsed JSON or null.
                if (req.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning("[SWFA port] Clerk " + command + ": " + req.error);
                    done(null);
                    yield break;
                }
                // A body that is not JSON is reported as null, like a network failure.
                try { done(JsonMapper.ToObject(req.downloadHandler.text)); }
                catch (System.Exception) { done(null); }
            }
        }

        // ------------------------------------------------------------ helpers

        static string SecureUrl(string server) =>
            PortConfig.PlainHttpOnly && PortConfig.ServerOverride == null
            && server != null && server.StartsWith("http://")
                ? "https://" + server.Substring("http://".Length) : server;

        static bool SecureServer(string server) =>
            !string.IsNullOrEmpty(server)
            && (server.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase) || PortConfig.ServerOverride != null);

        /// <summary>
        /// The fallbacks are empty string, -1 and false, so a missing or mistyped field reads as
        /// absent; because callers require code 0, a missing code counts as failure.
        /// </summary>
        static string Str(JsonData d, string k, string fallback = "") =>
            d != null && d.IsObject && d.Keys.Contains(k) && d[k] != null && d[k].IsString ? (string)d[k] : fallback;
        static int Int(JsonData d, string k) =>
            d != null && d.IsObject && d.Keys.Contains(k) && d[k] != null && d[k].IsInt ? (int)d[k] : -1;
        static bool Bool(JsonData d, string k) =>
            d != null && d.IsObject && d.Keys.Contains(k) && d[k] != null && d[k].IsBoolean && (bool)d[k];

        static void Popup(string text) =>
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, text, true, null, null, null, null);
        /// <summary>
        /// The same text is passed as both arguments to CreateToast.
        /// </summary>
        static void Toast(string text) => MainSystem.ui.main.Popup.CreateToast(text, text);
        /// <summary>
        /// The yes action runs only when the player confirms.
        /// </summary>
        static void Confirm(string text, System.Action yes) =>
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, text, true, yes, null, null, null);

        /// <summary>
        /// Replaces a label's text for good. The game's localization rewrites
        /// labels from its key table, so its components are removed first and
        /// cannot do this again.
        /// </summary>
        public static void SetLabel(UILabel label, string text)
        {
            if (label == null) return;
            foreach (var component in label.GetComponents<MonoBehaviour>())
                if (component is UILocalize || component is UILocalizeEx) Object.DestroyImmediate(component);
            label.text = text;
        }

        /// <summary>The label of a state child ("Connected"/"Disconnected",
        /// "On"/"Off"), among the roots it may actually live under.</summary>
        public static UILabel StateLabel(Transform[] roots, params string[] names)
        {
            // Roots are tried in order, each with every name, and the first label found wins: for
            // roots {toggle, parent} and names Connected, On, that is toggle/Connected, toggle/On,
            // parent/Connected, parent/On.
            foreach (var root in roots)
            {
                // A root transform has no parent, so its null slot is skipped.
                if (root == null) continue;
                foreach (var name in names)
                {
                    var child = root.Find(name);
                    if (child == null) continue;
                    var label = child.GetComponentInChildren<UILabel>(true);
                    if (label != null) return label;
                }
            }
            return null;
        }

        public static void ApplyEntry(UIToggle toggle, bool on, string onText, string offText)
        {
            if (toggle == null) return;
            // The labels may sit under the toggle itself or beside it under its parent.
            var roots = new[] { toggle.transform, toggle.transform.parent };
            SetLabel(StateLabel(roots, "Connected", "On"), onText);
            SetLabel(StateLabel(roots, "Disconnected", "Off"), offText);
            // The toggle value is set only after both labels carry their new text.
            toggle.value = on;
        }

        /// <summary>What the (Off) state says, depending on where things stand.</summary>
        public static string OptionOffText
        {
            get
            {
                // Ready falls to the default, offering to link.
                switch (State)
                {
                    case Phase.Waiting: return "Waiting for browser... (tap to stop)";
                    case Phase.Unavailable: return "Google sign-in unavailable";
                    case Phase.Unknown: return "Google account";
                    default: return "Link Google account";
                }
            }
        }

        public static string SignInOffText
        {
            get
            {
                // Unlike OptionOffText, Unknown shows the sign-in text, just as Ready does.
                switch (State)
                {
                    case Phase.Waiting: return "Waiting for browser... (tap to stop)";
                    case Phase.Unavailable: return "Google sign-in unavailable";
                    default: return "Sign in with Google";
                }
            }
        }
    }
}
