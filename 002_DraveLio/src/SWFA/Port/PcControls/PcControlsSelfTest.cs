/*
 * Runs an in-game test of the PC mouse and keyboard controls. Start takes the PcControlsDriver on
 * the same object and swaps its input for a PcScriptedInput. With the right argument it clicks its
 * own way from the title screen into a ranked battle, then waits until that battle is ready. Each
 * Step coroutine then runs inside Run, which waits out leader deaths, stops on game over and
 * releases held input afterwards. Steps press scripted keys and buttons and judge the result from
 * game state and the driver's Stats counters, logging PASS, FAIL or SKIP lines. Finish writes the
 * report and can quit with a pass/fail exit code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SWFA.Port.PcControls
{
	// Exercises every mouse and keyboard binding of PcControlsDriver against the real game, driven entirely by
	// PcScriptedInput, and writes a progress log, screenshots and pass/fail lines to the PC test folder.
	//
	// Plays real battles: it waits for a battle, then uses the scripted keys while the game loop keeps running
	// (WaitForSecondsRealtime yields between steps), and checks each binding through its effect.
	public sealed class PcControlsSelfTest : MonoBehaviour
	{
		/// <summary>
		/// The controls driver under test. Steps read its Stats counters, Hold state, Map settings
		/// and notes, and Start replaces its input source.
		/// </summary>
		PcControlsDriver driver;
		/// <summary>
		/// Scripted input installed into the driver for the whole run. Every step presses and
		/// releases keys through it, and Run releases everything when a step ends normally or by
		/// exception.
		/// </summary>
		PcScriptedInput keys;
		/// <summary>
		/// Folder for the numbered PNG screenshots and selftest.txt. Start deletes any PNGs already
		/// in it.
		/// </summary>
		string outDir;
		/// <summary>
		/// Collects every Line call; Finish writes it out as selftest.txt.
		/// </summary>
		StringBuilder report = new StringBuilder();
		/// <summary>
		/// Result tallies printed by Finish. A nonzero failed count makes the exit code 1 when
		/// -swfaPcTestQuit is given.
		/// </summary>
		int passed;
		int failed;
		int skipped;
		/// <summary>
		/// Screenshot counter. It is used as a two-digit file-name prefix so the images sort in the
		/// order they were taken.
		/// </summary>
		int shot;
		/// <summary>
		/// Incremented by Run whenever it finds the leader dead during a step. Steps keep a copy
		/// from before an action so a death can be told apart from a control that did nothing.
		/// </summary>
		int leaderDeaths;
		/// <summary>
		/// Time the starter-leader pick screen was first seen, or -1. It bounds the 20 s wait for a
		/// requested leader to appear there.
		/// </summary>
		float leaderScreenSince = -1f;
		/// <summary>
		/// Time an alert was first seen open while the battle had no leader, or -1 while no alert
		/// is open.
		/// </summary>
		float brokenSince = -1f;
		/// <summary>
		/// Time the lobby became active, or -1 while it is not. The battle request waits 8 s past
		/// this time.
		/// </summary>
		float lobbySince = -1f;
		// The enemy the last Approach walked toward (null = none).
		Unit approached;
		/// <summary>
		/// Set once the starter leader has been selected, so the pick screen is handled only once.
		/// </summary>
		bool pickedLeader;
		/// <summary>
		/// Set when the lobby is asked for a battle, so only one battle is requested.
		/// </summary>
		bool battleRequested;
		/// <summary>
		/// Earliest time BootToBattle may act again; it acts at most once every 2 s.
		/// </summary>
		float nextBootStep;
		/// <summary>
		/// One touch record reused for every OverField raycast.
		/// </summary>
		readonly UICamera.MouseOrTouch fieldProbe = new UICamera.MouseOrTouch();


		/// <summary>
		/// The driver's current battle, or null until one exists. Most steps assume it is not null
		/// because Run checks it before each step advance.
		/// </summary>
		SingleModeGame Game
		{
			get { return driver.Game; }
		}


		/// <summary>
		/// Sets up output and input, waits for a playable battle, then runs every step in a fixed
		/// order. Later steps rely on earlier ones. StepCameraLock leaves the camera free for
		/// StepPan, and several steps end with a move click that takes the leader away from the
		/// fight.
		/// </summary>
		IEnumerator Start()
		{
			driver = GetComponent<PcControlsDriver>();
			// -swfaPcTestOut overrides the output folder. Without it, the editor writes to
			// logs/pc_controls two levels above the Assets folder and a player writes under
			// persistentDataPath.
			outDir = PcControlsDriver.ArgValue("-swfaPcTestOut");
			if (string.IsNullOrEmpty(outDir))
			{
				outDir = Application.isEditor
					? Path.GetFullPath(Path.Combine(Application.dataPath, "../../logs/pc_controls"))
					: Path.Combine(Application.persistentDataPath, "pc_controls");
			}
			// CreateDirectory does nothing if the folder exists. Old screenshots are removed so
			// the folder holds only this run's images; selftest.txt is overwritten by Finish.
			Directory.CreateDirectory(outDir);
			foreach (string stale in Directory.GetFiles(outDir, "*.png"))
			{
				File.Delete(stale);
			}

			// The default wait for a battle is 900 s. -swfaPcTestWait replaces it and is parsed
			// with the invariant culture, so the decimal mark is a dot whatever the machine's
			// locale.
			float wait = 900f;
			float seconds;
			string given = PcControlsDriver.ArgValue("-swfaPcTestWait");
			if (given != null && float.TryParse(given, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			{
				wait = seconds;
			}

			Line("SWFA PC controls self test, " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
				+ ", " + (Application.isEditor ? "editor play mode" : "player")
				+ ", platform " + Application.platform);
			Line("keybinds: " + PcControlsDriver.KeymapPath);
			// From here on the driver reads only scripted input. The real PcUnityInput is put back
			// after the last step of a completed run.
			keys = new PcScriptedInput();
			driver.input = keys;

			Log("waiting up to " + wait.ToString() + " s for a battle");
			// The loop ends in one of three ways: the deadline passes, an alert stays open for
			// over 20 s before a leader spawns, or the battle stays Ready for more than 4 s.
			float deadline = Time.realtimeSinceStartup + wait;
			float readySince = -1f;
			// With -swfaPcTestStartBattle the test also drives the menus itself. BootToBattle
			// throttles itself, so calling it on every 0.5 s pass acts at most every 2 s.
			bool startBattle = PcControlsDriver.HasArg("-swfaPcTestStartBattle");
			while (true)
			{
				if (Time.realtimeSinceStartup > deadline)
				{
					Line("NO BATTLE within " + wait.ToString() + " s (last state: " + State() + ")");
					Finish();
					yield break;
				}
				if (startBattle && driver.Game == null)
				{
					// A failing boot step is only logged, and the next pass tries again.
					try { BootToBattle(); }
					catch (Exception exc) { Log("boot step: " + exc.Message); }
				}
				// An alert that stays open while no leader has spawned means the battle failed to start.
				if (driver.Game != null && Leader == null)
				{
					// Takes the first active alert. brokenSince starts timing when one appears and
					// resets to -1 whenever none is active, so only an alert open for over 20 s
					// ends the run.
					AlertPopup broken = Enumerable.FirstOrDefault(
						UnityEngine.Object.FindObjectsByType<AlertPopup>(FindObjectsSortMode.None),
						a => a.isActiveAndEnabled);
					if (broken == null)
					{
						brokenSince = -1f;
					}
					else if (brokenSince < 0f)
					{
						brokenSince = Time.realtimeSinceStartup;
					}
					else if (Time.realtimeSinceStartup - brokenSince > 20f)
					{
						// Joins the alert's non-empty label texts with " | " and flattens
						// newlines, so the reason fits on one report line.
						string text = string.Join(" | ", broken.GetComponentsInChildren<UILabel>().Select(l => l.text)
							.Where(t => !string.IsNullOrEmpty(t)).ToArray());
						Line("BATTLE BROKE before the leader spawned; alert: " + text.Replace("\n", " "));
						Finish();
						yield break;
					}
				}
				if (Ready())
				{
					// Readiness must hold without a break for over 4 s. Any not-ready poll resets
					// readySince, so a leader still spawning in does not start the steps.
					if (readySince < 0f)
					{
						readySince = Time.realtimeSinceStartup;
						Log("battle ready: " + State());
					}
					if (Time.realtimeSinceStartup - readySince > 4f)
					{
						break;
					}
				}
				else
				{
					readySince = -1f;
				}
				yield return new WaitForSecondsRealtime(0.5f);
			}

			// Leader is used directly because Ready has just confirmed a live leader.
			Line("battle: " + Game.GetType().Name + ", mode " + MainSystem.level.mode + ", team " + UnitManager.MyTeam
				+ ", screen " + Screen.width + "x" + Screen.height + ", leader card " + Leader.property.CardId);

			// Centres PcPointer and sets Overridden before any step moves the scripted mouse. The
			// flag stays set until all steps are done.
			PcPointer.Position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			PcPointer.Overridden = true;
			yield return Frames(2);

			// Each step runs inside Run. An exception ends only that step, counts one fail and
			// still releases its keys before the next step.
			yield return Run(StepHints());
			// Slots 0 and 1 are deployed. Slots 2 and 3 are picked up and then cancelled, one by
			// right click and one by Escape.
			yield return Run(StepCard(0, KeyCode.Q, "card_Q"));
			yield return Run(StepCard(1, KeyCode.Alpha2, "card_2"));
			yield return Run(StepCardCancel(2, KeyCode.E, true));
			yield return Run(StepCardCancel(3, KeyCode.Alpha4, false));
			yield return Run(StepAbility());
			yield return Run(StepMove());
			yield return Run(StepHoldMove());
			yield return Run(StepDash());
			yield return Run(StepAttack());
			yield return Run(StepAttackMove());
			yield return Run(StepAttackMoveTarget());
			yield return Run(StepAbilityKeepsTarget());
			yield return Run(StepCameraLock());
			yield return Run(StepPan());
			yield return Run(StepEdgePanAll());
			yield return Run(StepZoom());
			yield return Run(StepEscape());
			yield return Run(StepEmotes());
			yield return Run(StepGraphics());

			// Releases every scripted key before the driver switches back to real input, so no key
			// stays logically held.
			keys.ReleaseAll();
			yield return Frames(2);
			driver.input = new PcUnityInput();
			PcPointer.Overridden = false;
			Finish();
		}


		///<summary>Every hand card and the ability button shows its key letter.</summary>
		IEnumerator StepHints()
		{
			// Reads the PcKeyHint child of every hand slot and of the ability button. found
			// records each label, or "-" where it is missing, so the report shows what was seen.
			Section("key hints");
			yield return new WaitForSecondsRealtime(1f);
			SelectCardSystem cards = Cards;
			string found = string.Empty;
			int shown = 0;
			foreach (CardUnit slot in cards.GetSlotList)
			{
				Transform hint = slot.transform.Find("PcKeyHint");
				found += (hint != null ? hint.GetComponent<UILabel>().text : "-") + " ";
				shown += hint != null ? 1 : 0;
			}
			SkillUnit skill = Skill;
			Transform abilityHint = skill != null ? skill.transform.Find("PcKeyHint") : null;
			found += "| ability " + (abilityHint != null ? abilityHint.GetComponent<UILabel>().text : "-");
			// Passes when every slot in GetSlotList has a hint, whatever the slot count, and the
			// ability button has one as well.
			Check("hints on the 4 hand slots and the ability button",
				shown == cards.GetSlotList.Length && abilityHint != null, found);
			Shot("hud_key_hints");
		}


		///<summary>Press, hold (ghost follows the cursor), and release on the field deploys a card.</summary>
		IEnumerator StepCard(int slot, KeyCode key, string name)
		{
			// The step holds the card key, glides the cursor across the field, checks the card is
			// held and the marker follows, then releases to deploy.
			Section("card " + (slot + 1) + " with " + key + " (hold = ghost at the cursor, release = deploy)");
			// A deck with fewer cards gives a shorter hand, and the step is skipped instead of
			// reading past the slot array.
			if (slot >= Cards.GetSlotList.Length)
			{
				Skip("the hand has only " + Cards.GetSlotList.Length + " slots (a deck with fewer than 7 cards)");
				yield break;
			}
			CardUnit card = Cards.GetSlotList[slot];
			// Waits up to 25 s for the card's cost. If energy is still short, the release may only
			// reserve the summon, and the deploy check accepts that too.
			yield return WaitEnergy(card);

			// Both points come from FieldPoint, pushed toward the enemy and up the screen. The
			// cursor starts at spot and glides to away while the key is held.
			Vector3 spot = FieldPoint(0.15f, 0.12f);
			Vector3 away = FieldPoint(0.22f, -0.05f);
			keys.MoveMouse(spot);
			yield return Frames(2);
			// Baselines for the deploy check: the own unit count, the driver's deploy-plus-reserve
			// total and the card system's last-use time.
			int unitsBefore = OwnUnits();
			int deploysBefore = driver.Stats.CardDeploys + driver.Stats.CardReserves;
			float lastUse = Cards.lastUseCardTime;

			// Press, then a 0.4 s hold, a 0.4 s glide and a 0.3 s rest, so the card has been held
			// about 1.1 s when the ghost is measured.
			keys.Press(key);
			yield return new WaitForSecondsRealtime(0.4f);
			yield return Glide(spot, away, 0.4f);
			yield return new WaitForSecondsRealtime(0.3f);

			SelectCardSystem cards = Cards;
			bool held = cards.IsSelectCard && cards.CurSlotIndex == slot;
			// Ground projects the cursor's final screen point onto the y = 0 plane.
			Vector3 cursor = Ground(away);
			// The same clamp the game applies before placing the marker and the unit ghost.
			Vector3 valid = cursor;
			if (held)
			{
				CardUnit slotCard = cards.GetSlotList[slot];
				// GetNearestPoint moves the snapped cursor point to the nearest spot the card may
				// use, sized by its UNIT_SIZE, and stores it in valid. Marker and ghost distances
				// are measured from that spot, not from the raw cursor.
				Game.Ground.GetNearestPoint(cursor.ToSnap(), Tile.PositionEnum.WORLD, slotCard.SearchType, out valid,
					(float)slotCard.property.UNIT_SIZE, true);
			}
			// -1 marks a missing ghost or marker. Flat ignores height, so only the ground distance
			// counts.
			float ghostOff = Game.exhibitRoot != null ? Flat(Game.exhibitRoot.transform.position - valid) : -1f;
			bool markerShown = cards.pickEffect != null && cards.pickEffect.m_PlaneObj != null
				&& cards.pickEffect.m_PlaneObj.activeInHierarchy;
			float markerOff = markerShown && cards.pickEffect.mPlaneObjTrans != null
				? Flat(cards.pickEffect.mPlaneObjTrans.position - valid) : -1f;
			Check(key + " held: card selected and dragged out of the hand",
				held && cards.isDragged && cards.IsOutBoundary,
				"selected=" + held + " dragged=" + cards.isDragged + " outOfHand=" + cards.IsOutBoundary);
			// Only the marker is checked, and it must be within 1.5 world units of valid. The
			// ghost distance is reported but not checked.
			Check(key + " held: placement marker (and unit ghost) follow the cursor",
				markerShown && markerOff >= 0f && markerOff < 1.5f,
				"marker " + markerOff.ToString("F2") + " / ghost " + ghostOff.ToString("F2")
				+ " world units from the valid spot the game picks for the cursor (" + Flat(valid - cursor).ToString("F1")
				+ " from the cursor's ground point; spells have no unit ghost)");
			Shot(name + "_held_ghost");

			// The card key's release is the deploy action, and three frames let it take effect.
			keys.Release(key);
			yield return Frames(3);
			// A deploy shows either as a new lastUseCardTime or as a reserved summon waiting for
			// energy.
			bool deployed = Cards.lastUseCardTime != lastUse || CardUnit.IsReservedSummon();
			// Also requires exactly one more deploy or reserve in the driver's stats, and the card
			// no longer selected.
			Check(key + " released: card deployed at the cursor",
				deployed && driver.Stats.CardDeploys + driver.Stats.CardReserves == deploysBefore + 1
				&& !Cards.IsSelectCard,
				"deploy command " + (Cards.lastUseCardTime != lastUse ? "sent" : CardUnit.IsReservedSummon() ? "reserved until energy" : "NOT sent") + ", " + Last());
			// 2.5 s lets a summoned unit appear before the own-unit count is logged. That count is
			// for reading only and not checked.
			yield return new WaitForSecondsRealtime(2.5f);
			Line("    own units " + unitsBefore + " -> " + OwnUnits() + " (spells add none)");
			Shot(name + "_deployed");
		}


		///<summary>A held card is cancelled by a right click or Escape, and nothing is deployed.</summary>
		IEnumerator StepCardCancel(int slot, KeyCode key, bool rightClick)
		{
			Section("card " + (slot + 1) + " with " + key + ", cancelled by " + (rightClick ? "right click" : "Escape"));
			// If the requested slot does not exist, the last slot is used and its key becomes
			// Alpha1 plus the slot index. For example, a 3-slot hand with slot 3 uses slot 2 and
			// Alpha3.
			if (slot >= Cards.GetSlotList.Length)
			{
				// Fewer slots in the hand: use the last one.
				slot = Cards.GetSlotList.Length - 1;
				key = (KeyCode)((int)KeyCode.Alpha1 + slot);
				Line("  (the hand has " + Cards.GetSlotList.Length + " slots: using " + key + ")");
			}
			Vector3 spot = FieldPoint(0.1f, 0.1f);
			keys.MoveMouse(spot);
			yield return Frames(2);
			float lastUse = Cards.lastUseCardTime;
			int cancels = driver.Stats.CardCancels;

			// The card key stays down for the cancel itself and is released after.
			keys.Press(key);
			yield return new WaitForSecondsRealtime(0.4f);
			// Sampled before the cancel, so the check can tell a card that never got selected from
			// one that was cancelled.
			bool held = Cards.IsSelectCard && Cards.CurSlotIndex == slot;

			if (rightClick)
			{
				keys.PressMouse(1);
				yield return Frames(2);
				keys.ReleaseMouse(1);
			}
			else
			{
				keys.Press(KeyCode.Escape);
				yield return Frames(2);
				keys.Release(KeyCode.Escape);
			}

			// The card key stays down two frames after the cancel. Its release must not deploy the
			// cancelled card, which an unchanged lastUseCardTime confirms.
			yield return Frames(2);
			keys.Release(key);
			yield return Frames(3);
			// Passes when the card was held, is now deselected, nothing was used and the driver
			// counted exactly one card cancel.
			Check(key + " then " + (rightClick ? "right click" : "Esc") + ": card back in the hand, nothing deployed",
				held && !Cards.IsSelectCard && Cards.lastUseCardTime == lastUse && driver.Stats.CardCancels == cancels + 1,
				"was held=" + held + ", selected now=" + Cards.IsSelectCard + ", deployed=" + (Cards.lastUseCardTime != lastUse) + ", " + Last());
			if (!rightClick)
			{
				// For Escape only, the driver must record consuming the key. StepEscape checks the
				// opposite case, where Escape with nothing held is left alone.
				Check("Esc while holding is used up (no back button / pause)", driver.Stats.CancelKeyConsumed > 0,
					"consumed " + driver.Stats.CancelKeyConsumed);
			}
		}


		///<summary>The ability key held aims at the cursor (at an enemy for unit-targeted abilities), released it
		/// casts; F then a right click cancels the aim.</summary>
		IEnumerator StepAbility()
		{
			Section("leader ability with F (hold = aim at the cursor, release = cast)");
			SkillUnit skill = Skill;
			// Steps without a valid ability button are skipped, and so is the cancel test below.
			if (skill == null || !skill.isValid)
			{
				Skip("no ability button");
				yield break;
			}
			// Waits up to 25 s for the cooldown before reading the ability's cast type and range.
			float waitReady = Time.realtimeSinceStartup + 25f;
			while (!skill.IsReady() && Time.realtimeSinceStartup < waitReady)
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}
			int castType = -1;
			float range = 0f;
			GameSkillProperty info;
			// castType stays -1 and range 0 when the leader has no entry for this skill. The
			// ability is then aimed at a field point like a position cast.
			if (Leader.skillInfos != null && Leader.skillInfos.TryGetValue(skill.SkillId, out info) && info.property != null)
			{
				castType = (int)info.property.CAST_TARGET_TYPE;
				range = (float)info.property.SKILL_RANGE;
			}
			Line("  leader " + Leader.property.CardId + ", ability " + skill.SkillId + ", cast type " + castType
				+ " (0 none, 1/2 unit, 5 position, 9 direction), range " + range.ToString("F1"));

			Unit enemy = null;
			// Cast types 1 and 2 aim at a unit, so each try first walks the leader toward an
			// enemy.
			bool unitTarget = castType == 1 || castType == 2;
			bool pressed = false;
			bool instantCast = false;
			bool aiming = false;
			bool marker = false;
			string aimNote = string.Empty;
			string castNote = string.Empty;
			int instant = driver.Stats.AbilityInstant;
			// Up to three tries. A try is repeated when the approach falls short, or when the
			// ability is still ready because the leader died, the target died or the target moved
			// out of range. The third try is final whatever happens.
			for (int attempt = 1; attempt <= 3; attempt++)
			{
				yield return WaitFree(30f);
				waitReady = Time.realtimeSinceStartup + 25f;
				while (!skill.IsReady() && Time.realtimeSinceStartup < waitReady)
				{
					yield return new WaitForSecondsRealtime(0.5f);
				}
				Vector3 aim;
				if (unitTarget)
				{
					yield return Approach(range);
					enemy = approached;
					float gap = enemy != null && Leader != null ? Flat(enemy.position - Leader.position) : float.MaxValue;
					// A gap more than 1 unit past the skill range spoils the try, except on the
					// third, which goes ahead anyway.
					if (gap > range + 1f && attempt < 3)
					{
						Line("  try " + attempt + " spoiled: "
							+ (enemy != null ? "the approach ended " + gap.ToString("F1") + " from enemy " + enemy.EntityID : "no enemy left"));
						continue;
					}
					// Aims at the enemy's collider centre when it is on screen, otherwise at a
					// field point toward the enemy.
					aim = enemy != null && OnScreen(enemy.position) ? Screen3(ColliderCenter(enemy)) : FieldPoint(0.12f, 0f);
				}
				else
				{
					aim = FieldPoint(0.06f, 0.04f);
				}
				// Kept so that a death, or a different leader object after a respawn, can be
				// recognised once the try is over.
				Unit leaderAtStart = Leader;
				int deathsAtStart = leaderDeaths;
				keys.MoveMouse(aim);
				if (enemy != null)
				{
					Unit aimed = enemy;
					// Track gives the scripted input a function for the cursor position so it can
					// follow the moving enemy. aimed pins the captured enemy for the lambda.
					keys.Track = () => Screen3(ColliderCenter(aimed));
				}
				yield return Frames(2);
				int aims = driver.Stats.AbilityAims;
				instant = driver.Stats.AbilityInstant;
				// The key is held 0.5 s before the driver's counters are read, which tells an
				// instant cast apart from an aim.
				keys.Press(KeyCode.R);
				yield return new WaitForSecondsRealtime(0.5f);
				pressed = true;
				SkillControlSystem control = Game.GetSkillControlSystem(UnitManager.playerEntityID);
				instantCast = driver.Stats.AbilityInstant > instant;
				// Aiming means exactly one new aim counted and the driver's Hold.Active equal to
				// 4.
				aiming = driver.Stats.AbilityAims == aims + 1 && driver.Hold.Active == 4;
				marker = control.pickEffect != null && control.pickEffect.m_PlaneObj != null
					&& control.pickEffect.m_PlaneObj.activeInHierarchy;
				aimNote = Last();
				Shot("ability_R_aim");
				keys.Release(KeyCode.R);
				yield return Frames(3);
				keys.Track = null;

				// After the release, waits up to 4 s for the cooldown to start, noting any leader
				// death on the way.
				float until = Time.realtimeSinceStartup + 4f;
				bool leaderDied = false;
				while (skill.IsReady() && Time.realtimeSinceStartup < until)
				{
					yield return new WaitForSecondsRealtime(0.2f);
					leaderDied |= Leader == null || Leader.IsDeath;
				}
				// -1 when there is no enemy or no leader to measure.
				float after = enemy != null && Leader != null ? Flat(enemy.position - Leader.position) : -1f;
				castNote = Last() + (enemy != null ? ", enemy " + enemy.EntityID + " at " + after.ToString("F1") : ", no enemy near");
				if (!skill.IsReady())
				{
					break;
				}
				// The chained conditional gives the first reason the cast did not happen, or null
				// when none applies. Null ends the loop and lets the check below fail.
				string spoiled = leaderDied || leaderDeaths != deathsAtStart || Leader == null || Leader.IsDeath || Leader != leaderAtStart
					? "the leader died"
					: unitTarget && (enemy == null || enemy.IsDeath) ? "the target died"
					: unitTarget && after > range + 2f ? "the target got away (" + after.ToString("F1") + ")" : null;
				if (spoiled == null || attempt == 3)
				{
					break;
				}
				Line("  try " + attempt + " spoiled: " + spoiled + " (" + castNote + ")");
			}

			if (!pressed)
			{
				Check("R held: aiming with the range indicator and the ground marker at the cursor", false,
					"R never pressed: no enemy came in range");
			}
			else if (instantCast)
			{
				Check("R: no-aim ability cast on press", true, aimNote);
			}
			else
			{
				Check("R held: aiming with the range indicator and the ground marker at the cursor", aiming && marker,
					"aiming=" + aiming + " marker=" + marker + " (" + aimNote + ")");
			}
			// The cast counts as done once the skill is no longer ready.
			Check("R released: ability cast (cooldown started)", !skill.IsReady(), castNote);
			Shot("ability_R_cast");
			// When an enemy was involved, a right click toward the other side of the field walks
			// the leader away before the cancel test.
			if (enemy != null)
			{
				keys.MoveMouse(FieldPoint(-0.3f, 0f));
				keys.PressMouse(1);
				yield return Frames(2);
				keys.ReleaseMouse(1);
				yield return new WaitForSecondsRealtime(1.5f);
			}

			// Holds F for 4 frames, then right clicks. Passes on a new instant cast since the last
			// R press, on exactly one ability cancel, or while the cooldown is still running.
			int cancels = driver.Stats.AbilityCancels;
			keys.Press(KeyCode.F);
			yield return Frames(4);
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			keys.Release(KeyCode.F);
			yield return Frames(3);
			bool castInstead = driver.Stats.AbilityInstant > instant;
			Check("F then right click cancels the aim", castInstead || driver.Stats.AbilityCancels == cancels + 1 || !skill.IsReady(),
				"cancels " + cancels + " -> " + driver.Stats.AbilityCancels + " (on cooldown the press only shows \"not ready\")");
			// The same walk back, after the cancel test.
			if (enemy != null)
			{
				keys.MoveMouse(FieldPoint(-0.25f, 0f));
				keys.PressMouse(1);
				yield return Frames(2);
				keys.ReleaseMouse(1);
				yield return new WaitForSecondsRealtime(2f);
			}
		}


		///<summary>Walks the leader with right clicks toward the nearest enemy (squads first) until it is within
		/// the given range or 20 s pass; the enemy is left in approached.</summary>
		IEnumerator Approach(float range)
		{
			// Gives up after 20 s or once the leader is dead.
			float until = Time.realtimeSinceStartup + 20f;
			approached = null;
			while (Time.realtimeSinceStartup < until && Leader != null && !Leader.IsDeath)
			{
				// Prefers the nearest squad and falls back to any enemy. approached is set before
				// the range test, so the caller gets the enemy even when it is already close.
				Unit enemy = NearestEnemy(1000f, true) ?? NearestEnemy(1000f);
				if (enemy == null)
				{
					break;
				}
				approached = enemy;
				Vector3 toward = enemy.position - Leader.position;
				toward.y = 0f;
				// Stops at 80% of range but never needs to be closer than 1.5. For example, range
				// 5 stops at 4 and range 1 at 1.5.
				if (toward.magnitude <= Mathf.Max(1.5f, range * 0.8f))
				{
					break;
				}
				// Clicks at most 6 units ahead on the line to the enemy, so each click stays near
				// the leader, and clicks again every 0.8 s.
				keys.MoveMouse(Screen3(Leader.position + toward.normalized * Mathf.Min(6f, toward.magnitude)));
				keys.PressMouse(1);
				yield return Frames(2);
				keys.ReleaseMouse(1);
				yield return new WaitForSecondsRealtime(0.8f);
			}
			Line("  approached enemy " + (approached != null ? approached.EntityID + " (" + approached.UnitType + ")" : "-") + ": "
				+ (approached != null && Leader != null ? Flat(approached.position - Leader.position).ToString("F1") : "-") + " away");
		}


		///<summary>A right click on the ground moves the leader there.</summary>
		IEnumerator StepMove()
		{
			Section("right click = move");
			// Two tries. The first is repeated only when it failed because the leader died or was
			// held.
			for (int attempt = 1; attempt <= 2; attempt++)
			{
				yield return WaitFree(30f);
				Vector3 target = FieldPoint(-0.18f, 0.1f);
				keys.MoveMouse(target);
				yield return Frames(2);
				// The leader's distance to the click's ground point is measured before and after.
				Vector3 ground = Ground(target);
				float before = Flat(Leader.position - ground);
				int moves = driver.Stats.Moves;
				int deaths = leaderDeaths;
				keys.PressMouse(1);
				yield return Frames(2);
				// Holding statuses are sampled right after the press and then every 0.1 s for
				// about 1.45 s. The first one seen is kept to explain a failed move.
				string held = HeldBy();
				keys.ReleaseMouse(1);
				yield return new WaitForSecondsRealtime(0.25f);
				held = held ?? HeldBy();
				Shot("rclick_move_marker");
				float until = Time.realtimeSinceStartup + 1.2f;
				while (Time.realtimeSinceStartup < until)
				{
					held = held ?? HeldBy();
					yield return new WaitForSecondsRealtime(0.1f);
				}
				float after = Leader != null ? Flat(Leader.position - ground) : float.MaxValue;
				// A move needs exactly one move sent and the leader at least 0.5 units closer. For
				// example, 8.0 to 7.4 passes and 8.0 to 7.6 does not.
				bool moved = driver.Stats.Moves == moves + 1 && after < before - 0.5f;
				string spoiled = moved ? null
					: leaderDeaths != deaths || Leader == null || Leader.IsDeath ? "the leader died"
					: held != null ? "the leader was held (status " + held + ")" : null;
				// A failure with no known cause is reported at once rather than retried.
				if (moved || spoiled == null || attempt == 2)
				{
					Check("right click on the ground moves the leader there", moved,
						"distance to the click " + before.ToString("F1") + " -> " + after.ToString("F1") + ", moves sent "
						+ (driver.Stats.Moves - moves) + (spoiled != null ? ", " + spoiled : string.Empty));
					break;
				}
				Line("  try " + attempt + " spoiled: " + spoiled);
			}
		}


		///<summary>Why an attack-move to this ground point would not be a plain walk (off screen, an enemy under
		/// the cursor or near the point), or null.</summary>
		string Blocker(Vector3 world)
		{
			// Uses the same on-screen margins as OnScreen.
			if (!OnScreen(world))
			{
				return "the point is off screen";
			}
			Vector3 hit = Vector3.zero;
			bool pickedGround = false;
			// TargetPickByRay casts from the point's screen position. Any unit it returns blocks
			// the point.
			Unit picked = Game.TargetPickByRay(Screen3(world), ref hit, ref pickedGround);
			if (picked != null)
			{
				return "enemy " + picked.EntityID + " under the cursor";
			}
			// An awake, living enemy within the attack-move radius plus 0.5 of the point also
			// blocks it.
			float radius = driver.Map.AttackMoveRadius + 0.5f;
			List<Unit> enemies = UnitManager.TeamUnitList(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark);
			if (enemies != null)
			{
				foreach (Unit unit in enemies)
				{
					if (unit != null && unit.wasWakeUp && !unit.IsDeath && Flat(unit.position - world) <= radius)
					{
						return "enemy " + unit.EntityID + " " + Flat(unit.position - world).ToString("F1") + " from the point";
					}
				}
			}
			return null;
		}


		///<summary>The leader's holding statuses (0, 8) joined by "+", or null when none is on.</summary>
		string HeldBy()
		{
			Unit leader = Leader;
			if (leader == null || leader.statusList == null)
			{
				return null;
			}
			string held = null;
			// Only statuses 0 and 8 are looked for. If both are on, the result is "0+8".
			foreach (int status in new int[] { 0, 8 })
			{
				if (leader.statusList.Contains(status))
				{
					held = held == null ? status.ToString() : held + "+" + status;
				}
			}
			return held;
		}


		///<summary>Waits, up to the given seconds, until the leader has been alive, awake and not held for 1 s.</summary>
		IEnumerator WaitFree(float seconds)
		{
			float until = Time.realtimeSinceStartup + seconds;
			float freeSince = -1f;
			// The free state must last 1 s without a break, and any break restarts the clock. At
			// the deadline the wait simply ends, even if the leader never became free, and the
			// caller carries on.
			while (Time.realtimeSinceStartup < until)
			{
				bool free = Leader != null && !Leader.IsDeath && Leader.wasWakeUp && HeldBy() == null;
				if (!free)
				{
					freeSince = -1f;
				}
				else if (freeSince < 0f)
				{
					freeSince = Time.realtimeSinceStartup;
				}
				else if (Time.realtimeSinceStartup - freeSince >= 1f)
				{
					yield break;
				}
				yield return new WaitForSecondsRealtime(0.1f);
			}
		}


		///<summary>A held right click re-issues the move while the cursor moves, no more often than the keymap
		/// allows, and sends nothing more while the cursor stays still under a free camera.</summary>
		IEnumerator StepHoldMove()
		{
			Section("hold right click = keep moving toward the cursor (throttled)");
			Vector3 from = FieldPoint(0.15f, 0.15f);
			Vector3 to = FieldPoint(0.15f, -0.15f);
			keys.MoveMouse(from);
			yield return Frames(2);
			// Counts MoveRepeats while the right button stays down: the cursor glides 1.6 s
			// between two field points, then rests 0.4 s.
			int repeats = driver.Stats.MoveRepeats;
			float t0 = Time.realtimeSinceStartup;
			keys.PressMouse(1);
			yield return Glide(from, to, 1.6f);
			yield return new WaitForSecondsRealtime(0.4f);
			float held = Time.realtimeSinceStartup - t0;
			int issued = driver.Stats.MoveRepeats - repeats;
			keys.ReleaseMouse(1);
			yield return Frames(2);
			// Allows one repeat per MoveRepeatSeconds, plus one. For example, 2.05 s held with
			// 0.25 s gives ceil(8.2) + 1 = 10. At least 3 repeats are also required.
			int most = Mathf.CeilToInt(held / driver.Map.MoveRepeatSeconds) + 1;
			Check("re-issued while the cursor moved, at most every " + driver.Map.MoveRepeatSeconds + " s",
				issued >= 3 && issued <= most,
				issued + " repeats in " + held.ToString("F1") + " s (max " + most + ")");

			FollowCamera camera = Game.followCamera;
			// The still-cursor check needs a free camera. A following camera is unlocked with
			// Space for it and locked again afterwards.
			bool relock = camera.IsFollowTarget();
			if (relock)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
			}
			keys.MoveMouse(to);
			yield return Frames(2);
			int still = driver.Stats.MoveRepeats;
			keys.PressMouse(1);
			yield return new WaitForSecondsRealtime(1f);
			keys.ReleaseMouse(1);
			yield return Frames(2);
			// At most one repeat is allowed during the 1 s press with the cursor still.
			Check("free camera, cursor kept still: nothing re-sent", driver.Stats.MoveRepeats - still <= 1,
				(driver.Stats.MoveRepeats - still) + " repeats in 1 s");
			if (relock)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
			}
		}


		///<summary>Two quick right clicks dash toward the cursor.</summary>
		IEnumerator StepDash()
		{
			Section("double right click = dash (the phone's double tap)");
			Unit leader = Leader;
			// Waits up to 15 s for dash stamina so that the double click can cast.
			float waitStamina = Time.realtimeSinceStartup + 15f;
			while (leader.HUD != null && leader.HUD.abilityStamina != null
				&& !leader.HUD.abilityStamina.isCanUseMoveSkill() && Time.realtimeSinceStartup < waitStamina)
			{
				yield return new WaitForSecondsRealtime(0.3f);
			}
			// A single click first, then 0.6 s, so it stays well apart from the pair of clicks
			// below.
			Vector3 start = FieldPoint(-0.25f, -0.12f);
			keys.MoveMouse(start);
			yield return Frames(2);
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(0.6f);

			int dashes = driver.Stats.Dashes;
			Vector3 target = FieldPoint(0.2f, 0.05f);
			keys.MoveMouse(target);
			yield return Frames(1);
			// Two clicks a frame long each, 0.06 s apart, must fall within the game's
			// DoubleClickInterval to count as a double click.
			keys.PressMouse(1);
			yield return Frames(1);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(0.06f);
			keys.PressMouse(1);
			yield return Frames(1);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(0.15f);
			Shot("double_rclick_dash");
			// Stamina use is only reported; the driver's dash counter alone decides the check.
			bool spent = leader.HUD != null && leader.HUD.abilityStamina != null && !leader.HUD.abilityStamina.isCanUseMoveSkill();
			Check("second right click within " + MainSystem.config.DoubleClickInterval + " s dashes", driver.Stats.Dashes == dashes + 1,
				"dash " + (driver.Stats.Dashes > dashes ? "cast" : "not cast") + ", stamina spent=" + spent + ", " + Last());
			yield return new WaitForSecondsRealtime(1f);
		}


		///<summary>A right click on an enemy makes the leader attack it.</summary>
		IEnumerator StepAttack()
		{
			Section("right click on an enemy = attack");
			Unit enemy = NearestEnemy(1000f);
			if (enemy == null)
			{
				Skip("no enemy unit found");
				yield break;
			}
			FollowCamera camera = Game.followCamera;
			bool unlocked = false;
			// If the enemy is off screen, the camera is unlocked and forced onto it. unlocked
			// records whether Space actually freed it, so it is locked again at the end.
			if (!OnScreen(enemy.position))
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
				unlocked = !camera.IsFollowTarget();
				camera.SetForceTargetPos(enemy.position);
				yield return new WaitForSecondsRealtime(0.5f);
			}
			Unit target = enemy;
			keys.Track = () => Screen3(ColliderCenter(target));
			yield return Frames(2);
			int picked = -1;
			// For up to 20 frames the unit under the pointer is checked. If another unit covers
			// the target, it becomes the target, and because the Track lambda captures target, the
			// cursor follows it too.
			for (int i = 0; i < 20 && picked != target.EntityID; i++)
			{
				Vector3 hit = Vector3.zero;
				bool pickedGround = false;
				Unit under = Game.TargetPickByRay(PcPointer.Position, ref hit, ref pickedGround);
				picked = under != null ? under.EntityID : -1;
				if (under != null && under != target)
				{
					target = under;
				}
				yield return null;
			}
			int attacks = driver.Stats.Attacks;
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return Frames(3);
			keys.Track = null;
			// Passes when the leader has a target and the driver counted exactly one attack.
			Check("right click on " + enemy.name + " attacks it", Leader.selectTarget >= 0 && driver.Stats.Attacks == attacks + 1,
				"leader target " + Leader.selectTarget + ", clicked enemy " + target.EntityID
				+ " (under the cursor before the click: " + picked + "), " + Last());
			Shot("rclick_attack");
			if (unlocked)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return new WaitForSecondsRealtime(0.8f);
			}
			// A move click away from the enemy ends the attack before the next step.
			keys.MoveMouse(FieldPoint(-0.2f, 0f));
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(0.5f);
		}


		///<summary>A on open ground past an enemy walks there and engages what comes in range; Esc cancels.</summary>
		IEnumerator StepAttackMove()
		{
			Section("attack-move (A): walk to the cursor and fight on the way; Esc cancels");
			PcAttackMove attackMove = driver.AttackMove;
			FollowCamera camera = Game.followCamera;
			bool unlocked = false;
			// The destination lies AttackMoveRadius + 2.5 past the enemy, on the far side from the
			// leader. The leader has to walk past the enemy, and the point itself is outside the
			// enemy's radius.
			float beyond = driver.Map.AttackMoveRadius + 2.5f;
			for (int attempt = 1; attempt <= 2; attempt++)
			{
				yield return WaitFree(30f);
				// Try 1 walks past a squad when there is one. Try 2 walks past the nearest tower,
				// or any enemy if there is none.
				Unit enemy = attempt == 1
					? NearestEnemy(1000f, true) ?? NearestEnemy(1000f)
					: NearestTower() ?? NearestEnemy(1000f);
				if (enemy == null)
				{
					Skip("no enemy unit found");
					yield break;
				}
				Vector3 away = enemy.position - Leader.position;
				away.y = 0f;
				Vector3 destination = enemy.position + away.normalized * beyond;
				if (!OnScreen(destination))
				{
					if (camera.IsFollowTarget())
					{
						keys.Press(KeyCode.Space);
						yield return Frames(2);
						keys.Release(KeyCode.Space);
						yield return Frames(2);
						unlocked = !camera.IsFollowTarget();
					}
					camera.SetForceTargetPos(destination);
					yield return new WaitForSecondsRealtime(0.5f);
				}
				keys.Track = () => Screen3(destination);
				yield return Frames(3);

				// For up to 8 s the destination is recomputed as the enemy moves, until Blocker
				// finds the point open.
				float openUntil = Time.realtimeSinceStartup + 8f;
				string blocker = Blocker(destination);
				while (blocker != null && Time.realtimeSinceStartup < openUntil && enemy != null && !enemy.IsDeath)
				{
					yield return new WaitForSecondsRealtime(0.25f);
					away = enemy.position - Leader.position;
					away.y = 0f;
					destination = enemy.position + away.normalized * beyond;
					yield return Frames(2);
					blocker = Blocker(destination);
				}
				if (blocker != null || enemy == null || enemy.IsDeath)
				{
					keys.Track = null;
					if (attempt < 2)
					{
						Line("  try " + attempt + " spoiled: no open ground beyond enemy "
							+ (enemy != null ? enemy.EntityID.ToString() : "-") + " (" + (blocker ?? "the enemy died") + ")");
						continue;
					}
					Skip("no open ground beyond enemy " + (enemy != null ? enemy.EntityID.ToString() : "-")
						+ " within 8 s (" + (blocker ?? "the enemy died") + ")");
					break;
				}

				int engages = driver.Stats.AttackMoveEngages;
				int moves = driver.Stats.AttackMoves;
				int deaths = leaderDeaths;
				float before = Flat(Leader.position - destination);
				keys.Press(KeyCode.A);
				yield return Frames(2);
				keys.Release(KeyCode.A);
				yield return Frames(2);
				keys.Track = null;
				// walking is sampled just after A. The loop then waits up to 20 s for an
				// engagement while the attack-move stays active, and records the closest enemy gap
				// during the Moving phase.
				bool walking = attackMove.State == PcAttackMove.Phase.Moving || attackMove.State == PcAttackMove.Phase.Engaging;
				float closest = float.MaxValue;
				float until = Time.realtimeSinceStartup + 20f;
				while (Time.realtimeSinceStartup < until && driver.Stats.AttackMoveEngages == engages
					&& attackMove.Active && Leader != null)
				{
					if (attackMove.State == PcAttackMove.Phase.Moving)
					{
						closest = Mathf.Min(closest, EnemyGap());
					}
					yield return new WaitForSecondsRealtime(0.25f);
				}
				bool engaged = driver.Stats.AttackMoveEngages > engages;
				// A death also counts when the driver's last note says "leader down".
				bool died = leaderDeaths != deaths || Last().Contains("leader down");
				// nothingNear means no enemy came within AcquireRange + 0.5 during the walk, so a
				// missing engagement says nothing about the controls. On try 1 the walk is then
				// cancelled with Escape and retried.
				bool nothingNear = !engaged && closest > attackMove.AcquireRange + 0.5f;
				if (!engaged && (died || nothingNear) && attempt < 2)
				{
					Line("  try " + attempt + " spoiled: "
						+ (died ? "the leader died"
							: "no enemy came within " + attackMove.AcquireRange.ToString("F1") + " m of the walking leader (closest "
							+ closest.ToString("F1") + ", the enemy to walk past was " + enemy.EntityID + " " + enemy.UnitType + ")")
						+ ", " + Last());
					keys.Press(KeyCode.Escape);
					yield return Frames(2);
					keys.Release(KeyCode.Escape);
					yield return Frames(2);
					continue;
				}
				// The walk check needs exactly one attack-move issued, and either a walking phase
				// right after A or an engagement.
				Check("A on open ground walks toward the cursor", driver.Stats.AttackMoves == moves + 1 && (walking || engaged),
					"state after A: " + (walking ? "walking" : attackMove.State.ToString()) + ", distance to the point "
					+ before.ToString("F1") + " -> " + (Leader != null ? Flat(Leader.position - destination).ToString("F1") : "-")
					+ ", " + Last());
				if (!engaged && died)
				{
					Skip("the leader was killed during the walk before anything came in range (" + Last() + ")");
					break;
				}
				Check("the walk engages the enemy met on the way", engaged,
					"engagements " + (driver.Stats.AttackMoveEngages - engages) + ", walked past enemy " + enemy.EntityID
					+ " (" + enemy.UnitType + "), closest enemy while walking " + (closest < float.MaxValue ? closest.ToString("F1") : "-")
					+ " m (engage range " + attackMove.AcquireRange.ToString("F1") + "), " + Last());
				break;
			}
			Shot("attack_move_engaged");

			// Waits up to 25 s for a live, awake leader before the Escape test.
			float respawn = Time.realtimeSinceStartup + 25f;
			while ((Leader == null || Leader.IsDeath || !Leader.wasWakeUp) && Time.realtimeSinceStartup < respawn)
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}
			if (unlocked)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return new WaitForSecondsRealtime(0.8f);
			}
			// If the attack-move has already ended, a new one is started toward a field point so
			// that Escape has something to cancel.
			if (!attackMove.Active)
			{
				keys.MoveMouse(FieldPoint(-0.25f, 0.05f));
				yield return Frames(2);
				keys.Press(KeyCode.A);
				yield return Frames(2);
				keys.Release(KeyCode.A);
				yield return Frames(2);
			}
			// Sampled just before Escape, so the check also fails if no attack-move was running.
			bool wasActive = attackMove.Active;
			keys.Press(KeyCode.Escape);
			yield return Frames(2);
			keys.Release(KeyCode.Escape);
			yield return Frames(2);
			Check("Esc cancels the attack-move", wasActive && !attackMove.Active,
				"active " + wasActive + " -> " + attackMove.Active + ", " + Last());
			keys.MoveMouse(FieldPoint(-0.3f, 0f));
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(1.5f);
		}


		///<summary>A with the cursor just beside an enemy attacks that enemy instead of walking.</summary>
		IEnumerator StepAttackMoveTarget()
		{
			Section("attack-move (A) with an enemy next to the cursor: attack that enemy");
			PcAttackMove attackMove = driver.AttackMove;
			Unit enemy = NearestEnemy(1000f, true) ?? NearestEnemy(1000f);
			if (enemy == null)
			{
				Skip("no enemy unit found");
				yield break;
			}
			FollowCamera camera = Game.followCamera;
			bool unlocked = false;
			if (!OnScreen(enemy.position))
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
				unlocked = !camera.IsFollowTarget();
				camera.SetForceTargetPos(enemy.position);
				yield return new WaitForSecondsRealtime(0.5f);
			}
			Unit target = enemy;
			// The cursor sits 1.2 units from the enemy's collider centre along the camera's
			// flattened right axis, so it is beside the enemy rather than on it.
			Vector3 side = camera.GetCamera() != null ? camera.GetCamera().transform.right : Vector3.right;
			side.y = 0f;
			keys.Track = () => Screen3(ColliderCenter(target) + side.normalized * 1.2f);
			yield return Frames(3);
			int attacks = driver.Stats.AttackMoveAttacks;
			keys.Press(KeyCode.A);
			yield return Frames(2);
			keys.Release(KeyCode.A);
			yield return Frames(3);
			keys.Track = null;
			// Passes when one attack-move attack is counted, the leader has a target and no
			// attack-move walk is left active.
			Check("A with the cursor beside an enemy attacks it",
				driver.Stats.AttackMoveAttacks == attacks + 1 && Leader.selectTarget >= 0 && !attackMove.Active,
				"leader target " + Leader.selectTarget + ", enemy " + target.EntityID + " (" + target.UnitType + "), " + Last());
			if (unlocked)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return new WaitForSecondsRealtime(0.8f);
			}
			keys.MoveMouse(FieldPoint(-0.25f, 0f));
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(1.5f);
		}


		///<summary>After a right click on an enemy, the ability key released over open ground casts at that enemy.</summary>
		IEnumerator StepAbilityKeepsTarget()
		{
			Section("ability key after clicking an enemy, released on open ground: cast at that enemy");
			SkillUnit skill = Skill;
			if (skill == null || !skill.isValid)
			{
				Skip("no ability button");
				yield break;
			}
			GameSkillProperty info = null;
			int castType = Leader.skillInfos != null && Leader.skillInfos.TryGetValue(skill.SkillId, out info)
				&& info != null && info.property != null
				? (int)info.property.CAST_TARGET_TYPE : -1;
			// Only cast type 1 is tested here; every other type, including 2, is skipped.
			if (castType != 1)
			{
				Skip("the leader's ability " + skill.SkillId + " is not aimed at a unit (cast type " + castType + ")");
				yield break;
			}
			yield return WaitFree(30f);
			float waitReady = Time.realtimeSinceStartup + 30f;
			while (!skill.IsReady() && Time.realtimeSinceStartup < waitReady)
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}
			if (!skill.IsReady())
			{
				Skip("the ability was not ready within 30 s");
				yield break;
			}
			Unit tower = NearestTower();
			// A tower within 25 units is preferred, otherwise the nearest enemy.
			Unit enemy = tower != null && Flat(tower.position - Leader.position) < 25f ? tower : NearestEnemy(1000f);
			if (enemy == null)
			{
				Skip("no enemy found");
				yield break;
			}
			FollowCamera camera = Game.followCamera;
			bool unlocked = false;
			if (!OnScreen(ColliderCenter(enemy)))
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
				unlocked = !camera.IsFollowTarget();
				camera.SetForceTargetPos(enemy.position);
				yield return new WaitForSecondsRealtime(0.5f);
			}
			Unit clicked = enemy;
			keys.Track = () => Screen3(ColliderCenter(clicked));
			yield return Frames(2);
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return Frames(3);
			keys.Track = null;
			// The leader's target right after the click. The check later looks for this id in the
			// driver's last note.
			int selected = Leader.selectTarget;
			if (selected < 0)
			{
				Skip("the click on enemy " + enemy.EntityID + " left the leader without a target (" + Last() + ")");
				yield break;
			}
			// The unit FindTarget returns for the ability's range, logged for comparison only.
			Unit nearest = skill.FindTarget(Leader.position, (float)info.property.SKILL_RANGE, Leader);

			Vector3 open = FieldPoint(-0.15f, 0.08f);
			// While the point is blocked, it is recomputed with offsets growing by 0.03 of the
			// width and 0.02 of the height per try. After 8 tries the last point is used as it is.
			for (int i = 0; i < 8 && Blocker(Ground(open)) != null; i++)
			{
				open = FieldPoint(-0.15f - 0.03f * i, 0.08f + 0.02f * i);
			}
			keys.MoveMouse(open);
			yield return Frames(2);
			keys.Press(KeyCode.R);
			yield return new WaitForSecondsRealtime(0.4f);
			int duringAim = Leader.selectTarget;
			keys.Release(KeyCode.R);
			yield return Frames(3);
			string note = Last();
			// Passes when the driver's last note after the release contains "leader's target"
			// followed by the clicked id.
			Check("R released on open ground after clicking enemy " + enemy.EntityID + " (" + enemy.UnitType + "): cast at it",
				note.Contains("leader's target " + selected),
				note + "; clicked " + selected + ", target during the aim " + duringAim + ", nearest in the ability's range "
				+ (nearest != null ? nearest.EntityID.ToString() : "none"));
			// Waits up to 12 s for the cooldown as proof of the cast.
			float until = Time.realtimeSinceStartup + 12f;
			while (skill.IsReady() && Time.realtimeSinceStartup < until)
			{
				yield return new WaitForSecondsRealtime(0.2f);
			}
			Check("the ability was cast (cooldown started)", !skill.IsReady(), Last());
			Shot("ability_kept_target");
			if (unlocked)
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return new WaitForSecondsRealtime(0.8f);
			}
			keys.MoveMouse(FieldPoint(-0.3f, 0f));
			keys.PressMouse(1);
			yield return Frames(2);
			keys.ReleaseMouse(1);
			yield return new WaitForSecondsRealtime(1.5f);
		}


		///<summary>T opens the emote panel and Esc closes it.</summary>
		IEnumerator StepEmotes()
		{
			Section("T = emote panel");
			EmotionController emotes = Game.emotionController;
			// Skipped unless the emote controller exists and its root is active in the hierarchy.
			if (emotes == null || Game.EmotionRoot == null || !Game.EmotionRoot.activeInHierarchy)
			{
				Skip("no emote panel in this mode");
				yield break;
			}
			bool before = emotes.isShowEmoticons;
			keys.Press(KeyCode.T);
			yield return Frames(2);
			keys.Release(KeyCode.T);
			yield return new WaitForSecondsRealtime(0.6f);
			bool opened = emotes.isShowEmoticons;
			Shot("emotes_open");
			keys.Press(KeyCode.Escape);
			yield return Frames(2);
			keys.Release(KeyCode.Escape);
			yield return new WaitForSecondsRealtime(0.6f);
			// Requires the panel closed before T, open after it and closed again after Escape.
			Check("T opens the emote panel, Esc closes it", !before && opened && !emotes.isShowEmoticons,
				"open " + before + " -> " + opened + " -> " + emotes.isShowEmoticons);
		}


		///<summary>Quality settings, the Alt+Enter fullscreen toggle and window sizes of the Windows player.</summary>
		IEnumerator StepGraphics()
		{
			Section("PC graphics");
			// The editor has no player window to manage, so the step is skipped there.
			if (Application.isEditor)
			{
				Skip("editor: no window to manage (Windows player only)");
				yield break;
			}
			DisplayInfo display = Screen.mainWindowDisplayInfo;
			Line("  display " + display.width + "x" + display.height + " @" + Screen.currentResolution.refreshRateRatio.value.ToString("F0") + " Hz, game "
				+ Screen.width + "x" + Screen.height + " " + Screen.fullScreenMode + ", quality level "
				+ QualitySettings.GetQualityLevel() + (Application.isBatchMode ? " (headless)" : string.Empty));
			// Compares the live quality settings with the PC values: the configured MSAA count,
			// forced anisotropic filtering, all shadows at high resolution and mipmap limit 0,
			// which keeps full-size textures.
			Check("MSAA " + PcGraphics.Settings.AntiAliasing + "x, anisotropic filtering, high shadows, full textures",
				QualitySettings.antiAliasing == PcGraphics.Settings.AntiAliasing
				&& QualitySettings.anisotropicFiltering == AnisotropicFiltering.ForceEnable
				&& QualitySettings.shadows == ShadowQuality.All
				&& QualitySettings.shadowResolution == ShadowResolution.High
				&& QualitySettings.globalTextureMipmapLimit == 0,
				"AA " + QualitySettings.antiAliasing + ", aniso " + QualitySettings.anisotropicFiltering
				+ ", shadows " + QualitySettings.shadows + "/" + QualitySettings.shadowResolution
				+ ", texture limit " + QualitySettings.globalTextureMipmapLimit);
			// vSyncCount 1 with targetFrameRate -1 ties the frame rate to the display refresh
			// instead of a fixed target.
			Check("vsync instead of the phone's frame cap", QualitySettings.vSyncCount == 1 && Application.targetFrameRate == -1,
				"vSyncCount " + QualitySettings.vSyncCount + ", targetFrameRate " + Application.targetFrameRate);

			bool startFullscreen = PcGraphics.Settings.Fullscreen;
			int toggles = PcGraphics.Toggles;

			// LeftAlt goes down one frame before Return, so both are held together when Return is
			// pressed.
			keys.Press(KeyCode.LeftAlt);
			yield return Frames(1);
			keys.Press(KeyCode.Return);
			yield return Frames(2);
			keys.Release(KeyCode.Return);
			keys.Release(KeyCode.LeftAlt);
			yield return new WaitForSecondsRealtime(1.5f);
			// Needs the toggle counter to rise and the saved fullscreen flag to flip. Outside
			// batch mode, the real window mode must match the flag as well.
			bool flipped = PcGraphics.Toggles > toggles && PcGraphics.Settings.Fullscreen != startFullscreen;
			Check("Alt+Enter toggles fullscreen / window", flipped
				&& (Application.isBatchMode || (Screen.fullScreenMode == FullScreenMode.Windowed) == !PcGraphics.Settings.Fullscreen),
				"fullscreen " + startFullscreen + " -> " + PcGraphics.Settings.Fullscreen + ", mode " + Screen.fullScreenMode
				+ " " + Screen.width + "x" + Screen.height);
			if (!Application.isBatchMode && PcGraphics.Settings.Fullscreen)
			{
				// In fullscreen the size must equal the display size read at the start of this
				// step, in FullScreenWindow mode.
				Check("fullscreen is the monitor's native resolution (no phone cap)",
					Screen.width == display.width && Screen.height == display.height && Screen.fullScreenMode == FullScreenMode.FullScreenWindow,
					Screen.width + "x" + Screen.height + " " + Screen.fullScreenMode + " on "
					+ display.width + "x" + display.height);
				Shot("graphics_fullscreen_" + Screen.width + "x" + Screen.height);
				yield return new WaitForSecondsRealtime(0.5f);
			}

			if (!Application.isBatchMode)
			{
				// Asks for two window sizes and logs the size actually obtained, with a screenshot
				// each. These are not checked.
				int[][] sizes = { new[] { 1920, 1080 }, new[] { 2560, 1440 } };
				foreach (int[] size in sizes)
				{
					PcGraphics.SetWindow(size[0], size[1]);
					yield return new WaitForSecondsRealtime(2f);
					Line("  window asked " + size[0] + "x" + size[1] + ", got " + Screen.width + "x" + Screen.height);
					Shot("graphics_window_" + Screen.width + "x" + Screen.height);
					yield return new WaitForSecondsRealtime(0.5f);
				}
			}

			// Puts back the starting fullscreen flag, applies it and saves the settings.
			PcGraphics.Settings.Fullscreen = startFullscreen;
			PcGraphics.ApplyDisplay();
			PcGraphics.Save();
			yield return new WaitForSecondsRealtime(1f);
		}


		///<summary>Space toggles the follow camera, Y toggles it back, as one press per frame.</summary>
		IEnumerator StepCameraLock()
		{
			Section("camera lock: Space and Y");
			FollowCamera camera = Game.followCamera;
			bool start = camera.IsFollowTarget();
			keys.Press(KeyCode.Space);
			yield return Frames(2);
			keys.Release(KeyCode.Space);
			yield return Frames(2);
			// Space and then Y must each toggle the lock. For example, locked true, then false,
			// then true passes.
			bool afterSpace = camera.IsFollowTarget();
			keys.Press(KeyCode.Y);
			yield return Frames(2);
			keys.Release(KeyCode.Y);
			yield return Frames(2);
			bool back = camera.IsFollowTarget();
			Check("Space toggles the follow camera, Y toggles it back", afterSpace != start && back == start,
				"locked " + start + " -> " + afterSpace + " -> " + back);
			if (camera.IsFollowTarget())
			{
				// Leave the camera free for the pan steps below.
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
			}
			// StepPan and StepEdgePanAll expect a free camera.
			Check("camera now free for the pan steps", !camera.IsFollowTarget(), "locked=" + camera.IsFollowTarget());
			Shot("camera_unlocked");
		}


		///<summary>Arrow keys and screen-edge panning move the follow camera up to the map bounds.</summary>
		IEnumerator StepPan()
		{
			Section("free camera: arrows, screen edge, middle drag, bounds");
			FollowCamera camera = Game.followCamera;
			Vector3 center = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			keys.MoveMouse(center);
			yield return Frames(2);
			// Each pan check compares camera target positions before and after, and needs more
			// than 1 world unit of ground movement.
			Vector3 start = camera.GetTargetPosition();

			keys.Press(KeyCode.RightArrow);
			yield return new WaitForSecondsRealtime(0.5f);
			keys.Release(KeyCode.RightArrow);
			yield return Frames(2);
			Vector3 afterKey = camera.GetTargetPosition();
			Check("RightArrow pans the camera", Flat(afterKey - start) > 1f, "moved " + Flat(afterKey - start).ToString("F2"));

			// The cursor rests on the top pixel row for 0.5 s, then returns to the centre.
			keys.MoveMouse(new Vector3(Screen.width * 0.5f, Screen.height - 1f, 0f));
			yield return new WaitForSecondsRealtime(0.5f);
			keys.MoveMouse(center);
			yield return Frames(2);
			Vector3 afterEdge = camera.GetTargetPosition();
			Check("cursor at the top edge pans the camera", Flat(afterEdge - afterKey) > 1f,
				"moved " + Flat(afterEdge - afterKey).ToString("F2"));

			// Mouse button 2 is held while the cursor is dragged a quarter of the screen to the
			// left over 0.4 s.
			keys.PressMouse(2);
			yield return new WaitForSecondsRealtime(0.1f);
			yield return Glide(center, center + new Vector3(-Screen.width * 0.25f, 0f, 0f), 0.4f);
			keys.ReleaseMouse(2);
			yield return Frames(3);
			Vector3 afterDrag = camera.GetTargetPosition();
			Check("middle-button drag pans the camera", Flat(afterDrag - afterEdge) > 1f,
				"moved " + Flat(afterDrag - afterEdge).ToString("F2"));
			keys.MoveMouse(center);
			Shot("camera_panned");

			// Panned as far left as it will go: the bound stops it.
			keys.Press(KeyCode.LeftArrow);
			// After 3.5 s of LeftArrow the camera should be at the bound. Less than 0.05 units of
			// movement in the next 0.5 s shows it has stopped.
			yield return new WaitForSecondsRealtime(3.5f);
			Vector3 atBound = camera.GetTargetPosition();
			yield return new WaitForSecondsRealtime(0.5f);
			Vector3 stillBound = camera.GetTargetPosition();
			keys.Release(KeyCode.LeftArrow);
			yield return Frames(2);
			Check("panning stops at the map bounds", Flat(stillBound - atBound) < 0.05f,
				"at " + stillBound.ToString("F1") + ", last 0.5 s moved " + Flat(stillBound - atBound).ToString("F3"));
			Shot("camera_at_bound");

			// Space locks again, and within 1.5 s the camera target must be within 4 units of the
			// leader.
			keys.Press(KeyCode.Space);
			yield return Frames(2);
			keys.Release(KeyCode.Space);
			yield return new WaitForSecondsRealtime(1.5f);
			Check("Space locks again and the camera returns to the leader",
				camera.IsFollowTarget() && Flat(camera.GetTargetPosition() - Leader.position) < 4f,
				"camera " + Flat(camera.GetTargetPosition() - Leader.position).ToString("F1") + " from the leader");
		}


		///<summary>Four sides and four corners of the screen (and a point below the window) all pan the free
		/// camera in their own direction, from the middle of the pan range, and the pan eases in.</summary>
		IEnumerator StepEdgePanAll()
		{
			Section("screen-edge pan: four sides and four corners, free camera");
			FollowCamera camera = Game.followCamera;
			if (camera.IsFollowTarget())
			{
				keys.Press(KeyCode.Space);
				yield return Frames(2);
				keys.Release(KeyCode.Space);
				yield return Frames(2);
			}
			float w = Screen.width, h = Screen.height;
			Vector3 middle = new Vector3(w * 0.5f, h * 0.5f, 0f);

			// Read here as x min and max in x and y, and z min and max in z and w, as the log line
			// below prints them.
			Vector4 range = camera.PcPanBounds();
			keys.MoveMouse(middle);
			yield return new WaitForSecondsRealtime(0.2f);
			Vector3 anchor = camera.GetTargetPosition();
			// This first probe from the current spot is only logged, not checked.
			keys.MoveMouse(new Vector3(w * 0.5f, 0f, 0f));
			yield return new WaitForSecondsRealtime(0.6f);
			Vector3 away = camera.GetTargetPosition() - anchor;
			Line("  pan range x " + range.x.ToString("F1") + ".." + range.y.ToString("F1")
				+ ", z " + range.z.ToString("F1") + ".." + range.w.ToString("F1") + "; camera target "
				+ anchor.ToString("F1") + "; the bottom edge from there moved it " + Flat(away).ToString("F1")
				+ " (0 = the view already showed the bottom of the map)");
			// The middle of the pan range at the current height. Every probe starts from it, so no
			// probe begins at a bound.
			Vector3 centre = new Vector3((range.x + range.y) * 0.5f, anchor.y, (range.z + range.w) * 0.5f);

			// The expected directions are the camera's own facing, flattened onto the ground.
			Camera view = camera.GetCamera();
			Vector3 right = view.transform.right;
			right.y = 0f;
			right.Normalize();
			Vector3 up = view.transform.forward;
			up.y = 0f;
			up.Normalize();

			// Each probe is a cursor point and the expected pan direction in camera terms. The
			// last one is 20 pixels below the window, to show that a cursor past the edge still
			// pans down.
			EdgeProbe[] probes =
			{
				new EdgeProbe("bottom", w * 0.5f, 0f, 0, -1),
				new EdgeProbe("top", w * 0.5f, h - 1f, 0, 1),
				new EdgeProbe("left", 0f, h * 0.5f, -1, 0),
				new EdgeProbe("right", w - 1f, h * 0.5f, 1, 0),
				new EdgeProbe("bottom-left", 0f, 0f, -1, -1),
				new EdgeProbe("bottom-right", w - 1f, 0f, 1, -1),
				new EdgeProbe("top-left", 0f, h - 1f, -1, 1),
				new EdgeProbe("top-right", w - 1f, h - 1f, 1, 1),
				new EdgeProbe("below the window (overshoot)", w * 0.5f, -20f, 0, -1)
			};
			int good = 0;
			string detail = string.Empty;
			foreach (EdgeProbe probe in probes)
			{
				// Back to the middle of the pan range before each probe.
				keys.MoveMouse(middle);
				// Forces the camera back to centre and waits 0.25 s before reading the start
				// position.
				camera.SetForceTargetPos(centre);
				yield return new WaitForSecondsRealtime(0.25f);
				Vector3 before = camera.GetTargetPosition();
				keys.MoveMouse(new Vector3(probe.X, probe.Y, 0f));
				yield return new WaitForSecondsRealtime(0.5f);
				Vector3 moved = camera.GetTargetPosition() - before;
				moved.y = 0f;
				// A probe passes when the camera moved over 1 unit within about 45 degrees of the
				// expected direction (dot above 0.7). For example, top-right expects right plus
				// up, normalised.
				Vector3 want = (right * probe.Dx + up * probe.Dy).normalized;
				bool toward = moved.magnitude > 1f && Vector3.Dot(moved.normalized, want) > 0.7f;
				good += toward ? 1 : 0;
				detail += probe.Name + " " + moved.magnitude.ToString("F1") + (toward ? "" : " WRONG") + "; ";
			}
			keys.MoveMouse(middle);
			Check("every edge and corner pans its way (9 probes, from the middle of the pan range)", good == probes.Length, detail);

			// Edge panning eases in: the second 0.1 s at the edge moves the camera further than the first.
			camera.SetForceTargetPos(centre);
			// Starts the ease-in test from the centre of the pan range, then measures two
			// back-to-back 0.1 s intervals at the right edge.
			yield return new WaitForSecondsRealtime(0.25f);
			Vector3 earlyFrom = camera.GetTargetPosition();
			keys.MoveMouse(new Vector3(w - 1f, h * 0.5f, 0f));
			yield return new WaitForSecondsRealtime(0.1f);
			float early = Flat(camera.GetTargetPosition() - earlyFrom);
			Vector3 nextFrom = camera.GetTargetPosition();
			yield return new WaitForSecondsRealtime(0.1f);
			float next = Flat(camera.GetTargetPosition() - nextFrom);
			keys.MoveMouse(middle);
			// A second interval under 0.05 units also passes.
			Check("pan eases in (first 0.1 s slower than the next)", early < next || next < 0.05f,
				"first 0.1 s " + early.ToString("F2") + ", next 0.1 s " + next.ToString("F2") + " world units");

			// Give the follow camera back before the next step.
			keys.Press(KeyCode.Space);
			yield return Frames(2);
			keys.Release(KeyCode.Space);
			yield return new WaitForSecondsRealtime(0.8f);
		}


		///<summary>The mouse wheel steps through the zoom modes and the view follows.</summary>
		IEnumerator StepZoom()
		{
			Section("mouse wheel = zoom modes");
			FollowCamera camera = Game.followCamera;
			keys.MoveMouse(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
			yield return Frames(2);
			// Records the zoom mode, field of view and camera-to-target distance, then scrolls one
			// notch up and two down with 0.3 s after each.
			FollowCamera.eMode start = camera.ZoomMode;
			Camera view = camera.GetCamera();
			float fovBefore = view != null ? view.fieldOfView : 0f;
			float distanceBefore = Vector3.Distance(camera.transform.position, camera.GetTargetPosition());

			keys.ScrollWheel(+1f);
			yield return new WaitForSecondsRealtime(0.3f);
			FollowCamera.eMode zoomIn = camera.ZoomMode;
			// The view check runs only when the upward notch changed the mode. The frame rate is
			// logged alongside.
			if (zoomIn != start)
			{
				float fovAfter = view != null ? view.fieldOfView : 0f;
				float distAfter = Vector3.Distance(camera.transform.position, camera.GetTargetPosition());
				Check("the view follows the zoom mode", Mathf.Abs(fovAfter - fovBefore) > 0.01f || Mathf.Abs(distAfter - distanceBefore) > 0.01f,
					"fov " + fovBefore.ToString("F2") + " -> " + fovAfter.ToString("F2") + ", camera distance "
					+ distanceBefore.ToString("F2") + " -> " + distAfter.ToString("F2") + " at "
					+ (1f / Mathf.Max(0.0001f, Time.unscaledDeltaTime)).ToString("F0") + " fps");
			}
			keys.ScrollWheel(-1f);
			yield return new WaitForSecondsRealtime(0.3f);
			FollowCamera.eMode zoomOut = camera.ZoomMode;
			keys.ScrollWheel(-1f);
			yield return new WaitForSecondsRealtime(0.3f);
			FollowCamera.eMode more = camera.ZoomMode;
			Shot("zoom_" + more);
			// Passes when at least one notch changed the mode, the upward notch did not raise the
			// mode's number and the last downward notch did not lower it.
			bool both = zoomIn != start || zoomOut != zoomIn || more != zoomOut;
			Check("wheel steps through the zoom modes", both && (int)zoomIn <= (int)start && (int)more >= (int)zoomOut,
				start + " -wheel up-> " + zoomIn + " -down-> " + zoomOut + " -down-> " + more);
			// Puts the starting zoom mode back through the minimap handler.
			if (camera.ZoomMode != start && Game.minimapHandler != null)
			{
				Game.minimapHandler.SetZoomMode(start);
			}
		}


		///<summary>Escape with nothing to cancel is not swallowed, so it stays with the game's back button.</summary>
		IEnumerator StepEscape()
		{
			Section("Escape with nothing held");
			int consumed = driver.Stats.CancelKeyConsumed;
			keys.Press(KeyCode.Escape);
			yield return Frames(2);
			keys.Release(KeyCode.Escape);
			yield return Frames(2);
			// Passes when the driver consumed nothing. The back-button state is reported only.
			Check("Esc with nothing to cancel is left to the game's back button",
				driver.Stats.CancelKeyConsumed == consumed,
				"consumed " + (driver.Stats.CancelKeyConsumed - consumed) + "; back button "
				+ (BackButtonScope.Use ? "free" : "locked by the game"));
		}


		// One step of getting from the title to a battle: clicks through popups, picks the starter leader and
		// starts a ranked 1 VS 1 from the lobby.
		void BootToBattle()
		{
			if (Time.realtimeSinceStartup < nextBootStep)
			{
				return;
			}
			// Acts at most once every 2 s.
			nextBootStep = Time.realtimeSinceStartup + 2f;
			// Each active popup of these kinds gets its button pressed: guest warnings are closed,
			// download prompts confirmed and alerts answered with OK.
			foreach (AccountLoadCancelPopup warning in UnityEngine.Object.FindObjectsByType<AccountLoadCancelPopup>(FindObjectsSortMode.None))
			{
				if (warning.isActiveAndEnabled)
				{
					Log("boot: guest warning -> continue as guest");
					warning.OnCloseClick();
				}
			}
			foreach (DownloadConfirmPopup prompt in UnityEngine.Object.FindObjectsByType<DownloadConfirmPopup>(FindObjectsSortMode.None))
			{
				if (prompt.isActiveAndEnabled)
				{
					Log("boot: download prompt -> confirm");
					prompt.OnConfirmClick();
				}
			}
			foreach (AlertPopup alert in UnityEngine.Object.FindObjectsByType<AlertPopup>(FindObjectsSortMode.None))
			{
				if (alert.isActiveAndEnabled)
				{
					Log("boot: alert -> OK");
					alert.OnOkClick();
				}
			}
			if (!pickedLeader)
			{
				foreach (TutorialSelectUnit screen in UnityEngine.Object.FindObjectsByType<TutorialSelectUnit>(FindObjectsSortMode.None))
				{
					// The pick screen is handled only while no popup is open on the main UI.
					if (screen.isActiveAndEnabled && MainSystem.ui != null && MainSystem.ui.main.Popup.IsEmpty)
					{
						if (leaderScreenSince < 0f)
						{
							leaderScreenSince = Time.realtimeSinceStartup;
						}
						string want = PcControlsDriver.ArgValue("-swfaPcTestLeader");
						int byDeck;
						// -swfaPcTestLeader is read as a number. Without a number, the leader
						// shown is selected.
						if (int.TryParse(want ?? string.Empty, out byDeck))
						{
							// A unit matches by its id, by its id's hundreds, or by the hundreds of the number given.
							TutorialUnitFace picked = null;
							// Inactive faces are included so that units not currently shown can
							// still be matched.
							foreach (TutorialUnitFace candidate in UnityEngine.Object.FindObjectsByType<TutorialUnitFace>(FindObjectsInactive.Include, FindObjectsSortMode.None))
							{
								if (candidate.UnitID <= 0)
								{
									continue;
								}
								// With integer division, 1203 given matches unit 1203 or unit 12,
								// and 12 given matches any unit from 1200 to 1299.
								if (candidate.UnitID == byDeck || candidate.UnitID / 100 == byDeck || candidate.UnitID == byDeck / 100)
								{
									picked = candidate;
									break;
								}
							}
							// Waits up to 20 s from first seeing the screen for the unit to
							// appear. continue skips to the next screen object, and a later pass
							// tries again.
							if (picked == null && Time.realtimeSinceStartup - leaderScreenSince < 20f)
							{
								Log("boot: leader " + byDeck + " not on the pick screen yet");
								continue;
							}
							if (picked != null)
							{
								screen.SetCurrentFace(picked);
								Log("boot: starter leader " + picked.UnitID + " chosen");
							}
							else
							{
								Log("boot: leader " + byDeck + " is not offered; taking the one shown");
							}
						}
						// Set even when the requested leader was not found, so the shown one is
						// taken and never changed.
						pickedLeader = true;
						Log("boot: starter leader -> select");
						screen.OnSelectUnit();
					}
				}
			}
			// Everything below needs the active lobby. Leaving it resets lobbySince.
			Lobby lobby = FindFirstObjectByType<Lobby>();
			if (lobby == null || !lobby.isActiveAndEnabled)
			{
				lobbySince = -1f;
				return;
			}
			if (lobbySince < 0f)
			{
				lobbySince = Time.realtimeSinceStartup;
				Log("boot: lobby reached");
			}
			// Lobby: close any open window, then start a ranked 1 VS 1.
			foreach (BasePopup popup in UnityEngine.Object.FindObjectsByType<BasePopup>(FindObjectsSortMode.None))
			{
				// Alerts are skipped here because the loop above answers them with OK.
				if (popup.isActiveAndEnabled && !(popup is AlertPopup))
				{
					Log("boot: close " + popup.GetType().Name);
					popup.OnCloseClick();
				}
			}
			// The battle is requested once, no sooner than 8 s after the lobby appeared and only
			// with no popup open.
			if (!battleRequested && Time.realtimeSinceStartup - lobbySince > 8f && MainSystem.ui.main.Popup.IsEmpty)
			{
				battleRequested = true;
				Log("boot: lobby -> ranked 1 VS 1");
				lobby.StartBattle(BattleEnum.On_1vs1, false);
			}
		}


		/// <summary>
		/// Drives a step by hand so that each MoveNext is guarded. A death mid-step is counted and
		/// waited out for up to 30 s. Game over or a missing leader skips the rest of the step, and
		/// an exception counts as a fail. After normal completion or an exception, tracking and
		/// keys are cleared and any driver hold still active is reset.
		/// </summary>
		IEnumerator Run(IEnumerator step)
		{
			// A step starts with the leader alive and awake; wait out a death.
			float respawn = Time.realtimeSinceStartup + 30f;
			// Waits up to 30 s for a leader that is alive and awake, unless the battle has ended.
			while ((Leader == null || Leader.IsDeath || !Leader.wasWakeUp) && Game != null && !Game.isGameOver && Time.realtimeSinceStartup < respawn)
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}
			while (true)
			{
				// The leader died during the step: wait for the respawn before the step goes on.
				if (Game != null && !Game.isGameOver && (Leader == null || Leader.IsDeath))
				{
					leaderDeaths++;
					float wait = Time.realtimeSinceStartup + 30f;
					while (Game != null && !Game.isGameOver && (Leader == null || Leader.IsDeath || !Leader.wasWakeUp) && Time.realtimeSinceStartup < wait)
					{
						yield return new WaitForSecondsRealtime(0.5f);
					}
				}
				object next;
				try
				{
					// Checked before every advance, so a step never runs against a finished
					// battle.
					if (Game == null || Game.isGameOver || Leader == null)
					{
						Line("  battle over or leader gone: step skipped");
						skipped++;
						yield break;
					}
					if (!step.MoveNext())
					{
						break;
					}
					next = step.Current;
				}
				catch (Exception exc)
				{
					failed++;
					Line("  FAIL exception: " + exc);
					break;
				}
				// The step's own yield, such as a nested IEnumerator or a WaitForSecondsRealtime,
				// is passed on so Unity handles it as usual.
				yield return next;
			}
			keys.Track = null;
			keys.ReleaseAll();
			yield return Frames(2);
			// -1 means no hold is active.
			if (driver.Hold.Active != -1)
			{
				driver.ResetBattleState("self test step end");
			}
			yield return new WaitForSecondsRealtime(0.3f);
		}


		bool Ready()
		{
			// Needs a battle, no blocking reason from the driver and a live, awake leader. Then
			// the hand must be enabled and the ability button present.
			if (driver.Game == null || driver.BlockedBy != null || Leader == null || !Leader.wasWakeUp || Leader.IsDeath)
			{
				return false;
			}
			SelectCardSystem cards = Cards;
			return cards != null && cards.GetSlotList != null && cards.isEnabledButton && Skill != null;
		}


		string State()
		{
			// A one-line summary for the log: scene, battle type, blocker and leader state.
			string scene = SceneManager.GetActiveScene().name;
			return "scene " + scene + ", battle " + (driver.Game != null ? driver.Game.GetType().Name : "none")
				+ ", blocked " + (driver.BlockedBy ?? "no") + ", leader " + (Leader != null ? (Leader.wasWakeUp ? "awake" : "asleep") : "none");
		}


		Unit Leader
		{
			// Queried on every read rather than cached, so steps always see the unit UnitManager
			// reports at that moment.
			get { return UnitManager.GetPlayerUnit(false); }
		}


		SelectCardSystem Cards
		{
			// Null outside a battle.
			get { return Game != null ? Game.GetSelectCardSystem(UnitManager.playerEntityID) : null; }
		}


		SkillUnit Skill
		{
			get
			{
				// Null outside a battle or when the skill system has no PC ability button.
				SkillControlSystem managed = Game != null ? Game.GetSkillControlSystem(UnitManager.playerEntityID) : null;
				return managed != null ? managed.PcSkillUnit : null;
			}
		}


		IEnumerator WaitEnergy(CardUnit card)
		{
			// Gives up quietly after 25 s; the caller goes on either way.
			float until = Time.realtimeSinceStartup + 25f;
			while (!card.IsEnoughSummonCost() && Time.realtimeSinceStartup < until)
			{
				yield return new WaitForSecondsRealtime(0.25f);
			}
		}


		static IEnumerator Frames(int n)
		{
			// Each yield return null waits one frame.
			for (int i = 0; i < n; i++)
			{
				yield return null;
			}
		}


		IEnumerator Glide(Vector3 from, Vector3 to, float seconds)
		{
			float t0 = Time.realtimeSinceStartup;
			while (true)
			{
				// Moves the cursor in a straight line, once per frame, over the given real-time
				// seconds. t is clamped to 1, so the last position is exactly to.
				float t = Mathf.Clamp01((Time.realtimeSinceStartup - t0) / seconds);
				keys.MoveMouse(Vector3.Lerp(from, to, t));
				if (t >= 1f)
				{
					break;
				}
				yield return null;
			}
		}


		///<summary>A screen point on the game field: a little towards the enemy (so the card's unit ghost is
		/// placeable and its area ring shows), up by a share of the screen height, clear of the HUD.</summary>
		Vector3 FieldPoint(float towardEnemy, float up)
		{
			// Starts at the leader's screen position and shifts it sideways toward the enemy nexus
			// by towardEnemy of the width and up by up of the height. For example, (0.15, 0.12) on
			// 1920x1080 gives 288 px sideways and 129.6 px up.
			Vector3 leader = Screen3(Leader.position);
			Vector3 dir = EnemyScreenDirection();
			Vector3 point = leader + dir * (towardEnemy * Screen.width) + new Vector3(0f, up * Screen.height, 0f);
			// Clamped to 12–88% of the width and 30–85% of the height.
			point.x = Mathf.Clamp(point.x, Screen.width * 0.12f, Screen.width * 0.88f);
			point.y = Mathf.Clamp(point.y, Screen.height * 0.3f, Screen.height * 0.85f);
			if (OverField(point))
			{
				return point;
			}
			// If the UI covers the point, 12 rings of 8 directions 45 degrees apart are searched,
			// each ring 3% of the screen height further out, for a point over the field. If none
			// is found, the clamped point is returned anyway.
			for (int ring = 1; ring <= 12; ring++)
			{
				for (int step = 0; step < 8; step++)
				{
					float angle = step * Mathf.PI / 4f;
					Vector3 candidate = point + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * (ring * Screen.height * 0.03f);
					if (candidate.x > 2 && candidate.y > 2 && candidate.x < Screen.width - 3 && candidate.y < Screen.height - 3
						&& OverField(candidate))
					{
						return candidate;
					}
				}
			}
			return point;
		}


		bool OverField(Vector3 screen)
		{
			// UICamera.currentCamera is put back after the raycast, so probing leaves the UI's
			// current camera unchanged. IsField decides whether the hit object counts as the
			// field.
			Camera saved = UICamera.currentCamera;
			fieldProbe.pos = screen;
			fieldProbe.current = null;
			UICamera.Raycast(fieldProbe);
			UICamera.currentCamera = saved;
			return PcControlsDriver.IsField(fieldProbe.current);
		}


		Vector3 EnemyScreenDirection()
		{
			Unit enemyNexus = UnitManager.FindUnit(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark, GameEntityMajorType.Entity_Nexus);
			if (enemyNexus == null || Camera.main == null)
			{
				return Vector3.right;
			}
			// Only the horizontal sign of the nexus-minus-leader screen offset is used. Without an
			// enemy nexus or a main camera the result is right.
			Vector3 delta = Camera.main.WorldToScreenPoint(enemyNexus.position) - Camera.main.WorldToScreenPoint(Leader.position);
			delta.z = 0f;
			delta.y = 0f;
			return delta.x >= 0f ? Vector3.right : Vector3.left;
		}


		static Vector3 ColliderCenter(Unit unit)
		{
			Collider collider = unit.GetComponent<Collider>();
			// Falls back to 0.8 units above the transform when the unit has no enabled collider.
			return collider != null && collider.enabled ? collider.bounds.center : unit.transform.position + Vector3.up * 0.8f;
		}


		static Vector3 Screen3(Vector3 world)
		{
			// z is zeroed so the result can be used directly as a mouse position.
			Vector3 screen = Camera.main.WorldToScreenPoint(world);
			screen.z = 0f;
			return screen;
		}


		static bool OnScreen(Vector3 world)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(world);
			// Requires the point in front of the camera, within 8–92% of the width and 25–90% of
			// the height.
			return screen.z > 0f && screen.x > Screen.width * 0.08f && screen.x < Screen.width * 0.92f
				&& screen.y > Screen.height * 0.25f && screen.y < Screen.height * 0.9f;
		}


		static Vector3 Ground(Vector3 screen)
		{
			Ray ray = Camera.main.ScreenPointToRay(screen);
			// Intersects the view ray with the plane y = 0. For example, an origin at height 10
			// with direction y of -0.5 travels 20 units along the ray.
			return ray.origin - ray.direction * ray.origin.y / ray.direction.y;
		}


		static float Flat(Vector3 v)
		{
			// Ground distance only; height is ignored.
			v.y = 0f;
			return v.magnitude;
		}


		///<summary>The nearest living, targetable enemy within range of the leader; when squadsOnly, only
		/// squads and unique squads count.</summary>
		Unit NearestEnemy(float range, bool squadsOnly)
		{
			if (!squadsOnly)
			{
				return NearestEnemy(range);
			}
			List<Unit> enemies = UnitManager.TeamUnitList(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark);
			Unit best = null;
			// range is an exclusive upper limit. The strict comparison keeps the first of equally
			// close units.
			float bestDistance = range;
			if (enemies == null)
			{
				return null;
			}
			foreach (Unit unit in enemies)
			{
				if (unit == null || !unit.wasWakeUp || unit.IsDeath || !unit.IsCanBeTarget())
				{
					continue;
				}
				if (unit.UnitType != GameEntityMajorType.Entity_Squad && unit.UnitType != GameEntityMajorType.Entity_UniqueSquad)
				{
					continue;
				}
				float distance = Flat(unit.position - Leader.position);
				if (distance < bestDistance)
				{
					best = unit;
					bestDistance = distance;
				}
			}
			return best;
		}


		///<summary>The nearest living enemy defence tower.</summary>
		Unit NearestTower()
		{
			List<Unit> enemies = UnitManager.TeamUnitList(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark);
			// Sorted by ground distance, so the first is the nearest. Null when there are no
			// enemies or no towers.
			return enemies == null ? null : enemies
				.Where(u => u != null && u.wasWakeUp && !u.IsDeath && u.IsCanBeTarget() && u.UnitType == GameEntityMajorType.Entity_Tower)
				.OrderBy(u => Flat(u.position - Leader.position)).FirstOrDefault();
		}


		///<summary>The distance from the leader to the closest live, targetable enemy the leader can see;
		/// float.MaxValue when none qualifies.</summary>
		float EnemyGap()
		{
			List<Unit> enemies = UnitManager.TeamUnitList(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark);
			float gap = float.MaxValue;
			if (enemies == null || Leader == null)
			{
				return gap;
			}
			foreach (Unit unit in enemies)
			{
				// Also skips units marked reserveDeath, target links and units hidden by blind
				// sight, unlike NearestEnemy.
				if (unit != null && unit.wasWakeUp && !unit.IsDeath && !unit.reserveDeath && unit.IsCanBeTarget()
					&& !unit.IsTargetLink() && !Game.OutofRangeByBlindSight(unit))
				{
					gap = Mathf.Min(gap, Flat(unit.position - Leader.position));
				}
			}
			return gap;
		}


		Unit NearestEnemy(float range)
		{
			List<Unit> enemies = UnitManager.TeamUnitList(UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark);
			if (enemies == null)
			{
				return null;
			}
			Unit best = null;
			float bestDistance = range;
			foreach (Unit unit in enemies)
			{
				if (unit == null || !unit.wasWakeUp || unit.IsDeath || !unit.IsCanBeTarget())
				{
					continue;
				}
				float distance = Flat(unit.position - Leader.position);
				if (distance < bestDistance)
				{
					best = unit;
					bestDistance = distance;
				}
			}
			return best;
		}


		static int OwnUnits()
		{
			List<Unit> own = UnitManager.TeamUnitList(UnitManager.MyTeam);
			// Zero when the team has no list.
			return own != null ? own.Count : 0;
		}


		string Last()
		{
			List<string> notes = driver.Stats.Notes;
			// The driver's most recent note, prefixed with "driver: ". Steps use it as evidence in
			// their check details.
			return notes.Count > 0 ? "driver: " + notes[notes.Count - 1] : "driver: -";
		}


		void Section(string title)
		{
			Line(string.Empty);
			Line("== " + title);
		}


		void Check(string what, bool ok, string detail)
		{
			if (ok)
			{
				passed++;
			}
			else
			{
				failed++;
			}
			// The detail text is written in brackets after the verdict, whether the check passed
			// or failed.
			Line("  " + (ok ? "PASS " : "FAIL ") + what + "  [" + detail + "]");
		}


		void Skip(string why)
		{
			skipped++;
			Line("  SKIP " + why);
		}


		void Line(string text)
		{
			// Line goes to both the report and the console.
			report.AppendLine(text);
			Debug.Log("[SWFA pc test] " + text);
		}


		static void Log(string text)
		{
			// Goes to the console only, for progress that stays out of the report.
			Debug.Log("[SWFA pc test] " + text);
		}


		///<summary>Screenshot of the rendered frame; off the player it is rendered by hand and the mouse pointer
		/// is drawn in as a cross.</summary>
		void Shot(string name)
		{
			shot++;
			string path = Path.Combine(outDir, shot.ToString("00") + "_" + name + ".png");
			// A normal player uses the built-in capture, which writes the file at the end of the
			// frame. In the editor or batch mode the frame is rendered by hand.
			if (!Application.isBatchMode && !Application.isEditor)
			{
				ScreenCapture.CaptureScreenshot(path);
				Line("    screenshot " + Path.GetFileName(path) + " (" + Screen.width + "x" + Screen.height + ")");
				return;
			}
			try
			{
				// A fixed 1280x720 capture whatever the screen size. Enabled cameras render into
				// it in depth order.
				int w = 1280;
				int h = 720;
				RenderTexture target = RenderTexture.GetTemporary(w, h, 24, RenderTextureFormat.ARGB32);
				RenderTexture saved = RenderTexture.active;
				RenderTexture.active = target;
				GL.Clear(true, true, Color.black);
				foreach (Camera cam in Camera.allCameras.OrderBy(c => c.depth))
				{
					if (!cam.enabled || !cam.gameObject.activeInHierarchy)
					{
						continue;
					}
					// Each camera's own target texture is put back after it renders.
					RenderTexture saveTarget = cam.targetTexture;
					cam.targetTexture = target;
					cam.Render();
					cam.targetTexture = saveTarget;
				}
				RenderTexture.active = target;
				Texture2D texture = new Texture2D(w, h, TextureFormat.RGB24, false);
				texture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
				texture.Apply();
				Vector3 at = PcPointer.Current;
				// Pointer coordinates are scaled from screen to capture pixels. For example, x 960
				// on a 1920-wide screen becomes 640.
				int px = Mathf.RoundToInt(at.x * w / Mathf.Max(1, Screen.width));
				int py = Mathf.RoundToInt(at.y * h / Mathf.Max(1, Screen.height));
				// Draws a magenta cross 25 pixels long and 3 pixels thick; Plot drops pixels
				// outside the texture.
				for (int d = -12; d <= 12; d++)
				{
					for (int t = -1; t <= 1; t++)
					{
						Plot(texture, px + d, py + t);
						Plot(texture, px + t, py + d);
					}
				}
				texture.Apply();
				// Restores the previously active render texture before releasing the temporary
				// one.
				RenderTexture.active = saved;
				RenderTexture.ReleaseTemporary(target);
				File.WriteAllBytes(path, texture.EncodeToPNG());
				UnityEngine.Object.Destroy(texture);
				Line("    screenshot " + Path.GetFileName(path));
			}
			catch (Exception exc)
			{
				Line("    screenshot failed: " + exc.Message);
			}
		}


		static void Plot(Texture2D tex, int x, int y)
		{
			if (x >= 0 && y >= 0 && x < tex.width && y < tex.height)
			{
				tex.SetPixel(x, y, Color.magenta);
			}
		}


		void Finish()
		{
			Line(string.Empty);
			// Appends the totals and the driver's full note log. A failed report write only logs a
			// warning. With -swfaPcTestQuit, the exit code is 0 when nothing failed and 1
			// otherwise.
			Line("RESULT: " + passed + " passed, " + failed + " failed, " + skipped + " skipped");
			if (driver != null)
			{
				Line(string.Empty);
				Line("driver log:");
				foreach (string note in driver.Stats.Notes)
				{
					Line("  " + note);
				}
			}
			try
			{
				File.WriteAllText(Path.Combine(outDir, "selftest.txt"), report.ToString());
			}
			catch (Exception exc)
			{
				Debug.LogWarning("[SWFA pc test] report not written: " + exc.Message);
			}
			Debug.Log("[SWFA pc test] done: " + passed + " passed, " + failed + " failed, " + skipped + " skipped -> " + outDir);
			if (PcControlsDriver.HasArg("-swfaPcTestQuit"))
			{
				Quit(failed == 0 ? 0 : 1);
			}
		}


		static void Quit(int code)
		{
			if (!Application.isEditor)
			{
				// In a player this quits at once with the code.
				Application.Quit(code);
				return;
			}
			// Resolved by name so this file compiles in a player build (no reference to UnityEditor).
			Type editor = Type.GetType("UnityEditor.EditorApplication, UnityEditor.CoreModule")
				?? Type.GetType("UnityEditor.EditorApplication, UnityEditor");
			if (editor == null)
			{
				Debug.LogWarning("[SWFA pc test] UnityEditor.EditorApplication not found; the probe ends the run");
				return;
			}
			// ExitPlaymode stops play mode and Exit(int) closes the editor with the code. Each is
			// called only if it was found.
			MethodInfo stop = editor.GetMethod("ExitPlaymode", BindingFlags.Public | BindingFlags.Static);
			MethodInfo close = editor.GetMethod("Exit", BindingFlags.Public | BindingFlags.Static, null,
				new Type[] { typeof(int) }, null);
			if (stop != null)
			{
				stop.Invoke(null, null);
			}
			if (close != null)
			{
				close.Invoke(null, new object[] { code });
			}
		}


		///<summary>One cursor position of the edge pan check and the direction the camera should pan to.</summary>
		struct EdgeProbe
		{
			public string Name;
			/// <summary>
			/// Screen position in pixels; y is measured from the bottom of the screen.
			/// </summary>
			public float X;         // point under the cursor
			public float Y;
			/// <summary>
			/// Each of Dx and Dy is -1, 0 or 1, along the camera's flattened right and forward
			/// axes.
			/// </summary>
			public int Dx;          // expected panning direction, in the camera's own facing terms
			public int Dy;


			public EdgeProbe(string name, float x, float y, int dx, int dy)
			{
				Name = name;
				X = x;
				Y = y;
				Dx = dx;
				Dy = dy;
			}
		}
	}
}
