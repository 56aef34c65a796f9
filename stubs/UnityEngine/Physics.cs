// Part of the stand-in for the Unity engine: ray casts; the only colliders are the active terrains, each a flat plane at its height.

namespace UnityEngine {

public static class Physics {
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
        hitInfo = default(RaycastHit);
        float nearest = maxDistance;
        bool hit = false;
        foreach (Terrain terrain in Object.FindObjectsOfType<Terrain>(false)) {
            if (!terrain.enabled || ray.direction.y == 0f) continue;
            float distance = (terrain.transform.position.y - ray.origin.y) / ray.direction.y;
            if (distance < 0f || distance > nearest) continue;
            hitInfo.point = ray.origin + ray.direction * distance;
            nearest = distance;
            hit = true;
        }
        return hit;
    }
}
}
