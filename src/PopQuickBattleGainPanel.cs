using UnityEngine;

/// <summary>
/// Sweep result popup. One sweep shows in sweeplist; a batch of sweeps (TenBattleShow) gets one
/// CallSweepList row each.
/// </summary>
public class PopQuickBattleGainPanel : MonoBehaviour {
    public CallSweepList sweeplist;
    public GameObject father;
    public GameObject son;
    public UIImageButton btnback;

    public static PopQuickBattleGainPanel Instance;

    void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    public void QuickBattleResultInfo(int[] items, int[] ext_items)
    {
        sweeplist.QuickBattleResultInfo(items, ext_items, 0, 0);
    }

    public void QuickBattleResultInfo(int[] items, int[] ext_items, int exp, int gold)
    {
        sweeplist.QuickBattleResultInfo(items, ext_items, exp, gold);
    }

    /// <summary>
    /// Result of sweep number index (from 0) of a batch, in its own row below the earlier ones.
    /// </summary>
    public void TenBattleShow(int[] items, int[] ext_items, int exp, int gold, int index)
    {
        CallSweepList row = NGUITools.AddChild(father, son).GetComponent<CallSweepList>();
        row.transform.localPosition = new Vector3(0, -200 * index, 0);
        row.QuickBattleResultInfo(items, ext_items, exp, gold);
    }

    public static PopQuickBattleGainPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopQuickBattleGainPanel") as GameObject).GetComponent<PopQuickBattleGainPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
