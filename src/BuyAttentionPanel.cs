using UnityEngine;

public class BuyAttentionPanel : MonoBehaviour {
    /// <summary>
    /// What the popup buys: 0 gold, 1 power. Set before Open.
    /// </summary>
    public static int type;

    public static BuyAttentionPanel Instance;

    public static BuyAttentionPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("BuyAttentionPanel") as GameObject).GetComponent<BuyAttentionPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
