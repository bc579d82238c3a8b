/*
 * Drives one reward or card slot in the UI. Each Update*UI call reconfigures the same shared
 * widgets for a card, a rune, a rune material or a resource amount, and records Grade so
 * UpdateGlowUI can tint the glow. The resource variants call UpdateResourceUI first, which hides
 * the card visuals and writes the count, and only then set the resource sprite. Rune views use a
 * RuneItem that is created on first use. Separate tween groups play the count, rotate and shake
 * animations. RotateCard reports the longest rotation so callers can wait for it, and IsRotateEnd
 * and FinishRotateCard check or force its completion.
 */
using System;
using UnityEngine;

public class AddedCardItem : MonoBehaviour
{
	[SerializeField]
	private FoilCardItem foilCardFront;

	[SerializeField]
	private FoilCardItem foilCardBack;

	[SerializeField]
	private UISprite emblemSprite;

	[SerializeField]
	private UISprite portraitSprite;

	[SerializeField]
	private UISprite resourceSprite;

	[SerializeField]
	private GameObject costToggle;

	[SerializeField]
	private UILabel costLabel;

	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UITweener[] countTweens;

	[SerializeField]
	private GameObject leaderToggle;

	[SerializeField]
	private UISprite gradeSprite;

	[SerializeField]
	private UISprite glowSprite;

	[SerializeField]
	private GameObject arrow;

    [SerializeField]
    private GameObject personal;

    [Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    [SerializeField]
	private RuneItem slotPrefab;

	public int cardId { get; private set; }

	public int foilId { get; private set; }

    [Header("동적 생성된 Prefab의 Parent Transform")]
    [SerializeField]
	private Transform prefabParent;

	private RuneItem _rune;

	/// <summary>
	/// Creates the rune slot from slotPrefab under prefabParent on first access and caches it in
	/// _rune. Unity's null comparison also treats a destroyed instance as null, so a destroyed slot
	/// is rebuilt on the next access.
	/// </summary>
	private RuneItem RuneSlot
	{
		get
		{
			if (null == _rune)
			{
                _rune = UnityEngine.Object.Instantiate<RuneItem>(slotPrefab, prefabParent);
			}
			return _rune;
		}
	}

	public CardGradeEnum Grade { get; private set; }

	[SerializeField]
	private UIToggle runeIconToggle;

	[SerializeField]
	private UITweener[] rotateTweeners;

	[SerializeField]
	private UITweener shakeTweener;

	/// <summary>
	/// Shows the rune only when an equipment entry exists for the id. Grade is set to COMMON either
	/// way, and the count label is cleared rather than filled.
	/// </summary>
	public void UpdateRuneUI(int _id, int _count)
	{
		Equipment.Property equipment = GameBridge.GetEquipment(Equipment.SubType.Rune, _id);
		Grade = CardGradeEnum.COMMON;
		if (equipment != null)
		{
			RuneSlot.UpdateUI(0x1E, Equipment.SubType.Rune, _id);
			RuneSlot.EnableCollider(false);
			runeIconToggle.value = true;
			countLabel.text = string.Empty;
		}
	}

	public void UpdateRuneMaterialUI(int _id, int _count)
	{
		CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty(_id);
		Grade = CardGradeEnum.COMMON;
		if (commonItemProperty != null)
		{
			// The second argument is the last decimal digit of the item id, for example 4203 gives
			// 3.
			RuneSlot.UpdateMaterial(commonItemProperty.ICON_RESOURCE, _id % 10, -1, false);
			RuneSlot.EnableCollider(false);
			runeIconToggle.value = true;
			countLabel.text = string.Format("x{0}", _count);
		}
	}

	/// <summary>
	/// Stores the ids, then fills every card widget from the card property. The cost badge appears
	/// only when visbile_cost is true and UNIT_COST is non-zero. The glow is refreshed last so that
	/// it uses the card's own grade.
	/// </summary>
	public void UpdateCardUI(int _cardId, int _count, int _foilId, bool visbile_cost = true)
	{
		cardId = _cardId;
		foilId = _foilId;
		CardProperty cardProperty = GameBridge.GetCardProperty(_cardId);
		emblemSprite.gameObject.SetActive(true);
		if (visbile_cost)
		{
			costToggle.SetActive(cardProperty.UNIT_COST.Value != 0L);
		}
		else
		{
			costToggle.SetActive(false);
		}
		portraitSprite.gameObject.SetActive(true);
		resourceSprite.gameObject.SetActive(false);
		leaderToggle.SetActive(cardProperty.IsFrame);
		foilCardFront.SetPortraitA(_cardId, _foilId);
		foilCardBack.SetBack(_cardId, _foilId);
		emblemSprite.spriteName = StringTable.GetEraSprite2((int)cardProperty.ERA.Value);
		costLabel.text = cardProperty.UNIT_COST.ToString();
		// A count of 3 shows "x3"; zero or a negative count hides the label entirely.
		if (0 < _count)
		{
			countLabel.gameObject.SetActive(true);
			countLabel.text = string.Format("x{0}", _count);
		}
		else
		{
			countLabel.gameObject.SetActive(false);
		}
		Grade = (CardGradeEnum)cardProperty.GRADE.Value;
		UpdateGlowUI();
	}

	/// <summary>
	/// 리소스 기본 UI 업데이트
	/// </summary>
	public void UpdateResourceUI(long _value)
	{
		// Shared base for every resource view: it turns off the card-only parts, formats the
		// amount with N0 and resets the grade to COMMON. The callers then set the resource sprite.
		emblemSprite.gameObject.SetActive(false);
		costToggle.SetActive(false);
		portraitSprite.gameObject.SetActive(false);
		resourceSprite.gameObject.SetActive(true);
		leaderToggle.SetActive(false);
		countLabel.text = StringTable.GetNumber("N0", _value);
		Grade = CardGradeEnum.COMMON;
		StringTable.GetGradeSprite(gradeSprite, (int)Grade);
		UpdateGlowUI();
	}

	public void UpdateGoldUI(long _value)
	{
		UpdateResourceUI(_value);
		Util.SetSpriteName(resourceSprite, StringTable.GetGoldSprite(_value));
	}

	/// <summary>
	/// If no token entry matches coin_id, the resource sprite keeps whatever name it already had.
	/// </summary>
	public void UpdateEventTokenUI(long coin_id, long _value)
	{
		UpdateResourceUI(_value);
		TokenEventProperty tokenEventProperty = GameBridge.GetTokenEventProperty((int)coin_id);
		if (tokenEventProperty != null)
		{
			Util.SetSpriteName(resourceSprite, tokenEventProperty.COIN_IMG_SMALL);
		}
	}

	public void UpdateCashUI(long _value)
	{
		UpdateResourceUI(_value);
		Util.SetSpriteName(resourceSprite, StringTable.GetCashSprite(_value));
	}

	public void UpdateMileageUI(long _value)
	{
		UpdateResourceUI(_value);
		Util.SetSpriteName(resourceSprite, StringTable.GetPriceSprite(ProductPriceEnum.Mileage));
	}

	/// <summary>
	/// _value is the common item id used to look up the icon, and _count is the amount displayed.
	/// </summary>
	public void UpdateCommonItemUI(long _value, long _count)
	{
		UpdateResourceUI(_count);
		CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty((int)_value);
		if (commonItemProperty != null)
		{
			Util.SetSpriteName(resourceSprite, commonItemProperty.ICON_RESOURCE);
		}
	}

	/// <summary>
	/// Multiplies the grade's basic colour by five and keeps the glow's current alpha, so a basic
	/// red of 0.2 becomes 1.0.
	/// </summary>
	public void UpdateGlowUI()
	{
		Configuration.GradeColorList gradeColor = MainSystem.config.GetGradeColor((int)Grade);
		glowSprite.color = new Color(gradeColor.Basic.r * 5f, gradeColor.Basic.g * 5f, gradeColor.Basic.b * 5f, glowSprite.color.a);
	}

	public bool isArrow { get; set; }

	public void UpdateArrowUI(bool _isActive)
	{
        if (arrow != null)
        {
            arrow.SetActive(_isActive);
        }
	}

    public bool isPersonal { get; set; }

    public void UpdatePersonalUI(bool _isActive)
    {
        if (personal != null)
        {
            personal.SetActive(_isActive);
        }
    }

    public void UpdateCardTween()
	{
		// Restarts every count tween from its beginning.
		int i = 0;
		int num = countTweens.Length;
		while (i < num)
		{
			countTweens[i].ResetToBeginning();
			countTweens[i].PlayForward();
			i++;
		}
	}

	public void ToggleCostUI(bool _active)
	{
		costToggle.SetActive(_active);
	}

	/// <summary>
	/// Returns true only when no rotate tweener is enabled; an empty array also counts as finished.
	/// </summary>
	public bool IsRotateEnd()
	{
		for (int i = 0; i < rotateTweeners.Length; i++)
		{
			if (rotateTweeners[i].enabled)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Restarts every rotate tweener and returns the longest duration among them, or -1 when the
	/// array is empty.
	/// </summary>
	public float RotateCard()
	{
		float num = -1f;
		for (int i = 0; i < rotateTweeners.Length; i++)
		{
			rotateTweeners[i].ResetToBeginning();
			rotateTweeners[i].PlayForward();
			num = Mathf.Max(rotateTweeners[i].duration, num);
		}
		return num;
	}

	public void FinishRotateCard()
	{
		// Sampling at factor 1 jumps each tweener straight to its end state.
		for (int i = 0; i < rotateTweeners.Length; i++)
		{
			rotateTweeners[i].Sample(1f, true);
		}
	}

	public void ShakeCard()
	{
		shakeTweener.ResetToBeginning();
		shakeTweener.PlayForward();
	}

	public float GetShakeCardDuration()
	{
		return shakeTweener.duration;
	}
}
