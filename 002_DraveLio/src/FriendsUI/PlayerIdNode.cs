/*
 * Serializable pair of channel id and player id strings, names kept as serialized.
 */
using System;

namespace FriendsUI
{
	[Serializable]
	public struct PlayerIdNode
	{
		public string channel_id;

		public string player_id;
	}
}
