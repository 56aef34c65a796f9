// Stand-in for MiniJSON's Json class: the scripts only import its namespace and call nothing in it.
namespace MiniJSON
{
    public static class Json
    {
    }
}
