// Part of the stand-in for the Unity engine: a material; it keeps its colour and render queue and draws nothing.

namespace UnityEngine {

public class Material : Object {
    public Color color { get; set; } = Color.white;
    public int renderQueue { get; set; } = 2000;

    public Material() { }

    public Material(Material source) {
        name = source.name;
        color = source.color;
        renderQueue = source.renderQueue;
    }
}
}
