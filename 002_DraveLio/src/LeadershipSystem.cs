/*
 * Drives the visual states of a leader ability icon: a dark overlay (blackObj), two duration
 * glows, a one-shot instant flash, infinite and time-limited buff indicators, a segmented
 * accumulation ring and a cooldown countdown label. Callers choose a state through the SetEffect_
 * methods. The timed states run as SWCoroutines whose handles sit in four fields, so a new call
 * can stop or skip a running one, and OnDestroy stops them all. Several routines finish by calling
 * StartCoolTimeProc, so a buff or flash flows straight into a countdown. Almost every method
 * writes blackObj, so the order of calls decides whether the icon ends dark.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class LeadershipSystem : EffectIcon
{
	[SerializeField]
	protected UISprite leadershipImage;

	[SerializeField]
	private GameObject blackObj;

	[SerializeField]
	private GameObject effectDuration;

	[SerializeField]
	private GameObject effectDuration2;

	[SerializeField]
	private GameObject effectInstant;

	/// <summary>
	/// Seconds left in the instant flash; UpdateAbility_Instant sets it to 1 and counts it down
	/// each frame.
	/// </summary>
	private float effectInstantRemainTime;

	[SerializeField]
	private GameObject effectInfiniteBuff;

	[SerializeField]
	private UISprite effectLimitTImeBuff;

	[SerializeField]
	private GameObject effectLimitTImeBuff2;

	/// <summary>
	/// Length of the current time-limited buff; with effectBuffStartTime (Time.time at the last
	/// SetEffect_*LimitTimeBuff call) it sets the buff fill, and a later call overwrites both so
	/// the running routine picks up the new span.
	/// </summary>
	private float effectBuffRemainTime;

	private float effectBuffStartTime;

	[SerializeField]
	protected InGameTooltip tooltip;

	[SerializeField]
	private UILabel coolTimeLabel;

	[SerializeField]
	private UISprite effectAccumulateFill;

	[SerializeField]
	private UITweener effectAccumulateFillTween;

	[SerializeField]
	private GameObject effectAccumulateSegment;

	[SerializeField]
	private GameObject effectAccumulateEffect;

	[SerializeField]
	private GameObject effectAccumulateEffect2;

	[SerializeField]
	private GameObject effectAccumulateEffect3;

	/// <summary>
	/// Handles of the running routines; each is null when idle, and the methods check them to stop
	/// or avoid starting a duplicate.
	/// </summary>
	private SWCoroutine procAbilityBuff;

	private SWCoroutine procAbilityInstant;

	private SWCoroutine procCoolTime;

	private SWCoroutine procCompleteCoolTime;

	/// <summary>
	/// Pool of segment sprites for the accumulation ring; it only grows, and entries beyond the
	/// current maximum are hidden.
	/// </summary>
	private List<UISprite> segmentObject = new List<UISprite>();

	/// <summary>
	/// Maximum used for the last segment layout, so segments are repositioned only when the maximum
	/// changes.
	/// </summary>
	private int lastSegmentCount;

	/// <summary>
	/// Snapshot taken when an instant flash starts and restored after it when no cooldown follows.
	/// </summary>
	private bool beforeActiveEffectDuration;

	private bool beforeActiveEffectDuration2;

	private bool beforeActiveBlackObj;

	private void Awake()
	{
		tooltip.SetActive(false);
	}

	/// <summary>
	/// Stops each routine this component holds a handle to, including the base class's
	/// pressEnumerator, and clears the handles.
	/// </summary>
	private void OnDestroy()
	{
		if (pressEnumerator != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, pressEnumerator);
			pressEnumerator = null;
		}
		if (procAbilityBuff != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAbilityBuff);
			procAbilityBuff = null;
		}
		if (procAbilityInstant != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAbilityInstant);
			procAbilityInstant = null;
		}
		if (procCoolTime != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procCoolTime);
			procCoolTime = null;
		}
		if (procCompleteCoolTime != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procCompleteCoolTime);
			procCompleteCoolTime = null;
		}
	}

	/// <summary>
	/// Hides all effect layers and the countdown label; the accumulation parts are null-checked,
	/// the rest are expected to be assigned.
	/// </summary>
	public void InitializeUI()
	{
		effectDuration.SetActive(false);
		effectDuration2.SetActive(false);
		effectInstant.SetActive(false);
		effectInfiniteBuff.SetActive(false);
		effectLimitTImeBuff2.SetActive(false);
		effectLimitTImeBuff.gameObject.SetActive(false);
		if (effectAccumulateFill != null)
		{
			effectAccumulateFill.transform.parent.gameObject.SetActive(false);
		}
		if (effectAccumulateEffect != null)
		{
			effectAccumulateEffect.SetActive(false);
		}
		if (effectAccumulateEffect2 != null)
		{
			effectAccumulateEffect2.SetActive(false);
		}
		if (effectAccumulateEffect3 != null)
		{
			effectAccumulateEffect3.SetActive(false);
		}
		coolTimeLabel.enabled = false;
	}

	/// <summary>
	/// Skips UI setup when the mode has no leader; the sprite key is CardId * 100 + leadershipCode,
	/// e.g. card 12 gives 1200 + leadershipCode. In custom-action modes visibility is left
	/// unchanged.
	/// </summary>
	public void Initialize(Unit unit)
	{
		if (!MainSystem.level.mode.IsNoLeader())
		{
			InitializeUI();
			if (unit != null)
			{
				leadershipImage.spriteName = StringTable.GetSkillInfoSprite(unit.property.CardId * 100 + CardDef.leadershipCode);
			}
		}
		if (!MainSystem.level.mode.IsCustomAction())
		{
			SetActive(!MainSystem.level.mode.IsNoLeader());
		}
	}

	protected override void HideToolTip()
	{
		tooltip.Hide();
	}

	private void OnDrag(Vector2 _delta)
	{
		if (tooltip.IsShow)
		{
			tooltip.Hide();
		}
	}

	/// <summary>
	/// Prefers the player unit's card and level, with its own usn or else the focused usn;
	/// otherwise falls back to the focused user's first deck entry.
	/// </summary>
	protected override void ShowToolTip()
	{
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		if (playerUnit != null && playerUnit.property != null)
		{
			long num = playerUnit.playerData?.usn ?? MainSystem.FocusUsn;
			tooltip.ShowAbilityInfo(playerUnit.property.CardId, playerUnit.property.Level, num);
			return;
		}
		long focusUsn = MainSystem.FocusUsn;
		if (!MainSystem.GetMatchUserData(focusUsn, out MatchUserData? value) || value.Value.decks == null || value.Value.decks.Length == 0)
		{
			return;
		}
		// The deck entry packs card id and level as id * 100 + level, so 1203 shows card 12 at
		// level 3.
		int num2 = value.Value.decks[0];
		tooltip.ShowAbilityInfo(num2 / 100, num2 % 100, focusUsn);
	}

	/// <summary>
	/// Does nothing unless both the fill sprite and the segment prefab are assigned; the overlay is
	/// dark only while nothing has accumulated.
	/// </summary>
	public void SetEffect_Accumulate(int accumulateCount, int maxAccumulateCount)
	{
		if (!(effectAccumulateFill == null) && !(effectAccumulateSegment == null))
		{
			blackObj.SetActive(accumulateCount <= 0);
			effectAccumulateFill.transform.parent.gameObject.SetActive(true);
			effectLimitTImeBuff.gameObject.SetActive(false);
			// Grows the pool to the largest maximum seen; new segments start hidden and are
			// parented under the ring.
			while (segmentObject.Count < maxAccumulateCount)
			{
				GameObject obj = ResourceManager.Instantiate(effectAccumulateSegment);
				UISprite componentInChildren = obj.GetComponentInChildren<UISprite>();
				segmentObject.Add(componentInChildren);
				obj.SetParent(effectAccumulateFill.transform.parent.gameObject);
				obj.SetActive(value: false);
			}
			if (lastSegmentCount != maxAccumulateCount)
			{
				int i = 0;
				for (int count = segmentObject.Count; i < count; i++)
				{
					segmentObject[i].gameObject.SetActive(i < maxAccumulateCount);
					if (i < maxAccumulateCount)
					{
						// Segments fan out clockwise from the fill's centre in equal steps: with a
						// maximum of 4 they sit at 0, -90, -180 and -270 degrees about the z axis.
						segmentObject[i].transform.SetPositionAndRotation(effectAccumulateFill.transform.position, Quaternion.AngleAxis(360f / (float)maxAccumulateCount * (float)i * -1f, Vector3.forward));
					}
				}
				lastSegmentCount = maxAccumulateCount;
			}
			float fillAmount = effectAccumulateFill.fillAmount;
			// Clamped ratio, e.g. 3 of 4 gives 0.75 and 5 of 4 gives 1.
			effectAccumulateFill.fillAmount = Mathf.Clamp01((float)accumulateCount / (float)maxAccumulateCount);
			// The tween replays only when the fill changed, so repeated calls with the same count
			// don't restart it.
			if (fillAmount != effectAccumulateFill.fillAmount && effectAccumulateFillTween != null)
			{
				effectAccumulateFillTween.enabled = true;
				effectAccumulateFillTween.ResetToBeginning();
				effectAccumulateFillTween.PlayForward();
			}
			// The ring activated above is hidden again once the count reaches the maximum; at
			// exactly the maximum the first two effects show instead, and above it neither shows.
			bool flag = accumulateCount < maxAccumulateCount;
			if (effectAccumulateFill.transform.parent.gameObject.activeSelf != flag)
			{
				effectAccumulateFill.transform.parent.gameObject.SetActive(flag);
			}
			if (effectAccumulateEffect != null)
			{
				bool flag2 = accumulateCount == maxAccumulateCount;
				if (effectAccumulateEffect.activeSelf != flag2)
				{
					effectAccumulateEffect.SetActive(flag2);
				}
			}
			if (effectAccumulateEffect2 != null)
			{
				bool flag3 = accumulateCount == maxAccumulateCount;
				if (effectAccumulateEffect2.activeSelf != flag3)
				{
					effectAccumulateEffect2.SetActive(flag3);
				}
			}
			if (effectAccumulateEffect3 != null)
			{
				// The third effect shows from a count of 1 upward, whatever the maximum.
				bool flag4 = accumulateCount >= 1;
				if (effectAccumulateEffect3.activeSelf != flag4)
				{
					effectAccumulateEffect3.SetActive(flag4);
				}
			}
		}
	}

	/// <summary>
	/// Turns both duration glows on or off, with the dark overlay as their inverse.
	/// </summary>
	public void SetEffect_Duration(bool active)
	{
		effectDuration.SetActive(active);
		effectDuration2.SetActive(active);
		blackObj.SetActive(!active);
	}

	/// <summary>
	/// The pre-flash state is captured only when no flash is running, so a repeat call mid-flash
	/// keeps the original state rather than the flash's own; toggling effectInstant off then on
	/// restarts it even when already active.
	/// </summary>
	public void SetEffect_Instant(float coolTime = 0f)
	{
		if (procAbilityInstant == null)
		{
			beforeActiveEffectDuration = effectDuration.activeSelf;
			beforeActiveEffectDuration2 = effectDuration2.activeSelf;
			beforeActiveBlackObj = blackObj.activeSelf;
		}
		if ((bool)effectInstant)
		{
			effectInstant.SetActive(value: false);
			effectInstant.SetActive(value: true);
		}
		if (procAbilityInstant != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, procAbilityInstant);
		}
		procAbilityInstant = SWCoroutineManager.StartSWCoroutine(this, UpdateAbility_Instant(coolTime));
	}

	/// <summary>
	/// Lights the icon for at least one frame and about one second of RealTime.deltaTime, then
	/// restores the snapshot when there is no cooldown, or leaves the overlay dark and starts the
	/// countdown; the handle is cleared first so a new call takes a fresh snapshot.
	/// </summary>
	private IEnumerator UpdateAbility_Instant(float coolTime)
	{
		blackObj.SetActive(value: false);
		effectInstantRemainTime = 1f;
		do
		{
			effectInstantRemainTime -= RealTime.deltaTime;
			yield return null;
		}
		while (effectInstantRemainTime > 0f);
		blackObj.SetActive(value: true);
		procAbilityInstant = null;
		if (coolTime <= 0f)
		{
			effectDuration.SetActive(beforeActiveEffectDuration);
			effectDuration2.SetActive(beforeActiveEffectDuration2);
			blackObj.SetActive(beforeActiveBlackObj);
		}
		else
		{
			StartCoolTimeProc(coolTime);
		}
	}

	/// <summary>
	/// Turning the buff off darkens the icon and starts a countdown when coolTime is above zero.
	/// </summary>
	public void SetEffect_InfiniteBuff(bool active, float coolTime)
	{
		effectInfiniteBuff.SetActive(active);
		blackObj.SetActive(!active);
		if (!active)
		{
			StartCoolTimeProc(coolTime);
		}
	}

	/// <summary>
	/// Like SetEffect_InfiniteBuff, but shows the instant flash and the duration glows instead of
	/// effectInfiniteBuff.
	/// </summary>
	public void SetEffect_InfiniteBuffWithInstant(bool active, float coolTime)
	{
		if ((bool)effectInstant)
		{
			effectInstant.SetActive(value: false);
			effectInstant.SetActive(value: true);
		}
		SetEffect_Duration(active);
		if (!active)
		{
			StartCoolTimeProc(coolTime);
		}
	}

	/// <summary>
	/// A non-positive remainTime is ignored; while a buff runs, another call only restarts the span
	/// from now with the new length, and the routine keeps the coolTime it was started with.
	/// </summary>
	public void SetEffect_LimitTimeBuff(float remainTime, float coolTime)
	{
		if (!(remainTime <= 0f))
		{
			effectBuffStartTime = Time.time;
			effectBuffRemainTime = remainTime;
			if (procAbilityBuff == null)
			{
				procAbilityBuff = SWCoroutineManager.StartSWCoroutine(this, UpdateAbility_LimitTimeBuff(coolTime));
			}
		}
	}

	/// <summary>
	/// Same as SetEffect_LimitTimeBuff, except the routine ends with the duration glows on and the
	/// overlay off.
	/// </summary>
	public void SetEffect_DurationLimitTimeBuff(float remainTime, float coolTime)
	{
		if (!(remainTime <= 0f))
		{
			effectBuffStartTime = Time.time;
			effectBuffRemainTime = remainTime;
			if (procAbilityBuff == null)
			{
				procAbilityBuff = SWCoroutineManager.StartSWCoroutine(this, UpdateAbility_LimitTimeBuff(coolTime, duration: true));
			}
		}
	}

	/// <summary>
	/// Zero shows the ready state; a positive value darkens the icon, starts the countdown and
	/// schedules EndCooltimeProc to restore the ready state; a negative value only darkens it.
	/// </summary>
	public void SetEffect_Cooltime(float cooltime)
	{
		effectDuration.SetActive(cooltime == 0f);
		effectDuration2.SetActive(cooltime == 0f);
		blackObj.SetActive(cooltime != 0f);
		if (cooltime > 0f)
		{
			StartCoolTimeProc(cooltime);
			if (procCompleteCoolTime != null)
			{
				SWCoroutineManager.StopSWCoroutine(this, procCompleteCoolTime);
				procCompleteCoolTime = null;
			}
			procCompleteCoolTime = SWCoroutineManager.StartSWCoroutine(this, EndCooltimeProc(cooltime));
		}
	}

	/// <summary>
	/// Swaps the accumulation ring for the buff timer, then drains the fill each frame by
	/// Time.time: with a 10 s span, 4 s in gives 0.6. The loop runs at least one frame and ends
	/// once the span has passed.
	/// </summary>
	private IEnumerator UpdateAbility_LimitTimeBuff(float coolTime, bool duration = false)
	{
		effectLimitTImeBuff.gameObject.SetActive(true);
		if (effectAccumulateFill != null)
		{
			effectAccumulateFill.transform.parent.gameObject.SetActive(false);
		}
		if (effectAccumulateEffect != null)
		{
			effectAccumulateEffect.SetActive(false);
		}
		if (effectAccumulateEffect2 != null)
		{
			effectAccumulateEffect2.SetActive(false);
		}
		if (effectAccumulateEffect3 != null)
		{
			effectAccumulateEffect3.SetActive(false);
		}
		effectLimitTImeBuff2.SetActive(true);
		blackObj.SetActive(value: false);
		// Keeps the divisor in the fill formula above zero.
		if (effectBuffRemainTime <= 0f)
		{
			effectBuffRemainTime = 0.01f;
		}
		do
		{
			effectLimitTImeBuff.fillAmount = 1f - (Time.time - effectBuffStartTime) / effectBuffRemainTime;
			yield return null;
		}
		while (!(Time.time > effectBuffStartTime + effectBuffRemainTime));
		// Resets the fill for the next use; the duration variant then overrides the overlay it
		// just turned on.
		effectLimitTImeBuff.fillAmount = 1f;
		effectLimitTImeBuff2.SetActive(false);
		blackObj.SetActive(value: true);
		if (duration)
		{
			effectDuration.SetActive(value: true);
			effectDuration2.SetActive(value: true);
			blackObj.SetActive(value: false);
		}
		// Cleared before the countdown so a new buff call can start a fresh routine.
		procAbilityBuff = null;
		StartCoolTimeProc(coolTime);
	}

	/// <summary>
	/// Ends a running buff early with the same fill, ring and overlay as its natural end, but
	/// starts no countdown and skips the duration variant's glows.
	/// </summary>
	public void Stop_LimitTimeBuff()
	{
		if (procAbilityBuff != null)
		{
			effectLimitTImeBuff.fillAmount = 1f;
			effectLimitTImeBuff2.SetActive(false);
			blackObj.SetActive(value: true);
			SWCoroutineManager.StopSWCoroutine(this, procAbilityBuff);
			procAbilityBuff = null;
		}
	}

	/// <summary>
	/// Non-positive values are ignored; otherwise any running countdown is replaced.
	/// </summary>
	private void StartCoolTimeProc(float _coolTime)
	{
		if (_coolTime > 0f)
		{
			if (procCoolTime != null)
			{
				SWCoroutineManager.StopSWCoroutine(this, procCoolTime);
				procCoolTime = null;
			}
			procCoolTime = SWCoroutineManager.StartSWCoroutine(this, UpdateCoolTimeProc(_coolTime));
		}
	}

	/// <summary>
	/// Shows whole seconds rounded up, so 2.3 reads 3, then 2, then 1, counted with
	/// TimerManager.deltaTime; the label hides once the value drops below zero.
	/// </summary>
	private IEnumerator UpdateCoolTimeProc(float _coolTime)
	{
		coolTimeLabel.enabled = true;
		float coolTime = _coolTime;
		while (coolTime >= 0f)
		{
			coolTimeLabel.text = $"{Mathf.CeilToInt(coolTime)}";
			coolTime -= TimerManager.deltaTime;
			yield return null;
		}
		coolTimeLabel.enabled = false;
	}

	/// <summary>
	/// Waits the full cooldown through SWCoroutineManager, then hides the label and shows the ready
	/// state, separately from the countdown routine.
	/// </summary>
	private IEnumerator EndCooltimeProc(float _coolTime)
	{
		yield return SWCoroutineManager.WaitSWCoroutine(this, _coolTime);
		coolTimeLabel.enabled = false;
		effectDuration.SetActive(value: true);
		effectDuration2.SetActive(value: true);
		blackObj.SetActive(value: false);
	}
}
