using UnityEngine;

public class UIDaySignPanel : MonoBehaviour {
    public static UIDaySignPanel Instance;

    public static UIDaySignPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIDaySignPanel") as GameObject).GetComponent<UIDaySignPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
