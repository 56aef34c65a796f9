// Part of the stand-in for the Unity engine: a wait in a coroutine, in game time.

namespace UnityEngine {

public class WaitForSeconds : YieldInstruction {
    internal float m_Seconds;

    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}
}
