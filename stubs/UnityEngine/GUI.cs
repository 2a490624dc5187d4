// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout and their styles). Nothing
// is drawn; the texts drawn in a frame are recorded as the screen's text (Host.ScreenText), and a
// button returns true on the frame the host presses the button with that caption.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Fake immediate-mode GUI that draws nothing and instead records each frame's visible text for
    /// the host to read. Labels, boxes, fields and toggles add their text to the frame's list, and
    /// buttons add their caption in square brackets. A button returns true only when the host has
    /// pressed that caption, and it consumes the press. EndFrame keeps the finished list as the
    /// last frame. A window drawn twice in one frame runs its function again without recording it
    /// twice.
    /// </summary>
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextClipping { Overflow = 0, Clip = 1 }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public TextClipping clipping;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public GUIStyle() { }
        /// <summary>
        /// Unlike Unity's copy constructor, which copies every setting, this one leaves the hover,
        /// active and focused states, padding, margin, border, clipping and stretch flags at their
        /// defaults.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public static GUIStyle none => new GUIStyle();
        /// <summary>
        /// Unlike Unity, which measures the text with the font, both sizes here are fixed
        /// estimates. For example, a fontSize of 10 gives a height of 12, and five characters give
        /// a width of 30.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) => fontSize > 0 ? fontSize * 1.2f : 20f;
        public Vector2 CalcSize(GUIContent content) => new Vector2((content?.text?.Length ?? 0) * (fontSize > 0 ? fontSize : 12) * 0.6f, CalcHeight(content, 0));
    }

    public class GUIContent
    {
        public string text, tooltip;
        public Texture image;
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(Texture image) { this.image = image; text = ""; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public static GUIContent none => new GUIContent("");
    }

    public sealed class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(),
            button = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle(), scrollView = new GUIStyle(),
            horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle(), horizontalSlider = new GUIStyle(), verticalSlider = new GUIStyle();
    }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();
        internal static List<string> lastFrame = new List<string>();
        internal static string pressed;        // caption the host presses this frame
        static readonly HashSet<int> windows = new HashSet<int>();
        static int hidden;                     // > 0 while a window drawn twice in a frame is redrawn
        public delegate void WindowFunction(int id);

        internal static void BeginFrame() { drawn.Clear(); windows.Clear(); }
        internal static void EndFrame() { lastFrame = new List<string>(drawn); pressed = null; }
        internal static void Text(string s) { if (!string.IsNullOrEmpty(s) && hidden == 0) drawn.Add(s); }
        internal static bool Press(string caption)
        {
            if (hidden == 0) drawn.Add("[" + caption + "]");
            if (pressed == null || caption != pressed || !enabled) return false;
            pressed = null;
            return true;
        }

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Label(Rect position, string text) => Text(text);
        public static void Label(Rect position, string text, GUIStyle style) => Text(text);
        public static void Label(Rect position, GUIContent content) => Text(content?.text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Text(content?.text);
        public static void Box(Rect position, string text) => Text(text);
        public static void Box(Rect position, string text, GUIStyle style) => Text(text);
        public static void Box(Rect position, GUIContent content) => Text(content?.text);
        public static bool Button(Rect position, string text) => Press(text);
        public static bool Button(Rect position, string text, GUIStyle style) => Press(text);
        public static bool Button(Rect position, GUIContent content) => Press(content?.text);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Press(content?.text);
        public static string TextArea(Rect position, string text) { Text(text); return text; }
        public static string TextArea(Rect position, string text, GUIStyle style) { Text(text); return text; }
        /// <summary>
        /// Unlike Unity, text fields and areas never take typed input here, so they always return
        /// the text unchanged.
        /// </summary>
        public static string TextField(Rect position, string text) { Text(text); return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { Text(text); return text; }
        /// <summary>
        /// A toggle never flips here, unlike in Unity, and a slider always returns the value it was
        /// given.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) { Text(text); return value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { Text(text); return value; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static void EndScrollView() { }
        /// <summary>
        /// DragWindow does nothing in this stub, so the window is never moved and always returns
        /// clientRect unchanged. In Unity, dragging moves it.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            bool again = !windows.Add(id);
            if (again) hidden++;
            try { Text("== " + text + " =="); func?.Invoke(id); }
            finally { if (again) hidden--; }
            return clientRect;
        }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public static class GUILayout
    {
        /// <summary>
        /// Layout options are accepted but have no effect on size here.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption MinWidth(float w) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float w) => new GUILayoutOption();
        public static GUILayoutOption MinHeight(float h) => new GUILayoutOption();
        public static GUILayoutOption MaxHeight(float h) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Text(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Text(text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => GUI.Text(content?.text);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Text(content?.text);
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Text(text);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Text(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Press(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Press(text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Press(content?.text);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Press(content?.text);
        /// <summary>
        /// A texture button uses the texture's name as its caption, so the host presses it by that
        /// name.
        /// </summary>
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Press(image?.name ?? "");
        public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { GUI.Text(text); return value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Text(text); return value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Text(text);
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, string text) => GUI.Text(text);
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
    }
}
