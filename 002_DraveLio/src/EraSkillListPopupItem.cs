/*
 * Draws one row of the era effect popup. UpdateUI fills the era title and name, the era and
 * faction markers, and one pooled label per era skill entry from GameBridge, then marks the row
 * against the deck. Only the row that matches the deck's era gets the active or no-effect marker
 * and the highlight.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 시대 효과 목록 팝업 항목
/// </summary>
public class EraSkillListPopupItem : MonoBehaviour
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private new UILabel name;

	public Transform pivot;

	[SerializeField]
	private UISprite[] eraMarkers;

	[SerializeField]
	private UISprite[] publicEraMarkers;

	[SerializeField]
	private Color[] arrTextColor;

	[SerializeField]
	private GameObject isActiveSkill;

	[SerializeField]
	private GameObject SelectNoEffect;

	[SerializeField]
	private UILabel prefab;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private Transform currentSteparrows;

	private int eraCode;

	private DeckInfo deckInfo;

	public CardEraEnum EraType
	{
		get
		{
			return (CardEraEnum)eraCode;
		}
	}

	public void UpdateUI(int _eraCode, DeckInfo _deckInfo)
	{
		eraCode = _eraCode;
		deckInfo = _deckInfo;
		title.text = StringTable.GetEra(eraCode);
		name.text = StringTable.Get(string.Format("ERA_SKILL_TITLE_{0}", eraCode));

		List<EraSkillData> skillList = GameBridge.GetEraSkillInfoList(eraCode);
		// With no skill data the method returns after setting the titles and leaves the markers
		// and labels from any earlier call.
		if (skillList == null || skillList.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < eraMarkers.Length; i++)
		{
			eraMarkers[i].spriteName = StringTable.GetEraSprite2(eraCode);
		}

		for (int i = 0; i < publicEraMarkers.Length; i++)
		{
			// The faction of the first skill entry picks the sprite for every public marker.
			if ((int)skillList[0].FACTION == 1)
			{
				publicEraMarkers[i].spriteName = StringTable.GetEraSprite2(7);
			}
			else
			{
				publicEraMarkers[i].spriteName = StringTable.GetEraSprite2(8);
			}
		}

		for (int i = 0; i < skillList.Count; i++)
		{
			UILabel label;
			// Labels are reused by index and created only when the pool is too short.
			if (i < eraSkillList.Count)
			{
				label = eraSkillList[i];
			}
			else
			{
				label = Instantiate<UILabel>(prefab);
				label.transform.parent = grid.transform;
				label.transform.localPosition = Vector3.zero;
				label.transform.localScale = Vector3.one;
				eraSkillList.Add(label);
			}
			label.gameObject.SetActive(true);
			eraSkillList[i].text = skillList[i].Explain;
		}

		// An ERA_SKILL_ID of -1 shows the no-effect marker instead of the active one and hides the
		// arrow.
		if (deckInfo.ERA_SKILL_ID != -1)
		{
			isActiveSkill.SetActive((int)deckInfo.eraType == eraCode);
			SelectNoEffect.SetActive(false);
			currentSteparrows.gameObject.SetActive((int)deckInfo.eraType == eraCode);
		}
		else
		{
			isActiveSkill.SetActive(false);
			if ((int)deckInfo.eraType == eraCode)
			{
				SelectNoEffect.SetActive(true);
			}
			else
			{
				SelectNoEffect.SetActive(false);
			}
			currentSteparrows.gameObject.SetActive(false);
		}

		if ((int)deckInfo.eraType != eraCode)
		{
			return;
		}

		// Highlights the label whose SET_NUM equals the deck's eraSetCount with arrTextColor[1]
		// and moves the arrow under it; for example, set numbers 2, 3, 4 with eraSetCount 3
		// highlight the second label.
		for (int i = 0; i < skillList.Count; i++)
		{
			if ((int)skillList[i].SET_NUM != _deckInfo.eraSetCount)
			{
				eraSkillList[i].color = arrTextColor[0];
			}
			else
			{
				eraSkillList[i].color = arrTextColor[1];
				currentSteparrows.parent = eraSkillList[i].transform;
				currentSteparrows.localPosition = Vector3.zero;
				currentSteparrows.localScale = Vector3.one;
			}
		}
	}

	private List<UILabel> eraSkillList = new List<UILabel>();
}
