using UnityEngine;

public class UIHandBookPanel : MonoBehaviour {
    public static UIHandBookPanel Instance;

    public static UIHandBookPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIHandBookPanel") as GameObject).GetComponent<UIHandBookPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
