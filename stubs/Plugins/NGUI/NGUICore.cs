// Stand-in for NGUI (third-party Unity UI asset): event delegates, lists, helper statics, atlases and fonts.
// Only the members the game calls; no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A callback kept as a delegate or as a target and method name; lists of them are fired together.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; mTarget = call?.Target as MonoBehaviour; mMethodName = call?.Method.Name; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCallback = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mCallback = null; } }
	public bool isValid => mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName));

	public bool Execute()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			// Only methods that take no parameters are found here, public or not. NGUI's
			// EventDelegate can also call methods that take parameters, using values it keeps with
			// the delegate.
			MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return false; }
			mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	bool Matches(Callback call) => mCallback != null ? mCallback.Equals(call) : (call != null && ReferenceEquals(call.Target, mTarget) && call.Method.Name == mMethodName);

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null) { list.RemoveAt(i); continue; }
			del.Execute();
			if (i >= list.Count || list[i] != del) continue; // the callback changed the list
			if (del.oneShot) list.RemoveAt(i); else ++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del) { if (list == null) return; list.Clear(); list.Add(del); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Matches(callback)) return d;
		EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev.oneShot);

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		if (list.Contains(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i) if (list[i] != null && list[i].Matches(callback)) { list.RemoveAt(i); return true; }
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev) => list != null && list.Remove(ev);
}

/// <summary>A growable array whose buffer and size are open to the caller.</summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; ++i) yield return buffer[i]; }
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

	public void Clear() { size = 0; }
	public void Release() { size = 0; buffer = null; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, buffer == null ? 32 : buffer.Length * 2);
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		for (int i = 0; i < size; ++i) if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return true;
		return false;
	}

	public bool Remove(T item)
	{
		for (int i = 0; i < size; ++i) if (EqualityComparer<T>.Default.Equals(buffer[i], item)) { RemoveAt(i); return true; }
		return false;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public T Pop()
	{
		if (size == 0) return default(T);
		T item = buffer[--size];
		buffer[size] = default(T);
		return item;
	}

	public void AddRange(T[] items) { if (items != null) foreach (T item in items) Add(item); }

	public delegate int CompareFunc(T left, T right);

	public void Sort(CompareFunc comparer)
	{
		// Array.Sort does not keep the order of items that compare equal. NGUI's BetterList sorts
		// with its own swap loop, which does keep that order.
		if (size > 1) Array.Sort(buffer, 0, size, Comparer<T>.Create((a, b) => comparer(a, b)));
	}

	public T[] ToArray() { T[] a = new T[size]; if (size > 0) Array.Copy(buffer, a, size); return a; }
}

/// <summary>Encodes colours into NGUI's inline [rrggbb] markup.</summary>
public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	static string Hex(float v) => Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255).ToString("X2");
	public static string EncodeColor24(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b);
	public static string EncodeColor32(Color c) => EncodeColor24(c) + Hex(c.a);
	public static string EncodeColor(Color c) => EncodeColor24(c);
	public static string EncodeColor(string text, Color c) => "[c][" + EncodeColor24(c) + "]" + text + "[-][/c]";

	/// <summary>Removes [rrggbb], [-], [b] style markup, leaving the printed characters.</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		var sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i + 1);
				if (end > i && end - i <= 12 && IsSymbol(text.Substring(i + 1, end - i - 1))) { i = end; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		switch (s)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s": case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url": return true;
		}
		if (s.StartsWith("url=")) return true;
		if (s.Length != 6 && s.Length != 8) return false;
		foreach (char ch in s) if (!Uri.IsHexDigit(ch)) return false;
		return true;
	}
}

/// <summary>Localized texts from Resources/Localization (a CSV: KEY,lang1,lang2... then one row per key); tells every
/// UI root when the language changes.</summary>
public static class Localization
{
	static string[] mLanguages;
	static Dictionary<string, string[]> mRows;
	static string mLanguage;

	static void Load()
	{
		if (mRows != null) return;
		mRows = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			// Each line is split at every comma, and quotes are not treated specially. NGUI's
			// localization reader accepts quoted cells that hold commas, so such a cell here
			// spills into the next language's column.
			string[] cols = lines[i].TrimEnd('\r').Split(',');
			if (i == 0) { mLanguages = new string[Math.Max(0, cols.Length - 1)]; Array.Copy(cols, 1, mLanguages, 0, mLanguages.Length); }
			else if (cols.Length > 1 && cols[0].Length > 0) mRows[cols[0]] = cols;
		}
	}

	public static string[] knownLanguages { get { Load(); return mLanguages; } }

	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				string[] known = knownLanguages;
				mLanguage = PlayerPrefs.GetString("Language", known != null && known.Length > 0 ? known[0] : "English");
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			UIRoot.Broadcast("OnLocalize");
		}
	}

	/// <summary>The text of key in the current language, or null.</summary>
	public static string Get(string key)
	{
		Load();
		int col = mLanguages == null ? -1 : Array.IndexOf(mLanguages, language) + 1;
		// A key that is missing, a language that is not listed or a row too short gives null here,
		// and UILocalize then leaves its label as it was. NGUI's Localization.Get returns the key
		// itself in those cases.
		return col > 0 && key != null && mRows.TryGetValue(key, out string[] row) && col < row.Length ? row[col] : null;
	}
}

/// <summary>One sprite's rectangle inside an atlas texture.</summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
	public int borderLeft, borderRight, borderTop, borderBottom;
}

/// <summary>A texture holding many named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;

	public List<UISpriteData> spriteList { get { return mReplacement != null ? mReplacement.spriteList : mSprites; } set { mSprites = value; } }
	public Material spriteMaterial { get { return mReplacement != null ? mReplacement.spriteMaterial : material; } set { material = value; } }
	public Texture texture => spriteMaterial != null ? spriteMaterial.mainTexture : null;
	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList) if (s != null && s.name == name) return s;
		return null;
	}

	/// <summary>Drops the replacement atlas, so this atlas's own sprites are used again.</summary>
	public void InvalidateReplacement() { mReplacement = null; }
}

/// <summary>A bitmap font, or a reference to a dynamic (TrueType) one.</summary>
public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
	public bool isDynamic => dynamicFont != null;
}

/// <summary>What a panel hands to the renderer: its sorting values and the render callback type. Nothing is drawn,
/// so widgets have none (their drawCall stays null).</summary>
public class UIDrawCall : MonoBehaviour
{
	public delegate void OnRenderCallback(Material mat);
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

	public int renderQueue = 3000;
	public int sortingOrder;

	/// <summary>Frees the draw calls kept for reuse; nothing is drawn here, so none are kept.</summary>
	public static void ReleaseInactive() { }
}

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
	public enum EnableCondition { DoNothing, EnableThenPlay, IgnoreDisabledState }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}
