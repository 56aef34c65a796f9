// Part of the stand-in for the Unity engine: input (no keyboard or mouse is attached; the touch screen takes the taps the host or a test posts, and the host can press the back key).

namespace UnityEngine {

public enum KeyCode { Escape = 27 }

public static class Input {
    static Vector2 tapPosition;
    static int tapFrame = -1;

    public static bool multiTouchEnabled { get; set; }
    public static Vector3 acceleration { get { return Vector3.zero; } }

    // A tap is one finger that touches the screen on the next frame and lifts on the frame after.
    public static void Tap(Vector2 position) {
        tapPosition = position;
        tapFrame = Time.frameCount + 1;
    }

    internal static void ResetTouches() {
        tapFrame = -1;
        pressedFrame = -1;
    }

    public static int touchCount {
        get { return Time.frameCount == tapFrame || Time.frameCount == tapFrame + 1 ? 1 : 0; }
    }

    public static Touch GetTouch(int index) {
        if (index != 0 || touchCount == 0) throw new System.ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
        Touch touch = new Touch();
        touch.phase = Time.frameCount == tapFrame ? TouchPhase.Began : TouchPhase.Ended;
        touch.position = tapPosition;
        return touch;
    }

    static KeyCode pressed;
    static int pressedFrame = -1;

    // A key the host presses (the device's back key): down during the next frame only.
    public static void PressKey(KeyCode key) {
        pressed = key;
        pressedFrame = Time.frameCount + 1;
    }

    public static bool GetKeyDown(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame; }
    public static bool GetMouseButtonDown(int button) { return false; }
}
}
