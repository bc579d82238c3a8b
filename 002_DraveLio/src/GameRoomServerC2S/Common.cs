/*
 * Defines thirty ProudNet remote method invocation identifiers as named RmiID constants, numbered
 * consecutively from 3001 to 3030, and repeats the same values in one array. Code can refer to a
 * single message by its constant name, while RmiIDList holds the whole set in ascending order for
 * code that needs every identifier at once. The constants and the array are kept separately, so a
 * change to one has to be made to the other by hand for them to stay in agreement.
 */
namespace GameRoomServerC2S
{
	/// <summary>
	/// Holds only static data, compile-time constants and one static array, and is internal, so it
	/// is visible only inside its own assembly.
	/// </summary>
	internal class Common
	{
		/// <summary>
		/// Each constant casts a plain integer to RmiID, and the values run without gaps from 3001
		/// here to 3030 for ReMatch_Response. Any identifier added here also needs a matching entry
		/// in RmiIDList for that list to stay complete.
		/// </summary>
		public const Nettention.Proud.RmiID LoginByHash = (Nettention.Proud.RmiID)3001;
		public const Nettention.Proud.RmiID LoginByWatch = (Nettention.Proud.RmiID)3002;
		public const Nettention.Proud.RmiID Demo_LoadingComplete = (Nettention.Proud.RmiID)3003;
		public const Nettention.Proud.RmiID AiCreateEntity = (Nettention.Proud.RmiID) 3004;
		public const Nettention.Proud.RmiID AiUpdateEntity = (Nettention.Proud.RmiID) 3005;
		public const Nettention.Proud.RmiID AiDestroyEntity = (Nettention.Proud.RmiID) 3006;
		public const Nettention.Proud.RmiID AiGoPosition = (Nettention.Proud.RmiID) 3007;
		public const Nettention.Proud.RmiID AiSetPosition = (Nettention.Proud.RmiID) 3008;
		public const Nettention.Proud.RmiID AiDeltaMove = (Nettention.Proud.RmiID) 3009;
		public const Nettention.Proud.RmiID AiAttackToTarget = (Nettention.Proud.RmiID) 3010;
		public const Nettention.Proud.RmiID AiSquadFormation = (Nettention.Proud.RmiID) 3011;
		public const Nettention.Proud.RmiID AiReviveEntity = (Nettention.Proud.RmiID) 3012;
		public const Nettention.Proud.RmiID AiWakeupEntity = (Nettention.Proud.RmiID) 3013;
		public const Nettention.Proud.RmiID AiFinishSkillEntity = (Nettention.Proud.RmiID) 3014;
		public const Nettention.Proud.RmiID AiPlayerSkillMode = (Nettention.Proud.RmiID)3015;
		public const Nettention.Proud.RmiID UseSkill = (Nettention.Proud.RmiID) 3016;
		public const Nettention.Proud.RmiID UsePositionSkill = (Nettention.Proud.RmiID) 3017;
		public const Nettention.Proud.RmiID ActivateAiCard = (Nettention.Proud.RmiID) 3018;
		public const Nettention.Proud.RmiID ActivatePlayerAiCard = (Nettention.Proud.RmiID) 3019;
		public const Nettention.Proud.RmiID ActivatePlayerAiControl = (Nettention.Proud.RmiID) 3020;
		public const Nettention.Proud.RmiID ResultGood = (Nettention.Proud.RmiID) 3021;
		public const Nettention.Proud.RmiID PingAlarm = (Nettention.Proud.RmiID) 3022;
		public const Nettention.Proud.RmiID EmotionAlarm = (Nettention.Proud.RmiID) 3023;
		public const Nettention.Proud.RmiID IntroComplete = (Nettention.Proud.RmiID) 3024;
		public const Nettention.Proud.RmiID Ping = (Nettention.Proud.RmiID)3025;
		 public const Nettention.Proud.RmiID RequestAllEntityList = (Nettention.Proud.RmiID) 3026;
		public const Nettention.Proud.RmiID GameRoomStatus = (Nettention.Proud.RmiID) 3027;
		public const Nettention.Proud.RmiID RequestGameOver =(Nettention.Proud.RmiID) 3028;
		public const Nettention.Proud.RmiID ReMatch_Request = (Nettention.Proud.RmiID)3029;
		public const Nettention.Proud.RmiID ReMatch_Response = (Nettention.Proud.RmiID)3030;


			/// <summary>
			/// Repeats 3001 through 3030 as literals instead of referencing the constants above, so
			/// editing a constant leaves this list unchanged. Entries are in ascending order, so an
			/// identifier's index is its value minus 3001; for example, UseSkill at 3016 sits at
			/// index 15.
			/// </summary>
			public static Nettention.Proud.RmiID[] RmiIDList = {
		(Nettention.Proud.RmiID)3001,
		(Nettention.Proud.RmiID)3002,
		(Nettention.Proud.RmiID)3003,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3004,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3005,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3006,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3007,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3008,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3009,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3010,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3011,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3012,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3013,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3014,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3015,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3016,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3017,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3018,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3019,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3020,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3021,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3022,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3023,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3024,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3025,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3026,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3027,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3028,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3029,
		(Nettention.Proud.RmiID) (Nettention.Proud.RmiID)3030
		
		};
	}
}
