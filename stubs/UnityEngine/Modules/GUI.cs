// Stand-in for Unity's UnityEngine (IMGUI): GUI.skin, GUISkin, GUIStyle, GUIStyleState, TextAnchor, FontStyle.
// Only held values: nothing draws an immediate-mode GUI here.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>A copy of `other` (its normal state is copied too).</summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            normal = new GUIStyleState { textColor = other.normal.textColor };
            alignment = other.alignment;
            fontStyle = other.fontStyle;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
    }
}
