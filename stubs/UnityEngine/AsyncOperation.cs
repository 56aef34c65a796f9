// Part of the stand-in for the Unity engine: an operation that finishes in a later frame.

namespace UnityEngine {

public class AsyncOperation : YieldInstruction {
    public bool isDone { get; private set; }
    public float progress { get { return isDone ? 1f : 0f; } }

    internal void Complete() { isDone = true; }
}
}
