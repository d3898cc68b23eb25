// Stand-in for Unity's SceneManager and Scene: scenes are not written; loading makes a new empty scene (filled by EngineLoop.RegisterScene if registered).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name;
    }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
        public int handle => m_Data?.handle ?? 0;

        public override bool Equals(object o) => o is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneLoadOperation : AsyncOperation
        {
            public string name;
            public LoadSceneMode mode;
            internal override bool Tick()
            {
                // Progress climbs by a fixed 0.45 per Tick and reaches 0.9 on the second call,
                // whatever the scene; Unity's progress follows the real loading work before it
                // stops at 0.9.
                if (m_Progress < 0.9f) { m_Progress = Math.Min(0.9f, m_Progress + 0.45f); return false; }
                if (!allowSceneActivation) return false;
                DoLoad(name, mode);
                Complete();
                return true;
            }
        }

        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static SceneData s_Active;
        internal static SceneData dontDestroyScene { get; private set; } = new SceneData { name = "DontDestroyOnLoad" };

        static SceneManager() => ResetScenes();

        internal static SceneData activeSceneData => s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Outside a frame, the scene loads before LoadScene returns; Unity always completes a
            // LoadScene in the next frame.
            if (EngineLoop.inFrame) EngineLoop.s_PendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            else DoLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new SceneLoadOperation { name = sceneName, mode = mode };
            EngineLoop.s_AsyncOps.Add(op);
            return op;
        }

        // A scene path such as "Assets/Scenes/Beach.unity" is loaded by its file name.
        internal static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName ?? "";
            if (name.EndsWith(".unity")) name = System.IO.Path.GetFileNameWithoutExtension(name);
            if (mode == LoadSceneMode.Single)
            {
                var old = s_Loaded.ToArray();
                foreach (var o in EngineLoop.EnumerateLiveSnapshot())
                    if (o.m_Transform.m_Parent == null && o.m_Scene != dontDestroyScene && !o.m_Destroyed) Lifecycle.DestroyNow(o);
                s_Loaded.Clear();
                foreach (var s in old) Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
            }
            var data = new SceneData { name = name };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                var prev = s_Active;
                s_Active = data;
                Raise(() => activeSceneChanged?.Invoke(new Scene(prev), new Scene(data)));
            }
            // A name with no registered builder still makes an empty scene and announces it; Unity
            // logs an error and loads nothing for a scene missing from the build settings.
            if (EngineLoop.s_SceneBuilders.TryGetValue(name, out var build) && build != null)
            {
                var keep = s_Active;
                s_Active = data;
                try { build(new Scene(data)); }
                catch (Exception ex) { Debug.LogException(ex); }
                finally { if (s_Active == data) s_Active = keep; }
            }
            Raise(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        static void Raise(Action a)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            s_Active = new SceneData { name = "" };
            s_Loaded.Add(s_Active);
        }
    }
}
