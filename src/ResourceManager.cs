/*
 * Loads textures from Unity's Resources folders, with icons kept under an Icons subfolder. A
 * missing path yields null.
 */
using UnityEngine;

public static class ResourceManager
{
    public static Texture LoadIcon(string name)
    {
        return LoadTexture("Icons/" + name);
    }

    public static Texture LoadTexture(string path)
    {
        return Resources.Load<Texture>(path);
    }
}
