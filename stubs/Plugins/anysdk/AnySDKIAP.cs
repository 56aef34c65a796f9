// Stand-in for AnySDK's billing plugin: one payment plugin, and a payment never succeeds unless a test sets Result itself.
using System.Collections.Generic;

namespace anysdk
{
    public class AnySDKIAP
    {
        static AnySDKIAP instance = new AnySDKIAP();
        UnityEngine.MonoBehaviour listener;
        string methodName;

        /// <summary>
        /// What every payment reports: unpaid. Only a test's own call may set another result.
        /// </summary>
        public static AnySDKIAPStatusCode Result = AnySDKIAPStatusCode.PAY_RESULT_FAIL;

        public static AnySDKIAP getInstance()
        {
            return instance;
        }

        public void setListener(UnityEngine.MonoBehaviour listener, string methodName)
        {
            this.listener = listener;
            this.methodName = methodName;
        }

        public List<string> getPluginId()
        {
            return new List<string> { "stand-in" };
        }

        public void resetPayState()
        {
        }

        public void payForProduct(Dictionary<string, string> productInfo, string pluginId)
        {
            if (listener != null)
                listener.SendMessage(methodName, "{\"code\":\"" + (int)Result + "\",\"msg\":\"" + (Result == AnySDKIAPStatusCode.PAY_RESULT_SUCCESS ? "paid" : "unpaid") + "\"}");
        }
    }
}
