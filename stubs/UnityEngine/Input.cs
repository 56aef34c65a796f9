// Part of the stand-in for the Unity engine: input (no touch screen, keyboard or mouse is attached; the host can press the back key).

namespace UnityEngine {

public enum KeyCode { Escape = 27 }

public static class Input {
    public static bool multiTouchEnabled { get; set; }
    public static int touchCount { get { return 0; } }
    public static Vector3 acceleration { get { return Vector3.zero; } }

    public static Touch GetTouch(int index) {
        throw new System.ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
    }

    static KeyCode pressed;
    static int pressedFrame = -1;

    // A key the host presses (the device's back key): down during the next frame only.
    public static void PressKey(KeyCode key) {
        pressed = key;
        pressedFrame = Time.frameCount + 1;
    }

    internal static void Reset() {
        pressedFrame = -1;
    }

    public static bool GetKeyDown(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame; }
    public static bool GetMouseButtonDown(int button) { return false; }
}
}
