// Stand-in for UnityEngine Resources, AssetBundle and asset types (TextAsset, Texture2D, Sprite, Material, Shader,
// AudioClip, Font, Mesh, AnimationClip...). Assets are blank placeholders named after the asset; only TextAsset
// reads real text, from the Resources folder next to the running program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal ResourceRequest(Object asset) : base(true) { m_Asset = asset; }
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt", "" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        /// <summary>The folder text assets are read from (default: "Resources" next to the running program).</summary>
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void ResetCache() { lock (s_Cache) s_Cache.Clear(); }
        /// <summary>The scripts a prefab under Resources carries, keyed by its path (such as "Prefabs/HPBar"); the start
        /// program fills it. Its placeholder gets them, their serialized fields filled as for any component.</summary>
        public static readonly Dictionary<string, Type[]> PrefabScripts = new Dictionary<string, Type[]>();

        static string TextFile(string path)
        {
            foreach (var ext in s_TextExt)
            {
                var f = Path.Combine(Folder, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }
        // Without a type, the kind of asset is guessed from the folder names of the path.
        static Type Guess(string path)
        {
            string p = path.ToLowerInvariant();
            if (p.Contains("prefab")) return typeof(GameObject);
            if (p.Contains("material")) return typeof(Material);
            if (p.Contains("sound") || p.Contains("audio") || p.Contains("bgm") || p.Contains("sfx")) return typeof(AudioClip);
            if (p.Contains("animation") || p.Contains("animator")) return typeof(RuntimeAnimatorController);
            if (p.Contains("sprite")) return typeof(Sprite);
            if (p.Contains("texture")) return typeof(Texture2D);
            if (p.Contains("font")) return typeof(Font);
            if (p.Contains("shader")) return typeof(Shader);
            return typeof(GameObject);
        }
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type == typeof(GameObject)) return new GameObject(name, true, null);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(name, true, null);
                return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            }
            if (type == typeof(TextAsset)) return new TextAsset(new byte[0], name);
            if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name };
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
        static string LastPart(string path) => Path.GetFileNameWithoutExtension(path.TrimEnd('/'));

        public static Object Load(string path) => Load(path, null);
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Unity returns null for a path with no asset under Resources, but here a missing non-text
        /// asset comes back as a blank placeholder of the requested or guessed type, cached per
        /// type and path.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/');
            var type = systemTypeInstance;
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                var f = TextFile(path);
                if (f != null)
                {
                    lock (s_Cache)
                    {
                        if (s_Cache.TryGetValue("text:" + f, out var ta)) return ta;
                        return s_Cache["text:" + f] = new TextAsset(File.ReadAllBytes(f), LastPart(path));
                    }
                }
                if (type == typeof(TextAsset)) return null;
                type = Guess(path);
            }
            string key = type.FullName + ":" + path;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var o) && o) return o;
                o = Placeholder(type, LastPart(path));
                if (o is GameObject g && PrefabScripts.TryGetValue(path, out var scripts)) foreach (var t in scripts) g.AddComponent(t);
                return s_Cache[key] = o;
            }
        }
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load(path, typeof(T)));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Only text files are listed here, and only when TextAsset or Object is asked for; any
        /// other type gives at most one placeholder, whereas Unity returns every asset of that type
        /// under the folder.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Folder, path ?? "");
            if ((systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) && Directory.Exists(dir))
                return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => Load(Path.GetRelativePath(Folder, f).Replace('\\', '/'), typeof(TextAsset))).Where(o => o != null).ToArray();
            var one = systemTypeInstance == typeof(TextAsset) ? null : Load(path, systemTypeInstance);
            return one != null ? new Object[] { one } : new Object[0];
        }
        /// <summary>
        /// Reads from Resources like Load; Unity looks up the engine's own built-in assets instead.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);
        public static Object GetBuiltinResource(Type type, string path) => Load(path, type);
        /// <summary>
        /// Does nothing here; Unity frees the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(true);
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfTypeAll(type);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
    }

    // ---- asset bundles ----
    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong m_U0, m_U1;
        public Hash128(ulong u0, ulong u1) { m_U0 = u0; m_U1 = u1; }
        public Hash128(uint a, uint b, uint c, uint d) { m_U0 = ((ulong)b << 32) | a; m_U1 = ((ulong)d << 32) | c; }
        public bool isValid => m_U0 != 0 || m_U1 != 0;
        public static Hash128 Parse(string s)
        {
            s = (s ?? "").PadRight(32, '0');
            ulong Rev(string h) { ulong v = 0; for (int i = 15; i >= 0; i -= 2) v = (v << 8) | Convert.ToByte(h.Substring(i - 1, 2), 16); return v; }
            try { return new Hash128(Rev(s.Substring(0, 16)), Rev(s.Substring(16, 16))); } catch { return default; }
        }
        public static Hash128 Compute(string data) => Compute(Encoding.UTF8.GetBytes(data ?? ""));
        /// <summary>
        /// Values here come from MD5 and do not match those of Unity's Hash128.Compute.
        /// </summary>
        public static Hash128 Compute(byte[] data)
        {
            var h = System.Security.Cryptography.MD5.HashData(data);
            return new Hash128(BitConverter.ToUInt64(h, 0), BitConverter.ToUInt64(h, 8));
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var u in new[] { m_U0, m_U1 }) for (int i = 0; i < 8; i++) sb.Append(((u >> (8 * i)) & 0xff).ToString("x2"));
            return sb.ToString();
        }
        public bool Equals(Hash128 o) => m_U0 == o.m_U0 && m_U1 == o.m_U1;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => m_U0.GetHashCode() ^ m_U1.GetHashCode();
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle b) : base(true) { assetBundle = b; }
        public AssetBundle assetBundle { get; }
    }
    public class AssetBundleRequest : ResourceRequest
    {
        internal AssetBundleRequest(Object asset, Object[] all) : base(asset) { allAssets = all; }
        public Object[] allAssets { get; }
    }

    public class AssetBundleManifest : Object
    {
        internal string m_Folder;
        public string[] GetAllAssetBundles() => m_Folder != null && Directory.Exists(m_Folder)
            ? Directory.GetFiles(m_Folder).Select(Path.GetFileName).Where(f => !f.EndsWith(".manifest") && !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).ToArray()
            : new string[0];
        public string[] GetAllAssetBundlesWithVariant() => new string[0];
        /// <summary>
        /// Dependencies are always empty here; Unity reads them from the manifest.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
        public string[] GetDirectDependencies(string assetBundleName) => new string[0];
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            var f = m_Folder == null ? null : Path.Combine(m_Folder, assetBundleName ?? "");
            return f != null && File.Exists(f) ? Hash128.Compute(File.ReadAllBytes(f)) : default;
        }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        internal string m_Path;
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        public bool isStreamedSceneAssetBundle => false;

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        /// <summary>
        /// The crc and offset are ignored here, while Unity checks the crc and reads from the
        /// offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            // No art file is shipped: a bundle whose file is missing is a blank one, whose assets are blank placeholders.
            if (string.IsNullOrEmpty(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var full = Path.GetFullPath(path);
            lock (s_Loaded)
            {
                if (s_Loaded.Any(b => b.m_Path == full)) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
                var ab = new AssetBundle { m_Path = full, name = Path.GetFileName(path) };
                s_Loaded.Add(ab);
                return ab;
            }
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => new AssetBundleCreateRequest(LoadFromFile(path));
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) => new AssetBundleCreateRequest(LoadFromFile(path));
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        /// <summary>
        /// The bytes are never read: any non-empty array gives a blank bundle named "memory", where
        /// Unity parses the data and returns null for data that is not a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null || binary.Length == 0) return null;
            var ab = new AssetBundle { name = "memory" };
            lock (s_Loaded) s_Loaded.Add(ab);
            return ab;
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) => new AssetBundleCreateRequest(LoadFromMemory(binary));
        public static AssetBundle LoadFromStream(Stream stream) => stream == null ? null : LoadFromMemory(new byte[] { 1 });
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { lock (s_Loaded) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); } }
        public static AssetBundle[] GetAllLoadedAssetBundles() { lock (s_Loaded) return s_Loaded.ToArray(); }
        internal static void ResetAll() { lock (s_Loaded) s_Loaded.Clear(); }

        string BaseName => Path.GetFileNameWithoutExtension(name);
        /// <summary>
        /// True for any name while the bundle is loaded; Unity answers only for assets the bundle
        /// holds.
        /// </summary>
        public bool Contains(string name) => !m_Destroyed;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        /// <summary>
        /// A name the bundle lacks still gives a placeholder here; Unity returns null for it.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || string.IsNullOrEmpty(name)) return null;
            if (type == typeof(Object)) type = name == "AssetBundleManifest" ? typeof(AssetBundleManifest) : typeof(GameObject);
            string key = type.FullName + ":" + name.ToLowerInvariant();
            lock (m_Assets)
            {
                if (m_Assets.TryGetValue(key, out var o) && o) return o;
                o = Resources.Placeholder(type, Path.GetFileNameWithoutExtension(name));
                if (o is AssetBundleManifest m && m_Path != null) m.m_Folder = Path.GetDirectoryName(m_Path);
                // A model from a bundle stands on the capsule that a character prefab carries as its pick collider.
                if (o is GameObject g) g.AddComponent<CapsuleCollider>().center = Vector3.up;
                // A prefab from a sound bundle holds the AudioSource whose clip the game plays.
                if (o is GameObject a && m_Path != null && Path.GetFileName(Path.GetDirectoryName(m_Path)) == "sound") a.AddComponent<AudioSource>().clip = (AudioClip)Resources.Placeholder(typeof(AudioClip), a.name);
                return m_Assets[key] = o;
            }
        }
        public AssetBundleRequest LoadAssetAsync(string name) { var o = LoadAsset(name); return new AssetBundleRequest(o, new[] { o }); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { var o = LoadAsset(name, typeof(T)); return new AssetBundleRequest(o, new[] { o }); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var o = LoadAsset(name, type); return new AssetBundleRequest(o, new[] { o }); }
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(GameObject));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) { var o = LoadAsset(BaseName, type == typeof(Object) ? typeof(GameObject) : type); return o == null ? new Object[0] : new[] { o }; }
        public AssetBundleRequest LoadAllAssetsAsync() { var a = LoadAllAssets(); return new AssetBundleRequest(a.FirstOrDefault(), a); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { var a = LoadAllAssets(typeof(T)); return new AssetBundleRequest(a.FirstOrDefault(), a); }
        public Object[] LoadAssetWithSubAssets(string name, Type type) { var o = LoadAsset(name, type); return o == null ? new Object[0] : new[] { o }; }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();
        public string[] GetAllAssetNames() => new[] { "assets/" + BaseName.ToLowerInvariant() + ".prefab" };
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) lock (m_Assets) foreach (var o in m_Assets.Values) if (o) o.m_Destroyed = true;
            m_Destroyed = true;
            lock (s_Loaded) s_Loaded.Remove(this);
        }
        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects) { Unload(unloadAllLoadedObjects); return new AsyncOperation(true); }
    }
}
