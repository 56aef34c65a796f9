// Part of the stand-in for the Unity engine: random numbers.
using System;

namespace UnityEngine {

public static class Random {
    static System.Random rng = new System.Random();

    /// <summary>
    /// Never reaches 1, unlike Unity, whose range includes 1.
    /// </summary>
    public static float value { get { return (float)rng.NextDouble(); } }

    public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

    public static Vector2 insideUnitCircle {
        get {
            double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(rng.NextDouble());
            return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
        }
    }
}
}
