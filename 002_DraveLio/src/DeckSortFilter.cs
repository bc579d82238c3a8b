/*
 * Card-list filter panel holding a bit set of seven checkboxes: three era groups and four card
 * kinds. Click handlers flip or set bits through SetFilter, which redraws the check marks and
 * raises UpdateEvent so the owner can re-query IsViewbyFilter for each card. The All entry
 * switches between ALL and NONE and picks ALL from any partial set.
 */
using System;
using UnityEngine;

public class DeckSortFilter : MonoBehaviour
{
	[Flags]
	public enum FilterEnum
	{
		NONE = 0,
		ERA_1 		= 1 << 0,
		ERA_2 		= 1 << 1,
		ERA_3 		= 1 << 2,
		LEADER 		= 1 << 3,
		UNIQUESQUAD = 1 << 4,
		SQUAD 		= 1 << 5,
		SUPPORT 	= 1 << 6,
		/// <summary>
		/// Binary 1111111 is 127, every flag above set.
		/// </summary>
		ALL 		= 0b_1111111
	}

	[SerializeField] GameObject checkImgAll;
	[SerializeField] GameObject checkImgEra1;
	[SerializeField] GameObject checkImgEra2;
	[SerializeField] GameObject checkImgEra3;
	[SerializeField] GameObject checkImgLeader;
	[SerializeField] GameObject checkImgUniqueSquad;
	[SerializeField] GameObject checkImgSquad;
	[SerializeField] GameObject checkImgETC;
	[SerializeField] UILabel era1MenuLabel;
	[SerializeField] UILabel era2MenuLabel;
	[SerializeField] UILabel era3MenuLabel;

	/// <summary>
	/// Starts with every filter checked, so no card is hidden until the user clears one.
	/// </summary>
	private FilterEnum cardListFilter = FilterEnum.ALL;


	// Implementation -----------------------------------

	public bool IsActive { get { return gameObject.activeSelf; } }

	public event Action UpdateEvent;

	/// <summary>
	/// Each call adds another subscription, so passing the same delegate twice makes it run twice
	/// per change.
	/// </summary>
	public void Initialize(Action _updateEvent = null)
	{
		if (_updateEvent != null)
			this.UpdateEvent += _updateEvent;
	}

	public void SetActive(bool isShow)
	{
		this.gameObject.SetActive(isShow);
	}

	bool IsFilterChecked(FilterEnum _filter)
	{
		// True only when every bit of _filter is set; ERA_1 tested against 0b1111110 is false.
		return (cardListFilter & _filter) == _filter;
	}

	public void UpdateSortUI(int myTeam = -1)
	{
		// The All mark shows only for exactly ALL, so clearing any single flag removes it.
		this.checkImgAll.SetActive(cardListFilter == FilterEnum.ALL);
		this.checkImgEra1.SetActive(IsFilterChecked(FilterEnum.ERA_1));
		this.checkImgEra2.SetActive(IsFilterChecked(FilterEnum.ERA_2));
		this.checkImgEra3.SetActive(IsFilterChecked(FilterEnum.ERA_3));
		this.checkImgLeader.SetActive(IsFilterChecked(FilterEnum.LEADER));
		this.checkImgUniqueSquad.SetActive(IsFilterChecked(FilterEnum.UNIQUESQUAD));
		this.checkImgSquad.SetActive(IsFilterChecked(FilterEnum.SQUAD));
		this.checkImgETC.SetActive(IsFilterChecked(FilterEnum.SUPPORT));

		// The default -1 and other values leave the era labels unchanged.
		switch (myTeam)
		{
			case (int)TeamType.Light:
				this.era1MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.Rebel_Alliance));
				this.era2MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.Galactic_Republic));
				this.era3MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.Resistance));
				break;
			case (int)TeamType.Dark:
				this.era1MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.Galactic_Empire));
				this.era2MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.Separatists));
				this.era3MenuLabel.text = StringTable.Get(string.Format("ERA_{0}", (int)CardEraEnum.First_Order));
				break;
		}
	}

	/// <summary>
	/// The else-if chain hides a card at the first failing test, with era tests before kind tests.
	/// Example: with ERA_2 cleared, a Separatists card is hidden. A Dark_Side card stays visible,
	/// because Dark_Side and Light_Side cards are hidden only when all three eras are cleared. Eras
	/// outside these groups pass every era test.
	/// </summary>
	public bool IsViewbyFilter(CardProperty _property)
	{
		if (_property == null)
			return false;

		var result = true;

		var fillterEra1 = !(IsFilterChecked(FilterEnum.ERA_1));
		var fillterEra2 = !(IsFilterChecked(FilterEnum.ERA_2));
		var fillterEra3 = !(IsFilterChecked(FilterEnum.ERA_3));
		CardEraEnum cardEra = (CardEraEnum)_property.ERA.Value;
		var isLeader = ((CardProperty)_property).IsLeader;
		var isUniqueSquad = ((CardProperty)_property).IsUnique;
		// TYPE 3 counts as squad, and a card that is none of leader, unique or squad falls under
		// SUPPORT. A card of several kinds, such as a unique leader, needs every one of those
		// flags checked.
		var isSquad = (int)((CardProperty)_property).TYPE == 3;

		if ((fillterEra1 && (cardEra == CardEraEnum.Galactic_Empire || cardEra == CardEraEnum.Rebel_Alliance)))
			result = false;
		else if ((fillterEra2 && (cardEra == CardEraEnum.Separatists || cardEra == CardEraEnum.Galactic_Republic)))
			result = false;
		else if ((fillterEra3 && (cardEra == CardEraEnum.First_Order || cardEra == CardEraEnum.Resistance)))
			result = false;
		else if ((fillterEra1 && fillterEra2 && fillterEra3) && (
			cardEra == CardEraEnum.Dark_Side || cardEra == CardEraEnum.Light_Side))
		{
			result = false;
		}

		else if (!IsFilterChecked(FilterEnum.LEADER) && isLeader == true)
			result = false;
		else if (!IsFilterChecked(FilterEnum.UNIQUESQUAD) && isUniqueSquad == true)
			result = false;
		else if (!IsFilterChecked(FilterEnum.SQUAD) && isSquad == true)
			result = false;
		else if (!IsFilterChecked(FilterEnum.SUPPORT) && isLeader == false && isUniqueSquad == false && isSquad == false)
			result = false;

		return result;
	}

	// Set & Toggle -----------------------------------

	void SetFilter(FilterEnum _filter)
	{
		cardListFilter = _filter;
		// Called with no team, so the era labels keep their current text.
		UpdateSortUI();

		if (UpdateEvent != null)
			UpdateEvent();
	}

	void ToggleFilter(FilterEnum _filter)
	{
		// XOR flips one bit: ALL toggled by ERA_1 gives 0b1111110, and toggling again restores
		// ALL.
		SetFilter(cardListFilter ^ _filter);
	}

	// Events ----------------------------------- 

	public void OnClick_All() { SetFilter(cardListFilter == FilterEnum.ALL ? FilterEnum.NONE : FilterEnum.ALL); }
	public void OnClick_Era1() { ToggleFilter(FilterEnum.ERA_1); }
	public void OnClick_Era2() { ToggleFilter(FilterEnum.ERA_2); }
	public void OnClick_Era3() { ToggleFilter(FilterEnum.ERA_3); }
	public void OnClick_Leader() { ToggleFilter(FilterEnum.LEADER); }
	public void OnClick_UniqueSquad() { ToggleFilter(FilterEnum.UNIQUESQUAD); }
	public void OnClick_Squad() { ToggleFilter(FilterEnum.SQUAD); }
	public void OnClick_ETC() { ToggleFilter(FilterEnum.SUPPORT); }
}
