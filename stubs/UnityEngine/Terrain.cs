// Part of the stand-in for the Unity engine: a flat terrain.

namespace UnityEngine {

public class Terrain : Behaviour {
    public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
}
}
