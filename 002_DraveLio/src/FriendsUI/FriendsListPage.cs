/*
 * A friends page whose refresh opens FriendsScreen in friends-list mode, plus a button that starts
 * connecting the Facebook channel through DraveLioDK.
 */
namespace FriendsUI
{
    using UnityEngine;

    public class FriendsListPage : BasePage
    {
        [SerializeField] private UIScrollView listScroll;

        public override void UpdateUI()
        {
            FriendsScreen.Open(this, PageEnum.FriendsList);
        }

        public void OnConnectFacebookClick()
        {
            DraveLioDK.ConnectChannel(DraveLio.Facebook.CHANNEL_CODE);
        }

        private void OnFacebookFriendClick()
        {

        }

        private void OnGameFriendClick()
        {

        }
    }
}
