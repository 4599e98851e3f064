// Stand-in for UnityEngine.Object (Unity 4) with its small enums and attributes, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        [NonSerialized] internal int m_id = ++s_nextId;
        [NonSerialized] internal bool m_destroyed, m_dying;
        internal string m_name = "";
        public HideFlags hideFlags { get; set; }

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && m_destroyed);
        public override int GetHashCode() => m_id;
        internal Object cloneAsset() { Object o = (Object)MemberwiseClone(); o.m_id = ++s_nextId; o.m_name = name + "(Clone)"; return o; }

        static bool dead(Object o) => (object)o == null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => dead(a) || dead(b) ? dead(a) && dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !dead(o);

        public static Object Instantiate(Object original) => EngineHost.instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineHost.instantiate(original, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        internal static void Destroy(Object obj, float t) { if (obj) EngineHost.s_destroyQueue.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => EngineHost.destroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_keep = true;
        }

        public static Object[] FindObjectsOfType(Type type) => EngineHost.findAll(type).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.findAll(typeof(T)).Cast<T>().ToArray();
        internal static Object FindObjectOfType(Type type) => EngineHost.findAll(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    /// <summary>
    /// Empty here, whereas Unity's HideFlags has members such as HideAndDontSave.
    /// </summary>
    public enum HideFlags { }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    /// <summary>
    /// Unity also defines World = 0, which is missing here.
    /// </summary>
    public enum Space { Self = 1 }

    [AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type m_Type0;
        /// <summary>
        /// Only one required type can be named here, whereas Unity's attribute also has
        /// constructors that take two or three types.
        /// </summary>
        public RequireComponent(Type t0) { m_Type0 = t0; }
    }
}
