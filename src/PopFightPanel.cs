using UnityEngine;

/// <summary>
/// Team popup of a level, opened from NewCallGate: the slots of PopSetGroupPanel, plus slot 5 for a
/// borrowed alliance mech (CallUnionrobot rows), as in PopVFightingSetGroup6.
/// </summary>
public class PopFightPanel : PopSetGroupPanel {
    public UILabel power;
    public CardInfo barracksrobotinfo;
    public int lvpower;

    public static new PopFightPanel Instance;

    protected override void Start()
    {
        UIEventListener.Get(robotset[5].gameObject).onClick = OnSet6;
        power.text = lvpower.ToString();
        base.Start();
    }

    public override void OnBack(GameObject go)
    {
        Close();
    }

    public void OnSet6(GameObject go)
    {
        if (barracksrobotinfo != null)
        {
            rtid[5] = barracksrobotinfo.id;
            SlotShow(5, DataSet.GetCard(barracksrobotinfo.baseId), barracksrobotinfo.level);
            barracksrobotinfo = null;
        }
        else
        {
            rtid[5] = 0;
            SlotShow(5, null, 0);
        }
    }

    public static PopFightPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopFightPanel") as GameObject).GetComponent<PopFightPanel>();
        Instance.rtid = GamePlayer.LocalPlayer.Group;
        return Instance;
    }

    public static new void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
