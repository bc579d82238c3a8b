/*
 * Tooltip listing a card's stats between two levels, reusing pooled StatItem rows across updates.
 */
using UnityEngine;

using System.Collections.Generic;

public class StatTooltip : CommonTooltip
{
	List< StatItem > itemList = new List<StatItem>();

	[SerializeField] UILabel infoAreaNameLabel;
	[SerializeField] StatItem listAreaPrefab;
	[SerializeField] UIGrid listAreaGrid;
	[SerializeField] UITable listAreaTable;

	public void UpdateUI( CardMinionLevelStatData _target )
	{
		CardStatListData curtList = new CardStatListData( _target.CardId, _target.LevelFrom, _target.LevelTo,
		_target.IsUpgrade );
		infoAreaNameLabel.text = StringTable.GetCardName( _target.CardId );
		int i = 0;
		// Loops over the larger of pool size and stat count: extra rows are hidden, missing rows
		// are instantiated under the grid. Example: 5 pooled and 3 stats reuse rows 0 to 2 and
		// hide 3 and 4; 2 pooled and 3 stats add one row.
		int iMax = Mathf.Max( itemList.Count, curtList.Count );

		for ( i = 0; i < iMax; i++ )
		{
			if ( i < curtList.Count )
			{
				CardStatData data = curtList[ i ];
				StatItem item = null;

				if ( i >= itemList.Count )
				{
					item = ResourceManager.Instantiate<StatItem>( listAreaPrefab );
					item.transform.parent = listAreaGrid.transform;
					item.transform.localScale = Vector3.one;
					itemList.Add( item );
				}
				else
				{
					item = itemList[ i ];
				}

				item.gameObject.SetActive( true );
				item.UpdateUI( data );
			}
			else
			{
				itemList[ i ].gameObject.SetActive( false );
			}
		}

		listAreaGrid.Reposition();
		listAreaTable.Reposition();
	}

	public void SetTop()
	{
		// SetTop and SetBottom only switch the table's pivot and cell alignment between the
		// bottom-left and top-left corners.
		listAreaTable.pivot = UIWidget.Pivot.BottomLeft;
		listAreaTable.cellAlignment = UIWidget.Pivot.BottomLeft;
	}

	public void SetBottom()
	{
		listAreaTable.pivot = UIWidget.Pivot.TopLeft;
		listAreaTable.cellAlignment = UIWidget.Pivot.TopLeft;
	}
}
