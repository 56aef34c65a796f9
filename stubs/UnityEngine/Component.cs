// Part of the stand-in for the Unity engine: a part attached to a GameObject.
using System;

namespace UnityEngine {

/// <summary>
/// Forwards its name, transform, component lookups and SendMessage to the GameObject held in
/// m_GameObject.
/// </summary>
public class Component : Object {
    internal GameObject m_GameObject;

    public GameObject gameObject { get { return m_GameObject; } }
    public Transform transform { get { return m_GameObject.m_Transform; } }

    internal override string GetName() { return m_GameObject.name; }
    internal override void SetName(string value) { m_GameObject.name = value; }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Animation animation { get { return GetComponent<Animation>(); } }

    public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
    public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
    public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }

    public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
}
}
