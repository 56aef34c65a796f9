// Part of the stand-in for the Unity engine: a blank animation clip.

namespace UnityEngine {

public class AnimationClip : Object { }
}
