/*
 * Keeps view and like flags per replay id in a list stored under one DraveLioDK key. Load restores
 * the list and drops items whose expiry the server clock has reached. Get matches an id exactly or
 * adds an item that expires a fixed period after the given date.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ReplayViewsManager {
	[System.Serializable]
	public class ReplayItem
	{
		public string Id;
		public long ExpireTime;

		public bool IsView;
		public bool IsLike;

		public ReplayItem(string _id, long _expireTime) {
			Id = _id;
			ExpireTime = _expireTime;
			IsView = false;
			IsLike = false;
		}
	}

	[SerializeField]
	List<ReplayItem> list = new List<ReplayItem>();

	private ReplayViewsManager() {
	}

	private void Initialize()
	{
		// The index advances only when nothing was removed, because RemoveAt shifts the next item
		// into slot i.
		for (int i = 0; i < list.Count; )
		{
			ReplayItem item = list[i];
			if (TimerManager.currServerTime >= item.ExpireTime) // 담벽만료
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}

	public ReplayItem Get(string _id, long _date) {
		ReplayItem item = list.Find(_item => string.Equals(_item.Id, _id, System.StringComparison.Ordinal));
		if (item == null) {
			item = new ReplayItem(_id, _date + GameBridge.Setting.REPLAY_AVAILABLE_PERIOD);
			list.Add(item);
		}
		return item;
	}

	public static ReplayViewsManager Load() {
		var instance = DraveLioDK.GetObject<ReplayViewsManager>("ReplayViewManager") ?? new ReplayViewsManager();
		instance.Initialize();
		return instance;
	}

	public void Save() {
		DraveLioDK.SetObject("ReplayViewManager", this);
	}
}
