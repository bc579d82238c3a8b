/*
 * Serializable user record holding string id, name and a UserPictureEdge picture.
 */
using System;

namespace FriendsUI
{
	[Serializable]
	public struct UserNode
	{
		public string id;

		public string name;

		public UserPictureEdge picture;
	}
}
