/*
 * One row of a country list. It shows a flag sprite and a name, is ticked when the country id
 * equals the selected index, and on click passes its stored property to every subscribed handler.
 * Null handlers are ignored.
 */
using System;
using UnityEngine;

namespace LadderRankingUI
{
	public class CountryItem : MonoBehaviour
	{
		[SerializeField] private UISprite	countrySprite;
		[SerializeField] private UILabel	countryNameLabel;
		[SerializeField] private UIToggle	selectToggle;

		private event Action<CountryProperty> OnClickEvent;

		private CountryProperty property;

		public void UpdateUI(CountryProperty _property, int _selectIndex)
		{
			property = _property;
			countrySprite.spriteName = _property.COUNTRY_RESOURCE;
			countryNameLabel.text = _property.GetCountryName();
			selectToggle.value = _selectIndex == (int)_property.COUNTRY_ID;
		}

		public void AddClickEvent(Action<CountryProperty> _onClickEvent)
		{
			if (null != _onClickEvent)
				OnClickEvent += _onClickEvent;
		}

		public void OnClick()
		{
			if (null != OnClickEvent)
				OnClickEvent(property);
		}
	}
}
