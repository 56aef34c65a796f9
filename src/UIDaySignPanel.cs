using UnityEngine;

/// <summary>
/// The daily sign-in screen. The code has no sign-in message: it opens from the main screen,
/// whose badge follows the server's new_login flag, and goes back to it.
/// </summary>
public class UIDaySignPanel : MonoBehaviour {
    public UIImageButton backbtn;

    public static UIDaySignPanel Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static UIDaySignPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIDaySignPanel") as GameObject).GetComponent<UIDaySignPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
