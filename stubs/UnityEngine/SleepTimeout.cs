// Part of the stand-in for the Unity engine: the values of Screen.sleepTimeout.

namespace UnityEngine {

public sealed class SleepTimeout {
    public const int NeverSleep = -1;
}
}
