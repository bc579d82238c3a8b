/*
 * Shows revive countdown cards for dead leaders, with two slots per side. AddLeaderReviveQueue
 * marks a unit as own (0), ally (1) or enemy (2) and starts a coroutine that waits for its death,
 * then fills the first free slot or the second one. Update swaps the slots so a visible card
 * always holds the first position. Clear and OnDestroy stop the pending coroutines; Clear also
 * hides the cards.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class IngameLeaderReviveAlarm : MonoBehaviour
{
	[SerializeField]
	private Transform friendlyRoot;

	[SerializeField]
	private Transform enemyRoot;

	[SerializeField]
	private Vector3 friendlyATModePos;

	[SerializeField]
	private Vector3 enemyATModePos;

	[SerializeField]
	private List<IngameLeaderReviveItem> FriendlyLeaders;

	[SerializeField]
	private List<IngameLeaderReviveItem> EnemyLeaders;

	/// <summary>
	/// Current display order of the slots; Update swaps entries in place.
	/// </summary>
	private List<IngameLeaderReviveItem> FriendlyLeaderSlotOrder;

	private List<IngameLeaderReviveItem> EnemyLeaderSlotOrder;

	private bool initDatas;

	private List<SWCoroutine> createCoroutineList = new List<SWCoroutine>();

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		if (!initDatas)
		{
			FriendlyLeaderSlotOrder = new List<IngameLeaderReviveItem>();
			FriendlyLeaderSlotOrder = FriendlyLeaders;
			EnemyLeaderSlotOrder = new List<IngameLeaderReviveItem>();
			EnemyLeaderSlotOrder = EnemyLeaders;
			if (MainSystem.level.mode == BattleEnum.Off_Rune_AT)
			{
				friendlyRoot.SetLocalPosition(friendlyATModePos.x, friendlyATModePos.y);
				enemyRoot.SetLocalPosition(enemyATModePos.x, enemyATModePos.y);
			}
			initDatas = true;
		}
	}

	public void Clear()
	{
		if (FriendlyLeaders != null)
		{
			for (int i = 0; i < FriendlyLeaders.Count; i++)
			{
				IngameLeaderReviveItem ingameLeaderReviveItem = FriendlyLeaders[i];
				ingameLeaderReviveItem.StopCountDown();
				ingameLeaderReviveItem.gameObject.SetActive(value: false);
			}
		}
		if (EnemyLeaders != null)
		{
			for (int j = 0; j < EnemyLeaders.Count; j++)
			{
				IngameLeaderReviveItem ingameLeaderReviveItem2 = EnemyLeaders[j];
				ingameLeaderReviveItem2.StopCountDown();
				ingameLeaderReviveItem2.gameObject.SetActive(value: false);
			}
		}
		if (createCoroutineList != null)
		{
			for (int k = 0; k < createCoroutineList.Count; k++)
			{
				SWCoroutineManager.StopSWCoroutine(this, createCoroutineList[k]);
			}
			createCoroutineList.Clear();
		}
	}

	protected IEnumerator AddLeaderReviveQueue(Unit unit, int FriendOrFoe, bool immediate)
	{
		_ = Time.realtimeSinceStartup;
		// Unless immediate, waits until both death flags are true.
		while (!immediate && (!unit.IsDeath || !unit.isDead))
		{
			yield return null;
		}
		// Revives less than 1 second away get no card.
		if (!(unit.reviveEndRealTime - Time.realtimeSinceStartup < 1f))
		{
			Init();
			// Own and ally units share the friendly slots.
			List<IngameLeaderReviveItem> list = ((FriendOrFoe < 2) ? FriendlyLeaderSlotOrder : EnemyLeaderSlotOrder);
			if (list == null)
			{
				yield break;
			}
			IngameLeaderReviveItem ingameLeaderReviveItem = list[0];
			// If the first slot already shows this unit, the call is dropped; otherwise the second
			// slot is used and overwritten.
			if (list[0].gameObject.activeSelf)
			{
				if (list[0].EntityId == unit.EntityID)
				{
					yield break;
				}
				ingameLeaderReviveItem = list[1];
			}
			ingameLeaderReviveItem.SetAlarm(unit, unit.property.CardId, FriendOrFoe);
		}
	}

	public void AddLeaderReviveQueue(Unit unit, bool immediate = false)
	{
		if (unit == null)
		{
			return;
		}
		// The player's own unit stays 0, another teammate gets 1 and an enemy gets 2.
		int num = 0;
		if (UnitManager.MyTeam == unit.team)
		{
			if (UnitManager.playerEntityID != unit.EntityID)
			{
				num = 1;
			}
		}
		else
		{
			num = 2;
		}
		createCoroutineList.Add(SWCoroutineManager.StartSWCoroutine(this, AddLeaderReviveQueue(unit, num, immediate)));
	}

	public void Update()
	{
		// When slot 0 is hidden and slot 1 is visible, swap their positions and list order so the
		// visible card takes the first place.
		if (FriendlyLeaderSlotOrder.Count >= 2 && !FriendlyLeaderSlotOrder[0].gameObject.activeSelf && FriendlyLeaderSlotOrder[1].gameObject.activeSelf)
		{
			Vector3 localPosition = FriendlyLeaderSlotOrder[0].transform.localPosition;
			FriendlyLeaderSlotOrder[0].transform.localPosition = FriendlyLeaderSlotOrder[1].transform.localPosition;
			FriendlyLeaderSlotOrder[1].transform.localPosition = localPosition;
			IngameLeaderReviveItem value = FriendlyLeaderSlotOrder[0];
			FriendlyLeaderSlotOrder[0] = FriendlyLeaderSlotOrder[1];
			FriendlyLeaderSlotOrder[1] = value;
		}
		if (EnemyLeaderSlotOrder.Count >= 2 && !EnemyLeaderSlotOrder[0].gameObject.activeSelf && EnemyLeaderSlotOrder[1].gameObject.activeSelf)
		{
			Vector3 localPosition2 = EnemyLeaderSlotOrder[0].transform.localPosition;
			EnemyLeaderSlotOrder[0].transform.localPosition = EnemyLeaderSlotOrder[1].transform.localPosition;
			EnemyLeaderSlotOrder[1].transform.localPosition = localPosition2;
			IngameLeaderReviveItem value2 = EnemyLeaderSlotOrder[0];
			EnemyLeaderSlotOrder[0] = EnemyLeaderSlotOrder[1];
			EnemyLeaderSlotOrder[1] = value2;
		}
	}

	private void OnDestroy()
	{
		if (createCoroutineList != null)
		{
			for (int i = 0; i < createCoroutineList.Count; i++)
			{
				SWCoroutineManager.StopSWCoroutine(this, createCoroutineList[i]);
			}
			createCoroutineList.Clear();
		}
	}
}
