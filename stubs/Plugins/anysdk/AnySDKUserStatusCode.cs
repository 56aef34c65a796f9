// Stand-in for AnySDK's user callback codes.
namespace anysdk
{
    public enum AnySDKUserStatusCode
    {
        kInitSuccess,
        kInitFail,
        kLoginSuccess,
        kGetTokenSuccess,
        kLoginFail,
        kLogoutSuccess,
        kLogoutFail,
        kPlatformEnter,
        kPlatformBack,
        kPausePage,
        kExitPage,
        kAccountSwitchFail,
        kSetDataSuccess,
        kSetDataFail,
        kSwitchAccount,
        kAccountSerivceAlert,
        kAntiAddictionQueryCancel
    }
}
