// Part of the stand-in for the Unity engine: a particle system; it draws nothing.

namespace UnityEngine {

public class ParticleSystem : Component {
    public void Play() { }
}
}
