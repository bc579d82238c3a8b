/*
 * Keeps the player portraits shown at match entry, one per unit entity id, with allies on the left
 * grid and enemies on the right. AddedPlayer creates the portraits. The other methods pass ping,
 * HP, warning, death, revive and cooldown updates to the portrait for an entity id and ignore ids
 * that have none.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntryUserState : MonoBehaviour
{
	private Dictionary<int, PlayerPortrait> portraitsDic = new Dictionary<int, PlayerPortrait>();

	public PlayerPortrait alliancePrefab;

	public PlayerPortrait enemyPrefab;

	public UIGrid leftRoot;

	public UIGrid rightRoot;

	public void Update_Ping(long uid, double seconds)
	{
		// Portraits are keyed by entity id, not user id, so this scans them all and updates only
		// the first one whose PlayerUSN matches.
		foreach (KeyValuePair<int, PlayerPortrait> item in portraitsDic)
		{
			PlayerPortrait value = item.Value;
			if (!(value == null) && value.PlayerUSN == uid)
			{
				value.Update_Ping(seconds);
				break;
			}
		}
	}

	public void AddedPlayer(Unit unit)
	{
		PlayerData playerData = unit.playerData;
		// Units without player data, and entity ids already present, are skipped, so repeated
		// calls never add a second portrait.
		if (playerData == null || portraitsDic.ContainsKey(unit.EntityID))
		{
			return;
		}
		PlayerPortrait playerPortrait;
		if (playerData.team == UnitManager.MyTeam)
		{
			playerPortrait = ResourceManager.Instantiate(alliancePrefab);
			playerPortrait.transform.parent = leftRoot.transform;
		}
		else
		{
			playerPortrait = ResourceManager.Instantiate(enemyPrefab);
			playerPortrait.transform.parent = rightRoot.transform;
		}
		playerPortrait.transform.SetLocalScale(1f, 1f, 1f);
		playerPortrait.Init(unit);
		portraitsDic.Add(unit.EntityID, playerPortrait);
		// Both grids are flagged for relayout because the new portrait may be in either one.
		leftRoot.repositionNow = true;
		rightRoot.repositionNow = true;
	}

	public void SetPortraitsHP(int entityId, float _percent)
	{
		if (portraitsDic.ContainsKey(entityId))
		{
			portraitsDic[entityId].HpValue = _percent;
		}
	}

	public void SetPortraitsWarning(int entityId, bool isWarn)
	{
		if (portraitsDic.ContainsKey(entityId))
		{
			portraitsDic[entityId].SetWarnning(isWarn);
		}
	}

	public void SetPortraitsDeath(int entityId)
	{
		if (portraitsDic.ContainsKey(entityId))
		{
			portraitsDic[entityId].HeroDeath();
		}
	}

	public void SetPortraitsRevive(int entityId)
	{
		if (portraitsDic.ContainsKey(entityId))
		{
			portraitsDic[entityId].HeroRevive();
		}
	}

	public void SetPortraitsCoolTime(int entityId, float _remainTime)
	{
		if (portraitsDic.ContainsKey(entityId))
		{
			portraitsDic[entityId].DoStartCoolTimeCountDown(_remainTime);
		}
	}
}
