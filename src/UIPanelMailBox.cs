using UnityEngine;

public class UIPanelMailBox : MonoBehaviour {
    public static UIPanelMailBox Instance;

    public static UIPanelMailBox Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelMailBox") as GameObject).GetComponent<UIPanelMailBox>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
