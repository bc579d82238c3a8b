/*
 * Builds the arcade mode list by filling a grid with one Arcade_Battle_Item per mode. InitUI
 * clears the grid and then adds entries in three passes: modes the user has state data for (set up
 * with true), then fixed modes found in the mode data, then placeholder entries for any fixed
 * modes still missing. A working list of four fixed mode types loses each mode as a pass adds it,
 * so the last pass only covers what nothing else listed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 모드 목록
/// </summary>
public class ArcadeModeLobby_ModeList : ArcadeModeLobby_Base
{
	[SerializeField]
	private UIGrid gridBattle;

	[SerializeField]
	private Arcade_Battle_Item itemPrefab;

	private void Start()
	{
		base.Start();
	}

	protected void OnDestroy()
	{

	}

	void OnApplicationPause(bool _isPaused)
	{
	}

	public override void InitUI()
	{
		gridBattle.RemoveAllChild();

		var mode = MainSystem.ui.Get<ArcadeModeLobby>();

		// Starts with the four fixed modes; every mode added below is removed from this list, and
		// whatever is left at the last loop gets a placeholder item.
		List<Arcade.ModeType> empty = new List<Arcade.ModeType>();
		empty.Add(Arcade.ModeType.Fair2vs2);
		empty.Add(Arcade.ModeType.Draft);
		empty.Add(Arcade.ModeType.EnergyBoost);
		empty.Add(Arcade.ModeType.TotalWar);

		Arcade_Battle_Item itemScript = null;

		var stateDatas = MainSystem.user.arcade.stateDatas;
		// Sorts the user's shared state list in place: mode id 202 goes last and the rest go in
		// ascending id order, so ids 205, 202, 201 become 201, 205, 202.
		stateDatas.Sort(delegate(ArcadeData.StateData a, ArcadeData.StateData b) {
			if (a.modeId.Value == 202 && b.modeId.Value == 202)
				return 0;
			else if (a.modeId.Value == 202)
				return 1;
			else if (b.modeId.Value == 202)
				return -1;
			else
				return a.modeId.Value.CompareTo( b.modeId.Value );
		});

		for (int i = 0; i < stateDatas.Count; ++i)
		{
			var m = (Arcade.ModeType)stateDatas[i].modeId.Value;
			itemScript = ResourceManager.Instantiate<Arcade_Battle_Item>( itemPrefab );
			itemScript.SetData(m, true, stateDatas[i].uniqueId);
			gridBattle.AddChild(itemScript.transform);
			itemScript.transform.localScale = Vector3.one;
			itemScript.transform.position = Vector3.zero;
			empty.Remove(m);
		}

		var modeDatas = MainSystem.user.arcade.modeDatas;

		for (int i = 0; i < modeDatas.Count; ++i)
		{
			// Drops expired mode data that has no matching state entry, which changes the user's
			// shared list; i-- keeps the loop on the element that slid into the removed slot.
			if (modeDatas[i].endTime < TimerManager.currServerTime && MainSystem.user.arcade.GetStateDataByUniqueId(modeDatas[i].uniqueId) == null)
			{
				modeDatas.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < modeDatas.Count; ++i)
		{
			var m = (Arcade.ModeType)modeDatas[i].modeId.Value;
			// Only fixed modes not yet listed are added here; any other mode in the mode data is
			// skipped.
			if (empty.Contains(m) == false)
			{
				continue;
			}

			// Prefers the mode data found with true, falls back to false, and skips the mode when
			// neither lookup finds one.
			var modeData = MainSystem.user.arcade.GetModeData(m, true);
			if (modeData == null)
				modeData = MainSystem.user.arcade.GetModeData(m, false);
			if (modeData == null)
				continue;

			itemScript = ResourceManager.Instantiate<Arcade_Battle_Item>( itemPrefab );
			itemScript.SetData(m, false, modeData.uniqueId);
			gridBattle.AddChild(itemScript.transform);
			itemScript.transform.localScale = Vector3.one;
			itemScript.transform.position = Vector3.zero;
			empty.Remove( m );
		}

		for (int i = 0; i < empty.Count; ++i)
		{
			var m = empty[i];

			itemScript = ResourceManager.Instantiate<Arcade_Battle_Item>( itemPrefab );
			gridBattle.AddChild(itemScript.transform);
			// These items carry -1 as unique id because no state or mode data was found for them.
			itemScript.SetData(m, false, -1);
			itemScript.transform.localScale = Vector3.one;
			itemScript.transform.position = Vector3.zero;
		}

		// The grid is laid out once, after all three passes have added their items.
		gridBattle.Reposition();
	}
}
