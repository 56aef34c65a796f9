// Part of the stand-in for the Unity engine: position, rotation, scale and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum Space { Self }

public class Transform : Component, IEnumerable {
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new List<Transform>();
    private Vector3 m_LocalPosition = Vector3.zero;
    private Quaternion m_LocalRotation = Quaternion.identity;
    private Vector3 m_LocalScale = Vector3.one;

    public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
    public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
    public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

    public Vector3 position {
        get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
        set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation {
        get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
        set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
    }

    public Vector3 lossyScale {
        get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
    }

    public Transform parent {
        get { return m_Parent; }
        set { SetParent(value, true); }
    }

    public Transform root {
        get {
            Transform t = this;
            while (t.m_Parent != null) t = t.m_Parent;
            return t;
        }
    }

    public void SetParent(Transform p, bool worldPositionStays) {
        if (p == m_Parent) return;
        Vector3 pos = position;
        Quaternion rot = rotation;
        Vector3 scale = lossyScale;
        if (m_Parent != null) m_Parent.m_Children.Remove(this);
        m_Parent = p;
        if (p != null) p.m_Children.Add(this);
        if (worldPositionStays) {
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        EngineLoop.RefreshTree(this);
    }

    static float Div(float a, float b) { return b == 0f ? a : a / b; }

    public int childCount { get { return m_Children.Count; } }

    /// <summary>
    /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws its
    /// own out-of-bounds exception.
    /// </summary>
    public Transform GetChild(int index) { return m_Children[index]; }

    public Transform Find(string name) {
        Transform t = this;
        foreach (string part in name.Split('/')) {
            Transform next = t.FindDirect(part);
            if (next == null) {
                // On a placeholder object a missing path segment creates that child instead of
                // giving null as Unity does.
                if (!t.m_GameObject.m_Placeholder) return null;
                next = Placeholders.Child(t.m_GameObject, part).m_Transform;
            }
            t = next;
        }
        return t;
    }

    public Transform FindChild(string name) { return Find(name); }

    internal Transform FindDirect(string name) {
        foreach (Transform c in m_Children)
            if (!c.m_GameObject.m_Destroyed && c.name == name) return c;
        return null;
    }

    public Vector3 TransformPoint(Vector3 p) {
        Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
        return m_Parent == null ? local : m_Parent.TransformPoint(local);
    }

    public Vector3 InverseTransformPoint(Vector3 p) {
        Vector3 local = (m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition;
        local = Quaternion.Inverse(m_LocalRotation) * local;
        return new Vector3(Div(local.x, m_LocalScale.x), Div(local.y, m_LocalScale.y), Div(local.z, m_LocalScale.z));
    }

    public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

    public void Rotate(Vector3 axis, float angle, Space relativeTo) {
        m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
    }

    public IEnumerator GetEnumerator() {
        return m_Children.ToArray().GetEnumerator();
    }
}
}
