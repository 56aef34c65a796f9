// Stand-in for AnySDK's push callback codes.
namespace anysdk
{
    public enum AnySDKPushStatusCode
    {
        kGetPublishInfoSucess
    }
}
