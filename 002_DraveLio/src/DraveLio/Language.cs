/*
 * Language codes with explicit values from None at 0 to Russian at 15, so reordering members keeps
 * each stored number.
 */
namespace DraveLio
{
	public enum Language
	{
		None = 0,
		Korean = 1,
		Japanese = 2,
		English = 3,
		Thai = 4,
		SimplifiedChinese = 5,
		TraditionalChinese = 6,
		Turkish = 7,
		Arabic = 8,
		French = 9,
		Italian = 10,
		German = 11,
		Spanish = 12,
		Portuguese = 13,
		Indonesian = 14,
		Russian = 15
	}
}
