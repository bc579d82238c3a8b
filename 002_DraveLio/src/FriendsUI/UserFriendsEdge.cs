/*
 * Serializable wrapper whose data field holds an array of UserNode entries.
 */
using System;

namespace FriendsUI
{
	[Serializable]
	public struct UserFriendsEdge
	{
		public UserNode[] data;
	}
}
