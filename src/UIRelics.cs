using UnityEngine;

public class UIRelics : MonoBehaviour {
    public static UIRelics Instance;

    public static UIRelics Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIRelics") as GameObject).GetComponent<UIRelics>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
