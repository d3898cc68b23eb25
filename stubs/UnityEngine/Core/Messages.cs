// Stand-in for Unity's message dispatch: Awake/OnEnable/Start/Update/... found by name (any access, most-derived only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
    }

    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_ByName = new Dictionary<(Type, string), MethodInfo[]>();

        public static MessageTable Table(Type t)
        {
            if (s_Tables.TryGetValue(t, out var tb)) return tb;
            tb = new MessageTable
            {
                Awake = NoArgs(t, "Awake"), OnEnable = NoArgs(t, "OnEnable"), Start = NoArgs(t, "Start"),
                Update = NoArgs(t, "Update"), LateUpdate = NoArgs(t, "LateUpdate"), FixedUpdate = NoArgs(t, "FixedUpdate"),
                OnDisable = NoArgs(t, "OnDisable"), OnDestroy = NoArgs(t, "OnDestroy"),
            };
            s_Tables[t] = tb;
            return tb;
        }

        // All overloads named `name` of the most-derived class that declares one.
        static MethodInfo[] Overloads(Type t, string name)
        {
            if (s_ByName.TryGetValue((t, name), out var ms)) return ms;
            ms = Array.Empty<MethodInfo>();
            for (var tt = t; tt != null && tt != typeof(Object) && tt != typeof(object); tt = tt.BaseType)
            {
                var found = tt.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                if (found.Length > 0) { ms = found; break; }
            }
            s_ByName[(t, name)] = ms;
            return ms;
        }

        public static MethodInfo NoArgs(Type t, string name) => Overloads(t, name).FirstOrDefault(m => m.GetParameters().Length == 0);

        public static MethodInfo FindForCall(Type t, string name, object value)
        {
            var ms = Overloads(t, name);
            MethodInfo none = null, one = null;
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = m;
                else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            return value != null ? one ?? none : none ?? one;
        }

        public static object Invoke(object target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex, target as Object);
                return null;
            }
        }

        public static void Call(Object target, MethodInfo m)
        {
            if (m == null) return;
            var r = Invoke(target, m, null);
            // Any message that returns IEnumerator is started as a coroutine here, Awake included.
            // Unity does not let Awake act as a coroutine.
            if (r is IEnumerator e && target is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.live)
                Coroutine.Start(mb, e);
        }

        public static bool Send(GameObject g, string name, object value)
        {
            bool any = false;
            foreach (var c in g.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                var m = FindForCall(c.GetType(), name, value);
                if (m == null) continue;
                any = true;
                var r = Invoke(c, m, value);
                if (r is IEnumerator e && c is MonoBehaviour mb) Coroutine.Start(mb, e);
            }
            return any;
        }
    }

    // Awake/OnEnable/OnDisable/OnDestroy as Unity sends them when components are added, objects (de)activated or destroyed.
    internal static class Lifecycle
    {
        static bool Enabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        public static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type '" + type.Name + "'");
                return null;
            }
            foreach (var req in RequiredTypes(type))
                if (go.GetComponent(req) == null && !req.IsAbstract) AddComponent(go, req);
            Component c = typeof(Transform).IsAssignableFrom(type) ? ReplaceTransform(go, type) : CreateRaw(go, type);
            if (!go.m_Template && go.live) Awaken(c);
            return c;
        }

        static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();
        static Type[] RequiredTypes(Type t)
        {
            if (s_Required.TryGetValue(t, out var r)) return r;
            var l = new List<Type>();
            for (var tt = t; tt != null && tt != typeof(Component); tt = tt.BaseType)
                foreach (var a in tt.GetCustomAttributesData())
                    if (a.AttributeType.Name == "RequireComponent")
                        foreach (var arg in a.ConstructorArguments)
                            if (arg.Value is Type rt && rt != t) l.Add(rt);
            return s_Required[t] = l.ToArray();
        }

        public static Component CreateRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            SerialFields.FillNulls(c);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_Template) EngineLoop.Register(c);
            return c;
        }

        public static Transform ReplaceTransform(GameObject go, Type type)
        {
            var old = go.m_Transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (var ch in t.m_Children) ch.m_Parent = t;
            old.m_Children.Clear();
            go.m_Components[0] = t;
            go.m_Transform = t;
            old.m_Destroyed = true;
            if (!go.m_Template) { EngineLoop.Register(t); EngineLoop.NoteDead(); }
            return t;
        }

        public static void Awaken(Component c)
        {
            if (c.m_Awoken) return;
            c.m_Awoken = true;
            c.m_EligibleFrame = Time.frameCount + 1;
            Messages.Call(c, Messages.Table(c.GetType()).Awake);
            if (!c.m_Destroyed && Enabled(c) && c.m_GameObject.live) Enable(c);
        }

        static void Enable(Component c)
        {
            if (c.m_EnableCalled) return;
            c.m_EnableCalled = true;
            Messages.Call(c, Messages.Table(c.GetType()).OnEnable);
        }

        static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Messages.Call(c, Messages.Table(c.GetType()).OnDisable);
        }

        public static void ActivateTree(GameObject go)
        {
            foreach (var g in go.Subtree(false).ToList())
                foreach (var c in g.m_Components.ToArray())
                {
                    if (!g.live) break;
                    if (c.m_Destroyed) continue;
                    if (!c.m_Awoken) Awaken(c);
                    else if (Enabled(c)) Enable(c);
                }
        }

        public static void DeactivateTree(GameObject go)
        {
            foreach (var g in go.Subtree(true).ToList())
                foreach (var c in g.m_Components.ToArray())
                {
                    Disable(c);
                    if (c is MonoBehaviour mb) Coroutine.StopWhere(mb, _ => true);
                }
        }

        public static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.live) return;
            if (!b.m_Enabled) Disable(b);
            else if (!b.m_Awoken) Awaken(b);
            else Enable(b);
        }

        public static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            switch (o)
            {
                case GameObject g:
                    if (g.m_Dying) return;
                    var all = g.Subtree(true).ToList();
                    foreach (var x in all) x.m_Dying = true;
                    if (g.live) DeactivateTree(g);
                    foreach (var x in all)
                        foreach (var c in x.m_Components.ToArray())
                            if (c.m_Awoken && !c.m_Destroyed) Messages.Call(c, Messages.Table(c.GetType()).OnDestroy);
                    foreach (var x in all)
                    {
                        foreach (var c in x.m_Components)
                        {
                            if (c is MonoBehaviour mb) Coroutine.StopWhere(mb, _ => true);
                            c.m_Destroyed = true;
                        }
                        x.m_Destroyed = true;
                    }
                    g.m_Transform.m_Parent?.m_Children.Remove(g.m_Transform);
                    g.m_Transform.m_Parent = null;
                    EngineLoop.NoteDead();
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.m_GameObject.rawName + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c.m_GameObject.m_Dying) return;
                    Disable(c);
                    if (c is MonoBehaviour m) Coroutine.StopWhere(m, _ => true);
                    if (c.m_Awoken) Messages.Call(c, Messages.Table(c.GetType()).OnDestroy);
                    c.m_Destroyed = true;
                    c.m_GameObject.m_Components.Remove(c);
                    EngineLoop.NoteDead();
                    break;
                case ScriptableObject so:
                    if (so.m_EnableCalled) { so.m_EnableCalled = false; Messages.Call(so, Messages.NoArgs(so.GetType(), "OnDisable")); }
                    Messages.Call(so, Messages.NoArgs(so.GetType(), "OnDestroy"));
                    so.m_Destroyed = true;
                    EngineLoop.NoteDead();
                    break;
                default:
                    o.m_Destroyed = true;
                    break;
            }
        }
    }
}
