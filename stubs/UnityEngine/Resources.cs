// Part of the stand-in for the Unity engine: the project's assets; it holds none, so each load gives a blank placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public static class Resources {
    internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
    // The prefab table: for "Class.field", the length of that inspector array on a placeholder; the host fills it.
    public static readonly Dictionary<string, int> PrefabArrays = new Dictionary<string, int>();
    // And for "Class.field", the GameObject field (declared before it) whose object holds that field's placeholder.
    public static readonly Dictionary<string, string> PrefabParents = new Dictionary<string, string>();

    public static Object Load(string path) {
        return Load(path, typeof(GameObject));
    }

    public static T Load<T>(string path) where T : Object {
        return (T)Load(path, typeof(T));
    }

    public static Object Load(string path, Type type) {
        if (cache.TryGetValue((path, type), out Object o) && o != null) return o;
        string name = path.Substring(path.LastIndexOf('/') + 1);
        o = type == typeof(GameObject) ? Placeholders.Prefab(name) : Blank(name, type);
        cache[(path, type)] = o;
        return o;
    }

    public static AsyncOperation UnloadUnusedAssets() {
        AsyncOperation op = new AsyncOperation();
        op.Complete();
        return op;
    }

    public static GameObject Placeholder(string name) {
        GameObject go = new GameObject(name);
        go.m_Placeholder = true;
        return go;
    }

    internal static Object Blank(string name, Type type) {
        if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
        Object o = (Object)Activator.CreateInstance(type);
        o.name = name;
        return o;
    }
}
}
