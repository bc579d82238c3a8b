/*
 * Refresh opens FriendsScreen in request-list mode for this page.
 */
namespace FriendsUI
{
    using UnityEngine;

    public class RequestListPage : BasePage
    {
        public override void UpdateUI()
        {
            FriendsScreen.Open(this, PageEnum.RequestList);
        }
    }
}
