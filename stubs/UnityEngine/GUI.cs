// Stands in for Unity's immediate-mode GUI (GUI, GUIUtility, GUIStyle, GUIContent,
// GUISkin, Event). Nothing is drawn; controls answer the current Event as Unity's do: a button
// is clicked by a mouse press and release inside its rect (after GUI.matrix and groups), a text
// field takes typed characters while it has keyboard focus, a slider follows the pointer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
        ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21, TouchDown = 30, TouchUp = 31, TouchMove = 32, TouchEnter = 33, TouchLeave = 34, TouchStationary = 35
    }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; } = 1;
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag || type == EventType.ContextClick;
        public void Use() => type = EventType.Used;
        /// <summary>
        /// The control ID is ignored and the raw type comes back; Unity filters the type per
        /// control, for example hiding mouse events from a control that is not the hot one.
        /// </summary>
        public EventType GetTypeForControl(int controlID) => type;
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum FocusType { Keyboard = 1, Passive = 2 }
    public enum TextClipping { Overflow, Clip }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public static GUIContent none => new GUIContent("");
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
        public Texture2D[] scaledBackgrounds { get; set; } = new Texture2D[0];
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping; imagePosition = other.imagePosition;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            contentOffset = other.contentOffset;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
            border = Copy(other.border); margin = Copy(other.margin); padding = Copy(other.padding); overflow = Copy(other.overflow);
        }
        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor, scaledBackgrounds = s.scaledBackgrounds };
        static RectOffset Copy(RectOffset o) => new RectOffset(o.left, o.right, o.top, o.bottom);
        public static GUIStyle none => new GUIStyle();

        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public Vector2 contentOffset { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public float lineHeight => (int)(Size * 1.15f);
        int Size => fontSize > 0 ? fontSize : font != null ? font.fontSize : 13;

        float TextWidth(string line)
        {
            Font f = font ?? new Font { fontSize = Size };
            float w = 0f;
            foreach (char c in line) { f.GetCharacterInfo(c, out CharacterInfo ci, Size, fontStyle); w += ci.advance; }
            return w;
        }
        /// <summary>
        /// Everything from any '&lt;' to the next '&gt;' is dropped, so "a&lt;b" is measured as
        /// "a"; Unity's rich text removes only tags it recognises and shows others as written.
        /// </summary>
        static string Plain(string s) { if (s == null) return ""; var sb = new System.Text.StringBuilder(); bool tag = false; foreach (char c in s) { if (c == '<') tag = true; else if (c == '>' && tag) tag = false; else if (!tag) sb.Append(c); } return sb.ToString(); }
        string Visible(string s) => richText ? Plain(s) : s ?? "";

        /// <summary>The content's size from the font's metrics, with padding.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Visible(content?.text).Split('\n');
            float w = lines.Max(TextWidth), h = lineHeight * lines.Length;
            if (content?.image != null) { w += content.image.width; h = Math.Max(h, content.image.height); }
            return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
        }
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            float avail = width - padding.horizontal;
            int lines = 0;
            foreach (string line in Visible(content?.text).Split('\n'))
            {
                if (!wordWrap || avail <= 0f) { lines++; continue; }
                float x = 0f; int n = 1;
                foreach (string word in line.Split(' '))
                {
                    float ww = TextWidth(word + " ");
                    if (x > 0f && x + ww > avail) { n++; x = 0f; }
                    x += ww;
                }
                lines += n;
            }
            return lines * lineHeight + padding.vertical;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea", wordWrap = true };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    public static class GUIUtility
    {
        internal static int nextId;
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        /// <summary>
        /// A plain string: nothing reaches or comes from the system clipboard, which Unity's
        /// property reads and writes.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
        public static int GetControlID(FocusType focus) => ++nextId;
        public static int GetControlID(FocusType focus, Rect position) => ++nextId;
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) =>
            GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
        public static Vector2 ScreenToGUIPoint(Vector2 p) => (Vector2)GUI.matrix.inverse.MultiplyPoint3x4(p) - GUI.Offset;
    }

    public static class GUI
    {
        static GUISkin skinSet;
        static readonly Stack<Vector2> groups = new Stack<Vector2>();
        internal static Vector2 Offset => groups.Count == 0 ? Vector2.zero : groups.Peek();
        public static GUISkin skin { get => skinSet ??= ScriptableObject.CreateInstance<GUISkin>(); set => skinSet = value; }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static string tooltip { get; set; } = "";

        internal static void BeginFrame()
        {
            GUIUtility.nextId = 0; groups.Clear(); matrix = Matrix4x4.identity; color = Color.white;
            backgroundColor = Color.white; contentColor = Color.white; enabled = true; changed = false;
        }

        static Event E => Event.current ?? new Event { type = EventType.Ignore };
        internal static bool Hit(Rect r) => r.Contains(GUIUtility.ScreenToGUIPoint(E.mousePosition));

        // A press and release inside the rect.
        static bool Click(Rect position)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = E;
            if (!enabled) return false;
            if (e.type == EventType.MouseDown && Hit(position)) { GUIUtility.hotControl = id; e.Use(); }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
            {
                GUIUtility.hotControl = 0; e.Use();
                if (Hit(position)) { changed = true; return true; }
            }
            return false;
        }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
        public static bool Button(Rect position, string text) => Click(position);
        public static bool Button(Rect position, string text, GUIStyle style) => Click(position);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Click(position);
        public static bool Toggle(Rect position, bool value, string text) => Click(position) ? !value : value;
        public static string TextField(Rect position, string text, int maxLength) => TextField(position, text, maxLength, skin.textField);
        // Focus comes from a press inside; while focused, typed characters are added and Backspace removes one.
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            Event e = E;
            text ??= "";
            if (!enabled) return text;
            if (e.type == EventType.MouseDown) { if (Hit(position)) { GUIUtility.keyboardControl = id; e.Use(); } else if (GUIUtility.keyboardControl == id) GUIUtility.keyboardControl = 0; }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                // Text is only added at its end or trimmed from it: there is no caret, selection,
                // Delete, arrow keys or paste, which Unity's TextField handles.
                if (e.keyCode == KeyCode.Backspace && text.Length > 0) { text = text.Substring(0, text.Length - 1); changed = true; }
                else if (e.character >= ' ' && (maxLength < 0 || text.Length < maxLength)) { text += e.character; changed = true; }
                e.Use();
            }
            return text;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) =>
            HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = E;
            if (!enabled) return value;
            if (e.type == EventType.MouseDown && Hit(position)) GUIUtility.hotControl = id;
            if (GUIUtility.hotControl == id && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag || e.type == EventType.MouseUp))
            {
                float x = GUIUtility.ScreenToGUIPoint(e.mousePosition).x;
                float t = position.width > 0 ? Mathf.Clamp01((x - position.x) / position.width) : 0f;
                value = leftValue + (rightValue - leftValue) * t;
                changed = true;
                if (e.type == EventType.MouseUp) GUIUtility.hotControl = 0;
                e.Use();
            }
            return value;
        }

        public static void BeginGroup(Rect position) => groups.Push(Offset + position.position);
        public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            // Only the wheel scrolls, and only along y; no scrollbars are shown or dragged and x
            // never changes, unlike Unity's scroll view.
            if (E.type == EventType.ScrollWheel && Hit(position))
            {
                scrollPosition.y = Mathf.Clamp(scrollPosition.y + E.delta.y * 20f, 0f, Math.Max(0f, viewRect.height - position.height));
                E.Use();
            }
            groups.Push(Offset + position.position - scrollPosition);
            return scrollPosition;
        }
        /// <summary>
        /// handleScrollWheel is ignored, since the wheel is taken in BeginScrollView whenever the
        /// pointer is inside; in Unity this flag decides whether EndScrollView handles the wheel.
        /// </summary>
        public static void EndScrollView(bool handleScrollWheel) => EndGroup();
        /// <summary>
        /// Does nothing; Unity's DragWindow lets a drag inside the rect move the window.
        /// </summary>
        public static void DragWindow(Rect position) { }
    }
}
