// Stand-in-only entry (not in Unity): runs frames of the engine stand-in (Start, Update, coroutines, Invoke, LateUpdate, destruction).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public float time, repeat;
            public bool cancelled;
        }

        internal static bool inFrame, inFixedStep;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> s_AsyncOps = new List<AsyncOperation>();
        internal static readonly List<KeyValuePair<string, LoadSceneMode>> s_PendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();
        internal static readonly Dictionary<string, Action<Scene>> s_SceneBuilders = new Dictionary<string, Action<Scene>>();
        static int s_Dead;

        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string name, Action<Scene> build)
        {
            s_SceneBuilders[name] = build;
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        public static void RunSeconds(float seconds) => RunFrames(FramesFor(seconds));
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int max = FramesFor(maxSeconds);
            for (int i = 0; i < max; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }
        static int FramesFor(float seconds) => Math.Max(0, (int)Math.Ceiling(seconds / Time.FrameStep - 1e-3));

        public static void RunFrame()
        {
            if (inFrame) throw new InvalidOperationException("EngineLoop.RunFrame called from inside a frame.");
            inFrame = true;
            try
            {
                Time.Advance();
                Input.NewFrame();
                TickAsync();
                FixedSteps();
                int n = s_Components.Count;
                // Start, Update and LateUpdate run here in the order the components were
                // registered. Unity has no per-script ordering like that; it follows its Script
                // Execution Order settings.
                for (int i = 0; i < n; i++)
                {
                    var c = s_Components[i];
                    if (!c.m_Started && c.m_EligibleFrame <= Time.frameCount && Runnable(c))
                    {
                        c.m_Started = true;
                        Messages.Call(c, Messages.Table(c.GetType()).Start);
                    }
                }
                for (int i = 0; i < n; i++)
                {
                    var c = s_Components[i];
                    var m = Messages.Table(c.GetType()).Update;
                    if (m != null && c.m_Started && Runnable(c)) Messages.Call(c, m);
                }
                StepCoroutines(Coroutine.Wait.Frame);
                RunInvokes();
                for (int i = 0; i < n; i++)
                {
                    var c = s_Components[i];
                    var m = Messages.Table(c.GetType()).LateUpdate;
                    if (m != null && c.m_Started && Runnable(c)) Messages.Call(c, m);
                }
                StepCoroutines(Coroutine.Wait.EndOfFrame);
                ProcessDestroys();
                while (s_PendingLoads.Count > 0)
                {
                    var l = s_PendingLoads[0];
                    s_PendingLoads.RemoveAt(0);
                    SceneManager.DoLoad(l.Key, l.Value);
                    ProcessDestroys();
                }
            }
            finally
            {
                inFrame = false;
                Compact();
            }
        }

        static bool Runnable(Component c) =>
            !c.m_Destroyed && c.m_Awoken && (!(c is Behaviour b) || b.m_Enabled) && c.m_GameObject.live;

        static void FixedSteps()
        {
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                try
                {
                    int n = s_Components.Count;
                    for (int i = 0; i < n; i++)
                    {
                        var c = s_Components[i];
                        var m = Messages.Table(c.GetType()).FixedUpdate;
                        if (m != null && c.m_Started && Runnable(c)) Messages.Call(c, m);
                    }
                    StepCoroutines(Coroutine.Wait.Fixed);
                }
                finally { inFixedStep = false; }
            }
        }

        static void StepCoroutines(Coroutine.Wait phase)
        {
            int n = s_Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var c = s_Coroutines[i];
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.live) { c.Stop(); continue; }
                if (c.Ready(phase)) c.Step();
            }
        }

        static void TickAsync()
        {
            bool sceneBlocked = false;
            foreach (var op in s_AsyncOps.ToArray())
            {
                bool isScene = op is SceneManager.SceneLoadOperation;
                if (isScene && sceneBlocked) continue;
                if (op.Tick()) s_AsyncOps.Remove(op);
                else if (isScene) sceneBlocked = true;
            }
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            if (Object.IsNull(owner)) return;
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes) if (e.owner == owner && (name == null || e.name == name)) e.cancelled = true;
        }
        static void RunInvokes()
        {
            int n = s_Invokes.Count;
            for (int i = 0; i < n; i++)
            {
                var e = s_Invokes[i];
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (Time.time < e.time) continue;
                if (e.repeat > 0f) e.time += e.repeat; else e.cancelled = true;
                var m = Messages.NoArgs(e.owner.GetType(), e.name);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Messages.Call(e.owner, m);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay) => s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void ProcessDestroys()
        {
            for (int round = 0; round < 8; round++)
            {
                var due = new List<Object>();
                s_Destroys.RemoveAll(p => { if (p.Value <= Time.time) { due.Add(p.Key); return true; } return false; });
                if (due.Count == 0) return;
                foreach (var o in due) if (!o.m_Destroyed) Lifecycle.DestroyNow(o);
            }
        }

        // ---- registries ----
        internal static void Register(GameObject g) => s_Objects.Add(g);
        internal static void Register(Component c) => s_Components.Add(c);
        internal static void Register(ScriptableObject s) => s_Scriptables.Add(s);
        internal static void NoteDead()
        {
            s_Dead++;
            if (!inFrame && s_Dead > 256) Compact();
        }

        static void Compact()
        {
            s_Coroutines.RemoveAll(c => c.m_Done);
            if (s_Dead == 0) return;
            s_Dead = 0;
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(o => o.m_Destroyed);
            s_Scriptables.RemoveAll(o => o.m_Destroyed);
        }

        internal static List<GameObject> EnumerateLiveSnapshot() => s_Objects.FindAll(o => !o.m_Destroyed);

        internal static IEnumerable<Object> EnumerateLive(Type type, bool includeInactive)
        {
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject))
                for (int i = 0; i < s_Objects.Count; i++)
                {
                    var g = s_Objects[i];
                    if (!g.m_Destroyed && (includeInactive || g.activeChain)) yield return g;
                }
            if (any || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                for (int i = 0; i < s_Components.Count; i++)
                {
                    var c = s_Components[i];
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_GameObject.activeChain)) yield return c;
                }
            if (any || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface)
                for (int i = 0; i < s_Scriptables.Count; i++)
                {
                    var s = s_Scriptables[i];
                    if (!s.m_Destroyed && type.IsInstanceOfType(s)) yield return s;
                }
        }

        public static void Reset()
        {
            if (inFrame) throw new InvalidOperationException("EngineLoop.Reset called from inside a frame.");
            foreach (var g in s_Objects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null) Lifecycle.DestroyNow(g);
            foreach (var s in s_Scriptables.ToArray()) Lifecycle.DestroyNow(s);
            s_Objects.Clear(); s_Components.Clear(); s_Scriptables.Clear(); s_Coroutines.Clear();
            s_Invokes.Clear(); s_Destroys.Clear(); s_AsyncOps.Clear(); s_PendingLoads.Clear();
            s_Dead = 0;
            quitRequested = false;
            SceneManager.ResetScenes();
            Resources.ClearCache();
            Time.Reset();
            FakeInput.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
            Screen.Reset();
            AudioListener.pause = false;
        }
    }
}
