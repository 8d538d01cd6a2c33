// Stand-in for Unity's immediate-mode GUI used by the debug panels: nothing is drawn, but the texts labelled
// in the frame's repaint are kept in GUI.Drawn for the host to read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class GUI
    {
        /// <summary>The texts labelled in this frame's repaint, in order (for the host).</summary>
        public static readonly List<string> Drawn = new List<string>();
        static string s_Focused = "";
        public static GUISkin skin { get; set; } = new GUISkin();

        internal static void BeginFrame() => Drawn.Clear();

        public static void Label(Rect position, string text) => Label(position, text, skin.label);
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (Event.current == null || Event.current.type == EventType.Repaint) Drawn.Add(text);
        }
        public static void FocusControl(string name) => s_Focused = name ?? "";
        public static string GetNameOfFocusedControl() => s_Focused;
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment; fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        /// <summary>There is no font: each character is taken as 0.6 em wide and each line as 1.2 em high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = (content.text ?? "").Split('\n');
            float em = fontSize > 0 ? fontSize : 13;
            return new Vector2(lines.Max(l => l.Length) * em * 0.6f, lines.Length * em * 1.2f);
        }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }
}
