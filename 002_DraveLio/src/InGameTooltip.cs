/*
 * Shows a fading tooltip with a title, an optional cooldown subtitle and a description, for a
 * card, a skill or a leadership ability. The three Show*Info methods build their strings from
 * card, skill and leader training data, then call Show, which sets the labels and starts a 0-to-1
 * alpha tween. Hide runs the tween from 1 to 0. OnFinished sets the object's active state to
 * isShow, so after Hide or ShowAndHide it deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameTooltip : MonoBehaviour
{
  [SerializeField]
  private UILabel title;
  [SerializeField]
  private UILabel subTitle;
  [SerializeField]
  private UILabel explain;
  [SerializeField]
  private TweenAlpha alpha;
  /// <summary>
  /// True after Show, false after Hide or ShowAndHide; OnFinished uses it to decide whether the
  /// object stays active.
  /// </summary>
  private bool isShow;

  public bool IsShow
  {
    get
    {
      return this.isShow;
    }
  }

  public void ShowCardInfo(int cardId, float _coolTime = 0.0f)
  {
    // Returns without showing anything for a card id with no card property.
    if (GameBridge.GetCardProperty(cardId) == null)
      return;
    this.Show(StringTable.Get(GameBridge.GetCardProperty(cardId).TOOLTIP_TITLE), StringTable.Get(GameBridge.GetCardProperty(cardId).TOOLTIP_SUBSTANCE), _coolTime);
  }

  public void ShowSkillInfo(int skillId, int cardId, int cardLevel, float coolTime = 0f)
  {
    CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
    // Training list for the focused player; a null result becomes an empty list, so the loops
    // below run zero times.
    List<LeaderTraining.TrainingProperty> list = UnitManager.GetLeaderTraining(new long?(MainSystem.FocusUsn), cardId) ?? new List<LeaderTraining.TrainingProperty>();
    SkillInfoProperty skillInfo = GameBridge.GetSkillInfo(cardId);
    StringTable.Get(string.Format("SKILL_TITLE_{0}", (object) skillId));
    string skillDesc = SkillDef.GetSkillDesc(skillId, skillInfo.SKILL_1, skillInfo.SKILL_1_F, cardLevel, string.Empty, list);
    SkillProperty pSkillProperty = GameBridge.GetSkillProperty(skillId);
    if (pSkillProperty != null)
    {
      pSkillProperty = pSkillProperty.Clone() as SkillProperty;
      for (int index = 0; index < list.Count; ++index)
        list[index].ApplyProperty(ref pSkillProperty);
      float num = (float) (TORRALOR.NmValue<float, float>) pSkillProperty.COOLTIME;
    }
    // Each training entry with UPDATE_DESC_TYPE 1 rebuilds the description from its own
    // replacement fields; if several match, the last one wins.
    for (int index = 0; index < list.Count; ++index)
    {
      if ((int) (TORRALOR.NmValue<int, long>) list[index].UPDATE_DESC_TYPE == 1)
        skillDesc = SkillDef.GetSkillDesc(skillId, list[index].UPDATE_DESC_REP, list[index].UPDATE_DESC_F, cardLevel, list[index].UPDATE_DESC_STRING, list);
    }
    this.Show(StringTable.Get(cardProperty.TOOLTIP_TITLE), skillDesc, coolTime);
  }

  public void ShowAbilityInfo(int cardId, int cardLevel, long usn)
  {
    SkillInfoProperty skillInfo = GameBridge.GetSkillInfo(cardId);
    if (skillInfo == null)
      return;
    // The same derived id keys both the title string and the cooldown lookup below.
    int skillId = cardId * CardDef.codePos + CardDef.leadershipCode;
    string text1 = StringTable.Get(string.Format("SKILL_TITLE_{0}", (object) skillId));
    List<LeaderTraining.TrainingProperty> trainingList = UnitManager.GetLeaderTraining(new long?(usn), cardId);
    string leadershipDesc = SkillDef.GetLeadershipDesc(cardId, skillInfo, cardLevel, trainingList);
    float leadershipCooldown = SkillDef.GetLeadershipCooldown(skillId, trainingList);
    this.Show(text1, leadershipDesc, leadershipCooldown);
  }

  public void Show(string _title, string _desc, float _coolTime)
  {
    this.Show();
    this.title.text = _title;
    this.explain.text = _desc;
    if ((Object) this.subTitle != (Object) null)
    {
      // A positive cooldown shows the subtitle and anchors the title to it. Zero or negative hides
      // the subtitle and anchors the title to the description.
      if ((double) _coolTime > 0.0)
      {
        this.subTitle.gameObject.SetActive(true);
        this.subTitle.text = string.Format(StringTable.Get("CARD_INFO_SKILL_TIP_COOLTIME"), new object[1]{ (object) _coolTime });
        this.title.SetAnchor(this.subTitle.transform);
      }
      else
      {
        this.subTitle.gameObject.SetActive(false);
        this.title.SetAnchor(this.explain.transform);
      }
    }
  }

  private void Show()
  {
    this.gameObject.SetActive(true);
    this.alpha.from = 0.0f;
    this.alpha.to = 1f;
    this.alpha.ResetToBeginning();
    this.alpha.enabled = true;
    this.isShow = true;
  }

  /// <summary>
  /// Fades in like Show but leaves isShow false, so a later OnFinished deactivates the object.
  /// </summary>
  public void ShowAndHide()
  {
    this.gameObject.SetActive(true);
    this.alpha.from = 0.0f;
    this.alpha.to = 1f;
    this.alpha.ResetToBeginning();
    this.alpha.enabled = true;
    this.isShow = false;
  }

  /// <summary>
  /// Runs the tween from 1 to 0; the object stays active until OnFinished.
  /// </summary>
  public void Hide()
  {
    this.alpha.from = 1f;
    this.alpha.to = 0.0f;
    this.alpha.ResetToBeginning();
    this.alpha.enabled = true;
    this.isShow = false;
  }

  public void OnFinished()
  {
    this.gameObject.SetActive(this.isShow);
  }

  public void SetActive(bool _enable)
  {
    this.gameObject.SetActive(_enable);
  }
}
