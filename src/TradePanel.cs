using UnityEngine;

public class TradePanel : MonoBehaviour {
    public static TradePanel Instance;

    public static TradePanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("TradePanel") as GameObject).GetComponent<TradePanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
