/*
 * Shows one of five player lists as rows and sends the friend action that each row button stands
 * for. Refresh picks the current tab's list through List and rebuilds every row from the son
 * prefab. It then stores a signature of that list in shown. Update rebuilds whenever the signature
 * differs, which is how changes pushed into GameFriendMgr reach the screen. The Others tab reads a
 * local list that only the recommended and search answers fill. Requests show the waiting screen;
 * the static Done, shared by the answer handlers, hides it, reports any error and refreshes the
 * open panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friends: the four lists of GameFriendMgr (friends, asks received, black list, asks sent) and
/// the recommended or searched players, one tab each; a row's buttons act on its player.
/// </summary>
public class UIFriendsPanel : MonoBehaviour {
    /// <summary>
    /// The open panel, set by Open and cleared by Close or OnDestroy. The static answer handlers
    /// reach the rows through it and skip their work when it is null.
    /// </summary>
    public static UIFriendsPanel Instance;

    /// <summary>
    /// Order matters: OnTab turns a tab button's index in tabs into this enum, so the tabs array
    /// must be laid out in the same order.
    /// </summary>
    public enum Tab
    {
        Friends,
        Asks,
        Blacks,
        AskOthers,
        Others,
    }

    public UIImageButton[] tabs;
    public UIImageButton backbtn;
    public UIImageButton blessallbtn;
    public UIImageButton searchbtn;
    public UIInput searchinput;
    public UILabel count;
    public UIGrid grid;
    public GameObject son;
    public Tab tab;
    /// <summary>
    /// Players for the Others tab. The recommended or search answer replaces this list whole, and
    /// OnAskAck trims it.
    /// </summary>
    List<GameFriendMgr.Friend> others = new List<GameFriendMgr.Friend>();
    List<GameObject> rows = new List<GameObject>();
    /// <summary>
    /// The Signature of the list that Refresh last drew; Update compares against it.
    /// </summary>
    string shown;

    void Start()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIEventListener.Get(tabs[i].gameObject).onClick = OnTab;
        }
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(blessallbtn.gameObject).onClick = OnBlessAll;
        UIEventListener.Get(searchbtn.gameObject).onClick = OnSearch;
        Refresh();
    }

    /// <summary>
    /// The lists change through the server's pushes too (the other player's asks and answers).
    /// </summary>
    void Update()
    {
        // Rows are rebuilt only when the signature changes. The signature covers only the tab, the
        // ids and the blessed flags, so a change of level or power alone is not redrawn until some
        // other rebuild.
        if (Signature() != shown)
        {
            Refresh();
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    string Signature()
    {
        // Example: the Friends tab with player 5 blessed and player 9 not gives "Friends,5b,9".
        string s = tab.ToString();
        foreach (GameFriendMgr.Friend f in List())
        {
            s += "," + f.player.id + (f.blessed ? "b" : string.Empty);
        }
        return s;
    }

    List<GameFriendMgr.Friend> List()
    {
        // The first four tabs return GameFriendMgr's own lists, so pushes that edit them show up
        // through Update. Any other tab falls to the local others list.
        GameFriendMgr mgr = GamePlayer.LocalPlayer.Friend;
        switch (tab)
        {
            case Tab.Friends: return mgr.myfriends;
            case Tab.Asks: return mgr.asks;
            case Tab.Blacks: return mgr.blacks;
            case Tab.AskOthers: return mgr.ask_others;
            default: return others;
        }
    }

    /// <summary>
    /// Rebuilds the rows of the tab: name, level, power, and the buttons of what can be done.
    /// </summary>
    public void Refresh()
    {
        // Old rows are destroyed first, so the grid holds exactly one row per entry of the current
        // list.
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        List<GameFriendMgr.Friend> list = List();
        for (int i = 0; i < list.Count; i++)
        {
            GameFriendMgr.Friend f = list[i];
            GameObject row = NGUITools.AddChild(grid.gameObject, son);
            row.name = "friend" + i;
            row.transform.Find("Name").GetComponent<UILabel>().text = f.player.name;
            row.transform.Find("Level").GetComponent<UILabel>().text = f.level.ToString();
            row.transform.Find("Power").GetComponent<UILabel>().text = f.fc().ToString();
            // Each button already exists in the row prefab and is only shown or hidden here. Bless
            // is offered only to friends not yet blessed, and Black on every tab but AskOthers.
            Button(row, "Bless", tab == Tab.Friends && !f.blessed, GameFriendMgr.MsgType.eMT_c2s_Bless, f);
            Button(row, "Delete", tab == Tab.Friends, GameFriendMgr.MsgType.eMT_c2s_Remove, f);
            Button(row, "Accept", tab == Tab.Asks, GameFriendMgr.MsgType.eMT_c2s_Accept, f);
            // Refuse uses the same accept message as Accept; Button tells the two apart by the
            // button's name.
            Button(row, "Refuse", tab == Tab.Asks, GameFriendMgr.MsgType.eMT_c2s_Accept, f);
            Button(row, "Cancel", tab == Tab.AskOthers, GameFriendMgr.MsgType.eMT_c2s_CancelAsk, f);
            Button(row, "Ask", tab == Tab.Others, (GameFriendMgr.MsgType)GameFriendMgr.MessageID.c2s_Request, f);
            Button(row, "Black", tab != Tab.AskOthers, GameFriendMgr.MsgType.eMT_c2s_Black, f);
            rows.Add(row);
        }
        grid.repositionNow = true;
        // The counter always shows the number of friends over the limit, whatever tab is open.
        count.text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.Friend.myfriends.Count, GamePlayer.LocalPlayer.Friend.max_friends());
        // Storing the signature now keeps Update from rebuilding the same rows on the next frame.
        shown = Signature();
    }

    void Button(GameObject row, string name, bool show, GameFriendMgr.MsgType type, GameFriendMgr.Friend f)
    {
        GameObject btn = row.transform.Find(name).gameObject;
        btn.SetActive(show);
        // The lambda captures name, type and f, so each row's button acts on its own player. Every
        // message is addressed to the local friend manager's id.
        UIEventListener.Get(btn).onClick = go =>
        {
            Engine.ShowWaitingUI();
            long id = GamePlayer.LocalPlayer.Friend.GetID();
            if (type == GameFriendMgr.MsgType.eMT_c2s_Accept)
            {
                GameFriendMgr.Msg_c2s_AcceptPlayer accept = new GameFriendMgr.Msg_c2s_AcceptPlayer();
                accept.player_id = f.player.id;
                // This is true only for the Accept button, so Refuse sends the same message with
                // false.
                accept.accept = name == "Accept";
                Client.Instance.SendMessage(id, (int)type, accept);
                return;
            }
            // Every other action carries just the target player's id.
            GameFriendMgr.Msg_c2s_Request msg = new GameFriendMgr.Msg_c2s_Request();
            msg.player_id = f.player.id;
            Client.Instance.SendMessage(id, (int)type, msg);
        };
    }

    void OnTab(GameObject go)
    {
        tab = (Tab)System.Array.IndexOf(tabs, go.GetComponent<UIImageButton>());
        if (tab == Tab.Others)
        {
            // Refresh below draws the previous others at once; OnGetSysFriendsAck replaces them
            // when the recommendations arrive.
            Engine.ShowWaitingUI();
            Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetRecommendedFriends, null);
        }
        Refresh();
    }

    void OnSearch(GameObject go)
    {
        // A name made only of spaces counts as empty, and no request is sent.
        if (searchinput.value.Trim() == string.Empty)
        {
            UIDialog.Open(DataSet.text("ui_no_empty_n"));
            return;
        }
        Engine.ShowWaitingUI();
        GameWorld.Msg_c2s_SearchFriend msg = new GameWorld.Msg_c2s_SearchFriend();
        msg.name = searchinput.value.Trim();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_SearchFriend, msg);
    }

    void OnBlessAll(GameObject go)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.Friend.GetID(), (int)GameFriendMgr.MsgType.eMT_c2s_BlessAllFriends, null);
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnGetSysFriendsAck(Msg msg)
    {
        Engine.HideWaitingUI();
        // A missing friends array becomes an empty list, so List and Signature never see null.
        others = new List<GameFriendMgr.Friend>(msg.BodyToObject<GameWorld.Msg_s2c_GetRecommendedFriendsAck>().friends ?? new GameFriendMgr.Friend[0]);
        tab = Tab.Others;
        Refresh();
    }

    void OnSearchFriendAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_SearchFriendAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SearchFriendAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        // A search yields one player, who is shown alone on the Others tab.
        others = new List<GameFriendMgr.Friend> { ack.friend };
        tab = Tab.Others;
        Refresh();
    }

    /// <summary>
    /// An ask is sent from this panel or from a name in the chat (PopNameClickBtns).
    /// </summary>
    static void OnAskAck(Msg msg)
    {
        if (Done(msg) && Instance != null)
        {
            // Done has already refreshed at this point. The removal of players now found in
            // ask_others is drawn on the next frame, when Update sees the signature of the Others
            // tab change.
            Instance.others.RemoveAll(f => GamePlayer.LocalPlayer.Friend.ask_others.Exists(a => a.player.id == f.player.id));
        }
    }

    /// <summary>
    /// These handlers ignore Done's result; each one only hides the waiting screen, shows any error
    /// and refreshes.
    /// </summary>
    void OnAcceptFriAck(Msg msg)
    {
        Done(msg);
    }

    void OnCancelAskAck(Msg msg)
    {
        Done(msg);
    }

    void OnDeleteAck(Msg msg)
    {
        Done(msg);
    }

    void OnBlackAck(Msg msg)
    {
        Done(msg);
    }

    void OnBlessAck(Msg msg)
    {
        Done(msg);
    }

    void OnBlessAllFriendsAck(Msg msg)
    {
        Done(msg);
    }

    /// <summary>
    /// Hides the waiting screen and shows the error if there is one; the lists have already
    /// changed through the pushes before the answer.
    /// </summary>
    static bool Done(Msg msg)
    {
        Engine.HideWaitingUI();
        string error = msg.BodyToObject<GameFriendMgr.Msg_s2c_Ack>().error;
        if (!string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.GetErrorString(error));
            // False tells OnAskAck to leave others as it is.
            return false;
        }
        // Answers can arrive after the panel has closed, so the refresh runs only while a panel is
        // open.
        if (Instance != null)
        {
            Instance.Refresh();
        }
        return true;
    }

    public static UIFriendsPanel Open()
    {
        // A second Open returns the panel already shown rather than creating another copy.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIFriendsPanel") as GameObject).GetComponent<UIFriendsPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
