/*
 * A page with no refresh work, whose invite button shows a toast when the Facebook channel is not
 * connected.
 */
namespace FriendsUI
{
    using UnityEngine;

    public class InviteFriendsPage : BasePage
    {
        public override void UpdateUI()
        {
        }

        public void OnInviteFacebookFriendClick()
        {
            if (!DraveLioDK.IsChannelConnected(DraveLio.Facebook.CHANNEL_CODE))
            {
                MainSystem.ui.main.Popup.CreateToast("TEXT_KEY");
            }
        }
    }
}
