/*
 * Shows the runes of a rune page: slot i fills list item i, or shows an empty slot when no rune is
 * found, and then the scroll view and table are reset.
 */
using UnityEngine;

public class RuneEquipInfoPopup : BasePopup
{
	[SerializeField] RuneListItem[] _list;
	[SerializeField] UIScrollView _scrollView;
	[SerializeField] UITable _table;
	
	public void UpdateUI(EraSkill.EarSetPageInfo _curPageInfo)
	{
		int i = 0;
		for(int j = _list.Length; i < j; ++i)
		{
			var _item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _curPageInfo.GetSlotISN(i));
			if(_item != null)
			{
				_list[i].UpdateRuneUI(_item as EquipInventory.ItemRune, false);
			}
			else
			{
				_list[i].UpdateEmptyUI();
			}
		}
		
		_scrollView.ResetPosition();
		_table.Reposition();
	}
}
