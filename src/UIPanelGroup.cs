/*
 * Runs the arena matchmaking panel. Button handlers send start, ready and cancel-ready messages
 * through Client.Instance. Server replies arrive through the static Event_ methods, which forward
 * to the live panel in Instance; when no panel exists they fall back to dialogs or a direct level
 * load. Which of start, searchNo, searchAnim and searchOk is active shows the search state. Update
 * polls the accelerometer to begin a shake search and refreshes the timer labels from the local
 * arena member. A successful ready reply that carries a scene is kept in the static body while the
 * arena map loads, and the load callback then parses it.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

public class UIPanelGroup : MonoBehaviour
{
    public UIImageButton btnSetGroup;
    public UIImageButton btnLog;
    public UIImageButton btnRule;
    public UIImageButton btnShop;
    public GameObject logObject;
    public GameObject shopObject;
    public PopRolePanel panelArena2Rule;

    public GameObject btnSearch;
    public GameObject btnShake;
    public GameObject btnClose;
    public GameObject btnLeave;
    public UIGroupMember member;
    public UIImageButton btnReadyStart;
    public UIImageButton btnReadyCancel;

    //personal info
    public BitmapFont winCount;
    public BitmapFont score;
    public BitmapFont rank;
    public BitmapFont fc;

    public UILabel labelAvWaitTime;
    public UILabel labelCD;
    public UILabel labelCount;

    public UILabel labelWaitTime;
    public UILabel labelReadyTime;

    public GameObject start;
    public GameObject searchNo;
    public GameObject searchOk;

    public GameObject searchAnim;

    /// <summary>
    /// Taken from searchAnim in Start, stopped by OnShake and played once a shake is detected in
    /// Update.
    /// </summary>
    Animation anim;

    float shake_timer;

    private InOutPanel animRoot;

    public static bool moving;
    /// <summary>
    /// Threshold per axis of Input.acceleration, which is measured in g. A shake needs one reading
    /// at or above +0.9 and one at or below -0.9, on any axes and in any frames.
    /// </summary>
    private const float MinAcceleration = 0.9f;

    float readyTime = 20f;

    /// <summary>
    /// Holds the ready reply between LoadLevelAsync and OnLoadFinished. It is static because that
    /// callback is static and can run when no panel instance exists.
    /// </summary>
    static GameArenaMember.Msg_s2c_ReadyAck body;
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(btnSetGroup.gameObject).onClick = OnBtnSetGroup;
        UIEventListener.Get(btnLog.gameObject).onClick = OnBtnShowLog;
        UIEventListener.Get(btnRule.gameObject).onClick = OnBtnShowRule;
        UIEventListener.Get(btnShop.gameObject).onClick = OnBtnShowShop;
        UIEventListener.Get(btnSearch).onClick = OnSearch;
        UIEventListener.Get(btnShake).onClick = OnShake;
        UIEventListener.Get(btnClose).onClick = OnClose;
        UIEventListener.Get(btnLeave).onClick = OnLeave;
        UIEventListener.Get(btnReadyStart.gameObject).onClick = OnReadyStart;
        UIEventListener.Get(btnReadyCancel.gameObject).onClick = OnReadyCancel;
        // Takes the first InOutPanel among the children; Out and In only delegate to it.
        animRoot = this.GetComponentInChildren<InOutPanel>();

        //setPersonalInfo
        score.number = GamePlayer.LocalPlayer.ArenaMember.score;
        rank.number = GamePlayer.LocalPlayer.ArenaMember.rank;
        fc.number = GamePlayer.LocalPlayer.ArenaMember.fc();
        winCount.number = GamePlayer.LocalPlayer.ArenaMember.winCount;
        labelCD.text = string.Format(DataSet.text("ui_cd_time_1"), GamePlayer.LocalPlayer.ArenaMember.arenaBattleCD);
        // Remaining battles are the daily maximum minus battles used today. For example, a maximum
        // of 10 with 3 used formats as 7 and 10.
        labelCount.text = string.Format(DataSet.text("ui_fight_count_day_2"), DataSet.world.arena_max_battle_count - GamePlayer.LocalPlayer.ArenaMember.arenaBattleCountToday, DataSet.world.arena_max_battle_count);
        // If the member is already searching, the panel opens in the searching view; otherwise it
        // shows the start view.
        if (GamePlayer.LocalPlayer.ArenaMember.start)
            searchNo.SetActive(true);
        else
            start.SetActive(true);

        anim = searchAnim.GetComponent<Animation>();
    }


    void OnBtnSetGroup(GameObject go)
    {

        PopSetGroupPanel.Open(0);
    }

    //record
    void OnBtnShowLog(GameObject go)
    {
        logObject.SetActive(true);
        logObject.GetComponent<PopFightRecordPanel>().CreateRecordList();
    }

    void OnBtnShowRule(GameObject go)
    {
        panelArena2Rule.gameObject.SetActive(true);
        // The rule text is written into the child named "Label" each time the rule panel is shown.
        panelArena2Rule.gameObject.transform.Find("Label").GetComponent<UILabel>().text = DataSet.world.rule_arena2;
    }

    void OnBtnShowShop(GameObject go)
    {
        // The shop selector value is set before the shop object is activated.
        ShopPanel.shop012 = 2;
        shopObject.SetActive(true);
    }

    void OnSearch(GameObject go)
    {       
        // This is the button search; the shake path in Update sends the same message with shake
        // set to true.
        GameArenaMember.Msg_c2s_Start msg = new GameArenaMember.Msg_c2s_Start();
        msg.shake = false;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberStart, msg);
        // OnStartAck hides this waiting UI.
        Engine.ShowWaitingUI();
    }

    public void OnStartAck(Msg msg)
    {
        Engine.HideWaitingUI();
        // An inactive searchAnim means the reply belongs to a button search, so success switches
        // from the start view to the searching view. Otherwise it is a shake search: only a
        // failure is handled, and it restores the start view.
        if (false == searchAnim.activeSelf)
        {
            GameArenaMember.Msg_s2c_StartAck body = msg.BodyToObject<GameArenaMember.Msg_s2c_StartAck>();
            if (string.IsNullOrEmpty(body.error))
            {
                searchNo.SetActive(true);
                start.SetActive(false);
            }
            else
                UIDialog.Open(DataSet.GetErrorString(body.error));
        }
        else//shake
        {
            GameArenaMember.Msg_s2c_StartAck body = msg.BodyToObject<GameArenaMember.Msg_s2c_StartAck>();
            if (!string.IsNullOrEmpty(body.error))
            {
                UIDialog.Open(DataSet.GetErrorString(body.error));
                searchAnim.SetActive(false);
                start.SetActive(true);
            }

        }
    }

    void OnReadyStart(GameObject go)
    {
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberReady, null);
        // Disabled until OnReadyAck, which re-enables it whether or not the reply carries an
        // error.
        btnReadyStart.isEnabled = false;
    }

    void OnReadyCancel(GameObject go)
    {

        Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberCancelReady, null);
    }

    void OnGotoReady(string btn)
    {
        // Every button of the match dialog slides the panel out, whatever its label.
        this.Out();
    }

    public void OnNotifyReady(Msg msg)
    {
        // The panel may have been deactivated by OnClose during a search, so it is shown again
        // before it is updated.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        GameArenaMember.Msg_s2c_NotifyReady body = msg.BodyToObject<GameArenaMember.Msg_s2c_NotifyReady>();

        btnReadyStart.isEnabled = true;
        searchOk.SetActive(true);
        searchAnim.SetActive(false);
        searchNo.SetActive(false);

        // Fills the member view with the matched target sent by the server.
        member.UpdateMember(body.target);

        UIDialog.Open(DataSet.text("ui_match_fight"), new string[] { DataSet.text("ui_ok") }, OnGotoReady);
    }

    /// <summary>
    /// Used only when no panel exists. The pressed label is compared with the localized start text,
    /// and any other button sends cancel-ready.
    /// </summary>
    private static void onReady(string btn)
    {
        if (btn == DataSet.text("ui_start"))
        {
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberReady, null);
        }
        else
        {
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberCancelReady, null);
        }
    }

    /// <summary>
    /// The Event_ methods are static entry points that work whether or not a panel instance is
    /// alive.
    /// </summary>
    public static void Event_OnNotifyReady(Msg msg)
    {
        if (Instance != null)
        {
            Instance.OnNotifyReady(msg);
        }
        else
        {
            UIDialog.Open(DataSet.text("ui_match_fight_q"), new string[] { DataSet.text("ui_start"), DataSet.text("ui_cancel") }, onReady);

        }
    }

    /// <summary>
    /// Leave replies are dropped when no panel exists.
    /// </summary>
    public static void Event_OnLeaveAck(Msg msg)
    {
        if (Instance != null)
        {
            Instance.OnLeaveAck(msg);
        }
    }

    public static void Event_OnNotifyRestart(Msg msg)
    {
        if (Instance != null)
        {
            Instance.OnNotifyRestart(msg);
        }
        else
        {
            // Without a panel only a notice is shown; the start flag is not set, unlike in
            // OnNotifyRestart.
            UIDialog.Open(DataSet.text("ui_cancel_match"));
        }
    }

    /// <summary>
    /// Start replies are dropped when no panel exists.
    /// </summary>
    public static void Event_OnStartAck(Msg msg)
    {
        if (Instance != null)
        {
            Instance.OnStartAck(msg);
        }
    }

    public static void Event_OnReadyAck(Msg msg)
    {
        if (Instance != null)
        {
            Instance.OnReadyAck(msg);
        }
        else
        {
            // Follows the same path as OnReadyAck but neither re-enables a button nor clears the
            // start flag.
            GameArenaMember.Msg_s2c_ReadyAck body = msg.BodyToObject<GameArenaMember.Msg_s2c_ReadyAck>();

            if (string.IsNullOrEmpty(body.error))
            {
                if (!string.IsNullOrEmpty(body.scene))
                {
                    UIPanelGroup.body = body;
                    Engine.Instance.LoadLevelAsync(DataSet.world.arena_static_map, new Engine.LoadLevelFinished(UIPanelGroup.OnLoadFinished));
                }
            }
            else
            {
                UIDialog.Open(DataSet.GetErrorString(body.error));
            }
        }
    }

    public void OnNotifyRestart(Msg msg)
    {
        // A restart puts the member back into searching, so the view returns to searchNo.
        GamePlayer.LocalPlayer.ArenaMember.start = true;
        UIDialog.Open(DataSet.text("ui_in_match"));
        searchOk.SetActive(false);
        searchAnim.SetActive(false);
        searchNo.SetActive(true);
    }

    private static void OnLoadFinished()
    {
        // Parses the stored scene JSON once the arena map has loaded; the NetSerialize object is
        // not kept.
        NetSerialize netSerialize = new NetSerialize();
        netSerialize.fromJSONString(UIPanelGroup.body.scene);
    }

    public void OnReadyAck(Msg msg)
    {
        btnReadyStart.isEnabled = true;

        GameArenaMember.Msg_s2c_ReadyAck body = msg.BodyToObject<GameArenaMember.Msg_s2c_ReadyAck>();

        if (string.IsNullOrEmpty(body.error))
        {
            // Clearing start stops the wait-time display in Update and lets shake detection run
            // again.
            GamePlayer.LocalPlayer.ArenaMember.start = false;
            if (!string.IsNullOrEmpty(body.scene))
            {
                // Stored before the load begins so that OnLoadFinished can read it.
                UIPanelGroup.body = body;
                Engine.Instance.LoadLevelAsync(DataSet.world.arena_static_map, new Engine.LoadLevelFinished(UIPanelGroup.OnLoadFinished));
            }
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(body.error));
        }
    }

    void OnShake(GameObject go)
    {
        searchAnim.SetActive(true);
        start.SetActive(false);

        anim.Stop();
        // Resetting the latches means Update needs a fresh up reading and down reading before it
        // sends another search.
        ShakeUp = ShakeDown = ShakeSearchStarted = false;
    }

    void OnLeave(GameObject go)
    {
        // Leaving uses the cancel-ready message; OnLeaveAck hides the waiting UI.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberCancelReady, null);
        Engine.ShowWaitingUI();
    }

    void OnClose(GameObject go)
    {
        // While the member is ready, closing is refused with a notice.
        if (GamePlayer.LocalPlayer.ArenaMember.ready)
        {
            UIDialog.Open(DataSet.text("ui_leave_match"));
        }
        else
        {
            MainTable.Open();
            // While searching, the panel is only deactivated and Instance stays set, so later
            // notifications still reach it. Otherwise it is destroyed through Close.
            if (GamePlayer.LocalPlayer.ArenaMember.start)
            {
                MainTable.sof = 1;
                MainTable.Instance.realtimefightbtn.gameObject.SetActive(true);

                UIPanelGroup.Instance.gameObject.SetActive(false);
            }
            else
            {
                MainTable.Instance.realtimefightbtn.gameObject.SetActive(false);
                UIPanelGroup.Close();
            }
        }
    }

    public void OnLeaveAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameArenaMember.Msg_s2c_LeaveAck body = msg.BodyToObject<GameArenaMember.Msg_s2c_LeaveAck>();

        // On success the view returns to the start state, with every search indicator hidden.
        if (string.IsNullOrEmpty(body.error))
        {
            UIDialog.Open(DataSet.text("ui_leave_match_success"));
            searchNo.SetActive(false);
            start.SetActive(true);
            searchAnim.SetActive(false);
            searchOk.SetActive(false);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(body.error));
        }
    }

    /// <summary>
    /// ShakeUp and ShakeDown latch once seen. ShakeSearchStarted blocks repeated start messages
    /// until OnShake resets all three.
    /// </summary>
    bool ShakeSearchStarted = false;
    bool ShakeUp = false;
    bool ShakeDown = false;

    void Update()
    {
        // Shake detection runs only while the member is not searching and the shake animation view
        // is visible.
        if ( GamePlayer.LocalPlayer != null &&  !GamePlayer.LocalPlayer.ArenaMember.start)
        {
            if (searchAnim.activeSelf)
            {
                if (!ShakeSearchStarted)
                {
                    if (Input.acceleration.x >= MinAcceleration
                    || Input.acceleration.y >= MinAcceleration
                    || Input.acceleration.z >= MinAcceleration)
                        ShakeUp = true;

                    if (Input.acceleration.x <= -MinAcceleration
                        || Input.acceleration.y <= -MinAcceleration
                        || Input.acceleration.z <= -MinAcceleration)
                        ShakeDown = true;

                    // A right mouse button press also starts the search, bypassing the
                    // accelerometer.
                    if (   Input.GetMouseButtonDown(1) 
                      || (ShakeUp && ShakeDown)  
                       )
                    {
                        ShakeSearchStarted = true;
                        anim.Play();

                        GameArenaMember.Msg_c2s_Start msg = new GameArenaMember.Msg_c2s_Start();
                        msg.shake = true;
                        Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), (int)ArenaMessage.PlayerMessage.ArenaMemberStart, msg);
                        Engine.ShowWaitingUI();
                    }
                }
            }
        }

        if (  GamePlayer.LocalPlayer != null  && GamePlayer.LocalPlayer.ArenaMember.start)
        {
            // The timer is truncated to whole seconds. For example, 3725.8 gives 3725: hour is 1,
            // 3725 % 3600 = 125 gives minute 2, and 3725 % 60 gives second 5.
            int hour = (int)(GamePlayer.LocalPlayer.ArenaMember.waitTimer) / 3600;
            int minute = (int)(GamePlayer.LocalPlayer.ArenaMember.waitTimer) % 3600 / 60;
            int second = (int)(GamePlayer.LocalPlayer.ArenaMember.waitTimer) % 60;
            labelWaitTime.text = string.Format(DataSet.text("ui_wait_time_3"), hour, minute, second);

            hour = (int)(GamePlayer.LocalPlayer.ArenaMember.av_wait_time) / 3600;
            minute = (int)(GamePlayer.LocalPlayer.ArenaMember.av_wait_time) % 3600 / 60;
            second = (int)(GamePlayer.LocalPlayer.ArenaMember.av_wait_time) % 60;
            labelAvWaitTime.text = string.Format(DataSet.text("ui_wait_time_pj_3"), hour, minute, second);
            
        }

        if (  GamePlayer.LocalPlayer != null  && GamePlayer.LocalPlayer.ArenaMember.ready)
        {
            // The ready countdown is truncated, so 12.7 is shown as "12s".
            labelReadyTime.text = "" + (int)(GamePlayer.LocalPlayer.ArenaMember.readyTimer) + "s";
        }
    }


    /// <summary>
    /// The single live panel. It is set only by Open and cleared by Close and OnDestroy.
    /// </summary>
    static public UIPanelGroup Instance;

    void OnDestroy()
    {
        Instance = null;
    }

    public void Out()
    {
        animRoot.Out();
    }

    public void In()
    {
        animRoot.In();
    }

    /// <summary>
    /// Reactivates a hidden existing panel, or instantiates the group page prefab under the UI
    /// root.
    /// </summary>
    public static UIPanelGroup Open()
    {
        if (Instance != null)
        {

            Instance.gameObject.SetActive(true);
            return Instance;
        }

        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[UIList.PageGroup]).GetComponent<UIPanelGroup>();

        return Instance;
    }

    public static void Close()
    {
        if (Instance != null)
        {
            // Destroy is deferred to the end of the frame, but Instance is cleared at once so the
            // Event_ methods stop forwarding.
            GameObject.Destroy(Instance.gameObject);
            Instance = null;
        }
    }
}
