/*
 * Friends screen pages, with None at 0 as the default.
 */
namespace FriendsUI
{
	public enum PageEnum
	{
		None,
		FriendsList,
		AddFriends,
		RequestList,
		InviteFriends
	}
}
