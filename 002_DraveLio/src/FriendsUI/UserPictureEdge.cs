/*
 * Serializable wrapper holding one ProfilePictureSourceNode in its data field.
 */
using System;

namespace FriendsUI
{
	[Serializable]
	public struct UserPictureEdge
	{
		public ProfilePictureSourceNode data;
	}
}
