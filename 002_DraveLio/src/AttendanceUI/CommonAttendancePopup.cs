/*
 * Shows the attendance reward calendar for several attendance event types and grants the day's
 * reward. ShowAsync calls the matching server endpoint; on success ProcessAttendanceReward applies
 * currencies, terms and inventory items, logs the change and opens this popup through UpdateUI.
 * OpenPopupAsync instead opens the popup from an event type name, using cached attendance data.
 * UpdateUI lays out reward items in up to four weekly lists of seven and hands each week to the
 * base class. For every type except monthly, the last day of a week is filled by a final reward
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static GameEventData;
using UnityEngine;
using WWWResponse;

namespace AttendanceUI
{
	public class CommonAttendancePopup : AttendancePopup
	{
		[SerializeField]
		private UILabel infoAreaLeftLabel;

		[SerializeField]
		private AttendanceRewardItem[] rewardPrefabList;

		[SerializeField]
		private UITable[] tableList;

		[SerializeField]
		private AttendanceRewardItem[] finalRewardList;

		[SerializeField]
		private GameObject[] fxAttendancePrefabList;

		/// <summary>
		/// Set by UpdateUI and read later by CloseAllToptip.
		/// </summary>
		private AttendanceEventEnum attendanceType;

		/// <summary>
		/// One list per week of the calendar. Each is created only by the UpdateUI branches that
		/// use it and stays null otherwise.
		/// </summary>
		private List<AttendanceRewardItem> itemList1;

		private List<AttendanceRewardItem> itemList2;

		private List<AttendanceRewardItem> itemList3;

		private List<AttendanceRewardItem> itemList4;

		public GameObject GetFxPrefab(int index)
		{
			// Indexes past the end of the array give null.
			if (index >= fxAttendancePrefabList.Length)
			{
				return null;
			}
			return fxAttendancePrefabList[index];
		}

		/// <summary>
		/// Instantiates a reward item under the given parent at unit scale and links it back to
		/// this popup.
		/// </summary>
		public AttendanceRewardItem MakePrefabResource(AttendanceRewardItem prefab, Transform parent)
		{
			AttendanceRewardItem attendanceRewardItem = ResourceManager.Instantiate(prefab);
			attendanceRewardItem.transform.parent = parent;
			attendanceRewardItem.transform.localScale = Vector3.one;
			attendanceRewardItem.SetAttedanceManager(this);
			return attendanceRewardItem;
		}

		/// <summary>
		/// Activates the final reward slots each type uses and links them to this popup: slots 1
		/// and 2 for new, slot 0 for return and seven-day, and slot 3 for monthly.
		/// TimeLimitedAttendance changes none of them.
		/// </summary>
		public void SetFinalReward(AttendanceEventEnum attendanceType)
		{
			switch (attendanceType)
			{
			case AttendanceEventEnum.NewAttendance:
				finalRewardList[0].gameObject.SetActive(false);
				finalRewardList[1].gameObject.SetActive(true);
				finalRewardList[2].gameObject.SetActive(true);
				finalRewardList[3].gameObject.SetActive(false);
				finalRewardList[1].SetAttedanceManager(this);
				finalRewardList[2].SetAttedanceManager(this);
				break;
			case AttendanceEventEnum.ReturnAttendance:
				finalRewardList[0].gameObject.SetActive(true);
				finalRewardList[1].gameObject.SetActive(false);
				finalRewardList[2].gameObject.SetActive(false);
				finalRewardList[3].gameObject.SetActive(false);
				finalRewardList[0].SetAttedanceManager(this);
				break;
			case AttendanceEventEnum.MonthlyAttendance:
				finalRewardList[0].gameObject.SetActive(false);
				finalRewardList[1].gameObject.SetActive(false);
				finalRewardList[2].gameObject.SetActive(false);
				finalRewardList[3].gameObject.SetActive(true);
				finalRewardList[3].SetAttedanceManager(this);
				break;
			case AttendanceEventEnum.SevenDaysAttendance:
				finalRewardList[0].gameObject.SetActive(true);
				finalRewardList[1].gameObject.SetActive(false);
				finalRewardList[2].gameObject.SetActive(false);
				finalRewardList[3].gameObject.SetActive(false);
				finalRewardList[0].SetAttedanceManager(this);
				break;
			case AttendanceEventEnum.TimeLimitedAttendance:
				break;
			}
		}

		public void UpdateUI(AttendanceData data)
		{
			// Only the seven-day event passes its own title; other types use the fixed titles
			// chosen in the main overload.
			UpdateUI(data.CachedResponse, data.AttendanceType, data.EndTime, (data.AttendanceType == AttendanceEventEnum.SevenDaysAttendance) ? data.AttendanceTitle : string.Empty);
		}

		public void UpdateUI(AttendanceRewardGet data)
		{
			UpdateUI(data, (AttendanceEventEnum)data.attendance_type, data.EndTime);
		}

		public void UpdateUI(IAttendanceData _data, AttendanceEventEnum attednanceType, long EndTime, string title = "")
		{
			data = _data;
			attendanceType = attednanceType;
			UITable uITable = null;
			MakeCalendar(_data.RewardList);
			// Days left are lastDay minus currentDay as prepared by MakeCalendar; zero or less
			// shows the last-reward message instead of a count.
			int num = lastDay - currentDay;
			if (num <= 0)
			{
				infoAreaLeftLabel.text = StringTable.Get("ATTENDANCE_REWARD_LAST_GET");
			}
			else
			{
				infoAreaLeftLabel.text = string.Format(StringTable.Get("ATTENDANCE_REWARD_LAST"), num);
			}
			AttendanceRewardItem attendanceRewardItem = null;
			// Each type picks its table, item prefab and the week lists to allocate. Timed types
			// also start the countdown from EndTime. TimeLimitedAttendance sets none of these.
			switch (attendanceType)
			{
			case AttendanceEventEnum.NewAttendance:
				infoAreaTimeToggle.SetActive(true);
				StartCoroutine(UpdateTimeAsync((LeftTimer)EndTime));
				infoAreaTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_NEWBIE");
				uITable = tableList[1];
				attendanceRewardItem = rewardPrefabList[1];
				itemList1 = new List<AttendanceRewardItem>();
				itemList2 = new List<AttendanceRewardItem>();
				break;
			case AttendanceEventEnum.ReturnAttendance:
				infoAreaTimeToggle.SetActive(true);
				StartCoroutine(UpdateTimeAsync((LeftTimer)EndTime));
				infoAreaTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_RETURN");
				uITable = tableList[0];
				attendanceRewardItem = rewardPrefabList[0];
				itemList1 = new List<AttendanceRewardItem>();
				break;
			case AttendanceEventEnum.MonthlyAttendance:
				infoAreaTimeToggle.SetActive(false);
				infoAreaTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_28");
				uITable = tableList[2];
				attendanceRewardItem = rewardPrefabList[2];
				
				itemList1 = new List<AttendanceRewardItem>();
				itemList2 = new List<AttendanceRewardItem>();
				itemList3 = new List<AttendanceRewardItem>();
				itemList4 = new List<AttendanceRewardItem>();
				break;
			case AttendanceEventEnum.SevenDaysAttendance:
				infoAreaTimeToggle.SetActive(true);
				StartCoroutine(UpdateTimeAsync((LeftTimer)EndTime));
				infoAreaTitleLabel.text = title;
				uITable = tableList[0];
				attendanceRewardItem = rewardPrefabList[0];
				itemList1 = new List<AttendanceRewardItem>();
				break;
			}
			SetFinalReward(attendanceType);
			if (_data.RewardList.Length == 0)
			{
				return;
			}
			// Sorts the reward list in place, so the array held in data is reordered too.
			System.Array.Sort(_data.RewardList);
			for (int i = 0; i < _data.RewardList.Length; i++)
			{
				// Index i falls into week i / 7 and weekday i % 7; for example, i = 13 is week 1,
				// day 6. Day 6 of each week is skipped for non-monthly types because a final
				// reward item is appended in that place later. Items past index 27 get no row.
				int num2 = i / 7;
				int num3 = i % 7;
				switch (num2)
				{
				case 0:
					if (num3 != 6 || (num3 == 6 && attendanceType == AttendanceEventEnum.MonthlyAttendance))
					{
						itemList1.Add(MakePrefabResource(attendanceRewardItem, uITable.transform));
					}
					break;
				case 1:
					if (num3 != 6 || (num3 == 6 && attendanceType == AttendanceEventEnum.MonthlyAttendance))
					{
						itemList2.Add(MakePrefabResource(attendanceRewardItem, uITable.transform));
					}
					break;
				case 2:
					if (num3 != 6 || (num3 == 6 && attendanceType == AttendanceEventEnum.MonthlyAttendance))
					{
						itemList3.Add(MakePrefabResource(attendanceRewardItem, uITable.transform));
					}
					break;
				case 3:
					if (num3 != 6 || (num3 == 6 && attendanceType == AttendanceEventEnum.MonthlyAttendance))
					{
						itemList4.Add(MakePrefabResource(attendanceRewardItem, uITable.transform));
					}
					break;
				}
			}
			uITable.Reposition();
			// MonthlyAttendance has no case label, so it takes the default branch; other unlisted
			// values leave through the check inside it.
			switch (attendanceType)
			{
			default:
				if (attendanceType != AttendanceEventEnum.MonthlyAttendance)
				{
					break;
				}
				UpdateWeekUI(0, itemList1.ToArray());
				UpdateWeekUI(1, itemList2.ToArray());
				UpdateWeekUI(2, itemList3.ToArray());
				UpdateWeekUI(3, itemList4.ToArray());
				AttendanceRewardItem[] array = itemList4.ToArray();
				AttendanceRewardItem attendanceRewardItem2 = array[array.Length - 1];
				// The monthly final slot shows the reward at sorted index 27, the 28th day.
				finalRewardList[3].UpdateUI(_data.RewardList[27], string.Empty, true);
				finalRewardList[3].ShowFxPrefab(4);
				break;
			case AttendanceEventEnum.NewAttendance:
				// The two final items close weeks one and two as their seventh entries.
				itemList1.Add(finalRewardList[1]);
				UpdateWeekUI(0, itemList1.ToArray());
				itemList2.Add(finalRewardList[2]);
				UpdateWeekUI(1, itemList2.ToArray());
				break;
			case AttendanceEventEnum.SevenDaysAttendance:
			case AttendanceEventEnum.ReturnAttendance:
				itemList1.Add(finalRewardList[0]);
				UpdateWeekUI(0, itemList1.ToArray());
				break;
			case AttendanceEventEnum.TimeLimitedAttendance:
				break;
			}
		}

		protected override string GetDayText(int _day)
		{
			return _day.ToString();
		}

		public void CloseAllToptip()
		{
			// Only the monthly layout is handled. It expects each of the four week lists to hold
			// at least seven items.
			if (attendanceType == AttendanceEventEnum.MonthlyAttendance)
			{
				for (int i = 0; i < 7; i++)
				{
					itemList1[i].CloseTooltip();
					itemList2[i].CloseTooltip();
					itemList3[i].CloseTooltip();
					itemList4[i].CloseTooltip();
				}
			}
		}

		public override IEnumerator OpenPopupAsync(string parameter)
		{
			if (string.IsNullOrEmpty(parameter))
			{
				yield break;
			}
			// The parameter must name an AttendanceEventEnum member; Enum.Parse throws on any
			// other non-empty text.
			AttendanceEventEnum type = (AttendanceEventEnum)Enum.Parse(typeof(AttendanceEventEnum), parameter);
			AttendanceData attendanceData = null;
			// Loads the reward history first if it is not cached yet, so the attendance data read
			// below is filled.
			if (!MainSystem.user.GameEvent.IsAttendanceRewardHistoryCached)
			{
				yield return MainSystem.RunSystemCoroutine(MainSystem.user.GameEvent.CacheAttendanceRewardHistoryAsync());
			}
			if (MainSystem.user.GameEvent.CommonAttendance.IsExists)
			{
				AttendanceData commonAttendance = MainSystem.user.GameEvent.CommonAttendance;
				if (commonAttendance.AttendanceType == type)
				{
					attendanceData = commonAttendance;
				}
			}
			// Checked after the common attendance, so if both match the type, the seven-day data
			// wins.
			if (MainSystem.user.GameEvent.SevenDaysAttendance.IsExists)
			{
				AttendanceData sevenDaysAttendance = MainSystem.user.GameEvent.SevenDaysAttendance;
				if (sevenDaysAttendance.AttendanceType == type)
				{
					attendanceData = sevenDaysAttendance;
				}
			}
			if (attendanceData == null)
			{
				yield break;
			}
			// Without a cached response the popup stays open with nothing drawn.
			if (attendanceData.CachedResponse != null)
			{
				if (attendanceData.AttendanceType == AttendanceEventEnum.SevenDaysAttendance)
				{
					UpdateUI(MainSystem.user.GameEvent.SevenDaysAttendance);
				}
				else
				{
					UpdateUI(MainSystem.user.GameEvent.CommonAttendance);
				}
			}
		}

		private static void ProcessAttendanceReward(AttendanceEventEnum _attendanceType, AttendanceRewardGet _response)
		{
			// Runs only on success with a non-empty reward list; otherwise no resources change and
			// no popup opens.
			if (WWWError.IsSuccess(_response) && _response.reward_list != null && _response.reward_list.Length != 0)
			{
				int diamondCount = 0;
				int day = 0;
				List<int> list = new List<int>();
				// Balances and premium expiry are captured before ApplyResource so the log can
				// report before and after values.
				long cash = MainSystem.user.Cash;
				long gold = MainSystem.user.Gold;
				long mileage = MainSystem.user.Mileage;
				long termExpireTime = MainSystem.user.GetTermExpireTime(ProductTermTypes.Premium);
				MainSystem.user.ApplyResource(_response);
				MainSystem.user.SetEventCoin(_response.receive_reward_detail.added_coin_id, _response.balance_coin);
				MainSystem.user.InitTermList(_response.receive_reward_detail.term_list, _response.receive_reward_detail.premium_booster);
				int num = 0;
				ProductEnum productEnum = ProductEnum.None;
				int value = 0;
				for (int i = 0; i < _response.reward_list.Length; i++)
				{
					WWWResponse.AttendanceRewardItem attendanceRewardItem = _response.reward_list[i];
					// Finds the first reward for the current day and stops there. Pack adds its
					// value to the pack list, Package sets the diamond count and RunePack sets the
					// rune pack value. With no match, the type stays None, the day stays 0 and no
					// inventory is added.
					if (attendanceRewardItem.days == _response.CurrentDay)
					{
						day = attendanceRewardItem.days;
						num = 0;
						productEnum = (ProductEnum)attendanceRewardItem.item_type;
						num = attendanceRewardItem.item_value;
						switch (productEnum)
						{
						case ProductEnum.Pack:
							list.Add(num);
							break;
						case ProductEnum.Package:
							diamondCount = num;
							break;
						case ProductEnum.RunePack:
							value = num;
							break;
						}
						break;
					}
				}
				// Inventory items come from the reward detail, chosen by the matched item type.
				if (productEnum == ProductEnum.Rune)
				{
					InventorySystem.Equip.AddItemList(_response.receive_reward_detail.RewardRuneList);
				}
				else if (productEnum == ProductEnum.RuneMaterial)
				{
					InventorySystem.Common.AddList(_response.receive_reward_detail.RewardRuneMaterialList);
				}
				else if (productEnum == ProductEnum.ETC_Material)
				{
					InventorySystem.Common.AddList(_response.receive_reward_detail.RewardCommonItemList);
				}
				else if (productEnum == ProductEnum.RunePack)
				{
					InventorySystem.Equip.AddItemList(_response.receive_reward_detail.RewardRuneList);
				}
				NMLogSender.AttendanceReward(_attendanceType, 0, day, productEnum, diamondCount, list, _response.receive_reward_detail, value, cash, MainSystem.user.Cash, gold, MainSystem.user.Gold, mileage, MainSystem.user.Mileage, termExpireTime, MainSystem.user.GetTermExpireTime(ProductTermTypes.Premium));
				string titleString = string.Empty;
				// Only the seven-day event carries its own URL-encoded title.
				if (_attendanceType == AttendanceEventEnum.SevenDaysAttendance)
				{
					titleString = WWWHelper.UrlDecode(_response.title_text);
				}
				MainSystem.ui.main.Popup.CreatePopup<CommonAttendancePopup>().UpdateUI(_response, _attendanceType, _response.EndTime, titleString);
			}
		}

		public static IEnumerator ShowAsync(AttendanceEventEnum _flag)
		{
			// Waits one frame before sending the request.
			yield return null;
			WWWRequest request;
			switch (_flag)
			{
			case AttendanceEventEnum.NewAttendance:
			case AttendanceEventEnum.ReturnAttendance:
			case AttendanceEventEnum.MonthlyAttendance:
				// New, return and monthly share one endpoint; the seven-day event uses the event
				// endpoint below. Both callbacks grant the reward on success and return true for
				// the listed no-reward errors, so those end quietly. Other errors return false.
				request = WWWHelper.AttendanceRewardGet(delegate(AttendanceRewardGet _response)
				{
					if (WWWError.IsSuccess(_response))
					{
						ProcessAttendanceReward(_flag, _response);
						return true;
					}
					if (WWWError.IsError(_response, WWWError.NoNewReturnUser))
					{
						return true;
					}
					if (WWWError.IsError(_response, WWWError.EventInfomationNotExist))
					{
						return true;
					}
					if (WWWError.IsError(_response, WWWError.RewardDataNotExist))
					{
						return true;
					}
					return WWWError.IsError(_response, WWWError.NoMoreReward);
				});
				// Polls once per frame so the coroutine finishes only after the request is done.
				while (!request.IsDone)
				{
					yield return null;
				}
				break;
			case AttendanceEventEnum.SevenDaysAttendance:
				request = WWWHelper.EventAttendanceRewardGet(delegate(AttendanceRewardGet _response)
				{
					if (WWWError.IsSuccess(_response))
					{
						ProcessAttendanceReward(_flag, _response);
						return true;
					}
					if (WWWError.IsError(_response, WWWError.NoNewReturnUser))
					{
						return true;
					}
					if (WWWError.IsError(_response, WWWError.EventInfomationNotExist))
					{
						return true;
					}
					if (WWWError.IsError(_response, WWWError.RewardDataNotExist))
					{
						return true;
					}
					return WWWError.IsError(_response, WWWError.NoMoreReward);
				});
				while (!request.IsDone)
				{
					yield return null;
				}
				break;
			}
		}

		public override void OnCloseClick()
		{
			base.OnCloseClick();
			// Rechecks the event schedule after the base close handling.
			MainSystem.user.GameEvent.CheckSchedule();
		}
	}
}
