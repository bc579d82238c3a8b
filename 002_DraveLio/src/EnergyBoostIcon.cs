/*
 * Shows the energy-boost multiplier badge and its tooltip during a match. Start hides the badge
 * outside regular, replay, training and rune games. UpdateUI picks the multiplier from the
 * effective battle mode and from whether the remaining time lies inside the boost window.
 * SetBoostValue writes the label and tooltip text and makes the icon visible.
 */
using TordeVia;
using UnityEngine;

public class EnergyBoostIcon : EffectIcon
{
	[SerializeField]
	private UILabel boostLabel;

	[SerializeField]
	private GameObject toolTip;

	[SerializeField]
	private UILabel toolTipLabel;

	[SerializeField]
	private TweenAlpha tooltipTweenAlpha;

	private int boostValue = 1;

	private void Awake()
	{
		toolTip.SetActive(value: false);
	}

	private void Start()
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		// A missing SingleModeGame also hides the icon, because every is test fails on null.
		if (!(singleModeGame is Game) && !(singleModeGame is Replay) && !(singleModeGame is Training) && !(singleModeGame is RuneGame))
		{
			SetActive(_active: false);
		}
	}

	private void OnDestroy()
	{
		if (pressEnumerator != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, pressEnumerator);
			pressEnumerator = null;
		}
	}

	public void UpdateUI()
	{
		// flag is set when the remaining time is below the stage's GameBoostTime. Replays read
		// their own remaining time, tutorials never qualify, and a remaining time of zero or less
		// does not count.
		bool flag = false;
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame != null)
		{
			if (singleModeGame is Replay)
			{
				if (singleModeGame.ingameInfo.GetRemainTime_forReplay() < MainSystem.level.stageConfig.GameTime.GameBoostTime)
				{
					flag = true;
				}
			}
			else if (!(singleModeGame is TutorialGame))
			{
				long num = singleModeGame.ingameInfo.CalcRemainTime();
				if (num > 0 && num < MainSystem.level.stageConfig.GameTime.GameBoostTime)
				{
					flag = true;
				}
			}
		}
		// Replays use the recorded mode, and observers use the watched game's mode.
		BattleEnum battleEnum = MainSystem.level.mode;
		if (battleEnum == BattleEnum.Replay)
		{
			battleEnum = ReplaySystem.BattleEnum;
		}
		if (MainSystem.IsObserver)
		{
			battleEnum = (BattleEnum)MainSystem.observerInfo.targetGameInfo.mode;
		}
		switch (battleEnum)
		{
		case BattleEnum.Arcade_EnergyBoost:
			if (flag)
			{
				SetBoostValue(4);
			}
			else
			{
				SetBoostValue(2);
			}
			break;
		case BattleEnum.Arcade_TotalWar:
			if (singleModeGame != null && singleModeGame.ingameInfo.TimeMode == 1)
			{
				SetBoostValue(2);
				SetActive(_active: true);
			}
			else
			{
				SetActive(_active: false);
			}
			break;
		default:
			if (flag)
			{
				SetBoostValue(2);
				break;
			}
			// SetBoostValue reactivates the icon, so the hide has to come after it.
			SetBoostValue(1);
			SetActive(_active: false);
			break;
		}
	}

	public void SetBoostValue(int _boostValue)
	{
		boostValue = _boostValue;
		boostLabel.text = $"{boostValue}x";
		toolTipLabel.text = string.Format(StringTable.Get("ARCADE_SKILL_DESC_1"), boostValue);
		SetActive(_active: true);
	}

	private void OnDrag(Vector2 _delta)
	{
		toolTip.SetActive(value: false);
	}

	protected override void ShowToolTip()
	{
		toolTip.SetActive(value: true);
		tooltipTweenAlpha.from = 0f;
		tooltipTweenAlpha.to = 1f;
		tooltipTweenAlpha.ResetToBeginning();
		tooltipTweenAlpha.enabled = true;
		tooltipTweenAlpha.SetOnFinished(delegate
		{
		});
	}

	protected override void HideToolTip()
	{
		toolTip.SetActive(value: false);
	}
}
