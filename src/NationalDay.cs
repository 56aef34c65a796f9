using UnityEngine;

public class NationalDay : MonoBehaviour {
    public static NationalDay Instance;

    public static NationalDay Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("NationalDay") as GameObject).GetComponent<NationalDay>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
