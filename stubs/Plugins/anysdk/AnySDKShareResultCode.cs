// Stand-in for AnySDK's share callback codes.
namespace anysdk
{
    public enum AnySDKShareResultCode
    {
        kShareSuccess,
        kShareFail,
        kShareCancel,
        kShareNetworkError
    }
}
