/*
 * Assigns the server-to-client remote method IDs used with ProudNet's RmiID type, numbered
 * consecutively from 4001 to 4029, one constant per message. RmiIDList repeats all 29 constants in
 * ascending ID order, so an entry's index plus 4001 gives its ID: index 0 is LoginResult at 4001
 * and index 28 is GameOver_WatchUser at 4029. A new message needs the next unused number and must
 * be appended at the matching position at the end of the list, or that index-to-ID relation
 * breaks.
 */
using Nettention.Proud;

namespace GameRoomServerS2C
{
	internal class Common
	{
		/// <summary>
		/// Each value is cast from a plain integer, and two constants sharing a number would make
		/// their messages indistinguishable, so the numbers must stay unique within this block.
		/// </summary>
		public const RmiID LoginResult = (RmiID)(4001);
		public const RmiID JoinRoomResult = (RmiID)(4002);
		public const RmiID JoinNewPlayerNotify = (RmiID)(4003);
		public const RmiID ExitRoomNotify = (RmiID)(4004);
		public const RmiID ResultGoodResult = (RmiID)(4005);
		public const RmiID ResultGoodNotify = (RmiID)(4006);
		public const RmiID AiCreateEntity = (RmiID)(4007);
		public const RmiID AiUpdateEntity = (RmiID)(4008);
		public const RmiID AiDestroyEntity = (RmiID)(4009);
		public const RmiID Demo_StartGame = (RmiID)(4010);
		public const RmiID LoadLevel = (RmiID)(4011);
		public const RmiID GameOver = (RmiID)(4012);
		public const RmiID CanceledMatching = (RmiID)(4013);
		public const RmiID GameOverDetail = (RmiID)(4014);
		public const RmiID GameRoomDestroyed = (RmiID)(4015);
		public const RmiID ReconnectData = (RmiID)(4016);
		public const RmiID PingAlarmNotify = (RmiID)(4017);
		public const RmiID EmotionAlarmNotify = (RmiID)(4018);
		public const RmiID AiUpdateMergePacket = (RmiID)(4019);  //AI 엔티티 복수 업데이트 메시지 
		public const RmiID IntroStart = (RmiID)(4020);
		public const RmiID LevelResourceData = (RmiID)(4021);
		public const RmiID Pong = (RmiID)(4022);
		public const RmiID InvalidGameRoom = (RmiID)(4023);
		public const RmiID GameRoomStatus = (RmiID)(4024);
		public const RmiID CloseReason = (RmiID)(4025); // 연결 종료 이유 통보
		public const RmiID ReMatch_Request = (RmiID)(4026);
		public const RmiID ReMatch_Response = (RmiID)(4027);
		public const RmiID ReMatch_MatchingServerInfo = (RmiID)(4028);
		public const RmiID GameOver_WatchUser = (RmiID)(4029);
		
		/// <summary>
		/// rmi of this class in the order of RMI ID.
		/// </summary>
		public static RmiID[] RmiIDList = {
			LoginResult,
			JoinRoomResult,
			JoinNewPlayerNotify,
			ExitRoomNotify,
			ResultGoodResult,
			ResultGoodNotify,
			AiCreateEntity,
			AiUpdateEntity,
			AiDestroyEntity,
			Demo_StartGame,
			LoadLevel,
			GameOver,
			CanceledMatching,
			GameOverDetail,
			GameRoomDestroyed,
			ReconnectData,
			PingAlarmNotify,
			EmotionAlarmNotify,
			AiUpdateMergePacket,
			IntroStart,
			LevelResourceData,
			Pong,
			InvalidGameRoom,
			GameRoomStatus,
			CloseReason,
			ReMatch_Request,
			ReMatch_Response,
			ReMatch_MatchingServerInfo,
			GameOver_WatchUser,
		};
	}
}
