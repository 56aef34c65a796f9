using System.Collections;
using UnityEngine;

/// <summary>
/// Team popup of a level, opened from NewCallGate: the slots of PopSetGroupPanel, plus slot 5 for a
/// borrowed alliance mech (CallUnionrobot rows of the mechs other members lend), as in
/// PopVFightingSetGroup6. Fight saves the team, then enters the level UIFighting selected with it
/// (W 18), as MainTable enters the first level.
/// </summary>
public class PopFightPanel : PopSetGroupPanel {
    public UILabel power;
    public UIImageButton btnfight;
    public CardInfo barracksrobotinfo;
    public int lvpower;
    public GameObject son2;
    public ArrayList unionrobotObj = new ArrayList();
    bool fighting;
    byte[] mapData;

    public static new PopFightPanel Instance;

    protected override void Start()
    {
        UIEventListener.Get(robotset[5].gameObject).onClick = OnSet6;
        UIEventListener.Get(btnfight.gameObject).onClick = OnFight;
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

    protected override void OnDestroy()
    {
        Instance = null;
    }

    void OnFight(GameObject go)
    {
        fighting = true;
        SaveGroup();
    }

    protected override void OnGroupSaved(int result)
    {
        Engine.HideWaitingUI();
        if (result != 1)
        {
            fighting = false;
            UIDialog.Open(DataSet.GetErrorString("error_group_empty"), null, null);
        }
        else if (!fighting)
        {
            Close();
        }
        else
        {
            GameWorld.Msg_c2s_EnterLevel m = new GameWorld.Msg_c2s_EnterLevel();
            m.levelId = UIFighting.Instance.Selectgateid;
            m.group = rtid;
            Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_EnterLevel, m);
            Engine.ShowWaitingUI();
        }
    }

    public void OnEnterLevelAck(Msg msg)
    {
        Engine.HideWaitingUI();
        fighting = false;
        GameWorld.Msg_s2c_EnterLevelAck a = msg.BodyToObject<GameWorld.Msg_s2c_EnterLevelAck>();
        if (string.IsNullOrEmpty(a.result))
        {
            Close();
            UIFighting.Close();
            mapData = a.map;
            Engine.Instance.LoadLevelAsync(a.static_map, OnLoadSceneFinish);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(a.result), null, null);
        }
    }

    void OnLoadSceneFinish()
    {
        NetSerialize nr = new NetSerialize();
        nr.fromJSONString(Util.bytesToString(mapData));
        mapData = null;
        if (GameMap.Instance != null) GameMap.Instance.CacheAllBattleSkillResource();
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
