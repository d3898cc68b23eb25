// Stand-in for Unity's Resources, TextAsset and AssetBundle: assets are JSON files in the Resources folder beside the game; bundles are never built.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        // Loaded assets stay cached; UnloadUnusedAssets keeps only those still referenced somewhere (weakly held).
        sealed class Entry { public Object strong; public WeakReference<Object> weak; }
        static readonly Dictionary<string, Entry> s_Cache = new Dictionary<string, Entry>();

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim().TrimStart('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            var type = systemTypeInstance ?? typeof(Object);
            bool text = type == typeof(TextAsset);
            string key = (text ? "text:" : "") + path;
            if (s_Cache.TryGetValue(key, out var e))
            {
                Object o = e.strong;
                if (o == null && e.weak != null) e.weak.TryGetTarget(out o);
                if (!Object.IsNull(o)) { e.strong = o; return AssetLoader.Adapt(o, type); }
                s_Cache.Remove(key);
            }
            Object asset = null;
            if (text) asset = AssetLoader.LoadText(path);
            else asset = AssetLoader.Load(path, type, a => s_Cache[key] = new Entry { strong = a });
            if (asset == null && type == typeof(Object)) { asset = AssetLoader.LoadText(path); key = "text:" + path; }
            if (asset == null) { s_Cache.Remove(key); return null; }
            s_Cache[key] = new Entry { strong = asset };
            return AssetLoader.Adapt(asset, type);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_Path = path, m_Type = type };
            EngineLoop.s_AsyncOps.Add(r);
            return r;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
                return;
            }
            foreach (var kv in new List<KeyValuePair<string, Entry>>(s_Cache))
            {
                Object o = kv.Value.strong;
                if (o == null) kv.Value.weak?.TryGetTarget(out o);
                if (ReferenceEquals(o, assetToUnload)) s_Cache.Remove(kv.Key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            foreach (var e in s_Cache.Values)
                if (e.strong != null) { e.weak = new WeakReference<Object>(e.strong); e.strong = null; }
            GC.Collect();
            var op = new AsyncOperation();
            EngineLoop.s_AsyncOps.Add(op);
            return op;
        }

        internal static void ClearCache() => s_Cache.Clear();
    }

    public sealed class AssetBundle : Object
    {
        AssetBundle() { }

        /// <summary>
        /// This always logs an error and returns null, for any path; Unity opens the bundle file
        /// when it exists.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            var r = new AssetBundleCreateRequest();
            EngineLoop.s_AsyncOps.Add(r);
            return r;
        }

        /// <summary>
        /// This always gives null, whatever the name; Unity returns the named asset from the
        /// bundle.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => null;
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var r = new AssetBundleRequest();
            EngineLoop.s_AsyncOps.Add(r);
            return r;
        }
        /// <summary>
        /// This is always empty; Unity lists the scenes held in a streamed-scene bundle.
        /// </summary>
        public string[] GetAllScenePaths() => new string[0];
        /// <summary>
        /// unloadAllLoadedObjects is ignored; when it is true, Unity also destroys the assets that
        /// were loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => Lifecycle.DestroyNow(this);
    }
}
