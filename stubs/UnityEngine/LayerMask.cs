// Part of the stand-in for the Unity engine: layer names; the project's own layers take the user slots from 8 on.
using System.Collections.Generic;

namespace UnityEngine {

public struct LayerMask {
    static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

    public static int NameToLayer(string layerName) {
        if (string.IsNullOrEmpty(layerName)) return -1;
        int i = names.IndexOf(layerName);
        if (i >= 0) return i;
        if (names.Count >= 32) return -1;
        names.Add(layerName);
        return names.Count - 1;
    }
}
}
