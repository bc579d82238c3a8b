using System;
using System.Collections.Generic;
using System.IO;
using GalacticDisplay;
using UnityEngine;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The keyboard and mouse controls of a battle (port/PC_CONTROLS.md). Each frame it reads the
    /// input source and drives the game through the same entry points a touch uses:
    /// - a card key held picks the card up and drags its ghost to the cursor; released, it deploys
    ///   there; a right click or the cancel key puts it back;
    /// - the ability key held aims at the cursor, released it casts (a no-aim ability casts on
    ///   press); released over open ground, a unit ability goes to the leader's target;
    /// - right click moves or attacks (held, it keeps walking toward the cursor; twice quickly,
    ///   the dash); attack-move walks to the cursor fighting what comes in range; stop halts;
    /// - the camera lock key, the pan keys, the screen edges, a middle-button drag and the wheel
    ///   move the camera; the emotes key opens the emote panel.
    /// Mouse buttons and the wheel are fixed; the keys come from the key map (pc_keymap.json).
    /// </summary>
    [DefaultExecutionOrder(-80)]
    public sealed class PcControlsDriver : MonoBehaviour
    {
        /// <summary>What is held down now: -1 nothing, 0-3 a card slot, 4 the ability aim.</summary>
        public sealed class HoldState
        {
            public int Active = -1;
        }

        public static PcControlsDriver Instance { get; private set; }
        public static string KeymapPath => Path.Combine(Application.persistentDataPath, "pc_keymap.json");

        /// <summary>The input source; the self test swaps in scripted keys.</summary>
        public IPcInput input = new PcUnityInput();
        public PcKeymap Map { get; private set; }
        public readonly PcStats Stats = new PcStats();
        public readonly PcAttackMove AttackMove = new PcAttackMove();
        public readonly HoldState Hold = new HoldState();
        /// <summary>Why the controls are off now (no battle, replay, pause ...), or null.</summary>
        public string BlockedBy { get; private set; }
        public SingleModeGame Game { get; private set; }

        const float EdgeBand = 8f, EdgeOvershoot = 48f, EdgeRamp = 0.35f, PanSpeed = 22f;
        const int NotesKept = 200;

        readonly PcKeyHints hints = new PcKeyHints();
        readonly PcWheelSteps wheel = new PcWheelSteps();
        readonly UICamera.MouseOrTouch probe = new UICamera.MouseOrTouch();
        KeyCode[][] keys = new KeyCode[0][];
        CardUnit heldCard;
        int castType = -1;
        int keptTarget = -1;
        bool rightHeld;
        float lastRepeat;
        Vector3 lastRepeatGround;
        bool middleHeld;
        Vector3 lastMiddle;
        float edgeSince = -1f;
        int stoppedEntity = -1;
        bool escapeLocked;
        BackButtonScope escapeScope;
        GameObject touchArea;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Boot()
        {
            // Phones keep their touch controls; a second boot is ignored.
            if (Application.isMobilePlatform || Instance != null) return;
            GameObject go = new GameObject("SWFA.PcControls");
            DontDestroyOnLoad(go);
            go.AddComponent<PcControlsDriver>();
            // The self test drives this driver with scripted keys, so it sits beside it.
            if (HasArg("-swfaPcTest")) go.AddComponent<PcControlsSelfTest>();
        }

        void Awake()
        {
            Instance = this;
            Apply(LoadKeymap(KeymapPath));
        }

        void OnDestroy()
        {
            ReleaseEscape();
            if (Instance == this) Instance = null;
        }

        // ------------------------------------------------------------------
        // Command line and key map
        // ------------------------------------------------------------------

        /// <summary>The value of "-name=value" or "-name value", or null when absent.</summary>
        public static string ArgValue(string name)
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith(name + "=", StringComparison.Ordinal)) return args[i].Substring(name.Length + 1);
                if (args[i] == name && i + 1 < args.Length && !args[i + 1].StartsWith("-", StringComparison.Ordinal)) return args[i + 1];
            }
            return null;
        }

        public static bool HasArg(string name)
        {
            foreach (string a in Environment.GetCommandLineArgs())
                if (a == name || a.StartsWith(name + "=", StringComparison.Ordinal)) return true;
            return false;
        }

        /// <summary>
        /// The key map file, made with the defaults when missing. A broken file is left as it is
        /// for the player to mend and the defaults are used.
        /// </summary>
        public static PcKeymap LoadKeymap(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    PcKeymap defaults = PcKeymap.Defaults();
                    File.WriteAllText(path, defaults.ToJson());
                    return defaults;
                }
                List<string> issues = new List<string>();
                PcKeymap map = PcKeymap.FromJson(File.ReadAllText(path), CanonicalKey, issues);
                foreach (string issue in issues) Debug.LogWarning("[SWFA pc] " + path + ": " + issue);
                return map;
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[SWFA pc] " + path + ": " + ex.Message + " (using the default key bindings)");
                return PcKeymap.Defaults();
            }
        }

        /// <summary>
        /// The KeyCode name of a key that can be bound ("q" and "Q" give "Q", "1" gives "Alpha1"),
        /// or null: unknown names, None, the three main mouse buttons (they keep their functions)
        /// and joystick buttons.
        /// </summary>
        public static string CanonicalKey(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Trim();
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            else if (name.Length == 0 || char.IsDigit(name[0])) return null;
            KeyCode code;
            if (!Enum.TryParse(name, true, out code) || !Enum.IsDefined(typeof(KeyCode), code)) return null;
            if (code == KeyCode.None || (code >= KeyCode.Mouse0 && code <= KeyCode.Mouse2) || code.ToString().StartsWith("Joystick", StringComparison.Ordinal)) return null;
            return code.ToString();
        }

        /// <summary>Takes a new key map into use; the slot hints follow on their next refresh.</summary>
        public void Apply(PcKeymap map)
        {
            Map = map;
            keys = new KeyCode[map.Keys.Length][];
            for (int i = 0; i < keys.Length; i++)
            {
                List<KeyCode> codes = new List<KeyCode>();
                foreach (string key in map.Keys[i])
                {
                    KeyCode code;
                    if (Enum.TryParse(key, out code)) codes.Add(code);
                }
                keys[i] = codes.ToArray();
            }
            hints.Reset();
        }

        bool Down(int action)
        {
            foreach (KeyCode key in keys[action]) if (input.GetKeyDown(key)) return true;
            return false;
        }

        bool Held(int action)
        {
            foreach (KeyCode key in keys[action]) if (input.GetKey(key)) return true;
            return false;
        }

        void Note(string text)
        {
            Stats.Notes.Add(Time.realtimeSinceStartup.ToString("F1") + " " + text);
            if (Stats.Notes.Count > NotesKept) Stats.Notes.RemoveRange(0, Stats.Notes.Count - NotesKept);
        }

        /// <summary>
        /// Whether an object under the pointer is the battle field: nothing at all, or the game's
        /// full-screen touch area, rather than a HUD widget.
        /// </summary>
        public static bool IsField(GameObject hovered)
        {
            return hovered == null || hovered.name == "TouchArea";
        }

        GameObject UiUnder(Vector3 screen)
        {
            Camera saved = UICamera.currentCamera;
            probe.pos = screen;
            probe.current = null;
            UICamera.Raycast(probe);
            UICamera.currentCamera = saved;
            return probe.current;
        }

        /// <summary>
        /// Called where the game gives an entity an order: the order ends a stop on that entity.
        /// </summary>
        public static void ResumeStopForOrder(int entityId)
        {
            if (Instance != null && Instance.stoppedEntity == entityId)
            {
                Instance.stoppedEntity = -1;
                Instance.Note("stop ends: new order for " + entityId);
            }
        }

        // ------------------------------------------------------------------
        // Frame
        // ------------------------------------------------------------------

        void Update()
        {
            input.BeginFrame();
            if (escapeLocked && !input.GetKey(KeyCode.Escape) && !input.GetKeyUp(KeyCode.Escape)) ReleaseEscape();
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.Get<SingleModeGame>() : null;
            if (game != Game)
            {
                if (Game != null || game != null) ResetBattleState(game != null ? "battle started" : "battle ended");
                Game = game;
                hints.Reset();
            }
            BlockedBy = Blocker(game);
            if (BlockedBy != null)
            {
                if (Hold.Active != -1 || AttackMove.Active || rightHeld || middleHeld) ResetBattleState("controls off: " + BlockedBy);
                return;
            }
            Unit leader = UnitManager.GetPlayerUnit(false);
            hints.Update(game, Map);
            Vector3 pointer = PcPointer.Current;
            float now = Time.realtimeSinceStartup;

            CancelKey(game);
            RightButton(game, leader, pointer, now);
            Cards(game, pointer);
            Ability(game, leader, pointer);
            AttackMoveKey(game, leader, pointer, now);
            if (Down(PcKeymap.Stop)) Stop(game, leader);
            if (Down(PcKeymap.Emotes)) Emotes(game);
            CameraControls(game, pointer, now);
        }

        static string Blocker(SingleModeGame game)
        {
            if (game == null) return "no battle";
            if (game.isGameOver) return "game over";
            if (game is Replay) return "replay";
            if (MainSystem.IsObserver) return "observer";
            if (AutoPlayUI.isEnableAutoControl) return "auto control";
            if (TimerManager.IsPause) return "paused";
            // Keys typed into a text field (the battle chat) are text, not commands.
            if (UICamera.inputHasFocus) return "typing";
            if (PcKeymapWindow.IsOpen || GalacticDisplayPlugin.DisplayEditorOpen || GalacticHUD.GalacticHUDPlugin.IsEditing)
                return "a settings window is open";
            return null;
        }

        /// <summary>
        /// Lets go of everything the controls hold: a held card goes back to the hand, an aim is
        /// cancelled, attack-move and camera drags end. Nothing is deployed or cast.
        /// </summary>
        public void ResetBattleState(string reason)
        {
            SingleModeGame game = Game;
            if (Hold.Active >= 0 && Hold.Active < 4) CancelCard(game);
            else if (Hold.Active == 4) CancelAim(game);
            Hold.Active = -1;
            if (AttackMove.Active) AttackMove.Cancel();
            rightHeld = false;
            middleHeld = false;
            edgeSince = -1f;
            Note("reset: " + reason);
        }

        // ------------------------------------------------------------------
        // Cancel key and right button
        // ------------------------------------------------------------------

        void CancelKey(SingleModeGame game)
        {
            if (!Down(PcKeymap.Cancel)) return;
            string what = null;
            if (Hold.Active >= 0 && Hold.Active < 4) { CancelCard(game); Stats.CardCancels++; what = "card put back"; }
            else if (Hold.Active == 4) { CancelAim(game); Stats.AbilityCancels++; what = "aim cancelled"; }
            else if (AttackMove.Active) { AttackMove.Cancel(); Stats.AttackMoveCancels++; what = "attack-move cancelled"; }
            else if (game.emotionController != null && game.emotionController.isShowEmoticons) { game.emotionController.CloseEmotion(); what = "emotes closed"; }
            // With nothing to cancel the key stays with the game's back button (pause menu).
            if (what == null) return;
            Hold.Active = -1;
            Stats.CancelKeyConsumed++;
            Note("cancel key: " + what);
            // The back button reads the key's release; it is held off until the key is up.
            if (!escapeLocked && Array.IndexOf(keys[PcKeymap.Cancel], KeyCode.Escape) >= 0)
            {
                escapeScope = BackButtonScope.Lock();
                escapeLocked = true;
            }
        }

        void ReleaseEscape()
        {
            if (escapeLocked) { escapeScope.Dispose(); escapeLocked = false; }
        }

        void RightButton(SingleModeGame game, Unit leader, Vector3 pointer, float now)
        {
            if (input.GetMouseButtonUp(1)) rightHeld = false;
            if (input.GetMouseButtonDown(1))
            {
                // A right click while something is held only cancels it.
                if (Hold.Active != -1)
                {
                    if (Hold.Active == 4) { CancelAim(game); Stats.AbilityCancels++; Note("right click: aim cancelled"); }
                    else { CancelCard(game); Stats.CardCancels++; Note("right click: card put back"); }
                    Hold.Active = -1;
                    Stats.RightClickCancels++;
                    return;
                }
                if (!IsField(UiUnder(pointer)) || leader == null) return;
                if (AttackMove.Active) { AttackMove.Cancel(); Stats.AttackMoveCancels++; }
                // The second click of a quick pair is the phone's double tap: the dash.
                if (game.PcGroundPress())
                {
                    Stats.Dashes++;
                    Note("double right click: dash");
                    return;
                }
                Vector3 hit = Vector3.zero;
                bool ignored = false;
                Unit target = game.TargetPickByRay(pointer, ref hit, ref ignored);
                if (game.PcMoveOrAttack(pointer, true))
                {
                    if (target != null && leader.selectTarget == target.EntityID)
                    {
                        Stats.Attacks++;
                        Note("right click: attack " + target.EntityID);
                    }
                    else
                    {
                        Stats.Moves++;
                        Note("right click: move");
                    }
                }
                else Note("right click: no order (leader held, card armed or nothing to do)");
                rightHeld = true;
                lastRepeat = now;
                lastRepeatGround = Ground(pointer);
                return;
            }
            // Held: the walk follows the cursor, no more often than the key map allows, and only
            // when the cursor's ground point moved.
            if (rightHeld && input.GetMouseButton(1) && now - lastRepeat >= Map.MoveRepeatSeconds)
            {
                Vector3 ground = Ground(pointer);
                if (Flat(ground - lastRepeatGround) < 0.5f || !IsField(UiUnder(pointer))) return;
                lastRepeat = now;
                lastRepeatGround = ground;
                if (game.PcMoveOrAttack(pointer, false))
                {
                    Stats.MoveRepeats++;
                    Note("right held: move again");
                }
            }
        }

        // ------------------------------------------------------------------
        // Cards
        // ------------------------------------------------------------------

        void Cards(SingleModeGame game, Vector3 pointer)
        {
            SelectCardSystem cards = game.GetSelectCardSystem(UnitManager.playerEntityID);
            if (cards == null || cards.GetSlotList == null) return;
            if (Hold.Active >= 0 && Hold.Active < 4)
            {
                if (heldCard == null || !cards.IsSelectCard)
                {
                    // The game let go of the card itself (deployed by the auto card, a status ...).
                    Hold.Active = -1;
                    Note("card no longer held");
                    return;
                }
                if (Held(PcKeymap.Card1 + Hold.Active))
                {
                    // The same call a finger's drag makes: the ghost and marker follow the cursor.
                    cards.DraggableSlot(heldCard);
                    return;
                }
                int slot = Hold.Active;
                float lastUse = cards.lastUseCardTime;
                Hold.Active = -1;
                heldCard.OnPress(false);
                if (cards.lastUseCardTime != lastUse) { Stats.CardDeploys++; Note("card " + (slot + 1) + " deployed at the cursor"); }
                else if (CardUnit.IsReservedSummon()) { Stats.CardReserves++; Note("card " + (slot + 1) + " reserved until energy"); }
                else { Stats.CardRefused++; Note("card " + (slot + 1) + " not deployed"); }
                heldCard = null;
                return;
            }
            if (Hold.Active != -1) return;
            for (int i = 0; i < 4; i++)
            {
                if (!Down(PcKeymap.Card1 + i)) continue;
                CardUnit card = i < cards.GetSlotList.Length ? cards.GetSlotList[i] : null;
                if (card == null || !cards.isEnabledButton)
                {
                    Stats.CardRefused++;
                    Note("card " + (i + 1) + ": no card in that slot or the hand is off");
                    return;
                }
                // The press is made where the card sits in the hand, as a finger would, so the
                // cursor on the field counts as a drag out of the hand.
                PressAt(CardScreen(card), () => card.OnPress(true));
                if (cards.IsSelectCard && cards.CurSlotIndex == i)
                {
                    heldCard = card;
                    Hold.Active = i;
                    Stats.CardStarts++;
                    Note("card " + (i + 1) + " held");
                }
                else
                {
                    card.OnPress(false);
                    Stats.CardRefused++;
                    Note("card " + (i + 1) + " refused (energy reserve, status or auto card)");
                }
                return;
            }
        }

        static Vector3 CardScreen(CardUnit card)
        {
            Camera ui = NGUITools.FindCameraForLayer(card.gameObject.layer);
            return ui != null ? ui.WorldToScreenPoint(card.transform.position) : PcPointer.Current;
        }

        /// <summary>Runs an action with the game's pointer moved to a screen point.</summary>
        static void PressAt(Vector3 screen, Action action)
        {
            bool overridden = PcPointer.Overridden;
            Vector3 position = PcPointer.Position;
            PcPointer.Position = screen;
            PcPointer.Overridden = true;
            try { action(); }
            finally { PcPointer.Overridden = overridden; PcPointer.Position = position; }
        }

        void CancelCard(SingleModeGame game)
        {
            SelectCardSystem cards = game != null ? game.GetSelectCardSystem(UnitManager.playerEntityID) : null;
            if (cards != null && heldCard != null && cards.IsSelectCard)
            {
                cards.DeselectBackCard(heldCard);
                cards.DeselectSlot(heldCard);
            }
            if (heldCard != null) heldCard.OnPress(false);
            if (game != null && game.GetRegenGauageSystem(UnitManager.playerEntityID) != null)
                game.GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
            UnitManager.ResetFollowExhibit();
            heldCard = null;
        }

        // ------------------------------------------------------------------
        // Ability
        // ------------------------------------------------------------------

        void Ability(SingleModeGame game, Unit leader, Vector3 pointer)
        {
            SkillControlSystem control = game.GetSkillControlSystem(UnitManager.playerEntityID);
            SkillUnit skill = control != null ? control.PcSkillUnit : null;
            if (Hold.Active == 4)
            {
                if (skill == null) { Hold.Active = -1; return; }
                if (Held(PcKeymap.Ability))
                {
                    WithTouch(pointer, skill.DraggedSkill);
                    return;
                }
                Hold.Active = -1;
                Release(skill, leader, pointer);
                return;
            }
            if (Hold.Active != -1 || !Down(PcKeymap.Ability)) return;
            if (skill == null || !skill.isValid || leader == null)
            {
                Note("ability key: no ability");
                return;
            }
            GameSkillProperty info;
            castType = leader.skillInfos != null && leader.skillInfos.TryGetValue(skill.SkillId, out info) && info != null && info.property != null
                ? (int)info.property.CAST_TARGET_TYPE : -1;
            keptTarget = leader.selectTarget;
            if (castType == 0 && skill.IsReady())
            {
                // Nothing to aim: the press casts, as a tap on the button does.
                if (WithTouch(pointer, () => { skill.OnPress(true); skill.OnPress(false); }))
                {
                    Stats.AbilityInstant++;
                    Note("ability cast on press");
                }
                else Note("ability key: cursor off the field");
                return;
            }
            bool ready = skill.IsReady();
            if (!WithTouch(pointer, () => skill.OnPress(true)))
            {
                Note("ability key: cursor off the field");
                return;
            }
            // The aim starts at once; a finger has to move first.
            control.PcBeginAim();
            Hold.Active = 4;
            if (ready) { Stats.AbilityAims++; Note("ability aiming (cast type " + castType + ")"); }
            else Note("ability not ready");
        }

        void Release(SkillUnit skill, Unit leader, Vector3 pointer)
        {
            Stats.AbilityReleases++;
            Vector3 at = pointer;
            // A unit ability let go over open ground goes to the target the leader had before
            // the aim: the release is made over that target.
            Unit kept = keptTarget >= 0 ? UnitManager.GetUnit(keptTarget) : null;
            if ((castType == 1 || castType == 2) && leader != null && kept != null && !kept.IsDeath && kept.wasWakeUp
                && EnemyNear(pointer) < 0 && Camera.main != null)
            {
                Collider collider = kept.GetComponent<Collider>();
                Vector3 centre = collider != null && collider.enabled ? collider.bounds.center : kept.position + Vector3.up * 0.8f;
                at = Camera.main.WorldToScreenPoint(centre);
                bool cast = false;
                PressAt(at, () => cast = WithTouch(at, () => { skill.DraggedSkill(); skill.OnPress(false); }));
                if (cast)
                {
                    Note("ability released on open ground: cast at the leader's target " + keptTarget);
                    return;
                }
                at = pointer;
            }
            if (WithTouch(at, () => skill.OnPress(false))) Note("ability released at the cursor");
            else { skill.DropCancel(); Note("ability released off the field: cancelled"); }
        }

        void CancelAim(SingleModeGame game)
        {
            SkillControlSystem control = game != null ? game.GetSkillControlSystem(UnitManager.playerEntityID) : null;
            if (control != null) control.CancelForGroundTap();
        }

        /// <summary>
        /// The skill code reads the object under the current touch; the cursor's is put there for
        /// the call, as NGUI does for a finger. Open ground with no collider counts as the game's
        /// touch area. False (and nothing run) when there is neither.
        /// </summary>
        bool WithTouch(Vector3 screen, Action action)
        {
            if (UiUnder(screen) == null)
            {
                if (touchArea == null) touchArea = GameObject.Find("TouchArea");
                probe.current = touchArea;
                if (touchArea == null) return false;
            }
            UICamera.MouseOrTouch saved = UICamera.currentTouch;
            UICamera.currentTouch = probe;
            try { action(); }
            finally { UICamera.currentTouch = saved; }
            return true;
        }

        // ------------------------------------------------------------------
        // Attack-move and stop
        // ------------------------------------------------------------------

        static TeamType EnemyTeam { get { return UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark; } }

        static bool Alive(Unit unit)
        {
            return unit != null && unit.wasWakeUp && !unit.IsDeath && !unit.reserveDeath;
        }

        /// <summary>The enemy under the cursor, else the nearest within the key map's radius of its ground point, or -1.</summary>
        int EnemyNear(Vector3 pointer)
        {
            SingleModeGame game = Game;
            Vector3 hit = Vector3.zero;
            bool ignored = false;
            Unit picked = game != null ? game.TargetPickByRay(pointer, ref hit, ref ignored) : null;
            if (Alive(picked) && !picked.IsSameTeam()) return picked.EntityID;
            Vector3 ground = Ground(pointer);
            return PcAttackMove.Nearest(Enemies(), ground.x, ground.z, Map.AttackMoveRadius);
        }

        static List<PcEnemy> Enemies()
        {
            List<PcEnemy> result = new List<PcEnemy>();
            List<Unit> units = UnitManager.TeamUnitList(EnemyTeam);
            if (units != null)
                foreach (Unit unit in units)
                    if (Alive(unit) && unit.IsCanBeTarget()) result.Add(new PcEnemy(unit.EntityID, unit.position.x, unit.position.z));
            return result;
        }

        void AttackMoveKey(SingleModeGame game, Unit leader, Vector3 pointer, float now)
        {
            if (Down(PcKeymap.AttackMove) && Hold.Active == -1)
            {
                if (!Alive(leader)) { Note("attack-move: no leader"); return; }
                // The key arms and takes the cursor as the point at once.
                AttackMove.Arm();
                Vector3 ground = Ground(pointer);
                PcAttackMove.Order order = AttackMove.Start(now, EnemyNear(pointer), ground.x, ground.z);
                if (order == PcAttackMove.Order.Attack)
                {
                    Attack(leader, AttackMove.TargetId);
                    Stats.AttackMoveAttacks++;
                    Note("attack-move on enemy " + AttackMove.TargetId + ": attack it");
                }
                else
                {
                    Walk(game, leader, ground);
                    Stats.AttackMoves++;
                    Note("attack-move: walking");
                }
                return;
            }
            if (!AttackMove.Active || AttackMove.State == PcAttackMove.Phase.Armed) return;
            if (!Alive(leader))
            {
                AttackMove.Cancel();
                Note("attack-move ended: leader down");
                return;
            }
            switch (AttackMove.Tick(now, leader.position.x, leader.position.z, Enemies()))
            {
                case PcAttackMove.Order.Attack:
                    Attack(leader, AttackMove.TargetId);
                    Stats.AttackMoveEngages++;
                    Note("attack-move engages " + AttackMove.TargetId);
                    break;
                case PcAttackMove.Order.MoveTo:
                    Walk(game, leader, new Vector3(AttackMove.DestX, 0f, AttackMove.DestZ));
                    Note("attack-move: walking on");
                    break;
            }
            if (!AttackMove.Active) Note("attack-move arrived");
        }

        static void Attack(Unit leader, int target)
        {
            UnitManager.ClearEntityTarget();
            leader.selectTarget = target;
            UnitManager.AttackToTarget(0, leader.EntityID, target);
        }

        /// <summary>A walk order to a ground point, snapped the way a ground tap is.</summary>
        static void Walk(SingleModeGame game, Unit leader, Vector3 pos)
        {
            pos.y = 0f;
            game.Ground.GetNearestPoint(pos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out pos);
            leader.selectTarget = -1;
            int smartAreaId = MainSystem.level.map.TestSmartArea(pos, leader.position, ref pos);
            UnitManager.PathFindGoPositionEntity(leader.EntityID, pos, smartAreaId);
        }

        void Stop(SingleModeGame game, Unit leader)
        {
            if (!Alive(leader) || Hold.Active != -1) return;
            if (AttackMove.Active) AttackMove.Cancel();
            UnitManager.ClearEntityTarget();
            // The leader walks to where it stands; any later order releases the stop.
            Walk(game, leader, leader.position);
            stoppedEntity = leader.EntityID;
            Stats.Stops++;
            Note("stop");
        }

        void Emotes(SingleModeGame game)
        {
            if (game.EmotionRoot == null || !game.EmotionRoot.activeSelf || game.emotionController == null) return;
            game.emotionController.OnClickEmotion();
            Stats.Emotes++;
            Note("emotes " + (game.emotionController.isShowEmoticons ? "open" : "closed"));
        }

        // ------------------------------------------------------------------
        // Camera
        // ------------------------------------------------------------------

        void CameraControls(SingleModeGame game, Vector3 pointer, float now)
        {
            FollowCamera camera = game.followCamera;
            if (camera == null) return;
            if (Down(PcKeymap.CameraLock) && !GalacticHUD.GalacticHUDPlugin.CameraStateLocked)
            {
                if (game.minimapHandler != null) game.minimapHandler.OnClickFollowCamera();
                else camera.ChangeFollowState();
                // Locked again, the camera goes back to the leader.
                if (camera.IsFollowTarget()) camera.RestoreTarget();
                Stats.LockToggles++;
                Note("camera " + (camera.IsFollowTarget() ? "locked" : "free"));
            }

            int step = wheel.Feed(now, input.Scroll);
            if (step != 0 && !camera.EventCameraZoomLock && !GalacticHUD.GalacticHUDPlugin.ZoomStateLocked && IsField(UiUnder(pointer)))
            {
                // Wheel up (a positive delta) goes one level back; wheel down to the next level.
                int current = (int)camera.ZoomMode;
                int next = PcZoomStep.Next(current, (int)camera.NextZoomMode, step);
                if (next != current)
                {
                    camera.PcZoomTo((FollowCamera.eMode)next, game.minimapHandler);
                    Stats.Zooms++;
                    Note("zoom " + (FollowCamera.eMode)next);
                }
            }

            if (camera.IsFollowTarget()) { middleHeld = false; edgeSince = -1f; return; }
            Camera view = camera.GetCamera();
            float scale = PcPanMath.ZoomScale(view != null ? view.fieldOfView : 30f);

            // Middle-button drag: the ground follows the cursor.
            if (input.GetMouseButtonDown(2)) { middleHeld = true; lastMiddle = pointer; }
            if (middleHeld && !input.GetMouseButton(2)) middleHeld = false;
            if (middleHeld)
            {
                Vector3 delta = pointer - lastMiddle;
                lastMiddle = pointer;
                if (delta.sqrMagnitude > 0f && view != null)
                {
                    float distance = Vector3.Distance(view.transform.position, camera.GetTargetPosition());
                    float perPixel = 2f * distance * Mathf.Tan(view.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Max(1f, Screen.height);
                    camera.PcPan(new Vector3(-delta.x * perPixel, -delta.y * perPixel, 0f));
                    Stats.DragPans++;
                }
                return;
            }

            // Keys and screen edges, in PcPanMath's terms: y grows downward, the top is -1.
            int kx = (Held(PcKeymap.PanRight) ? 1 : 0) - (Held(PcKeymap.PanLeft) ? 1 : 0);
            int ky = (Held(PcKeymap.PanDown) ? 1 : 0) - (Held(PcKeymap.PanUp) ? 1 : 0);
            int ex = 0, ey = 0;
            if (input.Focused)
                PcPanMath.Edge(pointer.x, Screen.height - 1f - pointer.y, Screen.width, Screen.height, EdgeBand, EdgeOvershoot, out ex, out ey);
            if (ex != 0 || ey != 0) { if (edgeSince < 0f) edgeSince = now; }
            else edgeSince = -1f;
            float dx, dy;
            PcPanMath.Combine(kx, ky, ex, ey, out dx, out dy);
            if (dx == 0f && dy == 0f) return;
            // Keys pan at full speed; the edges ease in.
            float ease = kx != 0 || ky != 0 ? 1f : PcPanMath.Ease(now - edgeSince, EdgeRamp);
            float move = PanSpeed * scale * ease * Time.unscaledDeltaTime;
            camera.PcPan(new Vector3(dx * move, -dy * move, 0f));
            Stats.PanFrames++;
        }

        // ------------------------------------------------------------------

        /// <summary>The point on the ground plane (y = 0) under a screen point.</summary>
        static Vector3 Ground(Vector3 screen)
        {
            Camera main = Camera.main;
            if (main == null) return Vector3.zero;
            Ray ray = main.ScreenPointToRay(screen);
            if (Mathf.Abs(ray.direction.y) < 1e-5f) return ray.origin;
            return ray.origin - ray.direction * ray.origin.y / ray.direction.y;
        }

        static float Flat(Vector3 v)
        {
            v.y = 0f;
            return v.magnitude;
        }
    }
}
