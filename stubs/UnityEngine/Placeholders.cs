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
                if (!typeof(Object).IsAssignableFrom(type) || type.IsAssignableFrom(c.GetType()) || f.IsDefined(typeof(HideInInspector), false)) continue;
                if (c.GetType().Namespace == "UnityEngine" || (Object)f.GetValue(c) != null) continue;
                object value;
                if (type == typeof(GameObject)) value = Child(c.m_GameObject, f.Name);
                else if (type == typeof(Transform)) value = Child(c.m_GameObject, f.Name).m_Transform;
                else if (typeof(Component).IsAssignableFrom(type)) value = type.IsAbstract ? null : Child(c.m_GameObject, f.Name).GetComponent(type);
                else value = Resources.Blank(f.Name, type);
                f.SetValue(c, value);
            }
        } finally {
            depth--;
        }
    }
}
}
