// Stand-in for AnySDK's billing callback codes.
namespace anysdk
{
    public enum AnySDKIAPStatusCode
    {
        PAY_RESULT_SUCCESS,
        PAY_RESULT_FAIL,
        PAY_RESULT_CANCEL,
        PAY_RESULT_NETWORK_ERROR,
        PAY_RESULT_PRODUCTIONINFO_INCOMPLETE,
        PAY_RESULT_TIMEOUT
    }
}
