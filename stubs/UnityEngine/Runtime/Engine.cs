// Stand-in host side of the Unity engine (no Unity counterpart): the scene table, the frame loop at a fixed step, messages,
// coroutines, deferred Destroy and level loading. The Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public static class Engine {
        // The fixed step of the frame loop, in seconds.
        public static float FrameStep = 1f / 30f;
        // Read by Application.dataPath, persistentDataPath, streamingAssetsPath (null: their defaults).
        public static string DataPath, PersistentDataPath, StreamingAssetsPath;
        // Set by Application.Quit().
        public static bool QuitRequested;
        // Where Debug.Log* write; every line is also kept in Logged.
        public static TextWriter LogWriter = Console.Out;
        public static List<string> Logged = new List<string>();

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<PendingLoad> loads = new List<PendingLoad>();
        static readonly List<string> sceneNames = new List<string>();
        static readonly List<Action> sceneBuilders = new List<Action>();
        internal static int loadedLevel = -1;
        internal static string loadedLevelName = "";
        static bool inFrame, loading;

        class PendingLoad { public int index; public bool additive; public AsyncOperation op; }
        enum Phase { Fixed, Normal, EndOfFrame }

        // ---- host API ----

        // The scene table: the index of a scene is its order of registration; registering a name again replaces its builder.
        public static void AddScene(string name, Action build) {
            int i = sceneNames.IndexOf(name);
            if (i >= 0) sceneBuilders[i] = build;
            else { sceneNames.Add(name); sceneBuilders.Add(build); }
        }

        // Destroys every object, forgets the scene table, time, input, GUI records, the loaded scene, the log and QuitRequested.
        public static void Reset() {
            if (inFrame) throw new InvalidOperationException("Engine.Reset during a frame");
            // OnDestroy may make new objects (a manager found again): they go too
            for (int pass = 0; pass < 10 && gameObjects.Count > 0; pass++) {
                foreach (GameObject go in gameObjects.ToArray()) {
                    if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            loads.Clear();
            sceneNames.Clear();
            sceneBuilders.Clear();
            loading = false;
            loadedLevel = -1;
            loadedLevelName = "";
            QuitRequested = false;
            Time.Reset();
            HostInput.Reset();
            GUI.Reset();
            lock (Logged) Logged.Clear();
        }

        // One frame: time, input, pending Starts, FixedUpdate, OnGUI for the input, Update, coroutines, LateUpdate, OnGUI, end-of-frame
        // coroutines, deferred Destroy, then the level loads asked for during the frame.
        public static void Step() {
            if (inFrame) throw new InvalidOperationException("Engine.Step during a frame");
            inFrame = true;
            try {
                Time.frames++;
                // Game time moves by the fixed FrameStep each frame, whatever the wall clock does,
                // while Unity's frame time follows real elapsed time.
                Time.delta = FrameStep * Time.timeScale;
                Time.now += Time.delta;
                Time.realtime += FrameStep;
                HostInput.NextFrame();
                RunPendingStarts();
                int fixedSteps = 0;
                while (Time.fixedDeltaTime > 0f && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6) {
                    // Past ten fixed steps in one frame the rest of the backlog is dropped; Unity
                    // bounds this catch-up with Time.maximumDeltaTime instead.
                    if (++fixedSteps > 10) { Time.fixedNow = Time.now; break; }
                    Time.fixedNow += Time.fixedDeltaTime;
                    Time.inFixedUpdate = true;
                    try {
                        Broadcast("FixedUpdate");
                        RunCoroutines(Phase.Fixed);
                    } finally { Time.inFixedUpdate = false; }
                }
                if (Input.touchCount > 0 || HostInput.keysDown.Count > 0) GUIPass(true);
                Broadcast("Update");
                RunCoroutines(Phase.Normal);
                Broadcast("LateUpdate");
                Broadcast("OnPostRender", mb => { Camera c = mb.GetComponent<Camera>(); return c != null && c.enabled; });
                GUIPass(false);
                RunCoroutines(Phase.EndOfFrame);
                ProcessDestroys();
                ProcessLoads();
            } finally { inFrame = false; }
        }

        static void GUIPass(bool input) {
            GUI.BeginFrame(input);
            try { Broadcast("OnGUI"); } finally { GUI.EndFrame(input); }
        }

        // Steps until that much time (of frame steps) has passed, or until Application.Quit.
        public static void Run(float seconds) {
            int n = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < n && !QuitRequested; i++) Step();
        }

        // ---- scene objects ----

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static GameObject[] SceneObjects() {
            List<GameObject> list = new List<GameObject>(gameObjects.Count);
            foreach (GameObject go in gameObjects) if (go.InScene) list.Add(go);
            return list.ToArray();
        }

        internal static List<GameObject> Subtree(GameObject root) {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }
        static void AddSubtree(GameObject go, List<GameObject> list) {
            list.Add(go);
            foreach (Transform c in go.transform.children.ToArray()) AddSubtree(c.gameObject, list);
        }

        // Brings a behaviour's messages up to date with its object's state: Awake the first time the object is active,
        // OnEnable/OnDisable when "enabled and active" changes, Start queued for before its first Update.
        internal static void Refresh(MonoBehaviour mb) {
            if (mb.destroyed) return;
            GameObject go = mb.gameObject;
            if (go == null || !go.InScene) return;
            if (!mb.awoken && go.activeInHierarchy) {
                mb.awoken = true;
                SendMessageTo(mb, "Awake", null, true);
            }
            bool want = !mb.destroyed && !go.destroyed && go.activeInHierarchy && mb.enabled;
            if (want && !mb.onEnableSent) {
                mb.onEnableSent = true;
                if (!mb.started && !mb.startPending) { mb.startPending = true; pendingStart.Add(mb); }
                SendMessageTo(mb, "OnEnable", null, true);
            } else if (!want && mb.onEnableSent) {
                mb.onEnableSent = false;
                SendMessageTo(mb, "OnDisable", null, true);
            }
        }

        internal static void HierarchyActivityChanged(GameObject go, bool wasActive) {
            if (!go.InScene || go.activeInHierarchy == wasActive) return;
            bool now = go.activeInHierarchy;
            foreach (GameObject g in Subtree(go)) {
                foreach (Component c in g.components.ToArray()) {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (!now) StopCoroutines(mb);
                    Refresh(mb);
                }
            }
        }

        static void RunPendingStarts() {
            for (int pass = 0; pass < 100 && pendingStart.Count > 0; pass++) {
                bool any = false;
                foreach (MonoBehaviour mb in pendingStart.ToArray()) {
                    if (mb.destroyed) { pendingStart.Remove(mb); mb.startPending = false; continue; }
                    if (!mb.onEnableSent) continue;
                    pendingStart.Remove(mb);
                    mb.startPending = false;
                    mb.started = true;
                    any = true;
                    SendMessageTo(mb, "Start", null, true);
                }
                if (!any) break;
            }
        }

        // A message to every live behaviour, or to those "only" keeps (OnPostRender: the scripts of an enabled camera, after its inert render).
        static void Broadcast(string message, Func<MonoBehaviour, bool> only = null) {
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (mb.destroyed || !mb.started || !mb.onEnableSent || (only != null && !only(mb))) continue;
                SendMessageTo(mb, message, null, true);
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float t) {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.now + t : double.NegativeInfinity));
        }

        static void ProcessDestroys() {
            for (int pass = 0; pass < 10; pass++) {
                List<Object> due = new List<Object>();
                for (int i = 0; i < destroyQueue.Count; ) {
                    if (destroyQueue[i].Value <= Time.now + 1e-9) { due.Add(destroyQueue[i].Key); destroyQueue.RemoveAt(i); }
                    else i++;
                }
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        // OnDisable and OnDestroy, then the object (and a GameObject's children and components) compares equal to null.
        internal static void DestroyNow(Object obj) {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) {
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all) {
                    if (g.destroyed) continue;
                    foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) SendDestroyMessages((MonoBehaviour)c);
                }
                go.transform.SetParentRaw(null);
                foreach (GameObject g in all) {
                    foreach (Component c in g.components) {
                        c.destroyed = true;
                        if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
                    }
                    g.destroyed = true;
                }
                gameObjects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            } else if (obj is Transform) {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            } else if (obj is Component) {
                Component c = (Component)obj;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) SendDestroyMessages(mb);
                c.destroyed = true;
                if (c.gameObject != null) c.gameObject.components.Remove(c);
                if (mb != null) { StopCoroutines(mb); behaviours.Remove(mb); }
            } else {
                if (obj is ScriptableObject) {
                    SendMessageTo(obj, "OnDisable", null, true);
                    SendMessageTo(obj, "OnDestroy", null, true);
                }
                obj.destroyed = true;
            }
        }

        static void SendDestroyMessages(MonoBehaviour mb) {
            if (mb.destroyed) return;
            if (mb.onEnableSent) { mb.onEnableSent = false; SendMessageTo(mb, "OnDisable", null, true); }
            if (mb.awoken) SendMessageTo(mb, "OnDestroy", null, true);
        }

        // ---- messages ----

        static readonly ConcurrentDictionary<(Type, string, Type, bool), MethodInfo> messageCache = new ConcurrentDictionary<(Type, string, Type, bool), MethodInfo>();

        // Calls the instance method of that name (private too, on base classes too) with no parameter or with one that
        // takes the value; a method returning IEnumerator runs as a coroutine. Exceptions are logged and swallowed, as
        // Unity does. Returns whether the target had such a method.
        internal static bool SendMessageTo(Object target, string name, object value, bool noParameter = false) {
            Type argType = value == null ? null : value.GetType();
            MethodInfo m = messageCache.GetOrAdd((target.GetType(), name, argType, noParameter), k => FindMessage(k.Item1, k.Item2, k.Item3, k.Item4));
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
            try {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                IEnumerator routine = r as IEnumerator;
                if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine);
            } catch (Exception e) {
                Debug.LogException(e);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string name, Type argType, bool noParameter) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && !noParameter) {
                        Type pt = ps[0].ParameterType;
                        if (argType == null ? !pt.IsValueType : pt.IsAssignableFrom(argType)) return m;
                    }
                }
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine co = new Coroutine();
            if (routine == null) return co;
            GameObject go = owner.gameObject;
            if (owner.destroyed || go == null || !go.InScene || !go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return co;
            }
            co.owner = owner;
            co.routine = routine;
            co.done = false;
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co) {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            if (!more) { co.done = true; return; }
            object y = co.routine.Current;
            co.yieldFrame = Time.frames;
            if (y is WaitForSeconds) co.resumeAt = Time.now + ((WaitForSeconds)y).seconds;
            else if (y is IEnumerator && !(y is WWW)) y = StartCoroutine(co.owner, (IEnumerator)y);
            co.waitFor = y;
        }

        static bool Ready(Coroutine co, Phase phase) {
            object y = co.waitFor;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (y is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (phase != Phase.Normal || Time.frames <= co.yieldFrame) return false;
            if (y is WaitForSeconds) return Time.now >= co.resumeAt - 1e-9;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            if (y is WWW) return ((WWW)y).isDone;
            return true;
        }

        static void RunCoroutines(Phase phase) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done) continue;
                MonoBehaviour mb = co.owner;
                if (mb.destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, phase)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void StopCoroutines(MonoBehaviour mb) {
            foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.done = true;
        }

        // ---- levels ----

        internal static int SceneIndex(string name) { return name == null ? -1 : sceneNames.IndexOf(name); }
        internal static bool IsLoadingLevel { get { return loading || loads.Count > 0; } }

        // During a frame the load happens at its end (after the deferred Destroys); from the host, at once.
        internal static void LoadLevel(int index, string name, bool additive, AsyncOperation op) {
            if (index < 0 || index >= sceneNames.Count) {
                Debug.LogError("Level '" + (name ?? "") + "' (" + (name != null ? -1 : index) + ") couldn't be loaded because it has not been added to the build settings.");
                if (op != null) op.done = true;
                return;
            }
            if (inFrame || loading || op != null) { loads.Add(new PendingLoad { index = index, additive = additive, op = op }); return; }
            LoadNow(index, additive);
        }

        internal static AsyncOperation LoadLevelAsync(string name, bool additive) {
            AsyncOperation op = new AsyncOperation(false);
            LoadLevel(SceneIndex(name), name, additive, op);
            return op;
        }

        static void ProcessLoads() {
            for (int n = 0; n < 10 && loads.Count > 0; n++) {
                PendingLoad l = loads[0];
                loads.RemoveAt(0);
                LoadNow(l.index, l.additive);
                // An async load finishes all at once at the end of the frame that asked for it, or
                // at the end of the next Step if the host asked for it, whereas Unity loads in the
                // background over the following frames.
                if (l.op != null) l.op.done = true;
            }
        }

        // Destroys the roots that are not DontDestroyOnLoad (not for an additive load), runs the scene's builder, then
        // sends OnLevelWasLoaded(index) to every active behaviour (not for the first scene, as Unity does at startup).
        static void LoadNow(int index, bool additive) {
            bool startup = loadedLevel < 0 && !additive;
            loading = true;
            try {
                if (!additive) {
                    foreach (GameObject go in gameObjects.ToArray()) {
                        if (!go.destroyed && go.InScene && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
                    }
                    loadedLevel = index;
                    loadedLevelName = sceneNames[index];
                }
                try { sceneBuilders[index](); }
                catch (Exception e) { Debug.LogException(e); }
            } finally { loading = false; }
            if (startup) return;
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (!mb.destroyed && mb.awoken && mb.gameObject.InScene && mb.gameObject.activeInHierarchy)
                    SendMessageTo(mb, "OnLevelWasLoaded", index);
            }
        }

        internal static void Quit() {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (!mb.destroyed && mb.awoken && mb.gameObject.InScene) SendMessageTo(mb, "OnApplicationQuit", null, true);
            }
        }

        // ---- log ----

        internal static void WriteLog(string line) {
            lock (Logged) {
                Logged.Add(line);
                if (LogWriter != null) LogWriter.WriteLine(line);
            }
        }
    }
}
