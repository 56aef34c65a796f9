// Part of the stand-in for the Unity engine: an RGBA colour.
using System;

namespace UnityEngine {

/// <summary>
/// An RGBA colour in floats; the three-argument constructor sets alpha to 1, as in Unity.
/// </summary>
public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

    public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

    public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}
}
