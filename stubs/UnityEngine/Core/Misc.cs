// Stand-in for UnityEngine.Debug, Resources, TextAsset, LayerMask, Gizmos and the legacy Network API (Unity 4), from the game's callers.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class MissingComponentException : Exception { }

    public static class Debug
    {
        static string text(object message) => message == null ? "Null" : message.ToString();
        /// <summary>
        /// Writes to the console and ignores the context, whereas Unity logs the message and uses
        /// the context to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context = null) => Console.WriteLine(text(message));
        internal static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + text(message));
        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + text(message));
        public static void LogException(Exception exception, Object context = null) => Console.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (EngineHost.s_assets.TryGetValue(path, out Object found) && type.IsInstanceOfType(found)) return found;
            if (EngineHost.s_prefabs.TryGetValue(path, out var build) && type.IsAssignableFrom(typeof(GameObject)))
                return EngineHost.s_assets[path] = EngineHost.buildAsset(build);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".lua", ".txt" })
                {
                    string file = Path.Combine(EngineHost.resourcesDirectory, path + ext);
                    if (File.Exists(file)) return EngineHost.s_assets[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            if (type == typeof(Object)) type = path.StartsWith("Fonts/") ? typeof(Font) : null;
            if (type == null || type.IsAbstract || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)) return null;
            // Any other concrete type yields a fresh, empty instance named after the path, whereas
            // Unity returns null for a missing asset.
            Object art = (Object)Activator.CreateInstance(type);
            art.name = Path.GetFileName(path);
            return EngineHost.s_assets[path] = art;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        internal TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public struct LayerMask
    {
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Projectile", "Environment", "Shield", "Building", "IgnoringProjectile" };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum NetworkConnectionError { NoError = 0, InvalidPassword = 23 }
    public struct NetworkPlayer { public string ipAddress => "127.0.0.1"; }
    public class HostData { }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
        public static void Disconnect(int timeout = 200) { }
        /// <summary>
        /// Reports success without starting a server, unlike Unity.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) => NetworkConnectionError.NoError;
        public static void SetLevelPrefix(int prefix) { }
    }
}
