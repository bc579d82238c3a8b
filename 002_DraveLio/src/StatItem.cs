/*
 * Shows one card stat row (localized name, icon, value text) and reports clicks through
 * OnClickEvent.
 */
using UnityEngine;


public class StatItem : MonoBehaviour
{
	public CardStatData Data { get; private set; }

	[SerializeField] UILabel nameLabel;
	[SerializeField] UISprite iconSprite;
	[SerializeField] UILabel valueLabel;
	[SerializeField] Color increaseColor = Color.white;
	[SerializeField] string increaseFormat = string.Empty;
	[SerializeField] GameObject detailToggle;

	public event System.Action<StatItem> OnClickEvent;

	public void UpdateUI( CardStatData _data )
	{
		Data = _data;
		nameLabel.text = StringTable.Get( Data.Key );
		iconSprite.spriteName = Data.Icon;

		if ( Data.IsIncreased )
		{
			// increaseFormat receives the current value, the color as a 24-bit NGUI color code and
			// the next value as placeholders 0, 1 and 2.
			valueLabel.text = string.Format( increaseFormat, Data.Current, NGUIText.EncodeColor24(increaseColor),
				Data.Next );
		}
		else
		{
			valueLabel.text = Data.Current;
		}

		// The detail toggle appears only for minion-level stat data.
		detailToggle.SetActive( _data is CardMinionLevelStatData );
	}

	void OnClick()
	{
		if ( null != OnClickEvent )
		{
			OnClickEvent( this );
		}
	}
}
