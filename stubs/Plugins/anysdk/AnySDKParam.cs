// Stand-in for AnySDK's AnySDKParam: a value handed to a plugin function.
namespace anysdk
{
    public class AnySDKParam
    {
        public int value;

        public AnySDKParam(int value)
        {
            this.value = value;
        }
    }
}
