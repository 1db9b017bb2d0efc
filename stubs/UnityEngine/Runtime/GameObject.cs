// Stand-in for UnityEngine.GameObject (Unity 4 API shape), written from its callers in this project.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad, isPrefab;
        bool activeSelfFlag = true;
        readonly Transform tr;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) {
            if (components != null) foreach (Type t in components) AddComponent(t);
        }
        GameObject(string name, bool prefab) {
            this.name = name;
            isPrefab = prefab;
            tag = "Untagged";
            Component.pendingOwner = this;
            tr = new Transform();
            components.Add(tr);
            Engine.Register(this);
        }

        // A prefab asset (Resources): not part of the scene, gets no messages, is not found; Instantiate makes a scene copy.
        internal static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        // Part of the scene (not a prefab asset, not destroyed).
        internal bool InScene { get { return !destroyed && !tr.root.gameObject.isPrefab; } }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// the tag manager with an error.
        /// </summary>
        public string tag { get; set; }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy {
            get { return activeSelfFlag && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.HierarchyActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
                Debug.LogError("AddComponent asking for invalid type " + (componentType == null ? "null" : componentType.Name));
                return null;
            }
            if (componentType == typeof(Transform)) {
                Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type req = rc.m_Type0;
                if (req != null && req != componentType && typeof(Component).IsAssignableFrom(req) && !req.IsAbstract && GetComponent(req) == null)
                    AddComponent(req);
            }
            Component c = AddComponentRaw(componentType);
            if (c is MonoBehaviour) Engine.Refresh((MonoBehaviour)c);
            return c;
        }

        // Creates and attaches the component without any message.
        internal Component AddComponentRaw(Type componentType) {
            Component c;
            Component.pendingOwner = this;
            try { c = (Component)Activator.CreateInstance(componentType, true); }
            finally { Component.pendingOwner = null; }
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour) Engine.RegisterBehaviour((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() {
            List<T> found = new List<T>();
            foreach (Component c in components) if (c is T) found.Add((T)(object)c);
            return found.ToArray();
        }
        public T GetComponentInChildren<T>() {
            List<T> found = new List<T>();
            CollectInChildren(this, typeof(T), found, true);
            return found.Count > 0 ? found[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            CollectInChildren(this, typeof(T), found, false);
            return found.ToArray();
        }
        // Depth first, this object first; only objects active in the hierarchy, as Unity 4 does.
        static bool CollectInChildren<T>(GameObject go, Type type, List<T> found, bool first) {
            if (!go.activeInHierarchy) return false;
            foreach (Component c in go.components) {
                if (type.IsInstanceOfType(c)) { found.Add((T)(object)c); if (first) return true; }
            }
            for (int i = 0; i < go.tr.childCount; i++) if (CollectInChildren(go.tr.GetChild(i).gameObject, type, found, first)) return true;
            return false;
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour && !c.destroyed && Engine.SendMessageTo(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // By name, or by path "a/b" ("/a/b" from a root); active objects only.
        public static GameObject Find(string name) {
            if (name == null) return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects()) {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.tr;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--) {
                    t = t.parent;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match && fromRoot && t.parent != null) match = false;
                if (match) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            foreach (GameObject go in Engine.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }
}
