// Stand-in for NGUI (third-party Unity UI asset): grids, tables, scroll views, springs, centring and wrapping lists.
// Layout is computed for real on the transforms; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

static class NGUILayout
{
	/// <summary>The children a grid or table lays out, in the order its sorting asks for.</summary>
	public static List<Transform> Children(Transform t, bool hideInactive, int sorting, Comparison<Transform> custom)
	{
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		// sorting: 0 none, 1 alphabetic, 2 horizontal, 3 vertical, 4 custom (same values in UIGrid and UITable)
		Comparison<Transform> cmp = sorting == 1 ? (a, b) => string.CompareOrdinal(a.name, b.name)
			: sorting == 2 ? (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)
			: sorting == 3 ? (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)
			: sorting == 4 ? custom : null;
		if (cmp != null)
		{
			// stable, so equal items keep their sibling order
			var idx = new Dictionary<Transform, int>();
			for (int i = 0; i < list.Count; ++i) idx[list[i]] = i;
			list.Sort((a, b) => { int r = cmp(a, b); return r != 0 ? r : idx[a].CompareTo(idx[b]); });
		}
		return list;
	}

	public static void Place(Transform t, Vector3 pos, bool smooth)
	{
		if (smooth) SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
		else t.localPosition = pos;
	}

	public static void KeepWithinPanel(GameObject go)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(go);
		if (sv != null) { sv.InvalidateBounds(); sv.RestrictWithinBounds(true); }
	}
}

/// <summary>Lays its children out in cells of a fixed size.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	bool mReposition;

	/// <summary>Setting it lays the grid out on the next update.</summary>
	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList() => NGUILayout.Children(transform, hideInactive, (int)sorting, onCustomSort);

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public void AddChild(Transform trans) => AddChild(trans, true);
	public void AddChild(Transform trans, bool sort)
	{
		if (trans == null) return;
		trans.SetParent(transform, false);
		if (sort) Reposition();
	}

	/// <summary>Destroys every child of the grid.</summary>
	public void RemoveAllChild()
	{
		NGUITools.DestroyChildren(transform);
		mReposition = false;
	}

	protected virtual void Start()
	{
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		bool smooth = animateSmoothly && Application.isPlaying;
		if (arrangement == Arrangement.CellSnap)
		{
			foreach (Transform t in list)
			{
				Vector3 p = t.localPosition;
				if (cellWidth > 0f) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
				if (cellHeight > 0f) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
				NGUILayout.Place(t, p, smooth);
			}
		}
		else
		{
			var pos = new Vector3[list.Count];
			int line = 0, slot = 0;
			float maxX = 0f, minY = 0f;
			for (int i = 0; i < list.Count; ++i)
			{
				float z = list[i].localPosition.z;
				pos[i] = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * slot, -cellHeight * line, z) : new Vector3(cellWidth * line, -cellHeight * slot, z);
				maxX = Mathf.Max(maxX, pos[i].x); minY = Mathf.Min(minY, pos[i].y);
				if (maxPerLine > 0 && ++slot >= maxPerLine) { slot = 0; ++line; }
				else if (maxPerLine <= 0) ++slot;
			}
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			Vector3 shift = new Vector3(Mathf.Lerp(0f, maxX, po.x), Mathf.Lerp(minY, 0f, po.y), 0f);
			for (int i = 0; i < list.Count; ++i) NGUILayout.Place(list[i], pos[i] - shift, smooth);
		}
		if (keepWithinPanel) NGUILayout.KeepWithinPanel(gameObject);
		onReposition?.Invoke();
	}
}

/// <summary>Lays its children out in rows and columns sized by their widgets.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList() => NGUILayout.Children(transform, hideInactive, (int)sorting, onCustomSort);

	protected virtual void Start() { Reposition(); enabled = false; }
	protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int n = list.Count, cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(n, 1)) : Mathf.Max(n, 1), rows = (n + cols - 1) / cols;
		var b = new Bounds[n];
		var colW = new float[cols];
		var rowH = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < n; ++i)
		{
			b[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], !hideInactive);
			Vector3 s = b[i].size;
			colW[i % cols] = Mathf.Max(colW[i % cols], s.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], s.y);
		}
		Vector2 ca = NGUIMath.GetPivotOffset(cellAlignment);
		bool up = direction == Direction.Up;
		var pos = new Vector3[n];
		float y = 0f, totalW = 0f;
		for (int r = 0, i = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && i < n; ++c, ++i)
			{
				Vector3 s = b[i].size;
				float px = x + padding.x - b[i].min.x + (colW[c] - s.x) * ca.x;
				float py = up ? y + padding.y - b[i].min.y + (rowH[r] - s.y) * ca.y
					: y - padding.y - b[i].max.y - (rowH[r] - s.y) * (1f - ca.y);
				pos[i] = new Vector3(px, py, list[i].localPosition.z);
				x += colW[c] + padding.x * 2f;
			}
			totalW = Mathf.Max(totalW, x);
			y += (up ? 1f : -1f) * (rowH[r] + padding.y * 2f);
		}
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		Vector3 shift = new Vector3(Mathf.Lerp(0f, totalW, po.x), up ? Mathf.Lerp(0f, y, po.y) : Mathf.Lerp(y, 0f, po.y), 0f);
		for (int i = 0; i < n; ++i) list[i].localPosition = pos[i] - shift;
		if (keepWithinPanel) NGUILayout.KeepWithinPanel(gameObject);
		onReposition?.Invoke();
	}
}

/// <summary>Moves a clipped panel over its content: dragging, momentum, wheel, and keeping the content in view.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mPressed;
	protected bool mDragStarted;

	void Cache() { if (mTrans == null) mTrans = transform; if (mPanel == null) mPanel = GetComponent<UIPanel>(); }

	public UIPanel panel { get { Cache(); return mPanel; } }
	public bool isDragging => mPressed && mDragStarted;

	/// <summary>Dragged, gliding or springing back.</summary>
	public bool isScrolling
	{
		get { SpringPanel sp = GetComponent<SpringPanel>(); return isDragging || currentMomentum.sqrMagnitude > 0.01f || (sp != null && sp.enabled); }
	}

	public bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f);
	public bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f);

	/// <summary>The bounds of the content in the scroll view's space, cached until invalidated.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds) { Cache(); mCalculatedBounds = true; mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans); }
			return mBounds;
		}
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	public void DisableSpring() { SpringPanel sp = GetComponent<SpringPanel>(); if (sp != null) sp.enabled = false; }

	public void UpdateScrollbars() => UpdateScrollbars(true);
	/// <summary>
	/// NGUI's version also writes the scroll position into the horizontal and vertical scrollbars;
	/// this stub has no scrollbars, so the call only marks the cached bounds stale when
	/// recalculateBounds is true and otherwise does nothing.
	/// </summary>
	public virtual void UpdateScrollbars(bool recalculateBounds) { if (recalculateBounds) mCalculatedBounds = false; }

	void Shift(Vector3 relative)
	{
		Cache();
		mTrans.localPosition += relative;
		if (mPanel != null) { Vector2 co = mPanel.clipOffset; mPanel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y); }
		UpdateScrollbars(false);
	}

	/// <summary>Moves the content by a local offset; the clip region stays where it is on screen.</summary>
	public virtual void MoveRelative(Vector3 relative) => Shift(relative);

	/// <summary>How far the content must move to sit inside the clip region (top-left when it fits).</summary>
	Vector3 RestrictOffset()
	{
		Cache();
		if (mPanel == null) return Vector3.zero;
		Bounds b = bounds;
		Vector4 clip = mPanel.finalClipRegion;
		Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
		float x0 = clip.x - clip.z * 0.5f + soft.x, x1 = clip.x + clip.z * 0.5f - soft.x;
		float y0 = clip.y - clip.w * 0.5f + soft.y, y1 = clip.y + clip.w * 0.5f - soft.y;
		Vector3 o = Vector3.zero;
		if (canMoveHorizontally)
		{
			if (b.size.x <= x1 - x0 || b.min.x > x0) o.x = x0 - b.min.x;
			else if (b.max.x < x1) o.x = x1 - b.max.x;
		}
		if (canMoveVertically)
		{
			if (b.size.y <= y1 - y0 || b.max.y < y1) o.y = y1 - b.max.y;
			else if (b.min.y > y0) o.y = y0 - b.min.y;
		}
		return o;
	}

	public bool RestrictWithinBounds(bool instant) => RestrictWithinBounds(instant, true, true);

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Vector3 o = RestrictOffset();
		if (!horizontal) o.x = 0f;
		if (!vertical) o.y = 0f;
		if (o.sqrMagnitude <= 0.1f) return false;
		currentMomentum = Vector3.zero;
		if (instant) { DisableSpring(); MoveRelative(o); }
		else SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + o, 13f);
		return true;
	}

	/// <summary>Scrolls so the clip region shows the content at fractions x (left to right) and y (top to bottom).</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Cache();
		if (mPanel == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f) return;
		Vector4 clip = mPanel.finalClipRegion;
		float hw = clip.z * 0.5f, hh = clip.w * 0.5f;
		float cx = Mathf.Lerp(b.min.x + hw, b.max.x - hw, x);
		float cy = Mathf.Lerp(b.max.y - hh, b.min.y + hh, y);
		Shift(new Vector3(canMoveHorizontally ? clip.x - cx : 0f, canMoveVertically ? clip.y - cy : 0f, 0f));
		if (updateScrollbars) UpdateScrollbars(true);
	}

	/// <summary>Back to the top-left of the content.</summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		currentMomentum = Vector3.zero;
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Keeps the current scroll position after the content changed, pulled back in view if needed.</summary>
	public void UpdatePosition()
	{
		mCalculatedBounds = false;
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	/// <summary>Puts the content back in view after the list under it changed.</summary>
	public void LineUpItem()
	{
		mCalculatedBounds = false;
		currentMomentum = Vector3.zero;
		if (!RestrictWithinBounds(true)) UpdateScrollbars(true);
	}

	public void Press(bool pressed)
	{
		Cache();
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			currentMomentum = Vector3.zero;
			DisableSpring();
			return;
		}
		mPressed = false;
		bool dragged = mDragStarted;
		mDragStarted = false;
		if (restrictWithinPanel && dragEffect != DragEffect.Momentum) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (dragged) onDragFinished?.Invoke();
	}

	/// <summary>Moves the content by a screen-space drag.</summary>
	public void Drag(Vector2 delta)
	{
		Cache();
		if (!mPressed || !enabled) return;
		if (disableDragIfFits && RestrictOffset() == Vector3.zero && bounds.size.x <= mPanel.finalClipRegion.z && bounds.size.y <= mPanel.finalClipRegion.w) return;
		if (!mDragStarted) { mDragStarted = true; onDragStarted?.Invoke(); }
		// NGUI's Drag takes no argument and projects the current touch onto a plane; here the
		// given screen delta is only scaled by the root's pixelSizeAdjustment, so a delta of (10,
		// 0) with an adjustment of 2 on a horizontal view moves the content 20 units along x.
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		float k = rt != null ? rt.pixelSizeAdjustment : 1f;
		Vector3 o = new Vector3(delta.x * k, delta.y * k, 0f);
		if (movement == Movement.Custom) { o.x *= customMovement.x; o.y *= customMovement.y; }
		if (!canMoveHorizontally) o.x = 0f;
		if (!canMoveVertically) o.y = 0f;
		MoveRelative(o);
		if (dragEffect != DragEffect.None) currentMomentum = Vector3.Lerp(currentMomentum, o * momentumAmount, 0.5f);
		if (restrictWithinPanel && dragEffect == DragEffect.None) RestrictWithinBounds(true);
	}

	/// <summary>A mouse wheel step scrolls by scrollWheelFactor of the view.</summary>
	public void Scroll(float delta)
	{
		Cache();
		if (!enabled || mPanel == null || delta == 0f) return;
		// NGUI feeds wheel input into a momentum that is applied over later frames; this stub
		// moves the content at once by scrollWheelFactor of the clip size, so a delta of 1 with
		// factor 0.25 on a vertical view 400 high shifts the content by -100 on y.
		Vector4 clip = mPanel.finalClipRegion;
		Vector3 o = new Vector3(canMoveHorizontally ? delta * scrollWheelFactor * clip.z : 0f, canMoveVertically ? -delta * scrollWheelFactor * clip.w : 0f, 0f);
		DisableSpring();
		MoveRelative(o);
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	protected virtual void LateUpdate()
	{
		if (mPressed || currentMomentum == Vector3.zero) return;
		float dt = Time.unscaledDeltaTime;
		MoveRelative(currentMomentum * dt);
		currentMomentum *= Mathf.Exp(-9f * dt);
		bool stopped = currentMomentum.sqrMagnitude < 1f;
		if (restrictWithinPanel && RestrictOffset().sqrMagnitude > 0.1f)
		{
			if (dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
			else RestrictWithinBounds(true);
			stopped = true;
		}
		if (stopped) currentMomentum = Vector3.zero;
	}
}

/// <summary>Forwards presses, drags and the wheel on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	public void FindScrollView() { if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }

	bool Active { get { FindScrollView(); return scrollView != null && enabled && NGUITools.GetActive(gameObject); } }

	void OnPress(bool pressed) { if (Active) scrollView.Press(pressed); }
	void OnDrag(Vector2 delta) { if (Active) scrollView.Drag(delta); }
	void OnScroll(float delta) { if (Active) scrollView.Scroll(delta); }
}

/// <summary>Springs a panel (and its clip offset) to a target position.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		float dt = Time.unscaledDeltaTime;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * dt));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		t.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) { Vector2 co = p.clipOffset; p.clipOffset = new Vector2(co.x - (after.x - before.x), co.y - (after.y - before.y)); }
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.UpdateScrollbars(false);
		if (!done) return;
		enabled = false;
		if (onFinished != null) { current = this; onFinished(); current = null; }
	}
}

/// <summary>Springs an object to a target position.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPosition current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public bool updateScrollView;
	public OnFinished onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 before = worldSpace ? t.position : t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * dt));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		if (worldSpace) t.position = after; else t.localPosition = after;
		if (updateScrollView) { UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject); if (sv != null) sv.UpdateScrollbars(true); }
		if (!done) return;
		enabled = false;
		if (onFinished != null) { current = this; onFinished(); current = null; }
	}
}

/// <summary>Springs the scroll view so the chosen child sits at the panel's centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject => mCenteredObject;

	bool Find() { if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject); return mScrollView != null && mScrollView.panel != null; }

	void OnEnable() { if (Find()) mScrollView.onDragFinished += Recenter; }
	void OnDisable() { if (mScrollView != null) mScrollView.onDragFinished -= Recenter; }
	void Start() { Recenter(); }

	/// <summary>Centres on the child nearest to the panel's centre.</summary>
	public void Recenter()
	{
		if (!Find()) return;
		Vector3[] c = mScrollView.panel.worldCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		Transform best = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < min) { min = d; best = t; }
		}
		if (best != null) CenterOn(best);
	}

	public void CenterOn(Transform target)
	{
		if (target == null || !Find()) return;
		UIPanel p = mScrollView.panel;
		Transform pt = p.cachedTransform;
		Vector3[] c = p.worldCorners;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint((c[0] + c[2]) * 0.5f);
		if (!mScrollView.canMoveHorizontally) offset.x = 0f;
		if (!mScrollView.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		mScrollView.currentMomentum = Vector3.zero;
		SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		onCenter?.Invoke(mCenteredObject);
	}
}

/// <summary>Reuses a few children for a long list: children leaving the view wrap to the other end and are re-initialized.</summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public bool hideInactive;
	public OnInitializeItem onInitializeItem;

	UIScrollView mScroll;
	UIPanel mPanel;
	bool mHorizontal;
	readonly List<Transform> mChildren = new List<Transform>();

	bool Cache()
	{
		if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScroll == null) return false;
		if (mPanel == null) { mPanel = mScroll.panel; if (mPanel != null) mPanel.onClipMove += OnMove; }
		mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
		return mPanel != null;
	}

	protected virtual void Start() { SortBasedOnScrollMovement(); WrapContent(); }

	void OnMove(UIPanel panel) { WrapContent(); }

	void Collect(Comparison<Transform> cmp)
	{
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; ++i) { Transform t = transform.GetChild(i); if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t); }
		mChildren.Sort(cmp);
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	public void SortBasedOnScrollMovement()
	{
		if (!Cache()) return;
		Collect(mHorizontal ? (a, b) => a.localPosition.x.CompareTo(b.localPosition.x) : (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
	}

	public void SortAlphabetically()
	{
		if (!Cache()) return;
		Collect((a, b) => string.CompareOrdinal(a.name, b.name));
	}

	/// <summary>Moves children that fell more than half the strip away from the view's centre to the other end.</summary>
	public void WrapContent()
	{
		if (!Cache() || mChildren.Count == 0) return;
		Vector3[] c = mPanel.worldCorners;
		Vector3 center = transform.InverseTransformPoint((c[0] + c[2]) * 0.5f);
		float span = itemSize * mChildren.Count, half = span * 0.5f;
		bool inRange = true;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float d = mHorizontal ? pos.x - center.x : pos.y - center.y;
			float move = d < -half ? span : d > half ? -span : 0f;
			if (move == 0f) continue;
			if (mHorizontal) pos.x += move; else pos.y += move;
			int real = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
			if (minIndex == maxIndex || (real >= minIndex && real <= maxIndex)) { t.localPosition = pos; UpdateItem(t, i); }
			else inRange = false;
		}
		mScroll.restrictWithinPanel = !inRange;
		mScroll.InvalidateBounds();
	}

	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null) return;
		int real = Mathf.RoundToInt((mHorizontal ? item.localPosition.x : item.localPosition.y) / itemSize);
		onInitializeItem(item.gameObject, index, real);
	}
}
