/*
 * Shows a popup that lists the effects of every era. UpdateUI asks GameBridge for the era codes,
 * fills one pooled EraSkillListPopupItem per code under the grid using the given deck, then
 * scrolls to the deck's era.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 시대 효과 목록 팝업
/// </summary>
public class EraSkillListPopup : BasePopup
{
	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private EraSkillListPopupItem prefab;

	private CardEraEnum type;

	public void UpdateUI(DeckInfo deck)
	{
		// Keeps the popup panel drawn one depth above its parent.
		panel.depth = parent.Depth + 1;
		List<int> eraCodes = GameBridge.getEraSkillGroupCode();
		for (int i = 0; i < eraCodes.Count; i++)
		{
			GetEraSkillItem(i).gameObject.SetActive(false);
		}
		for (int i = 0; i < eraCodes.Count; i++)
		{
			EraSkillListPopupItem item = GetEraSkillItem(i);
			item.gameObject.SetActive(true);
			item.transform.parent = grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			item.UpdateUI(eraCodes[i], deck);
		}
		grid.Reposition();
		MoveToScroll(deck.eraType);
	}

	/// <summary>
	/// Creates items on demand and appends one when idx reaches the pool size, so indices must be
	/// requested in order, as UpdateUI does.
	/// </summary>
	public EraSkillListPopupItem GetEraSkillItem(int idx)
	{
		if (eraSkillGroup.Count <= idx)
		{
			EraSkillListPopupItem item = Instantiate<EraSkillListPopupItem>(prefab);
			eraSkillGroup.Add(item);
			item.name = idx.ToString();
		}
		return eraSkillGroup[idx];
	}

	/// <summary>
	/// A matching item before index minimumItemCount resets the scroll to its start, and a later
	/// one is scrolled to through its pivot; no match leaves the scroll as it is.
	/// </summary>
	public void MoveToScroll(CardEraEnum type)
	{
		for (int i = 0; i < eraSkillGroup.Count; i++)
		{
			if (eraSkillGroup[i].EraType == type)
			{
				if (i < minimumItemCount)
				{
					scroll.SetDragAmount(0f, 0f, false);
					return;
				}
				MathUtil.ScrollPosition(scroll, eraSkillGroup[i].pivot.position, 30f, true);
				return;
			}
		}
	}

	private List<EraSkillListPopupItem> eraSkillGroup = new List<EraSkillListPopupItem>();

	private List<EraSkillData> dataLsit = new List<EraSkillData>();

	public int minimumItemCount = 1;
}
