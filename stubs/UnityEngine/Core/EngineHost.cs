// Stand-in for the Unity player itself (scenes, prefabs, the frame loop, messages, cloning), driven by host/ and tests,
// with UnityEngine.Time and Application (Unity 4) as the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<(string name, Action build)> s_scenes = new List<(string, Action)>();
        // resource paths ignore case, as in Unity
        internal static Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        internal static Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> s_pending = new List<MonoBehaviour>();
        internal static List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
        internal static int s_defer, s_level = -1, s_pendingLevel = -1;
        internal static bool s_buildingAsset, s_inFrame, s_loading;
        static string s_resources, s_dataPath;

        public static bool quitRequested;
        public static Func<IEnumerable<string>> extraScreenLines;
        internal static string resourcesDirectory { get => s_resources ??= findResources(); set => s_resources = value; }
        public static string dataPath { get => s_dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Data"); set => s_dataPath = value; }

        public static void registerScene(string name, Action build) => s_scenes.Add((name, build));
        public static string[] sceneNames => s_scenes.Select(s => s.name).ToArray();
        public static void registerPrefab(string path, Func<GameObject> build) { s_prefabs[path] = build; s_assets.Remove(path); }

        public static void press(KeyCode key) => Input.s_pressQueue.Add(key);
        public static void hold(KeyCode key) => Input.s_held.Add(key);
        public static void release(KeyCode key) => Input.s_held.Remove(key);
        public static void mouse(float x, float y) => Input.s_mouse = new Vector2(x, y);
        public static void click(float x, float y, bool right = false) { mouse(x, y); press(right ? KeyCode.Mouse1 : KeyCode.Mouse0); }
        public static void type(string text) => Input.s_typeQueue += text;

        public static List<string> screen()
        {
            List<string> lines = GUI.screenLines();
            if (extraScreenLines != null) lines.AddRange(extraScreenLines());
            return lines;
        }

        public static void step(int frames) { for (int i = 0; i < frames && !quitRequested; i++) step(); }
        public static void step()
        {
            s_inFrame = true;
            Time.s_frame++;
            Time.s_time += Time.deltaTime;
            Input.update();
            guard(PhotonNetwork.serviceFrame);
            // FixedUpdate runs exactly once per frame, with the same step as Update, while Unity
            // may run it zero or several times in a frame.
            call("FixedUpdate");
            guard(() => Physics.simulate(Time.fixedDeltaTime));
            call("Update");
            call("LateUpdate");
            // OnGUI runs once per frame here, while Unity calls it several times per frame, once
            // for each GUI event such as layout and repaint.
            guard(() => GUI.runFrame(() =>
            {
                foreach (MonoBehaviour b in s_behaviours.ToArray())
                    if (b.m_onEnabled && b.m_started && methods(b.GetType(), "OnGUI").Length > 0) { GUI.beginOnGUI(); message(b, "OnGUI"); }
            }));
            for (int i = 0; i < s_destroyQueue.Count;)
            {
                var x = s_destroyQueue[i];
                if (x.time > Time.time + 1e-4f) { i++; continue; }
                s_destroyQueue.RemoveAt(i);
                destroyNow(x.obj);
            }
            // what was destroyed this frame is gone before the next level loads
            if (s_pendingLevel >= 0) guard(() => loadNow(s_pendingLevel));
            prune();
            s_inFrame = false;
        }

        public static void reset()
        {
            foreach (GameObject g in s_objects.ToArray()) if ((object)g.transform.m_parent == null) destroyNow(g);
            s_objects.Clear(); s_behaviours.Clear(); s_pending.Clear(); s_destroyQueue.Clear();
            s_scenes.Clear(); s_prefabs.Clear(); s_assets.Clear();
            s_defer = 0; s_level = s_pendingLevel = -1;
            s_buildingAsset = s_inFrame = s_loading = quitRequested = false;
            s_resources = s_dataPath = null;
            extraScreenLines = null;
            Time.s_time = Time.s_levelTime = 0; Time.s_frame = 0; Time.timeScale = 1;
            Input.s_held.Clear(); Input.s_pressQueue.Clear(); Input.s_now.Clear(); Input.s_prev.Clear(); Input.s_typeQueue = Input.inputString = "";
            Screen.SetResolution(1280, 720, false);
            PhotonNetwork.hostReset();
            Random.reseed(Random.DefaultSeed);
        }

        static string findResources()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
            return "Resources";
        }

        static void guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void prune()
        {
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        // ---- object registry, lifecycle and messages

        internal static void register(GameObject g)
        {
            if (s_buildingAsset) return;
            g.m_inScene = true;
            s_objects.Add(g);
        }

        internal static void deferred(Action a)
        {
            int mark = s_pending.Count;
            s_defer++;
            try { a(); }
            finally { s_defer--; }
            if (s_defer > 0) return;
            while (s_pending.Count > mark)
            {
                MonoBehaviour b = s_pending[mark];
                s_pending.RemoveAt(mark);
                b.refresh();
            }
        }

        static void call(string name)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (b.m_onEnabled && !b.m_started) { b.m_started = true; message(b, "Start"); }
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (b.m_onEnabled && b.m_started) message(b, name);
        }

        static readonly Dictionary<(Type, string), (MethodInfo m, Type arg)[]> s_methods = new Dictionary<(Type, string), (MethodInfo, Type)[]>();
        internal static (MethodInfo m, Type arg)[] methods(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var found)) return found;
            found = new (MethodInfo, Type)[0];
            for (Type t = type; t != null && found.Length == 0; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .Select(m => (m, m.GetParameters().FirstOrDefault()?.ParameterType)).ToArray();
            return s_methods[(type, name)] = found;
        }

        internal static bool message(Component target, string name, object arg = null)
        {
            var ms = methods(target.GetType(), name);
            if (ms.Length == 0) return false;
            var m = ms.FirstOrDefault(x => (x.arg != null) == (arg != null));
            if (m.m == null) m = ms[0];
            try
            {
                object a = arg ?? (m.arg != null && m.arg.IsValueType ? Activator.CreateInstance(m.arg) : null);
                m.m.Invoke(target, m.arg == null ? null : new[] { a });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static void sendTo(IEnumerable<GameObject> objects, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in objects.ToList())
                if (g && g.activeInHierarchy)
                    foreach (Component c in g.m_components.ToArray())
                        if (c is MonoBehaviour && c) any |= message(c, name, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static List<Object> findAll(Type type)
        {
            var live = s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy);
            return type.IsAssignableFrom(typeof(GameObject)) ? live.Cast<Object>().ToList()
                : live.SelectMany(g => g.m_components).Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).Cast<Object>().ToList();
        }

        internal static void destroyNow(Object o)
        {
            if (!o || o.m_dying) return;
            // Destroying a Transform is silently ignored here, while Unity logs an error for it.
            if (o is Transform) return;
            o.m_dying = true;
            if (o is GameObject g)
            {
                foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour b) farewell(b);
                foreach (Transform t in g.transform.m_children.ToArray()) destroyNow(t.gameObject);
                foreach (Component c in g.m_components.ToArray()) destroyNow(c);
                g.transform.setParent(null);
                g.transform.m_destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) farewell(b);
                c.m_gameObject.m_components.Remove(c);
            }
            o.m_destroyed = true;
        }

        // OnDisable and OnDestroy once, while the object still holds all its components (as Unity calls them).
        static void farewell(MonoBehaviour b)
        {
            if (b.m_onEnabled) { b.m_onEnabled = false; message(b, "OnDisable"); }
            if (b.m_awake) { b.m_awake = false; message(b, "OnDestroy"); }
        }

        internal static GameObject buildAsset(Func<GameObject> build)
        {
            bool was = s_buildingAsset;
            s_buildingAsset = true;
            GameObject g = null;
            try { deferred(() => g = build()); }
            finally { s_buildingAsset = was; }
            return g;
        }

        // ---- Instantiate: clone the hierarchy, copy the serialized fields, remap references into the clone

        internal static Object instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.cloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            deferred(() =>
            {
                root = cloneObject(src, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component s)
                        for (Type t = s.GetType(); t != typeof(Object); t = t.BaseType)
                            foreach (FieldInfo f in fields(t)) f.SetValue(pair.Value, copy(f.GetValue(s), map));
                root.name = src.name + "(Clone)";
                root.transform.m_localPosition = position ?? src.transform.position;
                root.transform.m_localRotation = Transform.safe(rotation ?? src.transform.rotation);
                foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) b.refresh();
            });
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject cloneObject(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, m_active = s.m_active, hideFlags = s.hideFlags };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.setParent(parent);
            foreach (Component c in s.m_components.Skip(1)) map[c] = g.addRaw(c.GetType());
            foreach (Transform t in s.transform.m_children) cloneObject(t.gameObject, g.transform, map);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] fields(Type t)
        {
            if (s_fields.TryGetValue(t, out var found)) return found;
            bool stub = t.Assembly == typeof(Object).Assembly;
            return s_fields[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsNotSerialized && serialized(f.FieldType, stub)
                    && (stub || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly)).ToArray();
        }

        static bool isList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        // Unity's rule for scripts: values, strings, Objects, arrays/Lists, [Serializable] classes; never delegates or .NET/Lua objects
        static bool serialized(Type t, bool stub)
        {
            // Arrays of any rank and Lists of any element type count as serialized here, so
            // Instantiate copies fields that Unity would leave at their defaults, such as
            // multidimensional arrays or nested lists.
            if (t.IsValueType || t == typeof(string) || t.IsArray || isList(t) || typeof(Object).IsAssignableFrom(t)) return true;
            string ns = t.Namespace ?? "";
            if (typeof(Delegate).IsAssignableFrom(t) || ns.StartsWith("System") || ns.StartsWith("NLua")) return false;
            return stub || t.IsSerializable || t.Assembly == typeof(Object).Assembly;
        }

        static object copy(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out object c) ? c : v;
            if (v is Array a)
            {
                Array r = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) r.SetValue(copy(a.GetValue(i), map), i);
                return r;
            }
            if (v != null && isList(v.GetType()))
            {
                IList r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v) r.Add(copy(x, map));
                return r;
            }
            // Instances of [Serializable] classes are shared by reference between the original and
            // the clone here, while Unity's Instantiate gives the clone its own copy.
            return v;
        }

        // ---- scenes

        internal static void loadNow(int index)
        {
            s_pendingLevel = -1;
            s_loading = true;
            try
            {
                foreach (GameObject g in s_objects.ToArray())
                    if ((object)g.transform.m_parent == null && !g.m_keep) destroyNow(g);
                prune();
                s_level = index;
                Time.s_levelTime = Time.s_time;
                deferred(s_scenes[index].build);
                foreach (Object g in findAll(typeof(GameObject)))
                    ((GameObject)g).SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
                Console.WriteLine("scene " + index + " " + s_scenes[index].name);
            }
            finally { s_loading = false; }
        }
    }

    public static class Time
    {
        internal static double s_time, s_levelTime;
        internal static int s_frame;
        public static float timeScale = 1f;
        /// <summary>
        /// Each frame advances time by a fixed 0.02 seconds times timeScale, while Unity measures
        /// how long the frame really took.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
        /// <summary>
        /// This follows deltaTime and so changes with timeScale, while in Unity fixedDeltaTime is a
        /// separate setting that timeScale leaves unchanged.
        /// </summary>
        public static float fixedDeltaTime => deltaTime;
        public static float smoothDeltaTime => deltaTime;
        public static float maximumDeltaTime => 0.3333333f;
        public static float time => (float)s_time;
        public static float fixedTime => (float)s_time;
        public static float timeSinceLevelLoad => (float)(s_time - s_levelTime);
        /// <summary>
        /// This counts frames at 0.02 seconds each, so it follows step() calls rather than
        /// wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => s_frame * 0.02f;
        public static int frameCount => s_frame;
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground;
        public static string dataPath => EngineHost.dataPath;
        public static int loadedLevel => EngineHost.s_level;
        public static string loadedLevelName => EngineHost.s_level < 0 ? "" : EngineHost.s_scenes[EngineHost.s_level].name;

        public static void LoadLevel(string name)
        {
            int index = EngineHost.s_scenes.FindIndex(s => s.name == name);
            if (index < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            else LoadLevel(index);
        }
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= EngineHost.s_scenes.Count) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
            else if (EngineHost.s_inFrame || EngineHost.s_loading) EngineHost.s_pendingLevel = index;
            else EngineHost.loadNow(index);
        }

        public static void Quit()
        {
            if (EngineHost.quitRequested) return;
            foreach (Object g in EngineHost.findAll(typeof(GameObject)))
                ((GameObject)g).SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            // The flag only stops step(int) from running more frames, while Unity shuts the player
            // down.
            EngineHost.quitRequested = true;
        }
        /// <summary>
        /// The URL is only printed here, while Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url " + url);
        /// <summary>
        /// The file is written at once from a new texture of screen size rather than from the
        /// rendered frame, while Unity captures the frame when it ends.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 0) => File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
    }
}
