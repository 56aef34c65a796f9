using UnityEngine;

public class UIJJC : MonoBehaviour {
    public static UIJJC Instance;

    public static UIJJC Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIJJC") as GameObject).GetComponent<UIJJC>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
