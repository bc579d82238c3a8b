/*
 * Numbers chat prefab kinds from None at zero; chat, emoticon and donation each have left and
 * right values.
 */
namespace ClanUI
{
	public enum ChatPrefabType
	{
		None = 0,
		Notice = 1,
		Chat_Left = 2,
		Chat_Right = 3,
		Emoticon_Left = 4,
		Emoticon_Right = 5,
		Donation_Left = 6,
		Donation_Right = 7,
		Battle_1vs1 = 8,
		Battle_2vs2 = 9,
		Arcade_2vs2 = 10,
		Team_Battle = 11,
		SharingReplay_1vs1 = 12,
		SharingReplay_2vs2 = 13,
	}
}
