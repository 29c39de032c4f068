// Stand-in for UnityEngine.SceneManagement: scenes by name, LoadScene/LoadSceneAsync applied on the next frame,
// sceneLoaded/sceneUnloaded/activeSceneChanged. No scene content exists; the host program fills scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode; public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal string m_Name;
        internal int m_Index;
        internal int m_Handle;
        public string name { get => m_Name; set => m_Name = value; }
        public int buildIndex => m_Index;
        public int handle => m_Handle;
        /// <summary>
        /// The path is built from the name instead of being read from the build settings as in
        /// Unity.
        /// </summary>
        public string path => m_Name == null ? null : "Assets/Scenes/" + m_Name + ".unity";
        public bool isLoaded => m_Name != null && (SceneManager.IsLoaded(m_Name) || m_Name == EngineLoop.DontDestroyScene);
        public bool isDirty => false;
        public bool isSubScene { get; set; }
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => m_Name != null;
        public GameObject[] GetRootGameObjects() => m_Name == null ? new GameObject[0] : EngineLoop.Roots(m_Name);
        public void GetRootGameObjects(List<GameObject> list) { list.Clear(); list.AddRange(GetRootGameObjects()); }
        /// <summary>
        /// Scenes compare and hash by name only, whereas Unity compares handles, so two separate
        /// loads of one name count as equal here.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a.m_Name == b.m_Name;
        public static bool operator !=(Scene a, Scene b) => a.m_Name != b.m_Name;
        public bool Equals(Scene o) => this == o;
        public override bool Equals(object o) => o is Scene s && this == s;
        public override int GetHashCode() => m_Name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        /// <summary>Scene names in build order; buildIndex is the position here. Names loaded by name are added when first seen.</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        static Scene s_Active;
        static readonly List<Scene> s_Loaded = new List<Scene>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            s_Pending.Clear(); s_Loaded.Clear();
            s_Active = Make(BuildScenes.Count > 0 ? BuildScenes[0] : "Main");
            s_Loaded.Add(s_Active);
        }
        static int s_Handle;
        static Scene Make(string name)
        {
            int idx = BuildScenes.IndexOf(name);
            // Unknown names are appended to BuildScenes and then loaded, whereas Unity logs an
            // error and loads nothing for a scene missing from the build settings.
            if (idx < 0) { BuildScenes.Add(name); idx = BuildScenes.Count - 1; }
            return new Scene { m_Name = name, m_Index = idx, m_Handle = ++s_Handle };
        }
        internal static bool IsLoaded(string name) => s_Loaded.Any(s => s.m_Name == name);
        internal static Scene SceneFor(string name)
        {
            if (name == null) return default;
            foreach (var s in s_Loaded) if (s.m_Name == name) return s;
            return new Scene { m_Name = name, m_Index = name == EngineLoop.DontDestroyScene ? -1 : BuildScenes.IndexOf(name) };
        }

        public static int sceneCount => s_Loaded.Count;
        public static int loadedSceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings => BuildScenes.Count;
        public static Scene GetActiveScene() => s_Active;
        public static bool SetActiveScene(Scene scene)
        {
            if (!IsLoaded(scene.name)) return false;
            var old = s_Active; s_Active = SceneFor(scene.name);
            if (old != s_Active) Raise(() => activeSceneChanged?.Invoke(old, s_Active));
            return true;
        }
        public static Scene GetSceneAt(int index) => s_Loaded[index];
        public static Scene GetSceneByName(string name) => s_Loaded.FirstOrDefault(s => s.m_Name == name);
        public static Scene GetSceneByPath(string path) => s_Loaded.FirstOrDefault(s => s.path == path);
        public static Scene GetSceneByBuildIndex(int index) => s_Loaded.FirstOrDefault(s => s.m_Index == index);
        public static Scene CreateScene(string name) { var s = Make(name); s_Loaded.Add(s); return s; }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go != null && go.transform.parent == null) go.SetSceneRecursive(scene.name); }

        static string NameOf(int index) => index >= 0 && index < BuildScenes.Count ? BuildScenes[index] : "Scene" + index;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static Scene LoadScene(string sceneName, LoadSceneParameters p) { LoadScene(sceneName, p.loadSceneMode); return SceneFor(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) => s_Pending.Add((sceneName, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => LoadSceneAsync(sceneName, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, op));
            return op;
        }
        /// <summary>
        /// Unloads at once and returns an operation that is already finished. Unity unloads over
        /// later frames and refuses to unload the last loaded scene, which this stub allows.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) { Unload(sceneName); return new AsyncOperation(true); }
        public static AsyncOperation UnloadSceneAsync(int index) => UnloadSceneAsync(NameOf(index));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions o) => UnloadSceneAsync(sceneName);
        public static bool UnloadScene(string sceneName) { Unload(sceneName); return true; }
        public static bool UnloadScene(Scene scene) => UnloadScene(scene.name);

        static void Unload(string name)
        {
            var s = s_Loaded.FirstOrDefault(x => x.m_Name == name);
            if (s.m_Name == null) return;
            EngineLoop.DestroyScene(name);
            s_Loaded.Remove(s);
            Raise(() => sceneUnloaded?.Invoke(s));
            if (s_Active == s && s_Loaded.Count > 0) { s_Active = s_Loaded[0]; }
        }
        static void Raise(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        /// <summary>Called by EngineLoop at the start of a frame: applies the loads asked for before.</summary>
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            var list = s_Pending.ToList();
            s_Pending.Clear();
            foreach (var p in list)
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; s_Pending.Add(p); continue; }
                var old = s_Active;
                if (p.mode == LoadSceneMode.Single)
                {
                    foreach (var s in s_Loaded.ToArray())
                    {
                        EngineLoop.DestroyScene(s.m_Name);
                        s_Loaded.Remove(s);
                        Raise(() => sceneUnloaded?.Invoke(s));
                    }
                    EngineLoop.DestroyScene(null);
                }
                var ns = Make(p.name);
                s_Loaded.Add(ns);
                if (p.mode == LoadSceneMode.Single)
                {
                    s_Active = ns;
                    Time.LevelLoaded();
                    Raise(() => activeSceneChanged?.Invoke(old, ns));
                }
                Raise(() => sceneLoaded?.Invoke(ns, p.mode));
                p.op?.Complete();
            }
        }
    }
}
