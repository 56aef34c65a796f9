using UnityEngine;

public class UIVipShopPanel : MonoBehaviour {
    public static UIVipShopPanel Instance;

    public static UIVipShopPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIVipShopPanel") as GameObject).GetComponent<UIVipShopPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
