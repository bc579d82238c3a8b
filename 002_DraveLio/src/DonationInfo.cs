/*
 * Serializable clan donation state: when the request cooldown ends, the daily donation count with
 * its limit and reset time, and the list of donations. Set copies an incoming instance, turning
 * its relative cooldown into an absolute server time and scheduling a local notification for it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DonationInfo
{
	[System.Serializable]
	public class Donation_List
	{
		public long usn;

		public int cnt;

		public int card_id;
	}

	public long require_init_time;

	public int donation_stack_value;

	public int donation_max_stack_value;

	public long donation_init_time;

	public List<Donation_List> donation_list = new List<Donation_List>();

	public void SetDailyData(int _value, int _maxValue, long _initTime)
	{
		donation_stack_value = _value;
		donation_max_stack_value = _maxValue;
		// A limit of 0 falls back to the daily donation limit of the user's highest tier.
		if (donation_max_stack_value == 0)
		{
			TierProperty tier = GameBridge.FindTier(MainSystem.user.CurrentHighTier);
			donation_max_stack_value = tier.DONATION_DAY_LIMIT.Value;
		}
		donation_init_time = _initTime;
		// Steps the reset time forward one day (86400 seconds) at a time until it is no earlier
		// than now; a reset time 100000 seconds in the past takes two steps.
		while (TimerManager.currServerTime > donation_init_time)
		{
			donation_init_time += 86400;
		}
	}

	public void Set(DonationInfo _info)
	{
		int num = (int)GameBridge.Setting.DONATION_COOLTIME * 60;
		// The incoming value is seconds left. Anything above the cooldown setting (minutes × 60)
		// counts as no cooldown. Example: a setting of 10 gives 600, so 120 seconds left becomes
		// now + 120.
		if (_info.require_init_time > num)
		{
			require_init_time = 0L;
		}
		else
		{
			require_init_time = _info.require_init_time + TimerManager.currServerTime;
		}
		SetDailyData(_info.donation_stack_value, _info.donation_max_stack_value, _info.donation_init_time);
		// A null incoming list keeps the current entries.
		if (_info.donation_list != null)
		{
			donation_list.Clear();
			donation_list.AddRange(_info.donation_list);
		}
		if (0L < require_init_time - TimerManager.currServerTime)
		{
			DraveLioDK.SetLocalNotification(LocalNotificationEnum.DONATION_REQUIRE, require_init_time - TimerManager.currServerTime);
		}
	}

	public void Clear()
	{
		donation_stack_value = 0;
		donation_max_stack_value = 0;
		donation_init_time = 0L;
		donation_list.Clear();
	}
}
