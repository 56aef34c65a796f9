/*
 * Bootstraps the client as an object that persists across scenes. On Start it loads saved
 * settings, creates the network client and world, loads the Main scene, and runs a coroutine that
 * fetches the server file list, asks before large downloads, then downloads and loads data before
 * opening language selection or login. Update is the per-frame pump: it ticks local player timers,
 * consumes connection results posted by NotifyConnectionResult under a lock, counts down relogin
 * retries, reports async level-load progress and drives the network client. An IO error in that
 * pump falls back to Relogin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// 游戏引擎
/// </summary>
public class Engine : MonoBehaviour, IClientCallback {
    /// <summary>
    /// Set in Start; until then server_rootpath falls back to the test game map's address.
    /// </summary>
    public static Engine Instance;
    public string masterAddress;//服务器地址
    public bool test = false;
    public GameObject[] ObjectList;

    /// <summary>
    /// Starts as defaults and is replaced wholesale by LoadUserSetting.
    /// </summary>
    public static UserSetting Setting = new UserSetting();
    static public string server_rootpath {
        get {
            // Appends a trailing slash, so server_datapath becomes the root address plus
            // "/Android/".
            return (Instance != null ? Instance.masterAddress : ((TestGameMap)GameMap.Instance).masterAddress) + "/";
        }
    }

    static public string server_datapath {
        get {
            string sDataPath = "Android/";
            Debug.Log(server_rootpath);
            return server_rootpath + sDataPath;
        }
    }

    static public string local_datapath {
        get {
            return Application.persistentDataPath + "/";
        }
    }

    public string ClientVersion = "1.0.0";
    public string partition_id = "tc";
    /// <summary>
    /// While _loadLevelOperation is non-null, Update polls it and LoadLevelAsync refuses new
    /// requests; this callback fires once when it completes.
    /// </summary>
    private LoadLevelFinished OnLoadLevelFinished;
    private AsyncOperation _loadLevelOperation;

    public void NotifyLoginSuccess() {
        Login.ConnectToServer();
    }


    void Start () {
        Input.multiTouchEnabled = false;
        // Assigned early so the static path properties use masterAddress instead of the test map
        // fallback.
        Instance = this;
        fastJSON.JSON.Parameters.UseExtensions = false;
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(gameObject);
        UIWaiting waiting = UIWaiting.Open();
		// If the waiting indicator times out, the connection is dropped and the reconnect dialog
		// is shown.
		waiting.onTimeOver = Relogin;
		// Parenting to this DontDestroyOnLoad object keeps the waiting UI alive across scene
		// loads.
		UIWaiting.Instance.transform.parent = transform;
		
		// Settings must be loaded before ApplySetting and before CheckUpdate, which reads
		// Setting.langulage for the download prompt.
		LoadUserSetting();
		Setting.ApplySetting(true);
		Client client = new Client();
		client.callback = this;
		
//		如果修改场景为Main的话，请同步修改GameMap中的相关代码
		ObjectManager.s_GameObjects.Clear();
		GameWorld world = new GameWorld();
		world.SetID(1);
		Application.LoadLevel("Main");
        UIPanelLoading.Open();
        // FirstCheckUpdate runs only after DownloadFiles finishes; if the file list fetch fails, a
        // quit dialog shows instead and it never runs.
        StartCoroutine(CheckUpdate(FirstCheckUpdate));

		MessageMgr.InitMessage();
	}

    private CheckFileFinish OnCheckFileFinish;
    public delegate void CheckFileFinish();

    private void FirstCheckUpdate() {
        Debug.Log((DataSet.server != null) + "      dataserver");
        Debug.Log((DataSet.server != null ? DataSet.server.Count : 0) + "      servercount");
        // A missing or empty server list leaves no way forward, so the dialog's only button quits
        // the application.
        if (DataSet.server != null && DataSet.server.Count > 0) {
            if (PureSingleton<UISelectLanguageMgr>.instance.IsSelect()) //已选择语言
            {
                ShowLogin();
            }
            else //启动选择语言界面
            {
                UISelectLanguagePanel.Open();
            }

            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", SDK.platformName);
        } else {
            UIDialog.Open(DataSet.text("client_engine_1"), new string[] { DataSet.text("Yes_Please") }, OnCheckNetworkOk);
        }
    }

    public void ShowLogin() {
        StartCoroutine(DataSet.UpdateNotice());
        UIManager.Instance.UIList[(int)UIType.TYPE_LOGIN].gameObject.SetActive(true);
        Login.Open();
    }
    private void OnCheckNetworkOk(string msg)
    {
        Application.Quit();
    }
    /// <summary>
    /// Stores the callback so DownloadFiles can invoke it exactly once at the end.
    /// </summary>
    private IEnumerator CheckUpdate(CheckFileFinish onCheckFileFinish) {
        OnCheckFileFinish = onCheckFileFinish;
        // !!!不可使用ShowWaitingUI()和HideWaitingUI(),使用两个函数来显示或隐藏UIWaiting会产生性能问题
        
        //这里添加已经存在的文件，需要更新的时候回进行替换
        yield return StartCoroutine(DataSet.FileListFromServer(UIPanelLoading.Instance.SetValue));
        if (DataSet.UpdateFileResult) {
            if (DataSet.NeedUpdateFileList.Count > 0) {
                // Sizes are in bytes and 1048576 bytes is 1 MB. For example, 786432 bytes gives
                // 0.75, which prompts with "0.75M". 262144 bytes gives 0.25, which skips the
                // prompt and downloads directly.
                if ((DataSet.NeedUpdateFileSize / 1048576F) > 0.5f) {
                    string downloadTip = "Download {0:F}M file?";
                    // The button labels are written into the yes and no fields because
                    // OnDownloadFiles compares the clicked name against yes. Languages not listed
                    // keep the previous labels.
                    switch (Setting.langulage) {
                        case UserSetting.Langulage.simplified_chinese:
                            downloadTip = "是否下载{0:F}M数据?";
                            yes = "确定";
                            no = "退出";
                            break;
                        case UserSetting.Langulage.traditional_chinese:
                            downloadTip = "是否下載{0:F}M數據?";
                            yes = "確定";
                            no = "退出";
                            break;
                        case UserSetting.Langulage.english:
                            downloadTip = "Download {0:F}M file?";
                            yes = "Yes_Please";
                            no = "No_Notnow";
                            break;
                    }
                    UIDialog.Open(string.Format(downloadTip, DataSet.NeedUpdateFileSize / 1048576F), new string[] { yes, no }, OnDownloadFiles);
                } else {
                    OnDownloadFiles(yes);
                }
            } else {
                // With nothing to update, DownloadFiles still runs so local data is loaded and the
                // finish callback fires.
                StartCoroutine(DownloadFiles());
            }
        } else {
            UIDialog.Open(DataSet.text("client_engine_0"), new string[] { DataSet.text("client_engine_ok") }, OnCheckNetworkOk);
        }
    }
    private string yes = "Yes_Please";
    private string no = "No_Notnow";
    private IEnumerator DownloadFiles() {
        UIPanelLoading.Open();
        yield return StartCoroutine(DataSet.UpdateDataFromServer(UIPanelLoading.Instance.SetValue));
        yield return StartCoroutine(DataSet.LoadDataFromFile(UIPanelLoading.Instance.SetValue));
        UIPanelLoading.Close();
        if (OnCheckFileFinish != null) {
            OnCheckFileFinish();
            // Cleared so a later DownloadFiles run does not repeat the startup flow.
            OnCheckFileFinish = null;
        }
    }
    private void OnDownloadFiles(string btnName) {

        if (btnName == yes) {
            StartCoroutine(DownloadFiles());
        } else {
            Application.Quit();
        }
    }
    /// <summary>
    /// Frames left before the retry dialog, and the attempt count shown in it.
    /// </summary>
    int _wait_frame_relogin = 0;
    int _relogin_count = 0;

    bool _OpenLoginNextFrame = false;
    public static ConnectionResult connection_result;
    public class ConnectionResult {
        public bool result;
        public string why;
    }
    void Update() {
        // A guide is shown after wait_frame_count frames. For example, 3 means it opens on the
        // third Update. An id of 0 means no guide is pending.
        if (UIPanelGuide.wait_frame_count > 0) {
            UIPanelGuide.wait_frame_count--;
            if (UIPanelGuide.wait_frame_count == 0 && UIPanelGuide.show_guide_id != 0) {
                UIPanelGuide.Open().ShowGuide(UIPanelGuide.show_guide_id);
                UIPanelGuide.show_guide_id = 0;
            }
        }
        if (_OpenLoginNextFrame) {
            _OpenLoginNextFrame = false;
            Login.Open();
        }

        if (GamePlayer.LocalPlayer != null) {

            GamePlayer.LocalPlayer.UpdateChoukaTimer();
            for (int i = 0; i < GamePlayer.LocalPlayer.Planes.Count; i++) {
                GamePlayer.LocalPlayer.Planes[i].UpdateFlyTimer();
            }

            GamePlayer.LocalPlayer.ArenaMember.UpdateWaitTime();

            // Counts down in real time and is clamped so it never goes below zero.
            GamePlayer.LocalPlayer.free_skill_point_timer -=  RealTime.deltaTime;
            GamePlayer.LocalPlayer.free_skill_point_timer = Math.Max(GamePlayer.LocalPlayer.free_skill_point_timer, 0);

        }
        // Pairs with the lock in NotifyConnectionResult so a result is read whole. After handling
        // it, the frame returns early and skips the relogin, level-load and network steps.
        lock (this) {
            if (connection_result != null) {
                OnConnectionResult();
                connection_result = null;
                return;
            }
        }
        // After a failed relogin, 10 frames pass before the retry dialog. Each of those frames
        // returns here, so the network client is not updated during the countdown.
        if (_wait_frame_relogin > 0) {
            _wait_frame_relogin--;
            if (_wait_frame_relogin == 0) {
                UIDialog.Open(DataSet.text("client_engine_3") + _relogin_count, new string[] { DataSet.text("Yes_Please")}, OnRelogin);
            }
            return;
        }

        if (_loadLevelOperation != null) {
            if (!_loadLevelOperation.isDone) {
                // Progress 0.45 is shown as "45%".
                UIPanelLoading.Instance.SetValue(_loadLevelOperation.progress, DataSet.text("client_engine_4") + ((int)(_loadLevelOperation.progress * 100)) + "%");
            } else {
                UIPanelMapLoading.Close();
                _loadLevelOperation = null;
                if (OnLoadLevelFinished != null) {
                    OnLoadLevelFinished();
                    OnLoadLevelFinished = null;
                }
                // Runs after the finish callback, so assets dropped by the new scene or by that
                // callback are released.
                Resources.UnloadUnusedAssets();
            }
        }

        // An IOException from the ping or the client update is treated as a lost connection.
        try {
            if (GameWorld.Instance != null) {
                GameWorld.Instance.UpdatePing();
            }
            Client.Instance.Update();
        } catch (IOException e) {
            Debug.Log(e.Message);
            Relogin();
        }
    }
    
    void OnDestroy() {
		TalkingDataGA.OnEnd();
    }

    public void Relogin() {
        Client.Instance.Disconnect();
        HideWaitingUI();
        UIDialog.Open(DataSet.text("client_engine_6"), new string[] { DataSet.text("client_engine_ok") }, OnRelogin);
    }
    /// <summary>
    /// A fresh world with ID 1 and the relogin flag make OnConnectionResult log in directly instead
    /// of opening account creation.
    /// </summary>
    void OnRelogin(string btnName) {
        GameWorld world = new GameWorld();
        world.SetID(1);
        Login.relogin = true;
        Login.ConnectToServer();
    }
    /// <summary>
    /// On success, the player logs in when using the platform SDK account, an Apple login, or a
    /// relogin. A first connect with the game's own account opens account creation instead. A
    /// failure only schedules a retry when relogging.
    /// </summary>
    void OnConnectionResult() {
        HideWaitingUI();
        if (connection_result.result) {
            Debug.Log("connection success");
            if (!SDK.use_my_account) {
                Login.LoginToServer();
            } else if (AppleSDKBase.IsAppleSDKLogin) {
                Login.LoginToServer();
            } else {
                if (!Login.relogin) {
                    Login.Close();
                    UIPanelCreateAccount.Open();
                } else {
                    OutLog.Log(new object[]{"开始登陆服务器"});
                    Login.LoginToServer();
                }
            }
        }
        else {
            if (Login.relogin) {
                _wait_frame_relogin = 10;
                _relogin_count++;
            }
        }
    }

    /// <summary>
    /// Messages are dispatched by object ID; unknown IDs are logged and dropped.
    /// </summary>
    public void ProcessNetMessage(Msg msg) {
        if (ObjectManager.s_GameObjects.ContainsKey(msg.ID)) {
            ObjectManager.s_GameObjects[msg.ID].ProcessNetMessage(msg);
        } else {
            Debug.Log("Not Object For ID:" + msg.ID + "  type:" + msg.Type);
        }
    }

    public IEnumerator LoadTestBattleLevel() {
        AsyncOperation ao = Application.LoadLevelAsync("TestBattle");
        yield return ao;
    }
    
    public void LoadLevelAsync(string name, LoadLevelFinished eventFinishLevel) {
        Debug.Log("Load Level Async " + name);
        // A request made while another load is pending is dropped, and its callback never fires.
        if(_loadLevelOperation != null) {
            return;
        }
        OnLoadLevelFinished = eventFinishLevel;
        UIPanelMapLoading.Open();
        _loadLevelOperation = Application.LoadLevelAsync(name);
    }
    void OnLevelWasLoaded(int level) {
        UIDrawCall.ReleaseInactive();
    }
	
	/// <summary>
	/// A read or decode failure, or a null result, falls back to defaults. Uibool.boo is only
	/// synced when decoding succeeds.
	/// </summary>
	public static void LoadUserSetting() {
        try {
            string settingStr = File.ReadAllText(local_datapath + "setting.txt");
            Setting = Util.ToObject<UserSetting>(Util.Decode(settingStr));
            if (Setting == null) {
                Setting = new UserSetting();
            }
            Uibool.boo = Setting.new_hand_system;
        } catch (Exception) {
            Setting = new UserSetting();
        }
    }
    
    public static void SaveUserSetting() {
        // Written in the same encoded form that LoadUserSetting decodes; IO exceptions propagate
        // to the caller.
        File.WriteAllText(local_datapath + "setting.txt", Util.Encode(Util.ToString(Setting)));
        Uibool.boo = Setting.new_hand_system;
    }

    public static void ShowWaitingUI() {
        UIWaiting.Show();
    }
    public static void HideWaitingUI() {
        UIWaiting.Hide();
    }

    /// <summary>
    /// Only records the result. It is acted on in the next Update frame.
    /// </summary>
    public void NotifyConnectionResult(bool result, string why) {
        lock (this) {
            connection_result = new ConnectionResult();
            connection_result.result = result;
            connection_result.why = why;

            Debug.Log("连接成功");
        }
    }

    public delegate void LoadLevelFinished();
}
