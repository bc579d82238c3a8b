/*
 * Dropdown built on a tooltip. Opening the tooltip marks the selected option and lifts the list
 * panel above its enclosing panel; closing hides the list. Options are linked back to this
 * dropdown in Awake for serialized ones and in AddItem for ones added at runtime, and they call
 * Select when clicked. Select closes the list and passes a new option either straight to Confirm
 * or, if there is a validator, to OnValidateEvent; the selection changes only when Confirm runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DropdownItem : TooltipItem
{
	[SerializeField]
	private UILabel selectedLabel;

	[SerializeField]
	private GameObject listToggle;

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private List<DropdownOptionItem> optionList = new List<DropdownOptionItem>();

	private DropdownOptionItem selected;

	public DropdownOptionItem Selected
	{
		get
		{
			return selected;
		}
	}

	public List<DropdownOptionItem> OptionList
	{
		get
		{
			return optionList;
		}
	}

	public event Action<DropdownOptionItem> OnOptionSelectedEvent;

	public event Action<DropdownItem, DropdownOptionItem> OnValidateEvent;

	protected override void Awake()
	{
		for (int i = 0; i < optionList.Count; i++)
		{
			OptionList[i].SetParent(this);
		}
		onOpenEvent.AddListener(OnTooltipOpen);
		onCloseEvent.AddListener(OnTooltipClose);
		base.Awake();
	}

	public void OnTooltipOpen()
	{
		for (int i = 0; i < optionList.Count; i++)
		{
			optionList[i].UpdateSelectedUI(optionList[i] == selected);
		}
		listToggle.SetActive(true);
		if (panel != null)
		{
			// Five above the nearest parent panel, so the list draws over it.
			panel.depth = NGUITools.FindInParents<UIPanel>(base.transform).depth + 5;
		}
	}

	public void OnTooltipClose()
	{
		listToggle.SetActive(false);
	}

	public T AddItem<T>(T _prefab) where T : DropdownOptionItem
	{
		// New items are not laid out until Reposition runs the grid and resets the scroll view.
		T val = ResourceManager.Instantiate(_prefab);
		val.transform.parent = grid.transform;
		val.transform.localScale = Vector3.one;
		val.SetParent(this);
		optionList.Add(val);
		return val;
	}

	public void Reposition()
	{
		grid.Reposition();
		scroll.ResetPosition();
	}

	public void Select(DropdownOptionItem _option)
	{
		tooltip.Close();
		// Selecting null or the current option does nothing beyond closing the list.
		if (!(_option == null) && !(_option == selected))
		{
			if (this.OnValidateEvent == null)
			{
				Confirm(_option);
				return;
			}
			this.OnValidateEvent(this, _option);
		}
	}

	public void Confirm(DropdownOptionItem _option)
	{
		selected = _option;
		if (selectedLabel != null)
		{
			selectedLabel.text = selected.Text;
		}
		if (this.OnOptionSelectedEvent != null)
		{
			this.OnOptionSelectedEvent(selected);
		}
	}
}
