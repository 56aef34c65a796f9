using UnityEngine;

public class UIWorldBoss : MonoBehaviour {
    public DetailBubble detailbub;

    public static UIWorldBoss Instance;

    public static UIWorldBoss Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIWorldBoss") as GameObject).GetComponent<UIWorldBoss>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
