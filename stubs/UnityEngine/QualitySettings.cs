// Part of the stand-in for the Unity engine: the quality level (nothing is drawn, so no level changes anything).

namespace UnityEngine {

public static class QualitySettings {
    public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
}
}
