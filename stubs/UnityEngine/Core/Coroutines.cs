// Stand-in for Unity's coroutines, yield instructions and AsyncOperation, resumed by EngineLoop each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Fixed, Routine, Async }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal bool m_Done;
        internal Wait m_Wait;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        int m_LastFrame, m_EndFrame;
        float m_Until;
        AsyncOperation m_Op;
        List<Coroutine> m_Waiters;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.m_GameObject?.rawName + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopWhere(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            var l = owner.m_Coroutines;
            if (l.Count == 0) return;
            foreach (var c in l.ToArray()) if (!c.m_Done && match(c)) c.Stop();
            l.RemoveAll(c => c.m_Done);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal bool Ready(Wait phase)
        {
            if (m_Done) return false;
            switch (m_Wait)
            {
                case Wait.Frame: return phase == Wait.Frame && Time.frameCount > m_LastFrame;
                case Wait.Seconds: return phase == Wait.Frame && Time.frameCount > m_LastFrame && Time.time >= m_Until;
                case Wait.Async: return phase == Wait.Frame && Time.frameCount > m_LastFrame && m_Op.isDone;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame && Time.frameCount >= m_EndFrame;
                case Wait.Fixed: return phase == Wait.Fixed;
                default: return false;
            }
        }

        internal void Step()
        {
            m_Wait = Wait.None;
            m_LastFrame = Time.frameCount;
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { Finish(); return; }
                var e = m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, m_Owner); Stop(); return; }
                if (m_Done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                switch (e.Current)
                {
                    case null: m_Wait = Wait.Frame; return;
                    case Coroutine co:
                        if (co.m_Done) { m_Wait = Wait.Frame; return; }
                        m_Wait = Wait.Routine;
                        (co.m_Waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; m_EndFrame = EngineLoop.inFrame ? Time.frameCount : Time.frameCount + 1; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.Fixed; return;
                    case AsyncOperation op: m_Wait = Wait.Async; m_Op = op; return;
                    case IEnumerator inner: m_Stack.Push(inner); continue;
                    default: m_Wait = Wait.Frame; return;
                }
            }
        }

        void Finish()
        {
            m_Done = true;
            if (m_Waiters == null) return;
            foreach (var w in m_Waiters)
                if (!w.m_Done && w.m_Wait == Wait.Routine && !w.m_Owner.m_Destroyed && w.m_Owner.m_GameObject.live) w.Step();
            m_Waiters = null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        // Advances one frame; returns true once complete. Plain operations complete on the next frame.
        internal virtual bool Tick() { Complete(); return true; }

        internal void Complete()
        {
            if (m_Done) return;
            m_Done = true;
            m_Progress = 1f;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string m_Path;
        internal Type m_Type;
        bool m_Loaded;
        Object m_Asset;

        public Object asset
        {
            get
            {
                if (!m_Loaded) { m_Loaded = true; m_Asset = Resources.Load(m_Path, m_Type); }
                return m_Asset;
            }
        }

        internal override bool Tick() { _ = asset; Complete(); return true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        /// <summary>
        /// Always null, unlike Unity, which gives the asset loaded from the bundle once the request
        /// is done.
        /// </summary>
        public Object asset => null;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        /// <summary>
        /// Always null, unlike Unity, which gives the loaded bundle once the request is done.
        /// </summary>
        public AssetBundle assetBundle => null;
    }
}
