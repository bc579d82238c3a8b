/*
 * Message kinds for the clan chat feed, numbered implicitly from None at 0 to Chat_NewApplicant at
 * 18, so inserting a member renumbers all later ones.
 */
namespace ClanUI
{
	public enum MessageType
	{
		None,
		Chat_Normal,
		Chat_Join,
		Chat_Exit,
		Chat_Kick,
		Chat_GradeChange,
		Chat_AutoGradeChange,
		Chat_ClanInfoModify,
		Chat_Battle_1vs1,
		Chat_Battle_2vs2,
		Chat_Team_Battle,
		Chat_Arcade_1vs1,
		Chat_Arcade_2vs2,
		Chat_Arcade_FreeMatch,
		Chat_Emoticon,
		Chat_Donation,
		Chat_SharingReplay,
		Chat_UserNickChange,
		Chat_NewApplicant
	}
}
