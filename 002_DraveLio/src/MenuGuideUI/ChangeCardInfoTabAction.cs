/*
 * Guide step that switches an open card command popup under the main popup root to the configured
 * tab; nothing happens if none is open.
 */
using UnityEngine;

namespace MenuGuideUI
{
	public class ChangeCardInfoTabAction : BaseAction
	{
		[SerializeField]
		private CardCommandPopup.TAB_TYPE type = CardCommandPopup.TAB_TYPE.LEADER_TRAINING;

		public override Coroutine DoAction( )
		{
			CardCommandPopup _cardCommandPopup = MainSystem.ui.main.Popup.GetComponentInChildren< CardCommandPopup >( );
			if(_cardCommandPopup != null)
			{
				_cardCommandPopup.OnToggle_TabType( type );
			}
			return null;
		}
	}
}
