// Stand-in for UnityEngine.Component and Behaviour (Unity 4 API shape), written from their callers in this project.
using System;

namespace UnityEngine {

    public class Component : Object {
        // The GameObject that AddComponent is creating this component for (read by the constructor, so a subclass
        // constructor already sees its gameObject).
        [ThreadStatic] internal static GameObject pendingOwner;
        internal GameObject go;

        public Component() { go = pendingOwner; pendingOwner = null; }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }
        public string tag {
            get { return go != null ? go.tag : null; }
            set { if (go != null) go.tag = value; }
        }

        public T GetComponent<T>() { return go != null ? go.GetComponent<T>() : default(T); }
        public T GetComponentInChildren<T>() { return go != null ? go.GetComponentInChildren<T>() : default(T); }
        public T[] GetComponentsInChildren<T>() { return go != null ? go.GetComponentsInChildren<T>() : new T[0]; }

        public void SendMessage(string methodName, object value) { if (go != null) go.SendMessage(methodName, value); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public class Behaviour : Component {
        bool enabledFlag = true;

        // Gates Update/OnGUI; switching it sends OnEnable/OnDisable to a MonoBehaviour on an active object.
        public bool enabled {
            get { return enabledFlag; }
            set {
                if (enabledFlag == value) return;
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null) Engine.Refresh(mb);
            }
        }
    }
}
