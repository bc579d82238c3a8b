// Stand-in for NGUI (third-party Unity UI asset): the event camera, buttons, toggles, bars, input fields, event
// listeners and triggers. Events arrive as Unity messages (OnClick, OnPress, OnDrag...) sent by the game or the stand-in.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds the UI's input state and finds the topmost widget collider under a screen position.</summary>
public class UICamera : MonoBehaviour
{
	public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public float pressTime;

		/// <summary>Seconds since the press began.</summary>
		public float deltaTime => Time.unscaledTime - pressTime;
	}

	public class Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public int tapCount;
	}

	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate int GetTouchCountCallback();
	public delegate Touch GetTouchCallback(int index);

	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static VoidDelegate onClick;
	public static BoolDelegate onPress;
	public static VectorDelegate onDrag;
	public static VoidDelegate onDragEnd;
	public static GetTouchCountCallback GetInputTouchCount;
	public static GetTouchCallback GetInputTouch;

	/// <summary>The object the last raycast hit.</summary>
	public static GameObject LastRayHitObject { get; private set; }

	/// <summary>True while a text field is selected and takes the keyboard.</summary>
	public static bool inputHasFocus => UIInput.selection != null && UIInput.selection.isSelected;

	public static Camera mainCamera => list.Count > 0 ? list[0].cachedCamera : null;

	public EventType eventType = EventType.UI_3D;
	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public float tooltipDelay = 1f;

	public Camera cachedCamera => GetComponent<Camera>();

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort((a, b) => (b.cachedCamera != null ? b.cachedCamera.depth : 0f).CompareTo(a.cachedCamera != null ? a.cachedCamera.depth : 0f));
		if (current == null) current = this;
	}

	void OnDisable() { list.Remove(this); if (current == this) current = list.Count > 0 ? list[0] : null; }

	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uic in list) { Camera c = uic.cachedCamera; if (c != null && (c.cullingMask & mask) != 0) return uic; }
		return null;
	}

	public static bool Raycast(Vector3 inPos) => Raycast(new MouseOrTouch { pos = inPos });

	/// <summary>Sets touch.current to the topmost active collider (highest panel, then widget depth) under touch.pos.</summary>
	public static bool Raycast(MouseOrTouch touch)
	{
		touch.current = null;
		foreach (UICamera uic in list)
		{
			Camera cam = uic.cachedCamera;
			if (cam == null || !uic.enabled || !uic.gameObject.activeInHierarchy) continue;
			currentCamera = cam;
			Vector3 wp = cam.ScreenToWorldPoint(new Vector3(touch.pos.x, touch.pos.y, 0f));
			int mask = cam.cullingMask & uic.eventReceiverMask;
			GameObject best = null;
			long bestKey = long.MinValue;
			// Every enabled collider in the scene is tested only against the point's x and y, and
			// eventType plays no part. NGUI's UICamera casts a physics ray from the camera
			// instead, and for its world event types it takes the nearest hit rather than the
			// deepest widget.
			foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
				if (c.enabled) Consider(c.gameObject, c.bounds, wp, mask, ref best, ref bestKey);
			foreach (Collider2D c in Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None))
				if (c.enabled) Consider(c.gameObject, c.bounds, wp, mask, ref best, ref bestKey);
			if (best == null) continue;
			touch.current = best;
			lastWorldPosition = wp;
			LastRayHitObject = best;
			return true;
		}
		return false;
	}

	static void Consider(GameObject go, Bounds b, Vector3 wp, int mask, ref GameObject best, ref long bestKey)
	{
		if (!go.activeInHierarchy || ((1 << go.layer) & mask) == 0) return;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3 p = go.transform.InverseTransformPoint(wp);
			Vector3[] lc = w.localCorners;
			if (p.x < lc[0].x || p.x > lc[2].x || p.y < lc[0].y || p.y > lc[2].y) return;
		}
		else if (wp.x < b.min.x || wp.x > b.max.x || wp.y < b.min.y || wp.y > b.max.y) return;
		UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
		long key = ((long)(panel != null ? panel.depth : 0) << 32) + (w != null ? w.depth : NGUITools.CalculateNextDepth(go));
		if (best == null || key > bestKey) { best = go; bestKey = key; }
	}
}

/// <summary>Colours its target widget by state: normal, hover, pressed, disabled.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.grey;

	protected State mState = State.Normal;
	protected Color mStartingColor = Color.white;
	UIWidget mWidget;
	bool mInit;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) mStartingColor = mWidget.color;
	}

	public State state { get { return mState; } set { SetState(value, false); } }

	public Color defaultColor
	{
		get { Init(); return mStartingColor; }
		set { Init(); mStartingColor = value; if (mState == State.Normal) SetState(State.Normal, true); }
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		if (mWidget == null) return;
		// The colour is set at once, whatever instant says. NGUI's UIButtonColor tweens to the new
		// colour over its duration unless instant is true.
		mWidget.color = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mStartingColor;
	}

	protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false); }
	protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false); }
}

/// <summary>A button: fires its onClick list when clicked while enabled.</summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled with an enabled collider; disabling turns the collider off and shows the disabled colour.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			if (c != null) return c.enabled;
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = GetComponent<Collider>();
			Collider2D c2 = GetComponent<Collider2D>();
			if (c != null) c.enabled = value;
			else if (c2 != null) c2.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

/// <summary>Sends a message to a target object on a chosen event.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
	void OnHover(bool isOver) { if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send(); }
	void OnPress(bool isPressed) { if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A checkbox; toggles sharing a non-zero group keep exactly one on.</summary>
public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value, true);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	public void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive, false);
	}

	void OnClick() { if (enabled) value = !value; }

	public void Set(bool state) => Set(state, true);

	public void Set(bool state, bool notify)
	{
		if (!mStarted) { startsActive = state; return; }
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray()) if (t != this && t != null && t.group == group && t.mIsActive) t.Set(false, notify);
		mIsActive = state;
		// The check sprite's alpha jumps straight to 1 or 0. NGUI's UIToggle fades it with a short
		// alpha tween unless an instant tween is asked for or the toggle is inactive.
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (!notify || !EventDelegate.IsValid(onChange)) return;
		UIToggle before = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = before;
	}
}

/// <summary>Shows and hides objects with the state of the toggle on the same object.</summary>
public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	void Awake() { UIToggle t = GetComponent<UIToggle>(); if (t != null) EventDelegate.Add(t.onChange, Toggle); }

	public void Toggle()
	{
		if (!enabled || UIToggle.current == null) return;
		bool val = UIToggle.current.value;
		foreach (GameObject go in activate) if (go != null) go.SetActive(val);
		foreach (GameObject go in deactivate) if (go != null) go.SetActive(!val);
	}
}

/// <summary>A 0..1 value shown by the fill or draw region of a foreground widget.</summary>
public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public static UIProgressBar current;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	public UIWidget foregroundWidget { get { return mFG; } set { if (mFG != value) { mFG = value; ForceUpdate(); } } }

	/// <summary>The value, snapped to numberOfSteps when there are more than one.</summary>
	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value) return;
			ForceUpdate();
			if (current != null || !EventDelegate.IsValid(onChange)) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	protected virtual void Start() { ForceUpdate(); }

	public virtual void ForceUpdate()
	{
		if (mFG == null) return;
		float v = value;
		UIBasicSprite sp = mFG as UIBasicSprite;
		if (sp != null && sp.type == UIBasicSprite.Type.Filled) { sp.fillAmount = v; return; }
		mFG.drawRegion = mFill == FillDirection.LeftToRight ? new Vector4(0f, 0f, v, 1f)
			: mFill == FillDirection.RightToLeft ? new Vector4(1f - v, 0f, 1f, 1f)
			: mFill == FillDirection.BottomToTop ? new Vector4(0f, 0f, 1f, v)
			: new Vector4(0f, 1f - v, 1f, 1f);
	}
}

public class UISlider : UIProgressBar { }

/// <summary>A choice among items; setting the value fires onChange with current set.</summary>
public class UIPopupList : MonoBehaviour
{
	/// <summary>
	/// Nothing opens on a click here, so the value changes only when code sets it. NGUI's
	/// UIPopupList opens a drop-down of its items when clicked.
	/// </summary>
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public void Clear() { items.Clear(); }

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

/// <summary>A text field: inserted text goes in at the caret, validated and limited; the value shows in its label.</summary>
public class UIInput : MonoBehaviour
{
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public Validation validation = Validation.None;
	public int characterLimit;
	public OnValidate onValidate;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	protected string mDefaultText = "";
	bool mSelected;
	protected int mSelectionStart;
	protected int mSelectionEnd;

	/// <summary>While selected an empty field shows nothing instead of the default text.</summary>
	public bool isSelected
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			if (value) selection = this;
			else if (selection == this) selection = null;
			UpdateLabel();
		}
	}

	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

	public string value
	{
		get { return mValue ?? ""; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			mSelectionStart = mSelectionEnd = value.Length;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	/// <summary>
	/// No keyboard input is read. NGUI's UIInput takes typed text in Update while it is selected;
	/// here the text changes only through value or through Insert and DoBackspace called by a
	/// subclass.
	/// </summary>
	protected virtual void Start() { UpdateLabel(); }

	protected string GetLeftText() { string v = value; return v.Substring(0, Mathf.Clamp(Mathf.Min(mSelectionStart, mSelectionEnd), 0, v.Length)); }
	protected string GetRightText() { string v = value; return v.Substring(Mathf.Clamp(Mathf.Max(mSelectionStart, mSelectionEnd), 0, v.Length)); }

	/// <summary>Deletes the selection, or the character before the caret.</summary>
	protected void DoBackspace()
	{
		string left = GetLeftText(), right = GetRightText();
		if (mSelectionStart == mSelectionEnd && left.Length > 0) left = left.Substring(0, left.Length - 1);
		mValue = left + right;
		mSelectionStart = mSelectionEnd = left.Length;
		UpdateLabel();
		ExecuteOnChange();
	}

	protected virtual void Insert(string text)
	{
		string left = GetLeftText(), right = GetRightText();
		var sb = new System.Text.StringBuilder(left);
		foreach (char c in text)
		{
			char ch = c;
			if (ch == '\b') { DoBackspace(); left = GetLeftText(); right = GetRightText(); sb.Clear().Append(left); continue; }
			if (characterLimit > 0 && sb.Length + right.Length >= characterLimit) break;
			if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
			else if (validation != Validation.None) ch = Validate(sb.ToString(), sb.Length, ch);
			if (ch != 0) sb.Append(ch);
		}
		mSelectionStart = mSelectionEnd = sb.Length;
		mValue = sb.Append(right).ToString();
		UpdateLabel();
		ExecuteOnChange();
	}

	/// <summary>Returns the character if the validation rule allows it at pos, else 0.</summary>
	protected char Validate(string text, int pos, char ch)
	{
		switch (validation)
		{
			case Validation.Integer: return char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")) ? ch : (char)0;
			case Validation.Float: return char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")) || (ch == '.' && !text.Contains(".")) ? ch : (char)0;
			case Validation.Alphanumeric: return char.IsLetterOrDigit(ch) && ch < 0x80 ? ch : (char)0;
			case Validation.Username: ch = char.ToLowerInvariant(ch); return (ch >= 'a' && ch <= 'z') || char.IsDigit(ch) ? ch : (char)0;
			case Validation.Name:
				if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
				return ch == ' ' && pos > 0 && text[pos - 1] != ' ' ? ch : (char)0;
			case Validation.Filename: return System.Array.IndexOf(System.IO.Path.GetInvalidFileNameChars(), ch) < 0 ? ch : (char)0;
		}
		return ch;
	}

	protected void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) && !mSelected ? mDefaultText : mValue;
	}

	protected void ExecuteOnChange()
	{
		if (current != null || !EventDelegate.IsValid(onChange)) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

/// <summary>Turns the UI messages on its object into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { onClick?.Invoke(gameObject); }
	void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}

/// <summary>Fires its onClick list when its object is clicked, with current set.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (current != null || !enabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

/// <summary>Plays a clip on a chosen event.</summary>
public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom, OnEnable, OnDisable }

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnEnable() { if (trigger == Trigger.OnEnable) Play(); }
	void OnDisable() { if (trigger == Trigger.OnDisable) Play(); }
	void OnClick() { if (trigger == Trigger.OnClick) Play(); }
	void OnHover(bool isOver) { if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Play(); }
	void OnPress(bool isPressed) { if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Play(); }

	public void Play() { if (enabled) NGUITools.PlaySound(audioClip, volume, pitch); }
}

/// <summary>An object the pointer can drag around.</summary>
public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected bool mDragging;

	protected virtual void Awake() { mTrans = transform; }
	protected virtual void Start() { }
	protected virtual void Update() { }

	protected virtual void OnPress(bool isPressed) { if (!isPressed && mDragging) OnDragEnd(); }
	protected virtual void OnDragStart() { mDragging = true; }
	protected virtual void OnDragEnd() { mDragging = false; }

	/// <summary>
	/// The item only follows the pointer, moved by the drag delta scaled to the root's pixel size.
	/// NGUI's UIDragDropItem also lifts the item to the drag-and-drop root while dragging and calls
	/// OnDragDropRelease when it is dropped.
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		if (!mDragging) OnDragStart();
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		float k = rt != null ? rt.pixelSizeAdjustment : 1f;
		mTrans.localPosition += new Vector3(delta.x * k, delta.y * k, 0f);
	}
}

/// <summary>Cycles a sprite through the atlas sprites whose names start with namePrefix.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite mSprite;
	readonly List<string> mNames = new List<string>();
	float mDelta;
	int mIndex;
	bool mActive = true;

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSprite == null || mNames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.unscaledDeltaTime;
		float rate = 1f / framesPerSecond;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count) { mIndex = 0; mActive = loop; }
			if (mActive) mSprite.spriteName = mNames[mIndex];
		}
	}

	void RebuildSpriteList()
	{
		mSprite = GetComponent<UISprite>();
		mNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UISpriteData sd in mSprite.atlas.spriteList) if (sd.name.StartsWith(namePrefix ?? "")) mNames.Add(sd.name);
		mNames.Sort(string.CompareOrdinal);
	}
}

/// <summary>Puts the localized text of its key into the label on its object.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	public string value
	{
		set
		{
			// Only a UILabel on the same object is written. NGUI's UILocalize also sets the sprite
			// name when the object holds a UISprite.
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null && value != null) lbl.text = value;
		}
	}

	void OnEnable() { OnLocalize(); }
	void OnLocalize() { if (enabled && !string.IsNullOrEmpty(key)) { string v = Localization.Get(key); if (v != null) value = v; } }
}
