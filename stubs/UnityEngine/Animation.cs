// Part of the stand-in for the Unity engine: legacy animation; it keeps which clip plays and moves nothing.

namespace UnityEngine {

public class Animation : Behaviour {
    public AnimationClip clip { get; set; }
    public string playing { get; private set; }

    public bool Play() {
        return Play(clip != null ? clip.name : name);
    }

    public bool Play(string animation) {
        playing = animation;
        return true;
    }

    public bool IsPlaying(string name) { return playing == name; }

    public void Stop() { playing = null; }
}
}
