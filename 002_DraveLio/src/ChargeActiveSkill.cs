/*
 * Shows the charges of an active skill: a ring of segment sprites, a fill for stored charges and a
 * timer fill and label. UpdateUI must run first, because every other method reads the bound
 * property and skill unit. SyncData restores the count and timer, ChargeTimeCoroutine advances the
 * timer each frame and adds a charge whenever one cooldown completes, and UseActiveSkill spends a
 * charge. All of them share the count, the total elapsed charge time (capped at cooldown × maximum
 * charges) and the time left on the current charge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargeActiveSkill : MonoBehaviour
{
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private UISprite chargeTimeSprite;
    [SerializeField]
    private UISprite chargeCountSprite;
    [SerializeField]
    private TweenScale countTweenScaleEffect;
    [SerializeField]
    private TweenScale countTweenColorEffect;
    [SerializeField]
    private UISprite offActiveIcon;
    [SerializeField]
    private UISprite onActiveIcon;
    [SerializeField]
    private UILabel chargeTimeLabel;

    [SerializeField]
    private GameObject segment;
    [SerializeField]
    private GameObject onEffect;

    private int lastSegmentCount = 0;
    private List<UISprite> segmentObject = new List<UISprite>();

    private int activeSkillCount;               // 발동 가능한 액티브 스킬 횟수
    private float chargeRemainTime;             // 스킬 하나가 충전되기까지 남은 시간
    private float elapsedTime = 1f;             // 충전된 전체 시간

    private GameSkillProperty property;         // 스킬 속성
    private SkillUnit skillUnit;                // 한 스킬과 관련된 모든 유닛

    private bool isCheckTimeCoroutine;
    public bool IsCheckTimeCoroutine
    {
        get { return isCheckTimeCoroutine; }
    }

    public int ActiveSkillCount
    {
        get { return activeSkillCount; }
    }

    void Awake()
    {
        if (chargeTimeLabel != null)
        {
            chargeTimeLabel.text = string.Empty;
        }
        // May run before UpdateUI has set property; segments are then set up later by SyncData.
        if (property != null)
            ChargCountEffect(0, property.MaximumChargeCount, true);

        onActiveIcon.gameObject.SetActive(false);
        onEffect.SetActive(false);
        offActiveIcon.gameObject.SetActive(true);
    }

    public void UpdateUI(GameSkillProperty _property, SkillUnit _skillUnit)
    {
        // Only the first binding resets the charge state through SyncData; rebinding just updates
        // the icons.
        bool isPropertyNull = property == null;
        property = _property;
        skillUnit = _skillUnit;
        
        onActiveIcon.spriteName = string.Format("SKILL_{0}_BTN", property.SkillId);
        offActiveIcon.spriteName = string.Format("SKILL_{0}_BTN", property.SkillId);

        Show(true);
        if (isPropertyNull == true)
        {
            SyncData(0, _property.CoolTime);
        }
    }

    public void SyncData(int _chargeCount, float _remainTimeFromCharge)
    {
        float _coolTime = (skillUnit.AdditionalCooltime + property.CoolTime);
        float maxChargeTime = _coolTime * property.MaximumChargeCount;

        activeSkillCount = _chargeCount;
        // The elapsed time counts full charges plus the part of the current one already done. With
        // cooldown 10, maximum 3, one charge and 4 seconds left, it is 10·1 + (10 - 4) = 16 out of
        // 30.
        elapsedTime = _coolTime * activeSkillCount + (_coolTime - _remainTimeFromCharge);
        chargeRemainTime = _remainTimeFromCharge;

        // Out-of-range input is clamped, e.g. a count of 5 with maximum 3 becomes 3, and elapsed
        // time is kept within 0 to cooldown × maximum.
        if (activeSkillCount >= property.MaximumChargeCount)
            activeSkillCount = property.MaximumChargeCount;
        if (activeSkillCount < 0)
            activeSkillCount = 0;
        if (elapsedTime >= maxChargeTime)
            elapsedTime = maxChargeTime;
        if (elapsedTime < 0f)
            elapsedTime = 0f;

        ChargCountEffect(activeSkillCount, property.MaximumChargeCount, false);
    }

    public void ChargCountEffect(int count, int maximumChargeCount, bool isTween = true)
    {
        if (chargeCountSprite == null || segment == null)
        {
            return;
        }
        chargeCountSprite.transform.parent.gameObject.SetActive(true);

        // Segments are created until there are at least as many as the maximum. Extras are never
        // destroyed, only hidden.
        while (segmentObject.Count < maximumChargeCount)
        {
            var obj = ResourceManager.Instantiate(segment);
            var newSegmentSprite = obj.GetComponentInChildren<UISprite>();
            segmentObject.Add(newSegmentSprite);
            obj.SetParent(chargeCountSprite.transform.parent.gameObject);
            obj.SetActive(false);
        }

        // Segments are re-laid out only when the maximum changes. Each one sits at -(360 / max ·
        // i) degrees about Z, so a maximum of 4 gives 0, -90, -180 and -270.
        if (lastSegmentCount != maximumChargeCount)
        {
            for (int i = 0, j = segmentObject.Count; i < j; ++i)
            {
                segmentObject[i].gameObject.SetActive(i < maximumChargeCount);

                if (i < maximumChargeCount)
                    segmentObject[i].transform.SetPositionAndRotation(chargeCountSprite.transform.position, Quaternion.AngleAxis((360f / maximumChargeCount * i) * -1, Vector3.forward));
            }
            lastSegmentCount = maximumChargeCount;
        }

        chargeCountSprite.gameObject.SetActive(true);

        // The fill shows the count as a fraction, e.g. 2 of 3 gives about 0.667.
        chargeCountSprite.fillAmount = Mathf.Clamp01((float)count / maximumChargeCount);

        onActiveIcon.gameObject.SetActive(count > 0);
        onEffect.SetActive(count > 0);
        offActiveIcon.gameObject.SetActive(count <= 0);

        if (countTweenScaleEffect != null && isTween == true)
        {
            countTweenScaleEffect.enabled = true;
            countTweenScaleEffect.ResetToBeginning();
            countTweenScaleEffect.PlayForward();
        }

        if (countTweenColorEffect != null && isTween == true)
        {
            countTweenColorEffect.enabled = true;
            countTweenColorEffect.ResetToBeginning();
        	countTweenColorEffect.PlayForward();
        }
    }

    public void UseActiveSkill()
    {
        // 액티브 스킬 1회 사용
        float _coolTime = (skillUnit.AdditionalCooltime + property.CoolTime);
        // Removing one cooldown from the elapsed time drops it below the cap again, so the charge
        // loop in ChargeTimeCoroutine has time to refill.
        elapsedTime -= _coolTime;
        activeSkillCount--;
        ChargCountEffect(activeSkillCount, property.MaximumChargeCount, false);
    }

    public void Show(bool isActive)
    {
        if (root == null)
            return;

        if (isActive == true)
        {
            root.SetActive(isActive);
            // While this widget is shown, the skill unit's own on and off icons are hidden.
            skillUnit.onIcon.SetActive(!isActive);
            skillUnit.offIcon.SetActive(!isActive);
        }
        else
        {
            root.SetActive(isActive);
        }
    }

    public IEnumerator ChargeTimeCoroutine(float delay = 0f)
    {
        // The flag stays true until the loop completes, so callers can tell a charge timer is
        // running.
        isCheckTimeCoroutine = true;
        if (chargeTimeLabel)
        {
            chargeTimeLabel.text = string.Empty;
        }
        // 쿨타임 시작할 때 툴팁 Hide
        skillUnit.skillControl.tooltip.Hide();

        if (delay > 0f)
        {
            yield return MainSystem.WaitSystemCoroutine(delay);
        }

        float coolTime = (skillUnit.AdditionalCooltime + property.CoolTime);

        // Time advances at the unit's cooldown speed. With cooldown 10, maximum 3 and speed 1, the
        // fill reaches 1 after 30 seconds.
        while (elapsedTime < coolTime * property.MaximumChargeCount)
        {
            elapsedTime += TimerManager.deltaTime * skillUnit.coolTimeSpeed;
            chargeRemainTime -= TimerManager.deltaTime * skillUnit.coolTimeSpeed;
            chargeTimeSprite.fillAmount = elapsedTime / (coolTime * property.MaximumChargeCount);
            chargeTimeLabel.gameObject.SetActive(true);
            // The "00" format rounds the value, e.g. 4.6 seconds shows "05".
            chargeTimeLabel.text = string.Format("{0:00}", chargeRemainTime);
            if (chargeRemainTime <= 0f)
            {
                ++activeSkillCount;
                ChargCountEffect(activeSkillCount, property.MaximumChargeCount);
                // Any overshoot below zero is dropped when the timer resets to a full cooldown.
                chargeRemainTime = coolTime;
            }
            yield return null;
        }
        // On reaching the cap, the count, elapsed time and remaining time are set to exact full
        // values.
        activeSkillCount = property.MaximumChargeCount;
        chargeTimeLabel.gameObject.SetActive(false);

        ChargCountEffect(activeSkillCount, property.MaximumChargeCount);
        elapsedTime = coolTime * property.MaximumChargeCount;
        chargeRemainTime = coolTime;
        isCheckTimeCoroutine = false;
    }
}
