/*
 * Turns MessageCenter notifications from the iOS channel SDKs into login and payment outcomes,
 * with Awake subscribing three handlers. A login success shows the waiting UI and starts one
 * coroutine, chosen by the runtime type of AppleSDKBase.instance. Each coroutine sends a GET
 * through WWW to Engine.server_rootpath with that channel's credentials and sets the shared
 * AppleSDKBase.IsAppleSDKLogin flag from the reply text. An abnormal login environment clears the
 * flag, and a payment failure or cancel hides the waiting UI.
 */
using System.Collections;
using LitJson;
using UnityEngine;

public class AppleSDKMgr : MonoBehaviour
{
    private void Awake()
    {
        MessageCenter.AddMessage<AppleSDKBase.AppleLoginResult>(EMessage.Apple_Login_In_Result, OnAppleLoginInResult);
        MessageCenter.AddMessage(EMessage.Apple_Login_Success, OnAppleLoginSuccess);
        MessageCenter.AddMessage<AppleSDKBase.ApplePayResult>(EMessage.Apple_Pay_Result, OnApllePayResult);
    }

    /// <summary>
    /// Normal only logs; Abnormal clears the login flag and hides the waiting UI.
    /// </summary>
    public void OnAppleLoginInResult(AppleSDKBase.AppleLoginResult result)
    {
        if (result == AppleSDKBase.AppleLoginResult.Normal)
        {
            OutLog.Log("SDK登录环境正常");
        }
        else
        {
            OutLog.Log("SDK登录环境异常");
            AppleSDKBase.IsAppleSDKLogin = false;
            Engine.HideWaitingUI();
        }
    }

    public void OnAppleLoginSuccess()
    {
        // The waiting UI is shown for the configured verify time before dispatch.
        // AppleSDKBase.instance must be set, because ToString is called on it next. If it is none
        // of the three types, no verification starts and nothing here hides the waiting UI.
        UIWaiting.Show(DataSet.world.apple_sdk_verify_time);

        OutLog.Log("SDK响应登陆成功", AppleSDKBase.instance.ToString());
        if (AppleSDKBase.instance is AppleGPSDK)
        {//果盘
            StartCoroutine(GpSDKVerify());
        }
        else if (AppleSDKBase.instance is Apple51SDKMgr)
        {
            StartCoroutine(SDK51Identify());
        }
        else if (AppleSDKBase.instance is PPSDKMgr)
        {//pp
            StartCoroutine(SDKPPIdentify());
        }
    }

    private IEnumerator GpSDKVerify()
    {
        // Credentials come from the instance's overrides; the base implementations return empty
        // strings, which would go into the query unchanged.
        string uin = AppleSDKBase.instance.GetLoginUin();
        OutLog.Log("向OC请求uin", uin);

        string token = AppleSDKBase.instance.GetLoginToken();
        OutLog.Log("向OC请求token");

        string url = Engine.server_rootpath + "/GuoPanLogin?game_uin=" +
                     uin + "&token=" + token;
        OutLog.Log("登录成功，开始服务端验证");

        WWW www = new WWW(url);
        OutLog.Log("已向服务端发起验证");
        yield return www;
        OutLog.Log("服务端验证返回", www);
        // This coroutine hides the waiting UI as soon as any response arrives, before it checks
        // for an error.
        Engine.HideWaitingUI();
        if (!string.IsNullOrEmpty(www.error))
        {
            OutLog.Log("服务端验证出错", www.error);
            www.Dispose();
            yield break;
        }
        OutLog.Log("服务端验证成功", www.text);
        // Only the exact texts "success" and "fail" change the flag; any other reply leaves
        // IsAppleSDKLogin as it was.
        if (www.text == "success")
        {
            AppleSDKBase.IsAppleSDKLogin = true;
            OutLog.Log("服务端验证成功，进入游戏");
        }
        else if (www.text == "fail")
        {
            OutLog.Log("服务端验证失败");
            AppleSDKBase.IsAppleSDKLogin = false;
        }
        www.Dispose();
    }

    private IEnumerator SDK51Identify()
    {
        OutLog.Log("进入携程验证登录--------");
        OutLog.Log("-----appID", AppleSDKBase.instance.GetAppID());
        OutLog.Log("-----uid", AppleSDKBase.instance.GetLoginUin());
        OutLog.Log("-----token");

        // The query carries appid, uid and token, each read again from the current instance.
        string url = Engine.server_rootpath + "ios51/ios51Login?appid=" + AppleSDKBase.instance.GetAppID() +
                     "&uid=" + AppleSDKBase.instance.GetLoginUin() + "&token=" + AppleSDKBase.instance.GetLoginToken();
        OutLog.Log("登录成功，开始服务端验证");
        WWW www = new WWW(url);
        yield return www;
        OutLog.Log("服务端验证返回:", www.text);
        if (!string.IsNullOrEmpty(www.error))
        {
            OutLog.Log("服务端验证出错");
            www.Dispose();
            yield break;
        }
        if (www.text == "success")
        {
            AppleSDKBase.IsAppleSDKLogin = true;
            OutLog.Log("服务端验证成功，进入游戏");
        }
        else if (www.text == "fail")
        {
            OutLog.Log("服务端验证失败");
            AppleSDKBase.IsAppleSDKLogin = false;
        }

        Engine.HideWaitingUI();
        www.Dispose();
    }

    private IEnumerator SDKPPIdentify()
    {
        OutLog.Log("进入携程验证登录--------");
        OutLog.Log("返回的sid--------");
        // The sid is the static PPSDKMgr.tokenkey, not a value read from AppleSDKBase.instance.
        string url = Engine.server_rootpath + "PPLogin?&sid=" + PPSDKMgr.tokenkey;
        OutLog.Log("登录成功，开始服务端验证");
        WWW www = new WWW(url);
        yield return www;
        OutLog.Log("服务端验证返回:", www.text);
        if (!string.IsNullOrEmpty(www.error))
        {
            OutLog.Log("服务端验证出错");
            www.Dispose();
            yield break;
        }
        //嵌套JSON处理
        if (string.IsNullOrEmpty(www.text) || www.text == "fail")
        {
            AppleSDKBase.IsAppleSDKLogin = false;
            OutLog.Log("服务端验证失败");
        }
        else
        {
            AppleSDKBase.IsAppleSDKLogin = true;
            JsonData jsonData = JsonMapper.ToObject(www.text);
            // JsonData is viewed as IDictionary so that Contains can test for the key; account_pp
            // is overwritten only when accountId is present.
            IDictionary jsonDict = jsonData;
            if (jsonDict.Contains("accountId"))
            {
                PPSDKMgr.account_pp = jsonDict["accountId"].ToString();
            }

            OutLog.Log("服务端验证成功，进入游戏");
        }

        Engine.HideWaitingUI();
        www.Dispose();
    }

    /// <summary>
    /// Success does nothing here; Fail hides the waiting UI and opens the localized failure dialog;
    /// Cancel only hides the waiting UI.
    /// </summary>
    private void OnApllePayResult(AppleSDKBase.ApplePayResult result)
    {
        OutLog.Log("支付结果通知");
        switch (result)
        {
            case AppleSDKBase.ApplePayResult.Success:
                break;
            case AppleSDKBase.ApplePayResult.Fail:
                Engine.HideWaitingUI();
                UIDialog.Open(DataSet.text("ui_pay_fail"));
                break;
            case AppleSDKBase.ApplePayResult.Cancel:
                Engine.HideWaitingUI();
                break;
        }
    }
}
