// Part of the stand-in for the Unity engine: the animation state machine; it keeps the state and parameters set.
using System.Collections.Generic;

namespace UnityEngine {

public class Animator : Behaviour {
    readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

    public int stateHash { get; private set; }

    public static int StringToHash(string name) {
        unchecked {
            int h = (int)2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return h;
        }
    }

    public void Play(int stateNameHash) { stateHash = stateNameHash; }

    public void SetBool(string name, bool value) { parameters[name] = value; }
    public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
    public void SetFloat(string name, float value) { parameters[name] = value; }
    public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
}
}
