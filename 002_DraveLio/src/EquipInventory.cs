/*
 * Holds the player's equipment items in a two-level map: equipment type, then item serial number
 * (ISN), then the item object. The inventory is filled from the login response through Init, or
 * one item at a time through AddItem. AddItem asks GameBridge for the type of an item ID to pick
 * the bucket, and through NewItem to pick the class: rune IDs become ItemRune and any other ID a
 * plain ItemBase. Lookups, counts, Modify and Remove all go through the type indexer, which
 * creates an empty bucket on first use. ItemRune fetches its table data from GameBridge on first
 * access and caches it.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 장비 인벤토리
/// </summary>
public class EquipInventory
{
	/// <summary>
	/// Never returns null: an unknown type gets a new empty bucket stored in list, so even a
	/// read-only lookup adds an entry for that type.
	/// </summary>
	public Dictionary<long, ItemBase> this[Type _type]
	{
		get
		{
			if (list.ContainsKey(_type))
			{
				return list[_type];
			}

			Dictionary<long, ItemBase> items = new Dictionary<long, ItemBase>();
			list[_type] = items;
			return items;
		}
	}

	public void Clear()
	{
		// Inner dictionaries are emptied before the outer map is cleared, so any bucket reference
		// a caller got from the indexer is emptied too instead of keeping old items.
		foreach (KeyValuePair<Type, Dictionary<long, ItemBase>> pair in list)
		{
			pair.Value.Clear();
		}
		list.Clear();
	}

	/// <summary>
	/// Counts only items that are not currently equipped, which gives the same result as
	/// GetCurrentCnt with includeEquiped false.
	/// </summary>
	public int GetSlotCount(Type _type)
	{
		int count = 0;
		foreach (KeyValuePair<long, ItemBase> pair in this[_type])
		{
			if (!pair.Value.IS_EQUIP)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// With includeEquiped true the bucket size is returned directly; otherwise equipped items are
	/// skipped. For example, a bucket of 5 items with 2 equipped gives 5 or 3.
	/// </summary>
	public int GetCurrentCnt(Type _type, bool includeEquiped = false)
	{
		if (includeEquiped)
		{
			return this[_type].Count;
		}

		int count = 0;
		foreach (ItemBase item in this[_type].Values)
		{
			if (!item.IS_EQUIP)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns null when the ISN is not in the type's bucket.
	/// </summary>
	public ItemBase GetItem(Type _type, long _isn)
	{
		Dictionary<long, ItemBase> items = this[_type];
		if (items.ContainsKey(_isn))
		{
			return items[_isn];
		}
		return null;
	}

	/// <summary>
	/// Replaces the item under the same ISN with a new object built from the new ID and carries
	/// over the equip and lock flags; returns false and changes nothing when the ISN is absent.
	/// </summary>
	public bool Modify(Type _type, long _isn, int _newID)
	{
		Dictionary<long, ItemBase> items = this[_type];
		if (items.ContainsKey(_isn))
		{
			ItemBase oldItem = items[_isn];
			// NewItem picks the class from the new ID, so the replacement's class follows _newID
			// while the item stays in the bucket of _type.
			ItemBase newItem = NewItem(oldItem.ISN, _newID, oldItem.IS_EQUIP, oldItem.IS_LOCK);
			items[_isn] = newItem;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true whether or not the ISN was present.
	/// </summary>
	public bool Remove(Type _type, long _isn)
	{
		Dictionary<long, ItemBase> items = this[_type];
		if (items.ContainsKey(_isn))
		{
			items.Remove(_isn);
		}
		return true;
	}

	/// <summary>
	/// Removes each listed ISN that exists and skips the rest; returns true in every case.
	/// </summary>
	public bool Remove(Type _type, long[] _isnList)
	{
		Dictionary<long, ItemBase> items = this[_type];
		for (int i = 0, count = _isnList.Length; i < count; i++)
		{
			long isn = _isnList[i];
			if (items.ContainsKey(isn))
			{
				items.Remove(isn);
			}
		}
		return true;
	}

	/// <summary>
	/// Adds each login entry in order through AddItem, so any repeated ISN after the first is
	/// logged and skipped.
	/// </summary>
	public void Init(WWWResponse.Login.EquipItem[] _equipmentList)
	{
		for (int i = 0, count = _equipmentList.Length; i < count; i++)
		{
			WWWResponse.Login.EquipItem equipItem = _equipmentList[i];
			AddItem(equipItem);
		}
	}

	/// <summary>
	/// The class is chosen by the type GameBridge reports for the ID: Rune gets ItemRune, and any
	/// other type gets the plain ItemBase, whose table-backed values are zero or empty.
	/// </summary>
	public ItemBase NewItem(long _isn, int _id, bool _isEquip, bool _isLock)
	{
		if (GameBridge.GetEquipmentType(_id) == Type.Rune)
		{
			return new ItemRune(_isn, _id, _isEquip, _isLock);
		}
		return new ItemBase(_isn, _id, _isEquip, _isLock);
	}

	public void AddItem(WWWResponse.Login.EquipItem _item)
	{
		// The bucket comes from the type of the item ID, not from a type passed by the caller.
		Type equipType = GameBridge.GetEquipmentType(_item.equip_item_id);
		Dictionary<long, ItemBase> items = this[equipType];
		if (items != null)
		{
			// An ISN already in the bucket keeps its existing item, and the new entry is only
			// logged.
			if (!items.ContainsKey(_item.isn))
			{
				items.Add(_item.isn, NewItem(_item.isn, _item.equip_item_id, _item.equip_yn, _item.lock_yn));
				return;
			}
			Debug.LogInfo(string.Concat(equipType, " 에 중복된 isn 이 있습니다. : ", _item.isn), null, LogFilter.SYSTEM);
		}
	}

	/// <summary>
	/// Items added this way start unequipped and unlocked.
	/// </summary>
	public void AddItem(long _isn, int _id)
	{
		Type equipType = GameBridge.GetEquipmentType(_id);
		Dictionary<long, ItemBase> items = this[equipType];
		if (items != null)
		{
			if (!items.ContainsKey(_isn))
			{
				items.Add(_isn, NewItem(_isn, _id, false, false));
				// The alarm calls run only when an item was actually added, not for a repeated
				// ISN.
				MainSystem.alarm.Rune.AddByIsn(_isn, 1);
				MainSystem.alarm.CheckDeckNews();
				return;
			}
			Debug.LogInfo(string.Concat(equipType, " 에 중복된 isn 이 있습니다. : ", _isn), null, LogFilter.SYSTEM);
		}
	}

	/// <summary>
	/// Adds each reward through the two-argument AddItem, so every newly added reward also triggers
	/// the alarm calls.
	/// </summary>
	public void AddItemList(IRewardEquipItem[] _reward)
	{
		for (int i = 0, count = _reward.Length; i < count; i++)
		{
			IRewardEquipItem reward = _reward[i];
			AddItem(reward.RewardISN, reward.RewardID);
		}
	}

	/// <summary>
	/// Outer key is the equipment type; inner key is the item's ISN.
	/// </summary>
	private Dictionary<Type, Dictionary<long, ItemBase>> list = new Dictionary<Type, Dictionary<long, ItemBase>>();

	/// <summary>
	/// Carries only identity and flags; TYPE, GRADE and OPTION_DATA return 0 and the name strings
	/// are empty unless a subclass overrides them.
	/// </summary>
	public class ItemBase
	{
		protected Equipment.Property _property;

		public long ISN
		{
			get;
			set;
		}

		public int ID
		{
			get
			{
				return _id;
			}
			// Setting ID calls ClearProperty so a subclass can drop data cached for the previous
			// ID; the constructor assigns ID this way too.
			set
			{
				_id = value;
				ClearProperty();
			}
		}

		public virtual int TYPE
		{
			get
			{
				return 0;
			}
		}

		public virtual int GRADE
		{
			get
			{
				return 0;
			}
		}

		public virtual int OPTION_DATA
		{
			get
			{
				return 0;
			}
		}

		public bool IS_EQUIP
		{
			get;
			set;
		}

		public bool IS_LOCK
		{
			get;
			set;
		}

		public virtual Equipment.Property Property
		{
			get
			{
				return _property;
			}
		}

		public virtual string NAME
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string OPTION_NAME
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string OPTION_VALUE
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Stays -1 until the constructor assigns the real ID.
		/// </summary>
		private int _id = -1;

		public ItemBase(long _isn, int _id, bool _isEquip, bool _isLock)
		{
			ISN = _isn;
			ID = _id;
			IS_EQUIP = _isEquip;
			IS_LOCK = _isLock;
		}

		/// <summary>
		/// Virtual hook that runs on every ID assignment, including inside the base constructor
		/// before a subclass constructor body runs.
		/// </summary>
		protected virtual void ClearProperty()
		{
		}
	}

	public class ItemRune : ItemBase
	{
		private EquipSkillProperty _equipSkillProperty;
		private RuneInfoProperty _infoProperty;

		/// <summary>
		/// Loaded from GameBridge by the rune's ID on first access and kept in _property
		/// afterwards.
		/// </summary>
		public override Equipment.Property Property
		{
			get
			{
				if (_property == null)
				{
					_property = GameBridge.GetEquipment(Equipment.SubType.Rune, ID);
				}
				return _property;
			}
		}

		public override string NAME
		{
			get
			{
				return Property.NAME;
			}
		}

		public override int TYPE
		{
			get
			{
				// 30 is the same value as Type.Rune.
				return 30;
			}
		}

		public override int GRADE
		{
			get
			{
				return Property.EQUIP_GRADE;
			}
		}

		public override int OPTION_DATA
		{
			get
			{
				return Property.EQUIP_SKILL_ID;
			}
		}

		public int EQUIP_ERA
		{
			get
			{
				return Property.EQUIP_ERA;
			}
		}

		public int EQUIP_VALUE
		{
			get
			{
				return Property.EQUIP_VALUE;
			}
		}

		/// <summary>
		/// Looked up once by the skill ID from the rune's equipment data, then cached.
		/// </summary>
		public EquipSkillProperty EquipSkillProperty
		{
			get
			{
				if (_equipSkillProperty == null)
				{
					_equipSkillProperty = GameBridge.GetEquipSkill(Property.EQUIP_SKILL_ID);
				}
				return _equipSkillProperty;
			}
		}

		public override string OPTION_NAME
		{
			get
			{
				return EquipSkillProperty.GetDescString;
			}
		}

		public override string OPTION_VALUE
		{
			get
			{
				return EquipSkillProperty.Abil1ParamString;
			}
		}

		/// <summary>
		/// Same value as EQUIP_VALUE.
		/// </summary>
		public int RuneType
		{
			get
			{
				return Property.EQUIP_VALUE;
			}
		}

		/// <summary>
		/// Looked up once by the equipment data's REFERENCE_KEY, then cached; ModifyCost and
		/// SellPrice read from it.
		/// </summary>
		public RuneInfoProperty InfoProperty
		{
			get
			{
				if (_infoProperty == null)
				{
					_infoProperty = GameBridge.GetRuneInfoProperty(Property.REFERENCE_KEY);
				}
				return _infoProperty;
			}
		}

		public int ModifyCost
		{
			get
			{
				return (int)InfoProperty.RUNE_OPTION_PRICE;
			}
		}

		public int SellPrice
		{
			get
			{
				return (int)InfoProperty.RUNE_SELL_PRICE;
			}
		}

		public ItemRune(long _isn, int _id, bool _isEquip, bool _isLock) : base(_isn, _id, _isEquip, _isLock)
		{
		}

		/// <summary>
		/// Drops the cached skill and rune-info lookups so the next access fetches them again.
		/// </summary>
		protected override void ClearProperty()
		{
			_equipSkillProperty = null;
			_infoProperty = null;
		}
	}

	/// <summary>
	/// The integer values are shared with ItemRune.TYPE, which returns 30.
	/// </summary>
	public enum Type : int
	{
		None = -1,
		Rune = 30,
	}
}
