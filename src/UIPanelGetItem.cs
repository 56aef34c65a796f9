using UnityEngine;

/// <summary>
/// List of what the prize wheel just gave. Instance opens the panel when none is open, so callers
/// only add to it.
/// </summary>
public class UIPanelGetItem : MonoBehaviour {
    public UIGrid grid;
    public GameObject son;
    public UIImageButton btnback;

    static UIPanelGetItem instance;

    public static UIPanelGetItem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelGetItem") as GameObject).GetComponent<UIPanelGetItem>();
            }
            return instance;
        }
    }

    void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// An item shows its icon and "X" count; a card (isitem false) its icon and num as its star.
    /// </summary>
    public void AddItem(int id, int num, bool isitem)
    {
        GameObject row = NGUITools.AddChild(grid.gameObject, son);
        row.transform.Find("Icon").GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(isitem ? DataSet.GetItem(id).icon : DataSet.GetCard(id).icon1);
        row.transform.Find("Name").GetComponent<UILabel>().text = isitem ? DataSet.GetItem(id).name : DataSet.GetCard(id).name;
        row.transform.Find("Num").GetComponent<UILabel>().text = string.Format(isitem ? "X{0}" : "{0}", num);
        grid.repositionNow = true;
    }

    public static void Close()
    {
        if (instance == null) return;
        Destroy(instance.gameObject);
        instance = null;
    }
}
