// Part of the stand-in for the Unity engine: ray casts (no colliders exist, so nothing is hit).

namespace UnityEngine {

public static class Physics {
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
        hitInfo = default(RaycastHit);
        return false;
    }
}
}
