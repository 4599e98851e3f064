// Stand-in for UnityEngine.GUIStyle, GUIStyleState, GUISkin, GUIContent, RectOffset, TextAnchor, TextAlignment, FontStyle,
// Font and CharacterInfo (Unity 4), written from the game's callers. Text is measured with a plain character-width estimate.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }
    public enum TextAlignment { Center = 1 }
    public enum FontStyle { Normal }

    public class GUIContent
    {
        public string text;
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
        internal int horizontal => left + right;
        internal int vertical => top + bottom;
    }

    public class GUIStyle
    {
        internal const float DEFAULT_FONT_SIZE = 13f, CHAR_WIDTH = 0.55f, LINE_HEIGHT = 1.25f;
        public static GUIStyle none => new GUIStyle();
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onHover = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;

        float size => fontSize > 0 ? fontSize : DEFAULT_FONT_SIZE;

        internal Vector2 CalcSize(GUIContent a_content)
        {
            string[] lines = (a_content.text ?? "").Split('\n');
            int n = 0;
            foreach (string l in lines) n = Math.Max(n, l.Length);
            return new Vector2(n * size * CHAR_WIDTH + padding.horizontal, lines.Length * size * LINE_HEIGHT + padding.vertical);
        }
    }

    public struct CharacterInfo
    {
        internal int index;
        public float width;
    }

    public class Font : Object
    {
        public Material material = new Material();
        public void RequestCharactersInTexture(string a_characters, int a_size = 0, FontStyle a_style = FontStyle.Normal) { }

        /// <summary>
        /// Always returns true, with a width from the fixed estimate, where Unity returns false for
        /// a character not yet requested into the font texture.
        /// </summary>
        public bool GetCharacterInfo(char a_ch, out CharacterInfo a_info, int a_size = 0, FontStyle a_style = FontStyle.Normal)
        {
            a_info = new CharacterInfo { index = a_ch, width = (a_size > 0 ? a_size : GUIStyle.DEFAULT_FONT_SIZE) * GUIStyle.CHAR_WIDTH };
            return true;
        }
    }
}
