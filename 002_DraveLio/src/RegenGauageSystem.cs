/*
 * Keeps a battle-point gauge that counts whole points and fills a sub-gauge between points as time
 * passes. InitGauge reads the starting point and regen period from the stage config. Callers then
 * raise or lower the count through SetGarge, AddGarge and SubtractCharge. Every change goes
 * through the Value setter, which refreshes the label, the slider, the card selector state and the
 * gauge colour. Update accumulates time_delta for the partial fill. The regen and decrease paths
 * reset it, and CurCharge turns it into a fractional charge.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegenGauageSystem : MonoBehaviour
{
    protected float m_RegenPeriod = 1f;

    [SerializeField]
    private SelectCardSystem selectCardSystem;

    [SerializeField]
    private UISlider slider;

    [SerializeField]
    private UISprite useCost;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UISprite gauage;

    [SerializeField]
    private TweenFill gauage_tweenFill;

    [SerializeField]
    private UISprite second_gauage;

    private int value;
    /// <summary>
    /// Seconds gathered toward the next point. It is reset by InitGauge, by a regen SetGarge, and
    /// by a decrease SetGarge made while at full capacity.
    /// </summary>
    private float time_delta;

    [SerializeField]
    private float m_boostMultiply = 1f; //충전 시간 감소 보스 배수

    private float m_RegenPeriodMultiplier = 1f; // 충전 시간 배수(버프 or 디버프)

    public UISprite secondGauage
    {
        get { return second_gauage; }
    }

    //충전시간( 0 < value )
    public float period
    {
        get { return m_RegenPeriod; }
    }

	//충전시간 배수
	public float periodMultiplier
	{
        get { return m_RegenPeriodMultiplier; }
        set { m_RegenPeriodMultiplier = value; }
	}

    public int Value
    {
        get { return value; }
        // Writing the field through this setter keeps the label, the slider fraction (value / max
        // capacity), the card selector and the colours in step. Code that writes the raw field
        // skips all of them.
        private set
        {
            this.value = value;
            label.text = this.value.ToString();
            slider.value = (float)this.value / (float)MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity;

            selectCardSystem.SetState(this.value);

            UpdateGauage();
        }
    }

    private void Update()
    {
        time_delta += TimerManager.deltaTime;

        // Same effective period as CurCharge: period / multiplier / boost, with a multiplier of 0
        // treated as 1. The result is divided by max capacity to give the fill fraction.
        second_gauage.fillAmount = (float)(Value + time_delta / (m_RegenPeriod / 
            ((m_RegenPeriodMultiplier.Approximately(0f)) ? 1f : m_RegenPeriodMultiplier) / m_boostMultiply)) /
            MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity;
    }

    public void InitGauge()
    {
        int startPoint = MainSystem.level.stageConfig.BattlePoint.StartBattlePoint;
        float regenPeriod = (float)MainSystem.level.stageConfig.BattlePoint.RegenBattlePointPeriod;

        if (MainSystem.level.mode.IsNoLeader())
        {
            var game = MainSystem.ui.Get<SingleModeGame>();
            // In no-leader mode, a time mode of Speed swaps in the alternate start point and regen
            // period from the Etc config section.
            if(game && game.ingameInfo && game.ingameInfo.TimeMode >= 2)    //0: Off   1: On   2: Speed
            {
                startPoint = MainSystem.level.stageConfig.Etc.StartBattlePoint2;
                regenPeriod = (float)MainSystem.level.stageConfig.Etc.RegenBattlePointPeriod2;
            }
        }

		SetRegenValue(regenPeriod);
		Value = startPoint;
        // Reassigns the same value through the decrease path, which turns off the regen tween and
        // clears time_delta if the start point is already at capacity.
        SetGarge(Value, false);
        if (killBonusObject != null)
        {
            killBonusObject.SetActive(false);
        }

        for (int i = 0, max = killBonusTweener.Count; i < max; i++)
        {
            killBonusTweener[i].enabled = false;
        }

        time_delta = 0f;
    }

    /// <summary>
    /// Adds the fraction of the next point earned so far. Example: period 2, multiplier 1, boost 2
    /// gives 0.5 s per point, so Value 3 with time_delta 0.25 returns 3.5. A zero period or boost
    /// returns the whole Value, avoiding division by zero.
    /// </summary>
    public float CurCharge()
    {
        if (m_RegenPeriod.Approximately(0f) || m_boostMultiply.Approximately(0f))
        { return Value; }

        return Value + time_delta / (m_RegenPeriod / ((m_RegenPeriodMultiplier.Approximately(0f)) ? 1f : m_RegenPeriodMultiplier) / m_boostMultiply);
    }

    #region MainSystem.level.stageConfig, setting
    public void SetBoostBattlePoint()
    {
        m_boostMultiply = (float)MainSystem.level.stageConfig.BattlePoint.BoostMultiply;
        // A zero or negative config boost falls back to 1, so the divisor in the charge formulas
        // stays positive.
        if (m_boostMultiply <= 0f)
        {
            m_boostMultiply = 1f;
        }
    }

    public float GetBoostBattlePoint()
    {
        return m_boostMultiply;
    }

    public void SetRegenValue(float _RegenPeriod)
    {
        m_RegenPeriod = _RegenPeriod;
    }
    #endregion

    public void OnChangeValue()
    {
        // Reads NGUI's UIProgressBar.current, so it only acts while a progress bar's change is
        // being handled. At a full bar it shows the max alert and, in the tutorial mode, notifies
        // the tutorial.
        if(UIProgressBar.current != null)
        {
            if( UIProgressBar.current.value < 1f)
            {
                maxAlertObject.SetActive(false);
            }
            else
            {
                maxAlertObject.SetActive(true);
                if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
                {
                    var tutorial = MainSystem.ui.Get<TutorialGame>();
                    if (tutorial != null)
                    {
                        tutorial.SendEventMaxBattlePoint();
                    }
                }
            }
        }
    }

    public void SetGarge(int _point, bool isRegen_)
    {
        if(isRegen_) //충전
        {
            time_delta = 0f;

            int max = MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity;
            if ( _point < max )
            {
                // Plays a short fill tween from the new fraction up by 0.02. For example, with max
                // 10 and point 4 it goes from 0.40 to 0.42.
                gauage_tweenFill.ResetToBeginning();

                float value = (float)_point / max;
                gauage_tweenFill.from = value;
                gauage_tweenFill.to = value + 0.02f;

                gauage_tweenFill.PlayForward();
            }
            else if( _point == max && gauage.fillAmount != 1f)
            {
                gauage.fillAmount = 1f;
            }
        }
        else //감소
        {
            gauage_tweenFill.enabled = false;

            if (Value >= MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity)
            {
                time_delta = 0f;
            }
        }

        Value = _point;
    }

    public void AddGarge(int _point)
    {
        // Does nothing when already full. Otherwise the sum is clamped to capacity: max 10, Value
        // 8, add 5 gives 10, which triggers the max alert check.
        if (Value != MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity)
        {
            Value =  Mathf.Min( Value + _point, MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity );
            if(Value == MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity)
			{
                OnChangeValue();	//마나의 최대치
			}
        }
    }

    public void SubtractCharge(int _point)
    {
		// Clamped at zero, so overspending never makes the count negative.
		Value = Mathf.Max(Value - _point, 0);
    }

    public void ShowUseCost(int cost)
    {
        // The cost is shown as a fraction of ten points, so cost 3 fills 0.3 and cost 10 fills it
        // completely.
        float value = cost / 10f;
        useCost.fillAmount = value;

        useCost.gameObject.SetActive(true);
    }

    public void HideUseCost()
    {
        useCost.fillAmount = 0f;
        useCost.gameObject.SetActive(false);
    }

    public void UpdateGauage()
    {
        int minCardCost = selectCardSystem.GetMinCardCost();
        // Red when the count is two or more below the cheapest card, orange when exactly one
        // short, and white when affordable. With a min cost of 4: 2 is red, 3 is orange, 4 is
        // white.
        Color color = (value < minCardCost - 1) ? Color.red : (value >= minCardCost) ? Color.white : new Color(1f, 0.517f, 0f);

        slider.foregroundWidget.color = color;
        label.color = color;
    }

    #region KillBonus

    [SerializeField]
    private GameObject maxAlertObject;

    [SerializeField]
    private GameObject killBonusObject;
    [SerializeField]
    private List<UITweener> killBonusTweener = new List<UITweener>();

    /// <summary>
    /// Shows the kill bonus object and restarts every listed tweener from its beginning.
    /// OnEndKillBonus hides the object and disables them again.
    /// </summary>
    public void KillBonus()
    {
        if(killBonusObject != null)
        {
            killBonusObject.SetActive(true);
        }

        for (int i = 0, max = killBonusTweener.Count; i < max; i++)
        {
            killBonusTweener[i].enabled = true;
            killBonusTweener[i].ResetToBeginning();
            killBonusTweener[i].PlayForward();
        }
    }

    public void OnEndKillBonus()
    {
        if (killBonusObject != null)
        {
            killBonusObject.SetActive(false);
        }

        for (int i = 0, max = killBonusTweener.Count; i < max; i++)
        {
            killBonusTweener[i].enabled = false;
        }
    }
    #endregion

}
