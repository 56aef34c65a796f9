// Part of the stand-in for the Unity engine: legacy animation; nothing is animated.

namespace UnityEngine {

public class Animation : Behaviour {
    public void Play() { }

    public void Play(string animation) { }

    public void Stop() { }
}
}
