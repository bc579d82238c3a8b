/*
 * Builds a two-segment "1v1"/"2v2" switch under the parent and fits it between the title, with its
 * help icon, and the reset caption. Clicking a segment calls selectMode with true for the 2v2
 * side. Show hides the switch or highlights the chosen segment, then lays it out. UpdateLayout
 * first fits the title: it shrinks the title font and may swap in a shorter localized title to
 * leave at least 220 units of room. If that room still can't be found, the switch moves to its own
 * row at full width. The fitted* fields cache the last fit so repeated layouts skip the work, and
 * hiding restores the original title and font size.
 */
using System;
using UnityEngine;

internal sealed class RankedRewardSelector
{
	private const int MaxWidth = 286;

	private const int MinWidth = 220;

	private const int MinTitleFontSize = 26;

	private const int FaceHeight = 42;

	private const int TouchHeight = 108;

	private const float PreferredCenter = 40f;

	private readonly Transform parent;

	private readonly UILabel title;

	private readonly BoxCollider2D help;

	private readonly UIWidget helpIcon;

	private readonly int defaultTitleFontSize;

	private readonly UILabel resetCaption;

	private readonly UILabel resetTime;

	private readonly UITexture frame;

	private string fullTitle;

	private string fittedTitle;

	private UnityEngine.Object fittedFont;

	private float fittedSpace;

	private float fittedLeft;

	private readonly UITexture[] segments = new UITexture[2];

	private readonly UILabel[] labels = new UILabel[2];

	private readonly BoxCollider2D[] hitAreas = new BoxCollider2D[2];

	/// <summary>
	/// Reads the title's font size before any fitting so it can be restored later. Each segment
	/// label, collider and click handler hangs off its segment texture. twoVsTwo is declared inside
	/// the loop body, so each click handler captures its own value.
	/// </summary>
	public RankedRewardSelector(Transform parent, UILabel title, BoxCollider2D help, UILabel resetCaption, UILabel resetTime, System.Action<bool> selectMode)
	{
		this.parent = parent;
		this.title = title;
		this.help = help;
		helpIcon = help.GetComponent<UIWidget>();
		defaultTitleFontSize = title.fontSize;
		this.resetCaption = resetCaption;
		this.resetTime = resetTime;
		frame = NGUITools.AddWidget<UITexture>(parent.gameObject, title.depth + 1);
		frame.name = "RankedRewardSelector";
		frame.mainTexture = Texture2D.whiteTexture;
		frame.color = new Color32(126, 140, 151, byte.MaxValue);
		frame.height = 42;
		for (int i = 0; i < segments.Length; i++)
		{
			bool twoVsTwo = i == 1;
			string text = (twoVsTwo ? "2v2" : "1v1");
			UITexture uITexture = NGUITools.AddWidget<UITexture>(frame.gameObject, frame.depth + 1);
			uITexture.name = text;
			uITexture.mainTexture = Texture2D.whiteTexture;
			uITexture.height = 38;
			segments[i] = uITexture;
			UILabel uILabel = NGUITools.AddWidget<UILabel>(uITexture.gameObject, uITexture.depth + 1);
			uILabel.ambigiousFont = title.ambigiousFont;
			uILabel.alignment = NGUIText.Alignment.Center;
			uILabel.fontSize = 31;
			uILabel.height = 38;
			uILabel.text = text;
			labels[i] = uILabel;
			BoxCollider2D boxCollider2D = uITexture.gameObject.AddComponent<BoxCollider2D>();
			boxCollider2D.isTrigger = true;
			hitAreas[i] = boxCollider2D;
			UIEventListener.Get(uITexture.gameObject).onClick = delegate
			{
				selectMode(twoVsTwo);
			};
		}
	}

	/// <summary>
	/// When hiding, the title text is put back only if it still holds the fitted text, so a title
	/// set elsewhere meanwhile is left alone.
	/// </summary>
	public void Show(bool available, bool twoVsTwo)
	{
		frame.gameObject.SetActive(available);
		if (!available)
		{
			if (fittedTitle != null)
			{
				if (title.text == fittedTitle)
				{
					title.text = fullTitle;
				}
				title.fontSize = defaultTitleFontSize;
				helpIcon?.UpdateAnchors();
				fittedTitle = null;
			}
			return;
		}
		for (int i = 0; i < segments.Length; i++)
		{
			// Segment 0 is highlighted when twoVsTwo is false and segment 1 when it is true.
			bool flag = i == 1 == twoVsTwo;
			segments[i].color = ((!flag) ? new Color32(41, 55, 69, byte.MaxValue) : new Color32(236, 179, 68, byte.MaxValue));
			labels[i].color = (flag ? (Color)new Color32(23, 32, 42, byte.MaxValue) : Color.white);
		}
		UpdateLayout();
	}

	public void UpdateLayout()
	{
		if (!frame.gameObject.activeSelf)
		{
			return;
		}
		// The right limit is the point printedSize.x to the left of the reset caption's origin, in
		// parent space, minus a 10-unit margin.
		float num = parent.InverseTransformPoint(resetCaption.transform.TransformPoint(Vector3.left * resetCaption.printedSize.x)).x - 10f;
		float num2 = FitTitle(num);
		float y = parent.InverseTransformPoint(resetTime.transform.position).y;
		// The width is the free gap rounded down to an even number and capped at 286. A gap of 301
		// gives floor(150.5)*2 = 300, which is capped to 286.
		int num3 = Mathf.Min(286, Mathf.FloorToInt((num - num2) * 0.5f) * 2);
		float num4 = 40f;
		float num5 = 0f;
		// Too narrow: the switch takes the full 286 width on a higher row. Its center sits 52
		// above the reset time, or higher if needed so its bottom edge (half of 42 below center)
		// clears the help collider's top by 6. The hit areas also shift up by 33.
		if (num3 < 220)
		{
			num3 = 286;
			float y2 = parent.InverseTransformPoint(help.transform.TransformPoint(help.offset + Vector2.up * help.size.y * 0.5f)).y;
			y = Mathf.Max(y + 52f, y2 + 21f + 6f);
			num5 = 33f;
		}
		else
		{
			// The preferred x of 40 is clamped so the frame stays between the title side and the
			// caption. With a left of 100, a right of 600 and width 286, the range is 243..457,
			// giving 243.
			num4 = Mathf.Clamp(num4, num2 + (float)num3 * 0.5f, num - (float)num3 * 0.5f);
		}
		Vector3 localPosition = new Vector3(num4, y, 0f);
		// Children are resized only when the width or position actually changed.
		if (frame.width != num3 || !(frame.transform.localPosition == localPosition))
		{
			frame.width = num3;
			frame.transform.localPosition = localPosition;
			// Each segment is half the width minus 3, centered at ±quarter width. Width 286 gives
			// segments 140 wide at ±71.5, and hit areas a full 143 wide and 108 tall.
			int num6 = num3 / 2;
			for (int i = 0; i < segments.Length; i++)
			{
				UITexture uITexture = segments[i];
				uITexture.width = num6 - 3;
				uITexture.transform.localPosition = new Vector3(((i == 0) ? (-1f) : 1f) * (float)num6 * 0.5f, 0f, 0f);
				labels[i].width = uITexture.width;
				hitAreas[i].size = new Vector2(num6, 108f);
				hitAreas[i].offset = new Vector2(0f, num5);
			}
		}
	}

	/// <summary>
	/// Returns the switch's left limit. It refits only when the title text, font, available space
	/// or the title-to-selector offset changed since the last fit. Text that differs from the last
	/// fitted result is taken as the new full title.
	/// </summary>
	private float FitTitle(float right)
	{
		float num = parent.InverseTransformPoint(title.transform.position).x;
		float space = right - num;
		float num2 = SelectorLeft();
		UnityEngine.Object ambigiousFont = title.ambigiousFont;
		bool flag = title.text != fittedTitle;
		if (!flag && ambigiousFont == fittedFont && Mathf.Approximately(space, fittedSpace) && Mathf.Approximately(num2 - num, fittedLeft))
		{
			return num2;
		}
		if (flag)
		{
			fullTitle = title.text;
		}
		num2 = FitTitleText(fullTitle, right);
		if (right - num2 < 220f)
		{
			string text = CompactTitle();
			if (text != null)
			{
				num2 = FitTitleText(text, right);
			}
		}
		fittedTitle = title.text;
		fittedFont = ambigiousFont;
		fittedSpace = space;
		fittedLeft = num2 - num;
		return num2;
	}

	/// <summary>
	/// Restarts from the default font size and lowers it one point at a time until 220 units are
	/// free or it reaches 26. The help icon's anchors are refreshed after each change so
	/// SelectorLeft measures its new position.
	/// </summary>
	private float FitTitleText(string text, float right)
	{
		title.text = text;
		title.fontSize = defaultTitleFontSize;
		helpIcon?.UpdateAnchors();
		float num = SelectorLeft();
		for (; right - num < 220f && title.fontSize > 26; num = SelectorLeft())
		{
			title.fontSize--;
			helpIcon?.UpdateAnchors();
		}
		return num;
	}

	/// <summary>
	/// Takes whichever lies further right, the title's top-right corner or the help collider's
	/// right edge, and adds a 10-unit gap.
	/// </summary>
	private float SelectorLeft()
	{
		float x = parent.InverseTransformPoint(title.worldCorners[2]).x;
		float x2 = parent.InverseTransformPoint(help.transform.TransformPoint(help.offset + Vector2.right * help.size.x * 0.5f)).x;
		return Mathf.Max(x, x2) + 10f;
	}

	/// <summary>
	/// Returns a shorter title for the listed languages; for any other language it returns null and
	/// the full title is kept.
	/// </summary>
	private static string CompactTitle()
	{
		return StringTable.language switch
		{
			"ES" => "PREMIOS POR VICTORIAS", 
			"FR" => "PRIMES DE VICTOIRE", 
			"IT" => "RICOMPENSE VITTORIA", 
			"JA" => "ビクトリーリワード", 
			"PT" => "PRÊMIOS DE VITÓRIA", 
			"RU" => "ПРИЗЫ ЗА ПОБЕДУ", 
			"TH" => "รางวัลชัยชนะ", 
			_ => null, 
		};
	}
}
