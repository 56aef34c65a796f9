// Stand-in for AnySDK's user (sign-in) plugin: absent, so it supports no function and signs nobody in.
namespace anysdk
{
    public class AnySDKUser
    {
        static AnySDKUser instance = new AnySDKUser();

        public static AnySDKUser getInstance()
        {
            return instance;
        }

        public void setListener(UnityEngine.MonoBehaviour listener, string methodName)
        {
        }

        public bool isFunctionSupported(string functionName)
        {
            return false;
        }

        public void callFuncWithParam(string functionName)
        {
        }

        public void callFuncWithParam(string functionName, AnySDKParam param)
        {
        }

        public void login()
        {
        }
    }
}
