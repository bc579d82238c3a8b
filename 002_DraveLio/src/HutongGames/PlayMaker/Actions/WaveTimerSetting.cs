/*
 * PlayMaker action that, on entry, passes whether the current UI mode is Game_PVEMode to
 * SwitchTransition and, when it is, starts that mode's wave timer. Every path finishes the action
 * inside OnEnter.
 */
using UnityEngine;
using Nettention.Proud;

namespace HutongGames.PlayMaker.Actions
{
[ActionCategory("Starwars Spawn Entity")]
[Tooltip("Wave Timer Setting")]
public class WaveTimerSetting : BranchBase
{
	public override void Reset()
	{
		base.Reset();
	}

	public override void OnEnter()
	{
		// Without an FSM the action finishes before SwitchTransition is called.
		if(PLAY_MAKER_FSM == null)
		{
			Finish();
			return;
		}

		Game_PVEMode pveMode = MainSystem.ui.current as Game_PVEMode;		// 현재 게임 모드가 PVEMode인지 확인
		SwitchTransition(pveMode != null);
		if(pveMode == null)
		{
			Finish();
			return;
		}

		pveMode.ingameInfo.StartWavesTimer();

		Finish();
	}

	public override void OnUpdate()
	{
	}

	public override void OnExit()
	{
	}
}
}
