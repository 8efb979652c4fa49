// Stand-in for Unity's immediate-mode GUI: nothing drawn; a control is hit by a host click in its rect (GUI space: top-left origin, through GUI.matrix).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// BeginFrame turns the frame's left-button edges into one Event and resets GUI and layout
    /// state; Button then tests its rect, mapped back through the matrix, against both the press
    /// and the release point.
    /// </summary>
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12
    }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type;
        public Vector2 mousePosition;
        public void Use() { type = EventType.Used; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;

        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
    }

    public class GUISkin : ScriptableObject
    {
        /// <summary>
        /// Unity's skin has many more styles, such as window; any other name here gets a warning
        /// and a fresh unstyled GUIStyle.
        /// </summary>
        public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" },
            toggle = new GUIStyle { name = "toggle" }, textField = new GUIStyle { name = "textfield" };

        public GUIStyle GetStyle(string styleName)
        {
            foreach (var s in new[] { box, label, button, toggle, textField })
                if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle { name = styleName };
        }
    }

    public class GUIContent
    {
        public GUIContent() { }

        public static GUIContent none { get { return new GUIContent(); } }
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        static bool s_Click;

        public static Color color = Color.white;
        public static bool enabled = true, changed;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin { name = "GameSkin" }); } set { s_Skin = value; } }

        // As Unity starts each OnGUI pass: identity matrix, full colour, enabled.
        internal static void BeginFrame()
        {
            matrix = Matrix4x4.identity;
            color = Color.white;
            enabled = true;
            changed = false;
            s_Click = Input.GetMouseButtonUp(0);
            // Unity calls OnGUI several times a frame with separate Layout, input and Repaint
            // events; here a frame has one event, MouseDown before MouseUp, else Repaint.
            var type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : s_Click ? EventType.MouseUp : EventType.Repaint;
            Event.current = new Event { type = type, mousePosition = ToGui(Input.mousePosition) };
            GUILayout.Reset();
        }

        internal static void EndFrame() { Event.current = null; }

        static Vector2 ToGui(Vector3 screen) { return new Vector2(screen.x, Screen.height - screen.y); }
        static bool Inside(Rect r, Vector2 screen) { return r.Contains(matrix.inverse.MultiplyPoint3x4(ToGui(screen))); }

        // The frame's click goes to the first control that it hit (pressed and released inside).
        static bool Clicked(Rect r)
        {
            if (!enabled || !s_Click || !Inside(r, Input.mousePosition) || !Inside(r, Input.mouseDownPosition)) return false;
            s_Click = false;
            changed = true;
            if (Event.current != null) Event.current.Use();
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style = null) { }
        public static void Box(Rect position, string text, GUIStyle style = null) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style = null) { }
        public static bool Button(Rect position, string text, GUIStyle style = null) { return Clicked(position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f) { }
    }

    public sealed class GUILayoutOption
    {
        internal float width = -1f, height = -1f;
    }

    // Single-pass layout: controls stack from the area's top (vertical) or left (horizontal); FlexibleSpace takes no room.
    public static class GUILayout
    {
        const float RowHeight = 21f, ItemWidth = 100f, Spacing = 4f;

        class Group { public Rect rect; public bool horizontal; public float used, cross; }

        static readonly Stack<Group> groups = new Stack<Group>();

        internal static void Reset() { groups.Clear(); }

        static Group Top { get { if (groups.Count == 0) groups.Push(new Group { rect = new Rect(0f, 0f, Screen.width, Screen.height) }); return groups.Peek(); } }

        static Rect Next(float w, float h)
        {
            Group g = Top;
            // Unity sizes a layout control from its content and style; here it is 100 by 21 pixels
            // in a row, or full width by 21 in a column, unless an option sets a size.
            Rect r = g.horizontal ? new Rect(g.rect.x + g.used, g.rect.y, w < 0f ? ItemWidth : w, h < 0f ? RowHeight : h)
                : new Rect(g.rect.x, g.rect.y + g.used, w < 0f ? g.rect.width : w, h < 0f ? RowHeight : h);
            g.used += (g.horizontal ? r.width : r.height) + Spacing;
            g.cross = Mathf.Max(g.cross, g.horizontal ? r.height : r.width);
            return r;
        }

        static Rect Next(GUILayoutOption[] options)
        {
            float w = -1f, h = -1f;
            foreach (var o in options) { if (o.width >= 0f) w = o.width; if (o.height >= 0f) h = o.height; }
            return Next(w, h);
        }

        static void Begin(bool horizontal)
        {
            Group g = Top;
            var r = g.horizontal ? new Rect(g.rect.x + g.used, g.rect.y, g.rect.width - g.used, g.rect.height)
                : new Rect(g.rect.x, g.rect.y + g.used, g.rect.width, g.rect.height - g.used);
            groups.Push(new Group { rect = r, horizontal = horizontal });
        }

        static void End()
        {
            Group g = groups.Pop();
            if (g.horizontal) Next(g.used, g.cross); else Next(g.cross, g.used);
        }

        public static void BeginArea(Rect screenRect) { groups.Push(new Group { rect = screenRect }); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { BeginArea(screenRect); }
        public static void EndArea() { if (groups.Count > 0) groups.Pop(); }
        /// <summary>
        /// The options are ignored here, unlike Unity, which applies them to the group.
        /// </summary>
        public static void BeginVertical(params GUILayoutOption[] options) { Begin(false); }
        public static void EndVertical() { End(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true); }
        public static void EndHorizontal() { End(); }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { Top.used += pixels; }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(options), text); }
    }

    public class GUIElement : Behaviour
    {
        public virtual Rect GetScreenRect(Camera camera = null) { return new Rect(transform.position.x * Screen.width, transform.position.y * Screen.height, 0f, 0f); }
    }

    // Placed by its transform: position in viewport units, scale as a share of the screen, plus pixelInset.
    public class GUITexture : GUIElement
    {
        public Rect pixelInset;

        public override Rect GetScreenRect(Camera camera = null)
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = Screen.width, h = Screen.height;
            return new Rect(p.x * w - s.x * w * 0.5f + pixelInset.x, p.y * h - s.y * h * 0.5f + pixelInset.y, s.x * w + pixelInset.width, s.y * h + pixelInset.height);
        }
    }
}
