// Part of the stand-in for the Unity engine: which fields Unity serializes, as Instantiate copies them and the inspector shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

internal static class Serialization {
    static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

    // The serialized fields of a component type: for the engine's own components every field they declare,
    // for scripts the public or [SerializeField] instance fields of a serializable type that are not readonly or [NonSerialized].
    internal static List<FieldInfo> Fields(Type type) {
        if (fields.TryGetValue(type, out List<FieldInfo> list)) return list;
        list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (t.Namespace == "UnityEngine" ? !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) : IsSerialized(f)) list.Add(f);
        fields[type] = list;
        return list;
    }

    static bool IsSerialized(FieldInfo f) {
        return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType);
    }

    static bool Serializable(Type t) {
        if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
        if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
        return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
    }

    // Unity's serializer leaves no serialized string, array or list of a script null: they start empty.
    internal static void InitEmpty(Component c) {
        if (c.GetType().Namespace == "UnityEngine") return;
        foreach (FieldInfo f in Fields(c.GetType())) {
            Type type = f.FieldType;
            if (f.GetValue(c) != null) continue;
            if (type == typeof(string)) f.SetValue(c, "");
            else if (type.IsArray) f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
            else if (type.IsGenericType) f.SetValue(c, Activator.CreateInstance(type));
        }
    }

    // Copies a serialized value, pointing references into the original hierarchy at their clones.
    internal static object Copy(object v, Dictionary<Object, Object> map, int depth) {
        if (v == null || depth > 7) return null;
        if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
        Type type = v.GetType();
        if (type.IsValueType || v is string) return v;
        if (v is Array a) {
            Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
            return copy;
        }
        if (v is IList list) {
            IList copy = (IList)Activator.CreateInstance(type);
            foreach (object e in list) copy.Add(Copy(e, map, depth + 1));
            return copy;
        }
        object obj = Activator.CreateInstance(type, true);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (IsSerialized(f)) f.SetValue(obj, Copy(f.GetValue(v), map, depth + 1));
        return obj;
    }
}
}
