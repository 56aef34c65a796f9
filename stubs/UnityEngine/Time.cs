// Part of the stand-in for the Unity engine: the clock, driven by the frame loop.

namespace UnityEngine {

public static class Time {
    public static float deltaTime { get; private set; }
    public static float time { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static int frameCount { get; private set; }
    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;

    internal static void Advance(float frame) {
        frameCount++;
        unscaledDeltaTime = frame;
        // Unlike Unity, this stub never caps a frame's time at maximumDeltaTime.
        deltaTime = frame * timeScale;
        time += deltaTime;
    }

    internal static void ResetTime() {
        deltaTime = time = unscaledDeltaTime = 0f;
        frameCount = 0;
        timeScale = 1f;
        fixedDeltaTime = 0.02f;
    }
}
}
