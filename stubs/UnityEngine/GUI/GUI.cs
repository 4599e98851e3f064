// Stand-in for UnityEngine.GUI, GUIUtility and TextEditor (Unity 4 IMGUI), written from the game's callers.
// Each frame's mouse/key events and one Repaint go through every OnGUI; the Repaint pass records the screen lines.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class GUI
    {
        public static bool enabled = true;
        static int m_nextId;
        static string m_nextName, m_pendingFocus;
        static readonly Dictionary<string, int> m_names = new Dictionary<string, int>();
        static bool m_repaint, m_focusSeen;
        static List<string> m_lines = new List<string>(), m_shown = new List<string>();
        static string m_lastKey;
        static Rect m_lastRect;
        static Vector2 m_lastMouse;

        internal static List<string> screenLines() => new List<string>(m_shown);

        // Unity resets these before each behaviour's OnGUI.
        internal static void beginOnGUI()
        {
            enabled = true;
            m_nextName = null;
            GUILayoutUtility.reset();
        }

        internal static void runFrame(Action a_callAllOnGUI)
        {
            Vector3 mp = Input.mousePosition;
            Vector2 pos = new Vector2(mp.x, Screen.height - mp.y);
            EventModifiers mods = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? EventModifiers.Shift : 0)
                | (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? EventModifiers.Control : 0)
                | (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? EventModifiers.Alt : 0);
            var events = new List<Event>();
            for (int b = 0; b < 2; b++)
            {
                if (Input.GetMouseButtonDown(b)) events.Add(new Event { type = EventType.MouseDown, button = b });
                if (Input.GetMouseButtonUp(b)) events.Add(new Event { type = EventType.MouseUp, button = b });
            }
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && pos != m_lastMouse) events.Add(new Event { type = EventType.MouseDrag });
            m_lastMouse = pos;
            foreach (KeyCode k in Input.keysDownThisFrame)
                events.Add(new Event { type = EventType.KeyDown, keyCode = k, character = k == KeyCode.Return || k == KeyCode.KeypadEnter ? '\n' : k == KeyCode.Tab ? '\t' : '\0' });
            foreach (char c in Input.inputString ?? "")
                if (c >= ' ') events.Add(new Event { type = EventType.KeyDown, character = c });
            events.Add(new Event { type = EventType.Repaint });

            foreach (Event e in events)
            {
                e.mousePosition = pos;
                e.modifiers = mods;
                EventType t = e.type;
                m_repaint = t == EventType.Repaint;
                if (m_repaint) { m_lines.Clear(); m_lastKey = null; m_focusSeen = false; }
                Event.current = e;
                m_nextId = 0;
                m_names.Clear();
                beginOnGUI();
                a_callAllOnGUI();
                m_pendingFocus = null;
                if (t == EventType.MouseUp) GUIUtility.hotControl = 0;
            }
            m_repaint = false;
            if (!m_focusSeen) GUIUtility.keyboardControl = 0;
            m_lines.AddRange(TextMesh.screenLines());
            m_shown = new List<string>(m_lines);
        }

        internal static string esc(string a_text) => (a_text ?? "").Replace("\r", "").Replace("\n", "\\n");

        internal static string rect(float a_x, float a_y, float a_w, float a_h) =>
            string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", (int)Math.Round(a_x), (int)Math.Round(a_y), (int)Math.Round(a_w), (int)Math.Round(a_h));

        static void record(string a_kind, string a_text, Rect r, int a_id = 0)
        {
            if (!m_repaint) return;
            string key = a_kind + " \"" + esc(a_text) + "\"";
            string line = key + " " + rect(r.x, r.y, r.width, r.height) + (enabled ? "" : " disabled")
                + (a_id != 0 && a_id == GUIUtility.keyboardControl ? " focused" : "");
            // text drawn several times around one spot (an outline) is one thing on screen: keep the last
            if (key == m_lastKey && Math.Abs(r.x - m_lastRect.x) <= 2 && Math.Abs(r.y - m_lastRect.y) <= 2 && r.width == m_lastRect.width && r.height == m_lastRect.height)
                m_lines[m_lines.Count - 1] = line;
            else
                m_lines.Add(line);
            m_lastKey = key;
            m_lastRect = r;
        }

        static int nextId()
        {
            int id = ++m_nextId;
            if (m_nextName != null)
            {
                m_names[m_nextName] = id;
                if (m_nextName == m_pendingFocus) { GUIUtility.keyboardControl = id; m_pendingFocus = null; }
                m_nextName = null;
            }
            return id;
        }

        // a click: down on the control makes it hot, up over it acts
        static bool press(int a_id, Rect r)
        {
            Event e = Event.current;
            if (!enabled || e == null) return false;
            if (e.type == EventType.MouseDown && r.Contains(e.mousePosition)) { GUIUtility.hotControl = a_id; e.Use(); }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == a_id) { GUIUtility.hotControl = 0; e.Use(); return r.Contains(e.mousePosition); }
            return false;
        }

        public static void SetNextControlName(string a_name) { m_nextName = a_name; }
        public static void FocusControl(string a_name)
        {
            if (m_names.TryGetValue(a_name, out int id)) GUIUtility.keyboardControl = id;
            else m_pendingFocus = a_name;
        }

        public static void Label(Rect r, string a_text) => Label(r, a_text, null);
        /// <summary>
        /// a_style is ignored here, where Unity draws the label with it, and null or empty text
        /// draws nothing, where Unity still draws the style's background.
        /// </summary>
        public static void Label(Rect r, string a_text, GUIStyle a_style) { if (!string.IsNullOrEmpty(a_text)) record("Label", a_text, r); }
        public static void Box(Rect r, string a_text) { if (!string.IsNullOrEmpty(a_text)) record("Box", a_text, r); }

        public static void DrawTexture(Rect r, Texture a_image) { if (a_image != null) record("Texture", a_image.name, r); }
        /// <summary>
        /// a_texCoords is ignored, so the whole texture is reported, where Unity draws only the
        /// part of the texture that a_texCoords names.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect r, Texture a_image, Rect a_texCoords) => DrawTexture(r, a_image);

        public static bool Button(Rect r, string a_text) => Button(r, new GUIContent(a_text), null);
        /// <summary>
        /// a_style is ignored here, where Unity draws the button with it.
        /// </summary>
        public static bool Button(Rect r, GUIContent a_content, GUIStyle a_style)
        {
            int id = nextId();
            record("Button", a_content.text, r, id);
            return press(id, r);
        }

        public static bool Toggle(Rect r, bool a_value, string a_text)
        {
            int id = nextId();
            record(a_value ? "Toggle [x]" : "Toggle [ ]", a_text, r, id);
            return press(id, r) ? !a_value : a_value;
        }

        public static float HorizontalSlider(Rect r, float a_value, float a_left, float a_right)
        {
            int id = nextId();
            Event e = Event.current;
            if (enabled && e != null && r.width > 0)
            {
                bool down = e.type == EventType.MouseDown && r.Contains(e.mousePosition);
                if (down) GUIUtility.hotControl = id;
                if (down || (e.type == EventType.MouseDrag || e.type == EventType.MouseUp) && GUIUtility.hotControl == id)
                {
                    a_value = a_left + Mathf.Clamp01((e.mousePosition.x - r.x) / r.width) * (a_right - a_left);
                    if (e.type == EventType.MouseUp) GUIUtility.hotControl = 0;
                    e.Use();
                }
            }
            record("Slider", a_value.ToString("0.##", CultureInfo.InvariantCulture), r, id);
            return a_value;
        }

        internal static string TextField(Rect r, string a_text) => field("TextField", r, a_text, -1, '\0');
        public static string TextField(Rect r, string a_text, int a_maxLength) => field("TextField", r, a_text, a_maxLength, '\0');
        public static string TextArea(Rect r, string a_text, int a_maxLength) => field("TextArea", r, a_text, a_maxLength, '\0');
        public static string PasswordField(Rect r, string a_password, char a_maskChar) => field("PasswordField", r, a_password, -1, a_maskChar);

        static string field(string a_kind, Rect r, string a_text, int a_max, char a_mask)
        {
            int id = nextId();
            string text = a_text ?? "";
            Event e = Event.current;
            if (enabled && e != null && e.type == EventType.MouseDown && r.Contains(e.mousePosition))
            {
                GUIUtility.keyboardControl = id;
                GUIUtility.m_editorId = 0;
                e.Use();
            }
            if (GUIUtility.keyboardControl == id)
            {
                if (m_repaint) m_focusSeen = true;
                if (GUIUtility.m_editorId != id) { GUIUtility.m_editorId = id; GUIUtility.m_editor = new TextEditor { pos = text.Length, selectPos = text.Length }; }
                TextEditor ed = GUIUtility.m_editor;
                ed.pos = Math.Min(ed.pos, text.Length);
                ed.selectPos = Math.Min(ed.selectPos, text.Length);
                if (enabled && e != null && e.type == EventType.KeyDown) text = ed.key(e, text, a_max);
                ed.m_text = text;
            }
            record(a_kind, a_mask != '\0' ? new string(a_mask, text.Length) : text, r, id);
            return text;
        }
    }

    public class GUIUtility
    {
        public static int keyboardControl;
        /// <summary>
        /// Internal here, public in Unity, where game code can read and set it.
        /// </summary>
        internal static int hotControl;
        internal static int m_editorId;
        internal static TextEditor m_editor;

        public static object QueryStateObject(Type a_type, int a_controlID) =>
            a_type == typeof(TextEditor) && a_controlID != 0 && a_controlID == m_editorId ? m_editor : null;
    }

    public class TextEditor
    {
        public int pos, selectPos;
        internal string m_text = "";
        public bool hasSelection => pos != selectPos;
        public void SelectAll() { selectPos = 0; pos = m_text.Length; }

        // one key event for the focused field: typed characters, Backspace, Delete, arrows, Home, End (Return is left to the game)
        internal string key(Event e, string t, int a_max)
        {
            int a = Math.Min(pos, selectPos), b = Math.Max(pos, selectPos);
            // Shift is never read, so arrows, Home and End move the cursor without extending a
            // selection as they do in Unity, and the up and down arrows do nothing here.
            switch (e.keyCode)
            {
                case KeyCode.None:
                    if (e.character < ' ') return t;
                    t = t.Remove(a, b - a);
                    if (a_max < 0 || t.Length < a_max) t = t.Insert(a++, e.character.ToString());
                    break;
                case KeyCode.Backspace: if (a == b && a > 0) a--; t = t.Remove(a, b - a); break;
                case KeyCode.Delete: if (a == b && b < t.Length) b++; t = t.Remove(a, b - a); break;
                case KeyCode.LeftArrow: if (a == b && a > 0) a--; break;
                case KeyCode.RightArrow: a = a == b ? Math.Min(t.Length, b + 1) : b; break;
                case KeyCode.Home: a = 0; break;
                case KeyCode.End: a = t.Length; break;
                default: return t;
            }
            pos = selectPos = a;
            e.Use();
            return t;
        }
    }
}
