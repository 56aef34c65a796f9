// Part of the stand-in for the Unity engine: the scene's objects, holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class GameObject : Object {
    internal readonly List<Component> m_Components = new List<Component>();
    internal Transform m_Transform;
    internal bool m_Active = true;
    internal bool m_Asset;
    internal bool m_Placeholder;
    internal bool m_DontDestroy;

    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";

    public GameObject(string name) : this(name, false) { }

    internal GameObject(string name, bool asset) {
        this.name = name;
        m_Asset = asset;
        m_Transform = new Transform();
        m_Transform.m_GameObject = this;
        m_Components.Add(m_Transform);
        if (!asset) EngineLoop.sceneObjects.Add(this);
    }

    public Transform transform { get { return m_Transform; } }
    public GameObject gameObject { get { return this; } }

    public bool activeSelf { get { return m_Active; } }

    public bool activeInHierarchy {
        get {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (!t.m_GameObject.m_Active) return false;
            return true;
        }
    }

    internal bool inScene { get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_Asset; } }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Animation animation { get { return GetComponent<Animation>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }

    public void SetActive(bool value) {
        if (m_Active == value) return;
        m_Active = value;
        EngineLoop.RefreshTree(m_Transform);
    }

    public T AddComponent<T>() where T : Component {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type) {
        Component c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        Serialization.InitEmpty(c);
        if (m_Placeholder) Placeholders.FillReferences(c);
        if (c is MonoBehaviour mb) {
            EngineLoop.behaviours.Add(mb);
            EngineLoop.Refresh(mb);
        }
        return c;
    }

    public T GetComponent<T>() where T : Component {
        return (T)GetComponent(typeof(T));
    }

    public Component GetComponent(Type type) {
        foreach (Component c in m_Components)
            if (type.IsInstanceOfType(c)) return c;
        // On a placeholder object a missing non-abstract component type is added and returned,
        // where Unity's GetComponent gives null.
        if (m_Placeholder && !m_Destroyed && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            return AddComponent(type);
        return null;
    }

    public T[] GetComponents<T>() where T : Component {
        List<T> list = new List<T>();
        foreach (Component c in m_Components)
            if (c is T t) list.Add(t);
        return list.ToArray();
    }

    public T GetComponentInChildren<T>() where T : Component {
        return (T)GetComponentInChildren(typeof(T));
    }

    public Component GetComponentInChildren(Type type) {
        Component found = FindInChildren(m_Transform, type);
        if (found == null && m_Placeholder && activeInHierarchy) return GetComponent(type);
        return found;
    }

    static Component FindInChildren(Transform t, Type type) {
        if (!t.m_GameObject.activeInHierarchy) return null;
        foreach (Component c in t.m_GameObject.m_Components)
            if (type.IsInstanceOfType(c)) return c;
        foreach (Transform child in t.m_Children) {
            Component c = FindInChildren(child, type);
            if (c != null) return c;
        }
        return null;
    }

    public T[] GetComponentsInChildren<T>() where T : Component {
        return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive) {
        List<T> list = new List<T>();
        Collect(m_Transform, includeInactive, list);
        return list.ToArray();
    }

    static void Collect<T>(Transform t, bool includeInactive, List<T> list) {
        if (!includeInactive && !t.m_GameObject.activeInHierarchy) return;
        foreach (Component c in t.m_GameObject.m_Components)
            if (c is T x) list.Add(x);
        foreach (Transform child in t.m_Children) Collect(child, includeInactive, list);
    }

    public static GameObject Find(string name) {
        string[] parts = name.Split('/');
        bool rooted = name.StartsWith("/");
        string first = rooted ? parts[1] : parts[0];
        foreach (GameObject go in EngineLoop.sceneObjects.ToArray()) {
            if (go.m_Destroyed || go.name != first || !go.activeInHierarchy) continue;
            if (rooted && go.m_Transform.m_Parent != null) continue;
            Transform t = go.m_Transform;
            for (int i = rooted ? 2 : 1; i < parts.Length && t != null; i++) t = t.FindDirect(parts[i]);
            if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
        }
        return null;
    }

    /// <summary>
    /// Any tag string is accepted and just finds nothing when no object has it, while Unity throws
    /// for a tag that is not defined.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) {
        foreach (GameObject go in EngineLoop.sceneObjects)
            if (!go.m_Destroyed && go.tag == tag && go.activeInHierarchy) return go;
        return null;
    }

    public void SendMessage(string methodName) { SendMessage(methodName, null); }

    /// <summary>
    /// Nothing is logged when no behaviour has the method, unlike Unity, whose default SendMessage
    /// option requires a receiver and logs an error.
    /// </summary>
    public void SendMessage(string methodName, object value) {
        if (!activeInHierarchy) return;
        foreach (Component c in m_Components.ToArray())
            if (c is MonoBehaviour mb && !mb.m_Destroyed) EngineLoop.CallMessage(mb, methodName, value);
    }
}
}
