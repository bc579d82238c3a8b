/*
 * UIInput variant that counts text length in bytes, treating characters at U+0100 and above as two
 * and others as one, and limits inserted text by that count against characterLimit. Insert
 * rebuilds the value from the text left of the caret, the accepted new characters and the
 * re-validated text right of the caret, then puts the caret after the inserted part. Awake
 * installs OnInputValidate, which keeps letters, digits and combining marks and drops everything
 * else, including variation selectors and combining marks for symbols.
 */
using UnityEngine;
using System.Text;
using System.Globalization;

public class CustomInput : UIInput
{
	private enum UnicodeBlockEnum
	{
		Variation_Selectors = 1,
		Combining_Diacritical_Marks_for_Symbols
	}

	void Awake()
	{
		onValidate = OnInputValidate;
	}

	int GetByteCount(char _ch)
	{
		if( _ch >= 0x100 )
		{
			return 2;
		}

		return 1;
	}

	public int GetByteCount(string _text)
	{
		int result = 0;
		for(int i = 0; i < _text.Length; ++i)
		{
			result += GetByteCount( _text[i] );
		}
		return result;
	}

	protected override void Insert (string text)
	{
		string leftText = GetLeftText();
		string rightText = GetRightText();

		//추가 연산을 하지 않기 위해 미리 Byte수를 구한다.
		int rightTextByte = GetByteCount( rightText );

		StringBuilder sb = new StringBuilder( leftText.Length + rightText.Length + text.Length );
		sb.Append( leftText );

		for(int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			// A backspace character (code 8) inside inserted text triggers DoBackspace rather than
			// being appended.
			if (ch == 8)
			{
				DoBackspace();
				continue;
			}

			// With a limit of 10, 8 bytes already on the left and no right text, one Hangul
			// character (2 bytes) fits, but a following letter (1 byte) is refused and ends the
			// rest of the insert.
			if (characterLimit > 0 && GetByteCount(sb.ToString()) + GetByteCount(ch) + rightTextByte > characterLimit)
			{
				break;
			}

			if (onValidate != null)
			{
				ch = onValidate(sb.ToString(), sb.Length, ch);
			}
			else if (validation != Validation.None)
			{
				ch = Validate(sb.ToString(), sb.Length, ch);
			}
			if (ch != 0)
			{
				sb.Append(ch);
			}

		}

		// The caret lands after the inserted text, before the re-appended right part.
		mSelectionStart = sb.Length;
		mSelectionEnd = mSelectionStart;

		for (int i = 0; i < rightText.Length; ++i)
		{
			char ch = rightText[i];

			if (onValidate != null)
			{
				ch = onValidate(sb.ToString(), sb.Length, ch);
			}
			else if (validation != Validation.None)
			{
				ch = Validate(sb.ToString(), sb.Length, ch);
			}
			if (ch != 0)
			{
				sb.Append(ch);
			}
		}

		mValue = sb.ToString();
		UpdateLabel();
		ExecuteOnChange();
	}

	char OnInputValidate(string _text, int _index, char _ch)
	{
		if (char.IsLetterOrDigit(_ch))
		{
			return _ch;
		}

		// U+FE0F: Variation_Selectors
		// U+20E3: Combining_Diacritical_Marks_for_Symbols
		if (IsInUnicodeBlock(UnicodeBlockEnum.Variation_Selectors, _ch) ||
		    IsInUnicodeBlock(UnicodeBlockEnum.Combining_Diacritical_Marks_for_Symbols, _ch))
		{
			return (char)0;
		}

		UnicodeCategory unicodeCategory = char.GetUnicodeCategory(_ch);
		// 결합 문자(참고 : http://www.unicode.org/reports/tr44/#GC_Values_Table)
		if (unicodeCategory == UnicodeCategory.NonSpacingMark ||
		    unicodeCategory == UnicodeCategory.SpacingCombiningMark)
		{
			return _ch;
		}

		return (char)0;
	}

	private static bool IsInUnicodeBlock(UnicodeBlockEnum _block, char _ch)
	{
		switch (_block)
		{
			case UnicodeBlockEnum.Variation_Selectors:
				return ((int)_ch >= 0xfe00 && (int)_ch <= 0xfe0f);
			case UnicodeBlockEnum.Combining_Diacritical_Marks_for_Symbols:
				return ((int)_ch >= 0x20d0 && (int)_ch <= 0x20ff);
			default:
				return false;
		}
	}
}
