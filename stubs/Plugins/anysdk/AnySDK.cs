// Stand-in for the AnySDK plugin's core: no channel plugins are present, so the game runs its own account flow.
namespace anysdk
{
    public class AnySDK
    {
        static AnySDK instance = new AnySDK();

        public static AnySDK getInstance()
        {
            return instance;
        }

        public void init(string appKey, string appSecret, string privateKey, string oauthLoginServer)
        {
        }

        public string getChannelId()
        {
            return "0";
        }

        public bool isUserPluginExist()
        {
            return false;
        }

        public bool isPushPluginExist()
        {
            return false;
        }
    }
}
