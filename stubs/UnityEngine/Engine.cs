// Stand-in for Unity's player loop: scenes, the object lifecycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, invokes, delayed destruction, Instantiate and the
// log. Whoever drives the program (host, tests) registers scenes, sets input and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    /// <summary>
    /// Runs a single-threaded imitation of Unity's player loop that a host or test drives by
    /// registering scenes, feeding input and calling Frame. Each frame runs Start, Update, invokes,
    /// coroutines, LateUpdate, end-of-frame coroutines, queued destruction and then any pending
    /// scene load, in that order, before the frame count advances. Lifecycle messages are found by
    /// reflection and cached per type, name and parameter count, and their exceptions are logged,
    /// not rethrown. Objects built by a scene factory or by Instantiate stay out of every scene
    /// inside AsAssets until Awaken places them in the active or DontDestroyOnLoad scene and runs
    /// Awake and OnEnable.
    /// </summary>
    public static class Engine
    {
        public sealed class SceneData
        {
            public string name; public int buildIndex;
            public readonly List<GameObject> roots = new List<GameObject>();
        }
        public sealed class LogEntry
        {
            public LogType type; public string message;
            public override string ToString() { return type + ": " + message; }
        }
        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float rate; public bool cancelled; }

        /// <summary>Seconds a frame lasts; from the "frame_time" setting.</summary>
        public static float FrameTime = 0.02f;
        public static int FrameCount;
        public static double Now { get { return FrameCount * (double)FrameTime; } }
        /// <summary>Echo the log to the console.</summary>
        public static bool Echo = true;
        public static bool QuitRequested;
        internal static event Action AfterUpdate;
        internal static event Action OnReset;

        static readonly List<LogEntry> s_Logs = new List<LogEntry>();
        static SceneData s_Active = new SceneData { name = "", buildIndex = -1 };
        static readonly SceneData s_DDOL = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        static readonly List<KeyValuePair<string, Func<IEnumerable<GameObject>>>> s_Scenes = new List<KeyValuePair<string, Func<IEnumerable<GameObject>>>>();
        static int s_AssetScope;
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static int s_PendingScene = -1;
        static AsyncOperation s_PendingOp;
        static bool s_InEndOfFrame;

        // ---- driver API ----
        public static List<LogEntry> Logs { get { lock (s_Logs) return s_Logs.ToList(); } }
        public static List<string> Errors { get { return Logs.Where(l => l.type == LogType.Error || l.type == LogType.Exception || l.type == LogType.Assert).Select(l => l.message).ToList(); } }
        public static bool Logged(string part) { return Logs.Any(l => l.message.Contains(part)); }
        public static void ClearLogs() { lock (s_Logs) s_Logs.Clear(); }

        /// <summary>Registers a scene by name; build index follows the order of registration.</summary>
        public static void AddScene(string name, Func<IEnumerable<GameObject>> build)
        {
            s_Scenes.RemoveAll(s => s.Key == name);
            s_Scenes.Add(new KeyValuePair<string, Func<IEnumerable<GameObject>>>(name, build));
        }
        public static void LoadScene(string name) { DoLoadScene(SceneIndex(name)); }
        public static SceneData ActiveScene { get { return s_Active; } }

        public static void Frame()
        {
            FrameTime = Settings.GetFloat("frame_time", FrameTime);
            Input.BeginFrame();
            RunStarts();
            // Physics is stepped once per frame here, whereas Unity steps physics and FixedUpdate
            // on its own fixed timestep, zero or more times per frame.
            Physics.Simulate();
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");
            AfterUpdate?.Invoke();
            RunInvokes();
            RunCoroutines();
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            s_InEndOfFrame = true;
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && c.m_EndOfFrame && c.m_EndFrame <= FrameCount) { c.m_EndOfFrame = false; Step(c); }
            s_InEndOfFrame = false;
            foreach (var d in s_DestroyQueue.ToArray())
                if (d.Value <= Now + 1e-6) { s_DestroyQueue.Remove(d); DestroyNow(d.Key); }
            if (s_PendingScene >= 0) { int i = s_PendingScene; s_PendingScene = -1; DoLoadScene(i); }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
            FrameCount++;
        }
        public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
        /// <summary>Runs frames until the condition holds (true), or until maxFrames have passed and, for
        /// what waits on the network or a thread, 10 s of real time (false); frames past maxFrames are paced.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; !condition(); i++)
            {
                if (i >= maxFrames && clock.Elapsed.TotalSeconds > 10) return false;
                Frame();
                if (i >= maxFrames) System.Threading.Thread.Sleep(5);
                else if (i % 10 == 9) System.Threading.Thread.Sleep(1);
            }
            return true;
        }
        public static void RunSeconds(float seconds) { Frames((int)Math.Ceiling(seconds / FrameTime)); }

        /// <summary>Drops every object, scene, coroutine and the log, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects(s_Active).Concat(AllObjects(s_DDOL)).ToList())
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_Active = new SceneData { name = "", buildIndex = -1 };
            s_DDOL.roots.Clear();
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
            s_PendingScene = -1; s_PendingOp = null;
            FrameCount = 0; QuitRequested = false;
            ClearLogs();
            Input.Clear();
            UnityEngine.Random.Reset();
            PlayerPrefs.Reload();
            Resources.ClearCache();
            OnReset?.Invoke();
        }

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        public static void SetMouse(int button, bool down) { Input.SetMouse(button, down); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void SetAxis(string axis, float value) { Input.SetAxis(axis, value); }

        // ---- log ----
        internal static void Log(LogType type, string message)
        {
            lock (s_Logs) s_Logs.Add(new LogEntry { type = type, message = message });
            if (Echo) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
        }

        // ---- objects and scenes ----
        internal static void Adopt(GameObject go)
        {
            if (s_AssetScope > 0) return;
            go.m_Scene = s_Active;
            s_Active.roots.Add(go);
        }
        internal static void AddRoot(GameObject go) { if (go.m_Scene != null && !go.m_Scene.roots.Contains(go)) go.m_Scene.roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { if (go.m_Scene != null) go.m_Scene.roots.Remove(go); }
        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            if (scene == null) return;
            if (go.m_Scene == null) { Awaken(new[] { go }, scene, false); return; }
            foreach (var g in Subtree(go)) g.m_Scene = scene;
        }
        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || !go.IsLive) return;
            var root = go.transform.root.gameObject;
            if (root.m_Scene == s_DDOL) return;
            Debug.Log("[Engine] DontDestroyOnLoad " + root.name);
            root.m_Scene.roots.Remove(root);
            foreach (var g in Subtree(root)) g.m_Scene = s_DDOL;
            s_DDOL.roots.Add(root);
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.m_Children.ToArray())
                foreach (var g in Subtree(c.m_GameObject)) yield return g;
        }
        static IEnumerable<GameObject> AllObjects(SceneData s) { return s.roots.ToArray().SelectMany(Subtree); }
        internal static IEnumerable<GameObject> AllLiveObjects() { return AllObjects(s_Active).Concat(AllObjects(s_DDOL)).Where(g => !g.m_Destroyed); }
        internal static IEnumerable<Object> LiveComponents(Type type)
        {
            return AllLiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents(type));
        }
        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/');
                int slash = parts.IndexOf('/');
                string first = parts.Substring(0, slash), rest = parts.Substring(slash + 1);
                var starts = name.StartsWith("/") ? s_Active.roots.Concat(s_DDOL.roots) : AllLiveObjects();
                foreach (var g in starts.ToList())
                {
                    if (g.name != first) continue;
                    var t = g.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllLiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Runs build with new GameObjects kept out of the scene (as assets); returns what it built.</summary>
        internal static T AsAssets<T>(Func<T> build)
        {
            s_AssetScope++;
            try { return build(); } finally { s_AssetScope--; }
        }

        /// <summary>Puts built objects into a scene, then runs Awake/OnEnable on the active ones.</summary>
        internal static void Awaken(IEnumerable<GameObject> roots, SceneData scene, bool addRoots = true)
        {
            var list = roots.ToList();
            foreach (var root in list)
            {
                foreach (var g in Subtree(root))
                {
                    g.m_Scene = scene;
                    foreach (var mb in g.m_Components.OfType<MonoBehaviour>()) s_Behaviours.Add(mb);
                }
                if (root.transform.m_Parent == null && addRoots) scene.roots.Add(root);
            }
            foreach (var root in list) if (root.activeInHierarchy) ActivationChanged(root, true);
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) WakeUp(mb);
        }
        static void WakeUp(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (!mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }
        static IEnumerable<GameObject> ActivePart(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.m_Children.ToArray())
                if (c.m_GameObject.m_ActiveSelf)
                    foreach (var g in ActivePart(c.m_GameObject)) yield return g;
        }
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var g in ActivePart(go).ToList())
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (nowActive) { if (g.activeInHierarchy) WakeUp(mb); continue; }
                    if (mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed) Call(mb, "OnDisable");
                    StopCoroutines(mb, c => true);
                }
        }
        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            var mb = b as MonoBehaviour;
            if (mb == null) return;
            if (enabled) WakeUp(mb);
            else if (mb.m_Awoken) Call(mb, "OnDisable");
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var todo = s_Behaviours.Where(mb => !mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled).ToList();
                if (todo.Count == 0) return;
                foreach (var mb in todo)
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    var m = FindMethod(mb.GetType(), "Start", 0);
                    if (m == null) continue;
                    object r = Invoke(mb, m, null);
                    if (r is IEnumerator e) StartCoroutine(mb, e, null);
                }
            }
        }

        // ---- messages ----
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int paramCount = -1)
        {
            var key = new KeyValuePair<Type, string>(type, name + "/" + paramCount);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out var found)) return found;
                MethodInfo m = null;
                for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(mi => mi.Name == name && (paramCount < 0 || mi.GetParameters().Length == paramCount))
                         .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                s_Methods[key] = m;
                return m;
            }
        }
        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message, 0);
            if (m != null) Invoke(mb, m, null);
        }
        internal static bool CallByName(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            var r = Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            if (r is IEnumerator e) StartCoroutine(mb, e, null);
            return true;
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
                return null;
            }
            if (routine == null) return null;
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.m_Done) { c.m_Done = true; return; }
            object y = c.m_Routine.Current;
            c.m_WaitOn = null; c.m_EndOfFrame = false; c.m_WaitUntil = 0; c.m_ResumeFrame = FrameCount + 1;
            if (y is WaitForSeconds w) c.m_WaitUntil = Now + w.m_Seconds;
            else if (y is WaitForEndOfFrame) { c.m_EndOfFrame = true; c.m_EndFrame = s_InEndOfFrame ? FrameCount + 1 : FrameCount; }
            else if (y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation) c.m_WaitOn = y;
            else if (y is IEnumerator e) c.m_WaitOn = StartCoroutine(c.m_Owner, e, null);
        }
        static bool Ready(Coroutine c)
        {
            if (FrameCount < c.m_ResumeFrame) return false;
            if (c.m_WaitUntil > 0 && Now + 1e-6 < c.m_WaitUntil) return false;
            switch (c.m_WaitOn)
            {
                case Coroutine ch: return ch.m_Done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation ao: return ao.isDone;
            }
            return true;
        }
        static void RunCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && !c.m_EndOfFrame && Ready(c)) Step(c);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && which(c)) c.m_Done = true;
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Now + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes) if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Any(e => !e.cancelled && e.owner == (object)owner && (name == null || e.name == name));
        }
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (Now + 1e-6 < e.due) continue;
                var m = FindMethod(e.owner.GetType(), e.name, 0);
                if (e.rate > 0) e.due += e.rate; else e.cancelled = true;
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.cancelled = true; continue; }
                Invoke(e.owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Now + t)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is Component c)
            {
                var mb = c as MonoBehaviour;
                if (mb != null && c.gameObject.IsLive)
                {
                    if (mb.m_Awoken && mb.m_Enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                c.gameObject.m_Components.Remove(c);
            }
            obj.m_Destroyed = true;
        }
        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, x => true);
            foreach (var e in s_Invokes) if (e.owner == (object)mb) e.cancelled = true;
        }
        static void DestroyGameObject(GameObject go)
        {
            bool live = go.IsLive;
            if (live && go.activeInHierarchy) ActivationChanged(go, false);
            var all = Subtree(go).ToList();
            if (live)
                foreach (var g in all)
                    foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                        if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            var t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else RemoveRoot(go);
            foreach (var g in all)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
            }
        }

        // ---- scenes ----
        static int SceneIndex(string name)
        {
            int i = s_Scenes.FindIndex(s => s.Key == name);
            // An unregistered scene name throws here, whereas Unity logs this message as an error
            // and loads nothing.
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }
        internal static AsyncOperation RequestLoad(string name) { return RequestLoad(SceneIndex(name)); }
        internal static AsyncOperation RequestLoad(int index)
        {
            if (index < 0 || index >= s_Scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded."); return null; }
            s_PendingScene = index;
            return s_PendingOp = new AsyncOperation();
        }
        static void DoLoadScene(int index)
        {
            foreach (var root in s_Active.roots.ToArray()) DestroyNow(root);
            var entry = s_Scenes[index];
            s_Active = new SceneData { name = entry.Key, buildIndex = index };
            var roots = AsAssets(() => entry.Value().ToList());
            Awaken(roots, s_Active);
            if (s_PendingOp != null) { s_PendingOp.m_Done = true; s_PendingOp = null; }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original is Material mat ? new Material(mat) : original.ShallowCopy();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = AsAssets(() => CloneTree(srcGo, map));
            foreach (var pair in map.ToList())
                if (pair.Key is Component) Serialization.CopyFields(pair.Key, pair.Value, map);
            clone.m_Name = srcGo.name + "(Clone)";
            var ct = clone.transform;
            if (parent != null)
            {
                ct.m_Parent = parent; parent.m_Children.Add(ct);
                if (pos.HasValue) { ct.position = pos.Value; ct.rotation = rot.Value; }
                else if (worldStays)
                {
                    ct.m_LocalPosition = parent.InverseTransformPoint(ct.m_LocalPosition);
                    ct.m_LocalRotation = Quaternion.Inverse(parent.rotation) * ct.m_LocalRotation;
                }
            }
            else if (pos.HasValue) { ct.m_LocalPosition = pos.Value; ct.m_LocalRotation = rot.Value; }
            var scene = parent != null ? parent.gameObject.m_Scene : s_Active;
            if (scene != null) Awaken(new[] { clone }, scene);
            return original is Component ? map[original] : clone;
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform.GetType(), true);
            dst.m_ActiveSelf = src.m_ActiveSelf; dst.layer = src.layer; dst.tag = src.tag;
            map[src] = dst; map[src.transform] = dst.transform;
            foreach (var c in src.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.m_Children)
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(cc.transform);
            }
            return dst;
        }
    }
}
