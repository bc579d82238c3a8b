/*
 * Shows the rewards from clearing a rune dungeon. UpdateUI puts the base and bonus rewards in one
 * table and the mission reward in another. When there is no mission reward, it shows a label
 * explaining why the mission failed. UpdateReward spawns icons under a given table and lays them
 * out. Clicking a spawned rune icon calls SelectedRuneDesc, which shows a toast. Callbacks passed
 * to UpdateUI build up in OnCloseAction and run when the popup closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;

public class RuneDungeonClearRewardPopup : BasePopup
{
	[SerializeField]
	private GoodsItem goodsPrefab;

	[SerializeField]
	private RuneItem runePrefab;

	[SerializeField]
	private UITable basicTable;

	[SerializeField]
	private UITable missionTable;

	[SerializeField]
	private UILabel missionFail;

	public Action OnCloseAction;

	public override void Start()
	{
		base.Start();
	}

	public void UpdateUI(DungeonClearPass _reward, int _missionCardId, Action onCloseAction = null)
	{
		UpdateReward(_reward.reward_list, basicTable);
		// The bonus list is shown only if it holds at least one rune, so a bonus made only of gold
		// is not displayed.
		if (_reward.bonus_reward_list != null && _reward.bonus_reward_list.rune_list != null && (_reward.bonus_reward_list.rune_list.equip.Length != 0 || _reward.bonus_reward_list.rune_list.material.Length != 0))
		{
			UpdateReward(_reward.bonus_reward_list, basicTable);
		}
		if (_reward.mission_reward_list != null && (_reward.mission_reward_list.rune_list.equip.Length != 0 || _reward.mission_reward_list.rune_list.material.Length != 0))
		{
			missionFail.gameObject.SetActive(false);
			UpdateReward(_reward.mission_reward_list, missionTable);
		}
		else
		{
			RuneDungeonData.List runeDungeonList = GameBridge.GetRuneDungeonList(MainSystem.user.runeDungeon.dungeonId);
			int missionCardLevelByDifficulity = GameBridge.Setting.GetMissionCardLevelByDifficulity((int)runeDungeonList.DUNGEON_LEVEL);
			int num = 0;
			// The thousands digit of the mission card id picks the deck. For example, 1234 / 1000
			// = 1 checks the first card of the dark deck, and 2xxx checks the light deck. Any
			// other id leaves num at 0.
			if (_missionCardId / 1000 == 1)
			{
				num = ((MainSystem.user.runeDungeon.deckInfo.dark_deck.Length != 0) ? MainSystem.user.runeDungeon.deckInfo.dark_deck[0] : 0);
			}
			else if (_missionCardId / 1000 == 2)
			{
				num = ((MainSystem.user.runeDungeon.deckInfo.light_deck.Length != 0) ? MainSystem.user.runeDungeon.deckInfo.light_deck[0] : 0);
			}
			CardData card = MainSystem.user.GetCard(num);
			// If the deck's first card is not the mission card, the off text is used. If it
			// matches but its level is below the difficulty threshold, the level text is used.
			// Otherwise the label keeps its current text.
			if (num != _missionCardId)
			{
				missionFail.text = StringTable.Get("DUNGEON_TEXT_RESULT_MISSION_OFF");
			}
			else if (card != null && card.GetLevel() < missionCardLevelByDifficulity)
			{
				missionFail.text = StringTable.Get("DUNGEON_TEXT_RESULT_MISSION_OFF_LEVEL");
			}
			missionFail.gameObject.SetActive(true);
		}
		if (onCloseAction != null)
		{
			// Combine appends the callback, so each call to UpdateUI adds another callback that
			// runs on close.
			OnCloseAction = (Action)Delegate.Combine(OnCloseAction, onCloseAction);
		}
	}

	private void UpdateReward(Reward _reward, UITable _parent)
	{
		// At most one gold icon is added, and only when the gold amount is positive.
		if (_reward.added_gold > 0L)
		{
			GoodsItem goodsItem = UnityEngine.Object.Instantiate(goodsPrefab);
			goodsItem.transform.parent = _parent.transform;
			goodsItem.transform.localPosition = Vector3.zero;
			goodsItem.transform.localScale = Vector3.one;
			goodsItem.UpdateUI(ProductEnum.Gold, (int)_reward.added_gold);
		}
		for (int i = 0; i < _reward.rune_list.equip.Length; i++)
		{
			RuneItem runeItem = UnityEngine.Object.Instantiate(runePrefab);
			runeItem.transform.parent = _parent.transform;
			runeItem.transform.localPosition = Vector3.zero;
			runeItem.transform.localScale = Vector3.one;
			runeItem.onClickEvent += SelectedRuneDesc;
			runeItem.UpdateUI(EquipmentSlot.Type.None, Equipment.SubType.Rune, _reward.rune_list.equip[i].item_id);
		}
		for (int j = 0; j < _reward.rune_list.material.Length; j++)
		{
			// Each material gets one icon per unit, so an item_count of 3 adds three icons.
			for (int k = 0; k < _reward.rune_list.material[j].item_count; k++)
			{
				RuneItem runeItem2 = UnityEngine.Object.Instantiate(runePrefab);
				runeItem2.transform.parent = _parent.transform;
				runeItem2.transform.localPosition = Vector3.zero;
				runeItem2.transform.localScale = Vector3.one;
				runeItem2.onClickEvent += SelectedRuneDesc;
				// If the lookup throws, the exception is swallowed and the icon stays in the table
				// without material data.
				try
				{
					CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty(_reward.rune_list.material[j].item_id);
					if (commonItemProperty != null)
					{
						// The second argument is the item id's last decimal digit, so 40523 gives
						// 3.
						runeItem2.UpdateMaterial(commonItemProperty.ICON_RESOURCE, _reward.rune_list.material[j].item_id % 10, _reward.rune_list.material[j].item_id, false);
					}
				}
				catch (Exception)
				{
				}
			}
		}
		// Lays out all the children added above.
		_parent.Reposition();
	}

	public void SelectedRuneDesc(long itemId)
	{
		// Looks the id up as a rune first and falls back to the common item table when no rune
		// matches.
		Equipment.Property equipment = GameBridge.GetEquipment(Equipment.SubType.Rune, (int)itemId);
		if (equipment != null)
		{
			EquipSkillProperty equipSkill = GameBridge.GetEquipSkill(equipment.EQUIP_SKILL_ID);
			if (equipSkill != null)
			{
				MainSystem.ui.main.Popup.CreateToast(string.Format("{0} {1}", equipSkill.GetDescString, equipSkill.Abil1ParamString));
			}
		}
		else
		{
			CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty((int)itemId);
			if (commonItemProperty != null)
			{
				MainSystem.ui.main.Popup.CreateToast(commonItemProperty.TEXT_KEY);
			}
		}
	}

	public override void OnCloseClick()
	{
		// The base close logic runs before the stored callbacks.
		base.OnCloseClick();
		if (OnCloseAction != null)
		{
			OnCloseAction();
		}
	}
}
