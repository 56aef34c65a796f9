// Stand-in for AnySDK's push plugin: absent, its calls do nothing.
using System.Collections.Generic;

namespace anysdk
{
    public class AnySDKPush
    {
        static AnySDKPush instance = new AnySDKPush();

        public static AnySDKPush getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Setting a listener does nothing here, so no push callback ever arrives; AnySDK registers
        /// it to receive the push plugin's messages.
        /// </summary>
        public void setListener(UnityEngine.MonoBehaviour listener, string methodName)
        {
        }

        public void startPush()
        {
        }

        public void setAlias(string alias)
        {
        }

        public void setTags(List<string> tags)
        {
        }
    }
}
