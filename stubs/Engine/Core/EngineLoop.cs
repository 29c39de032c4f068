// The stand-in's own frame loop (no Unity counterpart): drives the life cycle of MonoBehaviours, coroutines,
// Invoke timers, delayed Destroy, scene loads and Time. Also holds the object registry and serialized-field filling.
// While a frame runs, its thread has the main thread's SynchronizationContext, as Unity's has: completions posted to it
// (WebClient events, await continuations) run on the loop's thread after the Update pass of a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Number of blank elements given to null/empty arrays and lists of objects in serialized fields.</summary>
        public const int SerializedArrayLength = 10;
        /// <summary>Blank objects made for serialized fields get their own fields filled down to this depth.</summary>
        public const int SerializedFillDepth = 3;
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        static string s_DataFolder;
        /// <summary>Root of persistentDataPath, dataPath, streamingAssetsPath, temporaryCachePath and the PlayerPrefs file.</summary>
        public static string DataFolder
        {
            // Without a set value, every data path shares one root: the UNITY_DATA_FOLDER
            // environment variable when it is non-empty, otherwise ./userdata. In Unity,
            // persistentDataPath, dataPath, streamingAssetsPath and temporaryCachePath are
            // separate locations chosen per platform.
            get => s_DataFolder ??= (Environment.GetEnvironmentVariable("UNITY_DATA_FOLDER") is string s && s.Length > 0 ? s : "./userdata");
            set { s_DataFolder = value; PlayerPrefs.ResetCache(); }
        }
        /// <summary>True once Quit() (or Application.Quit) was called; the host program should stop stepping.</summary>
        public static bool QuitRequested { get; private set; }
        /// <summary>Application.version.</summary>
        public static string ApplicationVersion { get; set; } = "1.0.0";
        static RuntimePlatform? s_Platform;
        /// <summary>Application.platform: the desktop player, or the platform named by env UNITY_PLATFORM (such as Android)
        /// or set here; Reset goes back to that default.</summary>
        public static RuntimePlatform Platform
        {
            // Without a set value or a UNITY_PLATFORM value that parses as a RuntimePlatform name
            // or number, this reports LinuxPlayer on any host. Unity's Application.platform
            // reports the platform that is actually running.
            get => s_Platform ??= (Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer);
            set => s_Platform = value;
        }
        /// <summary>True while Step runs.</summary>
        public static bool InFrame { get; private set; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> s_Delayed = new List<(Object, float)>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly object s_Lock = new object();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float rate; }
        internal enum Phase { Update, Fixed, EndOfFrame }

        // ================= public loop API =================
        public static void Step(float deltaTime = 1f / 30f)
        {
            InFrame = true;
            var previousContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(s_MainContext);
            try
            {
                Time.Advance(deltaTime);
                SceneManagement.SceneManager.ProcessPending();
                lock (s_Lock)
                {
                    for (int i = s_Delayed.Count - 1; i >= 0; i--)
                        if (s_Delayed[i].time <= Time.time) { s_PendingDestroy.Add(s_Delayed[i].obj); s_Delayed.RemoveAt(i); }
                }
                StartPass();
                // FixedUpdate and the WaitForFixedUpdate resumes run at most once per Step, and
                // only when the advanced Time.deltaTime is above zero. Unity instead runs zero,
                // one or several fixed steps per frame from its fixed timestep. A Step of 0.1 s
                // gives one FixedUpdate here, where Unity's default 0.02 s timestep would give
                // five.
                if (Time.deltaTime > 0f)
                {
                    foreach (var b in Snapshot()) if (Runnable(b)) Call(b, Hook.FixedUpdate);
                    StepCoroutines(Phase.Fixed);
                }
                foreach (var b in Snapshot()) if (Runnable(b)) Call(b, Hook.Update);
                StepCoroutines(Phase.Update);
                s_MainContext.RunPosted();
                RunInvokes();
                foreach (var b in Snapshot()) if (Runnable(b)) Call(b, Hook.LateUpdate);
                StepCoroutines(Phase.EndOfFrame);
                ProcessDestroy();
            }
            finally { InFrame = false; System.Threading.SynchronizationContext.SetSynchronizationContext(previousContext); }
        }

        static readonly MainThreadContext s_MainContext = new MainThreadContext();
        /// <summary>
        /// Only Post is overridden, so Send falls to the base SynchronizationContext, which runs
        /// the callback at once on the calling thread, even a worker thread. Unity's main-thread
        /// context queues a Send from another thread and blocks until the main thread has run it.
        /// </summary>
        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            readonly Queue<(System.Threading.SendOrPostCallback callback, object state)> m_Posted = new Queue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (m_Posted) m_Posted.Enqueue((d, state)); }
            public override System.Threading.SynchronizationContext CreateCopy() => this;
            internal void Clear() { lock (m_Posted) m_Posted.Clear(); }
            // Runs what was posted before this call; what those post runs in the next frame.
            internal void RunPosted()
            {
                (System.Threading.SendOrPostCallback callback, object state)[] posted;
                lock (m_Posted) { posted = m_Posted.ToArray(); m_Posted.Clear(); }
                foreach (var (callback, state) in posted) Guard(() => callback(state));
            }
        }
        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }
        public static void Run(int frames, float deltaTime) { for (int i = 0; i < frames && !QuitRequested; i++) Step(deltaTime); }

        /// <summary>Destroys every object and resets Time, scenes, the PlayerPrefs cache and the scene/application events.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            foreach (var go in s_Objects.ToArray()) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            lock (s_Lock) { s_Delayed.Clear(); s_PendingDestroy.Clear(); }
            s_MainContext.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.ResetCache();
            Application.ResetState();
            Screen.ResetState();
            Input.Reset();
            Resources.ResetCache();
            AssetBundle.ResetAll();
            QuitRequested = false;
            s_Platform = null;
        }

        /// <summary>Application quit: raises Application.quitting and OnApplicationQuit, saves PlayerPrefs, sets QuitRequested.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var b in Snapshot()) if (!b.m_Destroyed) Call(b, Hook.OnApplicationQuit);
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>Runs the script's Start now if it is awake, enabled, active and not started yet (as if a frame had begun).</summary>
        public static void StartNow(MonoBehaviour script)
        {
            if (Object.IsNull(script) || !script.m_OnEnableCalled || script.m_Started) return;
            script.m_Started = true;
            Call(script, Hook.Start);
        }

        /// <summary>Calls OnApplicationPause(bool) and OnApplicationFocus(bool) on every live script.</summary>
        public static void SetPaused(bool paused)
        {
            foreach (var b in Snapshot()) if (!b.m_Destroyed) { CallWithArg(b, "OnApplicationFocus", !paused); CallWithArg(b, "OnApplicationPause", paused); }
        }

        // ================= registry =================
        internal static void Register(GameObject go) { lock (s_Lock) s_Objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { lock (s_Lock) return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }
        internal static GameObject[] Roots(string scene) => AllObjects().Where(g => g.transform.parent == null && (scene == null || g.m_Scene == scene)).ToArray();
        internal static void MoveToEnd(GameObject go) { lock (s_Lock) { if (s_Objects.Remove(go)) s_Objects.Add(go); } }
        internal static int RootIndex(GameObject go) => Array.IndexOf(Roots(go.m_Scene), go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            lock (s_Lock)
            {
                var roots = s_Objects.Where(g => g.transform.parent == null && g.m_Scene == go.m_Scene && g != go).ToList();
                if (!s_Objects.Remove(go)) return;
                if (index >= roots.Count) s_Objects.Add(go);
                else s_Objects.Insert(s_Objects.IndexOf(roots[Math.Max(0, index)]), go);
            }
        }
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static string ActiveSceneName => SceneManagement.SceneManager.GetActiveScene().name;

        // ================= life cycle =================
        internal enum Hook { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, Count }
        static readonly Dictionary<Type, MethodInfo[]> s_Hooks = new Dictionary<Type, MethodInfo[]>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] HooksOf(Type t)
        {
            lock (s_Hooks)
            {
                if (s_Hooks.TryGetValue(t, out var arr)) return arr;
                arr = new MethodInfo[(int)Hook.Count];
                for (int i = 0; i < arr.Length; i++) arr[i] = FindMethod(t, ((Hook)i).ToString(), 0);
                s_Hooks[t] = arr;
                return arr;
            }
        }
        /// <summary>Finds an instance method with the given parameter count on the type or its bases (most derived first), stopping at the stand-in's MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            for (var c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(Behaviour) && c != typeof(Component) && c != typeof(Object) && c != typeof(object); c = c.BaseType)
                foreach (var m in c.GetMethods(AnyInstance))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }
        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        static void Call(MonoBehaviour b, Hook h)
        {
            var m = HooksOf(b.GetType())[(int)h];
            if (m == null) return;
            var r = Invoke(m, b, null);
            if (r is IEnumerator e && !b.m_Destroyed && b.gameObject.activeInHierarchy) StartCoroutine(b, e, null);
        }
        static void CallWithArg(MonoBehaviour b, string name, object arg)
        {
            var m = FindMethod(b.GetType(), name, 1);
            if (m != null) Invoke(m, b, new[] { arg });
        }
        internal static void CallIfExists(object o, string name)
        {
            for (var c = o.GetType(); c != null && c != typeof(Object); c = c.BaseType)
            {
                var m = c.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
                if (m != null) { Invoke(m, o, null); return; }
            }
        }
        /// <summary>SendMessage: calls a method by name (0 or 1 parameter). Returns false when none exists.</summary>
        internal static bool CallByName(Component c, string name, object value)
        {
            MethodInfo m = null;
            for (var t = c.GetType(); t != null && t != typeof(object) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(AnyInstance))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0 && value == null) { m = mi; break; }
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value) || CanConvert(value, ps[0].ParameterType))) { m = mi; break; }
                    if (ps.Length == 0 && m == null) m = mi;
                }
            if (m == null) return false;
            var pars = m.GetParameters();
            object[] args = pars.Length == 0 ? null : new[] { ConvertArg(value, pars[0].ParameterType) };
            var r = Invoke(m, c, args);
            if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, name);
            return true;
        }
        static bool CanConvert(object v, Type t) => v is IConvertible && (t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal));
        static object ConvertArg(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            try
            {
                if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture));
                return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { return v; }
        }
        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        static MonoBehaviour[] Snapshot() { lock (s_Lock) return s_Behaviours.ToArray(); }
        static bool Runnable(MonoBehaviour b) => !b.m_Destroyed && b.m_OnEnableCalled && b.m_Started;

        /// <summary>Awake (once) and OnEnable (when enabled) for a behaviour whose object is active in the scene.</summary>
        internal static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                lock (s_Lock) s_Behaviours.Add(b);
                Call(b, Hook.Awake);
            }
            if (!b.m_Destroyed && b.m_Enabled && !b.m_OnEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Call(b, Hook.OnEnable);
            }
        }
        internal static void DisableBehaviour(MonoBehaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Call(b, Hook.OnDisable);
        }
        /// <summary>The object has just become active in the hierarchy: Awake/OnEnable its scripts and its active children's.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) { if (!mb.m_Destroyed && go.activeInHierarchy) AwakeAndEnable(mb); }
                else if (!c.m_Destroyed && go.activeInHierarchy) Guard(c.OnEngineEnable);
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.m_ActiveSelf) Activate(ch.gameObject);
        }
        /// <summary>The object has just become inactive: OnDisable its enabled scripts and stop their coroutines.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    DisableBehaviour(mb);
                }
                else Guard(c.OnEngineDisable);
            foreach (var ch in go.transform.m_Children.ToArray()) Deactivate(ch.gameObject);
        }
        static void StartPass()
        {
            foreach (var b in Snapshot())
                if (!b.m_Destroyed && b.m_OnEnableCalled && !b.m_Started)
                {
                    b.m_Started = true;
                    Call(b, Hook.Start);
                }
        }

        // ================= destroy =================
        internal static void ScheduleDestroy(Object obj, float t)
        {
            lock (s_Lock)
            {
                if (t > 0f) s_Delayed.Add((obj, Time.time + t));
                else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
            }
        }
        static void ProcessDestroy()
        {
            while (true)
            {
                Object[] list;
                lock (s_Lock) { list = s_PendingDestroy.ToArray(); s_PendingDestroy.Clear(); }
                if (list.Length == 0) break;
                foreach (var o in list) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.m_IsAsset) Deactivate(go);
                DestroyTree(go);
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    CancelInvoke(mb, null);
                    DisableBehaviour(mb);
                    if (mb.m_Awoken) Call(mb, Hook.OnDestroy);
                    lock (s_Lock) s_Behaviours.Remove(mb);
                }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    CancelInvoke(mb, null);
                    if (mb.m_Awoken) Call(mb, Hook.OnDestroy);
                    lock (s_Lock) s_Behaviours.Remove(mb);
                }
            foreach (var ch in go.transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            lock (s_Lock) s_Objects.Remove(go);
        }
        /// <summary>Destroys the root objects of the given scene (all non-DontDestroyOnLoad ones when scene is null).</summary>
        internal static void DestroyScene(string scene)
        {
            foreach (var go in AllObjects().Where(g => g.transform.parent == null && (scene == null ? g.m_Scene != DontDestroyScene : g.m_Scene == scene)).ToArray())
                DestroyNow(go);
        }

        // ================= coroutines =================
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Push(routine);
            lock (s_Lock) s_Coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            lock (s_Lock)
                foreach (var c in s_Coroutines.ToArray())
                    if (c.m_Owner == (object)owner && match(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static void StepCoroutines(Phase phase)
        {
            Coroutine[] list;
            lock (s_Lock) list = s_Coroutines.ToArray();
            foreach (var c in list)
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if (Ready(c, phase)) Advance(c);
            }
            lock (s_Lock) s_Coroutines.RemoveAll(c => c.m_Done);
        }
        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.m_Wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed && c.m_Frame < Time.frameCount;
            }
            if (phase != Phase.Update || c.m_Frame >= Time.frameCount) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds w: return Time.time >= c.m_ResumeAt;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
        static void Advance(Coroutine c)
        {
            c.m_Wait = null;
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = cur;
                c.m_Frame = Time.frameCount;
                if (cur is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
                return;
            }
        }
        static void Finish(Coroutine c) { c.m_Done = true; lock (s_Lock) s_Coroutines.Remove(c); }

        // ================= Invoke =================
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            lock (s_Lock) s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { lock (s_Lock) s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { lock (s_Lock) return s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method)); }
        static void RunInvokes()
        {
            InvokeEntry[] list;
            lock (s_Lock) list = s_Invokes.ToArray();
            foreach (var i in list)
            {
                if (i.owner.m_Destroyed) { lock (s_Lock) s_Invokes.Remove(i); continue; }
                if (i.due > Time.time) continue;
                if (i.rate > 0f) i.due += i.rate; else lock (s_Lock) s_Invokes.Remove(i);
                var m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Invoke(m, i.owner, null);
            }
        }

        // ================= serialized fields =================
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        /// <summary>Fields Unity would serialize: public non-[NonSerialized] or [SerializeField], instance, not readonly, base classes first.</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(t, out var arr)) return arr;
                var chain = new List<Type>();
                for (var c = t; c != null && c != typeof(object); c = c.BaseType) chain.Insert(0, c);
                var list = new List<FieldInfo>();
                foreach (var c in chain)
                    foreach (var f in c.GetFields(AnyInstance))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                    }
                return s_Fields[t] = list.ToArray();
            }
        }
        static bool IsObjectFillable(Type t)
        {
            if (t == typeof(GameObject)) return true;
            if (typeof(Transform).IsAssignableFrom(t)) return true;
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (typeof(Component).IsAssignableFrom(t)) return true;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
        internal static void FillSerializedFields(Component c)
        {
            var go = c.gameObject;
            var coreAsm = typeof(EngineLoop).Assembly;
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == coreAsm && !f.IsDefined(typeof(SerializeField), true)) continue;
                var ft = f.FieldType;
                object v;
                try { v = f.GetValue(c); } catch { continue; }
                try
                {
                    if (ft == typeof(string)) { if (v == null) f.SetValue(c, ""); continue; }
                    if (IsObjectFillable(ft))
                    {
                        // A null Object reference field gets a new blank object while the owner's
                        // fill depth is below SerializedFillDepth; Unity leaves an unassigned
                        // reference null. The blank is a child GameObject, its transform or an
                        // added component, or else a newly made asset object. Each generated child
                        // is one depth deeper, so chains of such fields stop once the depth
                        // reaches the limit.
                        if (v == null && go.m_FillDepth < SerializedFillDepth) f.SetValue(c, MakeBlank(ft, f.Name, go));
                        continue;
                    }
                    if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        var et = ft.GetElementType();
                        if (v != null && ((Array)v).Length > 0) continue;
                        bool fill = IsObjectFillable(et) && go.m_FillDepth < SerializedFillDepth;
                        var arr = Array.CreateInstance(et, fill ? SerializedArrayLength : 0);
                        // A null or empty array of fillable objects becomes SerializedArrayLength
                        // blank elements named field[0] to field[9], where Unity would keep it
                        // empty. Other null arrays become empty arrays, as in Unity, and a
                        // non-empty array is left untouched.
                        if (fill) for (int i = 0; i < arr.Length; i++) arr.SetValue(MakeBlank(et, f.Name + "[" + i + "]", go), i);
                        if (v == null || fill) f.SetValue(c, arr);
                        continue;
                    }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var et = ft.GetGenericArguments()[0];
                        var list = (IList)v;
                        if (list != null && list.Count > 0) continue;
                        if (list == null) { list = (IList)Activator.CreateInstance(ft); f.SetValue(c, list); }
                        // Empty lists of fillable objects get the same ten blanks, also unlike
                        // Unity. A null list of any element type is first replaced by an empty
                        // List.
                        if (IsObjectFillable(et) && go.m_FillDepth < SerializedFillDepth)
                            for (int i = 0; i < SerializedArrayLength; i++) list.Add(MakeBlank(et, f.Name + "[" + i + "]", go));
                        continue;
                    }
                    if (v == null && ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System")
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        f.SetValue(c, Activator.CreateInstance(ft, true));
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
        static object MakeBlank(Type t, string name, GameObject parent)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var child = new GameObject(name, parent.m_IsAsset, parent.transform) { m_FillDepth = parent.m_FillDepth + 1 };
                if (t == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
                return child.AddComponent(t);
            }
            var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        // ================= Instantiate =================
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var o = original.CloneAsset();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            bool asset = parent != null && parent.gameObject.m_IsAsset;
            var copy = CopyTree(srcGo, parent, asset, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Value is Component cc) { RemapFields(cc, map); cc.OnCloned((Component)kv.Key); }
            var t = copy.transform;
            if (setPose) { t.position = pos; t.rotation = rot; }
            else if (worldStays && parent != null)
            {
                var st = srcGo.transform;
                t.position = st.position; t.rotation = st.rotation;
            }
            if (!asset) Activate(copy);
            return original is GameObject ? copy : map[original];
        }
        static GameObject CopyTree(GameObject src, Transform parent, bool asset, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, asset, parent) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag, isStatic = src.isStatic, m_FillDepth = src.m_FillDepth };
            if (parent == null && !asset) go.m_Scene = ActiveSceneName;
            map[src] = go;
            var st = src.transform; var t = (RectTransform)go.transform; var srt = (RectTransform)st;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            t.anchorMin = srt.anchorMin; t.anchorMax = srt.anchorMax; t.sizeDelta = srt.sizeDelta; t.pivot = srt.pivot;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)c.CloneShallow();
                cc.m_GameObject = go;
                if (cc is MonoBehaviour mb) { mb.m_Awoken = false; mb.m_Started = false; mb.m_OnEnableCalled = false; }
                go.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (var ch in st.m_Children.ToArray())
                if (!ch.m_Destroyed) CopyTree(ch.gameObject, t, asset, map);
            return go;
        }
        static readonly HashSet<Type> s_BaseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            // Only fields whose value is an Object, an Object array or a List of Objects are
            // redirected to the copies. References held inside nested serializable class instances
            // or other collections still point at the original tree, whereas Unity's Instantiate
            // remaps those as well.
            for (var t = c.GetType(); t != null && !s_BaseTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance))
                {
                    if (f.IsLiteral) continue;
                    var v = f.GetValue(c);
                    switch (v)
                    {
                        case null: break;
                        case Object o: if (map.TryGetValue(o, out var n)) f.SetValue(c, n); break;
                        // Each UnityEvent field of the copy is replaced by a new empty event of
                        // the same type, so none of the original's listeners carry over. Unity's
                        // Instantiate keeps the persistent listeners set in the Inspector and
                        // drops only the ones added at run time.
                        case Events.UnityEventBase ev: f.SetValue(c, Activator.CreateInstance(ev.GetType(), true)); break;
                        case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                            var na = (Array)a.Clone();
                            for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) na.SetValue(ne, i);
                            f.SetValue(c, na); break;
                        case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]):
                            var nl = (IList)Activator.CreateInstance(v.GetType());
                            foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var ne2) ? ne2 : e);
                            f.SetValue(c, nl); break;
                    }
                }
        }
    }
}
