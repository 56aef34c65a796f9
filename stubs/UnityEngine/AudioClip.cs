// Part of the stand-in for the Unity engine: a blank sound clip.

namespace UnityEngine {

public class AudioClip : Object { }
}
