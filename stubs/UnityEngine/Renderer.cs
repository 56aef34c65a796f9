// Part of the stand-in for the Unity engine: a renderer; it keeps its material and draws nothing.

namespace UnityEngine {

public class Renderer : Component {
    [System.NonSerialized] Material m_Material;

    public Material sharedMaterial { get; set; }

    public Material material {
        get {
            if (m_Material == null) {
                m_Material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                sharedMaterial = m_Material;
            }
            return m_Material;
        }
        set { m_Material = sharedMaterial = value; }
    }
}
}
