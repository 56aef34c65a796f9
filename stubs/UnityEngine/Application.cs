// Part of the stand-in for the Unity engine: the application, its folders and its levels (no scenes exist).
using System.Collections.Generic;

namespace UnityEngine {

public static class Application {
    static readonly List<string> levels = new List<string>();

    static string m_PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");

    public static string persistentDataPath {
        get {
            System.IO.Directory.CreateDirectory(m_PersistentDataPath);
            return m_PersistentDataPath;
        }
        // Unity's persistentDataPath has no setter.
        set { m_PersistentDataPath = value; }
    }
    public static bool runInBackground { get; set; }

    public static void LoadLevel(string name) {
        EngineLoop.endOfFrame.Add(() => Load(name));
    }

    public static AsyncOperation LoadLevelAsync(string levelName) {
        AsyncOperation op = new AsyncOperation();
        EngineLoop.endOfFrame.Add(() => {
            Load(levelName);
            op.Complete();
        });
        return op;
    }

    static void Load(string name) {
        foreach (GameObject go in EngineLoop.sceneObjects.ToArray())
            if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) EngineLoop.DestroyNow(go);
        // A level's index is its place in the order of first loads, after the start scene (0).
        if (!levels.Contains(name)) levels.Add(name);
        int level = levels.IndexOf(name) + 1;
        if (EngineLoop.LevelLoader != null) EngineLoop.LevelLoader(name);
        foreach (MonoBehaviour mb in EngineLoop.behaviours.ToArray())
            if (!mb.m_Destroyed && mb.m_EnabledState) EngineLoop.CallMessage(mb, "OnLevelWasLoaded", level);
    }

    internal static void ResetLevels() {
        levels.Clear();
    }

    public static void OpenURL(string url) {
        // Only logs the address, while Unity opens it in the browser or the handler for its
        // scheme.
        Debug.Log("OpenURL: " + url);
    }

    public static void Quit() {
        EngineLoop.Quit = true;
    }
}
}
