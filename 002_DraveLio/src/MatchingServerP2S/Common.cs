/*
 * Declares five RMI message IDs and a table listing them in declaration order, so a stub or proxy
 * for this protocol can report every ID it handles.
 */
using Nettention.Proud;

namespace MatchingServerP2S
{
	 // Common declaration between client and server.
	 internal class Common
	{
		/// <summary>
		/// Each ID is 9000 plus its position, giving 9001 for CreateRoomResult through 9005 for
		/// RemoveUser.
		/// </summary>
		public const Nettention.Proud.RmiID CreateRoomResult=(Nettention.Proud.RmiID)(9000+1);
		public const Nettention.Proud.RmiID MyInfo=(Nettention.Proud.RmiID)(9000+2);
		public const Nettention.Proud.RmiID RoomList=(Nettention.Proud.RmiID)(9000+3);
		public const Nettention.Proud.RmiID RemoveMatch=(Nettention.Proud.RmiID)(9000+4);
		public const Nettention.Proud.RmiID RemoveUser=(Nettention.Proud.RmiID)(9000+5);
		/// <summary>
		/// This array must hold every constant above; an ID left out of it is not part of the
		/// reported set.
		/// </summary>
		public static Nettention.Proud.RmiID[] RmiIDList = new Nettention.Proud.RmiID[]{
			CreateRoomResult,
			MyInfo,
			RoomList,
			RemoveMatch,
			RemoveUser,
		};
	}
}
