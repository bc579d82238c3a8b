/*
 * Add-friends tab page that hands the typed search text to FriendsScreen on submit or click, and
 * registers itself with FriendsScreen when refreshed.
 */
using UnityEngine;

namespace FriendsUI
{
	public class AddFriendsPage : BasePage
	{
		[SerializeField]
		UIInput searchInput = null;

		public override void UpdateUI()
		{
			FriendsScreen.Open(this, PageEnum.AddFriends);
		}

		public void OnInputSubmit()
		{
			FriendsScreen.Search(searchInput.value);
		}

		public void OnSearchClick()
		{
			FriendsScreen.Search(searchInput.value);
		}
		void SearchUser(string _name)
		{
			// The callback returns false when WWWError reports the response unsuccessful, and true
			// otherwise.
			WWWHelper.SearchPlayerByNick(_name, (_response) =>
			{
				if (!WWWError.IsSuccess(_response))
				{
					return false;
				}

				return true;
			});
		}
	}
}
