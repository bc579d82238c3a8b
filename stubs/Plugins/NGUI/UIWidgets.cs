// Stand-in for NGUI (third-party Unity UI asset): rectangles, widgets (sprite, texture, label), panels and the root.
// Widgets keep their state; nothing is drawn. Text is measured plainly: half the font size per narrow character.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Anything with a rectangle, an alpha and anchors: widgets and panels.</summary>
public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
		public void Set(Transform target, float relative, float absolute) { this.target = target; Set(relative, absolute); }
	}

	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
	public bool ignoreSafeArea;

	public GameObject cachedGameObject => gameObject;
	public Transform cachedTransform => transform;
	public UIRoot root => NGUITools.FindInParents<UIRoot>(transform);
	public bool isAnchored => leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target;

	/// <summary>The nearest rectangle above this one; its alpha multiplies this one's.</summary>
	public UIRect parent
	{
		get { return NGUITools.FindInParents<UIRect>(transform.parent); }
	}

	public abstract float alpha { get; set; }
	public virtual float finalAlpha => alpha * (parent != null ? parent.finalAlpha : 1f);
	public abstract Vector3[] localCorners { get; }
	public abstract Vector3[] worldCorners { get; }

	public virtual void ParentHasChanged() { }

	public void SetAnchor(GameObject go) => SetAnchor(go != null ? go.transform : null);

	/// <summary>Anchors all four sides to t, keeping the current position as offsets.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.relative = bottomAnchor.relative = 0f;
		rightAnchor.relative = topAnchor.relative = 1f;
		if (t != null && GetSides(transform.parent, out float l, out float b, out float r, out float tp) && GetTargetSides(t, transform.parent, out float tl, out float tb, out float tr, out float tt))
		{
			leftAnchor.absolute = Mathf.RoundToInt(l - tl);
			bottomAnchor.absolute = Mathf.RoundToInt(b - tb);
			rightAnchor.absolute = Mathf.RoundToInt(r - tr);
			topAnchor.absolute = Mathf.RoundToInt(tp - tt);
		}
		UpdateAnchors();
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
		=> SetAnchor(go, 0f, left, 0f, bottom, 1f, right, 1f, top);

	public void SetAnchor(GameObject go, float left, float bottom, float right, float top)
		=> SetAnchor(go, left, 0f, bottom, 0f, right, 0f, top, 0f);

	public void SetAnchor(GameObject go, float left, float leftOffset, float bottom, float bottomOffset, float right, float rightOffset, float top, float topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, left, leftOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		rightAnchor.Set(t, right, rightOffset);
		topAnchor.Set(t, top, topOffset);
		UpdateAnchors();
	}

	public virtual void ResetAnchors() { }
	public void UpdateAnchors() { if (isAnchored) OnAnchor(); }
	public void ResetAndUpdateAnchors() { ResetAnchors(); UpdateAnchors(); }

	/// <summary>Places the rectangle from its anchors' targets.</summary>
	protected virtual void OnAnchor()
	{
		if (!GetSides(transform.parent, out float l, out float b, out float r, out float t)) return;
		Transform p = transform.parent;
		float tl, tb, tr, tt;
		if (leftAnchor.target && GetTargetSides(leftAnchor.target, p, out tl, out tb, out tr, out tt)) l = Mathf.Lerp(tl, tr, leftAnchor.relative) + leftAnchor.absolute;
		if (rightAnchor.target && GetTargetSides(rightAnchor.target, p, out tl, out tb, out tr, out tt)) r = Mathf.Lerp(tl, tr, rightAnchor.relative) + rightAnchor.absolute;
		if (bottomAnchor.target && GetTargetSides(bottomAnchor.target, p, out tl, out tb, out tr, out tt)) b = Mathf.Lerp(tb, tt, bottomAnchor.relative) + bottomAnchor.absolute;
		if (topAnchor.target && GetTargetSides(topAnchor.target, p, out tl, out tb, out tr, out tt)) t = Mathf.Lerp(tb, tt, topAnchor.relative) + topAnchor.absolute;
		SetSides(l, b, r, t);
	}

	/// <summary>This rectangle's left, bottom, right and top in relativeTo's space.</summary>
	internal bool GetSides(Transform relativeTo, out float left, out float bottom, out float right, out float top)
	{
		Vector3[] wc = worldCorners;
		Vector3 a = relativeTo != null ? relativeTo.InverseTransformPoint(wc[0]) : wc[0];
		Vector3 c = relativeTo != null ? relativeTo.InverseTransformPoint(wc[2]) : wc[2];
		left = Mathf.Min(a.x, c.x); right = Mathf.Max(a.x, c.x); bottom = Mathf.Min(a.y, c.y); top = Mathf.Max(a.y, c.y);
		return true;
	}

	static bool GetTargetSides(Transform target, Transform relativeTo, out float left, out float bottom, out float right, out float top)
	{
		UIRect rect = target.GetComponent<UIRect>();
		if (rect != null) return rect.GetSides(relativeTo, out left, out bottom, out right, out top);
		// A target without a UIRect counts as a single point at its position. In NGUI a camera
		// target anchors to the camera's view rectangle, but this stub treats it as a point as
		// well.
		Vector3 v = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
		left = right = v.x; bottom = top = v.y;
		return true;
	}

	/// <summary>Moves and sizes this rectangle to the given sides in its parent's space.</summary>
	protected abstract void SetSides(float left, float bottom, float right, float top);

	protected virtual void Start() { UpdateAnchors(); }
	protected virtual void Update() { if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors(); }
	protected virtual void OnEnable() { if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors(); }
}

/// <summary>A rectangle with colour, depth and size: the base of every drawn element.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }
	public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols);

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public bool autoResizeBoxCollider;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	public UIDrawCall.OnRenderCallback onRender;
	public OnPostFillCallback onPostFill;
	[NonSerialized] public UIDrawCall drawCall;

	protected UIPanel mPanel;
	Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !transform.IsChildOf(mPanel.transform)) mPanel = NGUITools.FindInParents<UIPanel>(transform);
			return mPanel;
		}
		set { mPanel = value; }
	}

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
	public override float alpha { get { return mColor.a; } set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } } }
	public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } } }
	/// <summary>
	/// This stub checks only enabled state, active hierarchy and final alpha. NGUI also counts a
	/// widget as hidden when its panel clips it out of view, which never happens here.
	/// </summary>
	public bool isVisible => enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f;

	public virtual int minWidth => 2;
	public virtual int minHeight => 2;

	public int width
	{
		get { return mWidth; }
		set
		{
			int w = Mathf.Max(value, minWidth);
			int h = keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(w / aspectRatio) : mHeight;
			SetDimensions(w, h);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int h = Mathf.Max(value, minHeight);
			int w = keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(h * aspectRatio) : mWidth;
			SetDimensions(w, h);
		}
	}

	public Vector2 localSize => new Vector2(mWidth, mHeight);
	/// <summary>
	/// This stub ignores a set. NGUI's base widget throws when a material is set on a widget type
	/// that has no setter of its own.
	/// </summary>
	public virtual Material material { get { return null; } set { } }

	public void SetDimensions(int w, int h)
	{
		if (mWidth == w && mHeight == h) return;
		mWidth = w;
		mHeight = h;
		if (keepAspectRatio == AspectRatioSource.Free && h > 0) aspectRatio = (float)w / h;
		OnDimensionsChanged();
		if (autoResizeBoxCollider) ResizeCollider();
		MarkAsChanged();
	}

	protected virtual void OnDimensionsChanged() { }

	/// <summary>Changing the pivot keeps the widget where it is on screen.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			Vector3 shift = new Vector3((after.x - before.x) * mWidth, (after.y - before.y) * mHeight, 0f);
			Vector3 s = transform.localScale;
			transform.localPosition += transform.localRotation * new Vector3(shift.x * s.x, shift.y * s.y, 0f);
			MarkAsChanged();
		}
	}

	public Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);

	/// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public override Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	public Vector3 localCenter { get { Vector3[] c = localCorners; return Vector3.Lerp(c[0], c[2], 0.5f); } }
	public Vector3 worldCenter => transform.TransformPoint(localCenter);

	/// <summary>The part of the rectangle that is drawn, as fractions (x0, y0, x1, y1).</summary>
	public Vector4 drawRegion { get { return mDrawRegion; } set { if (mDrawRegion != value) { mDrawRegion = value; MarkAsChanged(); } } }

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new Vector4(x0 + mDrawRegion.x * mWidth, y0 + mDrawRegion.y * mHeight, x0 + mDrawRegion.z * mWidth, y0 + mDrawRegion.w * mHeight);
		}
	}

	/// <summary>Flags the widget for its panel; the panel reports the change once per frame.</summary>
	public virtual void MarkAsChanged()
	{
		UIPanel p = this ? panel : null;
		if (p != null) p.SetDirty();
	}

	public void ResizeCollider()
	{
		if (GetComponent<BoxCollider>() != null || GetComponent<BoxCollider2D>() != null) NGUITools.UpdateWidgetCollider(gameObject);
	}

	/// <summary>Snaps the position to whole units and the size to even numbers where the pivot is centred.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x); pos.y = Mathf.Round(pos.y); pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}

	public void RemoveFromPanel() { mPanel = null; }
	public override void ParentHasChanged() { base.ParentHasChanged(); mPanel = null; }

	protected override void SetSides(float left, float bottom, float right, float top)
	{
		Vector2 po = pivotOffset;
		int w = Mathf.Max(Mathf.RoundToInt(right - left), minWidth), h = Mathf.Max(Mathf.RoundToInt(top - bottom), minHeight);
		Vector3 pos = transform.localPosition;
		pos.x = left + po.x * w; pos.y = bottom + po.y * h;
		transform.localPosition = pos;
		SetDimensions(w, h);
	}

	protected override void OnEnable() { mPanel = null; MarkAsChanged(); base.OnEnable(); }
	protected virtual void OnDisable() { MarkAsChanged(); }
}

/// <summary>Shared state of sprites and textures: fill, flip, gradient.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert;

	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public virtual Type type { get { return mType; } set { if (mType != value) { mType = value; MarkAsChanged(); } } }
	public Flip flip { get { return mFlip; } set { if (mFlip != value) { mFlip = value; MarkAsChanged(); } } }
	public FillDirection fillDirection { get { return mFillDirection; } set { if (mFillDirection != value) { mFillDirection = value; MarkAsChanged(); } } }
	public float fillAmount { get { return mFillAmount; } set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } } }
	public bool invert { get { return mInvert; } set { if (mInvert != value) { mInvert = value; MarkAsChanged(); } } }
	public virtual Vector4 border { get { return Vector4.zero; } set { } }
}

/// <summary>A widget showing one named sprite of an atlas.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }
	public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }
	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } }
	public UISpriteData GetAtlasSprite() => mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;

	public override Vector4 border
	{
		get { UISpriteData sp = GetAtlasSprite(); return sp == null ? Vector4.zero : new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop); }
	}

	/// <summary>Takes the sprite's own size from the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp != null && (mType == Type.Simple || mType == Type.Filled)) SetDimensions(Mathf.Max(sp.width, minWidth), Mathf.Max(sp.height, minHeight));
	}
}

/// <summary>A widget showing a whole texture (or the uvRect part of it).</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Vector4 mBorder = Vector4.zero;
	public bool fixedAspect;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public override Material material { get { return mMat; } set { if (mMat != value) { mMat = value; MarkAsChanged(); } } }
	public Shader shader { get { return mMat != null ? mMat.shader : mShader; } set { if (mShader != value) { mShader = value; MarkAsChanged(); } } }
	public Rect uvRect { get { return mRect; } set { if (mRect != value) { mRect = value; MarkAsChanged(); } } }
	public override Vector4 border { get { return mBorder; } set { if (mBorder != value) { mBorder = value; MarkAsChanged(); } } }

	/// <summary>Takes the size of the shown part of the texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null && mType != Type.Tiled) SetDimensions(Mathf.Max(Mathf.RoundToInt(tex.width * mRect.width), minWidth), Mathf.Max(Mathf.RoundToInt(tex.height * mRect.height), minHeight));
	}
}

/// <summary>A widget showing text, sized by its overflow rule.</summary>
public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] int mMaxLineCount;
	[SerializeField] UIFont mFont;
	[SerializeField] Font mTrueTypeFont;

	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public bool supportEncoding = true;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	Vector2 mPrinted;
	string mProcessed = "";
	bool mShouldProcess = true;

	public string text
	{
		get { return mText; }
		set { if (value == null) value = ""; if (mText != value) { mText = value; Invalidate(); } }
	}

	public int fontSize { get { return mFontSize; } set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; Invalidate(); } } }
	public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow != value) { mOverflow = value; Invalidate(); } } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } } }
	public int maxLineCount { get { return mMaxLineCount; } set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); Invalidate(); } } }
	public UIFont bitmapFont { get { return mFont; } set { if (mFont != value) { mFont = value; mTrueTypeFont = null; Invalidate(); } } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { if (mTrueTypeFont != value) { mTrueTypeFont = value; mFont = null; Invalidate(); } } }

	/// <summary>Whichever font is set, bitmap or dynamic.</summary>
	public UnityEngine.Object ambigiousFont
	{
		get { return mFont != null ? (UnityEngine.Object)mFont : mTrueTypeFont; }
		set { if (value is UIFont f) bitmapFont = f; else trueTypeFont = value as Font; }
	}

	public override int minHeight => Mathf.Max(2, mFontSize);

	/// <summary>The size the text takes once laid out.</summary>
	public Vector2 printedSize { get { ProcessText(); return mPrinted; } }

	void Invalidate() { mShouldProcess = true; if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText(); MarkAsChanged(); }
	protected override void OnDimensionsChanged() { mShouldProcess = true; if (mOverflow == Overflow.ResizeHeight) ProcessText(); }

	/// <summary>
	/// Widths are fixed fractions of the size here, not the glyph metrics NGUI takes from the font.
	/// A character at or above 0x100 takes the full size, so at size 16 "ab" is 16 wide and one
	/// such character alone is also 16.
	/// </summary>
	static float CharWidth(char ch, float size) => ch < 0x100 ? size * 0.5f : size;

	/// <summary>Breaks the text into lines no wider than maxWidth (no limit when 0 or less).</summary>
	List<string> Wrap(string s, float size, float maxWidth)
	{
		var lines = new List<string>();
		foreach (string para in s.Split('\n'))
		{
			var sb = new System.Text.StringBuilder();
			float w = 0f;
			foreach (char ch in para)
			{
				float cw = CharWidth(ch, size);
				if (maxWidth > 0f && w + cw > maxWidth && sb.Length > 0) { lines.Add(sb.ToString()); sb.Clear(); w = 0f; }
				sb.Append(ch);
				w += cw;
			}
			lines.Add(sb.ToString());
		}
		return lines;
	}

	float LineWidth(string line, float size) { float w = 0f; foreach (char ch in line) w += CharWidth(ch, size); return w; }

	/// <summary>Lays the text out and applies the overflow rule (resize, shrink or clamp).</summary>
	public void ProcessText()
	{
		if (!mShouldProcess) return;
		mShouldProcess = false;
		string plain = supportEncoding ? NGUIText.StripSymbols(mText) : mText;
		float size = mFontSize;
		bool free = mOverflow == Overflow.ResizeFreely;
		List<string> lines = Wrap(plain, size, free ? 0f : mWidth);
		if (mOverflow == Overflow.ShrinkContent)
			while (size > 1f && (lines.Count * size > mHeight || (mMaxLineCount > 0 && lines.Count > mMaxLineCount))) { size -= 1f; lines = Wrap(plain, size, mWidth); }
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		if (mOverflow == Overflow.ClampContent) { int fit = Mathf.Max(1, Mathf.FloorToInt(mHeight / Mathf.Max(size, 1f))); if (lines.Count > fit) lines.RemoveRange(fit, lines.Count - fit); }
		float maxW = 0f;
		foreach (string l in lines) maxW = Mathf.Max(maxW, LineWidth(l, size));
		mProcessed = string.Join("\n", lines);
		mPrinted = new Vector2(maxW, plain.Length == 0 ? 0f : lines.Count * size);
		if (free) SetDimensions(Mathf.Max(Mathf.CeilToInt(mPrinted.x), minWidth), Mathf.Max(Mathf.CeilToInt(mPrinted.y), minHeight));
		else if (mOverflow == Overflow.ResizeHeight) SetDimensions(mWidth, Mathf.Max(Mathf.CeilToInt(mPrinted.y), minHeight));
		mShouldProcess = false;
	}

	/// <summary>The [url=...] link of the printed line under a world position, or null.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		ProcessText();
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector3[] c = localCorners;
		if (p.x < c[0].x || p.x > c[2].x || p.y < c[0].y || p.y > c[2].y) return null;
		// NGUI finds the character under the point and returns the link around it. This stub
		// divides the distance from the top by the average printed line height to get a row. It
		// then returns the first [url=...] on that row of the raw, unwrapped text, or on the whole
		// text when the row is past the raw lines. A link after the first on a line is never
		// returned, and a wrapped line shifts which raw line is read.
		float lineSize = mPrinted.y > 0f && mProcessed.Length > 0 ? mPrinted.y / mProcessed.Split('\n').Length : mFontSize;
		int line = Mathf.FloorToInt((c[2].y - p.y) / Mathf.Max(lineSize, 1f));
		string[] raw = mText.Split('\n');
		string src = line >= 0 && line < raw.Length ? raw[line] : mText;
		int at = src.IndexOf("[url=", StringComparison.Ordinal);
		if (at < 0) return null;
		int end = src.IndexOf(']', at);
		return end > at ? src.Substring(at + 5, end - at - 5) : null;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) { mShouldProcess = true; ProcessText(); }
	}
}

/// <summary>A group of widgets with its own alpha, depth and optional clipping rectangle.</summary>
public class UIPanel : UIRect
{
	public delegate void OnGeometryUpdated();
	public delegate void OnClippingMoved(UIPanel panel);

	public static List<UIPanel> list = new List<UIPanel>();

	public OnGeometryUpdated onGeometryUpdated;
	public OnClippingMoved onClipMove;
	public int sortingOrder;
	public string sortingLayerName;
	public int startingRenderQueue = 3000;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	bool mDirty;

	public bool IsStarted { get; private set; }

	/// <summary>
	/// This stub only clamps and stores the value. NGUI's panel also flags its widgets so the new
	/// alpha shows. Here nothing is marked dirty, so an alpha change alone never leads LateUpdate
	/// to call onGeometryUpdated.
	/// </summary>
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>The render queue of this panel's geometry: one step per enabled panel drawn before it.</summary>
	public int myRenderQueue
	{
		get
		{
			int rank = 0;
			foreach (UIPanel p in list) if (p != this && p != null && (p.mDepth < mDepth || (p.mDepth == mDepth && p.GetInstanceID() < GetInstanceID()))) ++rank;
			return startingRenderQueue + rank;
		}
	}

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public bool hasClipping => mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask;
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { if (mClipOffset != value) { mClipOffset = value; onClipMove?.Invoke(this); } }
	}

	/// <summary>The clip rectangle before the offset: centre x, y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { if (mClipRange != value) { mClipRange = value; onClipMove?.Invoke(this); } }
	}

	/// <summary>The visible rectangle in local space: the clip region with its offset, or the whole window.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != UIDrawCall.Clipping.None) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			Vector2 size = GetWindowSize();
			UIRoot rt = root;
			Vector3 c = rt != null && rt.transform != transform ? transform.InverseTransformPoint(rt.transform.position) : Vector3.zero;
			return new Vector4(c.x, c.y, size.x, size.y);
		}
	}

	public Vector4 drawCallClipRange { get { Vector4 r = finalClipRegion; r.z *= 0.5f; r.w *= 0.5f; return r; } }

	public Vector2 GetWindowSize()
	{
		UIRoot rt = root;
		Vector2 size = NGUITools.screenSize;
		return rt != null ? size * rt.pixelSizeAdjustment : size;
	}

	public Vector2 GetViewSize() => mClipping != UIDrawCall.Clipping.None ? new Vector2(mClipRange.z, mClipRange.w) : GetWindowSize();

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get { Vector3[] c = localCorners; for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]); return c; }
	}

	public static UIPanel Find(Transform trans) => NGUITools.FindInParents<UIPanel>(trans);

	internal void SetDirty() { mDirty = true; }

	/// <summary>Reports changed geometry now instead of at the end of the frame.</summary>
	public void Refresh() { mDirty = false; onGeometryUpdated?.Invoke(); }

	protected override void SetSides(float left, float bottom, float right, float top)
	{
		if (mClipping == UIDrawCall.Clipping.None) return;
		Vector3 a = transform.InverseTransformPoint(transform.parent != null ? transform.parent.TransformPoint(new Vector3(left, bottom)) : new Vector3(left, bottom));
		Vector3 b = transform.InverseTransformPoint(transform.parent != null ? transform.parent.TransformPoint(new Vector3(right, top)) : new Vector3(right, top));
		baseClipRegion = new Vector4((a.x + b.x) * 0.5f - mClipOffset.x, (a.y + b.y) * 0.5f - mClipOffset.y, b.x - a.x, b.y - a.y);
	}

	public float height => GetViewSize().y;

	protected override void OnEnable() { if (!list.Contains(this)) list.Add(this); mDirty = true; base.OnEnable(); }
	protected virtual void OnDisable() { list.Remove(this); }
	protected override void Start() { IsStarted = true; base.Start(); }
	protected virtual void LateUpdate() { if (mDirty) Refresh(); }
}

/// <summary>The top of a UI hierarchy: scales its children so manualHeight units fill the screen height.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;

	/// <summary>The height of the screen in UI units.</summary>
	public int activeHeight
	{
		// This works like NGUI's constrained scaling only. There is no flexible style and no
		// minimum or maximum height. With fitWidth off it always gives manualHeight, 720 by
		// default, whatever the screen size.
		get
		{
			float sw = Mathf.Max(Screen.width, 1), sh = Mathf.Max(Screen.height, 1);
			if (fitWidth && (!fitHeight || sw / sh < (float)manualWidth / manualHeight)) return Mathf.RoundToInt(manualWidth * sh / sw);
			return manualHeight;
		}
	}

	public float pixelSizeAdjustment => (float)activeHeight / Mathf.Max(Screen.height, 1);

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot r in list.ToArray()) if (r != null) r.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (UIRoot r in list.ToArray()) if (r != null) r.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (Mathf.Abs(ls.x - s) > 1e-7f || Mathf.Abs(ls.y - s) > 1e-7f) transform.localScale = new Vector3(s, s, s);
	}

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
	protected virtual void Start() { UpdateScale(); }
	void Update() { UpdateScale(); }
}
