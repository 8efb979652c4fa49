// Stand-in for Unity Serializer's level data (the Unity Serializer plug-in is not available): the JSON snapshot of the
// objects that carry StoreInformation: active state, local transform, behaviours' enabled flags and the members the game
// marks ([SerializeThis], or every field of a [SerializeAll] class). Plain objects and structs keep all their fields,
// collections their items; references to scene objects are kept as the object's path (with its rank among objects of
// the same path) plus the component's type and rank; references to assets are not stored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

internal static class LevelData
{
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static readonly JsonNode Skip = JsonValue.Create(0);
    private static readonly JsonSerializerOptions Numbers = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
    private static readonly Assembly GameAssembly = typeof(LevelData).Assembly, EngineAssembly = typeof(Object).Assembly;
    private static readonly HashSet<object> visiting = new HashSet<object>(ReferenceEqualityComparer.Instance);
    private static Dictionary<GameObject, string> keys;
    private static Dictionary<string, GameObject> objects;

    public static string Capture()
    {
        objects = Index();
        keys = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);
        foreach (var pair in objects)
            keys[pair.Value] = pair.Key;

        var level = new JsonArray();
        foreach (var store in Resources.FindObjectsOfTypeAll<StoreInformation>())
        {
            if (store == null)
                continue;
            var go = store.gameObject;
            var components = new JsonArray();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Transform || c.GetType().IsDefined(typeof(DontStore), true))
                    continue;
                var members = new JsonObject();
                foreach (var m in Marked(c.GetType()))
                    Add(members, Name(m), Write(Get(m, c)));
                var entry = new JsonObject { ["type"] = c.GetType().AssemblyQualifiedName, ["rank"] = Array.IndexOf(go.GetComponents(c.GetType()), c), ["members"] = members };
                if (c is Behaviour)
                    entry["enabled"] = ((Behaviour)c).enabled;
                components.Add(entry);
            }
            var t = go.transform;
            level.Add(new JsonObject
            {
                ["key"] = keys[go], ["active"] = go.activeSelf, ["position"] = Write(t.localPosition),
                ["rotation"] = Write(t.localRotation), ["scale"] = Write(t.localScale), ["components"] = components
            });
        }
        return level.ToJsonString();
    }

    // Puts a snapshot back into the loaded level; returns the objects it found.
    public static List<GameObject> Restore(string data)
    {
        objects = Index();
        var found = new List<GameObject>();
        var entries = new List<JsonObject>();
        foreach (JsonObject e in JsonNode.Parse(data).AsArray())
        {
            GameObject go;
            if (!objects.TryGetValue((string)e["key"], out go))
                continue;
            go.SetActive((bool)e["active"]);
            go.transform.localPosition = (Vector3)Read(e["position"], typeof(Vector3), null);
            go.transform.localRotation = (Quaternion)Read(e["rotation"], typeof(Quaternion), null);
            go.transform.localScale = (Vector3)Read(e["scale"], typeof(Vector3), null);
            found.Add(go);
            entries.Add(e);
        }
        for (int i = 0; i < found.Count; i++)
        {
            foreach (JsonObject e in entries[i]["components"].AsArray())
            {
                var type = Type.GetType((string)e["type"]);
                var all = type == null ? new Component[0] : found[i].GetComponents(type);
                int rank = (int)e["rank"];
                if (rank < 0 || rank >= all.Length)
                    continue;
                var c = all[rank];
                if (e["enabled"] != null)
                    ((Behaviour)c).enabled = (bool)e["enabled"];
                var members = e["members"].AsObject();
                foreach (var m in Marked(type))
                {
                    JsonNode v;
                    if (members.TryGetPropertyValue(Name(m), out v))
                        Set(m, c, Read(v, m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType, Get(m, c)));
                }
            }
        }
        return found;
    }

    // Every GameObject (active or not) under "path#rank", rank counting earlier objects with the same path.
    private static Dictionary<string, GameObject> Index()
    {
        var index = new Dictionary<string, GameObject>();
        foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (go == null)
                continue;
            string path = Radical.GetFullName(go);
            int rank = 0;
            while (index.ContainsKey(path + "#" + rank))
                rank++;
            index[path + "#" + rank] = go;
        }
        return index;
    }

    private static IEnumerable<MemberInfo> Marked(Type type)
    {
        bool all = type.IsDefined(typeof(SerializeAll), true);
        for (var t = type; t != null && t.Assembly != EngineAssembly; t = t.BaseType)
        {
            foreach (var m in t.GetMembers(Declared))
            {
                var p = m as PropertyInfo;
                var f = m as FieldInfo;
                if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(SerializeThis), true))
                    yield return p;
                else if (f != null && (f.IsDefined(typeof(SerializeThis), true) || all && Storable(f, false)))
                    yield return f;
            }
        }
    }

    private static IEnumerable<FieldInfo> Fields(Type type)
    {
        bool noPublic = type.IsDefined(typeof(DoNotSerializePublic), true);
        for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            foreach (var f in t.GetFields(Declared))
                if (Storable(f, noPublic))
                    yield return f;
    }

    private static bool Storable(FieldInfo f, bool noPublic)
    {
        return !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsDefined(typeof(DoNotSerialize), true) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && !(noPublic && f.IsPublic && !f.IsDefined(typeof(SerializeThis), true));
    }

    private static string Name(MemberInfo m)
    {
        return m.DeclaringType.Name + "." + m.Name;
    }

    private static object Get(MemberInfo m, object target)
    {
        var f = m as FieldInfo;
        return f != null ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);
    }

    private static void Set(MemberInfo m, object target, object value)
    {
        var f = m as FieldInfo;
        if (f != null)
            f.SetValue(target, value);
        else
            ((PropertyInfo)m).SetValue(target, value);
    }

    private static void Add(JsonObject obj, string name, JsonNode value)
    {
        if (value != Skip)
            obj[name] = value;
    }

    private static JsonNode Write(object v)
    {
        if (v == null)
            return null;
        if (v is Object)
            return Reference((Object)v);
        var type = v.GetType();
        if (type.IsPrimitive || type.IsEnum || v is string)
            return JsonSerializer.SerializeToNode(v, type, Numbers);
        if (type.Assembly == GameAssembly || type.IsValueType && type.Assembly == EngineAssembly)
        {
            if (!visiting.Add(v))
                return null;
            var obj = new JsonObject();
            if (!type.IsValueType)
                obj["$t"] = type.AssemblyQualifiedName;
            foreach (var f in Fields(type))
                Add(obj, Name(f), Write(f.GetValue(v)));
            visiting.Remove(v);
            return obj;
        }
        if (v is IDictionary)
        {
            var pairs = new JsonArray();
            foreach (DictionaryEntry e in (IDictionary)v)
                pairs.Add(new JsonArray(Item(e.Key), Item(e.Value)));
            return pairs;
        }
        if (v is IEnumerable && (type.IsArray || type.IsGenericType))
        {
            var items = new JsonArray();
            foreach (var item in (IEnumerable)v)
                items.Add(Item(item));
            return items;
        }
        return Skip;
    }

    private static JsonNode Item(object v)
    {
        var n = Write(v);
        return n == Skip ? null : n;
    }

    private static JsonNode Reference(Object o)
    {
        if (o == null)
            return null;
        var component = o as Component;
        var go = component != null ? component.gameObject : o as GameObject;
        string key;
        if (go == null || !keys.TryGetValue(go, out key))
            return Skip;
        var r = new JsonObject { ["$go"] = key };
        if (component != null)
        {
            r["$c"] = component.GetType().AssemblyQualifiedName;
            r["$rank"] = Array.IndexOf(go.GetComponents(component.GetType()), component);
        }
        return r;
    }

    private static object Read(JsonNode n, Type type, object existing)
    {
        var underlying = Nullable.GetUnderlyingType(type);
        if (n == null)
            return type.IsValueType && underlying == null ? existing : null;
        type = underlying ?? type;
        var obj = n as JsonObject;
        if (obj != null && obj.ContainsKey("$go"))
            return Resolve(obj);
        if (n is JsonValue)
            return n.Deserialize(type, Numbers);
        var array = n as JsonArray;
        if (array != null)
        {
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var args = type.GetGenericArguments();
                var d = (IDictionary)Activator.CreateInstance(type);
                foreach (var pair in array)
                    d[Read(pair[0], args[0], null)] = Read(pair[1], args[1], null);
                return d;
            }
            var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = Array.CreateInstance(itemType, array.Count);
            for (int i = 0; i < array.Count; i++)
                items.SetValue(Read(array[i], itemType, null), i);
            return type.IsArray ? items : Activator.CreateInstance(type, items);
        }
        if (obj.ContainsKey("$t"))
            type = Type.GetType((string)obj["$t"]) ?? type;
        var target = existing != null && existing.GetType() == type ? existing : RuntimeHelpers.GetUninitializedObject(type);
        foreach (var f in Fields(type))
        {
            JsonNode v;
            if (obj.TryGetPropertyValue(Name(f), out v))
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }
        return target;
    }

    private static object Resolve(JsonObject r)
    {
        GameObject go;
        if (!objects.TryGetValue((string)r["$go"], out go))
            return null;
        if (!r.ContainsKey("$c"))
            return go;
        var type = Type.GetType((string)r["$c"]);
        var all = type == null ? new Component[0] : go.GetComponents(type);
        int rank = (int)r["$rank"];
        return rank >= 0 && rank < all.Length ? all[rank] : null;
    }
}
