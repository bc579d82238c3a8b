/*
 * Provides AT-mode behaviour for RuneGame. It tags itself Off_Rune_AT and shows one HP bar chosen
 * by the local player's team. HP values go to whichever bar is visible, and timed red alerts are
 * posted from the game's AT_alarm list. On game over it hides the bars, kills the alert coroutine
 * and disables the back button.
 */
using System;
using System.Collections;
using TordeVia;
using UnityEngine;

public class RuneGame_AT : RuneBase
{
	[Serializable]
	public class Alarm
	{
		public float delayTime;

		public string stringKey;
	}

	public SWCoroutine actionGuideCoroutine;

	public override void Initialize(RuneGame _game)
	{
		base.Initialize(_game);
		battleEnum = BattleEnum.Off_Rune_AT;
	}

	public override void UpdateUI()
	{
		base.UpdateUI();
		OnATModeHp();
	}

	/// <summary>
	/// A Dark local team shows my_AT_Hp and any other team shows enemy_AT_Hp. Nothing changes when
	/// the local player's data is missing.
	/// </summary>
	protected void OnATModeHp()
	{
		PlayerData playerData = UnitManager.GetPlayerData(MainSystem.usn);
		if (playerData == null)
		{
			return;
		}
		if (playerData.team == TeamType.Dark)
		{
			game.my_AT_Hp.Initialize();
			game.my_AT_Hp.Visible = true;
			game.enemy_AT_Hp.Visible = false;
		}
		else
		{
			game.enemy_AT_Hp.Initialize();
			game.enemy_AT_Hp.Visible = true;
			game.my_AT_Hp.Visible = false;
		}
	}

	public void OffATModeHp()
	{
		game.enemy_AT_Hp.Visible = false;
		game.my_AT_Hp.Visible = false;
	}

	/// <summary>
	/// my_AT_Hp takes the value when visible, otherwise enemy_AT_Hp does. With neither visible the
	/// value is dropped.
	/// </summary>
	public void ATModeHpValue(float value)
	{
		if (game.my_AT_Hp.Visible)
		{
			game.my_AT_Hp.Value = value;
		}
		else if (game.enemy_AT_Hp.Visible)
		{
			game.enemy_AT_Hp.Value = value;
		}
	}

	public IEnumerator ATActionGuideCoroutine()
	{
		if (game.AT_alarm != null)
		{
			for (int i = 0; i < game.AT_alarm.Length; i++)
			{
				yield return MainSystem.WaitSystemCoroutine(game.AT_alarm[i].delayTime);
				// Each alarm's string is used as a format string and receives the name of card
				// ATAT_Id / 100.
				string message = string.Format(StringTable.Get(game.AT_alarm[i].stringKey), StringTable.GetCardName(MainSystem.level.stageConfig.ATAT_Id / 100));
				game.ingameInfo.alert.AddMessage(message, Color.red, 1, NoticePosition.Middle, null);
			}
		}
	}

	public override void GameOverDetail()
	{
		OffATModeHp();
		FollowCamera.Active.OnEndGame();
		MainSystem.KillSystemCoroutine(actionGuideCoroutine);
		game.ingameInfo.alert.DisableAllEtcObj(NoticePosition.Middle);
		BackButtonScope.Use = false;
	}
}
