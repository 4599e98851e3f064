// Stand-in for UnityEngine.Input, Screen and QualitySettings (Unity 4): the device as host/ feeds it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_now = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();
        internal static List<KeyCode> s_pressQueue = new List<KeyCode>();
        internal static Vector2 s_mouse;
        internal static string s_typeQueue = "";
        static Vector3 s_lastMouse, s_mouseDelta;

        internal static void update()
        {
            s_prev = s_now;
            s_now = new HashSet<KeyCode>(s_held);
            s_now.UnionWith(s_pressQueue);
            s_pressQueue.Clear();
            inputString = s_typeQueue;
            s_typeQueue = "";
            s_mouseDelta = mousePosition - s_lastMouse;
            s_lastMouse = mousePosition;
        }

        internal static IEnumerable<KeyCode> keysDownThisFrame => s_now.Where(k => !s_prev.Contains(k) && !k.ToString().StartsWith("Mouse")).ToList();
        public static string inputString { get; internal set; } = "";
        public static Vector3 mousePosition => new Vector3(s_mouse.x, Screen.height - s_mouse.y, 0);

        public static bool GetKey(KeyCode key) => s_now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_now.Contains(key) && !s_prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_now.Contains(key) && s_prev.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        internal static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        static float axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) =>
            (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        /// <summary>
        /// This returns the raw value with no smoothing, while Unity's GetAxis smooths keyboard
        /// axes over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        /// <summary>
        /// An axis name that is not listed gives 0 here, while Unity throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow),
            "Mouse X" => s_mouseDelta.x * 0.1f,
            "Mouse Y" => s_mouseDelta.y * 0.1f,
            _ => 0f,
        };
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        internal static bool fullScreen;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 }
            .Chunk(2).Select(p => new Resolution { width = p[0], height = p[1], refreshRate = 60 }).ToArray();
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            // The new size applies at once, while Unity switches the resolution only when the
            // current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum AnisotropicFiltering { Disable, Enable }

    public static class QualitySettings
    {
        public static int antiAliasing, vSyncCount, pixelLightCount = 4;
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
    }
}
