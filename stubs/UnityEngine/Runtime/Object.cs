// Stand-in for UnityEngine.Object (Unity 4 API shape), written from its callers: destroyed objects compare equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public class Object {
        static int nextId;
        /// <summary>
        /// Unity's public GetInstanceID, the usual way callers read this id, has no counterpart in
        /// this stub, so code calling it does not compile.
        /// </summary>
        internal int instanceId;
        internal bool destroyed;
        string objectName = "";

        public Object() { instanceId = System.Threading.Interlocked.Increment(ref nextId); }

        public string name {
            get { Component c = this as Component; return c != null ? (c.gameObject != null ? c.gameObject.name : "") : objectName; }
            set { Component c = this as Component; if (c != null) { if (c.gameObject != null) c.gameObject.name = value; } else objectName = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        public override bool Equals(object other) {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Unity compares against the native object: a destroyed object is equal to null.
        public static bool operator ==(Object x, Object y) {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return x.destroyed;
            if (xNull) return y.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !(exists == null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj) {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.Instantiate(original, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>
        /// Gives the first active match in creation order; Unity promises no particular one when
        /// several match.
        /// </summary>
        public static Object FindObjectOfType(Type type) {
            Array all = FindObjectsOfType(type);
            return all.Length > 0 ? (Object)all.GetValue(0) : null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        // Active scene objects of the type, in creation order, as an array of that type.
        public static Object[] FindObjectsOfType(Type type) {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects()) {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array result = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        internal Object CloneShallow() { Object c = (Object)MemberwiseClone(); c.instanceId = System.Threading.Interlocked.Increment(ref nextId); c.destroyed = false; return c; }
    }
}
