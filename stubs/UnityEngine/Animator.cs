// Part of the stand-in for the Unity engine: the animation state machine; nothing is animated, so it keeps no state.

namespace UnityEngine {

public class Animator : Behaviour {
    public static int StringToHash(string name) {
        unchecked {
            int h = (int)2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return h;
        }
    }

    public void Play(int stateNameHash) { }

    public void SetBool(string name, bool value) { }
    public void SetFloat(string name, float value) { }
}
}
