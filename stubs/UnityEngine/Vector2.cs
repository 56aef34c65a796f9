// Part of the stand-in for the Unity engine: a 2D vector.
using System;

namespace UnityEngine {

public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public float sqrMagnitude { get { return x * x + y * y; } }
    public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
}
}
