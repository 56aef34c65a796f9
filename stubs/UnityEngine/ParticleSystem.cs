// Part of the stand-in for the Unity engine: a particle system; it keeps whether it plays and draws nothing.

namespace UnityEngine {

public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
}
}
