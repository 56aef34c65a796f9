/*
 * Abstract component base for the iOS channel SDK managers. Its statics are shared across all
 * subclasses: instance, whose runtime type AppleSDKMgr uses to pick a server verification request,
 * and the login flags. Every virtual member defaults to doing nothing or returning false or an
 * empty string.
 */
using UnityEngine;

public abstract class AppleSDKBase : MonoBehaviour
{
    public static AppleSDKBase instance;
    public static bool InitResult = false;
    /// <summary>
    /// Set true only by a successful server verification in AppleSDKMgr; set false on a failed
    /// verification or an abnormal login environment.
    /// </summary>
    public static bool IsAppleSDKLogin = false;

    /// <summary>
    /// Carried as the payload of a MessageCenter message that AppleSDKMgr subscribes to, as is
    /// ApplePayResult.
    /// </summary>
    public enum AppleLoginResult
    {
        Normal = 0,
        Abnormal = 1,
    }
    public enum ApplePayResult
    {
        Success = 0,
        Fail = 1,
        Cancel = 2,
    }

    protected virtual void InitSDK()
    {
    }

    protected virtual void LoginInView()
    {
    }

    public virtual bool IsLogined()
    {
        return false;
    }

    public virtual string GetAccountName()
    {
        return string.Empty;
    }

    public virtual string GetLoginUin()
    {
        return string.Empty;
    }

    public virtual string GetLoginToken()
    {
        return string.Empty;
    }

    protected virtual void Logout()
    {
    }

    public virtual string GetAppID()
    {
        return string.Empty;
    }
    public virtual string GetSecretKey()
    {
        return string.Empty;
    }
    public virtual string GetSDKVersion()
    {
        return string.Empty;
    }
    public virtual string IsTestServer()
    {
        return string.Empty;
    }

    protected virtual void AsyncGPPay(int orderId)
    {
    }
}
