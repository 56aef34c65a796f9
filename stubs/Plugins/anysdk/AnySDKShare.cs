// Stand-in for AnySDK's share plugin: no social network is reached; a share fails unless a test sets Succeed.
using System.Collections.Generic;

namespace anysdk
{
    public class AnySDKShare
    {
        static AnySDKShare instance = new AnySDKShare();
        UnityEngine.MonoBehaviour listener;
        string methodName;
        /// <summary>
        /// Only a test sets it: the next shares report success.
        /// </summary>
        public static bool Succeed;

        public static AnySDKShare getInstance()
        {
            return instance;
        }

        public void setListener(UnityEngine.MonoBehaviour listener, string methodName)
        {
            this.listener = listener;
            this.methodName = methodName;
        }

        public void share(Dictionary<string, string> info)
        {
            UnityEngine.Debug.Log("share: " + string.Join(", ", info.Values));
            AnySDKShareResultCode code = Succeed ? AnySDKShareResultCode.kShareSuccess : AnySDKShareResultCode.kShareFail;
            if (listener != null)
                listener.SendMessage(methodName, "{\"code\":\"" + (int)code + "\",\"msg\":\"\"}");
        }
    }
}
