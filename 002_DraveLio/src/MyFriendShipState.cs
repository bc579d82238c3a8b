/*
 * Shows a clan battle's mode title and status text, plus either a participant count while joining
 * or a countdown once counting down starts.
 */
using UnityEngine;

public class MyFriendShipState : MonoBehaviour
{
	public int MaximumCountDownSec = 5;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel state;

	[SerializeField]
	private UILabel entryCount;

	[SerializeField]
	private UILabel countdown;

	private ClanUI.ClanBattleInfo battle;

	public void UpdateUI(ClanUI.ClanBattleInfo info)
	{
		battle = info;
		int num = 0;
		countdown.gameObject.SetActive(false);
		entryCount.gameObject.SetActive(false);
		// num is the full participant count for the mode: 2 for friendly 1v1, 4 for friendly 2v2,
		// and 2 for the arcade and other-clan 2v2 modes. Other modes leave the title unchanged and
		// num at 0.
		switch (battle.mode)
		{
		case BattleEnum.Clan_Friendly_1vs1:
			title.text = StringTable.Get("CLAN_MENU_BATTLE_CLAN_1V1");
			state.text = StringTable.Get("CLAN_CHAT_BATTLE_FRIENDLY_GUIDE");
			num = 2;
			break;
		case BattleEnum.Clan_Friendly_2vs2:
			title.text = StringTable.Get("CLAN_MENU_BATTLE_CLAN_2V2");
			state.text = StringTable.Get("CLAN_CHAT_BATTLE_FRIENDLY_GUIDE");
			num = 4;
			break;
		case BattleEnum.Arcade_2vs2:
		case BattleEnum.Clan_Other_2vs2:
			state.text = StringTable.Get("CLAN_CHAT_BATTLE_NORMAL_GUIDE");
			title.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_NORMAL");
			num = 2;
			break;
		}
		if (battle.status == eBattleStatus.JoinWaiting)
		{
			entryCount.gameObject.SetActive(true);
			entryCount.text = string.Format("( {0} / {1} )", battle.participants.Count, num);
		}
		else
		{
			state.text = StringTable.Get("CLAN_CHAT_BATTLE_FRIENDLY_GAMESTART");
		}
	}

	public void Update()
	{
		if (battle != null && battle.status == eBattleStatus.CountDown)
		{
			if (!countdown.gameObject.activeSelf)
			{
				countdown.gameObject.gameObject.SetActive(true);
			}
			entryCount.gameObject.SetActive(false);
			// The elapsed value is clamped to MaximumCountDownSec, so the label bottoms out at
			// zero; for example, a max of 5 with 2 elapsed shows 00:03. Nothing happens until
			// UpdateUI has set a battle.
			long num = TimerManager.currServerTime - battle.startCountDownTime;
			if ((long)MaximumCountDownSec <= num)
			{
				num = MaximumCountDownSec;
			}
			countdown.text = "00:0" + (MaximumCountDownSec - num);
		}
	}

	public void OnClickCancelFriendshipGame()
	{
		MainSystem.clanClient.SendCancelBattle();
	}
}
