// Part of the stand-in for the Unity engine: the root of every engine object.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Object {
    private string m_Name;
    internal bool m_Destroyed;

    public string name {
        get { return GetName(); }
        set { SetName(value); }
    }

    internal virtual string GetName() { return m_Name; }
    internal virtual void SetName(string value) { m_Name = value; }

    public static void Destroy(Object obj) {
        if (!ReferenceEquals(obj, null) && !obj.m_Destroyed) EngineLoop.destroyQueue.Add(obj);
    }

    /// <summary>
    /// Only a GameObject is accepted here, so passing a component fails the cast, while Unity also
    /// takes a component and keeps its GameObject.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) {
        ((GameObject)target).transform.root.gameObject.m_DontDestroy = true;
    }

    public static Object Instantiate(Object original) {
        return Clone(original);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        GameObject copy = Clone(original);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    public static T FindObjectOfType<T>() where T : Object {
        return (T)FindObjectOfType(typeof(T));
    }

    public static Object FindObjectOfType(Type type) {
        foreach (GameObject go in EngineLoop.sceneObjects) {
            if (go.m_Destroyed || !go.activeInHierarchy) continue;
            if (type.IsInstanceOfType(go)) return go;
            foreach (Component c in go.m_Components)
                if (type.IsInstanceOfType(c)) return c;
        }
        return null;
    }

    public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object {
        List<T> found = new List<T>();
        foreach (GameObject go in EngineLoop.sceneObjects.ToArray()) {
            if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
            if (go is T g) found.Add(g);
            foreach (Component c in go.m_Components)
                if (c is T t && !c.m_Destroyed) found.Add(t);
        }
        return found.ToArray();
    }

    // The scripts instantiate GameObjects only.
    static GameObject Clone(Object original) {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        return Cloner.Clone((GameObject)original);
    }

    public override string ToString() {
        return (name ?? "") + " (" + GetType().FullName + ")";
    }

    public override bool Equals(object other) {
        Object o = other as Object;
        if (o == null && other != null) return false;
        return this == o;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static bool operator ==(Object x, Object y) {
        bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
        bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
        if (xNull || yNull) return xNull && yNull;
        return ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) {
        return !(x == y);
    }

    public static implicit operator bool(Object o) {
        return o != null;
    }
}
}
