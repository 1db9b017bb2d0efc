// Stand-in for UnityEngine.MonoBehaviour (Unity 4 API shape), written from its callers: messages and coroutines run by Engine.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, startPending, onEnableSent;
        bool layout = true;

        public bool useGUILayout { get { return layout; } set { layout = value; } }

        // Runs the routine at once up to its first yield, then once per frame as its yield instruction allows.
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length > 1) continue;
                    object[] args = ps.Length == 1 ? new object[] { value } : null;
                    IEnumerator routine;
                    try { routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null); }
                    catch (Exception e) { Debug.LogException(e); return new Coroutine(); }
                    return StartCoroutine(routine);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return new Coroutine();
        }
    }
}
