// Stand-in for fastJSON's JSONParameters: the stand-in never writes type extensions ($type), whatever is set here.
namespace fastJSON
{
    public class JSONParameters
    {
        public bool UseExtensions = true;
    }
}
