// Part of the stand-in for the Unity engine: Instantiate's copy of a GameObject with its children and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

internal static class Cloner {
    internal static GameObject Clone(GameObject original) {
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        List<(Component, Component)> pairs = new List<(Component, Component)>();
        GameObject root = CopyTree(original, null, map, pairs);
        root.name = original.name + "(Clone)";
        foreach ((Component from, Component to) in pairs)
            foreach (FieldInfo f in Serialization.Fields(from.GetType()))
                f.SetValue(to, Serialization.Copy(f.GetValue(from), map, 0));
        foreach ((Component from, Component to) in pairs) Serialization.InitEmpty(to);
        foreach ((Component from, Component to) in pairs)
            if (to is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
        EngineLoop.RefreshTree(root.m_Transform);
        return root;
    }

    static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
        GameObject go = new GameObject(src.name);
        go.m_Active = src.m_Active;
        go.m_Placeholder = src.m_Placeholder;
        go.layer = src.layer;
        go.tag = src.tag;
        Transform t = go.m_Transform;
        // A parentless clone gets the original's local position, rotation and scale, while Unity
        // places it at the original's world position and rotation, so the two differ when the
        // original has a parent.
        t.localPosition = src.m_Transform.localPosition;
        t.localRotation = src.m_Transform.localRotation;
        t.localScale = src.m_Transform.localScale;
        if (parent != null) {
            t.m_Parent = parent;
            parent.m_Children.Add(t);
        }
        map[src] = go;
        map[src.m_Transform] = t;
        foreach (Component c in src.m_Components) {
            if (c is Transform || c.m_Destroyed) continue;
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            copy.m_GameObject = go;
            go.m_Components.Add(copy);
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (Transform child in src.m_Transform.m_Children)
            if (!child.m_Destroyed) CopyTree(child.m_GameObject, t, map, pairs);
        return go;
    }
}
}
