// Stand-in for AnySDK's billing plugin: no payment plugin is present and a payment never succeeds.
using System.Collections.Generic;

namespace anysdk
{
    public class AnySDKIAP
    {
        static AnySDKIAP instance = new AnySDKIAP();
        UnityEngine.MonoBehaviour listener;
        string methodName;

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
            return new List<string>();
        }

        public void resetPayState()
        {
        }

        public void payForProduct(Dictionary<string, string> productInfo, string pluginId)
        {
            if (listener != null)
                listener.SendMessage(methodName, "{\"code\":\"" + (int)AnySDKIAPStatusCode.PAY_RESULT_FAIL + "\",\"msg\":\"no payment plugin\"}");
        }
    }
}
