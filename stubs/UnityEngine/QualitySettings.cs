// Part of the stand-in for the Unity engine: the quality level (nothing is drawn).

namespace UnityEngine {

public static class QualitySettings {
    public static int level { get; private set; }

    public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
}
}
