// Stand-in for UnityEngine.GameObject: components (one of each built-in kind that Unity allows
// once), activation (Awake/OnEnable/OnDisable as Unity runs them), tags, layers, Find,
// SendMessage and the Unity 4 shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_InScene;
        readonly Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, true) { }
        /// <summary>inScene false makes an asset (a prefab): kept out of the scene, never updated,
        /// until it is instantiated.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            if (inScene) Engine.AddToScene(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub keeps any int as the layer; Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// This stub takes any string as a tag and turns null into "Untagged"; Unity throws when
        /// the tag is not one defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_InScene && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActivationChanged(this, was);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        /// <summary>Built-in components an object can have only one of.</summary>
        static readonly Type[] s_OnlyOne = { typeof(Transform), typeof(Rigidbody), typeof(Renderer), typeof(Camera), typeof(Animator),
            typeof(Animation), typeof(ParticleSystem), typeof(AudioListener), typeof(Terrain) };

        /// <summary>The components being added to this object while their required ones are added.</summary>
        [NonSerialized] readonly List<Type> m_Adding = new List<Type>();

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>Null (and an error logged) when the object already has a built-in component
        /// of that kind that there can be only one of.</summary>
        public Component AddComponent(Type type)
        {
            Type single = Array.Find(s_OnlyOne, t => t.IsAssignableFrom(type));
            if (single != null && GetComponent(single) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            // Required components come first; one that requires the component being added back
            // (MonsterAnimator and MonsterMain) does not add it a second time.
            m_Adding.Add(type);
            try
            {
                foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    Type need = ((RequireComponent)a).m_Type0;
                    if (GetComponent(need) == null && !need.IsAbstract && !m_Adding.Exists(t => need.IsAssignableFrom(t))) AddComponent(need);
                }
            }
            finally
            {
                m_Adding.Remove(type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            InitSerializedFields(c);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }
        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }
        Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy && go.m_InScene) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        Component GetComponentInParent(Type type)
        {
            // This stub searches each parent whether it is active or not; Unity's
            // GetComponentInParent without an includeInactive argument returns components only
            // from active objects.
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Finds an active object by name, or by a path such as "Root/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            // A tag that is not defined just gives an empty array in this stub, unlike Unity,
            // which throws for a tag it does not know.
            foreach (GameObject go in Engine.SceneObjects()) if (go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }

        /// <summary>A cube, sphere, ... of unit size: a renderer and a box collider, no mesh.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // This stub gives every primitive a BoxCollider; Unity gives a sphere a
            // SphereCollider, a capsule or cylinder a CapsuleCollider and a plane or quad a
            // MeshCollider, and adds a MeshFilter to each.
            go.AddComponent<BoxCollider>();
            return go;
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }
}
