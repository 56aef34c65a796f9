using UnityEngine;

public class SystemSetPanel : MonoBehaviour
{
    public UIImageButton backbtn;
    public static SystemSetPanel Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static SystemSetPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("SystemSetPanel") as GameObject).GetComponent<SystemSetPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
