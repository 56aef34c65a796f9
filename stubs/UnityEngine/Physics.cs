// Part of the stand-in for the Unity engine: rays and ray casts (no colliders exist, so nothing is hit).

namespace UnityEngine {

public struct Ray {
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction) {
        this.origin = origin;
        this.direction = direction.normalized;
    }

    public Vector3 GetPoint(float distance) { return origin + direction * distance; }
}

public struct RaycastHit {
    public Vector3 point { get; set; }
}

public static class Physics {
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
        hitInfo = default(RaycastHit);
        return false;
    }
}
}
