// Part of the stand-in for the Unity engine: a blank texture.

namespace UnityEngine {

public class Texture : Object { }
}
