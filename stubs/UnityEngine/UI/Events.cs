// Stand-in for Unity's UnityEngine.Events: UnityEvent with runtime listeners and serialized (persistent) calls invoked by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    public class ArgumentCache
    {
        [SerializeField] Object m_ObjectArgument;
        [SerializeField] string m_ObjectArgumentAssemblyTypeName;
        [SerializeField] int m_IntArgument;
        [SerializeField] float m_FloatArgument;
        [SerializeField] string m_StringArgument;
        [SerializeField] bool m_BoolArgument;
        // As Unity: the object argument is given as the type its saved type name names (a GameObject stands for its
        // component of that type).
        internal Type objectType => TypeFinder.Find(m_ObjectArgumentAssemblyTypeName) ?? typeof(Object);
        internal object Get(PersistentListenerMode mode)
        {
            switch (mode)
            {
                case PersistentListenerMode.Object: return AssetLoader.Adapt(m_ObjectArgument, objectType);
                case PersistentListenerMode.Int: return m_IntArgument;
                case PersistentListenerMode.Float: return m_FloatArgument;
                case PersistentListenerMode.String: return m_StringArgument;
                case PersistentListenerMode.Bool: return m_BoolArgument;
                default: return null;
            }
        }
    }

    // One call set up in the inspector: a target object, a method name and how its argument is given.
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] Object m_Target;
        [SerializeField] string m_MethodName;
        [SerializeField] PersistentListenerMode m_Mode;
        [SerializeField] ArgumentCache m_Arguments = new ArgumentCache();
        [SerializeField] UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;

        internal void Invoke(Type[] eventTypes, object[] eventArgs)
        {
            if (m_CallState == UnityEventCallState.Off || m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            Type[] types; object[] args;
            if (m_Mode == PersistentListenerMode.EventDefined) { types = eventTypes; args = eventArgs; }
            else if (m_Mode == PersistentListenerMode.Void) { types = Type.EmptyTypes; args = Array.Empty<object>(); }
            else
            {
                ArgumentCache cache = m_Arguments ?? new ArgumentCache();
                object a = cache.Get(m_Mode);
                types = new[] { m_Mode == PersistentListenerMode.Object ? cache.objectType : m_Mode == PersistentListenerMode.Int ? typeof(int) : m_Mode == PersistentListenerMode.Float ? typeof(float) : m_Mode == PersistentListenerMode.String ? typeof(string) : typeof(bool) };
                args = new[] { a };
            }
            // A target given as a GameObject (e.g. a {"child": ...} reference in a JSON asset) means the first of its components with the method.
            var candidates = new List<Object> { m_Target };
            // Unity looks the method up only on the target object itself.
            if (m_Target is GameObject go) candidates.AddRange(go.GetComponents<Component>());
            foreach (Object target in candidates)
            {
                MethodInfo method = Find(target.GetType(), m_MethodName, types);
                if (method != null) { method.Invoke(method.IsStatic ? null : target, args); return; }
            }
            Debug.LogError("UnityEvent: no method " + m_MethodName + " on " + m_Target.name);
        }

        static MethodInfo Find(Type type, string name, Type[] types)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != types.Length) continue;
                    bool ok = true;
                    // Unity matches only methods whose parameters can accept the argument types.
                    // This stub also accepts a parameter narrower than the argument type, so such
                    // a method is found here and the reflection call can then fail with that
                    // argument.
                    for (int i = 0; i < ps.Length && ok; i++) ok = ps[i].ParameterType.IsAssignableFrom(types[i]) || types[i].IsAssignableFrom(ps[i].ParameterType);
                    if (ok) return m;
                }
            return null;
        }
    }

    [Serializable]
    public class PersistentCallGroup
    {
        [SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
        internal List<PersistentCall> calls => m_Calls ?? (m_Calls = new List<PersistentCall>());
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        [NonSerialized] List<Delegate> m_RuntimeCalls;

        List<PersistentCall> Persistent => (m_PersistentCalls ?? (m_PersistentCalls = new PersistentCallGroup())).calls;
        protected List<Delegate> Runtime => m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>());

        /// <summary>
        /// Runtime listeners are only ever added, because this stub has no RemoveListener or
        /// RemoveAllListeners, both of which Unity's UnityEvent provides.
        /// </summary>
        protected void AddCall(Delegate call) { if (call != null) Runtime.Add(call); }

        // As Unity: persistent calls first, then the runtime listeners (returned as a snapshot for the caller to run).
        protected Delegate[] InvokePersistent(Type[] types, object[] args)
        {
            foreach (PersistentCall call in Persistent.ToArray())
            {
                try { call.Invoke(types, args); }
                catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return Runtime.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() { foreach (UnityAction d in InvokePersistent(Type.EmptyTypes, Array.Empty<object>())) d(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in InvokePersistent(new[] { typeof(T0) }, new object[] { arg0 })) d(arg0); }
    }
}
