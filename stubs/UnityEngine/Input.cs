// Part of the stand-in for the Unity engine: input (no touch screen, keyboard or mouse is attached).

namespace UnityEngine {

public enum KeyCode { Escape = 27 }

public static class Input {
    public static bool multiTouchEnabled { get; set; }
    public static int touchCount { get { return 0; } }
    public static Vector3 acceleration { get { return Vector3.zero; } }

    public static Touch GetTouch(int index) {
        throw new System.ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
    }

    public static bool GetKeyDown(KeyCode key) { return false; }
    public static bool GetMouseButtonDown(int button) { return false; }
}
}
