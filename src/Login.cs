/*
 * Runs the login screen: choosing a server, checking versions, connecting and handling the
 * server's login reply. Start restores the saved server choice through selectedIndex, whose setter
 * also refreshes the label and the saved server name. Update times the intro animation and notice
 * panel and re-fetches the server list at intervals. OnLogin validates the choice and either
 * connects directly or hands off to the SDK. The static ConnectToServer, LoginToServer and
 * OnLoginAck drive the network side, and relogin decides whether a reply switches screens or only
 * checks battle results.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Login : MonoBehaviour
{
    #region 定义
    public UIButton rechoiceBtn;
    public UIImageButton loginBtn;
    public GameObject serverlist;
    public GameObject server;
    public UILabel servername;
    public GameObject backclick;
    public GameObject spritebk;
    public Animation[] anims;
    public string[] next_anim_names;
    float anim_timer = 0;
    float _check_server_list_timer = 0;

    /// <summary>
    /// Static so that ConnectToServer and selected can read it without an instance. A value of -1
    /// means no valid server.
    /// </summary>
    public static int selectedServerIndex;
    public UIUpDateLogPanel attentionpanel;

    bool play_loop = false;
    bool updateNotice = false;

    public List<CallServer> serobj = new List<CallServer>();

    /// <summary>
    /// Indexes the server list directly, so selectedServerIndex must be valid when it is read.
    /// </summary>
    public static config_server selected
    {
        get
        {
           return  DataSet.server[selectedServerIndex];
        }
    }
    public int selectedIndex
    {
        get
        {
            return selectedServerIndex;
        }
        set
        {
            // A missing list or an out-of-range value leaves -1, which OnLogin turns into a
            // network check dialog. A valid value also updates the label and stores the server
            // name in the user settings.
            if (DataSet.server != null &&value >= 0 && value < DataSet.server.Count)
            {
                selectedServerIndex = value;
                servername.text = string.Format(DataSet.text("ui_change_server_1"), serverStatedName(selectedServerIndex));
                Engine.Setting.server_name = DataSet.server[selectedServerIndex].name;
            }
            else
            {
                selectedServerIndex = -1;
            }
        }
    }

    /// <summary>
    /// False means the next login reply follows a fresh login from this screen, so OnLoginAck
    /// reports SDK success and switches screens.
    /// </summary>
    public static bool relogin = false;
    public static string msg;
    public static string last_account;
    public static string last_password;

    public static bool visitor;
    public static string visitor_name = string.Empty;

	public static string PP_account;
    public static GameWorld.Msg_s2c_LoginAck login_result;

    public static Login Instance;

    #endregion
    void Start()
    {
        // UIManager's audio stays off while this screen is open, and Close turns it back on.
        GameObject.Find("UIManager").audio.enabled = false;
        UIManager.Instance.UIList[(int)UIType.TYPE_LOGIN].gameObject.SetActive(true);
        UIEventListener.Get(rechoiceBtn.gameObject).onClick = OnReChoice;
        UIEventListener.Get(loginBtn.gameObject).onClick = OnLogin;
        UIEventListener.Get(backclick).onClick = OnBackClick;
        spritebk.SetActive(false);
        attentionpanel.gameObject.SetActive(false);

        // last selected server, otherwise select the first server
        if (DataSet.server != null && !string.IsNullOrEmpty(Engine.Setting.server_name))
        {
            // Matches by name, so the saved choice survives a change in server list order. With no
            // match or no saved name, it falls back to index 0.
            for (int i = 0; i < DataSet.server.Count; ++i)
            {
                if (DataSet.server[i].name == Engine.Setting.server_name)
                {
                    selectedIndex = i;
                    return;
                }
            }
        }
        selectedIndex = 0;
    }

    string serverStatedName(int serverIndex)
    {
        // State 0 gets the ui_whz prefix and no load suffix. Otherwise load is connections divided
        // by maxconnections, left at 0 when the maximum is 0. A load below 0.8 adds ui_lc and any
        // higher load adds ui_bm, so 90 of 100 gives ui_bm.
        string stateName = DataSet.server[serverIndex].state == 0 ? DataSet.text("ui_whz") : DataSet.text("ui_zc");
        float load = 0;
        if (DataSet.server[serverIndex].maxconnections != 0)
            load = (float)DataSet.server[serverIndex].connections / DataSet.server[serverIndex].maxconnections; 
        string loadName = DataSet.server[serverIndex].state == 0 ? string.Empty : (load < 0.8f ? DataSet.text("ui_lc") : DataSet.text("ui_bm"));

        return stateName + DataSet.server[serverIndex].name + loadName;
    }

    

    void UpdateProgress(float v, string msg)
    {

    }

    IEnumerator CheckUpdate()
    {
        yield return StartCoroutine(DataSet.FileListFromServer(UpdateProgress));
        if (DataSet.UpdateFileResult)
        {
            // Re-running the setter refreshes the label from the new list, or resets the index to
            // -1 if it now falls outside the list.
            selectedIndex = selectedIndex;
        }

        // Clearing the handle lets Check start the next refresh.
        coroutine = null;
    }

    Coroutine coroutine;
    void Check()
    {
        // Prevents overlapping refreshes while one is still running.
        if (coroutine != null) return;
        coroutine = StartCoroutine(CheckUpdate());
    }

    void Update()
    {
        // Scaled time drives the intro, while the server list check below uses RealTime.deltaTime.
        anim_timer += Time.deltaTime;
        if (anim_timer > 3f && !play_loop)
        {
			MessageCenter.PostMessage( EMessage.Apple_Login);

            Debug.Log("Loop");
            play_loop = true;
            loginBtn.gameObject.SetActive(true);
            rechoiceBtn.gameObject.SetActive(true);
            // anims and next_anim_names are paired by index, so the names array must be at least
            // as long as anims.
            for (int i = 0; i < anims.Length; i ++)
            {
                anims[i].Play(next_anim_names[i]);
            }
            
        }

        // Fires once, eight seconds after the buttons appear. The notice panel shows only when
        // DataSet.notice has text.
        if (anim_timer > 11f && !updateNotice)
        {
            updateNotice = true;

            if (string.IsNullOrEmpty(DataSet.notice))
            {
                attentionpanel.gameObject.SetActive(false);
            }
            else
            {
                attentionpanel.gameObject.SetActive(true);
            }
        }

        _check_server_list_timer += RealTime.deltaTime;
        // Every ten seconds of real time, the server list is fetched again.
        if (_check_server_list_timer > 10f)
        {
            _check_server_list_timer = 0;
            Check();
        }
    }
    public void OnReChoice(GameObject go)
    {
        // Old entries are removed first, so reopening the list does not stack duplicates.
        Destroyserobj();

        spritebk.SetActive(true);
        serverlist.AddMissingComponent<SpringPanel>().target = new Vector3(0f, 56f, 0f);
        serverlist.AddMissingComponent<SpringPanel>().enabled = true;
        for (int i = 0, t = DataSet.server.Count; i < t; i++)
        {
            CallServer ser = NGUITools.AddChild(serverlist, server).GetComponent<CallServer>();
            // Two columns 290 apart and rows 70 apart, so i=3 sits at x 145, y 30. Labels are
            // numbered from 1.
            ser.transform.localPosition = new Vector3(-145 + i % 2 * 290,100 -  i / 2 * 70, 0);
            ser.transform.name = "Server" + i;

            string servername = string.Format("{0}.{1}", i + 1, serverStatedName(i));
            ser.ServerShow(servername);
            ser.index = i;
            serobj.Add(ser);

        }
    }
    /// <summary>
    /// 关闭界面后销毁服务器
    /// </summary>
    public void Destroyserobj()
    {
        for (int i = serobj.Count, t = 0; t < i; t++)
        {
            CallServer ser = serobj[t];
            Destroy(ser.gameObject);
        }
        // Entries are destroyed before the list is cleared, so no references to them remain.
        serobj.Clear();
    }
    /// <summary>
    /// 连接server
    /// </summary>
    public static void ConnectToServer()
    {
        Engine.ShowWaitingUI();
        // Uses selectedServerIndex as is, so a valid server must already be selected.
        Client.Instance.BeginConnect(DataSet.server[selectedServerIndex].ip, DataSet.server[selectedServerIndex].port);
    }

    public static void LoginToServer()
    {
        //切换服务器清空好友聊天信息
        PopCommunicationPanel.personalcommunicatelist.Clear();
        PopCommunicationPanel.unioncommunicatelist.Clear();
        PopCommunicationPanel.worldcommunicatelist.Clear();

        MapInfo.Info = null;
        GameUnion.Instance = null;

        // last_account fills both user and openid. The device field joins client version, OS and
        // device id with "|".
        GameWorld.Msg_c2s_Login msg = new GameWorld.Msg_c2s_Login();
        msg.type = SDK.platformId;
        msg.user = last_account;
        msg.password = last_password;
        msg.openid = last_account;
        msg.device = string.Format("{0}|{1}|{2}", Engine.Instance.ClientVersion, SystemInfo.operatingSystem, SystemInfo.deviceUniqueIdentifier);
        msg.visitor = visitor;
        msg.visitor_name = visitor_name;

        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_Login, msg);
        Engine.ShowWaitingUI();
    }
    /// <summary>
    /// 登录按键点击
    /// </summary>
    /// <param name="go"></param>
    public void OnLogin(GameObject go)
    {
        // -1 means the setter rejected the index or the server list was missing.
        if (selectedIndex == -1)
        {
            UIDialog.Open(DataSet.text("ui_check_net"));
            return;
        }

        config_server curr_server = DataSet.server[selectedIndex];

        if (curr_server.state == 0)
        {
            UIDialog.Open(DataSet.text("client_engine_3"));
            return;
        }

        // Only the first component is compared; the server parts, and the client parts up to
        // their count, must be numeric.
        string[] version_server = curr_server.version.Split('.');
        string[] version_client = Engine.Instance.ClientVersion.Split('.');

        int[] _version_server = new int[version_server.Length];
        int[] _version_client = new int[version_client.Length];

        for (int i = 0; i < version_server.Length; ++i)
        {
            _version_server[i] = int.Parse(version_server[i]);
            if (i < version_client.Length)
                _version_client[i] = int.Parse(version_client[i]);
        }

        // 版本检查
        if (_version_client[0] < _version_server[0])
        {
            // Example: server 2.0 and client 1.9 stop here with the update dialog, while client
            // 2.0 against server 2.5 passes.
            UIDialog.Open(DataSet.text("ui_version_no_match"), new string[] { DataSet.text("ui_ok") }, OnVersionOK);
            return;
        }

        relogin = false;

        // With the game's own account, the connection starts here. Otherwise the SDK login runs
        // first.
        if (SDK.use_my_account)
        {
            ConnectToServer();
        }
        else
        {
            SDK.SDKLogin();
        }
    }

    void OnVersionOK(string msg)
    {
        // goto url to update client
        Application.OpenURL(DataSet.GetPlatform(SDK.platformId).url);
    }

    public static void OnLoginAck(Msg msg)
    {
        Debug.Log("OnLoginAck");

        // Union and map data are reset on every reply, after a fresh login or a relogin.
        ObjectManager.DestroyGameObject(GameUnion.Instance);
        GameUnion.Instance = null;
        MapInfo.Info = null;

        if (!relogin)
        {
            SDK.OnLoginSuccess();
        }
        
        Engine.HideWaitingUI();

        GameWorld.Msg_s2c_LoginAck recv = msg.BodyToObject<GameWorld.Msg_s2c_LoginAck>();
        login_result = recv;

        // An empty result means success, and any other value is an error key.
        if (string.IsNullOrEmpty(recv.result))
        {
            // No player data means the account has no character yet. On a fresh login, whichever
            // login panel is open is closed and role creation opens. On a relogin, nothing
            // changes.
            if (recv.playerData == null)
            {
                if (!relogin)
                {
                    if (Instance != null)
                    {
                        Close();
                    }
                    else
                    {
                        UIPanelCreateAccount.Close();
                    }
                    UICreatRole.Open();
                }
                return;
            }
            else
            {
                // TD
                TDGAAccount talkingDataGAAccount;

                // Analytics are set from the player object held before the reply is decoded, and
                // that object is then destroyed so it can be replaced.
                if (GamePlayer.LocalPlayer != null)
                {
                    string accountIdentifier = SDK.GetUserUnicodeID(GamePlayer.LocalPlayer);
                    talkingDataGAAccount = TDGAAccount.SetAccount(accountIdentifier);

                    talkingDataGAAccount.SetAccountName(GamePlayer.LocalPlayer.name);
                    talkingDataGAAccount.SetLevel(GamePlayer.LocalPlayer.level);
                    talkingDataGAAccount.SetGameServer(string.Format("{0}区", selected.id));
				SDK.SetPushNotifyInfo(GamePlayer.LocalPlayer);
                    // delete local player
                ObjectManager.DestroyGameObject(GamePlayer.LocalPlayer);
            }
            }

            // decode
            NetSerialize s = new NetSerialize();
            // The player data bytes are read as a JSON string, and the first decoded object
            // becomes the local player.
            s.fromJSONString(recv.playerData.bytesToString());
            GamePlayer.LocalPlayer = (GamePlayer)s.Objects[0];

            if (!relogin)
            {
                if (Instance != null)
                {
                    Close();
                }
                else
                {
                    UIPanelCreateAccount.Close();
                }
                MainTable.Open();
            }

            // After a relogin, a running battle map of either kind asks whether the server has
            // settled its result.
            if (relogin)
            {
                // check if the server finished the battle result
                GameMapFB map = GameMap.Instance as GameMapFB;
                if (map != null)
                {
                    map.CheckBattleResultAfterRelogin();
                }
                GameMapActivity act = GameMap.Instance as GameMapActivity;
                if (act != null)
                {
                    act.CheckBattleResultAfterRelogin();
                }
            }
        }
        else if (recv.result == "error_forbidden_account")
        {
            // Banned accounts see the lock date in the message, and other errors are mapped
            // through DataSet.GetErrorString.
            UIDialog.Open(String.Format(DataSet.text("ui_account_no_in_1"), recv.lock_date));
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(recv.result));
        }
    }

    private void OnBackClick(GameObject go)
    {
        Destroyserobj();
        spritebk.SetActive(false);
    }
    
    void OnDestroy()
    {
        Instance = null;
        // Only the day of the month is stored, and then the settings are written.
        Engine.Setting.last_show_day = System.DateTime.Now.Day;
        Engine.SaveUserSetting();
    }

    #region 开关

    public static Login Open()
    {
        if (Instance != null)
            return Instance;
        // Built under the UI root from the third entry of UIManager's UI list.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[2]).GetComponent<Login>();
        return Instance;
    }
    public static void Close()
    {
        // Audio is re-enabled even when no instance exists.
        GameObject.Find("UIManager").audio.enabled = true;

        if (Instance == null)
            return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
    #endregion
}
