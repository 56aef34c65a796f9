// Part of the stand-in for the Unity engine: the base of what a coroutine can yield.

namespace UnityEngine {

public class YieldInstruction { }
}
