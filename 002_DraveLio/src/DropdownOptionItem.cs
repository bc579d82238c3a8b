/*
 * Base for one dropdown entry. Subclasses supply its Text, the owning DropdownItem is set through
 * SetParent, and a click, received as NGUI's OnClick message, forwards to the parent's Select.
 */
using UnityEngine;

public abstract class DropdownOptionItem : MonoBehaviour
{
	[SerializeField]
	protected UILabel optionLabel;

	[SerializeField]
	private GameObject selectedToggle;

	private DropdownItem parent;

	public abstract string Text { get; }

	public void SetParent(DropdownItem _parent)
	{
		parent = _parent;
	}

	public void UpdateSelectedUI(bool _isSelected)
	{
		selectedToggle.SetActive(_isSelected);
	}

	public void Select()
	{
		// SetParent must have run first, or parent is null here.
		parent.Select(this);
	}

	private void OnClick()
	{
		Select();
	}
}
