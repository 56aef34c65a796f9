// Stand-in for AnySDK's AnySDKUtil: reads a callback message (a JSON object) into strings by key.
using System.Collections.Generic;

namespace anysdk
{
    public class AnySDKUtil
    {
        public static Dictionary<string, string> stringToDictionary(string msg)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> e in (Dictionary<string, object>)fastJSON.JSON.Parse(msg))
                d[e.Key] = e.Value as string ?? fastJSON.JSON.ToJSON(e.Value);
            return d;
        }
    }
}
