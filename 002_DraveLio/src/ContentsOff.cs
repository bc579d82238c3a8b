/*
 * Tracks an open or closed state for each MANAGED_CONTENTS value and notifies subscribed callbacks
 * when one changes. The server response is copied field by field through SetContentsState, which
 * stores the raw state in flags and, only when it differs from the stored one, calls every
 * callback for that type with the state read as open or not. GetContentsState reads the stored
 * state, treating unseen types and NONE as open and IN_GAME_TUTORIAL as closed regardless of data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ContentsOff
{
	private delegate void ChangeContentsState(MANAGED_CONTENTS type, bool active);

	private ListMap<int, List<Action<MANAGED_CONTENTS, bool>>> callbacks = new ListMap<int, List<Action<MANAGED_CONTENTS, bool>>>();
	private ListMap<int, int> flags = new ListMap<int, int>();

	public ContentsOff()
	{
		if (callbacks.Count > 0)
		{
			for (int i = 0; i < callbacks.Count; i++)
			{
				callbacks.GetAt(i).Clear();
			}
		}
		callbacks.Clear();
		flags.Clear();
	}

	public void SetContentsState(WWWResponse.IdentifyPID.ContentsOff contents)
	{
		SetContentsState(MANAGED_CONTENTS.IN_GAME_TUTORIAL, contents.IngameTutorial);
		SetContentsState(MANAGED_CONTENTS.OUT_GAME_TUTORIAL, contents.OutgameTutorial);
		SetContentsState(MANAGED_CONTENTS.PVP_RANK_1vs1, contents.Rank1Vs1);
		SetContentsState(MANAGED_CONTENTS.PVP_NORMAL_2vs2, contents.Normal2Vs2);
		SetContentsState(MANAGED_CONTENTS.TRADING, contents.CardTrading);
		if (SetContentsState(MANAGED_CONTENTS.REWARD, contents.Reward))
		{
			GetContentsState(MANAGED_CONTENTS.REWARD);
		}
		SetContentsState(MANAGED_CONTENTS.SHOP, contents.Shop);
		SetContentsState(MANAGED_CONTENTS.GUILD, contents.Clan);
		SetContentsState(MANAGED_CONTENTS.FRIEND, contents.Friend);
		SetContentsState(MANAGED_CONTENTS.BATTLE_LOG, contents.TvArena);
		SetContentsState(MANAGED_CONTENTS.MISSION, contents.Mission);
		SetContentsState(MANAGED_CONTENTS.NOTICE, contents.Inbox);
		SetContentsState(MANAGED_CONTENTS.GUILD_FRIENDSHIP, contents.ClanFriendshipBattle);
	}

	bool GetContentsStateProc(int _active)
	{
		// OPEN reads as open, and so does Undefined; every other value reads as closed.
		bool ret = _active == (int)CONTENTS_STATE.OPEN;
		if (_active == (int)CONTENTS_STATE.Undefined)
		{
			ret = true;
		}
		return ret;
	}

	public bool SetContentsState(MANAGED_CONTENTS type, CONTENTS_STATE active)
	{
		return SetContentsState(type, (int)active);
	}

	bool SetContentsState(MANAGED_CONTENTS type, int active)
	{
		bool ret = true;
		if (type == MANAGED_CONTENTS.NONE)
		{
			return false;
		}

		// A type seen for the first time is stored as 0, and the call returns false even when
		// callbacks fire; for example a first REWARD update with any state other than 0 notifies
		// listeners yet returns false.
		if (!flags.ContainsKey((int)type))
		{
			flags.Add((int)type, 0);
			ret = false;
		}

		// Repeating the stored state does nothing: no callbacks run and false is returned.
		if (flags[(int)type] == active)
		{
			return false;
		}

		flags[(int)type] = active;
		if (callbacks.ContainsKey((int)type))
		{
			for (int i = 0; i < callbacks[(int)type].Count; i++)
			{
				callbacks[(int)type][i](type, GetContentsStateProc(active));
			}
		}

		return ret;
	}

	public bool GetContentsState(MANAGED_CONTENTS type)
	{
		if (type == MANAGED_CONTENTS.NONE)
		{
			return true;
		}
		if (type == MANAGED_CONTENTS.IN_GAME_TUTORIAL)
		{
			return false;
		}
		if (flags.ContainsKey((int)type) == false)
		{
			return true;
		}

		return GetContentsStateProc(flags[(int)type]);
	}

	public void AddCallBack(MANAGED_CONTENTS type, Action<MANAGED_CONTENTS, bool> _callback)
	{
		if (type != MANAGED_CONTENTS.NONE)
		{
			if (!callbacks.ContainsKey((int)type))
			{
				callbacks.Add((int)type, new List<Action<MANAGED_CONTENTS, bool>>());
			}

			// Adding the same delegate twice for one type is ignored.
			if (!callbacks[(int)type].Contains(_callback))
			{
				callbacks[(int)type].Add(_callback);
			}
		}
	}

	public void RemoveCallBack(MANAGED_CONTENTS type, Action<MANAGED_CONTENTS, bool> _callback)
	{
		if (type == MANAGED_CONTENTS.NONE )
		{
			return;
		}

		if (callbacks.ContainsKey((int)type) && callbacks[(int)type].Contains(_callback))
		{
			callbacks[(int)type].Remove(_callback);
			// An empty list is dropped, so SetContentsState skips that type's callback loop and a
			// later AddCallBack starts a new list.
			if (callbacks[(int)type].Count <= 0)
			{
				callbacks.Remove((int)type);
			}
		}
	}
}
