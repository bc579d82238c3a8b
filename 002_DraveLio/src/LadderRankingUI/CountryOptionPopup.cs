/*
 * Popup for picking the player's country. Show creates it, records the current code and property,
 * and calls UpdateUI. Awake builds a fixed pool of itemCount rows that UIWrapContent recycles over
 * countryList, which points at either the full list or the search results. Clicking a row only
 * changes the pending countryProperty and the current-choice display. Save asks for confirmation
 * when the choice differs from the starting code, sends the change, and on success reports the new
 * id through updateCountryIndex and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LadderRankingUI
{
	public class CountryOptionPopup : BasePopup
	{
		[Header("- Search")]
		[SerializeField] private UIInput	searchInput;
		[SerializeField] private CountryItem	searchResultItem;

		[Header("- Cur Info")]
		[SerializeField] private UISprite	curSprite;
		[SerializeField] private UILabel	curLabel;

		[Header("- List")]
		[SerializeField] private UIScrollView	scrollView;
		[SerializeField] private UIWrapContent	grid;

		private UIPanel scrollViewPanel;

		[Header("- List Item")]
		[SerializeField] private CountryItem	itemPrefab;
		[SerializeField] private int			itemCount;

		private CountryItem[]					itemList;
		private List<CountryProperty>			countryList;
		private List<CountryProperty>			allCountryList;
		private List<CountryProperty>			searchResultList;

		[Header( "- Country Code" )]
		[SerializeField] private int	minCode;
		[SerializeField] private int	maxCode;

		/// <summary>
		/// Stays -1 until Show sets it to the player's code.
		/// </summary>
		private int						curCountryCode = -1;
		private CountryProperty			countryProperty;
		private Action<int>				updateCountryIndex;

		private void Awake()
		{
			scrollViewPanel = scrollView.GetComponent<UIPanel>();
			itemList = new CountryItem[itemCount];
			for (int i = 0; i < itemList.Length; i++)
			{
				CountryItem item = ResourceManager.Instantiate(itemPrefab);
				item.name = string.Format("Item_{0:00}", i);
				item.transform.parent = grid.transform;
				item.transform.localScale = Vector3.one;
				item.AddClickEvent(OnClickCountry);
				itemList[i] = item;
			}

			if (null != searchResultItem)
				searchResultItem.AddClickEvent(OnClickCountry);

			allCountryList = new List<CountryProperty>();
			searchResultList = new List<CountryProperty>();
			allCountryList.AddRange(GameBridge.GetCountryList());
			// countryList refers to one of the two lists rather than copying it; searching only
			// swaps the reference.
			countryList = allCountryList;
		}

		public void OnClickCountry(CountryProperty _property)
		{
			countryProperty = _property;
			curSprite.spriteName = countryProperty.COUNTRY_RESOURCE;
			curLabel.text = countryProperty.GetCountryName();
		}

		public void UpdateUI()
		{
			// Puts the list panel one level above its parent panel so the list draws over the
			// popup.
			scrollViewPanel.depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
			grid.onInitializeItem += UpdateItemUI;

			UpdateListUI();
			curSprite.spriteName = countryProperty.COUNTRY_RESOURCE;
			curLabel.text        = countryProperty.GetCountryName();
		}

		void UpdateListUI()
		{
			// Only as many pooled rows are active as there are entries.
			for (int i = 0; i < itemList.Length; i++)
				itemList[i].gameObject.SetActive(i < countryList.Count);
			// Wrap indices count down from 0, so five countries give minIndex -4, and UpdateItemUI
			// negates them to 0..4.
			grid.minIndex = -(countryList.Count - 1);
			grid.SortAlphabetically();

			// When there are fewer entries than pooled rows, no wrapping is needed and scrolling
			// is kept inside the panel. Otherwise each clip move re-wraps the rows.
			if (countryList.Count < itemList.Length)
			{
				scrollView.restrictWithinPanel = true;
				scrollViewPanel.onClipMove = null;
			}
			else scrollViewPanel.onClipMove = OnClipMove;

			scrollView.ResetPosition();
		}

		private void OnClipMove(UIPanel _panel)
		{
			grid.WrapContent();
		}

		private void UpdateItemUI(GameObject _object, int _wrap, int _real)
		{
			// Negates the wrap index to a list position. Positions outside the list leave the row
			// as it was.
			_real = -_real;
			if (null != countryList && 0 <= _real && _real < countryList.Count)
				itemList[_wrap].UpdateUI(countryList[_real], (int)countryProperty.COUNTRY_ID);
		}

		public void OnClickSave()
		{
			// An unchanged choice just closes the popup without a request.
			if (curCountryCode != (int)countryProperty.COUNTRY_ID)
			{
				string msg = string.Format(StringTable.Get("TIER_COUNTRY_SELECT_ALERT"), countryProperty.GetCountryName());
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, msg, true, OnClickOK);
			}
			else
			{
				OnCloseClick();
			}
		}

		void OnClickOK()
		{
			WWWHelper.CountryEmblemMod((int)countryProperty.COUNTRY_ID, OnCountryEmblemMod);
		}

		bool OnCountryEmblemMod(WWWResponse.CountryEmblemMod _response)
		{
			// On failure the popup stays open with the pending choice.
			if (WWWError.IsSuccess(_response))
			{
				if(null != updateCountryIndex) updateCountryIndex((int)countryProperty.COUNTRY_ID);
				OnCloseClick();

				return true;
			}

			return false;
		}

		public void OnClickSearch()
		{
			if (!string.IsNullOrEmpty(searchInput.value))
			{
				// The result list is refilled in place. Empty input brings back the full list.
				GameBridge.FindCountrysByName(searchInput.value, ref searchResultList);
				countryList = searchResultList;
			}
			else
			{
				countryList = allCountryList;
			}

			UpdateListUI();
		}

		/// <summary>
		/// countryProperty must be set before UpdateUI, which reads it for the current display and
		/// the row ticks.
		/// </summary>
		public static void Show(int _myCountry, Action<int> OnUpdateCountry)
		{
			CountryOptionPopup popup = MainSystem.ui.main.Popup.CreatePopup<CountryOptionPopup>();
			popup.curCountryCode = _myCountry;
			popup.countryProperty = GameBridge.GetCountry(_myCountry);

			if(null != OnUpdateCountry) popup.updateCountryIndex += OnUpdateCountry;

			popup.UpdateUI();
		}
	}
}
