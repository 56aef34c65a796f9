// Part of the stand-in for the Unity engine: a camera; it draws nothing, and maps points with an orthographic projection.

namespace UnityEngine {

public class Camera : Behaviour {
    public Color backgroundColor { get; set; }
    public int cullingMask { get; set; } = -1;
    /// <summary>
    /// Starts at 1 here, while a new Unity camera starts at 5.
    /// </summary>
    public float orthographicSize { get; set; } = 1f;

    public static Camera main {
        get {
            foreach (GameObject go in EngineLoop.sceneObjects)
                if (!go.m_Destroyed && go.tag == "MainCamera" && go.activeInHierarchy) {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
            return null;
        }
    }

    float unitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

    /// <summary>
    /// Always maps as an orthographic camera, while Unity uses perspective unless the camera is set
    /// to orthographic.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 local = transform.InverseTransformPoint(position);
        return new Vector3(local.x / unitsPerPixel + Screen.width * 0.5f, local.y / unitsPerPixel + Screen.height * 0.5f, local.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position) {
        Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * unitsPerPixel, (position.y - Screen.height * 0.5f) * unitsPerPixel, position.z);
        return transform.TransformPoint(local);
    }

    public Ray ScreenPointToRay(Vector3 position) {
        return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
    }
}
}
