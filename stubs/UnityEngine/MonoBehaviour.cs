// Part of the stand-in for the Unity engine: the base of the game's scripts, with coroutines and Invoke.
using System.Collections;

namespace UnityEngine {

public class MonoBehaviour : Behaviour {
    internal bool m_Awoken;
    internal bool m_EnabledState;
    internal bool m_Started;

    public Coroutine StartCoroutine(IEnumerator routine) {
        return EngineLoop.StartCoroutine(this, routine);
    }

    public void StopCoroutine(Coroutine routine) {
        if (routine != null) routine.Stop();
    }

    public void Invoke(string methodName, float time) {
        EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.time + time });
    }
}
}
