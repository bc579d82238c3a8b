/*
 * Builds and sends client-to-server remote calls: each Proxy method packs a numeric call ID and
 * its arguments, in a fixed order, into a new Nettention.Proud.Message and hands it to RmiSend for
 * one host or several. Common holds the fourteen IDs, 20001 through 20014, both as named constants
 * and as the array that GetRmiIDList reports to the base RmiProxy. Every send method follows the
 * same path: create the message, copy SimplePacketMode from core, write the ID first, marshal the
 * arguments, then call RmiSend with the recipients, the caller's RmiContext and the same ID again.
 * The receiving side decodes by position, so the argument order and types here define each call's
 * message layout.
 */
namespace ClanServerC2S
{
	/// <summary>
	/// Shared ID table for the call set. A changed value must be matched wherever the call is
	/// decoded, or that call stops reaching its handler.
	/// </summary>
	internal class Common
	{
		/// <summary>
		/// Each constant is an integer cast to RmiID, and the values run consecutively from 20001
		/// to 20014 with no gaps. The Proxy methods below repeat these numbers as literals rather
		/// than reading the constants, so changing an ID means editing the constant, its RmiIDList
		/// entry and both overloads of the matching method.
		/// </summary>
		public const Nettention.Proud.RmiID LoginToClanServer = (Nettention.Proud.RmiID)20001;
		public const Nettention.Proud.RmiID Chat = (Nettention.Proud.RmiID)20002;
		public const Nettention.Proud.RmiID CreateBattle = (Nettention.Proud.RmiID)20003;
		public const Nettention.Proud.RmiID JoinBattle = (Nettention.Proud.RmiID)20004;
		public const Nettention.Proud.RmiID CancelBattle = (Nettention.Proud.RmiID)20005;
		public const Nettention.Proud.RmiID Ping = (Nettention.Proud.RmiID)20006;
		public const Nettention.Proud.RmiID RequestHistory = (Nettention.Proud.RmiID)20007;
		public const Nettention.Proud.RmiID SyncConnection = (Nettention.Proud.RmiID)20008;
		public const Nettention.Proud.RmiID CheckBattle = (Nettention.Proud.RmiID)20009;
		public const Nettention.Proud.RmiID RequesetMatchingServerInfo = (Nettention.Proud.RmiID)20010;
		public const Nettention.Proud.RmiID ClanEmotion = (Nettention.Proud.RmiID)20011;
		public const Nettention.Proud.RmiID CardDonorList = (Nettention.Proud.RmiID)20012;
		public const Nettention.Proud.RmiID ChangeActiveStatus = (Nettention.Proud.RmiID)20013;
		public const Nettention.Proud.RmiID WatchBattle = (Nettention.Proud.RmiID)20014;
		/// <summary>
		/// Lists the same fourteen IDs in the same order as the constants above. GetRmiIDList
		/// returns this array, so a new call needs its ID appended here as well as declared as a
		/// constant, or it is not among the IDs the proxy reports.
		/// </summary>
		public static Nettention.Proud.RmiID[] RmiIDList = new Nettention.Proud.RmiID[]{
			(Nettention.Proud.RmiID)20001,
			(Nettention.Proud.RmiID)20002,
			(Nettention.Proud.RmiID)20003,
			(Nettention.Proud.RmiID)20004,
			(Nettention.Proud.RmiID)20005,
			(Nettention.Proud.RmiID)20006,
			(Nettention.Proud.RmiID)20007,
			(Nettention.Proud.RmiID)20008,
			(Nettention.Proud.RmiID)20009,
			(Nettention.Proud.RmiID)20010,
			(Nettention.Proud.RmiID)20011,
			(Nettention.Proud.RmiID)20012,
			(Nettention.Proud.RmiID)20013,
			(Nettention.Proud.RmiID)20014,
		};
	}

	/// <summary>
	/// Sender side of the call set. Each call has two overloads: one takes a single HostID and
	/// wraps it in a one-element array, and the other passes an array of recipients straight
	/// through. Apart from that their bodies are identical, so any change to one must be mirrored
	/// in the other.
	/// </summary>
	internal class Proxy : Nettention.Proud.RmiProxy
	{
		public const string RmiName_LoginToClanServer = "";
		public const string RmiName_Chat = "";
		public const string RmiName_CreateBattle = "";
		public const string RmiName_JoinBattle = "";
		public const string RmiName_CancelBattle = "";
		public const string RmiName_Ping = "";
		public const string RmiName_RequestHistory = "";
		public const string RmiName_SyncConnection = "";
		public const string RmiName_CheckBattle = "";
		public const string RmiName_RequesetMatchingServerInfo = "";
		public const string RmiName_ClanEmotion = "";
		public const string RmiName_CardDonorList = "";
		public const string RmiName_ChangeActiveStatus = "";
		public const string RmiName_WatchBattle = "";

		public const string RmiName_First = "";

		/// <summary>
		/// After ID 20001, writes six fields in this order: hash (string), usn (long), nick
		/// (string), time_stamp (string), clanNo (long), clanMemberGrade (int). The result is
		/// whatever RmiSend returns for the one-element recipient array built from remote.
		/// </summary>
		public bool LoginToClanServer(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string @hash, long @usn, string @nick, string @time_stamp, long @clanNo, int @clanMemberGrade)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			// Read from core on every call rather than cached, so each message follows the mode
			// core reports at the moment the message is built.
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20001;
			// The ID goes first so the receiver can choose the handler before it reads any
			// argument. Writing an argument ahead of it would shift every field that follows.
			__msgToSend.Write(__rmiID);
			// Arguments are written strictly in parameter order. The receiving side must read the
			// same types in the same order, so inserting, removing or swapping a Write here
			// changes the layout of this call.
			Nettention.Proud.Marshaler.Write(__msgToSend, @hash);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @nick);
			Nettention.Proud.Marshaler.Write(__msgToSend, @time_stamp);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanNo);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanMemberGrade);
			// The ID is passed again alongside the message and must equal the value written at the
			// start of the message.
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20001);
		}

		/// <summary>
		/// Multi-recipient form: the message is built once and the caller's array goes to RmiSend
		/// unchanged, so every listed host is addressed with identical contents.
		/// </summary>
		public bool LoginToClanServer(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string @hash, long @usn, string @nick, string @time_stamp, long @clanNo, int @clanMemberGrade)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20001;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @hash);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @nick);
			Nettention.Proud.Marshaler.Write(__msgToSend, @time_stamp);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanNo);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanMemberGrade);
			// Uses the same ID literal as the single-host overload, and the two must stay equal.
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20001);
		}

		/// <summary>
		/// Writes two fields after ID 20002: msg as a string, then leaderCardId as an int.
		/// </summary>
		public bool Chat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string @msg, int @leaderCardId)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20002;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @msg);
			Nettention.Proud.Marshaler.Write(__msgToSend, @leaderCardId);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20002);
		}

		public bool Chat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string @msg, int @leaderCardId)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20002;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @msg);
			Nettention.Proud.Marshaler.Write(__msgToSend, @leaderCardId);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20002);
		}

		/// <summary>
		/// After ID 20003, the layout is mode followed by deck_id as an int.
		/// </summary>
		public bool CreateBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eMatchMode @mode, int @deck_id)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20003;
			__msgToSend.Write(__rmiID);
			// eMatchMode is written through grmar.Write rather than Nettention.Proud.Marshaler, so
			// its encoding is whatever that overload produces. The receiving side must decode it
			// the same way.
			grmar.Write(__msgToSend, @mode);
			Nettention.Proud.Marshaler.Write(__msgToSend, @deck_id);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20003);
		}

		public bool CreateBattle(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eMatchMode @mode, int @deck_id)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20003;
			__msgToSend.Write(__rmiID);
			grmar.Write(__msgToSend, @mode);
			Nettention.Proud.Marshaler.Write(__msgToSend, @deck_id);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20003);
		}

		/// <summary>
		/// Writes three fields after ID 20004: battleKey (long), deck_id (int) and team (int).
		/// deck_id is second here but last in CreateBattle, so the two layouts are not
		/// interchangeable even though both carry it.
		/// </summary>
		public bool JoinBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long @battleKey, int @deck_id, int @team)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20004;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @battleKey);
			Nettention.Proud.Marshaler.Write(__msgToSend, @deck_id);
			Nettention.Proud.Marshaler.Write(__msgToSend, @team);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20004);
		}

		public bool JoinBattle(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long @battleKey, int @deck_id, int @team)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20004;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @battleKey);
			Nettention.Proud.Marshaler.Write(__msgToSend, @deck_id);
			Nettention.Proud.Marshaler.Write(__msgToSend, @team);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20004);
		}

		/// <summary>
		/// Takes no arguments. The message holds only ID 20005, so the call itself is the whole
		/// signal.
		/// </summary>
		public bool CancelBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20005;
			__msgToSend.Write(__rmiID);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20005);
		}

		public bool CancelBattle(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20005;
			__msgToSend.Write(__rmiID);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20005);
		}

		/// <summary>
		/// A single int, clientKey, follows ID 20006.
		/// </summary>
		public bool Ping(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int @clientKey)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20006;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clientKey);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20006);
		}

		public bool Ping(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int @clientKey)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20006;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clientKey);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20006);
		}

		/// <summary>
		/// historyType, an eClanHistoryType, is the only field after ID 20007. Like mode in
		/// CreateBattle, it goes through grmar.Write.
		/// </summary>
		public bool RequestHistory(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eClanHistoryType @historyType)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20007;
			__msgToSend.Write(__rmiID);
			grmar.Write(__msgToSend, @historyType);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20007);
		}

		public bool RequestHistory(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eClanHistoryType @historyType)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20007;
			__msgToSend.Write(__rmiID);
			grmar.Write(__msgToSend, @historyType);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20007);
		}

		/// <summary>
		/// Writes hash, usn, time_stamp and clanNo after ID 20008, which is LoginToClanServer's
		/// layout with nick and clanMemberGrade removed. The third field here is time_stamp but is
		/// nick in the login call, so a reader for one layout misplaces the fields of the other.
		/// </summary>
		public bool SyncConnection(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string @hash, long @usn, string @time_stamp, long @clanNo)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20008;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @hash);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @time_stamp);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanNo);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20008);
		}

		public bool SyncConnection(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string @hash, long @usn, string @time_stamp, long @clanNo)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20008;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @hash);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @time_stamp);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanNo);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20008);
		}

		/// <summary>
		/// Only battleKey, a long, follows ID 20009. It has the same type and position as the first
		/// field of JoinBattle.
		/// </summary>
		public bool CheckBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long @battleKey)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20009;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @battleKey);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20009);
		}

		public bool CheckBattle(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long @battleKey)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20009;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @battleKey);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20009);
		}

		/// <summary>
		/// Takes no arguments. The message holds only ID 20010.
		/// </summary>
		public bool RequesetMatchingServerInfo(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20010;
			__msgToSend.Write(__rmiID);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20010);
		}

		public bool RequesetMatchingServerInfo(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20010;
			__msgToSend.Write(__rmiID);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20010);
		}

		/// <summary>
		/// After ID 20011, writes clanEmotion and then leaderCardId, both as int. Chat ends with
		/// the same leaderCardId field but begins with a string, so only the ID keeps the two apart
		/// on the receiving side.
		/// </summary>
		public bool ClanEmotion(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int @clanEmotion, int @leaderCardId)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20011;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanEmotion);
			Nettention.Proud.Marshaler.Write(__msgToSend, @leaderCardId);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20011);
		}

		public bool ClanEmotion(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int @clanEmotion, int @leaderCardId)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20011;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @clanEmotion);
			Nettention.Proud.Marshaler.Write(__msgToSend, @leaderCardId);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20011);
		}

		/// <summary>
		/// Takes no arguments. The message holds only ID 20012.
		/// </summary>
		public bool CardDonorList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20012;
			__msgToSend.Write(__rmiID);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20012);
		}

		public bool CardDonorList(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20012;
			__msgToSend.Write(__rmiID);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20012);
		}

		/// <summary>
		/// After ID 20013, writes usn as a long and then status as an int. For example,
		/// ChangeActiveStatus(host, ctx, 5, 1) produces ID 20013, the long 5 and the int 1, in that
		/// order. A reader expecting an int first would misread both fields.
		/// </summary>
		public bool ChangeActiveStatus(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long @usn, int @status)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20013;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @status);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20013);
		}

		public bool ChangeActiveStatus(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long @usn, int @status)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20013;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @usn);
			Nettention.Proud.Marshaler.Write(__msgToSend, @status);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20013);
		}

		/// <summary>
		/// A single long, targetUsn, follows ID 20014, which is the highest ID in Common.
		/// </summary>
		public bool WatchBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long @targetUsn)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20014;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @targetUsn);
			return RmiSend(new Nettention.Proud.HostID[1] { remote }, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20014);
		}

		/// <summary>
		/// Array overload of the last call. As with every pair, it differs from the single-host
		/// form only in passing remotes straight to RmiSend.
		/// </summary>
		public bool WatchBattle(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long @targetUsn)
		{
			Nettention.Proud.Message __msgToSend = new Nettention.Proud.Message();
			__msgToSend.SimplePacketMode = core.IsSimplePacketMode();
			var __rmiID = (Nettention.Proud.RmiID)20014;
			__msgToSend.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msgToSend, @targetUsn);
			return RmiSend(remotes, rmiContext, __msgToSend, string.Empty, (Nettention.Proud.RmiID)20014);
		}

		/// <summary>
		/// Overrides the base RmiProxy member by returning Common.RmiIDList. The IDs reported for
		/// this proxy are therefore exactly that array, 20001 to 20014, and they track any edit
		/// made to it.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList()
		{
			return Common.RmiIDList;
		}
	}
}
