/*
 * Drives the single SkillUnit button in the battle UI. It passes usability, cooldown,
 * remaining-time and charge updates to the SkillUnit, and keeps the auto-cast toggle in the
 * DraveLioDK key "SkillAutoState". It also tracks a touch gesture: PressedSkill records the start
 * point, DraggedSkill decides between a press and an aim drag, and DroppedSkill restores the icon
 * and pick effect. In no-leader modes Start hides the skill and shows the lock object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillControlSystem : MonoBehaviour
{
  [SerializeField]
  private SkillUnit m_SkillUnit;
  private bool isSkillUseCheck;
  public DragObjects pickEffect;
  /// <summary>
  /// Local copy of the auto-cast setting (0 or 1), refreshed from storage by UpdateAutoUI.
  /// </summary>
  private int state;
  [SerializeField]
  private CardArea cardArea;
  /// <summary>
  /// Set once a touch passes the drag threshold, or by PcBeginAim. Cleared by PressedSkill and
  /// DroppedSkill.
  /// </summary>
  private bool isDragged;
  private Vector2 startDragPix;
  private Vector2 prevDragPix;
  [SerializeField]
  private Transform draggableIcon;
  [SerializeField]
  private int dragEffectIdx;
  public GameObject skillEffect;
  public InGameTooltip tooltip;
  [SerializeField]
  private GameObject lockObject;
  /// <summary>
  /// Set the first time a cooldown starts on a valid SkillUnit. No code in this class clears it.
  /// </summary>
  private bool initCoolTime;
  /// <summary>
  /// Per-move distance samples that TouchHelper adds up into the drag length checked in
  /// DraggedSkill.
  /// </summary>
  private List<float> draggedLengthsList = new List<float>();
  public List<UITweener> chargeTweenList = new List<UITweener>();
  private GameEntityMajorType ignoreTargetType = GameEntityMajorType.Entity_Unknown;

  public bool IsSkillUseCheck
  {
    get => this.isSkillUseCheck;
    set => this.isSkillUseCheck = value;
  }

  public GameEntityMajorType IgnoreTargetType
  {
    get => this.ignoreTargetType;
    set => this.ignoreTargetType = value;
  }

  private void Start()
  {
    if ((Object) this.pickEffect != (Object) null)
    {
      this.pickEffect.SetPlaneObj(this.dragEffectIdx);
      this.pickEffect.SetDeActiveAll();
    }
    // Without a UI camera, Start returns early and skips card-area bounds, the tooltip hide and
    // the no-leader lock.
    UICamera camera = MainSystem.ui.camera;
    if ((Object) camera == (Object) null)
      return;
    this.cardArea.SetBounds(camera.cachedCamera);
    Vector3 zero1 = Vector3.zero;
    this.startDragPix = (Vector2) zero1;
    Vector3 zero2 = Vector3.zero;
    this.prevDragPix = (Vector2) zero2;
    this.ignoreTargetType = GameEntityMajorType.Entity_Unknown;
    this.tooltip.SetActive(false);
    if (!BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
      return;
    ((Component) this.m_SkillUnit).gameObject.SetActive(false);
    this.lockObject.SetActive(true);
  }

  public int GetAutoState() => this.state;

  private void UpdateAutoUI(int _state) => this.state = _state;

  /// <summary>
  /// Reads the stored setting, which defaults to 0 when the key is missing.
  /// </summary>
  public void UpdateAutoUI() => this.UpdateAutoUI(DraveLioDK.GetInt("SkillAutoState", 0));

  public void AddIcon(GameSkillProperty _property, bool setInfo = true)
  {
    int subType = _property.SubType;
    // Only SubType 2 properties refresh the icon. Any other SubType is ignored.
    if (subType != 2)
      return;
    if ((Object) this.m_SkillUnit != (Object) null)
      this.m_SkillUnit.UpdateUI(_property, setInfo);
  }

  public void UpdateCanUse(bool canUse, int silenceType = 0) => this.m_SkillUnit.UpdateCanUse(canUse, silenceType);

  public void StartRemainTime(GameSkillProperty skillInfo, float remainTime = 0.0f, float delay = 0.0f)
  {
    // Calls for a different skill id, or while the SkillUnit is invalid, are ignored.
    if (!this.m_SkillUnit.isValid || this.m_SkillUnit.SkillId != skillInfo.SkillId)
      return;
    this.m_SkillUnit.DoStartRemainTime(remainTime, delay);
  }

  public void StartCoolTime(GameSkillProperty skillInfo, float initRatio = 0.0f, float delay = 0.0f)
  {
    int type = skillInfo.Type;
    // Skills with Type 0 never start a cooldown here.
    if (type == 0)
      return;
    if (this.m_SkillUnit.isValid)
    {
      // The flag is set even when the skill id differs from the button's skill.
      this.initCoolTime = true;
      if (this.m_SkillUnit.SkillId == skillInfo.SkillId)
        this.m_SkillUnit.DoStartCoolTime(initRatio, delay);
    }
  }

  public void UpdateCoolTimeSpeed(float speed)
  {
    if ((Object) this.m_SkillUnit == (Object) null)
      return;
    this.m_SkillUnit.coolTimeSpeed = speed;
  }

  public void OnAutoToggleClick()
  {
    // Flips 0 and 1 (1-0=1, 1-1=0). It saves the new value, updates the local state, then tells
    // UnitManager to reapply the cast mode.
    int state = 1 - DraveLioDK.GetInt("SkillAutoState", 0);
    DraveLioDK.SetInt("SkillAutoState", state);
    this.UpdateAutoUI(state);
    UnitManager.SkillCastMode();
  }

  /// <summary>
  /// Unlike CancelSkill, this null-checks the SkillUnit and tooltip first.
  /// </summary>
  public void CancelForGroundTap()
  {
    if ((Object) this.m_SkillUnit != (Object) null)
    {
      this.m_SkillUnit.CancelSkill();
      this.m_SkillUnit.CancleLogPressProc();
    }
    if ((Object) this.tooltip == (Object) null)
      return;
    this.tooltip.Hide();
  }

  public void CancelSkill()
  {
    this.m_SkillUnit.CancelSkill();
    this.m_SkillUnit.CancleLogPressProc();
    this.tooltip.Hide();
  }

  /// <summary>
  /// The start point and previous sample both begin at the touch point. The pick effect switches to
  /// plane index dragEffectIdx-1, while Start uses dragEffectIdx.
  /// </summary>
  public void PressedSkill()
  {
    Vector3 position = TouchHelper.GetPosition();
    Vector2 startDragPix = new Vector2(position.x, position.y);
    this.prevDragPix = startDragPix;
    Vector2 vector2 = startDragPix;
    this.startDragPix = vector2;
    this.isDragged = false;
    if ((Object) this.pickEffect == (Object) null)
      return;
    this.pickEffect.SetPlaneObj(this.dragEffectIdx - 1);
  }

  public void DraggedSkill(SkillUnit skill, Unit target, bool isGround)
  {
    Vector3 position = TouchHelper.GetPosition();
    // Records how far the finger moved since the last call.
    TouchHelper.AddedDraggLength(Vector3.Distance(position, (Vector3) this.prevDragPix), ref this.draggedLengthsList);
    // The gesture stays a press while nothing has dragged yet and the summed path is within
    // DragCheckRange scaled by the horizontal screen scale. For example, a range of 20 at scale
    // 1.5 gives 30 pixels.
    if (!this.isDragged && (double) MainSystem.config.DragCheckRange * (double) MainSystem.SCREEN_RESOLUTION_SCALE.x >= (double) TouchHelper.GetDraggLength(ref this.draggedLengthsList))
    {
      // Once the straight distance from the start reaches the same threshold, the gesture becomes
      // a drag and the long-press and tooltip are cancelled. Aiming begins on the next call.
      if ((double) Vector3.Distance(position, (Vector3) this.startDragPix) >= (double) MainSystem.config.DragCheckRange * (double) MainSystem.SCREEN_RESOLUTION_SCALE.x)
      {
        this.isDragged = true;
        this.m_SkillUnit.CancleLogPressProc();
        if (this.tooltip.IsShow)
          this.tooltip.Hide();
      }
      this.prevDragPix = new Vector2(position.x, position.y);
    }
    else
    {
      // Aiming needs the skill to be ready. Otherwise the sample is dropped without updating
      // prevDragPix.
      if (!skill.IsReady())
        return;
      if ((Object) this.pickEffect != (Object) null)
        this.pickEffect.SetActive(false);
      SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
      Vector3 pos;
      // The aim point is where the follow camera meets the terrain, not the touch point.
      singleModeGame.followCamera.GetPositionWithTerrain(out pos);
      Vector3 zero2 = Vector3.zero;
      if (isGround)
      {
        if ((Object) this.pickEffect != (Object) null)
          this.pickEffect.SetActive(true);
        // For ground skills, the aim point is snapped to the nearest ground point and the pick
        // effect is placed there.
        singleModeGame.Ground.GetNearestPoint(pos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out zero2, 0.0f, false);
        if ((Object) this.pickEffect != (Object) null)
          this.pickEffect.SetPosition(zero2, zero2);
      }
      // During aiming, the icon shrinks to half size and follows the finger in UI-camera world
      // space.
      this.draggableIcon.localScale = new Vector3(0.5f, 0.5f, 0.5f);
      this.draggableIcon.position = UICamera.currentCamera.ScreenToWorldPoint(position);
      this.prevDragPix = new Vector2(position.x, position.y);
    }
  }

  public void DroppedPrimarySkill() => this.m_SkillUnit.DropCancel();

  public void DroppedSkill(SkillUnit skill)
  {
    if ((Object) this.pickEffect != (Object) null)
      this.pickEffect.SetActive(false);
    // Puts the icon back to its rest position and full size.
    this.draggableIcon.localPosition = Vector3.zero;
    this.draggableIcon.localScale = Vector3.one;
    this.isDragged = false;
  }

  public void SetSkillCoolTimeRatio(float ratio) => this.m_SkillUnit.DoStartCoolTime(ratio, 0.0f);

  public bool IsInitCoolTime() => this.initCoolTime;

  public void ForcePressSkill(bool isPressed)
  {
    if (!this.m_SkillUnit)
      return;
    // True starts a press. False fires the skill at once through ForceUseSkill.
    if (isPressed)
      this.m_SkillUnit.PressedSkill();
    else
      this.m_SkillUnit.ForceUseSkill();
  }

  public void AdditionalSkillCoolTime(float time) => this.m_SkillUnit.AdditionalCooltime = time;

  public void SyncChargingData(int chargeCount, float remainTimeFromCharge) => this.m_SkillUnit.chargeActiveSkill.SyncData(chargeCount, remainTimeFromCharge);

  public bool IsChargeActiveSkill(int skillId)
  {
    if ((Object) this.m_SkillUnit == (Object) null)
      return false;
    // Ids of zero or below never count as a match.
    if (this.m_SkillUnit.SkillId <= 0 || skillId <= 0)
      return false;
    if (this.m_SkillUnit.SkillId != skillId)
      return false;
    return this.m_SkillUnit.IsChargeActiveSkill;
  }

  public void CheckSettingInfo(SkillProperty skillInfo)
  {
    // IsUse is true only while the button holds this exact skill id.
    this.m_SkillUnit.IsUse = this.m_SkillUnit.SkillId == skillInfo.SKILL_ID.Value;
  }

  public SkillUnit PcSkillUnit => this.m_SkillUnit;

  /// <summary>
  /// Marking the gesture as dragged sends the next DraggedSkill call straight into the aiming
  /// branch.
  /// </summary>
  public void PcBeginAim() => this.isDragged = true;
}
