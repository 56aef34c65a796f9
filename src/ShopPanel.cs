using UnityEngine;

public class ShopPanel : MonoBehaviour {
    /// <summary>
    /// Which shop the panel shows first; set before Open.
    /// </summary>
    public static int shop012;

    public static ShopPanel Instance;

    public static ShopPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("ShopPanel") as GameObject).GetComponent<ShopPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
