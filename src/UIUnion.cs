/*
 * Drives the alliance screen through request and ack pairs. Each button builds a message, sends it
 * to GameWorld or to the alliance object and shows the waiting UI; the matching ack hides it,
 * directly or through ShowError, and on success redraws or asks again for the lists that changed.
 * Each kind of list row is kept twice, as a GameObject list for clearing and as a dictionary from
 * row to record, so a tap finds its record and the selected fields hold the last tap. members
 * feeds LocalMember, GetMercenaryList and SetMember. Update switches between the two halves
 * whenever GameUnion.Instance appears or goes away.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The alliance screen. Without an alliance (GameUnion.Instance null) it lists the alliances,
/// searches one by its number, applies to the one picked and creates one; in an alliance it shows
/// its info, members, applicants, barracks (mercenaries) and lands. A row click picks the row; the
/// buttons act on what is picked. The view follows GameUnion.Instance, which the server's pushes
/// create and drop.
/// </summary>
public class UIUnion : MonoBehaviour {
    public PartBarracksPanel partbarrackspanel;
    /// <summary>
    /// Starts empty so LocalMember and GetMercenaryList can loop before the member list arrives;
    /// replaced by each member list ack and emptied again by ShowNoUnion.
    /// </summary>
    public GameUnion.MemberInfo[] members = new GameUnion.MemberInfo[0];

    public UIImageButton btnback;
    public GameObject nounionpart;
    public GameObject unionpart;

    public UIGrid unionlist;
    public GameObject unionitem;
    public UIInput searchinput;
    public UIImageButton btnsearch;
    public UIImageButton btnjoin;
    public UIInput nameinput;
    public UIInput declarationinput;
    public UIImageButton btncreate;

    public UILabel unionname;
    public UILabel unionguid;
    public UILabel unionnotice;
    public UILabel uniongold;
    public UILabel uniondeclaration;
    public UILabel unionask;
    public UILabel mypost;
    public UIGrid memberlist;
    public GameObject memberitem;
    public UIImageButton btnposup;
    public UIImageButton btnposdown;
    public UIGrid asklist;
    public GameObject askitem;
    public UIImageButton btnaccept;
    public UIImageButton btnrefuse;
    public UIInput noticeinput;
    public UIImageButton btnnotice;
    public UIInput askdeclarationinput;
    public UIInput conditioninput;
    public UIInput minlevelinput;
    public UIImageButton btnaskinfo;
    public UIInput goldinput;
    public UIImageButton btndonate;
    public UIImageButton btnleave;
    public UIImageButton btndestroy;

    public GameObject father;
    public GameObject son;
    public GameObject son2;
    public UIMercenaryList mercenarylist;
    public UIImageButton btnsend;
    public UIImageButton btnrecv;

    public UIGrid landlist;
    public GameObject landitem;
    public UILabel landsinfo;
    public UILabel landinfo;
    public UIImageButton btnwar;
    public UIImageButton btnmap;
    public UIImageButton btnguard;
    public UIImageButton btnunguard;

    /// <summary>
    /// Rows built by AddRow and CallRobot-style children; each list is emptied and its rows
    /// destroyed by ClearRows before a rebuild.
    /// </summary>
    List<GameObject> rows = new List<GameObject>();
    List<GameObject> memberrows = new List<GameObject>();
    List<GameObject> askrows = new List<GameObject>();
    List<GameObject> robotrows = new List<GameObject>();
    List<GameObject> hirerows = new List<GameObject>();
    List<GameObject> landrows = new List<GameObject>();
    /// <summary>
    /// Row-to-record maps filled alongside the row lists, read by the row tap handlers.
    /// </summary>
    Dictionary<GameObject, GameWorld.UnionAskInfo> unions = new Dictionary<GameObject, GameWorld.UnionAskInfo>();
    Dictionary<GameObject, GameUnion.MemberInfo> memberof = new Dictionary<GameObject, GameUnion.MemberInfo>();
    Dictionary<GameObject, PlayerInfo> asks = new Dictionary<GameObject, PlayerInfo>();
    Dictionary<GameObject, GameWorld.LvInfo> lands = new Dictionary<GameObject, GameWorld.LvInfo>();
    /// <summary>
    /// Last tapped rows; null until a tap, and set back to null when their list is rebuilt, so a
    /// button cannot act on a row that no longer exists.
    /// </summary>
    GameWorld.UnionAskInfo selectedunion;
    GameUnion.MemberInfo selectedmember;
    PlayerInfo selectedask;
    GameWorld.LvInfo selectedland;
    /// <summary>
    /// Defenders of the land last opened, with null at free places; OnGuard and OnUnguard turn it
    /// into a place index.
    /// </summary>
    GameUnion.MercenaryInfo[] landcards = new GameUnion.MercenaryInfo[0];
    /// <summary>
    /// Set by the mercenary list's selection callback and cleared after a recall.
    /// </summary>
    GameUnion.MercenaryInfo selectedmc;

    /// <summary>
    /// The local player's entry in members, or null before the member list has come.
    /// </summary>
    public GameUnion.MemberInfo LocalMember
    {
        // Linear search by player id; with members empty, or before the local player appears in
        // it, the result is null.
        get
        {
            foreach (GameUnion.MemberInfo mi in members)
            {
                if (mi.pi.id == GamePlayer.LocalPlayer.GetID())
                    return mi;
            }
            return null;
        }
    }

    /// <summary>
    /// Every member's stationed mechs, each with its owner set.
    /// </summary>
    public List<GameUnion.MercenaryInfo> GetMercenaryList()
    {
        // Null slots are skipped, and each kept entry gets its owner written on the shared object:
        // members with mechs [a, null] and [b] give [a, b].
        List<GameUnion.MercenaryInfo> result = new List<GameUnion.MercenaryInfo>();
        foreach (GameUnion.MemberInfo mi in members)
        {
            foreach (GameUnion.MercenaryInfo mc in mi.mercenary)
            {
                if (mc == null)
                    continue;
                mc.owner = mi;
                result.Add(mc);
            }
        }
        return result;
    }

    void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        UIEventListener.Get(btnsearch.gameObject).onClick = OnSearch;
        UIEventListener.Get(btnjoin.gameObject).onClick = OnJoin;
        UIEventListener.Get(btncreate.gameObject).onClick = OnCreate;
        UIEventListener.Get(btnposup.gameObject).onClick = OnPosUp;
        UIEventListener.Get(btnposdown.gameObject).onClick = OnPosDown;
        UIEventListener.Get(btnaccept.gameObject).onClick = OnAccept;
        // Refuse shares OnAccept, which tells the two apart by the sender.
        UIEventListener.Get(btnrefuse.gameObject).onClick = OnAccept;
        UIEventListener.Get(btnnotice.gameObject).onClick = OnNotice;
        UIEventListener.Get(btnaskinfo.gameObject).onClick = OnAskInfo;
        UIEventListener.Get(btndonate.gameObject).onClick = OnDonate;
        UIEventListener.Get(btnleave.gameObject).onClick = OnLeave;
        UIEventListener.Get(btndestroy.gameObject).onClick = OnDestroyUnion;
        UIEventListener.Get(btnsend.gameObject).onClick = OnSend;
        UIEventListener.Get(btnrecv.gameObject).onClick = OnRecv;
        UIEventListener.Get(btnwar.gameObject).onClick = OnWar;
        UIEventListener.Get(btnmap.gameObject).onClick = OnMap;
        UIEventListener.Get(btnguard.gameObject).onClick = OnGuard;
        UIEventListener.Get(btnunguard.gameObject).onClick = OnUnguard;
        mercenarylist.onSelectMercenary = OnSelectMercenary;
        // Picks the half to show once at start; Update keeps it in step afterwards.
        if (GameUnion.Instance != null)
            ShowUnion();
        else
            ShowNoUnion();
    }

    /// <summary>
    /// The alliance shown follows the client's copy: joined, left or disbanded by a push, and its
    /// notice and gold as the last sync has them.
    /// </summary>
    void Update()
    {
        // unionpart.activeSelf is set by ShowUnion and ShowNoUnion, so this fires only on a change
        // and their requests are not sent every frame.
        if ((GameUnion.Instance != null) != unionpart.activeSelf)
        {
            if (GameUnion.Instance != null)
                ShowUnion();
            else
                ShowNoUnion();
        }
        // Redrawn every frame so notice, gold and ask info follow the latest sync.
        if (GameUnion.Instance != null)
            UnionInfo();
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void ShowNoUnion()
    {
        nounionpart.SetActive(true);
        unionpart.SetActive(false);
        // Emptied so LocalMember finds nothing once the player is out of an alliance.
        members = new GameUnion.MemberInfo[0];
        // Asks for the alliance list, answered by OnGetUnionInfoAck.
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetUnionInfo, null);
        Engine.ShowWaitingUI();
    }

    void ShowUnion()
    {
        nounionpart.SetActive(false);
        unionpart.SetActive(true);
        // Own mechs and alliance info are drawn at once from local data; the four requests below
        // fill the rest.
        UnionInfo();
        RobotList();
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetMemberList, null);
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetAskList, null);
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetAvliableMCList, null);
        SendGetLands();
        // One wait is shown for all four requests; each of their acks calls HideWaitingUI.
        Engine.ShowWaitingUI();
    }

    void UnionInfo()
    {
        // Reads GameUnion.Instance unchecked; both callers run it only while it exists.
        GameUnion u = GameUnion.Instance;
        unionname.text = u.name;
        unionguid.text = u.guid.ToString();
        unionnotice.text = u.notice;
        uniongold.text = u.gold.ToString();
        uniondeclaration.text = u.declaration;
        unionask.text = string.Format("{0} {1}", u.condition, u.minLevel);
    }

    /// <summary>
    /// A row cloned from the item under the grid, named for the host's taps, with its labels.
    /// </summary>
    GameObject AddRow(List<GameObject> list, UIGrid grid, GameObject item, string rowname, UIEventListener.VoidDelegate onclick, string name, string info)
    {
        // item must have children named "name" and "info", since their labels are fetched by those
        // names; the row name, e.g. "union42", keys it by the record.
        GameObject row = NGUITools.AddChild(grid.gameObject, item);
        row.name = rowname;
        row.transform.Find("name").GetComponent<UILabel>().text = name;
        row.transform.Find("info").GetComponent<UILabel>().text = info;
        UIEventListener.Get(row).onClick = onclick;
        list.Add(row);
        // Lets the grid lay its rows out again.
        grid.repositionNow = true;
        return row;
    }

    void ClearRows(List<GameObject> list)
    {
        // Unity destroys the objects at the end of the frame, but the list is emptied now, so the
        // rows are never touched again.
        foreach (GameObject row in list)
            Destroy(row);
        list.Clear();
    }

    bool ShowError(string error)
    {
        // Returns true on error, so callers return early on true and continue only on false.
        Engine.HideWaitingUI();
        if (string.IsNullOrEmpty(error))
            return false;
        UIDialog.Open(DataSet.GetErrorString(error), null, null);
        return true;
    }

    void UnionRows(GameWorld.UnionAskInfo[] list)
    {
        ClearRows(rows);
        unions.Clear();
        // Cleared with the rows, so OnJoin cannot send a union from an old list.
        selectedunion = null;
        foreach (GameWorld.UnionAskInfo ui in list)
        {
            // Info reads, e.g., "12 lv5 hello" plus the applied text when ui.ask is set.
            GameObject row = AddRow(rows, unionlist, unionitem, "union" + ui.guid, OnUnionRow, ui.name,
                string.Format("{0} lv{1} {2}{3}", ui.guid, ui.minLevel, ui.declaration, ui.ask ? " " + DataSet.text("ui_union_asked") : ""));
            unions[row] = ui;
        }
    }

    public void OnGetUnionInfoAck(Msg msg)
    {
        GameWorld.Msg_s2c_GetUnionInfoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetUnionInfoAck>();
        if (ShowError(ack.error))
            return;
        // A failed ack keeps the old rows.
        UnionRows(ack.unions);
    }

    void OnUnionRow(GameObject go)
    {
        selectedunion = unions[go];
    }

    void OnSearch(GameObject go)
    {
        GameWorld.Msg_c2s_SearchUnion m = new GameWorld.Msg_c2s_SearchUnion();
        // Non-numeric input such as "abc" sends nothing and shows no wait.
        if (!int.TryParse(searchinput.value, out m.unionId))
            return;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_SearchUnion, m);
        Engine.ShowWaitingUI();
    }

    public void OnSearchUnionAck(Msg msg)
    {
        GameWorld.Msg_s2c_SearchUnionAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SearchUnionAck>();
        if (ShowError(ack.error))
            return;
        // The single result replaces the whole list.
        UnionRows(new GameWorld.UnionAskInfo[] { ack.union });
    }

    void OnJoin(GameObject go)
    {
        if (selectedunion == null)
            return;
        GameWorld.Msg_c2s_JoinUnion m = new GameWorld.Msg_c2s_JoinUnion();
        // Sends the record's id, while the row shows its guid.
        m.unionId = selectedunion.id;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_JoinUnion, m);
        Engine.ShowWaitingUI();
    }

    public void OnJoinUnionAck(Msg msg)
    {
        if (ShowError(msg.BodyToObject<GameWorld.Msg_s2c_JoinUnionAck>().error))
            return;
        // When the join already took effect, a push has created GameUnion.Instance and Update
        // switches views; otherwise the player has only applied, which the dialog says.
        if (GameUnion.Instance == null)
            UIDialog.Open(DataSet.text("ui_union_asked"), null, null);
    }

    void OnCreate(GameObject go)
    {
        GameWorld.Msg_c2s_CreateUnion m = new GameWorld.Msg_c2s_CreateUnion();
        // Created with an empty icon; the new alliance arrives as a push that Update picks up, so
        // the ack only reports errors.
        m.icon = string.Empty;
        m.name = nameinput.value;
        m.declaration = declarationinput.value;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_CreateUnion, m);
        Engine.ShowWaitingUI();
    }

    public void OnCreateUnionAck(Msg msg)
    {
        ShowError(msg.BodyToObject<GameWorld.Msg_s2c_CreateUnionAck>().error);
    }

    void OnDestroyUnion(GameObject go)
    {
        GameWorld.Msg_c2s_DestroyUnion m = new GameWorld.Msg_c2s_DestroyUnion();
        // Leaving and disbanding show their result through Update once GameUnion.Instance is
        // dropped.
        m.unionid = GameUnion.Instance.GetID();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_DestroyUnion, m);
        Engine.ShowWaitingUI();
    }

    public void OnDestroyUnionAck(Msg msg)
    {
        ShowError(msg.BodyToObject<GameWorld.Msg_s2c_DestroyUnionAck>().error);
    }

    void OnLeave(GameObject go)
    {
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, null);
        Engine.ShowWaitingUI();
    }

    public void OnLeaveUnionAck(Msg msg)
    {
        ShowError(msg.BodyToObject<GameUnion.Msg_s2c_LeaveUnionAck>().error);
    }

    void SendMemberList()
    {
        // Used after every change that alters members, so rows, post and mercenaries are rebuilt
        // from a fresh list.
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetMemberList, null);
        Engine.ShowWaitingUI();
    }

    public void OnGetUnionMemberAck(Msg msg)
    {
        // No error field is read; the list in the ack is taken as it comes.
        Engine.HideWaitingUI();
        members = msg.BodyToObject<GameUnion.Msg_s2c_GetMemberListAck>().members;
        ClearRows(memberrows);
        memberof.Clear();
        selectedmember = null;
        foreach (GameUnion.MemberInfo mi in members)
        {
            // Info shows the post name from LevelType and the active value, e.g. "Member 120".
            memberof[AddRow(memberrows, memberlist, memberitem, "member" + mi.pi.id, OnMemberRow, mi.pi.name,
                string.Format("{0} {1}", (GameUnion.LevelType)mi.level, mi.active_value))] = mi;
        }
        // The own post label changes only when the local player is in the list.
        if (LocalMember != null)
            mypost.text = ((GameUnion.LevelType)LocalMember.level).ToString();
        // Refreshed after members is replaced.
        mercenarylist.UpdateMercenaryList();
    }

    void OnMemberRow(GameObject go)
    {
        selectedmember = memberof[go];
    }

    void OnPosUp(GameObject go)
    {
        if (selectedmember == null)
            return;
        GameUnion.Msg_c2s_LevelUp m = new GameUnion.Msg_c2s_LevelUp();
        // Targets the last tapped member; the ack reloads the list, which clears that selection.
        m.targetId = selectedmember.pi.id;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_LevelUp, m);
        Engine.ShowWaitingUI();
    }

    public void OnPosUpAck(Msg msg)
    {
        if (!ShowError(msg.BodyToObject<GameUnion.Msg_s2c_LevelUpAck>().error))
            SendMemberList();
    }

    void OnPosDown(GameObject go)
    {
        if (selectedmember == null)
            return;
        GameUnion.Msg_c2s_LevelDown m = new GameUnion.Msg_c2s_LevelDown();
        m.targetId = selectedmember.pi.id;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_LevelDown, m);
        Engine.ShowWaitingUI();
    }

    public void OnPosDownAck(Msg msg)
    {
        if (!ShowError(msg.BodyToObject<GameUnion.Msg_s2c_LevelDownAck>().error))
            SendMemberList();
    }

    public void OnGetApplicantAck(Msg msg)
    {
        Engine.HideWaitingUI();
        ClearRows(askrows);
        asks.Clear();
        selectedask = null;
        foreach (PlayerInfo pi in msg.BodyToObject<GameUnion.Msg_s2c_GetAskListAck>().asks)
        {
            // Applicant rows show the player id as their info.
            asks[AddRow(askrows, asklist, askitem, "ask" + pi.id, OnAskRow, pi.name, pi.id.ToString())] = pi;
        }
    }

    void OnAskRow(GameObject go)
    {
        selectedask = asks[go];
    }

    void OnAccept(GameObject go)
    {
        if (selectedask == null)
            return;
        GameUnion.Msg_c2s_AcceptPlayer m = new GameUnion.Msg_c2s_AcceptPlayer();
        m.playerId = selectedask.id;
        // True only from the accept button; the refuse button sends false.
        m.accept = go == btnaccept.gameObject;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_AcceptPlayer, m);
        Engine.ShowWaitingUI();
    }

    public void OnAcceptAck(Msg msg)
    {
        if (ShowError(msg.BodyToObject<GameUnion.Msg_s2c_AcceptPlayerAck>().error))
            return;
        // The ask list request shows no wait of its own; SendMemberList shows one for both.
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetAskList, null);
        SendMemberList();
    }

    void OnNotice(GameObject go)
    {
        GameUnion.Msg_c2s_SetNotice m = new GameUnion.Msg_c2s_SetNotice();
        // The new text is not drawn here; UnionInfo shows it from the synced alliance in Update.
        m.notice = noticeinput.value;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_SetNotice, m);
        Engine.ShowWaitingUI();
    }

    public void OnSetNoticeAck(Msg msg)
    {
        ShowError(msg.BodyToObject<GameUnion.Msg_s2c_SyncNotice>().error);
    }

    void OnAskInfo(GameObject go)
    {
        GameUnion.Msg_c2s_SetAskInfo m = new GameUnion.Msg_c2s_SetAskInfo();
        // Keeps the alliance's current icon.
        m.icon = GameUnion.Instance.icon;
        m.declaration = askdeclarationinput.value;
        // int.TryParse leaves 0 on bad or empty input, so such a field is sent as 0.
        int.TryParse(conditioninput.value, out m.condition);
        int.TryParse(minlevelinput.value, out m.minLevel);
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_SetAskInfo, m);
        Engine.ShowWaitingUI();
    }

    public void OnSetAskInfoAck(Msg msg)
    {
        ShowError(msg.BodyToObject<GameUnion.Msg_s2c_SetAskInfoAck>().error);
    }

    void OnDonate(GameObject go)
    {
        GameUnion.Msg_c2s_ChangeGold m = new GameUnion.Msg_c2s_ChangeGold();
        // Always sent as a deposit, with the amount from the input.
        m.save = true;
        // Input that is not a number sends nothing.
        if (!int.TryParse(goldinput.value, out m.gold))
            return;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_ChangeGold, m);
        Engine.ShowWaitingUI();
    }

    public void OnUnionChangeGold(Msg msg)
    {
        GameUnion.Msg_s2c_ChangeGoldAck ack = msg.BodyToObject<GameUnion.Msg_s2c_ChangeGoldAck>();
        if (ShowError(ack.error))
            return;
        // Drawn from the ack at once, then the member list is reloaded.
        uniongold.text = ack.now_gold.ToString();
        SendMemberList();
    }

    /// <summary>
    /// The player's own mechs; a tap picks one for the barracks (CallRobot sets partbarrackspanel.card).
    /// </summary>
    void RobotList()
    {
        // Built once per ShowUnion from the player's cards, not from the server.
        ClearRows(robotrows);
        foreach (GameCard card in GamePlayer.LocalPlayer.Package.cards)
        {
            CallRobot cr = NGUITools.AddChild(father, son).GetComponent<CallRobot>();
            cr.gameObject.name = "robot" + card.GetID();
            // Rows are placed 120 apart from y 210 down, using the count before this row is added:
            // 210, 90, -30, and so on.
            cr.transform.localPosition = new Vector3(0, 210 - 120 * robotrows.Count, 0);
            cr.RobotInfo(card);
            robotrows.Add(cr.gameObject);
        }
    }

    void OnSend(GameObject go)
    {
        // Nothing is sent until a mech has been picked in the barracks panel.
        if (partbarrackspanel.card == null)
            return;
        GameUnion.Msg_c2s_SendMercenary m = new GameUnion.Msg_c2s_SendMercenary();
        m.cardId = partbarrackspanel.card.GetID();
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_SendMercenary, m);
        Engine.ShowWaitingUI();
    }

    public void OnSendRobotAck(Msg msg)
    {
        GameUnion.Msg_s2c_SendMercenaryAck ack = msg.BodyToObject<GameUnion.Msg_s2c_SendMercenaryAck>();
        // The ack carries the sender's new member entry, which replaces the old one.
        if (!ShowError(ack.error))
            SetMember(ack.mi);
    }

    void OnSelectMercenary(UIMercenary mc)
    {
        selectedmc = mc.mc;
    }

    void OnRecv(GameObject go)
    {
        if (selectedmc == null)
            return;
        GameUnion.Msg_c2s_RecvMercenary m = new GameUnion.Msg_c2s_RecvMercenary();
        m.cardId = selectedmc.card.id;
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_RecvMercenary, m);
        Engine.ShowWaitingUI();
    }

    public void OnRecvRobotAck(Msg msg)
    {
        GameUnion.Msg_s2c_RecvMercenaryAck ack = msg.BodyToObject<GameUnion.Msg_s2c_RecvMercenaryAck>();
        if (ShowError(ack.error))
            return;
        // Cleared because the recalled mech is no longer stationed.
        selectedmc = null;
        SetMember(ack.mi);
    }

    /// <summary>
    /// A member's new entry replaces the old one, and the barracks list is rebuilt.
    /// </summary>
    void SetMember(GameUnion.MemberInfo mi)
    {
        // Matched by player id; when no entry matches, members stays the same but the list is
        // still redrawn.
        for (int i = 0; i < members.Length; i++)
        {
            if (members[i].pi.id == mi.pi.id)
                members[i] = mi;
        }
        mercenarylist.UpdateMercenaryList();
    }

    /// <summary>
    /// Other members' mechs that can be hired for a level, as the level popup lists them.
    /// </summary>
    public void OnGetAvliableMCListAck(Msg msg)
    {
        // The body is read as a member list, and its mechs become hire rows; no error field is
        // read.
        Engine.HideWaitingUI();
        ClearRows(hirerows);
        foreach (GameUnion.MemberInfo mi in msg.BodyToObject<GameUnion.Msg_s2c_GetMemberListAck>().members)
        {
            foreach (GameUnion.MercenaryInfo mc in mi.mercenary)
            {
                // Empty slots in a member's stations are skipped.
                if (mc == null)
                    continue;
                CallUnionrobot cui = NGUITools.AddChild(father, son2).GetComponent<CallUnionrobot>();
                cui.gameObject.name = "hire" + mc.card.id;
                // Each hire row gets the mech's price and its owner's name.
                cui.guyonggold = mc.price;
                cui.UnionRobotInfo(mc.card, mi.pi.name);
                hirerows.Add(cui.gameObject);
            }
        }
    }

    /// <summary>
    /// Asks for the levels DataSet lists as alliance lands; shows no wait of its own, so callers
    /// do.
    /// </summary>
    void SendGetLands()
    {
        GameWorld.Msg_c2s_GetLevelInfo m = new GameWorld.Msg_c2s_GetLevelInfo();
        m.level_ids = DataSet.UnionLandIDList().ToArray();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetLevelInfo, m);
    }

    public void OnGetLandsInfoAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_GetLevelInfoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetLevelInfoAck>();
        // Own alliance totals: territories, war declarations, longest hold.
        landsinfo.text = string.Format("{0} {1} {2}", ack.my_territory_count, ack.my_declare_war_count, ack.my_max_occupy_time);
        ClearRows(landrows);
        lands.Clear();
        foreach (GameWorld.LvInfo lv in ack.owner)
        {
            GameObject row = AddRow(landrows, landlist, landitem, "land" + lv.level_id, OnLandRow, DataSet.GetLevel(lv.level_id).name,
                string.Format("{0} {1} {2}", lv.owner_union_name, lv.declared_war_union_name, lv.declare_war_gold));
            lands[row] = lv;
            // A selected land is swapped for its fresh record with the same level_id, so OnWar
            // sends the current price; if the land is missing, the old record stays.
            if (selectedland != null && selectedland.level_id == lv.level_id)
                selectedland = lv;
        }
    }

    void OnLandRow(GameObject go)
    {
        // Selecting a land also loads its detail, and the guard acks call this again to reload it.
        selectedland = lands[go];
        GameWorld.Msg_c2s_GetLevelDetailInfo m = new GameWorld.Msg_c2s_GetLevelDetailInfo();
        m.level_id = selectedland.level_id;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetLevelDetailInfo, m);
        Engine.ShowWaitingUI();
    }

    string Defenders(GameUnion.MercenaryInfo[] cards)
    {
        StringBuilder sb = new StringBuilder();
        // Empty places are skipped, and each defender adds " name(level)", e.g. " A(5) B(3)".
        foreach (GameUnion.MercenaryInfo mc in cards)
            if (mc != null)
                sb.AppendFormat(" {0}({1})", DataSet.GetCard(mc.card.baseId).name, mc.card.level);
        return sb.ToString();
    }

    public void OnGetLandInfoAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_GetLevelDetailInfoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetLevelDetailInfoAck>();
        // An ack without a land changes nothing.
        if (ack.SimpleInfo == null)
            return;
        selectedland = ack.SimpleInfo;
        // Replaced so OnGuard and OnUnguard index the places of this land.
        landcards = ack.cards;
        landinfo.text = string.Format("{0} {1} {2} {3}{4}", DataSet.GetLevel(selectedland.level_id).name, selectedland.owner_union_name,
            ack.declare_man != null ? ack.declare_man.name : "", selectedland.declare_war_gold, Defenders(landcards));
    }

    void OnWar(GameObject go)
    {
        if (selectedland == null)
            return;
        GameWorld.Msg_c2s_DeclareWar m = new GameWorld.Msg_c2s_DeclareWar();
        m.level_id = selectedland.level_id;
        // Offers the land's current price, refreshed by each land list ack.
        m.gold = selectedland.declare_war_gold;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_UnionDeclareWar, m);
        Engine.ShowWaitingUI();
    }

    public void OnUnionCallWarAck(Msg msg)
    {
        // The land list is reloaded to show the new declaration.
        if (!ShowError(msg.BodyToObject<GameWorld.Msg_s2c_DeclareWarAck>().error))
            SendGetLands();
    }

    void OnMap(GameObject go)
    {
        if (selectedland == null)
            return;
        GameWorld.Msg_c2s_CheckUnionMap m = new GameWorld.Msg_c2s_CheckUnionMap();
        m.level_id = selectedland.level_id;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_CheckUnionMap, m);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// The land's map: the mechs that guard it.
    /// </summary>
    public void OnCheckUnionMap(Msg msg)
    {
        GameWorld.Msg_s2c_CheckUnionMapAck ack = msg.BodyToObject<GameWorld.Msg_s2c_CheckUnionMapAck>();
        if (ShowError(ack.error))
            return;
        // The map is UTF-8 JSON of the defenders array, which replaces landcards.
        landcards = fastJSON.JSON.ToObject<GameUnion.MercenaryInfo[]>(Encoding.UTF8.GetString(ack.map));
        landinfo.text = DataSet.GetLevel(selectedland.level_id).name + Defenders(landcards);
    }

    /// <summary>
    /// The picked mercenary guards the picked land at its first free place (-1 when it has none).
    /// </summary>
    void OnGuard(GameObject go)
    {
        if (selectedland == null || selectedmc == null)
            return;
        GameUnion.Msg_c2s_SendMercenaryToLevel m = new GameUnion.Msg_c2s_SendMercenaryToLevel();
        m.card_id = selectedmc.card.id;
        m.level_id = selectedland.level_id;
        // First null place: [a, null, b] gives 1, and [a, b] gives -1.
        m.pos_index = System.Array.IndexOf(landcards, null);
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_SendMercenaryToLevel, m);
        Engine.ShowWaitingUI();
    }

    public void OnUnionRobotSet18(Msg msg)
    {
        GameUnion.Msg_s2c_SendMercenaryToLevelAck ack = msg.BodyToObject<GameUnion.Msg_s2c_SendMercenaryToLevelAck>();
        if (ShowError(ack.error))
            return;
        mercenarylist.UpdateMercenaryState(ack.mc);
        // Reloads the detail of the land the mech went to, found by its level_id among the land
        // rows.
        OnLandRow(landrows.Find(r => lands[r].level_id == ack.mc.level_id));
    }

    /// <summary>
    /// The picked mercenary leaves the picked land.
    /// </summary>
    void OnUnguard(GameObject go)
    {
        if (selectedland == null || selectedmc == null)
            return;
        GameUnion.Msg_c2s_CancelMercenaryFromLevel m = new GameUnion.Msg_c2s_CancelMercenaryFromLevel();
        m.level_id = selectedland.level_id;
        // The place of the picked mech among landcards, or -1 when it is not there.
        m.pos_index = System.Array.FindIndex(landcards, mc => mc != null && mc.card.id == selectedmc.card.id);
        Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_CancelMercenaryFromLevel, m);
        Engine.ShowWaitingUI();
    }

    public void OnUnionRobotUnSet18(Msg msg)
    {
        GameUnion.Msg_s2c_CancelMercenaryFromLevelAck ack = msg.BodyToObject<GameUnion.Msg_s2c_CancelMercenaryFromLevelAck>();
        if (ShowError(ack.error))
            return;
        mercenarylist.UpdateMercenaryState(ack.mc);
        // The selected land's detail is reloaded only while one is selected.
        if (selectedland != null)
            OnLandRow(landrows.Find(r => lands[r].level_id == selectedland.level_id));
    }

    public static UIUnion Instance;

    public static UIUnion Open()
    {
        // At most one screen: a second Open returns the first.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIUnion") as GameObject).GetComponent<UIUnion>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        // Cleared so the next Open loads a new copy from Resources.
        Instance = null;
    }
}
