using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Object = UnityEngine.Object;
#pragma warning disable 0618

namespace SWFA.Port
{
    /// <summary>
    /// Drives the client without touching the screen, so the port can be flown without a pointer.
    /// Handed `-swfaAutopilot <mode>` on the command line or the same extraGameActivity intent, it
    /// can carry the lobby through its download prompts and on to the ranked 1 VS 1 screen or the
    /// training modes, so the loading path of the first battle is observed rather than skipped.
    ///
    /// <para>Autopilot runs on mobile as well. There, captures are taken with Unity's normal
    /// screenshot path rather than the headless-only camera render.</para>
    ///
    /// <para>Every step here is something a player would do, carried out by calling the same handlers
    /// the game's own buttons are wired to. Nothing reads or writes the server, and nothing bypasses a
    /// prompt.</para>
    /// </summary>
    public sealed class PortAutopilot : MonoBehaviour
    {
        /// <summary>
        /// Runs once after the first scene loads; without the option on the command line or in the
        /// intent, no object is created and nothing else in this file runs.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Boot()
        {
            // The command line wins over the intent. A bare "-swfaAutopilot" yields "lobby", and
            // "-swfaAutopilot=" yields an empty string, which turns the autopilot off just as an
            // absent option does.
            string mode = Arg("-swfaAutopilot") ?? PortPlatform.GetIntentExtra("swfaAutopilot");
            if (string.IsNullOrEmpty(mode))
            {
                return;
            }
            // Kept across scene loads so the step and capture clocks keep running through every
            // transition.
            var go = new GameObject("SWFA.Autopilot");
            DontDestroyOnLoad(go);
            // Mode is compared in lower case everywhere, so "Training" and "training" behave the
            // same.
            go.AddComponent<PortAutopilot>().mode = mode.ToLowerInvariant();
            Debug.Log("[SWFA autopilot] on, mode " + mode);
            // "teamplay" is a scripted quest: it is begun here, at boot, so any scene it loads is
            // on the player's path.
            if (mode.ToLowerInvariant().StartsWith("teamplay"))
            {
                PortTeamPlayTour.Begin(mode.ToLowerInvariant());
            }
        }

        /// <summary>While set, the lobby step leaves the tour's own popups (the ranking popup and
        /// the friend room) open.</summary>
        public static bool HoldPopups;

        /// <summary>
        /// Only consulted while HoldPopups is set; every other popup in the lobby is closed.
        /// </summary>
        static bool IsTourPopup(BasePopup _popup)
        {
            return _popup is LadderRankingUI.RankingPopup ||
                   _popup.GetComponent<FriendRoomPopup>() != null;
        }

        /// <summary>
        /// Returns the first match only. "name" alone gives "lobby", "name=value" gives "value",
        /// and an argument merely starting with the name, such as "-swfaAutopilotX", is ignored.
        /// Null means the option is absent.
        /// </summary>
        static string Arg(string name)
        {
            foreach (string a in Environment.GetCommandLineArgs())
            {
                if (a == name)
                {
                    return "lobby";
                }
                if (a.StartsWith(name + "=", StringComparison.Ordinal))
                {
                    return a.Substring(name.Length + 1);
                }
            }
            return null;
        }

        string mode;
        /// <summary>
        /// Negative means the lobby is not showing; every lobby delay is measured from this moment.
        /// </summary>
        float lobbySince = -1f;
        bool pickedLeader;
        bool battleStarted;
        /// <summary>
        /// Offline walk: 0 not begun, 1 waiting in the training lobby, 2 mode chosen, 3 battle
        /// started, 4 result dismissed.
        /// </summary>
        int offlineStep;
        /// <summary>
        /// Start of the wait for the current offline step. The initial 0 also doubles as "not yet
        /// set" in step 1.
        /// </summary>
        float offlineSince;
        /// <summary>
        /// Capture counter, so files sort in the order they were taken.
        /// </summary>
        int shot;
        // Guide pages load on demand, so a page's own button appears a second or two after the
        // page does: a page is only pressed once it has been showing for a while.
        object guidePage;
        float guidePageSince;
        /// <summary>
        /// The pack already sent OnSkip, so the next visit presses Next instead of skipping again.
        /// </summary>
        OpenPopup skippedPack;

        System.Collections.IEnumerator Start()
        {
            // Emptied on every run so that numbering from 001 never mixes with an earlier run's
            // files. A failure here is ignored, and the captures that follow may then fail to
            // write.
            string dir = Path.Combine(Application.persistentDataPath, "autopilot");
            try
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {
            }
            // Captures are paced apart from the Step clock (every 2 s from Start).
            float nextShot = 3f;
            // Capture interval in seconds. It is kept at 10 unless -swfaShotSeconds parses as a
            // positive number, so "0", "-5" or "abc" all fall back to 10.
            float every = 10f;
            string seconds = Arg("-swfaShotSeconds");
            float parsed;
            if (seconds != null && float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) && parsed > 0f)
            {
                every = parsed;
            }
            // Zero makes the first Step run on the first tick.
            float nextStep = 0f;
            while (true)
            {
                // Scaled time would stop the capture timer too: the frozen first screen is exactly
                // the state this file must keep advancing.
                yield return new WaitForSecondsRealtime(Mathf.Min(2f, every));
                if (Time.realtimeSinceStartup >= nextStep)
                {
                    // The next Step is due 2 s after this one, measured in real time.
                    nextStep = Time.realtimeSinceStartup + 2f;
                    try
                    {
                        // One failing Step only logs a warning; the loop carries on and tries
                        // again on the next tick.
                        Step();
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("[SWFA autopilot] " + e.Message);
                    }
                }
                if (Time.realtimeSinceStartup >= nextShot)
                {
                    // Scheduled from now, not from the previous due time, so a slow capture pushes
                    // later ones back instead of bunching them up.
                    nextShot = Time.realtimeSinceStartup + every;
                    shot++;
                    // Every loaded scene, joined with "+", for the log; the file name carries only
                    // the active one.
                    string scene = string.Join("+", Enumerable.Range(0, SceneManager.sceneCount)
                        .Select(i => SceneManager.GetSceneAt(i).name).ToArray());
                    // Zero-padded to three digits, so capture 7 becomes "007_<scene>.png". Past
                    // 999 the number simply grows wider.
                    string file = "autopilot/" + shot.ToString("000") + "_" + SceneManager.GetActiveScene().name + ".png";
                    if (Application.isBatchMode)
                    {
                        // Headless rendering has no screenshot read-back, so the cameras are
                        // rendered directly once the frame is complete.
                        yield return new WaitForEndOfFrame();
                        RenderCameras(Path.Combine(Application.persistentDataPath, file));
                    }
                    else
                    {
                        // Mobile players take the path relative to their own data folder.
                        ScreenCapture.CaptureScreenshot(Application.isMobilePlatform ? file : Path.Combine(Application.persistentDataPath, file));
                    }
                    Debug.Log("[SWFA autopilot] t=" + ((int)Time.realtimeSinceStartup) + "s scenes=" + scene);
                    // Only while the battle is running, that is, between starting it and
                    // dismissing its result.
                    if (offlineStep == 3)
                    {
                        // Name the FSM states the training battle is waiting on, so the run
                        // diagnoses itself.
                        LogFsmStates();
                    }
                }
            }
        }

        static void LogFsmStates()
        {
            string states = string.Join("; ", Object.FindObjectsOfType<PlayMakerFSM>()
                .Select(f => f.gameObject.name + "/" + f.FsmName + "=" + f.ActiveStateName).ToArray());
            Debug.Log("[SWFA autopilot] FSMs: " + states);
        }

        // Renders every camera into one 1280x720 texture and writes it out as a PNG.
        static void RenderCameras(string path)
        {
            try
            {
                // Fixed at 1280x720 whatever the screen size; the read-back below assumes exactly
                // this size.
                RenderTexture tex = RenderTexture.GetTemporary(1280, 720, 24, RenderTextureFormat.ARGB32);
                RenderTexture prev = RenderTexture.active;
                RenderTexture.active = tex;
                GL.Clear(true, true, Color.black);
                // Lowest depth first, so the UI cameras draw over the scene beneath.
                foreach (Camera cam in Camera.allCameras.OrderBy(c => c.depth))
                {
                    RenderTexture target = cam.targetTexture;
                    // Each camera's own target is put back right after it renders, so the capture
                    // leaves the scene's setup unchanged.
                    cam.targetTexture = tex;
                    cam.Render();
                    cam.targetTexture = target;
                }
                // Set again because camera renders can leave another texture active, and
                // ReadPixels reads from the active one.
                RenderTexture.active = tex;
                var shot = new Texture2D(1280, 720, TextureFormat.RGB24, false);
                shot.ReadPixels(new Rect(0, 0, 1280, 720), 0, 0);
                shot.Apply();
                // The previous active texture is restored and the temporary one is released before
                // writing, so a write failure leaks neither.
                RenderTexture.active = prev;
                RenderTexture.ReleaseTemporary(tex);
                File.WriteAllBytes(path, shot.EncodeToPNG());
                Object.Destroy(shot);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[SWFA autopilot] capture failed: " + e.Message);
            }
        }

        /// <summary>The menu guide is a state machine the player moves with its own buttons. So the
        /// walk presses the highlighted button of whichever page is showing, until the guide is no
        /// longer active.</summary>
        bool StepGuide()
        {
            // Returning true ends this Step, so the offline walk and the lobby are left alone
            // while the guide is up.
            MenuGuideUI.MenuGuidePopup guide = Object.FindObjectsByType<MenuGuideUI.MenuGuidePopup>(FindObjectsSortMode.None)
                .FirstOrDefault(g => g.isActiveAndEnabled);
            if (guide == null)
            {
                return false;
            }
            // A tier promotion screen on top of the guide's pages: close it.
            LadderRankingUI.TierPopup tier = Object.FindObjectsByType<LadderRankingUI.TierPopup>(FindObjectsSortMode.None)
                .FirstOrDefault(t => t.isActiveAndEnabled);
            // Screens stacked over the guide are handled first, at most one per Step: tier, then
            // reward, then pack, then the page itself.
            if (tier != null)
            {
                Debug.Log("[SWFA autopilot] guide: tier screen -> close");
                tier.OnCloseClick();
                return true;
            }
            // The guide's reward screen: choose the first unit it offers.
            TutorialRewardCardPackPopup reward = Object.FindObjectsByType<TutorialRewardCardPackPopup>(FindObjectsSortMode.None)
                .FirstOrDefault(p => p.isActiveAndEnabled);
            if (reward != null)
            {
                TutorialRewardCardPackItem unit = reward.GetComponentsInChildren<TutorialRewardCardPackItem>().FirstOrDefault();
                if (unit != null)
                {
                    Debug.Log("[SWFA autopilot] guide: second leader -> " + unit.name);
                    reward.SetCurCardPack(unit);
                    reward.OnResultSelectiveCard();
                }
                // True even without an item, so the guide keeps blocking the rest until the reward
                // screen can be answered.
                return true;
            }
            OpenPopup pack = Object.FindObjectsByType<OpenPopup>(FindObjectsSortMode.None)
                .FirstOrDefault(p => p.isActiveAndEnabled);
            if (pack != null)
            {
                // The first time a pack is seen it is skipped; on every later Step the same pack
                // gets Next until it closes.
                if (pack != skippedPack)
                {
                    // A pack is opening: skip the plays to land on its result screen.
                    skippedPack = pack;
                    Debug.Log("[SWFA autopilot] guide: pack opening -> skip");
                    pack.OnSkip();
                }
                else
                {
                    pack.OnNextClick();
                }
                return true;
            }
            // The guide's current page, read by field name. Null means no page is up yet, and the
            // Step waits.
            object page = Field(guide, "current");
            if (page == null)
            {
                return true;
            }
            // A new page restarts the 2 s wait, so its late-loading button has time to appear.
            if (page != guidePage)
            {
                guidePage = page;
                guidePageSince = Time.realtimeSinceStartup;
                return true;
            }
            // Waits at least 2 s on a page. While the page's checkAction is set, the page is also
            // left alone.
            if (Time.realtimeSinceStartup - guidePageSince < 2f || Field(page, "checkAction") as Object != null)
            {
                return true;
            }
            // Restarting the clock means a page that stays up is pressed again at most every 2 s.
            guidePageSince = Time.realtimeSinceStartup;
            MenuGuideUI.Page p = page as MenuGuideUI.Page;
            string pageId = p != null ? p.MainId + "." + p.SubId : "?";
            // A page's first trigger is the control the guide intends; without one, the guide
            // simply moves to its next page.
            UIEventTrigger[] TriggerList = Field(page, "triggerList") as UIEventTrigger[];
            if (TriggerList != null && TriggerList.Length > 0 && TriggerList[0] != null)
            {
                Debug.Log("[SWFA autopilot] guide: page " + pageId + " -> its highlighted button");
                EventDelegate.Execute(TriggerList[0].onClick);
            }
            else
            {
                Debug.Log("[SWFA autopilot] guide: page " + pageId + " -> next");
                guide.MoveToNext();
            }
            return true;
        }

        /// <summary>The training modes, walked through: the training deck or the lowest challenge
        /// stage, a battle against the bot, and back out through the result screen.</summary>
        bool StepOffline()
        {
            // Only the "training" and "pve" modes take part; for every other mode this returns
            // false and the lobby step runs.
            if (mode != "training" && mode != "pve")
            {
                return false;
            }
            if (offlineStep == 3)
            {
                // If both kinds of result popup are visible, the PvE one wins, because it is
                // checked last.
                PopupSystem result = null;
                foreach (IngameResultPopup r in Object.FindObjectsByType<IngameResultPopup>(FindObjectsSortMode.None))
                {
                    if (r.isActiveAndEnabled && r.IsVisible)
                    {
                        result = r;
                    }
                }
                foreach (IngamePveResultPopup r in Object.FindObjectsByType<IngamePveResultPopup>(FindObjectsSortMode.None))
                {
                    if (r.isActiveAndEnabled && r.IsVisible)
                    {
                        result = r;
                    }
                }
                if (result == null)
                {
                    // Restarted on every Step with no result, so the 6 s wait counts from when the
                    // result first shows.
                    offlineSince = Time.realtimeSinceStartup;
                    return false;
                }
                if (Time.realtimeSinceStartup - offlineSince > 6f)
                {
                    // Advanced before OnOk, so an exception thrown by OnOk cannot press the same
                    // result twice.
                    offlineStep = 4;
                    Debug.Log("[SWFA autopilot] result screen -> OK");
                    var ingame = result as IngameResultPopup;
                    if (ingame != null)
                    {
                        ingame.OnOk();
                    }
                    else
                    {
                        ((IngamePveResultPopup)result).OnOk();
                    }
                }
                return true;
            }
            if (offlineStep == 1)
            {
                TrainingModeLobby lobby = Object.FindFirstObjectByType<TrainingModeLobby>();
                // The lobby's first sighting starts the 4 s wait. This relies on offlineSince
                // still being 0 here.
                if (lobby != null && lobby.isActiveAndEnabled && offlineSince == 0f)
                {
                    offlineSince = Time.realtimeSinceStartup;
                }
                if (lobby != null && lobby.isActiveAndEnabled && Time.realtimeSinceStartup - offlineSince > 4f)
                {
                    // Choosing a mode advances the step first, so it is chosen only once even if
                    // the lobby stays up.
                    offlineStep = 2;
                    offlineSince = Time.realtimeSinceStartup;
                    Debug.Log("[SWFA autopilot] training lobby -> " + (mode == "pve" ? "Tactical Challenges" : "1 VS 1 vs AI"));
                    if (mode == "pve")
                    {
                        lobby.OnTrainingPvE();
                    }
                    else
                    {
                        lobby.OnTraining1vs1();
                    }
                }
                return true;
            }
            // Waits 5 s after the mode is chosen so the deck or stage screen can load.
            if (offlineStep == 2 && Time.realtimeSinceStartup - offlineSince > 5f)
            {
                // A back-button lock still held would swallow the next click, so it is released.
                if (!BackButtonScope.Use)
                {
                    Debug.Log("[SWFA autopilot] back-button lock still held -> release");
                    BackButtonScope.Clear();
                }
                if (mode == "training")
                {
                    TrainingDeckEdit deck = Object.FindFirstObjectByType<TrainingDeckEdit>();
                    if (deck != null && deck.isActiveAndEnabled)
                    {
                        offlineStep = 3;
                        offlineSince = Time.realtimeSinceStartup;
                        // Starting the battle is the deck screen's private NextLoadLevelTraining
                        // coroutine; OnClick_Training is the fallback when it cannot be found.
                        var coro = typeof(TrainingDeckEdit)
                            .GetMethod("NextLoadLevelTraining", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        Debug.Log("[SWFA autopilot] training deck -> start the battle (loading screen visible: " + Loading.IsVisibleCachedGameObject + ")");
                        if (coro != null)
                        {
                            MainSystem.RunSystemCoroutine((System.Collections.IEnumerator)coro.Invoke(deck, null), null);
                        }
                        else
                        {
                            deck.OnClick_Training();
                        }
                    }
                }
                else
                {
                    // The lowest unlocked stage is the one every account actually has.
                    TrainingPvE.TrainingPvEStageInfo first = null;
                    // Stage with the smallest INDEX wins; on a tie, the first one found is kept.
                    int firstIndex = int.MaxValue;
                    foreach (TrainingPvE.TrainingPvEStageInfo s in Object.FindObjectsByType<TrainingPvE.TrainingPvEStageInfo>(FindObjectsSortMode.None))
                    {
                        // PveData is read by reflection; a stage without that property or without
                        // data is skipped.
                        var prop = s.GetType().GetProperty("PveData",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        TrainingPvEData data = prop != null ? prop.GetValue(s, null) as TrainingPvEData : null;
                        if (s.isActiveAndEnabled && data != null && data.INDEX < firstIndex)
                        {
                            firstIndex = data.INDEX;
                            first = s;
                        }
                    }
                    if (first != null)
                    {
                        offlineStep = 3;
                        offlineSince = Time.realtimeSinceStartup;
                        Debug.Log("[SWFA autopilot] Tactical Challenges -> stage " + firstIndex);
                        first.OnGameStart();
                    }
                }
                return true;
            }
            // Returns true during step 2 so the lobby step does not fire while the mode screen is
            // still loading.
            return offlineStep == 2;
        }

        /// <summary>
        /// Instance fields on the runtime type, public or not. Returns null when no field has that
        /// name or when the field holds null, and the two cases cannot be told apart.
        /// </summary>
        static object Field(object target, string name)
        {
            var f = target.GetType().GetField(name,
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance);
            return f == null ? null : f.GetValue(target);
        }

        /// <summary>
        /// Runs every 2 s. Prompts are answered first on every tick, whatever state the run is in.
        /// </summary>
        void Step()
        {
            // Guest-mode prompt: answer with the "continue as guest" option.
            foreach (AccountLoadCancelPopup w in Object.FindObjectsByType<AccountLoadCancelPopup>(FindObjectsSortMode.None))
            {
                if (w.isActiveAndEnabled)
                {
                    Debug.Log("[SWFA autopilot] guest warning -> continue as guest");
                    w.OnCloseClick();
                }
            }
            // The client must fetch its content: a real player taps the confirm button, so the
            // autopilot does exactly that.
            foreach (DownloadConfirmPopup d in Object.FindObjectsByType<DownloadConfirmPopup>(FindObjectsSortMode.None))
            {
                if (d.isActiveAndEnabled)
                {
                    Debug.Log("[SWFA autopilot] download prompt -> confirm");
                    d.OnConfirmClick();
                }
            }
            // Alerts are answered with OK, so the flow moves on.
            foreach (AlertPopup alert in Object.FindObjectsByType<AlertPopup>(FindObjectsSortMode.None))
            {
                if (alert.isActiveAndEnabled)
                {
                    Debug.Log("[SWFA autopilot] alert -> OK");
                    alert.OnOkClick();
                }
            }
            // Onboarding: pick the starter leader.
            if (!pickedLeader)
            {
                // Only while no popup is open, so the pick is not made under a prompt.
                foreach (TutorialSelectUnit sel in Object.FindObjectsByType<TutorialSelectUnit>(FindObjectsSortMode.None))
                {
                    if (sel.isActiveAndEnabled && MainSystem.ui.main.Popup.IsEmpty)
                    {
                        // An optional side from the command line or intent: "dark" is faction 1,
                        // "light" faction 2; otherwise the default face is kept.
                        string picked = Arg("-swfaLeaderSide") ?? PortPlatform.GetIntentExtra("swfaLeaderSide");
                        // Any other value, or none, gives 0 and keeps the face the screen already
                        // shows.
                        int want = string.Equals(picked, "dark", StringComparison.OrdinalIgnoreCase) ? 1
                            : string.Equals(picked, "light", StringComparison.OrdinalIgnoreCase) ? 2 : 0;
                        if (want != 0)
                        {
                            foreach (TutorialUnitFace f in Object.FindObjectsByType<TutorialUnitFace>(FindObjectsSortMode.None))
                            {
                                if (f.GetFactionId() == want)
                                {
                                    sel.SetCurrentFace(f);
                                    Debug.Log("[SWFA autopilot] starter leader: side " + picked + " " + f.UnitID);
                                    break;
                                }
                            }
                        }
                        // Set before OnSelectUnit, so the starter is selected only once even if
                        // the select screen stays up.
                        pickedLeader = true;
                        Debug.Log("[SWFA autopilot] starter leader -> select");
                        sel.OnSelectUnit();
                    }
                }
            }
            if (StepGuide())
            {
                return;
            }
            if (StepOffline())
            {
                return;
            }
            Lobby lobby = Object.FindFirstObjectByType<Lobby>();
            if (lobby == null || !lobby.isActiveAndEnabled)
            {
                // Leaving the lobby resets the clock, so each return to it waits its own 8 s
                // again.
                lobbySince = -1f;
                return;
            }
            if (lobbySince < 0f)
            {
                lobbySince = Time.realtimeSinceStartup;
                Debug.Log("[SWFA autopilot] lobby reached");
            }
            foreach (BasePopup popup in Object.FindObjectsByType<BasePopup>(FindObjectsSortMode.None))
            {
                // Alerts are skipped here because they are answered with OK above.
                if (popup.isActiveAndEnabled && !(popup is AlertPopup) && !(HoldPopups && IsTourPopup(popup)))
                {
                    Debug.Log("[SWFA autopilot] close " + popup.GetType().Name);
                    popup.OnCloseClick();
                }
            }
            BundleManager.DownloadQueueRequest queue = BundleManager.Queue;
            // The queue counts as busy while fewer items are complete than requested; with no
            // queue, nothing is downloading.
            bool downloading = queue != null && queue.CompleteCount < queue.TotalCount;
            // Logged only when the whole-second time is a multiple of 10, so at most once per
            // matching tick.
            if (mode == "battle" && !battleStarted && downloading && ((int)Time.realtimeSinceStartup % 10) == 0)
            {
                Debug.Log("[SWFA autopilot] waiting for downloads " + queue.CompleteCount + "/" + queue.TotalCount);
            }
            // The ranked match is started once per run, only after 8 s in the lobby with no
            // downloads and no open popup.
            if (mode == "battle" && !battleStarted && !downloading &&
                Time.realtimeSinceStartup - lobbySince > 8f && MainSystem.ui.main.Popup.IsEmpty)
            {
                battleStarted = true;
                Debug.Log("[SWFA autopilot] lobby -> ranked 1 VS 1");
                lobby.StartBattle(BattleEnum.On_1vs1);
            }
            // Training starts only from step 0, so after the result screen (step 4) the lobby is
            // not sent back into it.
            if ((mode == "training" || mode == "pve") && offlineStep == 0 &&
                !downloading && Time.realtimeSinceStartup - lobbySince > 8f && MainSystem.ui.main.Popup.IsEmpty)
            {
                offlineStep = 1;
                Debug.Log("[SWFA autopilot] lobby -> Training");
                lobby.StartBattle(BattleEnum.Off_Training);
            }
        }
    }
}
