/*
 * Runs a team-picking popup. Open creates it under the UI root, points rtid at the player's group
 * and sets the type filter. Start then lists the matching mechs as rows and wires the five slot
 * buttons. A slot click moves the picked card into that slot or empties it, and RefreshGroup
 * redraws row badges and slot frames from rtid. Back sends the team and waits for one of two acks,
 * which close the popup only on result 1. Enter sends a battle request whose ack closes the
 * screens and loads the battle scene, passing the map bytes to the load callback through mapData.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Team popup of the activity, mirror and arena battles: five slots of the player's own mechs
/// (CallRobot rows), as in PopVFightingSetGroup6. rtid is GamePlayer.Group itself. A non-zero
/// typelimit lists only the mechs of that type. Back saves the team (P 3 GroupCard; from the arena
/// screen W 49 ChangeBattleGroup) and closes on the server's answer. Enter fights with the team, on
/// the battle map the server answers: the activity difficulty picked in UICarbon (P 44), or the
/// super mirror level of the card picked in UISuperMirrorPanel (M 4); after the mirror's sweep
/// button it sweeps (P 75).
/// </summary>
public class PopSetGroupPanel : MonoBehaviour {
    public GameObject father;
    public GameObject son;
    public ArrayList robotObj = new ArrayList();

    public UIImageButton btnback;
    public UIImageButton btnenter;
    public UIImageButton[] robotset;
    public UISprite[] kuang;
    public UITexture[] image;
    public BitmapFont[] showlevel;

    /// <summary>
    /// Six entries, but this class reads and writes only indexes 0-4; Open replaces the array with
    /// the player's group, so slot edits change that group in place.
    /// </summary>
    public long[] rtid = new long[6];
    public GameCard card;
    /// <summary>
    /// Read only once, in Start, when the rows are built; 0 lists every mech.
    /// </summary>
    public int typelimit;
    /// <summary>
    /// Holds the battle map between LoadBattle and the scene-load callback, which takes no
    /// arguments.
    /// </summary>
    byte[] mapData;

    public static PopSetGroupPanel Instance;

    protected virtual void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        UIEventListener.Get(btnenter.gameObject).onClick = OnEnter;
        // Order matters: robotset[0] to robotset[4] get OnSet1 to OnSet5, so robotset needs at
        // least five entries.
        UIEventListener.VoidDelegate[] sets = { OnSet1, OnSet2, OnSet3, OnSet4, OnSet5 };
        for (int i = 0; i < sets.Length; i++)
        {
            UIEventListener.Get(robotset[i].gameObject).onClick = sets[i];
        }
        foreach (GameCard mecha in GamePlayer.LocalPlayer.Package.cards)
        {
            // Open sets typelimit in the same frame as AddChild, before Start runs, so the filter
            // is already in place here.
            if (typelimit != 0 && mecha.type() != typelimit)
                continue;
            CallRobot cr = NGUITools.AddChild(father, son).GetComponent<CallRobot>();
            cr.gameObject.name = "Robot" + robotObj.Count;
            // Rows stack downward 120 units apart from y 210: the third row (Count 2) sits at 210
            // - 240 = -30.
            cr.transform.localPosition = new Vector3(0, 210 - 120 * robotObj.Count, 0);
            cr.RobotInfo(mecha);
            robotObj.Add(cr);
        }
        RefreshGroup();
    }

    protected virtual void OnDestroy()
    {
        // Clears the static handle also when the object is destroyed without Close.
        Instance = null;
    }

    public virtual void OnBack(GameObject go)
    {
        SaveGroup();
    }

    protected void SaveGroup()
    {
        // An open arena screen picks the world message, whose answer comes to SetGroupAck; the
        // player message is answered through OnGroupSetAck.
        if (UIJJC.Instance != null)
        {
            GameWorld.Msg_c2s_ChangeBattleGroup m = new GameWorld.Msg_c2s_ChangeBattleGroup();
            m.group = rtid;
            Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ChangeBattleGroup, m);
        }
        else
        {
            GamePlayer.Msg_c2s_GroupCard m = new GamePlayer.Msg_c2s_GroupCard();
            m.group = rtid;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GroupCard, m);
        }
        // The waiting UI stays until OnGroupSaved hides it.
        Engine.ShowWaitingUI();
    }

    public void OnGroupSetAck(Msg msg)
    {
        OnGroupSaved(msg.BodyToObject<GamePlayer.Msg_s2c_GroupCardAck>().result);
    }

    public void SetGroupAck(Msg msg)
    {
        OnGroupSaved(msg.BodyToObject<GameWorld.Msg_s2c_ChangeBattleGroupAck>().result);
    }

    /// <summary>
    /// The server refuses a team without a mech of the player's (result 0).
    /// </summary>
    protected virtual void OnGroupSaved(int result)
    {
        Engine.HideWaitingUI();
        // Only 1 closes; any other value keeps the popup open behind the error dialog.
        if (result == 1)
            Close();
        else
            UIDialog.Open(DataSet.GetErrorString("error_group_empty"), null, null);
    }

    void OnEnter(GameObject go)
    {
        // Checked in this order, so an open UICarbon wins over the mirror panel; with neither open
        // the click sends nothing and shows no waiting UI.
        if (UICarbon.Instance != null)
        {
            GamePlayer.Msg_c2s_EnterActivityLevel m = new GamePlayer.Msg_c2s_EnterActivityLevel();
            m.activity_level_id = UICarbon.Instance.popdifpanel.actid;
            m.group = rtid;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_EnterActivityLevel, m);
            Engine.ShowWaitingUI();
        }
        else if (UISuperMirrorPanel.Instance != null && UISuperMirrorPanel.Instance.CombatType)
        {
            GamePlayer.Msg_c2s_PassMirrorLevel m = new GamePlayer.Msg_c2s_PassMirrorLevel();
            // The sweep sends neither team nor card, only a win.
            m.win = true;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassMirrorLevel, m);
            Engine.ShowWaitingUI();
        }
        else if (UISuperMirrorPanel.Instance != null)
        {
            GameMirrorSystem.Msg_c2s_Battle m = new GameMirrorSystem.Msg_c2s_Battle();
            m.card = UISuperMirrorPanel.Instance.mirrorid;
            m.group = rtid;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.mirrorSystem.GetID(), (int)GameMirrorSystem.MsgType.eMT_c2s_Battle, m);
            Engine.ShowWaitingUI();
        }
    }

    public void SuperMirrorFightAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameMirrorSystem.Msg_s2c_BattleAck a = msg.BodyToObject<GameMirrorSystem.Msg_s2c_BattleAck>();
        // A non-empty result is an error key, and the popup then stays open.
        if (!string.IsNullOrEmpty(a.result))
        {
            UIDialog.Open(DataSet.GetErrorString(a.result), null, null);
            return;
        }
        Close();
        UISuperMirrorPanel.Close();
        // This ack carries the scene as a string, so it is turned into UTF-8 bytes to match the
        // byte array the activity ack passes.
        LoadBattle(DataSet.world.arena_static_map, System.Text.Encoding.UTF8.GetBytes(a.scene));
    }

    public void OnEnterActivityLevelAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_EnterActivityLevelAck a = msg.BodyToObject<GamePlayer.Msg_s2c_EnterActivityLevelAck>();
        if (!string.IsNullOrEmpty(a.error))
        {
            UIDialog.Open(DataSet.GetErrorString(a.error), null, null);
            return;
        }
        Close();
        UICarbon.Close();
        // The acks name no scene: these battles are fought on the arena's map scene.
        LoadBattle(DataSet.world.arena_static_map, a.scene);
    }

    protected void LoadBattle(string scene, byte[] map)
    {
        mapData = map;
        Engine.Instance.LoadLevelAsync(scene, OnLoadSceneFinish);
    }

    void OnLoadSceneFinish()
    {
        NetSerialize nr = new NetSerialize();
        // The bytes go back to text and are parsed as JSON, then the field is emptied.
        nr.fromJSONString(Util.bytesToString(mapData));
        mapData = null;
        if (GameMap.Instance != null) GameMap.Instance.CacheAllBattleSkillResource();
    }

    /// <summary>
    /// Team badge on the rows of slots 0-4 (the guard, trade and fallen badges stay), then the slots.
    /// </summary>
    public void RefreshGroup()
    {
        for (int i = 0; i < robotObj.Count; i++)
        {
            CallRobot cr = robotObj[i] as CallRobot;
            // Only the first five ids are searched, so index 5 never marks a row.
            if (System.Array.IndexOf(rtid, cr.card.GetID(), 0, 5) >= 0)
            {
                cr.groupsign.gameObject.SetActive(true);
                cr.groupsign.spriteName = "06战斗出击标头信息底图";
            }
            else if (cr.groupsign.spriteName != "20联盟_卡片守营中标志" &&
                     cr.groupsign.spriteName != "20联盟_卡片贸易中标志" &&
                     cr.groupsign.spriteName != "21V作战_已阵亡标志")
            {
                // A row outside the team loses the team badge, but a badge showing one of the
                // three other states is left as it is.
                cr.groupsign.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            // An id the object manager returns null for shows as an empty slot: hidden frame,
            // white, no icon, level 0.
            GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
            if (gc != null)
                SlotShow(i, gc.BaseData(), gc.level());
            else
                SlotShow(i, null, 0);
        }
    }

    protected void SlotShow(int p, config_card cc, int level)
    {
        kuang[p].gameObject.SetActive(cc != null);
        kuang[p].color = cc != null ? Util.quality_color(cc.quality) : Color.white;
        image[p].mainTexture = cc != null ? ResourceManager.LoadIcon(cc.icon1) : null;
        showlevel[p].number = level;
    }

    /// <summary>
    /// The picked card moves here from any other slot; with no pick a click empties the slot.
    /// </summary>
    void OnSet(int p)
    {
        if (card != null)
        {
            // Example: the picked card sits in slot 2 and slot 4 is clicked; this loop zeroes slot
            // 2, the next line fills slot 4, and the pick is cleared, so a further click on slot 4
            // empties it.
            for (int i = 0; i < 5; i++)
            {
                if (rtid[i] == card.GetID())
                    rtid[i] = 0;
            }
            rtid[p] = card.GetID();
            card = null;
        }
        else if (rtid[p] != 0)
            rtid[p] = 0;
        else
            return;
        // Reached only when rtid changed; a click on an empty slot with no pick returns before
        // this.
        RefreshGroup();
    }

    public void OnSet1(GameObject go) { OnSet(0); }
    public void OnSet2(GameObject go) { OnSet(1); }
    public void OnSet3(GameObject go) { OnSet(2); }
    public void OnSet4(GameObject go) { OnSet(3); }
    public void OnSet5(GameObject go) { OnSet(4); }

    public static PopSetGroupPanel Open(int limit)
    {
        // A second Open returns the existing popup as it is, without applying the new limit.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopSetGroupPanel") as GameObject).GetComponent<PopSetGroupPanel>();
        // Set after AddChild but before Start runs, so the first RefreshGroup already sees the
        // player's group.
        Instance.rtid = GamePlayer.LocalPlayer.Group;
        Instance.typelimit = limit;
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
