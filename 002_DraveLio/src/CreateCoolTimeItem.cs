/*
 * Runs a creation cooldown for a unit. StartCoolTime scales the time by the owner's creation
 * ratios, stores the unit and hooks OnUpdate into SingleModeGame's update event; OnUpdate counts
 * the remaining time down by TimerManager.deltaTime, and once it reaches zero Reset wakes the unit
 * through UnitManager and unhooks. OnDestroy also unhooks.
 */
using UnityEngine;

public class CreateCoolTimeItem : MonoBehaviour
{
    public void StartCoolTime(float _CoolTime, Unit _unit)
	{
        Unit owner = UnitManager.GetPlayerUnit(_unit.ownerEntityId, true);

        if (owner != null)
        {
            // 카드, 스쿼드는 생성시간 감소 옵션 적용
            if (_unit.UnitType == GameEntityMajorType.Entity_Squad || 
                _unit.UnitType == GameEntityMajorType.Entity_UniqueSquad || 
                _unit.UnitType == GameEntityMajorType.Entity_Structure)
            {
                // With both ratios at 0.8, a non-Far squad's 10-second cooldown becomes 10 × 0.8 ×
                // 0.8 = 6.4 seconds.
                _CoolTime *= owner.property.UnitCreateTimeRatio;
                // 근접 유닛은 추가감소
                if (_unit.property.RangeType != Unit.RangeType.Far)
                    _CoolTime *= owner.property.UnitCreateTimeRatio2;
            }
        }

		m_IsStartCoolTime = true;
        m_RemainCoolTime = _CoolTime;
		m_CoolTime = _CoolTime; 
        m_Unit = _unit;

        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (game != null)
        {
            // Removing before adding keeps one subscription even when StartCoolTime runs again
            // before the previous cooldown ends.
            game.OnUpdate -= OnUpdate;
            game.OnUpdate += OnUpdate;
        }
    }

    void OnUpdate()
    {
        if (m_IsStartCoolTime)
        {
            if (m_RemainCoolTime > 0)
            {
                m_RemainCoolTime -= TimerManager.deltaTime;
            }
            else
            {
                // Reset runs on the first update after the time reaches zero or below, so a
                // cooldown of 0 wakes the unit on the next update.
                Reset();
            }
        }
    }

    void Reset()
    {
        UnitManager.WakeupEntity(m_Unit);
        m_IsStartCoolTime = false;
        m_RemainCoolTime = 0;
        m_CoolTime = 0;

        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (game != null)
        {
            game.OnUpdate -= OnUpdate;
        }
    }

    void OnDestroy()
    {
        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (game != null)
        {
            game.OnUpdate -= OnUpdate;
        }
    }


    #region private variable
    private bool			m_IsStartCoolTime = true;
    private float			m_RemainCoolTime;
    private float			m_CoolTime;
    private Unit			m_Unit;
    #endregion
}
