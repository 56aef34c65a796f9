using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The handbook: a row (CallHandBook) for every robot of the card table, owned or not, that has
/// soul stones (the detail panel shows them; enemies' rows have none); a row opens its
/// HandBookDetailPanel. Its super evolution button opens UIPanelSuperEvolution, whose close
/// button comes back here.
/// </summary>
public class UIHandBookPanel : MonoBehaviour {
    public GameObject grid;
    public CallHandBook son;
    public UIImageButton btnback;
    public UIImageButton btnsuperevolution;
    public List<CallHandBook> rows = new List<CallHandBook>();

    public static UIHandBookPanel Instance;

    void Start()
    {
        for (int i = 0; i < DataSet.card.Count; i++)
        {
            if (DataSet.card[i].ssId == 0)
            {
                continue;
            }
            CallHandBook row = NGUITools.AddChild(grid, son.gameObject).GetComponent<CallHandBook>();
            row.HandInfo(DataSet.card[i].id);
            row.name = "HandBook" + DataSet.card[i].id;
            rows.Add(row);
        }
        grid.GetComponent<UIGrid>().Reposition();
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        UIEventListener.Get(btnsuperevolution.gameObject).onClick = OnSuperEvolution;
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnSuperEvolution(GameObject go)
    {
        Close();
        UIPanelSuperEvolution.Open();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static UIHandBookPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIHandBookPanel") as GameObject).GetComponent<UIHandBookPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
