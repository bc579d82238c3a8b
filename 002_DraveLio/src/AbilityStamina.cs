/*
 * Shows a stamina gauge that runs on its own between server snapshots. Each call to update stores
 * a snapshot: a value, a millisecond timestamp, a duration and a charge time. The call then runs
 * the per-frame Update at once. Update works out the current value from the snapshot and the
 * client's server clock, then moves the slider toward it by smoothing or by snapping. It also sets
 * the fill colour and picks the foreground sprite. While the duration is 0 the gauge is inactive,
 * and updateColor handles the colour alone.
 */
using UnityEngine;

public class AbilityStamina : MonoBehaviour
{
	public HUDItem HUD;
	public UISlider Slider;

	public UISprite FillSprite;
	public UISprite CoolSprite;

	public GameObject FullEffect;

	public Color32 RunColor = new Color32(255, 185, 0, 255);
	public Color32 DashColor = new Color32(255, 185, 0, 255);
	public Color32 SkillColor = new Color32(255, 185, 0, 255);
	public Color32 WarningColor = Color.red;
	public Color32 CantColor = Color.black;

	private Color32 m_baseColor = new Color32(255, 185, 0, 255);

	private bool m_isCurrentUse;
	private float m_serverValue;
	private long m_serverTime;
	private float m_abilityDurationTime;
	private float m_abilityChargeTime;
	private float m_abilityWarningTime;
	private bool m_abilityUseCoolTime;
	private bool m_autoRewind;
	private bool m_syncForce;
	private float m_smoothVelocity = 0.0f;

	private bool m_canUse = true;

	/// <summary>
	/// This returns false only when cooldown mode is on and the gauge is not yet full.
	/// </summary>
	public bool isCanUseMoveSkill()
	{
		if (Slider.value < 1.0f && m_abilityUseCoolTime)
			return false;

		return true;
	}

	public void updateCanUse(bool canUse)
	{
		m_canUse = canUse;
		updateColor();
	}

	public void updateColor(SkillSubType skillSubType)
	{
		switch (skillSubType)
		{
			case SkillSubType.SkillSubType_UserDoubleTab_Run:
				m_baseColor = RunColor;
				break;
			case SkillSubType.SkillSubType_UserDoubleTab_Dash:
				m_baseColor = DashColor;
				break;
			case SkillSubType.SkillSubType_UserDoubleTab_Skill:
				m_baseColor = SkillColor;
				break;
			// Subtypes that are not listed fall back to SkillColor.
			default:
				m_baseColor = SkillColor;
				break;
		}

		updateColor();
	}

	private void updateColor()
	{
		// This runs only while the gauge is inactive, because an active gauge gets its colour from
		// Update on every frame.
		if (m_abilityDurationTime == 0)
		{
			FillSprite.color = m_canUse ? m_baseColor : CantColor;

			if (FullEffect != null)
				FullEffect.SetActive(Slider.value == 1.0f && m_canUse);
		}
	}

	public void clear()
	{
		m_isCurrentUse = false;
		m_serverValue = 0;
		m_serverTime = 0;
		m_abilityDurationTime = 0;
		m_abilityChargeTime = 0;
		m_abilityWarningTime = 0;
		m_abilityUseCoolTime = false;
		m_autoRewind = false;
		m_syncForce = false;
		m_smoothVelocity = 0f;

		// This resets the gauge to full with the skill colour and makes FillSprite the visible
		// foreground again.
		m_baseColor = SkillColor;

		Slider.value = 1.0f;
		FillSprite.color = m_baseColor;
		var foregroundWidget = FillSprite;
		if (Slider.foregroundWidget != foregroundWidget)
		{
			if (Slider.foregroundWidget != null)
				Slider.foregroundWidget.gameObject.SetActive(false);

			Slider.foregroundWidget = foregroundWidget;

			if (Slider.foregroundWidget != null)
				Slider.foregroundWidget.gameObject.SetActive(true);
		}
	}

	public void update(bool isCurrentUse, float currentValue, long currentTime, float abilityDurationTime, float abilityChargeTime, float abilityWarningTime = 0, bool abilityUseCoolTime = false, bool force = false, bool autoRewind = false)
	{
		m_isCurrentUse = isCurrentUse;
		m_serverValue = currentValue;
		m_serverTime = currentTime;
		m_abilityDurationTime = abilityDurationTime;
		m_abilityChargeTime = abilityChargeTime;
		m_abilityWarningTime = abilityWarningTime;
		m_abilityUseCoolTime = abilityUseCoolTime;
		m_autoRewind = autoRewind;
		m_syncForce = force;

		Update();
	}

	private void Update()
	{
		if (m_abilityDurationTime == 0) // 게이지 시간이 0이면 UI 표시를 안한다.
			return;

		// 마지막 서버 시간으로부터 지난 시간을 계산하고.
		float totalElapsedTime = (float)TimerManager.elapsedLastServerTime;

		// 그 시간에서 클라이언트 현재 값을 뺀다.
		float elapsedTime = totalElapsedTime - (m_serverTime / 1000 - TimerManager.lastServerTime) - (m_serverTime % 1000 / 1000.0f);

		// If the snapshot is ahead of the client clock, its timestamp is shifted back by that gap,
		// so the elapsed time becomes about 0.
		if (elapsedTime < 0)
		{
			m_serverTime += (long)(elapsedTime * 1000);
			elapsedTime = totalElapsedTime - (m_serverTime / 1000 - TimerManager.lastServerTime) - (m_serverTime % 1000 / 1000.0f);
		}

		float targetValue = m_serverValue;
		if (m_isCurrentUse) // 철판식
		{
			targetValue -= elapsedTime;
		}
		else // 말랑식
		{
			// For example, with duration 10 and charge time 5 the rate is 2 per second, so a value
			// of 4 after 1.5 seconds becomes 7 and the slider shows 0.7.
			var totalChargeSpeed = m_abilityDurationTime / m_abilityChargeTime;
			targetValue += elapsedTime * totalChargeSpeed;
		}

		var currentValue = Slider.value;

		// 새로운 값은 목표값을 최대 시간으로 잠시 나눴다.
		float newValue = Mathf.Clamp01(targetValue / m_abilityDurationTime);

		// 두 값의 차이는 가시화한다.
		float diffValue = Mathf.Abs(newValue - currentValue);

		// 특정 값 이하거나 강제로 동기화해야 할 경우에는 땡겨서 수치에 대입한다.
		if (diffValue < 0.01f || m_syncForce || m_abilityUseCoolTime == true)
		{
			Slider.value = newValue;
			m_syncForce = false;
		}
		else
		{
			// The smoothing time grows with the gap: a gap of 0.2 gives 0.6 seconds.
			Slider.value = Mathf.SmoothDamp(currentValue, newValue, ref m_smoothVelocity, diffValue * 3.0f);
		}

		// This fires only on the frame where the slider crosses from below full to full.
		if (HUD != null && currentValue < 1.0f && Slider.value >= 1.0f)
			HUD.OnFillMoveSkill();

		if (FullEffect != null)
			FullEffect.SetActive(Slider.value == 1.0f && m_canUse);

		if(m_canUse == false)
		{
			FillSprite.color = CantColor;
		}
		else if (m_abilityWarningTime > 0 && !m_isCurrentUse && targetValue <= m_abilityWarningTime)
		{
			FillSprite.color = WarningColor;
		}
		else
		{
			FillSprite.color = m_baseColor;
		}

		// While cooldown charging is under way, CoolSprite replaces FillSprite, and the old widget
		// is hidden.
		var foregroundWidget = m_abilityUseCoolTime && !m_isCurrentUse && Slider.value < 1.0f ? CoolSprite : FillSprite;
		if (Slider.foregroundWidget != foregroundWidget)
		{
			if (Slider.foregroundWidget != null)
				Slider.foregroundWidget.gameObject.SetActive(false);

			Slider.foregroundWidget = foregroundWidget;

			if (Slider.foregroundWidget != null)
				Slider.foregroundWidget.gameObject.SetActive(true);
		}

		// Once the drain reaches zero, the gauge switches to charging from zero, and the snapshot
		// time moves forward by the full duration.
		if (m_autoRewind && m_isCurrentUse && MathExtension.Approximately(newValue, 0))
		{
			m_isCurrentUse = false;
			m_serverValue = 0;
			m_serverTime += (long)(m_abilityDurationTime * 1000);
			m_syncForce = false;
			m_autoRewind = false;
		}
	}
}
