// Stand-in for UnityEngine.GUILayout, GUILayoutOption and GUILayoutUtility (Unity 4), written from the game's callers.
// A plain automatic layout: groups stack their controls from the top-left of the screen with a fixed line height.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUILayoutOption
    {
        internal int m_kind;
        internal float m_value;
    }

    public class GUILayout
    {
        /// <summary>
        /// Options are ignored for groups, and no Layout pass runs first: each rect is placed at
        /// once after what came before it in the group, where Unity measures every control in a
        /// Layout event before placing it.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] a_options) => GUILayoutUtility.begin(true);
        public static void EndHorizontal() => GUILayoutUtility.end();
        public static void BeginVertical(params GUILayoutOption[] a_options) => GUILayoutUtility.begin(false);
        public static void EndVertical() => GUILayoutUtility.end();

        public static void Label(string a_text, params GUILayoutOption[] a_options) => GUI.Label(rect(a_text, 0, 0, a_options), a_text);
        public static bool Button(string a_text, params GUILayoutOption[] a_options) => GUI.Button(rect(a_text, 12, 0, a_options), a_text);
        public static bool Toggle(bool a_value, string a_text, params GUILayoutOption[] a_options) => GUI.Toggle(rect(a_text, 20, 0, a_options), a_value, a_text);
        public static string TextField(string a_text, params GUILayoutOption[] a_options) => GUI.TextField(rect(a_text, 8, 80, a_options), a_text);

        static Rect rect(string a_text, float a_extra, float a_minWidth, GUILayoutOption[] a_options)
        {
            Vector2 s = GUIStyle.none.CalcSize(new GUIContent(a_text));
            return GUILayoutUtility.next(new Vector2(Math.Max(a_minWidth, s.x + a_extra), Math.Max(GUILayoutUtility.LINE, s.y)), a_options);
        }
    }

    public class GUILayoutUtility
    {
        internal const float LINE = 20, SPACING = 4;
        class Group { public bool m_horizontal; public float m_x, m_y, m_w, m_h; }
        static readonly List<Group> m_groups = new List<Group> { new Group() };

        internal static void reset() { m_groups.Clear(); m_groups.Add(new Group()); }

        internal static void begin(bool a_horizontal)
        {
            Group p = m_groups[m_groups.Count - 1];
            m_groups.Add(new Group { m_horizontal = a_horizontal, m_x = p.m_horizontal ? p.m_x + p.m_w : p.m_x, m_y = p.m_horizontal ? p.m_y : p.m_y + p.m_h });
        }

        internal static void end()
        {
            if (m_groups.Count < 2) return;
            Group g = m_groups[m_groups.Count - 1];
            m_groups.RemoveAt(m_groups.Count - 1);
            next(new Vector2(g.m_w, g.m_h), null);
        }

        internal static Rect next(Vector2 a_size, GUILayoutOption[] a_options)
        {
            foreach (GUILayoutOption o in a_options ?? new GUILayoutOption[0])
                if (o.m_kind == 0) a_size.x = o.m_value; else a_size.y = o.m_value;
            Group g = m_groups[m_groups.Count - 1];
            Rect r;
            if (g.m_horizontal) { r = new Rect(g.m_x + g.m_w, g.m_y, a_size.x, a_size.y); g.m_w += a_size.x + SPACING; g.m_h = Math.Max(g.m_h, a_size.y); }
            else { r = new Rect(g.m_x, g.m_y + g.m_h, a_size.x, a_size.y); g.m_h += a_size.y + SPACING; g.m_w = Math.Max(g.m_w, a_size.x); }
            return r;
        }

        public static Rect GetRect(GUIContent a_content, GUIStyle a_style, params GUILayoutOption[] a_options) => next(a_style.CalcSize(a_content), a_options);
    }
}
