// Stand-in for NGUI (third-party Unity UI asset): NGUITools and NGUIMath, the helper statics the game calls.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioSource mAudioSource;

	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}

	public static Vector2 screenSize => new Vector2(Screen.width, Screen.height);

	/// <summary>Plays a clip once through a shared audio source, scaled by soundVolume.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		// The shared source is put on a new object that is kept across scene loads. NGUI puts it
		// on the scene's AudioListener instead, adding a listener to the main camera when none is
		// found.
		if (mAudioSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mAudioSource = go.AddComponent<AudioSource>();
		}
		mAudioSource.pitch = pitch;
		mAudioSource.PlayOneShot(clip, volume);
		return mAudioSource;
	}

	public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;
	public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

	public static void SetActiveSelf(GameObject go, bool state) { if (go != null && go.activeSelf != state) go.SetActive(state); }
	public static void SetActive(GameObject go, bool state) => SetActive(go, state, true);
	public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static T FindInParents<T>(GameObject go) where T : Component => go == null ? null : FindInParents<T>(go.transform);
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent) { T c = t.GetComponent<T>(); if (c != null) return c; }
		return null;
	}

	/// <summary>Tells the widgets and panels under go that their parent changed, so they look up their panel again.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null) return;
		foreach (UIRect r in go.GetComponentsInChildren<UIRect>(true)) r.ParentHasChanged();
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		MarkParentAsChanged(go);
	}

	public static T AddWidget<T>(GameObject go, int depth = int.MaxValue) where T : UIWidget
	{
		if (depth == int.MaxValue) depth = CalculateNextDepth(go);
		T w = AddChild<T>(go);
		w.width = 100;
		w.height = 100;
		w.depth = depth;
		return w;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth = int.MaxValue)
	{
		UISpriteData sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		UISprite sprite = AddWidget<UISprite>(go, depth);
		sprite.type = sp == null || (sp.borderLeft | sp.borderRight | sp.borderTop | sp.borderBottom) == 0 ? UIBasicSprite.Type.Simple : UIBasicSprite.Type.Sliced;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static void DestroyChildren(Transform t)
	{
		if (t == null) return;
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			child.SetParent(null);
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>The highest widget depth under go, or -1 without widgets.</summary>
	public static int GetMaxDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) if (w.depth > depth) depth = w.depth;
		return depth;
	}

	public static int CalculateNextDepth(GameObject go) => go == null ? 0 : GetMaxDepth(go) + 1;

	/// <summary>Raises the widgets (and the panels, if asked) under go so the lowest depth is at least minDepth.</summary>
	public static void SetMinimumDepth(GameObject go, int minDepth, bool includePanels)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		int min = int.MaxValue;
		foreach (UIWidget w in widgets) min = Mathf.Min(min, w.depth);
		if (min != int.MaxValue && min < minDepth) foreach (UIWidget w in widgets) w.depth += minDepth - min;
		if (!includePanels) return;
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		min = int.MaxValue;
		foreach (UIPanel p in panels) min = Mathf.Min(min, p.depth);
		if (min != int.MaxValue && min < minDepth) foreach (UIPanel p in panels) p.depth += minDepth - min;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		UICamera uic = UICamera.FindCameraForLayer(layer);
		if (uic != null) return uic.cachedCamera;
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras) if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	/// <summary>Fits the box collider on go to its widget's rectangle.</summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		UIWidget w = go.GetComponent<UIWidget>();
		Vector3 center = Vector3.zero, size = Vector3.zero;
		if (w != null)
		{
			Vector3[] c = w.localCorners;
			center = (c[0] + c[2]) * 0.5f;
			size = c[2] - c[0];
		}
		else
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
			center = b.center; size = b.size;
		}
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box != null) { box.center = center; box.size = new Vector3(size.x, size.y, 0f); return; }
		BoxCollider2D box2 = go.GetComponent<BoxCollider2D>();
		if (box2 != null) { box2.offset = center; box2.size = size; }
	}

	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) { box = go.AddComponent<BoxCollider>(); box.isTrigger = true; }
		UpdateWidgetCollider(go);
		return box;
	}

	/// <summary>True when the current touch lies inside the area.</summary>
	public static bool IsTouchInArea(BoxCollider2D area)
	{
		if (area == null || UICamera.currentTouch == null) return false;
		Camera cam = UICamera.currentCamera != null ? UICamera.currentCamera : FindCameraForLayer(area.gameObject.layer);
		if (cam == null) return false;
		Vector3 p = cam.ScreenToWorldPoint(UICamera.currentTouch.pos);
		Bounds b = area.bounds;
		return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
	}
}

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	static Bounds Encapsulate(IEnumerable<UIWidget> widgets, System.Func<Vector3, Vector3> toSpace, Vector3 empty)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in widgets)
		{
			if (!w.enabled) continue;
			foreach (Vector3 wc in w.worldCorners)
			{
				Vector3 v = toSpace(wc);
				if (!any) { min = max = v; any = true; }
				else { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			}
		}
		if (!any) return new Bounds(empty, Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	/// <summary>World-space bounds of the active widgets under t.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		if (t == null) return new Bounds(Vector3.zero, Vector3.zero);
		return Encapsulate(t.GetComponentsInChildren<UIWidget>(), v => v, t.position);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) => CalculateRelativeWidgetBounds(trans, trans, false);
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) => CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) => CalculateRelativeWidgetBounds(relativeTo, content, false, true);
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive) => CalculateRelativeWidgetBounds(relativeTo, content, considerInactive, true);

	/// <summary>Bounds of the widgets of content (and of its children, if asked), in relativeTo's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
	{
		if (relativeTo == null || content == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = considerChildren ? content.GetComponentsInChildren<UIWidget>(considerInactive) : content.GetComponents<UIWidget>();
		return Encapsulate(widgets, relativeTo.InverseTransformPoint, Vector3.zero);
	}

	/// <summary>Moves a rectangle by x, y; an anchored one moves through its anchor offsets.</summary>
	public static void MoveRect(UIRect rect, float x, float y)
	{
		int ix = Mathf.FloorToInt(x + 0.5f), iy = Mathf.FloorToInt(y + 0.5f);
		Transform t = rect.cachedTransform;
		t.localPosition += new Vector3(ix, iy, 0f);
		if (!rect.isAnchored) return;
		if (rect.leftAnchor.target) rect.leftAnchor.absolute += ix;
		if (rect.rightAnchor.target) rect.rightAnchor.absolute += ix;
		if (rect.bottomAnchor.target) rect.bottomAnchor.absolute += iy;
		if (rect.topAnchor.target) rect.topAnchor.absolute += iy;
		rect.UpdateAnchors();
	}

	/// <summary>A screen position in relativeTo's local units.</summary>
	public static Vector2 ScreenToPixels(Vector2 pos, Transform relativeTo)
	{
		Camera cam = NGUITools.FindCameraForLayer(relativeTo.gameObject.layer);
		if (cam == null) return pos;
		Vector3 wp = cam.ScreenToWorldPoint(pos);
		return relativeTo.InverseTransformPoint(wp);
	}
}
