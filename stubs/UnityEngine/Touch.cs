// Part of the stand-in for the Unity engine: a finger on the touch screen.

namespace UnityEngine {

public enum TouchPhase { Began, Ended }

public struct Touch {
    public TouchPhase phase { get; set; }
    public Vector2 position { get; set; }
}
}
