// Stand-in for Unity's serialization: which fields are serialized, Instantiate's deep copy, and the JSON asset reader behind Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class SerialFields
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_Stop = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(ValueType),
        };

        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type
        // (the engine stand-ins follow the same convention for their serialized state).
        public static FieldInfo[] Get(Type t)
        {
            if (s_Cache.TryGetValue(t, out var r)) return r;
            var chain = new List<Type>();
            for (var tt = t; tt != null && !s_Stop.Contains(tt); tt = tt.BaseType) chain.Insert(0, tt);
            var l = new List<FieldInfo>();
            foreach (var tt in chain)
                foreach (var f in tt.GetFields(Declared))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.FieldType.IsPointer) continue;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, 0)) l.Add(f);
                }
            return s_Cache[t] = l.ToArray();
        }

        static bool IsSerializable(Type t, int depth)
        {
            // decimal counts as serializable here, though Unity's serializer does not store
            // decimal fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), 1);
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], 1);
            if (t.IsArray || t.IsInterface || t.IsAbstract || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && !t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable || IsEngine(t);
        }

        // As Unity's serializer does: null serialized lists, arrays and [Serializable] class fields get empty instances.
        public static void FillNulls(object target, int depth = 0)
        {
            // Filling stops below four levels of nesting, where Unity's serializer goes down to
            // its depth limit of 10.
            if (depth > 3) return;
            foreach (var f in Get(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : NewInstance(t);
                if (!t.IsArray && !(v is System.Collections.IList)) FillNulls(v, depth + 1);
                f.SetValue(target, v);
            }
        }

        public static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    // Instantiate: deep copy of serialized state; references into the cloned tree point at the clone.
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject g: return CloneTree(g, parent, worldStays, pos, rot, out _);
                case Component c:
                    CloneTree(c.m_GameObject, parent, worldStays, pos, rot, out var map);
                    return (Object)map[c];
                case ScriptableObject so:
                    {
                        var copy = ScriptableObject.CreateRaw(so.GetType());
                        if (so is ISerializationCallbackReceiver before) Safe(before.OnBeforeSerialize);
                        CopyObject(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                        copy.rawName = so.rawName + "(Clone)";
                        if (copy is ISerializationCallbackReceiver after) Safe(after.OnAfterDeserialize);
                        ScriptableObject.Wake(copy);
                        return copy;
                    }
                default:
                    {
                        var copy = (Object)SerialFields.NewInstance(original.GetType());
                        CopyObject(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                        copy.rawName = original.rawName + "(Clone)";
                        return copy;
                    }
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Build(src, null, map, pairs);
            foreach (var p in pairs)
            {
                if (p.Key is ISerializationCallbackReceiver before) Safe(before.OnBeforeSerialize);
                CopyObject(p.Key, p.Value, map);
                if (p.Value is ISerializationCallbackReceiver after) Safe(after.OnAfterDeserialize);
            }
            root.rawName = src.rawName + "(Clone)";
            var rt = root.m_Transform;
            if (parent != null) rt.SetParentRaw(parent);
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
            else if (parent == null || worldStays)
            {
                var st = src.m_Transform;
                rt.position = st.position;
                rt.rotation = st.rotation;
                var ls = st.lossyScale;
                rt.localScale = parent == null ? ls : Vector3.Scale(ls, Inv(parent.lossyScale));
            }
            if (root.live) Lifecycle.ActivateTree(root);
            return root;
        }

        static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

        static GameObject Build(GameObject s, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var d = new GameObject(s.rawName, false);
            d.m_ActiveSelf = s.m_ActiveSelf;
            d.tag = s.tag;
            d.layer = s.layer;
            d.hideFlags = s.hideFlags;
            map[s] = d;
            if (s.m_Transform.GetType() != typeof(Transform)) Lifecycle.ReplaceTransform(d, s.m_Transform.GetType());
            var st = s.m_Transform; var dt = d.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (parent != null) dt.SetParentRaw(parent);
            map[st] = dt;
            pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (var sc in s.m_Components)
            {
                if (sc is Transform) continue;
                var dc = Lifecycle.CreateRaw(d, sc.GetType());
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
            }
            foreach (var ch in s.m_Transform.m_Children) Build(ch.m_GameObject, dt, map, pairs);
            return d;
        }

        internal static void Safe(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void CopyObject(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerialFields.Get(src.GetType()))
            {
                // As Unity deserializes into the instance the constructor made, a callback-receiving class field keeps its object.
                if (f.GetValue(src) is ISerializationCallbackReceiver sv && !(sv is Object) && f.GetValue(dst) is ISerializationCallbackReceiver dv && dv.GetType() == sv.GetType())
                {
                    Safe(sv.OnBeforeSerialize); CopyObject(sv, dv, map); Safe(dv.OnAfterDeserialize);
                }
                else f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
            if (src is Object so && !(src is Component)) ((Object)dst).rawName = so.rawName;
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type) return v;
            if (v is Delegate) return null;
            if (depth > 10) return null;
            if (t.IsValueType)
            {
                if (!HasRefs(t)) return v;
                object box = RuntimeHelpers.GetObjectValue(v);
                foreach (var f in SerialFields.Get(t)) f.SetValue(box, CloneValue(f.GetValue(v), map, depth + 1));
                return box;
            }
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                if (!typeof(Delegate).IsAssignableFrom(et))
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IDictionary d)
            {
                var nd = (IDictionary)SerialFields.NewInstance(t);
                foreach (DictionaryEntry e in d) nd[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
                return nd;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)SerialFields.NewInstance(t);
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (var e in l) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            var n = SerialFields.NewInstance(t);
            // The map makes two fields that share one plain class instance share one copy, and
            // lets cycles close; Unity serializes such instances inline by value (without
            // SerializeReference), so after Instantiate each field holds its own copy.
            map[v] = n;
            foreach (var f in SerialFields.Get(t)) f.SetValue(n, CloneValue(f.GetValue(v), map, depth + 1));
            return n;
        }

        static readonly Dictionary<Type, bool> s_HasRefs = new Dictionary<Type, bool>();
        static bool HasRefs(Type t)
        {
            if (s_HasRefs.TryGetValue(t, out var r)) return r;
            r = (bool)typeof(RuntimeHelpers).GetMethod("IsReferenceOrContainsReferences").MakeGenericMethod(t).Invoke(null, null);
            return s_HasRefs[t] = r;
        }
    }

    // Finds component and asset types by full or short name across the loaded assemblies.
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        static bool s_TriedGame;

        public static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Cache.TryGetValue(name, out var t) && t != null) return t;
            if (!s_TriedGame)
            {
                s_TriedGame = true;
                try { Assembly.Load("Game"); } catch { }
            }
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            foreach (var a in asms) { t = a.GetType(name); if (t != null) return s_Cache[name] = t; }
            Type best = null;
            foreach (var a in asms)
            {
                string an = a.GetName().Name;
                if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                foreach (var c in types)
                {
                    if (c.Name != name || !typeof(Object).IsAssignableFrom(c)) continue;
                    if (best == null || (SerialFields.IsEngine(best) && !SerialFields.IsEngine(c)) || (best.Namespace != null && c.Namespace == null)) best = c;
                }
            }
            if (best != null) s_Cache[name] = best;
            return best;
        }
    }

    // Reads Resources/<path>.json (see DESIGN.md "Assets (JSON)").
    internal static class AssetLoader
    {
        sealed class Ctx
        {
            public string path;
            public GameObject root;
            public readonly List<KeyValuePair<object, JObject>> pending = new List<KeyValuePair<object, JObject>>();
        }

        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static TextAsset LoadText(string path)
        {
            foreach (var ext in s_TextExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { rawName = Path.GetFileName(path) };
            }
            return null;
        }

        // Returns the root asset (a GameObject for prefabs); `cache` is called before fields are filled so cycles resolve.
        public static Object Load(string path, Type requested, Action<Object> cache)
        {
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            JObject jo;
            try { jo = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception ex) { Debug.LogError("Resources: cannot parse " + file + ": " + ex.Message); return null; }
            var ctx = new Ctx { path = path };
            string fileName = Path.GetFileName(path);
            bool prefab = jo["components"] != null || jo["children"] != null || requested == typeof(GameObject) || typeof(Component).IsAssignableFrom(requested);
            if (prefab)
            {
                var root = BuildGo(jo, null, ctx, fileName);
                ctx.root = root;
                cache(root);
                Fill(ctx);
                return root;
            }
            Type t = requested;
            if (jo["type"] != null)
            {
                t = TypeFinder.Find((string)jo["type"]);
                if (t == null) { Debug.LogError("Resources: unknown type '" + jo["type"] + "' in " + file); return null; }
            }
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t))
            {
                Debug.LogError("Resources: " + file + " needs a \"type\" to be loaded as " + requested?.Name);
                return null;
            }
            var obj = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateRaw(t) : (Object)SerialFields.NewInstance(t);
            obj.rawName = (string)jo["name"] ?? fileName;
            cache(obj);
            if (jo["fields"] is JObject fields) ctx.pending.Add(new KeyValuePair<object, JObject>(obj, fields));
            Fill(ctx);
            if (obj is ISerializationCallbackReceiver r && ctx.pending.Count == 0) Cloner.Safe(r.OnAfterDeserialize);
            if (obj is ScriptableObject so) ScriptableObject.Wake(so);
            return obj;
        }

        static GameObject BuildGo(JObject jo, Transform parent, Ctx ctx, string defaultName)
        {
            var go = new GameObject((string)jo["name"] ?? defaultName, true);
            if (jo["active"] != null) go.m_ActiveSelf = (bool)jo["active"];
            if (jo["tag"] != null) go.tag = (string)jo["tag"];
            if (jo["layer"] != null) go.layer = (int)jo["layer"];
            if (parent != null) go.m_Transform.SetParentRaw(parent);
            if (jo["components"] is JArray comps)
                foreach (var cj in comps.OfType<JObject>())
                {
                    string tn = (string)cj["type"];
                    var ct = TypeFinder.Find(tn);
                    if (ct == null || !typeof(Component).IsAssignableFrom(ct) || ct.IsAbstract)
                    {
                        Debug.LogError("Resources: unknown component type '" + tn + "' in " + ctx.path);
                        continue;
                    }
                    Component c = typeof(Transform).IsAssignableFrom(ct) ? Lifecycle.ReplaceTransform(go, ct) : Lifecycle.CreateRaw(go, ct);
                    if (cj["enabled"] != null && c is Behaviour b) b.m_Enabled = (bool)cj["enabled"];
                    if (cj["fields"] is JObject f) ctx.pending.Add(new KeyValuePair<object, JObject>(c, f));
                }
            if (jo["children"] is JArray children)
                foreach (var ch in children.OfType<JObject>()) BuildGo(ch, go.m_Transform, ctx, "GameObject");
            return go;
        }

        static void Fill(Ctx ctx)
        {
            foreach (var p in ctx.pending) FillFields(p.Key, p.Value, ctx);
            foreach (var p in ctx.pending)
                if (p.Key is ISerializationCallbackReceiver r) Cloner.Safe(r.OnAfterDeserialize);
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo FindField(Type t, string name)
        {
            for (var tt = t; tt != null && tt != typeof(object); tt = tt.BaseType)
            {
                var f = tt.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }

        static void FillFields(object target, JObject fields, Ctx ctx)
        {
            var t = target.GetType();
            foreach (var prop in fields.Properties())
            {
                try
                {
                    // FindField also finds private, readonly and [NonSerialized] fields, so the
                    // JSON can set fields that Unity would never deserialize.
                    var f = FindField(t, prop.Name);
                    if (f != null) { f.SetValue(target, Convert(prop.Value, f.FieldType, ctx)); continue; }
                    // Public writable properties are set too, and a name that matches nothing logs
                    // a warning; Unity deserializes only fields and silently drops data with no
                    // matching field.
                    var p = t.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.CanWrite) { p.SetValue(target, Convert(prop.Value, p.PropertyType, ctx)); continue; }
                    Debug.LogWarning("Resources: " + ctx.path + ": " + t.Name + " has no field '" + prop.Name + "'");
                }
                catch (Exception ex)
                {
                    Debug.LogError("Resources: " + ctx.path + ": cannot set " + t.Name + "." + prop.Name + ": " + ex.Message);
                }
            }
        }

        static object Convert(JToken tok, Type t, Ctx ctx)
        {
            if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return ResolveRef(tok, t, ctx);
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, tok.Value<long>());
            if (t == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString(Newtonsoft.Json.Formatting.None);
            if (t.IsPrimitive || t == typeof(decimal)) return tok.ToObject(t);
            if (t.IsArray && tok is JArray ja)
            {
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, ja.Count);
                for (int i = 0; i < ja.Count; i++) arr.SetValue(Convert(ja[i], et, ctx), i);
                return arr;
            }
            if (t.IsGenericType && tok is JArray jl && typeof(IList).IsAssignableFrom(t))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in jl) list.Add(Convert(e, et, ctx));
                return list;
            }
            if (t.IsGenericType && tok is JObject jd && typeof(IDictionary).IsAssignableFrom(t))
            {
                var args = t.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(t);
                foreach (var p in jd.Properties()) dict[Convert(new JValue(p.Name), args[0], ctx)] = Convert(p.Value, args[1], ctx);
                return dict;
            }
            if (t == typeof(object)) return tok.ToObject<object>();
            if (tok is JObject jo && !t.IsInterface && !t.IsAbstract)
            {
                var inst = SerialFields.NewInstance(t);
                FillFields(inst, jo, ctx);
                if (inst is ISerializationCallbackReceiver r) Cloner.Safe(r.OnAfterDeserialize);
                return inst;
            }
            if (tok is JArray jv && t.IsValueType)
            {
                var inst = Activator.CreateInstance(t);
                var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < jv.Count && i < fs.Length; i++) fs[i].SetValue(inst, Convert(jv[i], fs[i].FieldType, ctx));
                return inst;
            }
            return tok.ToObject(t);
        }

        static Object ResolveRef(JToken tok, Type t, Ctx ctx)
        {
            if (!(tok is JObject jo)) { Debug.LogError("Resources: " + ctx.path + ": a reference must be {\"asset\": ...} or {\"child\": ...}"); return null; }
            if (jo["asset"] != null) return Resources.Load((string)jo["asset"], t);
            if (jo["child"] != null)
            {
                string p = (string)jo["child"];
                var root = ctx.root;
                var tr = root == null ? null : p.Length == 0 ? root.m_Transform : root.m_Transform.Find(p);
                if (tr == null) { Debug.LogError("Resources: " + ctx.path + ": no child '" + p + "'"); return null; }
                return Adapt(tr.m_GameObject, t);
            }
            return null;
        }

        // The object that a reference to `o` gives for a field of type t (a prefab stands for its component of that type).
        public static Object Adapt(Object o, Type t)
        {
            if (Object.IsNull(o)) return null;
            if (t.IsInstanceOfType(o)) return o;
            GameObject g = o as GameObject ?? (o as Component)?.m_GameObject;
            if (g != null)
            {
                if (t == typeof(GameObject)) return g;
                if (typeof(Component).IsAssignableFrom(t) || t.IsInterface) return g.GetComponent(t);
            }
            return null;
        }
    }
}
