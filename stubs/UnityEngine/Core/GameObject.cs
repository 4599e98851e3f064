// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (Unity 4), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_inScene, m_keep;
        internal bool m_active = true;
        /// <summary>
        /// Any string can be stored here, whereas Unity's tag setter throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            m_components.Add(new Transform { m_gameObject = this });
            EngineHost.register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) b.refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = addRaw(type);
            c.refresh();
            return c;
        }
        internal Component addRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            if (m_inScene && c is MonoBehaviour b) EngineHost.s_behaviours.Add(b);
            return c;
        }

        internal Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        internal Component GetComponent(string type) => m_components.FirstOrDefault(c => c.GetType().Name == type);
        internal Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() where T : Component => m_components.OfType<T>().ToArray();
        internal IEnumerable<GameObject> tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform t in transform.m_children.ToArray())
                foreach (GameObject g in t.gameObject.tree(includeInactive)) yield return g;
        }
        internal Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component =>
            tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        internal Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
        internal T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            EngineHost.sendTo(new[] { this }, methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            EngineHost.sendTo(tree(false), methodName, parameter, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        internal void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var chain = new List<GameObject>();
            for (Transform t = transform; t != null; t = t.parent) chain.Add(t.gameObject);
            EngineHost.sendTo(chain, methodName, value, options);
        }

        /// <summary>
        /// A name containing '/' is compared here as one whole name, whereas Unity's Find treats it
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.findAll(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives an empty array here, whereas Unity throws.
        /// </summary>
        internal static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.findAll(typeof(GameObject)).Cast<GameObject>().Where(g => g.tag == tag).ToArray();

        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string tag) => m_gameObject.tag == tag;
        internal virtual void refresh() { }

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponent<T>() where T : Component => m_gameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T[] GetComponents<T>() where T : Component => m_gameObject.GetComponents<T>();
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public T GetComponentInChildren<T>() where T : Component => m_gameObject.GetComponentInChildren<T>();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.BroadcastMessage(methodName, parameter, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessageUpwards(methodName, value, options);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => m_gameObject.SendMessageUpwards(methodName, null, options);

        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Renderer renderer => GetComponent<Renderer>();
        public Camera camera => GetComponent<Camera>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Light light => GetComponent<Light>();
        public Animation animation => GetComponent<Animation>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
        public GUIText guiText => GetComponent<GUIText>();
        public GUITexture guiTexture => GetComponent<GUITexture>();
        public ConstantForce constantForce => GetComponent<ConstantForce>();
        public HingeJoint hingeJoint => GetComponent<HingeJoint>();
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled { get => m_enabled; set { if (m_enabled != value) { m_enabled = value; refresh(); } } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awake, m_onEnabled, m_started;

        internal override void refresh()
        {
            if (EngineHost.s_defer > 0) { EngineHost.s_pending.Add(this); return; }
            bool live = !m_destroyed && !m_dying && m_gameObject.m_inScene && m_gameObject.activeInHierarchy;
            if (live && !m_awake) { m_awake = true; EngineHost.message(this, "Awake"); }
            bool on = live && m_enabled && !m_destroyed && !m_dying && m_gameObject.activeInHierarchy;
            if (on != m_onEnabled) { m_onEnabled = on; EngineHost.message(this, on ? "OnEnable" : "OnDisable"); }
        }
    }
}
