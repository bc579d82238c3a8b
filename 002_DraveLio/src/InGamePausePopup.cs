/*
 * Runs the in-battle pause menu. Open freezes the time scale, records a TimeUtil timestamp and the
 * real time, shows the root and fires OpenPopup. Close restores the time scale, adds the paused
 * span to the finish time and to each unit's revive deadline, and fires ClosePopup. Awake chooses
 * the middle button's label and handler, and whether a Custom HUD clone is added, from
 * MainSystem.level.mode. While GalacticHUDPlugin.IsEditing is true, the popup counts as opened and
 * the continue and pause buttons do nothing.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class InGamePausePopup : MonoBehaviour
{
  [SerializeField]
  private GameObject root;
  [SerializeField]
  private GameObject buttonGroup;
  [SerializeField]
  private GameObject pauseToggle;
  [SerializeField]
  private UIGrid pauseGrid;
  [SerializeField]
  private UILabel returnLabel;
  [SerializeField]
  private UIButton middleToggle;
  [SerializeField]
  private UILabel middleLabel;
  [SerializeField]
  private UILabel quitLabel;
  [SerializeField]
  private GameObject energyToggle;
  [SerializeField]
  private GameObject InvincibilityToggle;
  /// <summary>
  /// TimeUtil timestamp taken in Open; Close subtracts it from the current timestamp to get the
  /// paused span for the finish time.
  /// </summary>
  private long pauseTime;
  /// <summary>
  /// When true at Close, the time scale stays paused instead of resuming. Close and
  /// OnReturnButtonClick both reset it to false.
  /// </summary>
  private bool isPauseTimeScale;
  /// <summary>
  /// Set by OnReturnButtonClick and cleared one frame after CloseCoroutine calls Close; while set,
  /// further continue and pause presses are ignored.
  /// </summary>
  private bool continuePending;
  /// <summary>
  /// Time.realtimeSinceStartup at Open; Close moves each unit's reviveEndRealTime forward by the
  /// real time spent paused.
  /// </summary>
  private float cachedPauseRealTime;

  public bool IsPauseTimeScale
  {
    get
    {
      return this.isPauseTimeScale;
    }
    set
    {
      this.isPauseTimeScale = value;
    }
  }

  /// <summary>
  /// AddCustomHudButton runs first, while middleToggle is still active. The clone activates itself
  /// and replaces its click handler, so the hiding and rewiring below do not affect it.
  /// </summary>
  private void Awake()
  {
    this.AddCustomHudButton();
    this.returnLabel.text = StringTable.Get("INGAME_BTN_CONTINUE");
    ((Component) this.middleToggle).gameObject.SetActive(false);
    this.quitLabel.text = StringTable.Get("INGAME_BTN_EXIT");
    this.energyToggle.SetActive(false);
    this.InvincibilityToggle.SetActive(false);
    // Training outside the many-leader AI mode shows the deck button and the energy and
    // invincibility toggles. The tutorial instead turns the middle button into skip and quit into
    // restart.
    if (MainSystem.level.mode == BattleEnum.Off_Training && !PVEManyLeaderAiElement.IsMode())
    {
      ((Component) this.middleToggle).gameObject.SetActive(true);
      this.middleToggle.onClick.Clear();
      this.middleToggle.onClick.Add(new EventDelegate((MonoBehaviour) this, "OnMiddleButtonClick"));
      this.middleLabel.text = StringTable.Get("INGAME_BTN_DECK");
      this.energyToggle.SetActive(true);
      this.InvincibilityToggle.SetActive(true);
    }
    else if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
    {
      ((Component) this.middleToggle).gameObject.SetActive(true);
      this.middleToggle.onClick.Clear();
      this.middleToggle.onClick.Add(new EventDelegate((MonoBehaviour) this, "OnMiddleButtonClick"));
      this.middleLabel.text = StringTable.Get("TUTO_BTN_SKIP");
      this.quitLabel.text = StringTable.Get("TUTO_BTN_RESTART");
    }
    else if (MainSystem.level.mode == BattleEnum.Replay)
    {
      // Every replay relabels continue, but only a betting replay also relabels quit; other
      // replays return here with the default quit label.
      this.returnLabel.text = StringTable.Get("INGAME_BTN_CONTINUE_2");
      if (Replay.GetReplayType() != Replay.PlayType.Betting)
        return;
      this.quitLabel.text = StringTable.Get("INGAME_BTN_GOTO_RESULT");
    }
    else
    {
      // Remaining modes keep the middle button hidden unless they are PVE or the many-leader AI
      // mode, where it becomes a retry wired to OnRestartButtonClick.
      if (MainSystem.level.mode != BattleEnum.Off_PVE_Mode && !PVEManyLeaderAiElement.IsMode())
        return;
      ((Component) this.middleToggle).gameObject.SetActive(true);
      this.middleToggle.onClick.Clear();
      this.middleToggle.onClick.Add(new EventDelegate((MonoBehaviour) this, "OnRestartButtonClick"));
      this.middleLabel.text = StringTable.Get("PVE_RESULT_BTN_AGAIN");
    }
  }

  /// <summary>Whether the session qualifies for the custom HUD button (training only).</summary>
  public bool CustomHudEligible
  {
    // Checked both before cloning in AddCustomHudButton and again on each click in
    // OnCustomHudClick.
    get { return MainSystem.level.mode == BattleEnum.Off_Training && !PVEManyLeaderAiElement.IsMode(); }
  }

  /// <summary>Shows or hides the pause menu root.</summary>
  public void SetCustomHudMenuVisible(bool visible)
  {
    if ((Object) this.root != (Object) null)
      this.root.SetActive(visible);
  }

  /// <summary>Opens the HUD editor from the pause menu.</summary>
  public void OnCustomHudClick()
  {
    if (!this.CustomHudEligible)
      return;
    // While the editor's IsEditing flag is set, Opened reports true and Close proceeds even with
    // the root hidden.
    GalacticHUD.GalacticHUDPlugin.OpenFromTraining(this);
  }

  /// <summary>Adds a "Custom HUD" button to the pause menu by cloning the existing middle (deck) button.</summary>
  private void AddCustomHudButton()
  {
    if (!this.CustomHudEligible || (Object) this.middleToggle == (Object) null)
      return;
    // Instantiated under the middle button's parent with worldPositionStays false, so the clone
    // lands in the same grid with local coordinates kept.
    GameObject toggle = Object.Instantiate(((Component) this.middleToggle).gameObject, ((Component) this.middleToggle).transform.parent, false);
    // Caps the grid row height at 110 so the extra row fits; a cellHeight of 130 becomes 110,
    // while a smaller one is kept.
    this.pauseGrid.cellHeight = Mathf.Min(this.pauseGrid.cellHeight, 110f);
    toggle.name = "CustomHud";
    toggle.SetActive(true);
    UILabel label = toggle.GetComponentInChildren<UILabel>(true);
    if ((Object) label != (Object) null)
      label.text = "Custom HUD";
    UIButton button = toggle.GetComponent<UIButton>();
    // Clearing drops the handler copied from the middle button, so the clone only opens the HUD
    // editor.
    button.onClick.Clear();
    button.onClick.Add(new EventDelegate((MonoBehaviour) this, "OnCustomHudClick"));
    toggle.transform.localPosition = ((Component) this.middleToggle).transform.localPosition;
    // Puts the clone right after the middle button in the parent's child order.
    toggle.transform.SetSiblingIndex(((Component) this.middleToggle).transform.GetSiblingIndex() + 1);
  }

  public delegate void Callback_Default();

  public event InGamePausePopup.Callback_Default OpenPopup;
  public event InGamePausePopup.Callback_Default ClosePopup;

  public void Open()
  {
    // Returns if already opened, including while the HUD editor is active, so pauseTime and
    // cachedPauseRealTime keep the first pause's values.
    if (this.Opened())
      return;
    this.pauseTime = TimeUtil.GetCurrentTimestamp();
    TimerManager.PauseTimeScale();
    this.root.SetActive(true);
    // Lays the grid out again, which picks up buttons shown or cloned in Awake.
    this.pauseGrid.Reposition();
    // Close and the quit and middle buttons call DisableCameraEventScope.Apply on the way out.
    NGUIExtentsion.EnableEventMask(MainSystem.ui.camera, true);
    if (this.OpenPopup != null)
      this.OpenPopup();
    UnitManager.StopLoopSoundAllUnit();
    this.cachedPauseRealTime = Time.realtimeSinceStartup;
  }

  public void Close()
  {
    // Returns when the root is missing, or when it is hidden and the HUD editor is not active.
    // During editing, Close still runs with the root hidden.
    if ((Object) this.root == (Object) null || !this.root.activeSelf && !GalacticHUD.GalacticHUDPlugin.IsEditing)
      return;
    // isPauseTimeScale lets a caller keep the game frozen after the menu closes.
    if (this.isPauseTimeScale)
      TimerManager.PauseTimeScale();
    else
      TimerManager.ResumeTimeScale();
    // Paused span between the two TimeUtil timestamps, multiplied by Time.timeScale as it stands
    // after the call above. For example, 5000 units apart at a scale of 1 passes 5000 to
    // ApplyPauseToFinishTime.
    float elapsed = (float) (TimeUtil.GetCurrentTimestamp() - this.pauseTime) * Time.timeScale;
    SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
    if ((Object) singleModeGame != (Object) null)
      singleModeGame.ingameInfo.ApplyPauseToFinishTime(elapsed);
    this.root.SetActive(false);
    DisableCameraEventScope.Apply();
    if (this.ClosePopup != null)
      this.ClosePopup();
    UnitManager.PlayLoopSoundAllUnit();
    // Reset here, so the next close resumes time unless a caller sets it again.
    this.isPauseTimeScale = false;
    // Shifts each revive deadline by the real seconds spent paused, skipping null entries and
    // units. Paused at 100.0 and closed at 130.0, a deadline of 105.0 becomes 135.0.
    for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
    {
      Unit unit = UnitManager.PlayerDatas[i] == null ? null : UnitManager.PlayerDatas[i].unit;
      if (!((Object) unit == (Object) null))
        unit.reviveEndRealTime = unit.reviveEndRealTime - this.cachedPauseRealTime + Time.realtimeSinceStartup;
    }
  }

  public bool Opened()
  {
    // True whenever the HUD editor is active, even with the root hidden, which keeps Open from
    // pausing a second time.
    return GalacticHUD.GalacticHUDPlugin.IsEditing || (bool) (Object) this.root && this.root.activeSelf;
  }

  private static bool CanContinue(bool pending, bool editing, bool visible)
  {
    // Continue is allowed only when no close is pending, the HUD editor is off and the root is
    // visible.
    return !pending && !editing && visible;
  }

  public void OnReturnButtonClick()
  {
    if (!CanContinue(this.continuePending, GalacticHUD.GalacticHUDPlugin.IsEditing, (Object) this.root != (Object) null && this.root.activeSelf))
      return;
    // continuePending blocks repeat presses until CloseCoroutine finishes; clearing
    // isPauseTimeScale makes Close resume time.
    this.continuePending = true;
    this.isPauseTimeScale = false;
    this.StartCoroutine(this.CloseCoroutine());
  }

  public void OnRestartButtonClick()
  {
    TimerManager.ResumeTimeScale();
    SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
    if ((Object) singleModeGame != (Object) null)
      singleModeGame.CloseEmotionRoot();
    // Stops this popup's coroutines, including any pending CloseCoroutine, before reloading.
    this.StopAllCoroutines();
    Game_PVEMode uiCurrent = MainSystem.ui.current as Game_PVEMode;
    // isGameOver guards against a double reload: once the first press sets it, later presses
    // return here.
    if ((Object) uiCurrent == (Object) null || uiCurrent.isGameOver)
      return;
    uiCurrent.isGameOver = true;
    uiCurrent.GameLevelReload(MainSystem.current_PveData);
  }

  public void OnQuitButtonClick()
  {
    // Resumes time and stops recording first, then leaves the battle in a way that depends on the
    // mode.
    TimerManager.ResumeTimeScale();
    DisableCameraEventScope.Apply();
    GameBridge.StopRecording(true);
    Training uiTraining = MainSystem.ui.Get<Training>();
    // Training outside the many-leader AI mode logs a game-end record with the local team's tower
    // score and both ranking points, then loads the lobby.
    if ((bool) (Object) uiTraining && !PVEManyLeaderAiElement.IsMode())
    {
      uiTraining.nextScene = SceneEnum.Lobby;
      int num1 = 1;
      int? local1 = new int?();
      int num2 = 0;
      int killcnt = 0;
      // Uses the dark side's tower score unless the local team is Light.
      int score = UnitManager.MyTeam != TeamType.Light ? uiTraining.ingameInfo.mTowerScore_DarkSide : uiTraining.ingameInfo.mTowerScore_LightSide;
      int num3 = 71;
      int num4 = 0;
      long num5 = 0;
      long num6 = 0;
      long num7 = 0;
      long num8 = 0;
      int num9 = MainSystem.user.DarkRankingPoint;
      int num10 = MainSystem.user.DarkRankingPoint;
      int num11 = MainSystem.user.LightRankingPoint;
      int num12 = MainSystem.user.LightRankingPoint;
      int num13 = 0;
      int num14 = 0;
      int num15 = 0;
      TeamType myTeam = UnitManager.MyTeam;
      long? local2 = new long?();
      int num16 = (int) FollowCamera.Active.ZoomMode;
      // 1 when the camera is not following a target, 0 when it is.
      int num17 = FollowCamera.Active.IsFollowTarget() ? 0 : 1;
      int playMode = 0;
      int playSpeed = 0;
      string uuid = "Training.uuid";
      int currentAITrainingMode = 0;
      string inventoryString = "0";
      string emoticonUseString = "0";
      NMLogSender.GameEnd(num1, local1, null, null, null, num2, null, killcnt, score, (char) num3, num4, num5, num6, num7, num8, num9, num10, num11, num12, num13, num14, num15, myTeam, null, local2, null, num16, num17, playMode, playSpeed, 0, uuid, null, currentAITrainingMode, inventoryString, emoticonUseString, null, null, false, null);
      MainSystem.RunSystemCoroutine(uiTraining.NextLoadLevel(), null);
    }
    else if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
    {
      // isChangeLevel makes the restart happen only once. The restart resets the tutorial unit id
      // and broadcasts TutorialSelectUnit.
      if ((bool) (Object) MainSystem.ui.Get<TutorialGame>() && !MainSystem.level.isChangeLevel)
      {
        MainSystem.ui.main.Popup.CreateToast("TUTO_RESTART_TEXT");
        DraveLioDK.SetInt("Tutorial.UnitID", 0);
        PlayMakerFSM.BroadcastEvent("TutorialSelectUnit");
        MainSystem.level.isChangeLevel = true;
      }
    }
    else if (MainSystem.level.mode == BattleEnum.Replay)
    {
      // A betting replay jumps to its game-over; any other replay loads the next level.
      if (Replay.GetReplayType() == Replay.PlayType.Betting)
      {
        Replay uiReplay = MainSystem.ui.Get<Replay>();
        if ((Object) uiReplay != (Object) null)
          uiReplay.SkipToGameOver();
      }
      else
        MainSystem.RunSystemCoroutine(MainSystem.ui.Get<SingleModeGame>().NextLoadLevel(), null);
    }
    else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode || PVEManyLeaderAiElement.IsMode())
    {
      // PVE and the many-leader AI mode return to the PvE chapter list.
      SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
      singleModeGame.nextScene = SceneEnum.TrainingPvEChapterList;
      MainSystem.RunSystemCoroutine(singleModeGame.NextLoadLevel(), null);
    }
    else if (BattleEnumExtension.IsRuneMode(MainSystem.level.mode))
    {
      // Rune modes give up the game and go to the rune dungeon lobby.
      RuneGame ui = MainSystem.ui.Get<RuneGame>();
      if ((Object) ui != (Object) null)
        ui.GiveupGame(SceneEnum.RuneDungeonLobby);
    }
    else
      MainSystem.RunSystemCoroutine(MainSystem.ui.Get<SingleModeGame>().NextLoadLevel(), null);
  }

  /// <summary>
  /// In training, logs the same game-end record as quit and goes to deck editing. In the tutorial,
  /// skips to the next level once.
  /// </summary>
  public void OnMiddleButtonClick()
  {
    TimerManager.ResumeTimeScale();
    DisableCameraEventScope.Apply();
    Training uiTraining = MainSystem.ui.Get<Training>();
    if ((bool) (Object) uiTraining)
    {
      uiTraining.nextScene = SceneEnum.TrainingDeckEdit;
      int num1 = 1;
      int? local1 = new int?();
      int num2 = 0;
      int killcnt = 0;
      int score = UnitManager.MyTeam != TeamType.Light ? uiTraining.ingameInfo.mTowerScore_DarkSide : uiTraining.ingameInfo.mTowerScore_LightSide;
      int num3 = 71;
      int num4 = 0;
      long num5 = 0;
      long num6 = 0;
      long num7 = 0;
      long num8 = 0;
      int num9 = MainSystem.user.DarkRankingPoint;
      int num10 = MainSystem.user.DarkRankingPoint;
      int num11 = MainSystem.user.LightRankingPoint;
      int num12 = MainSystem.user.LightRankingPoint;
      int num13 = 0;
      int num14 = 0;
      int num15 = 0;
      TeamType myTeam = UnitManager.MyTeam;
      long? local2 = new long?();
      int num16 = (int) FollowCamera.Active.ZoomMode;
      int num17 = FollowCamera.Active.IsFollowTarget() ? 0 : 1;
      int playMode = 0;
      int playSpeed = 0;
      string uuid = "Training.uuid";
      int currentAITrainingMode = 0;
      string inventoryString = "0";
      string emoticonUseString = "0";
      NMLogSender.GameEnd(num1, local1, null, null, null, num2, null, killcnt, score, (char) num3, num4, num5, num6, num7, num8, num9, num10, num11, num12, num13, num14, num15, myTeam, null, local2, null, num16, num17, playMode, playSpeed, 0, uuid, null, currentAITrainingMode, inventoryString, emoticonUseString, null, null, false, null);
      MainSystem.RunSystemCoroutine(uiTraining.NextLoadLevel(), null);
    }
    else
    {
      // Outside training, only a tutorial that has not already started changing level broadcasts
      // NextLevel.
      if (MainSystem.level.mode != BattleEnum.Off_Tutorial || !(bool) (Object) MainSystem.ui.Get<TutorialGame>() || MainSystem.level.isChangeLevel)
        return;
      PlayMakerFSM.BroadcastEvent("NextLevel");
      MainSystem.level.isChangeLevel = true;
    }
  }

  /// <summary>
  /// Waits one frame before Close and one frame after before clearing continuePending, so continue
  /// and pause presses in those frames are ignored.
  /// </summary>
  private IEnumerator CloseCoroutine()
  {
    yield return (object) null;
    this.Close();
    yield return (object) null;
    this.continuePending = false;
  }

  public void OnPauseButtonClick()
  {
    // Ignored while a continue is pending or the HUD editor is active; otherwise toggles between
    // Close and Open depending on the root's state.
    if (this.continuePending || GalacticHUD.GalacticHUDPlugin.IsEditing)
      return;
    if (this.root.activeSelf)
      this.Close();
    else
      this.Open();
  }

  public void SetVisiblePauseButton(bool visible)
  {
    this.pauseToggle.SetActive(visible);
  }

  public void SetActiveButtonGroup(bool _isActive)
  {
    this.buttonGroup.SetActive(_isActive);
  }
}
