// Part of the stand-in for the Unity engine: blank placeholder objects standing in for the missing prefabs and art.
using System;
using System.Reflection;

namespace UnityEngine {

internal static class Placeholders {
    static int depth;

    internal static GameObject Prefab(string name) {
        GameObject go = new GameObject(name, true);
        go.m_Placeholder = true;
        return go;
    }

    internal static GameObject Child(GameObject parent, string name) {
        Transform existing = parent.m_Transform.FindDirect(name);
        if (existing != null) return existing.m_GameObject;
        GameObject go = new GameObject(name, !parent.inScene);
        go.m_Placeholder = true;
        go.m_Transform.SetParent(parent.m_Transform, false);
        return go;
    }

    // Gives each unassigned inspector reference of a component on a placeholder a blank placeholder of its type.
    internal static void FillReferences(Component c) {
        if (depth > 3) return;
        depth++;
        try {
            foreach (FieldInfo f in Serialization.Fields(c.GetType())) {
                Type type = f.FieldType;
                if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType())) {
                    FillArray(c, f);
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(type) || type.IsAssignableFrom(c.GetType()) || f.IsDefined(typeof(HideInInspector), false)) continue;
                if (c.GetType().Namespace == "UnityEngine" || (Object)f.GetValue(c) != null) continue;
                f.SetValue(c, Blank(c, type, f.Name));
                // A GameObject named in the prefab table holds that many blank children, each named after the field and its index.
                if (type == typeof(GameObject) && Resources.PrefabArrays.TryGetValue(c.GetType().Name + "." + f.Name, out int count))
                    for (int i = 0; i < count; i++) Child((GameObject)f.GetValue(c), f.Name + "[" + i + "]");
            }
        } finally {
            depth--;
        }
    }

    // An inspector array named in the prefab table gets that many blank elements, each a child named after the field and its index.
    static void FillArray(Component c, FieldInfo f) {
        Array array = (Array)f.GetValue(c);
        if (!Resources.PrefabArrays.TryGetValue(c.GetType().Name + "." + f.Name, out int length) || (array != null && array.Length > 0)) return;
        Type type = f.FieldType.GetElementType();
        array = Array.CreateInstance(type, length);
        for (int i = 0; i < length; i++) array.SetValue(Blank(c, type, f.Name + "[" + i + "]"), i);
        f.SetValue(c, array);
    }

    static object Blank(Component c, Type type, string name) {
        GameObject parent = Resources.PrefabParents.TryGetValue(c.GetType().Name + "." + name, out string field) ? (GameObject)c.GetType().GetField(field).GetValue(c) : c.m_GameObject;
        if (type == typeof(GameObject)) return Child(parent, name);
        if (type == typeof(Transform)) return Child(parent, name).m_Transform;
        if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Child(parent, name).GetComponent(type);
        return Resources.Blank(name, type);
    }
}
}
