/*
 * Lets the player pick a team for the selected level, borrow a mech from the alliance, then enter
 * the level, sweep it or reset its attempts. Fight only sets the fighting flag and saves the
 * group. The shared save callback OnGroupSaved then either closes the popup or sends the enter
 * request with rtid. OnEnterLevelAck closes both panels, keeps the map bytes and starts the scene
 * load, and OnLoadSceneFinish parses those bytes. Sweep fires n identical requests, and each reply
 * is shown in arrival order through sweepindex.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Team popup of a level, opened from NewCallGate: the slots of PopSetGroupPanel, plus slot 5 for a
/// borrowed alliance mech (CallUnionrobot rows of the mechs other members lend), as in
/// PopVFightingSetGroup6. Fight saves the team, then enters the level UIFighting selected with it
/// (W 18), as MainTable enters the first level. A cleared level is swept once or ten times (W 20;
/// three times on an elite level, as UILaboratory counts the replies) and its attempts reset (P 53).
/// </summary>
public class PopFightPanel : PopSetGroupPanel {
    public UILabel power;
    public UIImageButton btnfight;
    public CardInfo barracksrobotinfo;
    public int lvpower;
    public GameObject son2;
    /// <summary>
    /// Holds the CallUnionrobot rows built from the mercenary reply. Their count, added to
    /// robotObj's, decides where the next row is placed.
    /// </summary>
    public ArrayList unionrobotObj = new ArrayList();
    /// <summary>
    /// Set by OnFight and read by OnGroupSaved, so a save made for battle enters the level while
    /// any other save just closes the panel. It is cleared when the save fails and when the enter
    /// reply arrives.
    /// </summary>
    bool fighting;
    /// <summary>
    /// The map bytes from a successful enter reply, held across the asynchronous scene load and
    /// released once parsed.
    /// </summary>
    byte[] mapData;
    public UIImageButton btnsweep;
    public UIImageButton btnsweep10;
    public UIImageButton btnreset;
    /// <summary>
    /// How many sweep requests the last Sweep sent. Above one, every reply goes to the multi-result
    /// view.
    /// </summary>
    int sweeps;
    /// <summary>
    /// Counts the replies of the current sweep batch from 0 and is handed to the results popup with
    /// each one.
    /// </summary>
    int sweepindex;

    public static new PopFightPanel Instance;

    protected override void Start()
    {
        // The sixth slot has no picker of its own. A click places barracksrobotinfo when some
        // other code has set it, and otherwise empties the slot.
        UIEventListener.Get(robotset[5].gameObject).onClick = OnSet6;
        UIEventListener.Get(btnfight.gameObject).onClick = OnFight;
        UIEventListener.Get(btnsweep.gameObject).onClick = OnSweep;
        UIEventListener.Get(btnsweep10.gameObject).onClick = OnSweep10;
        UIEventListener.Get(btnreset.gameObject).onClick = OnReset;
        // The label shows lvpower as it stands when Start runs.
        power.text = lvpower.ToString();
        base.Start();
        // Mercenaries are requested only when the player has an alliance object. The reply arrives
        // in OnGetAvliableMCListAck.
        if (GameUnion.Instance != null)
        {
            Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetAvliableMCList, null);
        }
    }

    public void OnGetAvliableMCListAck(Msg msg)
    {
        // Every lendable mech of every member becomes one row, and null entries are skipped.
        foreach (GameUnion.MemberInfo mi in msg.BodyToObject<GameUnion.Msg_s2c_GetMemberListAck>().members)
        {
            foreach (GameUnion.MercenaryInfo mc in mi.mercenary)
            {
                if (mc == null)
                    continue;
                CallUnionrobot cui = NGUITools.AddChild(father, son2).GetComponent<CallUnionrobot>();
                // Rows stack downward 120 apart from y 210, below the inherited rows. For example,
                // with 4 robot rows and 1 union row the next sits at 210 - 120 * 5 = -390.
                cui.transform.localPosition = new Vector3(0, 210 - 120 * (robotObj.Count + unionrobotObj.Count), 0);
                cui.guyonggold = mc.price;
                cui.UnionRobotInfo(mc.card, mi.pi.name);
                unionrobotObj.Add(cui);
            }
        }
    }

    protected override void OnDestroy()
    {
        // Clearing the singleton lets the next Open build a fresh panel.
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
        // A result of 1 is success. Anything else shows the empty-group error and drops the
        // fighting flag, so a later plain save does not enter the level.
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
            // The level is read from UIFighting's current selection, so UIFighting must still
            // exist here. It is closed only after a successful enter reply.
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
        // An empty result means the level was entered; anything else is an error key.
        if (string.IsNullOrEmpty(a.result))
        {
            Close();
            UIFighting.Close();
            // The bytes are stored before the load starts because OnLoadSceneFinish reads them.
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
        // The map bytes hold a JSON string, which is converted to text and parsed. The field is
        // then cleared so the bytes are not kept.
        nr.fromJSONString(Util.bytesToString(mapData));
        mapData = null;
        // The battle map may be absent after the load, in which case skill caching is skipped.
        if (GameMap.Instance != null) GameMap.Instance.CacheAllBattleSkillResource();
    }

    void OnSweep(GameObject go) { Sweep(1); }

    /// <summary>
    /// On a level whose difficulty is 1 the batch is 3 sweeps, otherwise 10.
    /// </summary>
    void OnSweep10(GameObject go) { Sweep(DataSet.GetLevel(UIFighting.Instance.Selectgateid).difficulty == 1 ? 3 : 10); }

    void Sweep(int n)
    {
        sweeps = n;
        sweepindex = 0;
        GameWorld.Msg_c2s_SweepLevel m = new GameWorld.Msg_c2s_SweepLevel();
        m.levelId = UIFighting.Instance.Selectgateid;
        // The same message object is sent n times and each send gets its own reply. The single
        // waiting screen is hidden by the first reply.
        for (int i = 0; i < n; i++)
            Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_SweepLevel, m);
        Engine.ShowWaitingUI();
    }

    public void OnQuickBattleAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_SweepLevelAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SweepLevelAck>();
        if (!string.IsNullOrEmpty(ack.result))
            UIDialog.Open(DataSet.GetErrorString(ack.result));
        else if (sweeps > 1)
            PopQuickBattleGainPanel.Open().TenBattleShow(ack.items, ack.ext_items, ack.exp, ack.gold, sweepindex++);
        else
            PopQuickBattleGainPanel.Open().QuickBattleResultInfo(ack.items, ack.ext_items, ack.exp, ack.gold);
    }

    void OnReset(GameObject go)
    {
        GamePlayer.Msg_c2s_BuyLevelTicket m = new GamePlayer.Msg_c2s_BuyLevelTicket();
        m.level_id = UIFighting.Instance.Selectgateid;
        // The reset request names the selected level, and its reply comes to OnBuyLevelTicketAck.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_BuyLevelTicket, m);
        Engine.ShowWaitingUI();
    }

    public void OnBuyLevelTicketAck(GamePlayer.Msg_s2c_BuyLevelTicketAck msg)
    {
        Engine.HideWaitingUI();
        // An empty error shows the success text; otherwise the error key is shown.
        UIDialog.Open(string.IsNullOrEmpty(msg.error) ? DataSet.text("ui_bss") : DataSet.GetErrorString(msg.error));
    }

    public void OnSet6(GameObject go)
    {
        // The borrowed mech is used once: placing it clears barracksrobotinfo, so the next click
        // empties the slot.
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
        // A panel that is already open is returned as is, keeping its current rtid.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopFightPanel") as GameObject).GetComponent<PopFightPanel>();
        // The team starts from the player's saved group.
        Instance.rtid = GamePlayer.LocalPlayer.Group;
        return Instance;
    }

    /// <summary>
    /// This hides the inherited Close, and calls from this class such as those in OnGroupSaved and
    /// OnEnterLevelAck resolve to it.
    /// </summary>
    public static new void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
