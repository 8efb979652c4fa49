// Stand-in for Unity's UnityEngine.Object: Unity's null rules, names and ids, Instantiate, Destroy and the Find functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name = "";
        internal bool destroyed, dying;

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        public static void Destroy(Object obj, float t = 0f) { if (!Dead(obj)) Runtime.destroyQueue.Add((obj, Time.Now + t)); }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so a Host.Prefab template is destroyed like any other
        /// object; Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, Quaternion.identity); }

        public static Object FindObjectOfType(Type type) { return All(type, false).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return All(typeof(T), false).OfType<T>().FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return Typed(type, All(type, false)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return All(typeof(T), false).OfType<T>().ToArray(); }

        // Live game objects and their components of a type (active ones only unless all; prefabs count as inactive).
        internal static List<Object> All(Type type, bool all)
        {
            var r = new List<Object>();
            foreach (var g in Runtime.objects)
            {
                if (g.destroyed || !all && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        internal static Object[] Typed(Type type, List<Object> l)
        {
            var a = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, l.Count) : new Object[l.Count];
            l.CopyTo(a);
            return a;
        }

        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // This shallow MemberwiseClone leaves the clone sharing every reference-typed
                // field, such as arrays and lists, with the original; Unity copies an asset such
                // as a ScriptableObject through its serializer, so the clone gets its own arrays
                // and lists.
                var o = (Object)original.MemberwiseClone();
                o.id = ++nextId;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            Runtime.suspend++;
            GameObject copy;
            try
            {
                copy = CloneTree(src, null, map);
                foreach (var p in map.ToArray()) if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
                copy.name = src.name + "(Clone)";
                copy.transform.m_LocalPosition = position ?? src.transform.position;
                copy.transform.m_LocalRotation = position.HasValue ? rotation : src.transform.rotation;
            }
            finally { Runtime.suspend--; }
            Runtime.Wake(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.name) { layer = s.layer, tag = s.tag, isStatic = s.isStatic };
            d.m_Active = s.m_Active;
            Transform st = s.transform, dt = d.transform;
            map[s] = d;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (parent != null) { dt.m_Parent = parent; parent.children.Add(dt); }
            foreach (var c in s.components.ToArray())
                if (!(c is Transform)) map[c] = d.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var ch in st.children.ToArray()) CloneTree(ch.gameObject, dt, map);
            return d;
        }

        // Game scripts: the fields Unity serializes (public or [SerializeField]); engine components: all their fields.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclared(t, s, d, map, t.Assembly == typeof(Object).Assembly, 0);
            if (s is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
        }

        static readonly object Skip = new object();

        // A script added to an object gets empty arrays and lists in its serialized fields, as Unity's serializer gives them.
        internal static void FillSerialized(Component c)
        {
            for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetValue(c) != null || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    var ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static void CopyDeclared(Type t, object s, object d, Dictionary<Object, Object> map, bool engine, int depth)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || !engine && (f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                object v = Copy(f.GetValue(s), map, engine, depth);
                if (v != Skip) f.SetValue(d, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a && a.Rank == 1)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = Copy(a.GetValue(i), map, engine, depth + 1);
                    if (e == Skip) return Skip;
                    r.SetValue(e, i);
                }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v)
                {
                    var e = Copy(x, map, engine, depth + 1);
                    if (e == Skip) return Skip;
                    l.Add(e);
                }
                return l;
            }
            if (engine) return v;
            if (depth > 7 || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || v is Delegate) return Skip;
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (var b = t; b != null && b != typeof(object); b = b.BaseType) CopyDeclared(b, v, n, map, false, depth + 1);
            return n;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also calls the new object's Awake
        /// and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }
}
