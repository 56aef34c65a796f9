/*
 * Bridges the game to the AnySDK user, payment and push plugins. Awake stores Instance and runs
 * Init, which registers this component as listener by method name. The plugins then reply through
 * UserExternalCall, IAPExternalCall and PushExternalCall with a string that AnySDKUtil turns into
 * a dictionary; its "code" selects the action and its "msg" carries detail. Static helpers start
 * login, logout, payment, exit and push setup, and their results come back through those
 * listeners. Login success reaches Engine.NotifyLoginSuccess, payment success reaches
 * TopUpPrizeUtils.PlaceOrder, and logout or an account change rebuilds the login screen through
 * OnLogoutSuccess. Channel-specific behaviour is keyed on platformId.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using anysdk;
using LitJson;
using fastJSON;

public class SDK : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static helpers below do not read it, since they
    /// call the AnySDK singletons directly.
    /// </summary>
    public static SDK Instance;

    /// <summary>
    /// Joins partition id, local account id, selected server id and local player guid with hyphens,
    /// all read from the local player and the login selection. For example, partition 3, account
    /// 1001, server 7 and guid 55 give "3-1001-7-55", which SetPushNotifyInfo uses as the push
    /// alias.
    /// </summary>
    public static string GetUserUnicodeID(GamePlayer player)
    {
        return Engine.Instance.partition_id + "-" + GamePlayer.LocalPlayer.accountId + "-" + Login.selected.id + "-" + GamePlayer.LocalPlayer.guid;
    }

	/// <summary>
	/// True only when AnySDK reports that no user plugin exists.
	/// </summary>
	public static bool use_my_account
	{
		get
		{
			return !AnySDK.getInstance().isUserPluginExist();
		}
	}

	/// <summary>
	/// Looks up the platform config for the current channel id and returns its name. With no config
	/// entry it falls back to the id as text, so channel 12 without a row yields "12".
	/// </summary>
	public static string platformName
    {
        get
        {
            config_platform p = DataSet.GetPlatform(platformId);
            if (p != null)
            {
				return DataSet.GetPlatform(platformId).name;
            }

			return platformId.ToString();
        }
    }

	/// <summary>
	/// Parsed from AnySDK's channel id string on every read; a non-numeric channel id makes
	/// int.Parse throw FormatException.
	/// </summary>
	public static int platformId
	{
		get
		{
			return int.Parse(AnySDK.getInstance().getChannelId());
		}
	}

    /// <summary>
    /// Runs after the Main scene finishes loading: it opens the login window first, then drops any
    /// live server connection.
    /// </summary>
    static void OnLoadMainFinish()
    {
        Login.Open();

        if (Client.Instance != null)
        {
            Client.Instance.Disconnect();
        }
    }

    /// <summary>
    /// Returns the player to the login screen. Channel 500017 does it in place, closing the main
    /// table and settings panels if they are open and then opening Login. Every other channel
    /// reloads the Main scene, after which OnLoadMainFinish opens Login and disconnects.
    /// </summary>
    public static void OnLogoutSuccess()
    {
		if (platformId == 500017)
		{
			if (MainTable.Instance != null)
			{
				MainTable.Close();
			}
			if (SystemSetPanel.Instance != null)
			{
				SystemSetPanel.Close();
			}
			Login.Open();
		}
		else
		{
			Engine.Instance.LoadLevelAsync("Main", OnLoadMainFinish);
		}
    }

    #region PlatformListener
    /// <summary>
    /// Invoked by name from the user plugin, as registered in Init, so renaming it breaks the
    /// callback. The message must contain "code" and "msg" keys, otherwise the dictionary lookup
    /// throws KeyNotFoundException; a non-numeric code throws FormatException from Convert.ToInt32.
    /// </summary>
    private void UserExternalCall(string msg)
    {
        Debug.Log("UserExternalCall(" + msg + ")");
        Dictionary<string, string> agent = AnySDKUtil.stringToDictionary(msg);

        int code = Convert.ToInt32(agent["code"]);
        string codeMsg = agent["msg"];
        
        switch (code)
        {
            case (int)AnySDKUserStatusCode.kInitSuccess://初始化成功
                // Announcements are requested only after initialisation succeeds; an init failure
                // does nothing here.
                getAnnouncementInfo();
                break;

            case (int)AnySDKUserStatusCode.kInitFail://初始化失败
                break;

            case (int)AnySDKUserStatusCode.kLoginSuccess://登陆成功
                // The raw callback string is stored on Login first, so it is already set when the
                // engine is notified.
                Login.msg = msg;
                Engine.Instance.NotifyLoginSuccess();
                break;

			case (int)AnySDKUserStatusCode.kGetTokenSuccess://token 获取成功
				{
				}
				break;

            case (int)AnySDKUserStatusCode.kLogoutSuccess://login out
            case (int)AnySDKUserStatusCode.kLoginFail:  //token 获取失败
                // Logout success and login failure share this path. Channel 110000 reopens the SDK
                // login straight away. On other channels, if no Login window is open, the game
                // returns to login through OnLogoutSuccess; if one is already open, only a failure
                // dialog appears.
                if (platformId == 110000)
                {
                    SDKLogin();
                }
                else if (Login.Instance == null)
                {
                    OnLogoutSuccess();
                }
                else 
                {
                    UIDialog.Open("登录失败");
                }
                break;

            case (int)AnySDKUserStatusCode.kLogoutFail:  // failed to login out
                // A failed logout is handled like a successful one, so the game still returns to
                // the login screen.
                OnLogoutSuccess();
                break;

            case (int)AnySDKUserStatusCode.kPlatformEnter:
                break;

            case (int)AnySDKUserStatusCode.kPlatformBack:
                break;

            case (int)AnySDKUserStatusCode.kPausePage:
                break;

            case (int)AnySDKUserStatusCode.kExitPage:       // exit game
                break;

            case (int)AnySDKUserStatusCode.kAccountSwitchFail: //账号切换失败  or canceled the login
                // A failed or cancelled account switch quits the application.
                UnityEngine.Application.Quit();
                break;

            case (int)AnySDKUserStatusCode.kSetDataSuccess:
                // The anti-addiction answer is the message's "msg" field.
                AntiAddictionQueryAck ack = JSON.ToObject<AntiAddictionQueryAck>(codeMsg);
                // Only a reply with error_code 0 and at least one ret entry is acted on, and only
                // the first entry's status counts. Status 0 asks the plugin for real-name
                // registration when that is supported and then flags anti-addiction; 1 flags it
                // without registration; 2 and any other value do nothing.
                if (ack.error_code == 0)
                {
                    if (ack.content.ret != null)
                    {
                        if (ack.content.ret.Length >= 1)
                        {
                            switch (ack.content.ret[0].status)
                            {
                                case 0:
                                    if (AnySDKUser.getInstance().isFunctionSupported("realNameRegister"))
                                    {
                                        AnySDKUser.getInstance().callFuncWithParam("realNameRegister");
                                    }
                                    GamePlayer.LocalPlayer.antiAddiction.NotifyAntiAddiction(true);
                                    break;
                                case 1:
                                    GamePlayer.LocalPlayer.antiAddiction.NotifyAntiAddiction(true);
                                    break;
                                case 2:
                                    break;
                            }
                        }
                    }
                }
                break;
            case (int)AnySDKUserStatusCode.kSetDataFail:
                break;
            case (int)AnySDKUserStatusCode.kSwitchAccount:
                // Switching accounts and a service alert both send the player back through
                // OnLogoutSuccess.
                OnLogoutSuccess();
                break;
            case (int)AnySDKUserStatusCode.kAccountSerivceAlert:
                OnLogoutSuccess();
                break;
            case (int)AnySDKUserStatusCode.kAntiAddictionQueryCancel:
                break;
            default:// 默认值
                break;
        }
    }
 
	/// <summary>
	/// Shape of the anti-addiction query reply that fastJSON maps the callback's "msg" field onto.
	/// </summary>
	public class AntiAddictionQueryAck
	{
		public class Ret
		{
			public string qid;
			/// <summary>
			/// Read by UserExternalCall, which acts on the values 0 and 1 and ignores all others.
			/// </summary>
			public int status;
		}
		public class Content
		{
			public Ret[] ret;
		}
		public Content content;
		public int error_code;
		public string error_msg;
	}


    /// <summary>
    /// A successful payment places the order with the game server; failure, cancel, network,
    /// incomplete-info and timeout results open a dialog.
    /// </summary>
    private void IAPExternalCall(string msg)
    {
        Debug.Log("IAPExternalCall(" + msg +")");

        Dictionary<string, string> agent = AnySDKUtil.stringToDictionary(msg);
        // Same parsing contract as UserExternalCall: both keys must be present and the code must
        // be numeric.
        int code = Convert.ToInt32(agent["code"]);
        string codeMsg = agent["msg"];

        switch(code) 
        {
            case (int)AnySDKIAPStatusCode.PAY_RESULT_SUCCESS://充值成功
                {
                    // Success shows nothing to the player; all follow-up runs in
                    // TopUpPrizeUtils.PlaceOrder.
                    PureSingleton<TopUpPrizeUtils>.instance.PlaceOrder();
                    break;
                }
            case (int)AnySDKIAPStatusCode.PAY_RESULT_FAIL:
                {
                    // Failure, cancel and network error append the plugin's msg text to the
                    // localized message; incomplete product info puts "..." before that text.
                    UIDialog.Open(DataSet.text("ui_pay_fail")  + codeMsg);
                    break;
                }
            case (int)AnySDKIAPStatusCode.PAY_RESULT_CANCEL:
                {
                    UIDialog.Open(DataSet.text("ui_pay_cancel") + codeMsg);
                    break;
                }
            case (int)AnySDKIAPStatusCode.PAY_RESULT_NETWORK_ERROR:
                {
                    UIDialog.Open(DataSet.text("ui_pay_net_out_time") + codeMsg);
                    break;
                }
            case (int)AnySDKIAPStatusCode.PAY_RESULT_PRODUCTIONINFO_INCOMPLETE:
                {
                    UIDialog.Open(DataSet.text("ui_pay_fail") + "..." + codeMsg);
                    break;
                }
			case (int)AnySDKIAPStatusCode.PAY_RESULT_TIMEOUT:
				{
					// A timeout shows the localized in-progress text alone, without the plugin's
					// msg.
					UIDialog.Open(DataSet.text("ui_pay_ing"));
					break;
				}
			default:// 默认值
                break;
        }
    }

    /// <summary>
    /// Parses the message like the other listeners, but no push code triggers any action here,
    /// including kGetPublishInfoSucess.
    /// </summary>
    private void PushExternalCall(string msg)
    {
        Debug.Log("PushExternalCall(" + msg + ")");

        Dictionary<string, string> agent = AnySDKUtil.stringToDictionary(msg);
        int code = Convert.ToInt32(agent["code"]);
        string codeMsg = agent["msg"];

        switch (code)
        {
            case (int)AnySDKPushStatusCode.kGetPublishInfoSucess: //get the publish info
                break;

            default:// 默认值
                break;
        }
    }
    #endregion
    
    // 获取公告
    public static void getAnnouncementInfo()
    {
        // Called after user-plugin init succeeds; it does nothing on channels whose plugin lacks
        // getAnnouncementInfo.
        if (AnySDKUser.getInstance().isFunctionSupported("getAnnouncementInfo"))
        {
            AnySDKUser.getInstance().callFuncWithParam("getAnnouncementInfo");
        }
    }

    // SDK login
    public static void SDKLogin()
    {
        // Only starts the plugin login; the outcome is handled in UserExternalCall.
        AnySDKUser.getInstance().login();
    }

    // Logout
	public static void Logout()
	{
        // When the plugin supports logout, its reply arrives in UserExternalCall; otherwise
        // OnLogoutSuccess runs at once, so the game returns to login either way.
        if (AnySDKUser.getInstance().isFunctionSupported("logout"))
        {
            AnySDKUser.getInstance().callFuncWithParam("logout");
        }
        else
        {
            OnLogoutSuccess();
        }
	}

    // Pay for a item
	public static void Pay(int order_id)
    {
        // Payment state is reset before every attempt, whatever the channel.
        AnySDKIAP.getInstance().resetPayState();
        
		// All three branches build the same product dictionary and differ only in Product_Id.
		// Channels 16 and 111226 each take it from their own field of the order config, and every
		// other channel sends the game's order id. Price comes from the order cost, count is
		// always "1" and balance is always "0".
		if (platformId == 16)
        {
			// 联想
            Dictionary<string, string> productInfo = new Dictionary<string, string>();
			productInfo["Product_Price"] = DataSet.GetOrder(order_id).cost.ToString();
            productInfo["Product_Id"] = DataSet.GetOrder(order_id).lenovoId.ToString();
			productInfo["Product_Name"] = DataSet.GetOrder(order_id).title;
			productInfo["Server_Id"] = Login.selected.id.ToString();
			productInfo["Product_Count"] = "1";
			productInfo["Role_Id"] = GamePlayer.LocalPlayer.guid.ToString();
			productInfo["Role_Name"] = GamePlayer.LocalPlayer.name;
			productInfo["Role_Grade"] = GamePlayer.LocalPlayer.level.ToString();
			productInfo["Role_Balance"] = "0";

            List<string> lst_channels = AnySDKIAP.getInstance().getPluginId();
            // Payment goes ahead only when exactly one payment plugin is present; with zero or
            // several, a dialog opens instead.
            if (lst_channels.Count == 1)
            {
                AnySDKIAP.getInstance().payForProduct(productInfo, string.Empty);
            }
            else
            {
                UIDialog.Open("多支付渠道");
            }
        }
		else if (platformId == 111226)
		{
			// 冲宠
			Dictionary<string, string> productInfo = new Dictionary<string, string>();
			productInfo["Product_Price"] = DataSet.GetOrder(order_id).cost.ToString();
			productInfo["Product_Id"] = DataSet.GetOrder(order_id).chongchongId.ToString();
			productInfo["Product_Name"] = DataSet.GetOrder(order_id).title;
			productInfo["Server_Id"] = Login.selected.id.ToString();
			productInfo["Product_Count"] = "1";
			productInfo["Role_Id"] = GamePlayer.LocalPlayer.guid.ToString();
			productInfo["Role_Name"] = GamePlayer.LocalPlayer.name;
			productInfo["Role_Grade"] = GamePlayer.LocalPlayer.level.ToString();
			productInfo["Role_Balance"] = "0";

			List<string> lst_channels = AnySDKIAP.getInstance().getPluginId();
			if (lst_channels.Count == 1)
			{
				AnySDKIAP.getInstance().payForProduct(productInfo, string.Empty);
			}
			else
			{
				UIDialog.Open("多支付渠道");
			}
		}
		else 
        {
            Dictionary<string, string> productInfo = new Dictionary<string, string>();
			productInfo["Product_Price"] = DataSet.GetOrder(order_id).cost.ToString();
			productInfo["Product_Id"] = order_id.ToString();
			productInfo["Product_Name"] = DataSet.GetOrder(order_id).title;
			productInfo["Server_Id"] = Login.selected.id.ToString();
			productInfo["Product_Count"] = "1";
			productInfo["Role_Id"] = GamePlayer.LocalPlayer.guid.ToString();
			productInfo["Role_Name"] = GamePlayer.LocalPlayer.name;
			productInfo["Role_Grade"] = GamePlayer.LocalPlayer.level.ToString();
			productInfo["Role_Balance"] = "0";

            List<string> lst_channels = AnySDKIAP.getInstance().getPluginId();
            if (lst_channels.Count == 1)
            {
                AnySDKIAP.getInstance().payForProduct(productInfo, string.Empty);
            }
            else
            {
                UIDialog.Open("多支付渠道");
            }
        }
    }

	/// <summary>
	/// Uses the plugin's own exit flow when it offers one; otherwise it asks for confirmation with
	/// localized OK and Cancel buttons.
	/// </summary>
	public static void ExitGame()
	{
        if (AnySDKUser.getInstance().isFunctionSupported("exit"))
        {
            AnySDKUser.getInstance().callFuncWithParam("exit");
        }
        else
        {
            UIDialog.Open(DataSet.text("client_engine_5"), new string[] { DataSet.text("client_engine_ok"), DataSet.text("client_engine_cancel") }, OnExitGame);
        }
	}

	static void OnExitGame(string btnName)
	{
		// Quits only when the pressed button's text equals the localized OK label; Cancel or any
		// other text leaves the game running.
		if (btnName == DataSet.text("client_engine_ok"))
		{
            Application.Quit();
		}
	}

    public static void SetPushNotifyInfo(GamePlayer player)
    {
		// Does nothing when there is no push plugin. Otherwise push starts, the alias is the
		// GetUserUnicodeID string, and two tags carry the channel, for example "platformId=12" and
		// "platformName=12" when channel 12 has no config row.
		if (AnySDK.getInstance().isPushPluginExist())
		{
			AnySDKPush.getInstance().startPush ();
			AnySDKPush.getInstance().setAlias(GetUserUnicodeID(player));

			List<string> lst_tags = new List<string>();
			lst_tags.Add("platformId=" + SDK.platformId);
			lst_tags.Add("platformName=" + SDK.platformName);
			AnySDKPush.getInstance().setTags(lst_tags);
		}
    }

    public void Init()
    {
        string oAppKey = "YOUR_APP_KEY";
        string oAppSecret = "YOUR_APP_SECRET";
        string oPrivateKey = "YOUR_PRIVATE_KEY";
        string oOauthLoginServer = "http://oauth.anysdk.com/api/OauthLoginDemo/Login.php";
        
        // The plugin is initialised before any listener is set.
        AnySDK.getInstance().init(oAppKey, oAppSecret, oPrivateKey, oOauthLoginServer);

        // Listeners are bound by method name on this component, so the names must match
        // UserExternalCall and IAPExternalCall exactly; the push listener is bound only when a
        // push plugin exists.
        AnySDKUser.getInstance().setListener(this, "UserExternalCall");
        AnySDKIAP.getInstance().setListener(this, "IAPExternalCall");

		if (AnySDK.getInstance().isPushPluginExist())
		{
			AnySDKPush.getInstance().setListener(this, "PushExternalCall");
		}
    }

    /// <summary>
    /// Shows the floating toolbar and, when supported, requests an anti-addiction query;
    /// UserExternalCall reads an anti-addiction reply in its kSetDataSuccess branch.
    /// </summary>
    public static void OnLoginSuccess()
	{
		ShowFloatBar();

		if (AnySDKUser.getInstance().isFunctionSupported("antiAddictionQuery"))
		{
			AnySDKUser.getInstance().callFuncWithParam("antiAddictionQuery");
		}
	}

    /// <summary>
    /// Calls showToolBar with a fixed parameter, and only when the plugin supports that function.
    /// </summary>
    private static void ShowFloatBar()
    {
        AnySDKParam param = new AnySDKParam(5);
        if (AnySDKUser.getInstance().isFunctionSupported("showToolBar"))
        {
            AnySDKUser.getInstance().callFuncWithParam("showToolBar", param);
        }
    }

    /// <summary>
    /// Instance is assigned before Init, so it is already set when the listeners are registered.
    /// </summary>
    void Awake()
    {
        Instance = this;
        Init();
    }

    /// <summary>
    /// Clears the static reference first, then lets the user plugin release itself if it supports
    /// destroy.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        if (AnySDKUser.getInstance().isFunctionSupported("destroy"))
        {
            AnySDKUser.getInstance().callFuncWithParam("destroy");
        }
    }

    void Update()
    {
        // Polled every frame; Unity reports the Android back button as Escape, so that button also
        // triggers ExitGame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitGame();
        }
    }
}
