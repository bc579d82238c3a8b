using System;

namespace FriendsUI
{
	/// <summary>
	/// Field names, fenreto included, are the serialized names, so renaming one changes them.
	/// </summary>
	[Serializable]
	public struct FacebookFriendsListEdge
	{
		public UserFriendsEdge facebook;

		public PlayerIdNode[] fenreto;
	}
}
