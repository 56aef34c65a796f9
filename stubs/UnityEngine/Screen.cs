// Part of the stand-in for the Unity engine: the screen (a fixed size; nothing is shown).

namespace UnityEngine {

public static class Screen {
    public static int width { get { return 960; } }
    public static int height { get { return 640; } }
    public static int sleepTimeout { get; set; }
}
}
