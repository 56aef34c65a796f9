using System.Collections;
using UnityEngine;

/// <summary>
/// Team popup of a level, opened from NewCallGate: the slots of PopSetGroupPanel, plus slot 5 for a
/// borrowed alliance mech (CallUnionrobot rows of the mechs other members lend), as in
/// PopVFightingSetGroup6.
/// </summary>
public class PopFightPanel : PopSetGroupPanel {
    public UILabel power;
    public CardInfo barracksrobotinfo;
    public int lvpower;
    public GameObject son2;
    public ArrayList unionrobotObj = new ArrayList();

    public static new PopFightPanel Instance;

    protected override void Start()
    {
        UIEventListener.Get(robotset[5].gameObject).onClick = OnSet6;
        power.text = lvpower.ToString();
        base.Start();
        if (GameUnion.Instance != null)
        {
            Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetAvliableMCList, null);
        }
    }

    public void OnGetAvliableMCListAck(Msg msg)
    {
        foreach (GameUnion.MemberInfo mi in msg.BodyToObject<GameUnion.Msg_s2c_GetMemberListAck>().members)
        {
            foreach (GameUnion.MercenaryInfo mc in mi.mercenary)
            {
                if (mc == null)
                    continue;
                CallUnionrobot cui = NGUITools.AddChild(father, son2).GetComponent<CallUnionrobot>();
                cui.transform.localPosition = new Vector3(0, 210 - 120 * (robotObj.Count + unionrobotObj.Count), 0);
                cui.guyonggold = mc.price;
                cui.UnionRobotInfo(mc.card, mi.pi.name);
                unionrobotObj.Add(cui);
            }
        }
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
