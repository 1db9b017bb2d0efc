// Stand-in for UnityEngine.ScriptableObject (Unity 4 API shape), written from its callers: Awake and OnEnable at CreateInstance.
using System;

namespace UnityEngine {

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.SendMessageTo(so, "Awake", null);
            Engine.SendMessageTo(so, "OnEnable", null);
            return so;
        }
    }
}
