/*
 * Holds the numeric message IDs for server-to-client RMI calls of the clan server, using the
 * Nettention.Proud RmiID type. There are 31 named constants, numbered one after another from 21001
 * to 21031, and a public array that collects them. Code that needs the whole set reads the array,
 * and code that needs one message uses the named constant.
 */
using Nettention.Proud;

#region

namespace ClanServerS2C
{
	internal class Common
	{
		/// <summary>
		/// IDs rise by one per message, so a new message after the last takes 21032 and needs a
		/// matching entry in RmiIDList.
		/// </summary>
		public const RmiID LoginResult = (RmiID)21001;
		public const RmiID CloseReason = (RmiID)21002;
		public const RmiID NewUser = (RmiID)21003;
		public const RmiID ChatRoomUserList = (RmiID)21004;
		public const RmiID Chat = (RmiID)21005;
		public const RmiID ChatList = (RmiID)21006;
		public const RmiID CardDonation = (RmiID)21007;
		public const RmiID CardDonationList = (RmiID)21008;
		public const RmiID CardDonor = (RmiID)21009;
		public const RmiID CardDonorList = (RmiID)21010;
		public const RmiID NewBattle = (RmiID)21011;
		public const RmiID BattleList = (RmiID)21012;
		public const RmiID RemoveBattle = (RmiID)21013;
		public const RmiID UpdateBattle = (RmiID)21014;
		public const RmiID MatchingServerInfo = (RmiID)21015;
		public const RmiID CreateBattleResult = (RmiID)21016;
		public const RmiID JoinBattleResult = (RmiID)21017;
		public const RmiID Pong = (RmiID)21018;
		public const RmiID StartCountDown = (RmiID)21019;
		public const RmiID SyncConnection = (RmiID)21020;
		public const RmiID CheckBattleResult = (RmiID)21021;
		public const RmiID UpdateMissionState = (RmiID)21022;
		public const RmiID SharingReplay = (RmiID)21023;
		public const RmiID SharingReplayList = (RmiID)21024;
		public const RmiID SharingReplayCount = (RmiID)21025;
		public const RmiID ChangeActiveStatusResult = (RmiID)21026;
		public const RmiID MemberBattleStart = (RmiID)21027;
		public const RmiID MemberNotBattle = (RmiID)21028;
		public const RmiID MemberBattleServerInfo = (RmiID)21029;
		public const RmiID UpdateBattle_NotFriendship = (RmiID)21030;
		public const RmiID BattleList_NotFriendship = (RmiID)21031;
		

		/// <summary>
		/// Lists each constant exactly once, in declaration order, so entry i holds ID 21001 + i.
		/// For example, entry 0 is LoginResult and entry 30 is BattleList_NotFriendship.
		/// </summary>
		public static RmiID[] RmiIDList = new RmiID[]
		{
			LoginResult,
			CloseReason,
			NewUser,
			ChatRoomUserList,
			Chat,
			ChatList,
			CardDonation,
			CardDonationList,
			CardDonor,
			CardDonorList,
			NewBattle,
			BattleList,
			RemoveBattle,
			UpdateBattle,
			MatchingServerInfo,
			CreateBattleResult,
			JoinBattleResult,
			Pong,
			StartCountDown,
			SyncConnection,
			CheckBattleResult,
			UpdateMissionState,
			SharingReplay,
			SharingReplayList,
			SharingReplayCount,
			ChangeActiveStatusResult,
			MemberBattleStart,
			MemberNotBattle,
			MemberBattleServerInfo,
			UpdateBattle_NotFriendship,
			BattleList_NotFriendship,
		};
	}
}

#endregion
