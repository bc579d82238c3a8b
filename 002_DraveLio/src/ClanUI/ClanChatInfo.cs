/*
 * Turns clan chat, donation and battle packets into one display record: who sent it, when, the
 * message text, its message type and the row layout (prefab type) used to draw it. The chat packet
 * constructor runs GetMessageType first, then GetPrefabType and SetMessage. Both of those read
 * messageType, so that order must stay. Left and right layouts are chosen by comparing the sender
 * with the local user's number.
 */
using UnityEngine;

namespace ClanUI
{
	public class ClanChatInfo
	{
		public long usn;
		public string nickName;
		public MemberStatus grade;
		public long groupCode;
		public long date;
		public string message;
		public long battleKey;
		public MessageType messageType;
		public ChatPrefabType prefabType;
		public int leaderID;

		public string Status
		{
			get 
			{
				// Leader and Staff get their own labels; any other grade shows the plain member
				// label.
				switch (grade)
				{
					case MemberStatus.Leader:
						return StringTable.Get("CLAN_ALL_MEMBER_LEADER");
					case MemberStatus.Staff:
						return StringTable.Get("CLAN_ALL_MEMBER_VICE");
					default:
						return StringTable.Get("CLAN_ALL_MEMBER_MEMBER");
				}
			}
		}

		/// <summary>
		/// Raw chat type from the packet; stays -1 for donation and battle records.
		/// </summary>
		public int orgChatType = -1;

		public ClanChatInfo() {}

		public ClanChatInfo(PktCardDonationInfo info)
		{
			// Donation records carry only the sender and time; the message text stays null.
			usn = info.usn;
			date = info.timestamp;
			messageType = MessageType.Chat_Donation;
			if (usn == MainSystem.user.Usn)
			{
				prefabType = ChatPrefabType.Donation_Right;
			}
			else
			{
				prefabType = ChatPrefabType.Donation_Left;
			}
		}

		/// <summary>
		/// The layouts match what GetPrefabType gives each message type, so keep both in step.
		/// </summary>
		public ClanChatInfo(PktClanMemberBattleInfo info)
		{
			battleKey = info.battleKey;
			date = info.timestamp;
			if (info.mode == eMatchMode.Clan_1vs1)
			{
				messageType = MessageType.Chat_Battle_1vs1;
				prefabType = ChatPrefabType.Battle_1vs1;
			}
			else if (info.mode == eMatchMode.Clan_2vs2)
			{
				messageType = MessageType.Chat_Battle_2vs2;
				prefabType = ChatPrefabType.Battle_2vs2;
			}
			else if (info.mode == eMatchMode.Arcade_1vs1)
			{
				messageType = MessageType.Chat_Arcade_1vs1;
				prefabType = ChatPrefabType.Battle_1vs1;
			}
			else if (info.mode == eMatchMode.Arcade_2vs2)
			{
				messageType = MessageType.Chat_Arcade_2vs2;
				prefabType = ChatPrefabType.Team_Battle;
			}
			else if (info.mode == eMatchMode.Arcade_FreeMatch)
			{
				messageType = MessageType.Chat_Arcade_FreeMatch;
				prefabType = ChatPrefabType.Battle_1vs1;
			}
			else
			{
				messageType = MessageType.Chat_Team_Battle;
				prefabType = ChatPrefabType.Team_Battle;
			}
		}

		public ClanChatInfo(PktChatInfo info)
		{
			usn = info.usn;
			// The nickname is URL-decoded and has the guest word stripped before it is stored.
			nickName = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(info.nick));
			grade = (MemberStatus)info.clanMemberGrade;
			date = info.timestamp;
			leaderID = info.leaderCardId;
			orgChatType = (int)info.chatType;
			messageType = GetMessageType(info.chatType);
			// This decoded text is kept for normal chat; SetMessage replaces it for notice and
			// emoticon types.
			message = WWWHelper.UrlDecode(info.chatMsg);
			prefabType = GetPrefabType(messageType, usn);
			SetMessage(info);
		}

		public MessageType GetMessageType(eChatType type)
		{
			switch (type)
			{
				case eChatType.Chat_UserClanJoinReq:
					return MessageType.Chat_NewApplicant;
				case eChatType.Chat_Join:
					// Join and nickname change also flag the user data for refresh, so calling
					// this has a side effect beyond the mapping.
					MainSystem.user.NeedToUpdateData = true;
					return MessageType.Chat_Join;
				case eChatType.Chat_Exit:
					return MessageType.Chat_Exit;
				case eChatType.Chat_Kick:
					return MessageType.Chat_Kick;
				case eChatType.Chat_GradeChange:
					return MessageType.Chat_GradeChange;
				case eChatType.Chat_AutoGradeChange:
					return MessageType.Chat_AutoGradeChange;
				case eChatType.Chat_ClanInfoModify:
					return MessageType.Chat_ClanInfoModify;
				case eChatType.Chat_UserNickChange:
					MainSystem.user.NeedToUpdateData = true;
					return MessageType.Chat_UserNickChange;
				case eChatType.Chat_Normal:
					return MessageType.Chat_Normal;
			}

			// 이모티콘
			if ((int)type >= 100 && (int)type <= 199)
			{
				return MessageType.Chat_Emoticon;
			}

			return MessageType.Chat_Normal;
		}

		public void SetMessage(PktChatInfo info)
		{
			string msg = string.Empty;
			switch (messageType)
			{
				case MessageType.Chat_Join:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_JOIN");
					message = string.Format(msg, nickName);
					break;
				case MessageType.Chat_Exit:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_OUT");
					message = string.Format(msg, nickName);
					break;
				case MessageType.Chat_Kick:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_KICK");
					message = string.Format(msg, nickName);
					break;
				case MessageType.Chat_GradeChange:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_CHANGE_MEMBER");
					// Grade change notices fill in the nickname and the new position taken from
					// grade.
					message = string.Format(msg, nickName, StringTable.GetClanPosition(grade));
					break;
				case MessageType.Chat_AutoGradeChange:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_AUTOCHANGE_MEMBER");
					message = string.Format(msg, nickName, StringTable.GetClanPosition(grade));
					break;
				case MessageType.Chat_Emoticon:
					// The emoticon is carried as the chat type's name, or as its number when the
					// value is not a named member.
					message = info.chatType.ToString();
					break;
				case MessageType.Chat_UserNickChange:
					msg = StringTable.Get("CLAN_MSG_CHAT_NOTICE_CHANGE_NICKNAME", "{0} 님의 닉네임이 {1} 로 변경 되었습니다.");
					// For a nickname change, chatMsg holds the previous nickname, which fills {0},
					// with the current nickname as {1}.
					string befNickname = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(info.chatMsg));
					message = string.Format(msg, befNickname, nickName);
					
					break;
			}
		}

		public static ChatPrefabType GetPrefabType(MessageType messageType, long usn)
		{
			switch (messageType)
			{
				case MessageType.Chat_Join:
				case MessageType.Chat_Exit:
				case MessageType.Chat_Kick:
				case MessageType.Chat_GradeChange:
				case MessageType.Chat_AutoGradeChange:
				case MessageType.Chat_UserNickChange:
					// Membership notices use the shared notice row whoever the sender is.
					return ChatPrefabType.Notice;
				case MessageType.Chat_Normal:
					if (usn == MainSystem.user.Usn)
						return ChatPrefabType.Chat_Right;
					else
						return ChatPrefabType.Chat_Left;
				case MessageType.Chat_Battle_1vs1:
				case MessageType.Chat_Arcade_1vs1:
				case MessageType.Chat_Arcade_FreeMatch:
					return ChatPrefabType.Battle_1vs1;
				case MessageType.Chat_Battle_2vs2:
					return ChatPrefabType.Battle_2vs2;
				case MessageType.Chat_Team_Battle:
				case MessageType.Chat_Arcade_2vs2:
					return ChatPrefabType.Team_Battle;
				case MessageType.Chat_Emoticon:
					if (usn == MainSystem.user.Usn)
						return ChatPrefabType.Emoticon_Right;
					else
						return ChatPrefabType.Emoticon_Left;
				// Types not listed here, such as new applicant, clan info change and donation, get
				// None.
				default:
					return ChatPrefabType.None;
			}
		}
	}
}
