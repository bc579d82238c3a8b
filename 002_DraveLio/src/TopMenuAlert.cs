/*
 * Queues top-of-screen alerts for clan card donations and mission progress, and plays them one at
 * a time. A donation is held per donor in collectedDonations and is only moved to the shared
 * alarms queue once its countdown ends, so repeat donations from the same donor merge into one
 * alert. A mission change waits on a resettable countdown, then the shared
 * MainSystem.CollectedMission object is moved into the same queue. ShowAlertMessage drains that
 * queue in order and runs each entry's ShowMessage to completion before starting the next.
 */
using TordeVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TopMenuAlert : MonoBehaviour
{
	/// <summary>
	/// Each queued alarm plays its own presentation as a coroutine on the given TopMenuAlert, and
	/// the queue waits for that coroutine to end before starting the next alarm.
	/// </summary>
	public interface iTopMenuAlarmInfoBase
	{
		IEnumerator ShowMessage(TopMenuAlert go);
	}

	public enum TopMenuAlarmType
	{
		None,
		DONATION,
		MISSION
	}

	/// <summary>
	/// Keeps a single mission, the highest-priority one among all changes passed to AddMessage, so
	/// only one mission alert is shown per collection cycle.
	/// </summary>
	public class MissionChanged : iTopMenuAlarmInfoBase
	{
		public Mission.MissionGroupType type;
		public bool isComplete;
		public int code;
		public int maximum;
		public int curProgress;
		public int prevProgress;
		public int order;
		public string explain = string.Empty;

		public string GetMissionType()
		{
			string format = "[ {0} ] ";
			switch (type)
			{
				case Mission.MissionGroupType.MenuGuide:
					return string.Format(format, StringTable.Get("GUIDE_QUEST"));

				case Mission.MissionGroupType.DarkMission:
					return string.Format(format, StringTable.Get("MISSION_DARK"));

				case Mission.MissionGroupType.LightMission:
					return string.Format(format, StringTable.Get("MISSION_LIGHT"));

				case Mission.MissionGroupType.DailyMission:
					return string.Format(format, StringTable.Get("DAILY_MISSION_TITLE"));

				case Mission.MissionGroupType.TimeLimit:
					return string.Format(format, StringTable.Get("MISSION_LIMIT"));

				case Mission.MissionGroupType.BoardGameDaily:
					return string.Format(format, StringTable.Get("BOARD_EVENT_MISSION"));

				case Mission.MissionGroupType.CharacterGallery:
					return string.Format(format, StringTable.Get("COLLECTION_MISSION_ALERT"));

				case Mission.MissionGroupType.Consumption:
					return string.Format(format, StringTable.Get("CONSUME_EVENT_ALERT"));
			}

			return string.Empty;
		}

		/// <summary>
		/// Waits until no popup is open, then turns off the donation banner and plays the mission
		/// banner, yielding until it finishes.
		/// </summary>
		public IEnumerator ShowMessage(TopMenuAlert go)
		{
			for (; !(MainSystem.ui.main.Popup.IsEmpty); )
			{
				yield return null;
			}

			if (go != null)
			{
				go.donationAlarm.DisableAlarm();
				yield return SWCoroutineManager.StartSWCoroutine(go, go.missionAlarm.ShowMessage(this));
			}
		}

		/// <summary>
		/// Decides whether an incoming mission should replace the held one. Completed missions come
		/// before incomplete ones, then lower order wins, then lower code. Example: held order 5,
		/// code 30, incomplete; incoming order 5, code 12, incomplete: the order difference is 0
		/// and 30 - 12 = 18 &gt; 0, so it is replaced.
		/// </summary>
		private bool IsChangeAlarm(int _order, int _code, bool _isComplete)
		{
			int compare = 0;

			// Code 0 is the field's default, and any incoming mission replaces it.
			if (this.code == 0)
			{
				return true;
			}

			if (isComplete == _isComplete)
			{
				compare = _order - this.order;

				if (compare != 0)
				{
					return (0 > compare);
				}

				compare = this.code - _code;

				return (0 < compare);
			}
			else if (isComplete)
			{
				return false;
			}

			return true;
		}

		public void AddMessage(Mission.MissionGroupType _type, int _order, int _code, string _explain, int _maximum, int _curProgress, int _prevProgress)
		{
			// For the same mission only curProgress is updated; isComplete and prevProgress keep
			// their earlier values.
			if (code == _code)
			{
				curProgress = _curProgress;
			}
			else
			{
				// Completion is maximum <= current progress, so 10 out of 10 counts as complete.
				if (IsChangeAlarm(_order, _code, _maximum <= _curProgress))
				{
					type = _type;
					code = _code;
					explain = _explain;
					maximum = _maximum;
					curProgress = _curProgress;
					prevProgress = _prevProgress;
					isComplete = _maximum <= _curProgress;
					order = _order;
				}
			}
		}
	}

	/// <summary>
	/// One entry per donor usn. time counts down in seconds, and the entry is queued for display
	/// when it drops below zero.
	/// </summary>
	public class DonationAlarm : iTopMenuAlarmInfoBase
	{
		public long usn;
		public float time;
		public string userName;
		public string cardName;
		public int cardGrade;
		public int cardCnt;

		public IEnumerator ShowMessage(TopMenuAlert go)
		{
			if (!(go == null))
			{
				yield return SWCoroutineManager.StartSWCoroutine(go, go.donationAlarm.ShowMessage(this));
			}
		}
	}

	/// <summary>
	/// Seconds a donor's entry waits after that donor's most recent donation before it is queued.
	/// </summary>
	[SerializeField, Header("알람 대기 시간")]
	private long alarmCycle = 2;

	/// <summary>
	/// Seconds without further mission changes before the collected mission is queued.
	/// </summary>
	[SerializeField, Header("미션 알람 대기 시간")]
	private long missionAlarmCycle = 3;

	private float waitMissionCollectTime;
	private SWCoroutine processRoutine = null;

	private SWCoroutine collecteDonationRoutine = null;
	private SWCoroutine collecteMissionRoutine = null;

	public ClanDonationAlarm donationAlarm;
	public MissionChangedAlarm missionAlarm;

	public List<DonationAlarm> collectedDonations = new List<DonationAlarm>();
	/// <summary>
	/// FIFO queue of alarms ready to show, filled by both collectors and emptied by
	/// ShowAlertMessage.
	/// </summary>
	private List<iTopMenuAlarmInfoBase> alarms = new List<iTopMenuAlarmInfoBase>();

	private bool isInitialize;

	/// <summary>
	/// Enables later CheckMissionMessage calls and starts the mission countdown, but only when a
	/// collected mission already exists.
	/// </summary>
	public void AsyncMissionAlert()
	{
		isInitialize = true;

		waitMissionCollectTime = missionAlarmCycle;
		if (MainSystem.CollectedMission != null)
		{
			if ((collecteMissionRoutine == null) || (collecteMissionRoutine.IsDone))
			{
				collecteMissionRoutine = SWCoroutineManager.StartSWCoroutine(this, CollectMissionMessage());
			}
		}
	}

	/// <summary>
	/// Restarts the countdown, so a burst of mission changes produces one alert after the last
	/// change. Does nothing before AsyncMissionAlert has run.
	/// </summary>
	public void CheckMissionMessage()
	{
		waitMissionCollectTime = missionAlarmCycle;

		if (isInitialize)
		{
			if ((collecteMissionRoutine == null) || (collecteMissionRoutine.IsDone))
			{
				collecteMissionRoutine = SWCoroutineManager.StartSWCoroutine(this, CollectMissionMessage());
			}
		}
	}

	/// <summary>
	/// Returns the first mission alarm still waiting in the queue, or null when none is queued.
	/// </summary>
	public MissionChanged FindMissionChangedAlarm()
	{
		for (int i = 0; i < alarms.Count; i++)
		{
			if (alarms[i] is MissionChanged)
			{
				MissionChanged mission = alarms[i] as MissionChanged;

				if (mission != null)
				{
					return mission;
				}
			}
		}

		return null;
	}

	private DonationAlarm FindDonationAlarm(long usn)
	{
		for (int i = 0; i < collectedDonations.Count; i++)
		{
			if (collectedDonations[i].usn == usn)
			{
				return collectedDonations[i];
			}
		}

		return null;
	}

	/// <summary>
	/// A donor who is already pending gets the new card count added, and the countdown restarts.
	/// Example: 1 card, then 2 more within the wait time, gives one alert with cardCnt 3.
	/// </summary>
	public void AddDonatoinMessage(long usn, string userName, string cardName, int cardGrade, int cardCnt = 1)
	{
		DonationAlarm alarm = FindDonationAlarm(usn);

		if (alarm == null)
		{
			alarm = new DonationAlarm();
			alarm.usn = usn;
			alarm.userName = userName;
			alarm.cardName = cardName;
			alarm.cardGrade = cardGrade;
			alarm.cardCnt = cardCnt;
			alarm.time = alarmCycle;
			collectedDonations.Add(alarm);
		}
		else
		{
			alarm.cardCnt += cardCnt;
			alarm.time = alarmCycle;
		}

		// The collector stops once its list is empty, so it is restarted here if it is not
		// running.
		if ((collecteDonationRoutine == null) || (collecteDonationRoutine.IsDone))
		{
			collecteDonationRoutine = SWCoroutineManager.StartSWCoroutine(this, CollectDonationMessage());
		}
	}

	/// <summary>
	/// Runs once per frame while donations are pending, counts every entry down, and queues the
	/// entry that expires first.
	/// </summary>
	private IEnumerator CollectDonationMessage()
	{
		while (collectedDonations.Count > 0)
		{
			if (collectedDonations.Count > 1)
			{
				// Sorts by remaining time, soonest first. The difference is cast to int, so times
				// that differ by less than a second compare as equal.
				collectedDonations.Sort(
					delegate (DonationAlarm r, DonationAlarm l)
					{
						return (int)(r.time - l.time);
					}
				);
			}

			for (int i = 0; i < collectedDonations.Count; i++)
			{
				collectedDonations[i].time -= Time.deltaTime;
			}

			// Only the head entry is checked each frame, so at most one donation is queued per
			// frame.
			DonationAlarm alarm = collectedDonations[0];
			if (alarm.time < 0)
			{
				alarms.Add(alarm);
				collectedDonations.Remove(alarm);

				if ((processRoutine == null) || (processRoutine.IsDone))
				{
					processRoutine = SWCoroutineManager.StartSWCoroutine(this, ShowAlertMessage());
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Counts down only while no popup is open. When the time runs out, the shared collected
	/// mission is queued and cleared, so later changes start a new object.
	/// </summary>
	private IEnumerator CollectMissionMessage()
	{
		while (waitMissionCollectTime > 0)
		{
			if (!(MainSystem.ui.main.Popup.IsEmpty))
			{
				yield return null;
			}
			else
			{
				waitMissionCollectTime -= Time.deltaTime;
				if (waitMissionCollectTime <= 0)
				{
					alarms.Add(MainSystem.CollectedMission);

					MainSystem.CollectedMission = null;

					if ((processRoutine == null) || (processRoutine.IsDone))
					{
						processRoutine = SWCoroutineManager.StartSWCoroutine(this, ShowAlertMessage());
					}
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Takes the oldest alarm each time and skips null entries. New alarms added while one is
	/// playing are picked up by the same loop.
	/// </summary>
	private IEnumerator ShowAlertMessage()
	{
		while (alarms.Count > 0)
		{
			iTopMenuAlarmInfoBase alarm = alarms[0];
			alarms.RemoveAt(0);

			if (alarm != null)
			{
				yield return SWCoroutineManager.StartSWCoroutine(this, alarm.ShowMessage(this));
			}
		}

		yield return null;
	}

	/// <summary>
	/// Stops the coroutines this component started, through both the custom coroutine manager and
	/// Unity.
	/// </summary>
	public void OnDestroy()
	{
		SWCoroutineManager.StopAllSWCoroutines(this);
		StopAllCoroutines();

		if ((processRoutine == null) || (processRoutine.IsDone))
		{
			SWCoroutineManager.StopSWCoroutine(this, processRoutine);
		}

		if ((collecteDonationRoutine == null) || (collecteDonationRoutine.IsDone))
		{
			SWCoroutineManager.StopSWCoroutine(this, collecteDonationRoutine);
		}

		if ((collecteMissionRoutine == null) || (collecteMissionRoutine.IsDone))
		{
			SWCoroutineManager.StopSWCoroutine(this, collecteMissionRoutine);
		}
	}
}
