// Part of the stand-in for the Unity engine: float and int arithmetic helpers.
using System;

namespace UnityEngine {

/// <summary>
/// Float and int helpers over System.Math; rounding goes to even on .5, so RoundToInt(2.5f) gives
/// 2, and Lerp clamps t to 0..1.
/// </summary>
public static class Mathf {
    public const float Deg2Rad = (float)Math.PI / 180f;
    public const float Rad2Deg = 180f / (float)Math.PI;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int v) { return Math.Abs(v); }
    public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
    public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
}
}
