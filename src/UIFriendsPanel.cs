using UnityEngine;

public class UIFriendsPanel : MonoBehaviour {
    public static UIFriendsPanel Instance;

    public static UIFriendsPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIFriendsPanel") as GameObject).GetComponent<UIFriendsPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
