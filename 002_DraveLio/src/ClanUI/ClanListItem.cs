/*
 * One row of the clan list: UpdateUI keeps the ClanInfo and shows its name, leader, member count,
 * country and join type.
 */
using UnityEngine;
using DraveLio;

namespace ClanUI
{
	public class ClanListItem : UICustomScrollItem
	{
		public UILabel			clanName;
		public UILabel			leaderName;
		public UILabel			persons;
		public UISprite			contry;
		public UILabel			joinType;
		public ClanInfo			data;

        [SerializeField]
		private ClanListPage	eventListener;

		public void UpdateUI(ClanInfo info)
		{
			this.data = info;
			clanName.text 		= info.clanName;
			leaderName.text 	= info.leaderName;
			persons.text 		= info.Persons;
			contry.spriteName 	= info.ContryIconName;		
			switch (info.joinType)
			{
			case JoinEnum.APPROVE:
				this.joinType.text = StringTable.Get("CLAN_MENU_JOIN_WAY_APPROVAL");
				break;
			case JoinEnum.IMMEDIATE:
				this.joinType.text = StringTable.Get("CLAN_MENU_JOIN_WAY_NOW");
				break;
			default:
				this.joinType.text = StringTable.Get("CLAN_MENU_JOIN_WAY_UNABLE");
				break;
			}
		}

		/// <summary>
		/// A row already marked with a pending request forwards to the cancel handler, and other
		/// rows go to the join handler. With no listener the click does nothing.
		/// </summary>
		public void OnButtonClick()
		{
			if (eventListener == null)
			{
				return;
			}

			if(this.data.isReqest)
			{
				this.eventListener.OnClickJoinCancelBTN(this);
			}
			else
			{
				this.eventListener.OnClickJoinBTN(this);	
			}
		}
	}
}
