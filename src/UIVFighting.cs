using UnityEngine;

public class UIVFighting : MonoBehaviour {
    /// <summary>
    /// The defense difficulty, from 1; set before Open.
    /// </summary>
    public static int batl;
    public TeamGroup6 teamgroup6;

    public static UIVFighting Instance;

    public static UIVFighting Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIVFighting") as GameObject).GetComponent<UIVFighting>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
