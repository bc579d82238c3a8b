/*
 * Drives one row of a win-count reward board. UpdateUI fills the row with a reward, the win count
 * it needs and its state, while UpdateTailUI turns the same row into a trailing next-step or
 * finished row with every reward group hidden. One VictoryRewardIcon child is created on the first
 * UpdateUI and reused after that. Its tooltip and flip callbacks come back to this row, which adds
 * its stored item fields before raising its own events or rewriting labels. PlayCompleteEffect
 * shows the progress state, then a timed coroutine spawns an effect, plays a sound and switches to
 * the complete state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 승전 보상 아이템
/// </summary>
public class VictoryRewardStatusItem : MonoBehaviour
{
  [Header("Group")]
  [SerializeField] private GameObject groupTitle = null;
  [SerializeField] private GameObject groupRewardNormal = null;
  [SerializeField] private GameObject groupRewardFinal = null;                        // 승리횟수 보상 아이템 클리어
  [SerializeField] private GameObject groupProgress = null;                           // 승리횟수 보상 아이템 진행중
  [SerializeField] private GameObject groupComplete = null;                           // 승리횟수 보상 아이템 획득([Done]아이콘으로 전환)
  [SerializeField] private GameObject groupNextStep = null;                           // 승리횟수 NextStep([클리어횟수까지] N 승 남았습니다.)
  [SerializeField] private GameObject groupFinish = null;                             // 승리횟수 모두 완료(남은시간:)
  [SerializeField] private GameObject groupBooster = null;                            // 승리횟수 부스터 적용
  
  [Header("Normal")]
  [SerializeField] private UILabel winCountLabel = null;                              // 클리어 횟수
  [SerializeField] private UILabel rewardDescNormalLabel = null;                      // 보상내용
  [SerializeField] private UILabel rewardDescFinalLabel = null;                       // 보상내용
  [SerializeField] private UILabel stepLabel = null;
  [SerializeField] private GameObject finalRewardEffect = null;                       // 최종 보상 이펙트
  [SerializeField] private UILabel finalDescLabel = null;                             // 최종보상 타이틀
  [SerializeField] private GameObject finalGlow = null;                               // 최종보상 글로우

  [Header("Booster")]
  [SerializeField] private UILabel boosterWinCountLabel = null;                       // 부스터) 클리어 횟수
  [SerializeField] private GameObject boosterIconGroup = null;                        // 부스터) 보상그룹
  [SerializeField] private UILabel boosterRatioLabel = null;                          // 부스터) 비율텍스트

  [Header("Image")]
  [SerializeField] private VictoryRewardIcon rewardIconPrefab = null;                 // Reward Icon
  [SerializeField] private GameObject normalRewardIconRoot = null;
  [SerializeField] private GameObject finalRewardIconRoot = null;

  [Header("Etc")]
  [SerializeField] private GameObject completeFx = null;                              // 완료 이펙트 (2D)
  [SerializeField] private AudioClip completeSfx = null;
  [SerializeField] private UITweenerStarter tweenStarter = null;

  /// <summary>
  /// Raised with the icon's position plus this row's stored item type, value and count, so
  /// listeners get no data from the icon itself.
  /// </summary>
  public Action<Vector3, int, int, int> OnShowTooltipEvent;
  public Action OnHideTooltipEvent;

  /// <summary>
  /// Created on the first UpdateUI under the root that call's final flag selects; later calls reuse
  /// it without moving it to the other root.
  /// </summary>
  private VictoryRewardIcon normalRewardIcon;

  /// <summary>
  /// Reward last given to UpdateUI; the tooltip uses it, and OnFlipReward shows it when the icon
  /// reports the original side.
  /// </summary>
  private int itemType;
  private int itemValue;
  private int itemCount;

  /// <summary>
  /// Alternate reward from AddFlipCardUI, shown in the description labels when the icon reports the
  /// non-original side.
  /// </summary>
  private int flipItemType;
  private int flipItemValue;
  private int flipItemCount;


  /// <summary>
  /// UI갱신 (보상지급 최초등록 루틴) - 보상횟수에 따라 실행가능
  /// </summary>
  public void UpdateUI(int _itemType, int _itemValue, int _itemCount, int _winCount, bool _curProcess, bool _complete, bool _final)
  {
    this.itemType = _itemType;
    this.itemValue = _itemValue;
    this.itemCount = _itemCount;

    this.groupTitle.SetActive(true);
    // The progress marker shows only for the current step before it is cleared; a completed step
    // shows the complete group instead.
    this.groupProgress.SetActive(_curProcess && !_complete);                    // 클리어 되지 않은 상태만
    this.groupComplete.SetActive(_complete);
    this.groupNextStep.SetActive(false);
    this.groupFinish.SetActive(false);

    if (false == _final)
    {
      this.groupRewardNormal.SetActive(true);
      this.groupRewardFinal.SetActive(false);

      // The icon is built only once, so repeated UpdateUI calls just refresh the same instance.
      if(null == this.normalRewardIcon)
      {
        this.normalRewardIcon = GameObject.Instantiate<VictoryRewardIcon>(this.rewardIconPrefab);

        this.normalRewardIcon.transform.parent = this.normalRewardIconRoot.transform;
        this.normalRewardIcon.transform.localPosition = Vector3.zero;
        this.normalRewardIcon.transform.localScale = Vector3.one;
        this.normalRewardIcon.OnShowTooltipEvent = OnShowTooltip;
        this.normalRewardIcon.OnHideTooltipEvent = OnHideTooltip;
      }
      this.normalRewardIcon.UpdateUI(this.itemType, this.itemValue, this.itemCount);

      this.rewardDescNormalLabel.text = VictoryReward.GetRewardText(_itemType, _itemValue, _itemCount);
    }
    else
    {
      this.groupRewardNormal.SetActive(false);
      this.groupRewardFinal.SetActive(true);

      if (null == this.normalRewardIcon)
      {
        this.normalRewardIcon = GameObject.Instantiate<VictoryRewardIcon>(this.rewardIconPrefab);

        this.normalRewardIcon.transform.parent = this.finalRewardIconRoot.transform;
        this.normalRewardIcon.transform.localPosition = Vector3.zero;
        this.normalRewardIcon.transform.localScale = Vector3.one;
        this.normalRewardIcon.OnShowTooltipEvent = OnShowTooltip;
        this.normalRewardIcon.OnHideTooltipEvent = OnHideTooltip;
      }
      this.normalRewardIcon.UpdateUI(this.itemType, this.itemValue, this.itemCount);

      this.rewardDescFinalLabel.text = VictoryReward.GetRewardText(_itemType, _itemValue, _itemCount);
    }

    // The table string is a format pattern whose {0} takes the win count; the same text is reused
    // for the booster label below.
    var winCountTxt = string.Format(StringTable.Get("REWARD_BOARD_VICTORY_COUNT"), _winCount);
    this.winCountLabel.text = winCountTxt;

    // When the user's term with id 1 is active, the booster group repeats the win count and, for
    // steps not yet complete, shows the bonus ratio.
    var boosterActivated = MainSystem.user.IsTermActivated(1);
    this.groupBooster.SetActive(boosterActivated);
    if(boosterActivated)
    {
      this.boosterWinCountLabel.text = winCountTxt;
      this.boosterIconGroup.SetActive(!_complete);
      if (!_complete)
      {
        // The config value is a multiplier turned into a bonus percent: 1.5 gives (int)150 - 100 =
        // 50, shown as "+ 50%"; the int cast drops any fraction.
        var boosterRatio = (int)(GameBridge.GetRewardConfig().PREMIUM_BOOST_1.Value * 100.0f) - 100;
        this.boosterRatioLabel.text = $"+ {boosterRatio}%";
      }
    }
  }

  public void AddFlipCardUI(int _itemType, int _itemValue, int _itemCount)
  {
    this.flipItemType = _itemType;
    this.flipItemValue = _itemValue;
    this.flipItemCount = _itemCount;

    // UpdateUI must already have run, since this uses the icon that call creates.
    this.normalRewardIcon.AddFlipCardUI(this.flipItemType, this.flipItemValue);
    this.normalRewardIcon.OnFlipReward = this.OnFlipReward;
  }

  /// <summary>
  /// UI갱신 (보상지급 갱신 루틴) - 보상도달하지 못한 상태에서만 실행가능
  /// </summary>
  public void UpdateTailUI(bool _isFinish, int _nextGrade, bool _isClear)
  {
    // A tail row hides the title, state, booster and both reward groups, so only the next-step or
    // finish group is left.
    this.groupTitle.SetActive(false);
    this.groupProgress.SetActive(false);
    this.groupComplete.SetActive(false);
    this.groupNextStep.SetActive(!_isFinish);
    this.groupFinish.SetActive(_isFinish);
    this.groupBooster.SetActive(false);                       // 부스트 구단계에서는 보이지 않도록 처리
    this.groupRewardNormal.SetActive(false);
    this.groupRewardFinal.SetActive(false);

    this.finalGlow.SetActive(_isClear);

    if (false == _isFinish)
    {
      // The next step number is written only while the row is not finished, because the finish
      // group replaces the next-step group.
      this.stepLabel.text = $"{_nextGrade}";
    }
  }

  public void UpdateResetTime(double _remainTime)
  {
    // Text is written only while the finish group is shown, so calls on ordinary reward rows
    // change nothing; the remaining time is truncated to a long first.
    if (null != this.groupFinish && this.groupFinish.activeSelf)
    {
      this.finalDescLabel.text = $"{TimeUtil.GetTimeText((long)_remainTime)}";
    }
  }

  public void UpdateUI_Progress()
  {
    this.groupProgress.SetActive(true);
  }

  public void UpdateUI_Complete()
  {
    this.groupProgress.SetActive(false);
    this.groupComplete.SetActive(true);
    this.boosterIconGroup.SetActive(false);
  }

  /// <summary>
  /// The icon passes only a position, and this row adds the item it holds.
  /// </summary>
  private void OnShowTooltip(Vector3 _pos)
  {
    if (null != this.OnShowTooltipEvent)
    {
      this.OnShowTooltipEvent(_pos, this.itemType, this.itemValue, this.itemCount);
    }
  }

  private void OnHideTooltip()
  {
    if (null != this.OnHideTooltipEvent)
    {
      this.OnHideTooltipEvent();
    }
  }

  /// <summary>
  /// true shows the reward from UpdateUI and false shows the flip reward; both labels are set
  /// because only one reward group is visible at a time.
  /// </summary>
  private void OnFlipReward(bool _org)
  {
    var rewardRxtOrigin = string.Empty;
    if (false == _org)
    {
      rewardRxtOrigin = VictoryReward.GetRewardText(this.flipItemType, this.flipItemValue, this.flipItemCount);
    }
    else
    {
      rewardRxtOrigin = VictoryReward.GetRewardText(this.itemType, this.itemValue, this.itemCount);
    }
    this.rewardDescNormalLabel.text = rewardRxtOrigin;
    this.rewardDescFinalLabel.text = rewardRxtOrigin;
  }

  public void EnableEffect(bool _active)
  {
    if (null != this.finalRewardEffect)
    {
      this.finalRewardEffect.SetActive(_active);
    }
  }

  public void PlayCompleteEffect()
  {
    // Shows the progress group first so it stays visible while the completion animation runs.
    this.UpdateUI_Progress();
    StartCoroutine(this.CompleteEffectAsync());
  }

  private IEnumerator CompleteEffectAsync()
  {
    // Timeline: tween now, effect at 0.25s, sound at 0.6s, complete state at 0.75s.
    this.tweenStarter.PlayTween();              // Anchor Title Disable
    yield return new WaitForSeconds(0.25f);

    // The effect is parented under the tween starter so it sits at that transform's origin at unit
    // scale.
    var fx = GameObject.Instantiate<GameObject>(this.completeFx);
    if (null != fx)
    {
      fx.transform.parent = this.tweenStarter.transform;
      fx.transform.localPosition = Vector3.zero;
      fx.transform.localScale = Vector3.one;
    }

    yield return new WaitForSeconds(0.35f);
    AudioManager.PlaySFX2D(this.completeSfx, AudioLoopType.NonLoop);
    
    yield return new WaitForSeconds(0.15f);
    // Switching to complete also hides the booster icon group, the same as UpdateUI does for
    // completed steps.
    this.UpdateUI_Complete();
  }
}
