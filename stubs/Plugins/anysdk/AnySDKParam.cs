// Stand-in for AnySDK's AnySDKParam: a value handed to a plugin function; no plugin is present to read it.
namespace anysdk
{
    public class AnySDKParam
    {
        public AnySDKParam(int value)
        {
        }
    }
}
