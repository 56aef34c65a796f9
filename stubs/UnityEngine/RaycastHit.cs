// Part of the stand-in for the Unity engine: where a ray cast hit.

namespace UnityEngine {

public struct RaycastHit {
    public Vector3 point { get; set; }
}
}
