/*
 * Keeps era effect (rune slot) data for each era, keyed by era ID, loaded from a server response
 * through RequestEarInfo or directly through Init. Each era's EraSetInfo holds its open slots and
 * rune pages. A page stores nine slot ISNs as a comma-separated string, which EarSetPageInfo
 * splits on each access and resolves against the rune bucket of InventorySystem.Equip. Slot grades
 * are combined by taking the minimum over a group of slots, and GetEraSkillIDList turns those
 * minimums into rune set skill IDs through GameBridge.GetRuneSetGroup. Several getters return
 * lists that are cleared and refilled on every call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 시대 효과(룬 슬롯) 정보
/// </summary>
public class EraSkill
{
	/// <summary>
	/// True while a GetEraInfo request is pending, so RequestEarInfo does not start a second one.
	/// </summary>
	private bool isRequest;

	public const int DEFAULT_PAGE_NO = 1;

	/// <summary>
	/// Only eras already in info are updated, and a slot list is copied only when its length
	/// differs from the stored one; an unknown era is logged by GetEarSetInfo and skipped.
	/// </summary>
	public void SetOpenSlot(OpenRuneSlotData[] _data)
	{
		for (int i = 0, count = _data.Length; i < count; i++)
		{
			OpenRuneSlotData slotData = _data[i];
			EraSetInfo setInfo = GetEarSetInfo(slotData.era_id);
			if (setInfo != null && setInfo.open_slot_list.Length != slotData.open_slot_list.Length)
			{
				setInfo.open_slot_list = new int[slotData.open_slot_list.Length];
				slotData.open_slot_list.CopyTo(setInfo.open_slot_list, 0);
			}
		}
	}

	/// <summary>
	/// Gives group*100 plus the lowest of the three grades, or 0 when any grade is 0 or below; for
	/// example, group 3 with grades 2, 4, 3 gives 302.
	/// </summary>
	private int GetActiveSkillID(int _group, int _grade1, int _grade2, int _grade3)
	{
		int minGrade = Mathf.Min(new int[] { _grade1, _grade2, _grade3 });
		if (0 < minGrade)
		{
			return _group * 100 + minGrade;
		}
		return 0;
	}

	/// <summary>
	/// Returns null without sending a request once info is loaded or while a request is pending.
	/// The callback clears the flag before it checks the result, so a failed request can be sent
	/// again.
	/// </summary>
	public WWWRequest RequestEarInfo()
	{
		if (info.Count == 0 && !isRequest)
		{
			isRequest = true;
			return WWWHelper.GetEraInfo((WWWResponse.EraInfo _response) =>
			{
				isRequest = false;
				if (WWWError.IsSuccess(_response))
				{
					MainSystem.user.EraSkillData.Init(_response.era_info);
					return true;
				}
				return false;
			});
		}
		return null;
	}

	/// <summary>
	/// A null array keeps the current data; otherwise all entries are replaced, and Dictionary.Add
	/// throws on a repeated era_id.
	/// </summary>
	public void Init(EraSetInfo[] _info)
	{
		if (_info != null)
		{
			info.Clear();
			for (int i = 0, count = _info.Length; i < count; i++)
			{
				info.Add(_info[i].era_id, _info[i]);
			}
		}
	}

	/// <summary>
	/// Logs an error and returns null when the era is missing.
	/// </summary>
	public EraSetInfo GetEarSetInfo(int _era)
	{
		if (info.ContainsKey(_era))
		{
			return info[_era];
		}
		Debug.LogError("매칭되는 시대 효과 데이터가 없음!!", null);
		return null;
	}

	public Dictionary<int, EraSetInfo> info = new Dictionary<int, EraSetInfo>();

	[Serializable]
	public class OpenRuneSlotData
	{
		public int[] open_slot_list;
		public int era_id;
	}

	[Serializable]
	public class EraSetInfo
	{
		public int[] open_slot_list;
		public int era_id;
		public int add_slot_count;
		public int current_slot_no;
		public EarSetPageInfo[] page;

		/// <summary>
		/// Clamped to at least 1 on both read and write, so a stored 0 reads as page 1.
		/// </summary>
		public int CurPageNo
		{
			get
			{
				return Mathf.Max(1, current_slot_no);
			}
			set
			{
				current_slot_no = Mathf.Max(1, value);
			}
		}

		public EarSetPageInfo CurPage
		{
			get
			{
				// Page numbers start at 1, so page 1 is page[0].
				return page[CurPageNo - 1];
			}
		}

		public bool IsOpenSlot(int index)
		{
			for (int i = 0, count = open_slot_list.Length; i < count; i++)
			{
				if (index == open_slot_list[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Always returns three skill IDs, one each for groups 3, 6 and 9, with 0 where the group
		/// grade is 0 or no set group exists. The returned list is reused by the next call.
		/// </summary>
		public List<int> GetEraSkillIDList(long _isn, int _slotNo)
		{
			calcSkillList.Clear();
			// Set group keys are era*10000 + group*100 + grade; for example, era 2, group 6 and
			// grade 3 give 20603.
			int eraBase = era_id * 10000;

			// _isn and _slotNo are passed on so a candidate rune can stand in for one slot of the
			// group, as described at GetGroupGrade.
			int grade = CurPage.GetGroupGrade(3, _isn, _slotNo);
			if (grade != 0)
			{
				RuneSetGroup group3 = GameBridge.GetRuneSetGroup(eraBase + 300 + grade);
				if (group3 != null)
				{
					calcSkillList.Add(group3.RUNE_SET_SKILL_ID.Value);
				}
			}
			// These count checks pad a missing group with 0, so each group keeps its position in
			// the list.
			if (calcSkillList.Count < 1)
			{
				calcSkillList.Add(0);
			}

			grade = CurPage.GetGroupGrade(6, _isn, _slotNo);
			if (grade != 0)
			{
				RuneSetGroup group6 = GameBridge.GetRuneSetGroup(eraBase + 600 + grade);
				if (group6 != null)
				{
					calcSkillList.Add(group6.RUNE_SET_SKILL_ID.Value);
				}
			}
			if (calcSkillList.Count < 2)
			{
				calcSkillList.Add(0);
			}

			grade = CurPage.GetGroupGrade(9, _isn, _slotNo);
			if (grade != 0)
			{
				RuneSetGroup group9 = GameBridge.GetRuneSetGroup(eraBase + 900 + grade);
				if (group9 != null)
				{
					calcSkillList.Add(group9.RUNE_SET_SKILL_ID.Value);
				}
			}
			if (calcSkillList.Count < 3)
			{
				calcSkillList.Add(0);
			}

			return calcSkillList;
		}

		private List<int> calcSkillList = new List<int>();
	}

	[Serializable]
	public class EarSetPageInfo
	{
		public int page;
		public string equipment_list;
		private string[] split_equip_list;

		/// <summary>
		/// Splits the string again on every access; returns null for a null or empty string.
		/// </summary>
		public string[] SplitEquipList
		{
			get
			{
				if (!string.IsNullOrEmpty(equipment_list))
				{
					return equipment_list.Split(',');
				}
				return null;
			}
		}

		/// <summary>
		/// Walks the nine slots: an empty slot adds (0, 0) and a found rune adds (ID, ISN). An ISN
		/// missing from the inventory adds nothing, so the list can be shorter than nine. The same
		/// list object is refilled on each call.
		/// </summary>
		public List<KeyValuePair<int, long>> EquipISNList
		{
			get
			{
				equip_isn_list.Clear();
				for (int i = 0, count = 9; i < count; i++)
				{
					long isn = GetSlotISN(i);
					if (isn != 0L)
					{
						EquipInventory.ItemBase item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn);
						if (item != null)
						{
							equip_isn_list.Add(new KeyValuePair<int, long>(item.ID, GetSlotISN(i)));
						}
					}
					else
					{
						equip_isn_list.Add(new KeyValuePair<int, long>(0, 0L));
					}
				}
				return equip_isn_list;
			}
		}

		/// <summary>
		/// True when at least one slot holds an ISN found in the rune inventory.
		/// </summary>
		public bool isEnableEraEffect
		{
			get
			{
				List<KeyValuePair<int, long>> isnList = EquipISNList;
				for (int i = 0, count = isnList.Count; i < count; i++)
				{
					if (isnList[i].Value != 0L)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// An index past the end of the list gives 0; Convert.ToInt64 throws on text that is not a
		/// number.
		/// </summary>
		public long GetSlotISN(int _index)
		{
			if (SplitEquipList != null && SplitEquipList.Length > _index)
			{
				return Convert.ToInt64(SplitEquipList[_index]);
			}
			return 0L;
		}

		/// <summary>
		/// True only when the slot's rune exists and its grade is at least _grade.
		/// </summary>
		public bool IsCheckGrade(int _index, int _grade)
		{
			long isn = GetSlotISN(_index);
			EquipInventory.ItemBase item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn);
			if (item != null && item.GRADE >= _grade)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A non-zero _changeIsn replaces the slot's own ISN, and a slot without a known rune
		/// counts as grade 0.
		/// </summary>
		public int GetSlotGrade(int _index, long _changeIsn = 0L)
		{
			int grade = 0;
			long isn = _changeIsn == 0L ? GetSlotISN(_index) : _changeIsn;
			EquipInventory.ItemBase item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn);
			if (item != null)
			{
				grade = item.GRADE;
			}
			return grade;
		}

		/// <summary>
		/// Set 3 takes slots 0, 3 and 6; set 6 adds slots 1, 4 and 7; set 9 takes all nine. Any
		/// other value returns int.MaxValue.
		/// </summary>
		public int GetSetIndex(int _set)
		{
			int minGrade = int.MaxValue;
			switch (_set)
			{
				case 3:
					minGrade = Mathf.Min(GetSlotGrade(0), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(3), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(6), minGrade);
					break;
				case 6:
					minGrade = Mathf.Min(GetSlotGrade(0), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(1), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(3), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(4), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(6), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(7), minGrade);
					break;
				case 9:
					minGrade = Mathf.Min(GetSlotGrade(0), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(1), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(2), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(3), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(4), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(5), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(6), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(7), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(8), minGrade);
					break;
			}
			return minGrade;
		}

		/// <summary>
		/// Groups 3, 6 and 9 take the minimum grade of slots 0/3/6, 1/4/7 and 2/5/8. _changeIndex
		/// is a two-digit code for slot row*3+column, with the row plus 1 in the tens and the
		/// column plus 1 in the units; for example, 21 is slot 3. Only that slot uses _changeISN,
		/// and any other group returns int.MaxValue.
		/// </summary>
		public int GetGroupGrade(int _groupIndex, long _changeISN = 0L, int _changeIndex = 0)
		{
			int minGrade = int.MaxValue;
			switch (_groupIndex)
			{
				case 3:
					minGrade = Mathf.Min(GetSlotGrade(0, _changeIndex != 11 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(3, _changeIndex != 21 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(6, _changeIndex != 31 ? 0L : _changeISN), minGrade);
					break;
				case 6:
					minGrade = Mathf.Min(GetSlotGrade(1, _changeIndex != 12 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(4, _changeIndex != 22 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(7, _changeIndex != 32 ? 0L : _changeISN), minGrade);
					break;
				case 9:
					minGrade = Mathf.Min(GetSlotGrade(2, _changeIndex != 13 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(5, _changeIndex != 23 ? 0L : _changeISN), minGrade);
					minGrade = Mathf.Min(GetSlotGrade(8, _changeIndex != 33 ? 0L : _changeISN), minGrade);
					break;
			}
			return minGrade;
		}

		public int[] apply_set_skill = new int[3];

		private List<KeyValuePair<int, long>> equip_isn_list = new List<KeyValuePair<int, long>>();
	}
}
