// Stand-in for UnityEngine.Event, EventType and EventModifiers (Unity 4 IMGUI), written from the game's callers.
using System;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12 }

    [Flags] internal enum EventModifiers { Shift = 1, Control = 2, Alt = 4, Command = 8 }

    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
        internal char character;
        public Vector2 mousePosition;
        public int button;
        internal EventModifiers modifiers;

        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        internal bool isMouse => type <= EventType.MouseDrag;
        public void Use() { type = EventType.Used; }

        // "&" alt, "^" control, "%" command, "#" shift, then a key name ("return", "a", "1", "up", "f1", ...)
        public static Event KeyboardEvent(string a_key)
        {
            Event e = new Event { type = EventType.KeyDown };
            int i = 0;
            for (; i < a_key.Length - 1 && "&^%#".IndexOf(a_key[i]) >= 0; i++)
                e.modifiers |= a_key[i] == '&' ? EventModifiers.Alt : a_key[i] == '^' ? EventModifiers.Control : a_key[i] == '%' ? EventModifiers.Command : EventModifiers.Shift;
            string k = a_key.Substring(i).ToLowerInvariant();
            k = k.Length == 1 && char.IsDigit(k[0]) ? "alpha" + k : k switch
            {
                "up" => "uparrow", "down" => "downarrow", "left" => "leftarrow", "right" => "rightarrow",
                "enter" => "keypadenter", "pgup" => "pageup", "pgdown" => "pagedown", _ => k
            };
            Enum.TryParse(k, true, out e.keyCode);
            return e;
        }

        public override bool Equals(object a_other)
        {
            Event e = a_other as Event;
            if (e == null || e.type != type || e.modifiers != modifiers) return false;
            return isKey ? e.keyCode == keyCode : isMouse && e.mousePosition == mousePosition;
        }

        public override int GetHashCode() => ((int)type * 397 ^ (int)keyCode) * 31 ^ (int)modifiers;
    }
}
