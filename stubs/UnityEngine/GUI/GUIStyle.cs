// Stand-in for UnityEngine.GUIStyle, GUIStyleState, GUISkin, GUIContent, RectOffset, TextAnchor, TextAlignment, FontStyle,
// Font and CharacterInfo (Unity 4), written from the game's callers. Text is measured with a plain character-width estimate.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIContent
    {
        public string text;
        public GUIContent() : this("") { }
        public GUIContent(string a_text) { text = a_text; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int a_left, int a_right, int a_top, int a_bottom) { left = a_left; right = a_right; top = a_top; bottom = a_bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIStyle
    {
        internal const float DEFAULT_FONT_SIZE = 13f, CHAR_WIDTH = 0.55f, LINE_HEIGHT = 1.25f;
        public static GUIStyle none => new GUIStyle();
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;

        float size => fontSize > 0 ? fontSize : DEFAULT_FONT_SIZE;

        public Vector2 CalcSize(GUIContent a_content)
        {
            string[] lines = (a_content.text ?? "").Split('\n');
            int n = 0;
            foreach (string l in lines) n = Math.Max(n, l.Length);
            return new Vector2(n * size * CHAR_WIDTH + padding.horizontal, lines.Length * size * LINE_HEIGHT + padding.vertical);
        }

        public float CalcHeight(GUIContent a_content, float a_width)
        {
            int lines = 0;
            foreach (string l in (a_content.text ?? "").Split('\n'))
                lines += wordWrap ? Math.Max(1, (int)Math.Ceiling(l.Length * size * CHAR_WIDTH / Math.Max(1f, a_width - padding.horizontal))) : 1;
            return lines * size * LINE_HEIGHT + padding.vertical;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = style(), button = style(), label = new GUIStyle(), textField = style(), textArea = style(), toggle = style();
        static GUIStyle style() => new GUIStyle { padding = new RectOffset(6, 6, 3, 3) };
    }

    public struct CharacterInfo
    {
        public int index;
        public float width;
    }

    public class Font : Object
    {
        public Material material = new Material();
        public void RequestCharactersInTexture(string a_characters, int a_size = 0, FontStyle a_style = FontStyle.Normal) { }

        public bool GetCharacterInfo(char a_ch, out CharacterInfo a_info, int a_size = 0, FontStyle a_style = FontStyle.Normal)
        {
            a_info = new CharacterInfo { index = a_ch, width = (a_size > 0 ? a_size : GUIStyle.DEFAULT_FONT_SIZE) * GUIStyle.CHAR_WIDTH };
            return true;
        }
    }
}
